using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using StringTable = ResourceLookup.StringTable;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void ApplyLoginStatusMessage(MessageItem msg)
        {
            Config.LoginStatus = CheckData.Check_Int(msg.content);
            Dictionary<string, object> keyValues = new Dictionary<string, object>();
            keyValues.Add(StringTable.Get(18818), Config.LoginStatus);
            Config.SettingManage.UpdateSettings(keyValues);
            RefreshLoginStatus();
        }

        private void UpdateSelectedSession(SessionItem session)
        {
            // The ordinal comparison only pushes updates for the visitor currently open in the
            // page.
            if (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || string.Compare(AppGlobal.CurrentSelected, session.visitorid) != 0)
                return;
            Chromium.Browser.GetFrame(StringTable.Get(19262)).ExecuteJavaScript(
                StringTable.Get(380450) + JsonConvert.SerializeObject(session, Formatting.None) + StringTable.Get(702));
        }

        private void HandleLogoutResult(string ret)
        {
            bool failed = false;
            if (string.Compare(StringTable.Get(27406), ret) != 0)
            {
                JObject json = JsonConvert.DeserializeObject(ret) as JObject;
                // A true flag is logged and still shows the notice. A false flag skips the notice,
                // and the reply matching the constant at 39 shows it too.
                if (CheckData.Check_Bool(json[StringTable.Get(27432)]))
                    LogHelper.Log(StringTable.Get(380502) + CheckData.Check_String(json[StringTable.Get(27450)]));
                else
                    failed = true;
            }
            if (!failed)
                new frmMessageBox(DialogText.GetTitle(), DialogText.GetMessage(), 200, 560).ShowDialog(this);
            // Exit runs on every path, whether or not the notice was shown.
            Application.Exit();
        }

        private void CheckLoginStatus(int status)
        {
            try
            {
                bool success;
                Dictionary<string, string> dictionary = new Dictionary<string, string>
                {
                    { StringTable.Get(24690), status.ToString() }
                };
                // Ticks make each request URL unique per call.
                string str = string.Concat(new object[]
                {
                    Config.ServerURL,
                    StringTable.Get(376484),
                    Config.AccountID,
                    StringTable.Get(10704),
                    DateTime.Now.Ticks
                });
                string str2 = RequestCommon.HttpGetData(str, StringTable.Get(380544), dictionary);
                success = false;
                if (string.Compare(StringTable.Get(27406), str2) != 0)
                {
                    // A reply that is not a JSON object leaves json null. The indexing then throws
                    // and lands in the catch below.
                    JObject json = JsonConvert.DeserializeObject(str2) as JObject;
                    // A true flag in the reply is only logged. The status is stored and saved only
                    // when the flag is false.
                    if (CheckData.Check_Bool(json[StringTable.Get(27432)]))
                    {
                        LogHelper.Log(StringTable.Get(380572) + CheckData.Check_String(json[StringTable.Get(27450)]));
                    }
                    else
                    {
                        Config.LoginStatus = status;
                        success = true;
                        Dictionary<string, object> keyValues = new Dictionary<string, object>();
                        keyValues.Add(StringTable.Get(18818), Config.LoginStatus);
                        Config.SettingManage.UpdateSettings(keyValues);
                    }
                }
                // BeginInvoke needs a live window handle, so a form that is closed or not yet
                // shown drops the refresh.
                if (!IsHandleCreated || IsDisposed)
                    return;
                base.BeginInvoke(new Action(() =>
                {
                    if (success)
                        RefreshLoginStatus();
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log(StringTable.Get(380626) + e.ToString());
            }
        }
    }
}
