/*
 * Exposes named functions to the JavaScript of the chat-history page hosted in Chromium and
 * forwards each call to the owning frmHistory form. Most handlers take one argument, either a JSON
 * string or URL-encoded text, parse it, and then either pass the values to the form or return a
 * value to the script through SetReturnValue. Work started on a delegate's BeginInvoke reaches the
 * form again through Control.Invoke or BeginInvoke. Download is the only handler that answers the
 * page later, by running ui.searchComplete once the export finishes. Exceptions are logged with
 * the class and handler name and then swallowed, so the script never receives an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
using WCClient.Forms;
namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 聊天服务记录查询页面记录事件
    /// </summary>
    public partial class JsHistoryObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 所属的历史记录窗体
        /// </summary>
        private frmHistory jsFrom;
        /// <summary>
        /// 最近一次查看的访客范围
        /// </summary>
        private sessionParam sessionIndex;

        /// <summary>
        /// 访客查看范围
        /// </summary>
        private class sessionParam
        {
            /// <summary>
            /// Filter that GetViewer captures from the page: keyword becomes the form title, and
            /// start and to are kept as the raw strings the script sent.
            /// </summary>
            public int keyword;
            public string start;
            public string to;
        }

        /// <summary>
        /// Each AddFunction name is the identifier the page script calls, so renaming one breaks
        /// the matching JavaScript call. Execute handlers run only when the script invokes them,
        /// and jsFrom is set in this constructor before that can happen.
        /// </summary>
        internal JsHistoryObject(frmHistory frm)
        {
            this.AddFunction("alert").Execute += Alert;
            this.AddFunction("alert2").Execute += Alert2;
            this.AddFunction("GetViewDataBySession").Execute += GetViewDataBySession;
            this.AddFunction("AppendReceptionText").Execute += AppendReceptionText;
            this.AddFunction("AppendHistoryText").Execute += AppendHistoryText;
            this.AddFunction("AppendDetailText").Execute += AppendDetailText;
            this.AddFunction("Download").Execute += Download;
            this.AddFunction("formatTime").Execute += formatTime;
            this.AddFunction("SubmitEvaluate").Execute += SubmitEvaluate;
            jsFrom = frm;
            this.AddFunction("GetEvaluateLabels").Execute += GetEvaluateLabels;
            this.AddFunction("GetGroups").Execute += GetGroups;
            this.AddFunction("GetSessionCount").Execute += GetSessionCount;
            this.AddFunction("GetSessions").Execute += GetSessions;
            this.AddFunction("GetViewer").Execute += GetViewer;
        }
        /// <summary>
        /// 获取评价表单
        /// </summary>
        void GetEvaluateLabels(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument is a JSON object string. A malformed string throws inside the
                    // try, so it is logged and ignored rather than passed on to the page.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    string visitorid = (string)data["visitorid"];
                    // A missing key gives a null token, and Convert.ToInt64(null) and
                    // Convert.ToInt32(null) both return 0, so absent ids reach ShowTable as 0
                    // instead of throwing.
                    long sessionid = Convert.ToInt64(data["sessionid"]);
                    int evaluateid = Convert.ToInt32(data["evaluateid"]);
                    // The remark arrives URL-encoded from the page and is decoded here, so
                    // "%E5%A5%BD+x" becomes readable text and '+' becomes a space.
                    string evaluateremark = HttpUtility.UrlDecode((string)data["evaluateremark"]);
                    // All values are read before the delegate starts, so parse errors surface in
                    // this try. ShowTable then runs on the form's UI thread through Invoke.
                    new Action(() =>
                    {
                        jsFrom.Invoke(new Action(() =>
                        {
                            jsFrom.ShowTable(visitorid, evaluateid, sessionid, evaluateremark);
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->GetEvaluateLabels]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 获取访客详情
        /// </summary>
        void GetViewer(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        // A new sessionParam replaces the previous one rather than changing it, so
                        // the lambda passed to Invoke reads a fully populated object.
                        sessionIndex = new sessionParam();
                        sessionIndex.keyword = Convert.ToInt32(data["keyword"]);
                        sessionIndex.start = (string)data["start"];
                        sessionIndex.to = (string)data["to"];
                        // SetTitle receives only the keyword. The start and to values stay in
                        // sessionIndex.
                        jsFrom.Invoke(new Action(() =>
                        {
                            jsFrom.SetTitle(sessionIndex.keyword);
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->GetViewer]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 查看聊天详情
        /// </summary>
        void GetViewDataBySession(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // A missing sessionid converts to 0 and is treated the same as an explicit 0,
                    // so the call is dropped before any UI work starts.
                    long sessionid = Convert.ToInt64(data["sessionid"]);
                    if (sessionid == 0)
                    {
                        return;
                    }
                    string content = (string)data["content"];
                    // An empty or missing content string also ends the call, so the reception pane
                    // is never cleared or opened with blank text.
                    if (string.IsNullOrEmpty(content))
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        jsFrom.Invoke(new Action(() =>
                        {
                            // The content is appended to the reception pane first, and then
                            // ShowRight is called, both on the UI thread.
                            jsFrom.AppendReceptionText(content);
                            jsFrom.ShowRight();
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->replyData]:" + ex.ToString());
                return;
            }
        }
        void AppendDetailText(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The page sends URL-encoded text, which is decoded before it goes to the
                    // right-hand detail area. Unlike the JSON handlers, this one calls the form
                    // directly on the handler's thread.
                    string text = HttpUtility.UrlDecode(e.Arguments[0].ToString());
                    jsFrom.AppendRightText(text);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->AppendDetailText]:" + ex.ToString());
                return;
            }
        }
        void AppendHistoryText(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The same decode-and-forward pattern as AppendDetailText, but the text goes
                    // to AppendLastText.
                    string text = HttpUtility.UrlDecode(e.Arguments[0].ToString());
                    jsFrom.AppendLastText(text);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->AppendHistoryText]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 强制发送一条网页消息
        /// </summary>
        void Alert(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // Parsing happens outside the try below, and only the URL building and the message
                // box are inside it.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                string url = (string)data["url"];
                string content = (string)data["content"];
                // Without a url value nothing is shown. A missing content is allowed and ends up
                // empty in the built query.
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                try
                {
                    // When the value is not a URL according to CheckData.IsUrl, it is used as the
                    // style parameter of a visitor login URL. For example, url "abc" with content
                    // "xyz" gives WeChatHost +
                    // "visitor/login?style=abc&openid=xyz&account_id=…&sid=…&operator_id=…" built
                    // from Config.
                    if (CheckData.IsUrl(url) == false)
                    {
                        url = Config.WeChatHost + "visitor/login?style=" + url + "&openid=" + content + "&account_id=" + Config.AccountID + "&sid=" + Config.SID + "&operator_id=" + Config.OperatorID;
                    }
                    // The resulting URL is shown to the user in a plain message box instead of
                    // being opened.
                    MessageBox.Show(url);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSObject[" + GetType().Name + "->Alert]:" + ex.ToString());
                    return;
                }
            }
        }
        void Alert2(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // No argument check is made here. A call with no arguments throws inside the try
                // and is only logged.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                // Both content and type keys must be present. Their token values are turned into
                // strings with ToString before Alert3 picks the icon.
                if (data["content"] == null)
                {
                    return;
                }
                if (data["type"] == null)
                {
                    return;
                }
                Alert3(data["content"].ToString(), data["type"].ToString());
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->Alert2]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 用户提交评价
        /// </summary>
        void SubmitEvaluate(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument is deserialized straight into ViewerData rather than a JObject.
                    ViewerData data = JsonConvert.DeserializeObject<ViewerData>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // An evaluation with no items is not sent.
                    if (data.items.Count == 0)
                    {
                        return;
                    }
                    // The evaluation is sent under the current operator id from Config.
                    ResetChat.Send(Config.OperatorID, data);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->SubmitEvaluate]:" + ex.ToString());
                return;
            }
        }
            /// <summary>
        /// 追加接待内容
        /// </summary>
        void AppendReceptionText(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string text = HttpUtility.UrlDecode(e.Arguments[0].ToString());
                    jsFrom.AppendReceptionText(text);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->AppendReceptionText]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 查询会话记录，或翻页
        /// </summary>
        void GetSessions(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // An object whose only key is PageIndex counts as paging. For example,
                    // {"PageIndex":3} calls PageChange(3), while {"PageIndex":3,"keyword":"a"} has
                    // two keys and starts a new search with the whole object.
                    if (data.Count == 1 && data["PageIndex"] != null)
                    {
                        jsFrom.PageChange(CheckData.Check_Int(data["PageIndex"]));
                    }
                    else
                    {
                        jsFrom.BeginSearch(data);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->GetSessions]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 当前查询的会话总数
        /// </summary>
        void GetSessionCount(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The form's current totalRecord is returned to the script synchronously as the
                // call's result.
                e.SetReturnValue(jsFrom.totalRecord);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->GetSessionCount]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 获取坐席分组
        /// </summary>
        void GetGroups(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The operator group cache is read with a null first argument and an empty string
                // second argument. The list is returned to the page as compact JSON.
                List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                e.SetReturnValue(JsonConvert.SerializeObject(groups, Formatting.None));
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->GetGroups]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 格式化时间
        /// </summary>
        void formatTime(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument is parsed by CheckData.Check_DateTime. A result equal to
                    // DateTime.MinValue is returned as an empty string. Any other value is
                    // returned in 24-hour "yyyy-MM-dd HH:mm:ss" form.
                    DateTime time = CheckData.Check_DateTime(e.Arguments[0].ToString());
                    e.SetReturnValue(time == DateTime.MinValue ? "" : time.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->formatTime]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 导出当前查询的会话记录
        /// </summary>
        void Download(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The form's time range, sql and order are copied on this thread before the dialog
                // opens. The background export then works on these copies, not on the form fields.
                DateTime begin = jsFrom.beginTime;
                DateTime end = jsFrom.endTime;
                string sql = jsFrom.sql;
                string order = jsFrom.order;

                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.Filter = "Excel 2003(*.xls)|*.xls|Excel 2007以上(*.xlsx)|*.xlsx";
                // The suggested name joins the begin and end dates as yyyyMMdd with an underscore
                // and ends in .xls. The user can still pick the .xlsx filter or change the name.
                saveFileDialog1.FileName = begin.ToString("yyyyMMdd") + "_" + end.ToString("yyyyMMdd") + ".xls";
                if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string filename = saveFileDialog1.FileName;
                // The query and the Excel write run on a delegate's BeginInvoke, so the dialog
                // handler returns at once.
                new Action(() =>
                {
                    DataTable data = new HSessionData().GetHistoryData(begin, end, sql, order);
                    // 没有记录时不写文件
                    bool success = data != null && data.Rows.Count > 0 && NPOIHelper.DataTableToExcel(data, filename, true);
                    // The form may have been closed while the export ran, and calling BeginInvoke
                    // on a disposed form or one without a handle would throw, so the result is
                    // dropped in that case.
                    if (!jsFrom.IsHandleCreated || jsFrom.IsDisposed)
                    {
                        return;
                    }
                    jsFrom.BeginInvoke(new Action(() =>
                    {
                        // The page learns the outcome by running ui.searchComplete with the
                        // succeeded or failed message text. The message is placed inside single
                        // quotes in the script string.
                        jsFrom.Chromium.ExecuteJavascript("ui.searchComplete('" + (success ? MessageText.ExportSucceeded : MessageText.ExportFailed) + "')");
                    }));
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject[" + GetType().Name + "->Download]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 弹出提示
        /// </summary>
        void Alert3(string content, string type)
        {
            // Type matching is exact and case-sensitive: "error" gives the Error icon, "warning"
            // gives the Warning icon, and any other value, such as "Error" or "info", falls back
            // to Information.
            MessageBoxIcon icon = MessageBoxIcon.Information;
            if (type == "error")
            {
                icon = MessageBoxIcon.Error;
            }
            else if (type == "warning")
            {
                icon = MessageBoxIcon.Warning;
            }
            // The box always uses AppInfo.AppTitle as its caption and shows a single OK button.
            MessageBox.Show(content, AppInfo.AppTitle, MessageBoxButtons.OK, icon);
        }
    }
}
