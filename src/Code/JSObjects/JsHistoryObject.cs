using System;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
        /// Each name is the function the page calls on this object; a call runs the handler added
        /// with it, passing the call's arguments.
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
            // The form that every handler below updates.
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
        void GetEvaluateLabels(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // A call with no argument is ignored without logging.
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // The argument is a JSON object string. An empty string or "null" yields null
                    // and ends the call, and JSON that is not an object throws and is logged.
                    JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    string visitorid = (string)data["visitorid"];
                    // A missing key gives a null token, which Convert turns into 0; a non-numeric
                    // value throws and is logged below.
                    long sessionid = Convert.ToInt64(data["sessionid"]);
                    int evaluateid = Convert.ToInt32(data["evaluateid"]);
                    // The remark arrives URL-encoded, so "good%21+ok" becomes "good! ok".
                    string evaluateremark = HttpUtility.UrlDecode((string)data["evaluateremark"]);
                    // The delegate runs on a pool thread and hands the form call to the UI thread
                    // through Invoke, so the page's call returns before the table is shown. An
                    // exception thrown inside it is not caught by this try block.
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
                Log.WriteLog("JSObject[" + GetType().Name + "->GetEvaluateLabels]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 获取访客详情
        /// </summary>
        void GetViewer(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        // Each call replaces the stored range; the title takes the keyword, which
                        // is 0 when the key is missing.
                        sessionIndex = new sessionParam();
                        sessionIndex.keyword = Convert.ToInt32(data["keyword"]);
                        sessionIndex.start = (string)data["start"];
                        sessionIndex.to = (string)data["to"];
                        jsFrom.Invoke(new Action(() =>
                        {
                            jsFrom.SetTitle(sessionIndex.keyword);
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("JSObject[" + GetType().Name + "->GetViewer]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 查看聊天详情
        /// </summary>
        void GetViewDataBySession(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // A missing or zero session id ends the call, as does empty content.
                    long sessionid = Convert.ToInt64(data["sessionid"]);
                    if (sessionid == 0)
                    {
                        return;
                    }
                    string content = (string)data["content"];
                    if (string.IsNullOrEmpty(content))
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        jsFrom.Invoke(new Action(() =>
                        {
                            jsFrom.AppendReceptionText(content);
                            jsFrom.ShowRight();
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("JSObject[" + GetType().Name + "->replyData]:" + ex.ToString());
                return;
            }
        }
        void AppendDetailText(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    // The text arrives URL-encoded; "+" and "%20" both decode to a space.
                    string text = HttpUtility.UrlDecode(b.Arguments[0].ToString());
                    jsFrom.AppendRightText(text);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("JSObject[" + GetType().Name + "->AppendDetailText]:" + ex.ToString());
                return;
            }
        }
        void AppendHistoryText(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string text = HttpUtility.UrlDecode(b.Arguments[0].ToString());
                    jsFrom.AppendLastText(text);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("JSObject[" + GetType().Name + "->AppendHistoryText]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 强制发送一条网页消息
        /// </summary>
        void Alert(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // Only building and showing the URL are inside the try below; an exception while
            // parsing leaves this method unlogged.
            if (b.Arguments != null && b.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                string url = (string)data["url"];
                string content = (string)data["content"];
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                try
                {
                    // A value that is not a URL is taken as a style name and placed into the
                    // visitor login address, with content as the openid and the current account,
                    // sid and operator ids appended.
                    if (url.IsUrl() == false)
                    {
                        url = SystemHelper.ConfigProperties.Value("wechatserver") + "visitor/login?style=" + url + "&openid=" + content + "&account_id=" + Config.AccountID + "&sid=" + Config.SID + "&operator_id=" + Config.OperatorID;
                    }
                    MessageBox.Show(url);
                }
                catch (Exception ex)
                {
                    Log.WriteLog("JSObject[" + GetType().Name + "->Alert]:" + ex.ToString());
                    return;
                }
            }
        }
        void Alert2(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // There is no argument check here, so a call without arguments throws and is
                // logged below.
                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                // Both content and type must be present before Alert3 is called.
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
                Log.WriteLog("JSObject[" + GetType().Name + "->Alert2]:" + ex.ToString());
                return;
            }
        }
        /// <summary>
        /// 用户提交评价
        /// </summary>
        void SubmitEvaluate(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    ViewerData data = JsonConvert.DeserializeObject<ViewerData>(b.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // Nothing is sent when there are no items; a null items list throws and is
                    // logged.
                    if (data.items.Count == 0)
                    {
                        return;
                    }
                    ResetChat.Send(LocalConfig.LocalArgument.Self.ID, data);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("JSObject[" + GetType().Name + "->SubmitEvaluate]:" + ex.ToString());
                return;
            }
        }
    }
}
