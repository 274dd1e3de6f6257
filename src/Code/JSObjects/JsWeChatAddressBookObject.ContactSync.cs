/*
 * Handles three calls from the embedded browser page, each passing a JSON string. SyncContactList
 * stops any running contact-sync thread, sends a request to the "url_localcenter" endpoint with an
 * access token, and then either runs a script in the page or starts SyncContactProc on a new
 * thread. The fields mContactThread and mIsContactSyncing hold that sync state between calls.
 * LoadContactList passes a download URL straight back to the page. WeChatRequest forwards paging
 * and filter values to the same endpoint and returns the raw reply to a page callback named in the
 * request.
 */
using System;
using Chromium;
using System.Web;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatAddressBookObject : JSObject
    {
        /// <summary>
        /// Work runs on a new thread so the blocking HTTP call does not hold up the caller. The
        /// stop step uses Invoke, so it finishes on the UI thread before the request is built.
        /// </summary>
        public void SyncContactList(string reqdata)
        {
            JObject data = (JObject)JsonConvert.DeserializeObject(reqdata);

            new Thread(() =>
            {
                // If the form's handle is not yet created or the form is disposed, Invoke would
                // throw, so the thread ends here.
                if (!mWcClient.IsHandleCreated || mWcClient.IsDisposed) return;
                mWcClient.Invoke(new Action(() =>
                {
                // Clears the syncing flag and aborts any earlier sync thread. Exceptions from
                // Abort are swallowed, and the field is set to null either way.
                mIsContactSyncing = false;
                if (mContactThread != null && mContactThread.IsAlive)
                {
                    try
                    {
                        mContactThread.Abort();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        mContactThread = null;
                    }
                }
                }));

                string uin = CheckData.Check_String(data["str_22268"]);
                string value = CheckData.Check_String(data["str_421766"]);

                JObject reqparam = new JObject();
                reqparam.Add("str_22268", uin);
                reqparam.Add("str_421766", value);

                // Without a token, no request is sent and the page gets no reply.
                TokenItem token = SettingCacheManager.GetWAccessToken(true);
                if (token == null) return;
                reqparam.Add("str_27540", token.token);

                string ret = mWcClient.WeChatKfHttpRequest("url_localcenter", "str_421786", reqparam, "");
                // The request blocks, and the form may close while it runs, so the handle is
                // checked again before BeginInvoke.
                if (!mWcClient.IsHandleCreated || mWcClient.IsDisposed) return;

                mWcClient.BeginInvoke(new Action(() =>
                {
                    JObject result = ParseResult(ret);
                    // When the reply's str_27622 flag is true, only a script in the Main frame
                    // runs and no sync thread starts.
                    if (CheckData.Check_Bool(result["str_27622"]))
                    {
                        mWcClient.Chromium.Browser.GetFrame("Main").ExecuteJavaScript("str_421840");
                        return;
                    }

                    string content = CheckData.Check_String(result["str_27640"]);
                    JObject threadparam = new JObject();
                    threadparam.Add("str_421824", content);
                    threadparam.Add("str_22268", uin);

                    // A second SyncContactList call can start a thread between the first stop step
                    // and this point, so any live thread is aborted again here.
                    if (mContactThread != null && mContactThread.IsAlive)
                    {
                        try
                        {
                            mContactThread.Abort();
                        }
                        catch
                        {
                        }
                    }
                    mIsContactSyncing = true;
                    // threadparam, holding the str_27640 content and the str_22268 value, reaches
                    // SyncContactProc as the thread's object argument.
                    mContactThread = new Thread(new ParameterizedThreadStart(SyncContactProc));
                    mContactThread.Start(threadparam);
                }));
            }).Start();
        }

        /// <summary>
        /// Sends no request. The downloadurl value is escaped with JavaScriptStringEncode so quotes
        /// in it stay inside the script string, then passed to window.returnStringExecFun under a
        /// fixed callback name.
        /// </summary>
        public void LoadContactList(string reqdata)
        {
            JObject data = (JObject)JsonConvert.DeserializeObject(reqdata);

            string downloadurl = CheckData.Check_String(data["downloadurl"]);
            mWcClient.BeginInvoke(new Action(() =>
            {
                mWcClient.Chromium.Browser.GetFrame("Main").ExecuteJavaScript("window.returnStringExecFun('" + HttpUtility.JavaScriptStringEncode(downloadurl) + "','jsonp_1436080491063_59557');");
            }));
        }

        public void WeChatRequest(string reqdata)
        {
            JObject data = (JObject)JsonConvert.DeserializeObject(reqdata);

            new Thread(() =>
            {
                int limit = CheckData.Check_Int(data["str_204502"]);
                // A limit that Check_Int reads as 0 becomes 21. For example, {"str_117090":42}
                // sends a start of 42 and a limit of 21. The limit is read from str_204502 but
                // sent under str_37488.
                if (limit == 0) limit = 21;
                int start = CheckData.Check_Int(data["str_117090"]);
                string field1 = CheckData.Check_String(data["str_409552"]);
                string field2 = CheckData.Check_String(data["str_68308"]);
                string uin = CheckData.Check_String(data["str_22268"]);
                string field3 = CheckData.Check_String(data["str_56806"]);
                string field4 = CheckData.Check_String(data["str_56974"]);
                string field5 = CheckData.Check_String(data["str_56994"]);
                string field6 = CheckData.Check_String(data["str_409566"]);
                string field7 = CheckData.Check_String(data["str_38230"]);
                string field8 = CheckData.Check_String(data["str_421544"]);
                string field9 = CheckData.Check_String(data["str_421572"]);
                string method = CheckData.Check_String(data["method"]);
                // A missing or empty method falls back to "str_421606".
                if (string.IsNullOrEmpty(method)) method = "str_421606";

                JObject reqparam = new JObject();
                reqparam.Add("str_117090", start);
                reqparam.Add("str_37488", limit);
                reqparam.Add("str_68308", field2);
                reqparam.Add("str_409552", field1);
                reqparam.Add("str_56806", field3);
                reqparam.Add("str_56974", field4);
                reqparam.Add("str_56994", field5);
                reqparam.Add("str_22268", uin);
                reqparam.Add("str_409566", field6);
                reqparam.Add("str_38230", field7);
                reqparam.Add("str_421544", field8);
                reqparam.Add("str_421572", field9);

                TokenItem token = SettingCacheManager.GetWAccessToken(true);
                // A missing token ends the thread, so the page callback is never called.
                if (token == null) return;
                reqparam.Add("str_27540", token.token);

                // Operators without the ViewAll flag have their OperatorID and GroupID added to
                // the request.
                if (!Config.Permission.HasFlag(EnumOperatorPermission.ViewAll))
                {
                    reqparam.Add("operatorid", Config.OperatorID);
                    reqparam.Add("groupid", Config.GroupID);
                }

                string ret = mWcClient.WeChatKfHttpRequest("url_localcenter", method, reqparam, "");
                if (!mWcClient.IsHandleCreated || mWcClient.IsDisposed) return;

                mWcClient.BeginInvoke(new Action(() =>
                {
                    // Both the raw reply and the backfunname callback name are escaped before
                    // being placed in the script string.
                    mWcClient.Chromium.Browser.GetFrame("Main").ExecuteJavaScript("window.returnStringExecFun('" + HttpUtility.JavaScriptStringEncode(ret) + "','" + HttpUtility.JavaScriptStringEncode(CheckData.Check_String(data["backfunname"])) + "');");
                }));
            }).Start();
        }
    }
}
