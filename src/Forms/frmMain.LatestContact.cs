/*
 * Handles two chat events for the main form: bringing a contact to the top of its chat context's
 * latest list, and reporting a sent message to the server. Both end by queuing script through
 * BeginInvoke, which runs it on the form's own thread, to show a tip or update the embedded page.
 */
#region Using directives

using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
#endregion

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 系统操作
        private void UpdateLatestContact(JObject data)
        {
            if (data == null)
            {
                return;
            }

            // Both keys must be present in data; a missing key makes ToString throw instead of
            // returning quietly.
            string contextKey = data["STR_22268"].ToString();
            string username = data["STR_117114"].ToString();
            WXUser user = null;

            ChatContext context = GlobalContext.GetChatContext(contextKey);
            if (context == null)
            {
                return;
            }

            // An offline context shows the offline tip and leaves the latest list and the page
            // untouched.
            if (context.Status == ChatStatus.offline)
            {
                BeginInvoke(new Action(() =>
                {
                    ExecuteJavascript("STR_21340" + OfflineTip.GetText() + "STR_8526");
                }));
                return;
            }

            user = context.GetContactInAll(username) as WXUser;
            if (user == null)
            {
                return;
            }

            // The contact is stamped with the current time before it is added to the latest list.
            user.LastMsgTime = DateTime.Now;
            context.AddToLatest(user);

            BeginInvoke(new Action(() =>
            {
                // The contact's ChatUser is serialized to compact JSON and spliced into a script
                // run in one named frame.
                Chromium.Browser.GetFrame("STR_19286").ExecuteJavaScript("STR_383704" + JsonConvert.SerializeObject(user.ChatUser, Formatting.None) + "STR_702");
            }));
        }

        private void ReportMessageSent(SessionItem session, string clientmsgid)
        {
            // Stays false unless the server's reply parses and its flag field is false; a sentinel
            // reply counts as failure.
            bool success = false;

            var param = new Dictionary<string, string>();
            param.Add("STR_8668", session.sessionid.ToString());
            param.Add("STR_8602", session.visitorid);
            param.Add("STR_25484", clientmsgid.ToString());

            // The current tick count is appended, so each report URL differs.
            string api_url = Config.ServerURL + "STR_89634" + Config.AccountID.ToString() + "STR_10802" + DateTime.Now.Ticks.ToString();
            string _ret = RequestCommon.HttpGetData(api_url, "STR_383746", param);

            JObject jobj = null;
            string msg = string.Empty;
            if (string.Compare("STR_27596", _ret) != 0)
            {
                jobj = JsonConvert.DeserializeObject(_ret) as JObject;
                if (CheckData.Check_Bool(jobj["STR_27622"]))
                {
                    msg = CheckData.Check_String(jobj["STR_27640"]);
                }
                else
                {
                    success = true;
                }
            }

            // BeginInvoke needs a live window handle, so the tip is skipped if the form is not yet
            // created or is already disposed.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        ExecuteJavascript("STR_21340" + SendFailTip.GetText() + "STR_8526");
                    }
                }));
            }
        }
        #endregion
    }
}
