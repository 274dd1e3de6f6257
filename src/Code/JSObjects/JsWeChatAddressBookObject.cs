/*
 * Bridges browser-side calls and native events for the enterprise-account address book, within a
 * partial class derived from JSObject. The four V8 handler callbacks share one shape: they parse
 * the first script argument as a JSON object and, if that succeeds, queue a button-state reset on
 * MainUI through the delegate's BeginInvoke, logging any exception instead of letting it reach the
 * browser. GetNotifyResult maps an event key or JSON event to a notifyResult script run in
 * ownerForm's browser. WAccountTransferContacts requests the user list with the cached access
 * token and hands the result to MainUI on the form's thread.
 */
using System;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatAddressBookObject : JSObject
    {
        /// <summary>
        /// 设置企业成员账户密码（WC 企业账户登录用）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetWAccountPwd(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Without at least one argument the call does nothing and no button is reset.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The parsed content is used only as a null check, so any JSON object passes;
                    // a literal null returns early, and text that is not valid JSON throws and
                    // lands in the catch below.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // BeginInvoke queues the reset without waiting, so the handler returns to the
                    // browser straight away.
                    new Action(() => { MainUI.Instance.ResetSetPwdButtonState(); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so the script caller gets no error
                // signal.
                LoggerHelper.Error("ERROR:" + ex.ToString());
            }
        }

        /// <summary>
        /// 清空会话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WAccountDeleteWChats(object sender, CfrV8HandlerExecuteEventArgs e)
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
                    new Action(() => { MainUI.Instance.ResetWAccountDeleteWChatsButtonState(); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("ERROR:" + ex.ToString());
            }
        }

        /// <summary>
        /// 转移企业账户通讯录和群资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WAccountUpdatingWeGroup(object sender, CfrV8HandlerExecuteEventArgs e)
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
                    new Action(() => { MainUI.Instance.ResetUpdatingWeGroupButtonState(); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("ERROR:" + ex.ToString());
            }
        }

        /// <summary>
        /// 转移企业账户通讯录和群资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WAccountUpdatingWeGroupByGroupID(object sender, CfrV8HandlerExecuteEventArgs e)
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
                    // Resets the same button as WAccountUpdatingWeGroup, so both entry points
                    // leave the UI in the same state.
                    new Action(() => { MainUI.Instance.ResetUpdatingWeGroupButtonState(); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("ERROR:" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns a JObject whose status is true only when a parsed event reports success false;
        /// the three fixed keys return an otherwise empty object with status false.
        /// </summary>
        private JObject GetNotifyResult(string EventKey)
        {
            bool isFailed = false;
            JObject jtNotifyResult = new JObject();
            // Computed once up front because the three fixed keys and the fallback branch all send
            // these same arguments.
            string defaultArgs = (string)NotifyScriptHelper.GetDefaultArgs();
            if (string.Compare("Record_Stop_Event", EventKey) == 0)
            {
                ownerForm.Browser.ExecuteJavascript("notifyResult(" + defaultArgs + ")");
            }
            else if (string.Compare("Open_VolComp_Return", EventKey) == 0)
            {
                ownerForm.Browser.ExecuteJavascript("notifyResult(" + defaultArgs + ")");
            }
            else if (string.Compare("Open_VolComp_Return1", EventKey) == 0)
            {
                ownerForm.Browser.ExecuteJavascript("notifyResult(" + defaultArgs + ")");
            }
            else
            {
                // Any other key must be the JSON text of an object with a boolean success and,
                // when success is true, a type; otherwise the cast or indexing below throws, and
                // nothing in this method catches it.
                jtNotifyResult = JsonConvert.DeserializeObject(EventKey) as JObject;
                // A failed event runs no script and only marks the result as failed.
                if (!(bool)jtNotifyResult["success"])
                {
                    isFailed = true;
                }
                else
                {
                    string eventType = jtNotifyResult["type"].ToString();
                    if (eventType == "Record_Start_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetRecordArgs() + ")");
                    }
                    else if (eventType == "Call_Connect_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetConnectArgs() + ")");
                    }
                    else if (eventType == "Call_Hangup_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetHangupArgs() + ")");
                    }
                    else if (eventType == "Record_Pause_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetRecordArgs() + ")");
                    }
                    else if (eventType == "Create_VolComp_Return")
                    {
                        // From here the trailing ,1 or ,0 is a flag: login and busy pass 1, logout
                        // and idle pass 0. For example {"success":true,"type":"Agent_Login_Event"}
                        // runs notifyResult(<agent args>,1) and returns that object with status
                        // false.
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + (NotifyScriptHelper.GetCreateArgs() + ",1") + ")");
                    }
                    else if (eventType == "Agent_Login_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + (NotifyScriptHelper.GetAgentArgs() + ",1") + ")");
                    }
                    else if (eventType == "Agent_Logout_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + (NotifyScriptHelper.GetAgentArgs() + ",0") + ")");
                    }
                    else if (eventType == "Agent_Busy_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + (NotifyScriptHelper.GetStateArgs() + ",1") + ")");
                    }
                    else if (eventType == "Agent_Idle_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + (NotifyScriptHelper.GetStateArgs() + ",0") + ")");
                    }
                    else if (eventType == "Queue_Update_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetQueueUpdateArgs() + ")");
                    }
                    else if (eventType == "Queue_Clear_Event")
                    {
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetQueueClearArgs() + ")");
                    }
                    else if (eventType == "Session_Reset_Event")
                    {
                        // The session is reset before the reset arguments are read, so the script
                        // receives whatever GetResetArgs yields after the reset.
                        NotifyScriptHelper.ResetSession();
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetResetArgs() + ")");
                    }
                    else
                    {
                        // Unrecognised event types fall back to the default arguments rather than
                        // being ignored.
                        ownerForm.Browser.ExecuteJavascript("notifyResult(" + defaultArgs + ")");
                    }
                }
            }
            // If the parsed event already has a status property, JObject.Add throws instead of
            // overwriting it.
            jtNotifyResult.Add("status", isFailed);
            return jtNotifyResult;
        }

        /// <summary>
        /// Runs the notifyResult script with the default arguments, reading them fresh on each
        /// call.
        /// </summary>
        private void ExecuteDefaultCallback()
        {
            ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetDefaultArgs() + ")");
        }

        #region 拉取企业账户通讯录列表
        /// <summary>
        /// 拉取企业账户通讯录列表
        /// </summary>
        private void WAccountTransferContacts()
        {
            JObject jsBody = new JObject();
            // With no token the method returns silently: no request is sent and the member button
            // is not reset.
            TokenItem tokenItem = SettingCacheManager.GetWAccessToken(true);
            if (tokenItem == null)
            {
                return;
            }
            // The request body carries the access token under the key chatId.
            jsBody.Add("chatId", tokenItem.AccessToken);
            // The request returns its result as a string, so this thread waits for the reply
            // before going on.
            string result = ownerForm.WeChatKfHttpRequest(WeChatApi.WAccountGetUserList, WeChatApi.ServicingWaSendTextMessage, jsBody, "");
            // Control.Invoke throws when the form has no handle or has been disposed, so the UI
            // update is skipped once the form is gone.
            if (!ownerForm.IsHandleCreated || ownerForm.IsDisposed)
            {
                return;
            }
            // Invoke runs the lambda on the form's thread and waits for it; the list is passed to
            // the page before the member button is reset.
            ownerForm.Invoke(new Action(() =>
            {
                MainUI.Instance.js_notify_WAccoutnGetUserList(result);
                MainUI.Instance.ResetUpdateMemberButtonState();
            }));
        }
        #endregion

        /// <summary>
        /// Sends the same default-argument notifyResult script as ExecuteDefaultCallback.
        /// </summary>
        private void RepeatDefaultCallback()
        {
            ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetDefaultArgs() + ")");
        }

        /// <summary>
        /// Sends the same default-argument notifyResult script as ExecuteDefaultCallback.
        /// </summary>
        private void ResendDefaultCallback()
        {
            ownerForm.Browser.ExecuteJavascript("notifyResult(" + NotifyScriptHelper.GetDefaultArgs() + ")");
        }

    }
}
