/*
 * Runs the form's reactions to a data sync, message display and answer lookup. When a sync
 * succeeds, the server sync time is formatted and pushed to the page through a script call, and
 * the question view refresh is started asynchronously. The two ConvertStringDecode overloads turn
 * a message into display text by its numeric type, using resource texts, JSON fields or a decoded
 * body. ShowAnswers queries the knowledge data and hands the result to the UI through Invoke.
 * RemoveFromLists prunes shared entries from up to three lists in place.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Properties;
using static ResourceLookup.StringTable;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗体类，继承自Formium基類，實現應用主界面功能
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 同步數據成功回調方法
        /// </summary>
        /// <param name="sender">事件發送者</param>
        /// <param name="e">同步數據成功事件參數</param>
        void OnSynchDataSuccess(object sender, SynchDataSuccessEventArgs e)
        {
            // SynchData.ServerTicks is read as DateTime ticks and cut to minute precision with the
            // pattern yyyy-MM-dd HH:mm. It is then serialized without indentation and wrapped
            // between two script fragments before it runs in the page. A failed cast of e.data
            // below is logged and swallowed like any other exception.
            try
            {
                // 檢查是否有同步數據
                if (e.data == null)
                {
                    // With no payload, neither the sync time nor the question view is touched.
                    return;
                }

                // 創建JSON對象存儲同步時間
                JObject jdata = new JObject();

                // 將時間字符串添加到JSON對象
                jdata.Add("SynchTime", new DateTime(SynchData.ServerTicks).ToString("yyyy-MM-dd HH:mm"));

                // 將同步時間傳給界面
                ExecuteJavaScript(GetString(23676) + jdata.ToString(Formatting.None) + GetString(19966));

                // 當前同步數據
                DummySynchData data = (DummySynchData)e.data;

                // 檢查是否無數據
                if (data.NoData)
                {
                    // A NoData payload still has had its sync time sent to the page, but the view
                    // refresh is skipped. Otherwise UpdateQuestionView is queued through
                    // BeginInvoke, so this handler returns without waiting for it.
                    return;
                }

                // 異步更新題目視圖
                new Action(() => UpdateQuestionView(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // 記錄錯誤信息
                LogHelper.Error($"OnSynchDataSuccess處理時出現異常：\n{ex.ToString()}");
            }
        }

        /// <summary>
        /// 字符串解码转换方法
        /// 根据消息类型将原始内容字符串解码转换为可显示的文本
        /// </summary>
        /// <param name="message">消息对象</param>
        /// <returns>转换后的可显示字符串</returns>
        string ConvertStringDecode(MessageItem message)
        {
            // Parsing in types 9 and 10, a missing JSON key or a null Content in the default path
            // makes this catch log the error and return an empty string.
            try
            {
                // 获取消息的原始内容
                string content = message.Content;

                // Most types map to a fixed resource text and ignore the content. Only 9 and 10
                // read the JSON body, and unlisted types reach the default branch.
                switch (message.MsgType)
                {
                    case 1:
                        return Resources.MsgType1;
                    case 2:
                        return Resources.MsgType2;
                    case 4:
                        return Resources.MsgType4;
                    case 5:
                        return Resources.MsgType5;
                    case 3:
                        return Resources.MsgType3;
                    case 6:
                        return Resources.MsgType6;
                    case 7:
                        return Resources.MsgType7;
                    case 8:
                        return Resources.MsgType8;
                    case 11:
                        return Resources.MsgType11;
                    case 13:
                        return Resources.MsgType13;
                    // The content is normalized and then parsed. If the result is not a JSON
                    // object, for example a JSON array, obj is null and the raw content is
                    // returned unchanged.
                    case 9:
                        {
                            // 解析消息内容为JObject
                            JObject obj = JsonConvert.DeserializeObject(NormalizeJson(message.Content)) as JObject;

                            // 如果对象存在，根据子类型格式化内容
                            if (obj != null)
                            {
                                // Both branches insert the same encoded field value. SubMsgType 2
                                // uses one format template, and any other sub-type, including 0,
                                // uses the other.
                                if (message.SubMsgType == 2)
                                {
                                    content = string.Format(GetString(23786), EncodeText(obj[GetString(23804)].ToString()));
                                }
                                else
                                {
                                    content = string.Format(GetString(23824), EncodeText(obj[GetString(23804)].ToString()));
                                }
                            }
                            return content;
                        }
                    // Works like type 9, but there is no sub-type check and only one template.
                    case 10:
                        {
                            // 解析消息内容为JObject
                            JObject item = JsonConvert.DeserializeObject(NormalizeJson(message.Content)) as JObject;

                            // 如果对象存在，格式化内容
                            if (item != null)
                            {
                                content = string.Format(GetString(23844), EncodeText(item[GetString(23804)].ToString()));
                            }
                            return content;
                        }
                    case 14:
                        return Resources.MsgType14;
                    case 15:
                        return Resources.MsgType6;
                    case 16:
                        return Resources.MsgType16;
                    case 17:
                        return Resources.MsgType16;
                    // Each occurrence of the marker string is replaced with the MsgType14 resource
                    // text, and the whole content is then decoded.
                    default:
                        // 默认替换后解码原始内容
                        content = message.Content.Replace(GetString(23870), Resources.MsgType14);
                        return DecodeText(content);
                }
            }
            catch (Exception ex)
            {
                // 记录错误信息
                LogHelper.Error($"ConvertStringDecode处理时出现异常：\n{ex.ToString()}");
                // Callers get an empty string rather than null when conversion fails.
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据消息类型将字符串转换为可显示的文本
        /// </summary>
        /// <param name="content">原始内容</param>
        /// <param name="msgType">消息类型整数值</param>
        /// <returns>转换后的可显示字符串</returns>
        string ConvertStringDecode(string content, int msgType)
        {
            // Same mapping as the MessageItem overload, but types 9 and 10 have no JSON handling
            // here. They fall to default and are decoded as plain text.
            try
            {
                switch (msgType)
                {
                    case 1:
                        return Resources.MsgType1;
                    case 2:
                        return Resources.MsgType2;
                    case 4:
                        return Resources.MsgType4;
                    case 5:
                        return Resources.MsgType5;
                    case 3:
                        return Resources.MsgType3;
                    case 6:
                        return Resources.MsgType6;
                    case 7:
                        return Resources.MsgType7;
                    case 8:
                        return Resources.MsgType8;
                    case 11:
                        return Resources.MsgType11;
                    case 13:
                        return Resources.MsgType13;
                    case 14:
                        return Resources.MsgType14;
                    case 15:
                        return Resources.MsgType6;
                    case 16:
                        return Resources.MsgType16;
                    case 17:
                        return Resources.MsgType16;
                    default:
                        // 默认替换后解码原始内容
                        content = content.Replace(GetString(23870), Resources.MsgType14);
                        // A null content throws at the Replace call above, and the catch below
                        // turns that into an empty string.
                        return DecodeText(content);
                }
            }
            catch (Exception ex)
            {
                // 记录错误信息
                LogHelper.Error($"ConvertStringDecode处理时出现异常：\n{ex.ToString()}");
                return string.Empty;
            }
        }

        /// <summary>
        /// 加载问题对应的答案并显示在界面
        /// </summary>
        /// <param name="question">问题文本</param>
        void ShowAnswers(string question)
        {
            // Both UI updates go through Invoke, which runs them on the form's thread and waits
            // for them to finish, so this method can be called from a worker thread.
            try
            {
                // 问题为空时直接返回
                if (string.IsNullOrEmpty(question))
                {
                    return;
                }

                // The object is filled only when at least one answer exists.
                JObject jdata = new JObject();

                // 从知识库获取答案
                List<QuestionAnswerItem> answers = new KnowledgeData().GetAnswers(question);

                // 没有答案时显示空结果
                if (answers == null || answers.Count == 0)
                {
                    // A null result and an empty list both show the no-answer state.
                    Invoke(new Action(ShowNoAnswer));
                    return;
                }

                // The whole answer list is serialized under one key. Two answers give an object
                // holding a single array of two items.
                jdata.Add(GetString(23988), JToken.FromObject(answers));
                Invoke(new Action(() => ShowAnswerList(jdata)));
            }
            catch (Exception ex)
            {
                // 记录错误信息
                LogHelper.Error(GetString(24006) + ex.ToString());
            }
        }

        /// <summary>
        /// 从其他列表中移除给定列表中的项
        /// </summary>
        /// <param name="items">要移除的项</param>
        /// <param name="first">第一个目标列表</param>
        /// <param name="second">第二个目标列表</param>
        /// <param name="third">第三个目标列表</param>
        void RemoveFromLists(List<string> items, List<string> first = null, List<string> second = null, List<string> third = null)
        {
            // Null or empty items means there is nothing to remove. A null target list is skipped
            // on its own without stopping the others.
            if (items == null || items.Count == 0) return;
            foreach (string item in items)
            {
                if (first != null && first.Contains(item))
                {
                    // List.Remove deletes only the first match. If a target holds "a" twice and
                    // items holds "a" once, one "a" remains; if items holds "a" twice, both are
                    // removed.
                    first.Remove(item);
                }
                if (second != null && second.Contains(item))
                {
                    second.Remove(item);
                }
                if (third != null && third.Contains(item))
                {
                    third.Remove(item);
                }
            }
        }
    }
}
