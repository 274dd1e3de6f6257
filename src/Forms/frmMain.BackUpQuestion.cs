/*
 * Reacts to sync results, turns chat message records or raw content into display text by message
 * type, loads stored answers for a question title, and prunes option lists. Results reach the page
 * only as script strings passed to SendJavascriptCommands. The answer lookup hands that call to
 * UIThread, so it can run on any thread. The sync handler reports to the page first and then saves
 * the data on a background thread.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;


using WCClient.Code.Data;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// The server time is sent to the page before the NoData check, so the page is told about
        /// every non-null sync, even one with nothing to save.
        /// </summary>
        private void OnSynchDataSuccess(object sender, SynchDataSuccessEventArgs e)
        {
            try
            {
                if (e.data == null)
                    return;

                JObject jdata = new JObject();
                // SynchData.ServerTicks is read as DateTime ticks and formatted on a 24-hour
                // clock, so the page receives text like "2020-01-02 13:05:09" rather than a raw
                // tick count.
                jdata["serverTime"] = new DateTime(SynchData.ServerTicks).ToString("yyyy-MM-dd HH:mm:ss");
                SendJavascriptCommands("TF.synchSuccess(" + jdata.ToString(Formatting.None) + ");");

                // Any payload that is not a DummySynchData throws InvalidCastException here, which
                // the catch below logs.
                var data = (DummySynchData)e.data;
                if (data.NoData)
                    return;

                // BeginInvoke runs the save on a thread-pool thread and returns at once. EndInvoke
                // is never called, so an exception inside SaveSynchData never reaches this catch.
                new Action(() => SaveSynchData(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogManager.LogError($"====DalmeRia ERROR===={ex.ToString()}");
            }
        }

        /// <summary>
        /// Most listed types swap Details for a fixed tip text. Types 15 and 17 reuse the tips of
        /// types 6 and 16. Types 9 and 10 show an encoded field from JSON held in Details, and any
        /// other type decorates Details itself. Any exception is logged and an empty string is
        /// returned.
        /// </summary>
        private string fuckMessageType(MessageItem data)
        {
            try
            {
                string outputHTML = data.Details;

                if (data.Type == 1)
                    outputHTML = MessageTips.Type1;
                else if (data.Type == 2)
                    outputHTML = MessageTips.Type2;
                else if (data.Type == 4)
                    outputHTML = MessageTips.Type4;
                else if (data.Type == 5)
                    outputHTML = MessageTips.Type5;
                else if (data.Type == 3)
                    outputHTML = MessageTips.Type3;
                else if (data.Type == 6)
                    outputHTML = MessageTips.Type6;
                else if (data.Type == 7)
                    outputHTML = MessageTips.Type7;
                else if (data.Type == 8)
                    outputHTML = MessageTips.Type8;
                else if (data.Type == 11)
                    outputHTML = MessageTips.Type11;
                else if (data.Type == 13)
                    outputHTML = MessageTips.Type13;
                else if (data.Type == 9)
                {
                    // If the decoded details are not a JSON object, the cast yields null and the
                    // raw Details are returned. A missing "valueData" key makes ToString throw, so
                    // the result is an empty string.
                    JObject payback = JsonConvert.DeserializeObject(MessageTips.DecodeDetails(data.Details)) as JObject;
                    if (payback != null)
                    {
                        if (data.ImgType == 2)
                            outputHTML = string.Format("{0}", MessageTips.EncodeText(payback["valueData"].ToString()));
                        else
                            outputHTML = string.Format("{0}", MessageTips.EncodeText(payback["valueData"].ToString()));
                    }
                }
                else if (data.Type == 10)
                {
                    JObject share = JsonConvert.DeserializeObject(MessageTips.DecodeDetails(data.Details)) as JObject;
                    if (share != null)
                        outputHTML = string.Format("{0}", MessageTips.EncodeText(share["valueData"].ToString()));
                }
                else if (data.Type == 14)
                    outputHTML = MessageTips.Type14;
                else if (data.Type == 15)
                    outputHTML = MessageTips.Type6;
                else if (data.Type == 16)
                    outputHTML = MessageTips.Type16;
                else if (data.Type == 17)
                    outputHTML = MessageTips.Type16;
                else
                {
                    // This is the fallback for unlisted types, such as 0 or 12. Each "[img]"
                    // marker becomes the type 14 tip, and the text is then decorated. A null
                    // Details throws here and ends in the empty-string result.
                    outputHTML = data.Details.Replace("[img]", MessageTips.Type14);
                    outputHTML = MessageTips.Decorate(outputHTML);
                }

                return outputHTML;
            }
            catch (Exception ex)
            {
                LogManager.LogError($"====DalmeRia ERROR===={ex.ToString()}");
                return string.Empty;
            }
        }

        /// <summary>
        /// 格式化需要显示在聊天窗口中的消息
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="type">消息类型</param>
        /// <returns></returns>
        private string FormatMessageType(string content, int type)
        {
            try
            {
                if (type == 1)
                    content = MessageTips.Type1;
                else if (type == 2)
                    content = MessageTips.Type2;
                else if (type == 4)
                    content = MessageTips.Type4;
                else if (type == 5)
                    content = MessageTips.Type5;
                else if (type == 3)
                    content = MessageTips.Type3;
                else if (type == 6)
                    content = MessageTips.Type6;
                else if (type == 7)
                    content = MessageTips.Type7;
                else if (type == 8)
                    content = MessageTips.Type8;
                else if (type == 11)
                    content = MessageTips.Type11;
                else if (type == 13)
                    content = MessageTips.Type13;
                else if (type == 14)
                    content = MessageTips.Type14;
                else if (type == 15)
                    content = MessageTips.Type6;
                else if (type == 16)
                    content = MessageTips.Type16;
                else if (type == 17)
                    content = MessageTips.Type16;
                else
                {
                    content = content.Replace("[img]", MessageTips.Type14);
                    content = MessageTips.Decorate(content);
                }

                return content;
            }
            catch (Exception ex)
            {
                LogManager.LogError($"====DalmeRia ERROR===={ex.ToString()}");
                return string.Empty;
            }
        }

        /// <summary>
        /// 格式化问题内容
        /// </summary>
        /// <param name="title"></param>
        private void LoadBackUpQuestion(string title)
        {
            try
            {
                // A null or empty title returns at once. Nothing is sent to the page, not even the
                // default node.
                if (string.IsNullOrEmpty(title))
                    return;

                JObject jdata = new JObject();
                var answerList = new KnowledgeData().GetAnswers(title);

                if (answerList == null || answerList.Count == 0)
                {
                    // When no answers are found, the page shows its default node instead of an
                    // empty answer list.
                    UIThread(new Action(ShowDefaultNode));
                    return;
                }

                jdata["answers"] = answerList.ToJson();

                // JsonConvert.ToString with a single-quote delimiter escapes the compact JSON and
                // wraps it in single quotes. The page script therefore receives one JavaScript
                // string, for example '{"answers":...}', not an object literal.
                UIThread(() =>
                SendJavascriptCommands($"TF.addNodeNullable({JsonConvert.ToString(jdata.ToString(Formatting.None), '\'')});"));
            }
            catch (Exception ex)
            {
                LogManager.LogError($"====DalmeRia ERROR===={ex.ToString()}");
            }
        }

        /// <summary>
        /// 清空问题选项
        /// </summary>
        /// <param name="input"></param>
        private void ClearWORD(List<string> input, List<string> children = null, List<string> parents = null, List<string> backUp = null)
        {
            // Null lists are skipped. List.Remove drops only the first match, so an item listed
            // twice in a target list survives once unless input repeats it.
            if (input == null || input.Count == 0)
                return;
            foreach (string item in input)
            {
                if (children != null && children.Contains(item))
                    children.Remove(item);
                if (parents != null && parents.Contains(item))
                    parents.Remove(item);
                if (backUp != null && backUp.Contains(item))
                    backUp.Remove(item);
            }
        }
    }
}
