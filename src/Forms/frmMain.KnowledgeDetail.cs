/*
 * Handles part of the main form's work with its embedded web page: sync progress, HTML for message
 * and question content, knowledge answers, and trimming question lists. The progress handler first
 * sends the last server sync time to a page callback and only then moves the stepped progress bar
 * on the UI thread. The two content converters pick a fixed HTML snippet from Common by a numeric
 * type code and otherwise rewrite inline markers in the raw text. showKnowledgeDetail loads
 * answers by id and passes them to a page callback as JSON. Every method logs exceptions and
 * swallows them; the string methods return an empty string instead.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Controls;
using WCClient.Properties;

namespace WCClient.Forms
{
	public partial class frmMain : Formium
	{
        /// <summary>
        /// Runs on each progress step of a data sync. The page callback fires before the NoData
        /// check, so the page gets the sync time even when the step brought no new data.
        /// </summary>
        private void smoothlyProgress1_OnPorgressChanged(object sender, SynchDataSuccessEventArgs e)
        {
            try
            {
                DummySynchData data;
                if (e.data == null)
                {
                    return;
                }
                JObject jdata = new JObject();
                // SynchData.ServerTicks is read as DateTime ticks and formatted as a 14-digit
                // year-to-second string with no separators.
                jdata.Add("lastSynchTicks", new DateTime(SynchData.ServerTicks).ToString("yyyyMMddHHmmss"));
                this.ExecScriptAsync(Common.CmdToJS("CommonUtils.SynchDataCallBack", JsonConvert.SerializeObject(jdata, Formatting.None), "newData"));
                // A payload of any type other than DummySynchData throws here and ends in the
                // catch below, after the page callback has already run.
                data = (DummySynchData)e.data;
                if (data.NoData)
                {
                    return;
                }
                // The update is queued asynchronously and then marshalled to the progress
                // control's thread with Invoke, so this handler returns without waiting for the
                // bar to change.
                new Action(delegate
                {
                    this.steppedProgress1.Invoke(new Action(delegate
                    {
                        this.steppedProgress1.CurrentValue = e.percent;
                    }));
                }).BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                // The log entry is the name of the current method, a colon, then the full
                // exception text.
                Log4netHelper.ERROR(new StackFrame().GetMethod().Name + ':' + exp.ToString());
            }
        }
        /// <summary>
        /// Turns a message item into display HTML. The item's mType selects the output and md5Flag
        /// is the default content. Types 16 and 17 both give FormHtml, and types 6 and 15 both give
        /// FanYiHtml.
        /// </summary>
        private string answerItemToXml(MessageItem item)
        {
            try
            {
                string xmlData = item.md5Flag;
                if (item.mType == 1)
                {
                    xmlData = Common.ButtonHtml;
                }
                else if (item.mType == 15)
                {
                    xmlData = Common.FanYiHtml;
                }
                else if (item.mType == 2)
                {
                    xmlData = Common.TextHtml;
                }
                else if (item.mType == 14)
                {
                    xmlData = Common.FontHtml;
                }
                else if (item.mType == 4)
                {
                    xmlData = Common.DlgHtml;
                }
                else if (item.mType == 10)
                {
                    // Type 10 decodes md5Flag and parses it as JSON. If the result is not a JSON
                    // object, xmlData stays as the raw md5Flag.
                    JObject jdata = JsonConvert.DeserializeObject(Common.DecodeContent(item.md5Flag)) as JObject;
                    if (jdata != null)
                    {
                        // The "url" value is HTML-encoded before it goes into the src attribute,
                        // so quotes in it cannot end the attribute.
                        xmlData = string.Format("<audio controls=\"controls\" src=\"{0}\"></audio>", WebUtility.HtmlEncode((string)jdata["url"]));
                    }
                }
                else if (item.mType == 5)
                {
                    xmlData = Common.UrlHtml;
                }
                else if (item.mType == 16)
                {
                    xmlData = Common.FormHtml;
                }
                else if (item.mType == 17)
                {
                    xmlData = Common.FormHtml;
                }
                else if (item.mType == 9)
                {
                    // Type 9 reads "url" the same way as type 10. contentType 2 gives an inline
                    // image, and any other value gives a link that opens in a new window and shows
                    // the URL as its text.
                    JObject jdata = JsonConvert.DeserializeObject(Common.DecodeContent(item.md5Flag)) as JObject;
                    if (jdata != null)
                    {
                        if (item.contentType == 2)
                        {
                            xmlData = string.Format("<img src=\"{0}\" />", WebUtility.HtmlEncode(Common.ReplaceUrlCodeToView((string)jdata["url"])));
                        }
                        else
                        {
                            xmlData = string.Format("<a href=\"{0}\" target=\"_blank\">{0}</a>", WebUtility.HtmlEncode(Common.ReplaceUrlCodeToView((string)jdata["url"])));
                        }
                    }
                }
                else if (item.mType == 6)
                {
                    xmlData = Common.FanYiHtml;
                }
                else if (item.mType == 3)
                {
                    xmlData = Common.ImageHtml;
                }
                else if (item.mType == 7)
                {
                    xmlData = Common.MessageProcessHtml;
                }
                else if (item.mType == 8)
                {
                    xmlData = Common.GetChatHtml;
                }
                else if (item.mType == 11)
                {
                    xmlData = Common.ChoiceButtonHtml;
                }
                else if (item.mType == 13)
                {
                    xmlData = Common.CommonHtml;
                }
                else
                {
                    // Fallback for unlisted types: every "[Image|" and "[Button|" marker in the
                    // raw text is replaced by a snippet, then key codes are converted. A null
                    // md5Flag throws here, and the method returns an empty string.
                    xmlData = item.md5Flag.Replace("[Image|", Common.FontHtml);
                    xmlData = xmlData.Replace("[Button|", Common.ButtonHtml);
                    xmlData = Common.ReplaceKeyCodeToView(xmlData);
                }
                return xmlData;
            }
            catch (Exception exp)
            {
                Log4netHelper.ERROR(new StackFrame().GetMethod().Name + ':' + exp.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Same type-to-snippet mapping as answerItemToXml, but it takes the raw content and type
        /// directly. Types 9 and 10 are not handled here, so for example mType 9 goes to the
        /// fallback branch and its content is treated as marker text.
        /// </summary>
        private string questionContentToHtml(string md5Flag, int mType)
        {
            try
            {
                string xmlData = md5Flag;
                if (mType == 1)
                {
                    xmlData = Common.ButtonHtml;
                }
                else if (mType == 15)
                {
                    xmlData = Common.FanYiHtml;
                }
                else if (mType == 4)
                {
                    xmlData = Common.DlgHtml;
                }
                else if (mType == 5)
                {
                    xmlData = Common.UrlHtml;
                }
                else if (mType == 16)
                {
                    xmlData = Common.FormHtml;
                }
                else if (mType == 17)
                {
                    xmlData = Common.FormHtml;
                }
                else if (mType == 6)
                {
                    xmlData = Common.FanYiHtml;
                }
                else if (mType == 3)
                {
                    xmlData = Common.ImageHtml;
                }
                else if (mType == 7)
                {
                    xmlData = Common.MessageProcessHtml;
                }
                else if (mType == 8)
                {
                    xmlData = Common.GetChatHtml;
                }
                else if (mType == 11)
                {
                    xmlData = Common.ChoiceButtonHtml;
                }
                else if (mType == 13)
                {
                    xmlData = Common.CommonHtml;
                }
                else if (mType == 2)
                {
                    xmlData = Common.TextHtml;
                }
                else if (mType == 14)
                {
                    xmlData = Common.FontHtml;
                }
                else
                {
                    xmlData = md5Flag.Replace("[Image|", Common.FontHtml);
                    xmlData = xmlData.Replace("[Button|", Common.ButtonHtml);
                    xmlData = Common.ReplaceKeyCodeToView(xmlData);
                    // Unlike the answer fallback, question text also has face codes converted
                    // after key codes.
                    xmlData = Common.ReplaceFaceCodeToView(xmlData);
                }
                return xmlData;
            }
            catch (Exception exp)
            {
                Log4netHelper.ERROR(new StackFrame().GetMethod().Name + ':' + exp.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches the answers for a knowledge id and hands them to the page. An empty id does
        /// nothing, and no page callback is made.
        /// </summary>
        private void showKnowledgeDetail(string id)
        {
            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    return;
                }
                List<QuestionAnswerItem> items = new KnowledgeData().GetAnswers(id);
                JObject jdata = new JObject();
                // A null or empty result still calls the page callback, without arguments, so the
                // page is told the lookup found nothing.
                if (items == null || items.Count == 0)
                {
                    this.Invoke(new Action(delegate ()
                    {
                        this.ExecScriptAsync(Common.CmdToJS("CommonUtils.ShowKnowledgeDetailCallBack"));
                    }));
                    return;
                }
                // The answers are serialized under a "list" key, which gives {"list":[...]} with
                // one element per answer item.
                jdata.Add("list", JToken.FromObject(items));
                this.Invoke(new Action(delegate ()
                {
                    this.ExecScriptAsync(Common.CmdToJS("CommonUtils.ShowKnowledgeDetailCallBack", JsonConvert.SerializeObject(jdata, Formatting.None)));
                }));
            }
            catch (Exception exp)
            {
                Log4netHelper.ERROR(new StackFrame().GetMethod().Name + ':' + exp.ToString());
            }
        }
        /// <summary>
        /// 将当前匹配的问题内容取出，去除相同的
        /// </summary>
        private void clearSameAsCurrentQuestionRow(List<string> list1, List<string> list2 = null, List<string> list3 = null, List<string> list4 = null)
        {
            // Removes from list2, list3 and list4 each question that appears in list1; any of
            // those three may be null. List.Remove drops only the first match, so with list1 ["a"]
            // and list2 ["a","a","b"], list2 ends as ["a","b"]. list1 must not be the same list
            // object as any of the others, because removing from a list while it is being
            // enumerated throws.
            if (list1 == null || list1.Count == 0)
            {
                return;
            }
            foreach (string question in list1)
            {
                if (list2 != null && list2.Contains(question))
                {
                    list2.Remove(question);
                }
                if (list3 != null && list3.Contains(question))
                {
                    list3.Remove(question);
                }
                if (list4 != null && list4.Contains(question))
                {
                    list4.Remove(question);
                }
            }
        }
    }
}
