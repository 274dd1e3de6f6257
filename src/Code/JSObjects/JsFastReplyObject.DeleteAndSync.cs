/*
 * Deletes and uploads quick replies from a browser-hosted page. Each public method runs its HTTP
 * request on a new background thread, keeps the outcome in local variables, then marshals a single
 * UI update back through browserControl.BeginInvoke. Scripts run in a named frame and the main
 * page report results. A successful delete also removes the local copy and resynchronizes reply
 * data. A successful upload removes the local database row. Exceptions are only logged, so the
 * page gets no message in that case.
 */
using System;
using System.Collections.Generic;

using WCClient.Code.Common;
using System.Windows.Forms;
using System.Threading;
using Chromium.WebBrowser;
using Chromium;
using Newtonsoft.Json;
using System.Web.UI;
using System.Web;
using System.Dynamic;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsFastReplyObject : JSObject
    {
        public void DeleteFastReply(JObject data)
        {
            // The id is read from data on the calling thread before the worker starts, and the
            // lambda captures it.
            int id = (int)data["id"];
            new Thread(new ThreadStart(delegate()
            {
                try
                {
                    Dictionary<string, string> postdata = new Dictionary<string, string>();
                    postdata.Add(OldData.KEY_UID, id.ToString());
                    // Appending DateTime.Now.Ticks makes each request URL differ from the previous
                    // one.
                    string url = Config.ServerURL + OldData.Fun_Reply_FastDel + "?aid=" + Config.AccountID + Custom_Control_DB.GetPublicClientPara + (DateTime.Now.Ticks);
                    string result = RequestCommon.HttpGetData(url, "POST", postdata);
                    var success = false;
                    string error = string.Empty;
                    // An empty response skips parsing, so success stays false and error stays
                    // empty, and the page shows the generic failure text.
                    if (String.Compare("", result) != 0)
                    {
                        JObject jo = JsonConvert.DeserializeObject(result) as JObject;
                        // The result flag is negated, so the delete counts as successful only when
                        // the Result field checks as false.
                        bool res = !CheckData.Check_Bool(jo[OldData.Result]);
                        if (res)
                        {
                            success = true;
                            // The local copy is removed only after the server has confirmed the
                            // delete.
                            DeleteLocalFastReply(id);
                        }
                        else
                        {
                            error = CheckData.Check_String(jo[OldData.Msg]).ToString();
                        }
                    }
                    // The handle and disposal checks keep BeginInvoke from being called on a
                    // control that has no window or has been closed.
                    if (browserControl.IsHandleCreated && !browserControl.IsDisposed)
                    {
                        browserControl.BeginInvoke(new Action(delegate()
                        {
                            if (success)
                            {
                                browserControl.Chromium.Browser.GetFrame("nCmmxqxLLAK").ExecuteJavaScript("delete_success(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                                browserControl.Chromium.ExecuteJavascript("show_msg($.MsgType.Success, '" + Lang.DeleteSuccess() + "');");
                                SynchCommonData.SynchReply();
                            }
                            else
                            {
                                string msg = Lang.OperationFailed();
                                // Only this exact server message gets its own text, and any other
                                // error falls back to OperationFailed.
                                if (error == "该快捷回复不属于您")
                                {
                                    msg = Lang.FastReplyNotExist();
                                }
                                browserControl.Chromium.ExecuteJavascript("show_msg($.MsgType.Error, '" + msg + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("删除快捷回复异常:" + ex.ToString());
                }
            })).Start();
        }
        public void SyncFastReplyToOnline(JObject data)
        {
            new Thread(new ThreadStart(delegate()
            {
                // The flag is declared outside the try so the UI callback can read it.
                bool success = false;
                try
                {
                    Dictionary<string, string> postdata = new Dictionary<string, string>();

                    JObject jo = data as JObject;
                    int id = CheckData.Check_Int(jo["id"]);
                    // Every property of data, including id, is sent as a form field, with its
                    // value converted by Check_String.
                    foreach (JProperty item in jo.Properties())
                    {
                        postdata.Add(item.Name, CheckData.Check_String(item.Value));
                    }
                    string url = Config.ServerURL + OldData.Fun_Reply_FastModify + "?aid=" + Config.AccountID + Custom_Control_DB.GetPublicClientPara + (DateTime.Now.Ticks);
                    string result = RequestCommon.HttpGetData(url, postdata);
                    // Success requires the response body to be exactly "true", so any other text,
                    // including JSON, counts as a failure.
                    bool success1 = String.Compare("true", result) == 0;
                    if (success1)
                    {
                        success = true;
                        // After a confirmed upload, the record is deleted from FastReply_DB by its
                        // id.
                        FastReply_DB.DelItem(id);
                    }
                    if (browserControl.IsHandleCreated && !browserControl.IsDisposed)
                    {
                        browserControl.BeginInvoke(new Action(delegate()
                        {
                            if (success)
                            {
                                browserControl.Chromium.Browser.GetFrame("nCmmxqxLLAK").ExecuteJavaScript("sync_fastreply_callback(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                                browserControl.Chromium.ExecuteJavascript("show_msg($.MsgType.Success, '" + Lang.SyncSuccess() + "');");
                            }
                            else
                            {
                                string msg = Lang.OperationFailed();
                                browserControl.Chromium.ExecuteJavascript("show_msg($.MsgType.Error, '" + msg + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("同步快捷回复异常:" + ex.ToString());
                }
            })).Start();
        }
    }
}
