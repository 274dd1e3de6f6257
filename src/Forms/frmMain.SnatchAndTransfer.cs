/*
 * Sends transfer, snatch and callback requests for visitor sessions to the server and reports the
 * outcome in the embedded browser page. Each method builds request headers from its arguments,
 * issues a GET to the endpoint from UrlCommon.GetIMUrl on a background task, and reads the JSON
 * reply. It then posts the result back to the UI thread with BeginInvoke. Transfer and callback
 * show a success or failure message through the page's showMsg script, while snatch reloads the
 * cached session into the main frame when the request is not marked successful. Exceptions are
 * logged rather than rethrown, and callers get no return value.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using static WCClient.Code.Config;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;
using System.Management;
using System.Diagnostics.Eventing.Reader;
using System.Security.Policy;
using Image = System.Drawing.Image;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using KeyPressEventArgs = System.Windows.Forms.KeyPressEventArgs;
using Button = System.Windows.Forms.Button;

namespace WCClient.Forms
{
    #region IM样式
    /// <summary>
    /// 窗体类
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Returns as soon as the task starts; the caller learns the outcome only from the message
        /// shown in the page.
        /// </summary>
        public void IMTransfer(SessionItem session, string visitorid, long targetoperatorid, string remark)
        {
            // The whole body runs inside try, so an exception from the request or the parsing is
            // logged instead of faulting the unobserved task.
            new Task(() =>
            {
                try
                {
                    // Arguments travel as request headers, not query parameters, so numeric ids
                    // are turned into strings first.
                    Dictionary<string, string> header = new Dictionary<string, string>
                    {
                        {"sessionid", session.sessionid.ToString() },
                        {"visitorid", visitorid },
                        {"targetoperatorid", targetoperatorid.ToString() },
                        {"remark", remark }
                    };
                    // yrs takes the current DateTime ticks, so the URL changes from call to call;
                    // key carries Config.AccountID.
                    string url = $"{Config.ServerURL}{UrlCommon.GetIMUrl()}&key={Config.AccountID}&yrs={DateTime.Now.Ticks}";
                    string result = RequestCommon.HttpGetData(url, $"{UrlCommon.GetIMUrl()}", header);
                    bool success = false;
                    JObject res = null;
                    // A reply of exactly "1" is not parsed and leaves success false. Any other
                    // reply is parsed, and if it is not a JSON object res is null, res["success"]
                    // throws, and the catch logs it with no message shown.
                    if (string.Compare("1", result) != 0)
                    {
                        res = JsonConvert.DeserializeObject(result) as JObject;
                        // The success flag is set only when Check_Bool on the "success" field
                        // returns false.
                        if (!CheckData.Check_Bool(res["success"]))
                        {
                            success = true;
                        }
                    }
                    // BeginInvoke needs a live window handle, so a closed or not-yet-shown form
                    // skips the UI update silently.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        // ExecuteJavaScript is marshalled onto the UI thread from the background
                        // task.
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                ExecuteJavaScript($"showMsg(true, null, '转接访客成功');");
                            }
                            else
                            {
                                ExecuteJavaScript($"showMsg(false, null, '转接访客失败');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("EditIMRemark-error" + ex.ToString());
                }
            }).Start();
        }
        public void IMSnatch(SessionItem session, string visitorid)
        {
            new Task(() =>
            {
                try
                {
                    // The visitorid header comes from session.visitorid, while the visitorid
                    // parameter is used only for the cache key below.
                    Dictionary<string, string> header = new Dictionary<string, string>
                    {
                        {"sessionid", session.sessionid.ToString() },
                        {"visitorid", session.visitorid }
                    };
                    string url = $"{Config.ServerURL}{UrlCommon.GetIMUrl()}&key={Config.AccountID}&yrs={DateTime.Now.Ticks}";
                    string result = RequestCommon.HttpGetData(url, $"{UrlCommon.GetIMUrl()}", header);
                    bool success = false;
                    JObject res = null;
                    string message = string.Empty;
                    if (string.Compare("1", result) != 0)
                    {
                        res = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(res["success"]))
                        {
                            success = true;
                        }
                        else
                        {
                            // When the reply is not counted as success, a non-empty "msg" field is
                            // passed to ShowSessionMessage for this session; an empty one is
                            // ignored.
                            message = CheckData.Check_String(res["msg"]);
                            if (string.Compare("", message) != 0)
                            {
                                ShowSessionMessage(session.sessionid, message);
                            }
                        }
                    }
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            // Nothing is refreshed when the request counts as a success.
                            if (success)
                            {
                                return;
                            }
                            // Reloads the session from cache, replacing the captured variable; for
                            // visitorid "v1" the key is "session_v1_item".
                            session = SessionCacheManager.GetCacheModel<SessionItem>("session_" + visitorid + "_item", "");
                            // Serialized without indentation, the session is passed as an object
                            // literal to refreshSession in the frame named "main".
                            Chromium.Browser.GetFrame("main").ExecuteJavaScript("refreshSession(" + JsonConvert.SerializeObject(session, Formatting.None) + ");");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("EditIMRemark-error" + ex.ToString());
                }
            }).Start();
        }
    }
    #endregion

    #region 预约样式
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Sends a callback request to a target operator under a target account and URL, reporting
        /// only success or failure.
        /// </summary>
        public void CallBackRequest(string visitorid, long targetoperatorid, string targeturl, long targetaccountid, string remark)
        {
            new Task(() =>
            {
                try
                {
                    // Only these five headers are sent; no session id is included here, unlike the
                    // transfer and snatch requests.
                    Dictionary<string, string> header = new Dictionary<string, string>
                    {
                        {"visitorid", visitorid },
                        {"targetoperatorid", targetoperatorid.ToString()},
                        {"remark", remark },
                        {"targeturl", targeturl },
                        {"targetaccountid", targetaccountid.ToString()}
                    };
                    string url = $"{Config.ServerURL}{UrlCommon.GetIMUrl()}&key={Config.AccountID}&yrs={DateTime.Now.Ticks}";
                    string result = RequestCommon.HttpGetData(url, $"{UrlCommon.GetIMUrl()}", header);
                    bool success = false;
                    JObject res = null;
                    // The same rules as in the transfer request apply: "1" skips parsing, and a
                    // non-object reply ends in the catch block.
                    if (string.Compare("1", result) != 0)
                    {
                        res = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(res["success"]))
                        {
                            success = true;
                        }
                    }
                    // The form must still have a live handle before the result can be posted to
                    // the UI thread.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                ExecuteJavaScript($"showMsg(true, null, '发送成功');");
                            }
                            else
                            {
                                ExecuteJavaScript($"showMsg(false, null, '发送失败');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are written under the CallBackRequest label, and the user sees no
                    // message.
                    LogHelper.Log("CallBackRequest-error" + ex.ToString());
                }
            }).Start();
        }


    }
    #endregion
}
