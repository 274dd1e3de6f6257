/*
 * Sends a message that page script built through one of two backends, chosen by apptype, then logs
 * each recipient with the server and has the UI thread refresh the message list. The work runs on
 * a background task. A truthy err_code in the send response stops all further steps. The form's
 * handle and disposal state are checked again before each stage that uses it, and any exception is
 * logged rather than rethrown.
 */
using Chromium.Event;
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsMarketingObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// The caller's data object gets new keys. Newtonsoft's JObject.Add throws if a key already
        /// exists, and the catch below logs that.
        /// </summary>
        public void jsSendMessage(JObject data)
        {
            // Runs in the background; this try covers the send and the per-recipient logging, but
            // not RefreshMessageList, which runs later on the UI thread.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string apptype = CheckData.Check_String(data["apptype"]);
                    string res = "";

                    // Only apptype "1" takes the access-token path; any other value, including
                    // empty, goes to the program endpoint, whose operator key is lower-case.
                    if (string.Compare(apptype, "1") == 0)
                    {
                        TokenItem accessToken = SettingCacheManager.GetWAccessToken(true);
                        data.Add("operatorID", Config.OperatorID);
                        data.Add("access_token", accessToken.token);
                        res = parentForm.WeChatKfHttpRequest("weixin", "/sendMessage", data, "");
                    }
                    else
                    {
                        data.Add("operatorid", Config.OperatorID);
                        res = parentForm.WeChatProgramClientHttpRequest("/program/sendMessage", data, "");
                    }

                    // A response that is not a JSON object leaves jObj null, so the next indexer
                    // throws and the catch logs it.
                    JObject jObj = JsonConvert.DeserializeObject(res) as JObject;

                    if (CheckData.Check_Bool(jObj["err_code"]))
                    {
                        return;
                    }

                    if (!parentForm.IsHandleCreated || parentForm.IsDisposed)
                    {
                        return;
                    }

                    // Invoked directly, so the loop and its blocking posts stay on the background
                    // thread.
                    new Action(() =>
                    {
                        string userid = string.Empty;
                        // users holds a JSON array as a string, so it is parsed a second time;
                        // recipients are keyed by userid for apptype 1 and by openid otherwise.
                        JArray users = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(data["users"]));

                        foreach (JToken item in users)
                        {
                            if (string.Compare(apptype, "1") == 0)
                            {
                                userid = CheckData.Check_String(item["userid"]);
                            }
                            else
                            {
                                userid = CheckData.Check_String(item["openid"]);
                            }

                            string url = string.Format(GetServerUrl() + "/marketing/SendMessageLog?operatorID={0}&accountID={1}&apptype={2}&userid={3}",
                                Config.OperatorID, Config.AccountID, apptype, userid);
                            string result = parentForm.Post(url, "");

                            // An empty reply skips only this recipient, and the loop goes on.
                            if (string.Compare("", result) == 0)
                            {
                                continue;
                            }

                            JObject resObj = JsonConvert.DeserializeObject(result) as JObject;

                            if (!parentForm.IsHandleCreated || parentForm.IsDisposed)
                            {
                                return;
                            }

                            // A null or non-zero reply ends the loop early, so the remaining
                            // recipients are not logged and no refresh happens.
                            if (resObj == null)
                            {
                                LogHelper.Log("发送消息返回数据为空：" + result);
                                return;
                            }

                            if (Convert.ToInt32(resObj["code"]) != 0)
                            {
                                LogHelper.Log("发送消息失败：" + result);
                                return;
                            }
                        }

                        if (!parentForm.IsHandleCreated || parentForm.IsDisposed)
                        {
                            return;
                        }

                        // Reached only when every recipient was logged or skipped for an empty
                        // reply.
                        parentForm.BeginInvoke(new Action(RefreshMessageList));
                    }).Invoke();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("发送消息错误:" + ex.ToString());
                }
            });
        }
    }
}
