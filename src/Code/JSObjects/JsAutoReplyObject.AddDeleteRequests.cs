/*
 * Sends add and delete requests for auto-reply entries to the server and reports each outcome back
 * to the embedded Chromium page. Each method builds a form dictionary, passes it with the account
 * URL and an action name to RequestCommon.HttpGetData, and parses the reply as a JObject whose
 * success flag decides the outcome. The outcome is then handed to the host form's UI thread with
 * BeginInvoke, where JavaScript callbacks run and, on success, an action log entry is reported.
 * Any exception is logged and swallowed, so the page then gets no callback.
 */
using System;
using System.Collections.Generic;
using WCClient.Code.UserData;
using WCClient.Code.Common;
using WCClient.Code.AppFactory;
using WCClient.Code.ClientInfo;
using System.Windows.Forms;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsAutoReplyObject : Chromium.WebBrowser.JSObject
    {

        /// <summary>
        /// On success the page's delete-success handler receives this id as a numeric literal,
        /// followed by the shared success tip.
        /// </summary>
        private void DeleteAutoReplyRequest(int id)
        {
            try
            {
                Dictionary<string, string> dicPostData = new Dictionary<string, string>();
                dicPostData.Add(JsonKey.Id, id.ToString());
                // Appending the current tick count makes each request URL differ from the previous
                // one.
                string url = Config.ServerURL + ConstHTTPApi.add_gujiaHuifu + Config.AccountID + "&timestamp=" + DateTime.Now.Ticks;
                // Stays false unless the reply parses and its success flag is true, so the
                // expired-login reply falls through to the failure callback.
                bool success = false;

                string result = RequestCommon.HttpGetData(url, ConstHTTPApi.delete_gujiaHuifu, dicPostData);

                JObject jData = null;
                string error = string.Empty;
                if (string.Compare("check_expiredate_error", result) != 0)    //查询数据库时表明登录已过期
                {
                    // A reply that is not a JSON object yields null here, and the indexer on the
                    // next line then throws into the catch block.
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData[JsonKey.Success]))
                    {
                        error = CheckData.Check_String(jData[JsonKey.Error]);
                    }
                    else
                    {
                        success = true;
                    }
                }

                // BeginInvoke needs a window handle, so a form whose handle is not yet created
                // gets no callback at all.
                if (hostForm != null && !hostForm.IsHandleCreated)
                {
                    return;
                }

                if (!(hostForm.IsDisposed))
                {
                    // Queues the lambda on the form's UI thread and returns at once; the lambda
                    // reads the captured success and id values.
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            hostForm.Chromium.Browser.GetFrame(Const2.cef_frame_main).ExecuteJavaScript(
                                "szzx_delete_autoreply_success(" + id.ToString() + ")");
                            hostForm.Chromium.ExecuteJavascript(
                                "szzx_add_autoreply_success(" + ResultTips.GetSuccessTip() + ")");
                            WCClient.Code.AppFactory.SynchCommonData.ReportActionLog
                                (szzx.EnumActionModule.szzx,
                                szzx.EnumActionKind.szzx_zdhf, szzx.EnumActionSub.delete, Const2.action_szzx_autoReply_delete, "");
                        }
                        else
                        {
                            hostForm.Chromium.ExecuteJavascript(
                                "szzx_add_autoreply_failed(" + ResultTips.GetFailedTip() + ")");
                        }
                    }));
                }

            }
            catch (System.Exception ex)
            {
                // Logging is the only handling here; the page is not told of the failure.
                WCClient.Code.Common.LogHelper.Log("DeleteAutoReply" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the SzzxFwlx, SzzxFwsfms, Content, SzzxMessageID and SzzxKeyword keys from data; a
        /// missing key makes the indexer return null, ToString throws, and no request is sent.
        /// </summary>
        private void AddAutoReplyRequest(JObject data)
        {
            try
            {
                Dictionary<string, string> dicPostData = new Dictionary<string, string>();
                dicPostData.Add("operatorId", Config.OperatorID.ToString());
                dicPostData.Add(JsonKey.SzzxFwlx, data[JsonKey.SzzxFwlx].ToString());
                dicPostData.Add(JsonKey.SzzxFwsfms, data[JsonKey.SzzxFwsfms].ToString());
                // Only the free-text content is URL-encoded; the other values are sent as their
                // plain ToString text.
                dicPostData.Add(JsonKey.Content, HttpUtility.UrlEncode(data[JsonKey.Content].ToString()));
                dicPostData.Add(JsonKey.SzzxMessageID, data[JsonKey.SzzxMessageID].ToString());
                dicPostData.Add(JsonKey.SzzxKeyword, data[JsonKey.SzzxKeyword].ToString());
                string url = Config.ServerURL + ConstHTTPApi.add_gujiaHuifu + Config.AccountID + "&timestamp=" + DateTime.Now.Ticks;
                bool success = false;

                // Unlike the delete request, this call passes the sign action name.
                string result = RequestCommon.HttpGetData(url, ConstHTTPApi.sign, dicPostData);

                JObject jData = null;
                string error = string.Empty;
                if (string.Compare("check_expiredate_error", result) != 0)    //查询数据库时表明登录已过期
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData[JsonKey.Success]))
                    {
                        error = CheckData.Check_String(jData[JsonKey.Error]);
                    }
                    else
                    {
                        success = true;
                    }
                }

                if (hostForm != null && !hostForm.IsHandleCreated)
                {
                    return;
                }

                if (!(hostForm.IsDisposed))
                {
                    // The lambda also captures jData, so the parsed reply is still readable when
                    // it runs later on the UI thread.
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The groups token is written as single-line JSON straight into the
                            // call, so a two-entry array becomes
                            // szzx_get_autoreply_success([{...},{...}]); a reply without that key
                            // serializes as null.
                            hostForm.Chromium.Browser.GetFrame(Const2.cef_frame_main).ExecuteJavaScript(
                                "szzx_get_autoreply_success(" + JsonConvert.SerializeObject(jData[JsonKey.SzzxGroups], Formatting.None) + ")");
                            hostForm.Chromium.ExecuteJavascript(
                                "szzx_add_autoreply_success(" + ResultTips.GetSuccessTip() + ")");
                            WCClient.Code.AppFactory.SynchCommonData.ReportActionLog
                                (szzx.EnumActionModule.szzx,
                                szzx.EnumActionKind.szzx_zdhf, szzx.EnumActionSub.add, Const2.action_szzx_autoReply_add, "");
                        }
                        else
                        {
                            hostForm.Chromium.ExecuteJavascript(
                                "szzx_add_autoreply_failed(" + ResultTips.GetFailedTip() + ")");
                        }
                    }));
                }

            }
            catch (System.Exception ex)
            {
                // The prefix tells this failure apart from the delete path in the log.
                WCClient.Code.Common.LogHelper.Log("AddAutoReply" + ex.ToString());
            }
        }

    }
}
