/*
 * Handles shutdown of the main form and the outcome of each data synchronization. ShutDown sets
 * SysShutDown, hides the highlight window, saves sessions and messages, stops both synchronizers
 * and releases resources, logging instead of throwing on failure. OnSynchDataSuccess forwards the
 * server time to the page's sensitive-word module. OnSynchDataError acts only while SysShutDown is
 * false: it calls ShutDown, maps the error code to a message box, then calls Exit.
 */
using System;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;

using LRes = WCClient.Code.Common.LanguageResource;
namespace WCClient.Forms
{
    /// <summary>
    /// WebBrowser主窗体类
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region 私有方法
        void ShutDown()
        {
            try
            {
                // Set first, so a sync error raised while the steps below run returns early in
                // OnSynchDataError instead of shutting down a second time.
                SysShutDown = true;

                //关闭高亮显示窗体

                this.HideHighLight();

                //退出客户端前 更新会话列表和消息缓存
                SaveSessionsAndMsgs();
                this.synchData.Stop();
                SynchCommonData.StopSyn();
                ReleaseResources();
            }
            catch (Exception ex)
            {
                LogHelper.Log("窗体关闭" + ex.ToString());
            }
        }

        #region 主程序
        void OnSynchDataSuccess(object sender, Code.SynchDataSuccessEventArgs e)
        {
            try
            {
                // The cast throws when e.data holds another type; the catch below then only logs
                // it.
                var data = (DummySynchData)e.data;
                var received = new JObject();
                if (data != null)
                {
                    // ServerTicks is read as DateTime ticks and formatted as year-month-day with
                    // 24-hour time to the second.
                    received["date"] = new DateTime(SynchData.ServerTicks).ToString("yyyy-MM-dd HH:mm:ss");
                    // The date is sent to the page whenever data is non-null, whether or not
                    // NoData is set.
                    this.AsynCallJavascript("appUI.sensitive.initialize", received.ToString(Newtonsoft.Json.Formatting.None));
                    if (!data.NoData)
                    {
                        new Action(() => { }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("主程序" + ex.ToString());
            }
        }
        void OnSynchDataError(object sender, SynchDataErrorEventArgs e)
        {
            try
            {
                if (SysShutDown)
                {
                    return;
                }
                // ShutDown runs before any dialog, so sessions are saved and syncing has stopped
                // while the message is shown, and its flag blocks re-entry.
                ShutDown();
                // Each flag is an exact whole-string match, so at most one is true; the chain
                // below tests multilogin and externalphonelogin before logout.
                bool logout = e.Error == "error_sessionkeyerror";
                bool pchange_password = e.Error == "error_passwordchange";
                bool multilogin = e.Error == "error_usermultilogin";
                bool verificationcodeerror = e.Error == "error_verificationcodeerror";
                bool accountlock = e.Error == "error_accountlock";
                bool nowarning = e.Error == "error_phoneno_nowarning";
                bool accountunjoin = e.Error == "error_useraccountunjoin";
                bool externalphonelogin = e.Error == "error_externalphonelogin";
                if (multilogin)
                {
                    new frmMessageBox(LRes.exitmessage, LRes.multilogin, 200, 560).ShowMsgDialog(this);
                }
                else if (externalphonelogin)
                {
                    new frmMessageBox(LRes.exitmessage, LRes.externalphonelogin, 240, 560).ShowMsgDialog(this);
                }
                else if (logout)
                {
                    new frmMessageBox(LRes.exitmessage, LRes.loginoutmessage, 200, 560).ShowMsgDialog(this);
                }
                else if (pchange_password)
                {
                    new frmMessageBox(LRes.exitmessage, LRes.pchange_password, 200, 560).ShowMsgDialog(this);
                }
                else if (verificationcodeerror)
                {
                    new frmMessageBox(LRes.exitmessage, LRes.verificationcodeerror, 200, 560).ShowMsgDialog(this);
                }
                else if (accountunjoin)
                {
                    // For this code, and for accountlock and nowarning, the raw error code itself
                    // is the message text rather than a language resource.
                    new frmMessageBox(LRes.exitmessage, e.Error, 200, 560).ShowMsgDialog(this);
                }
                else if (accountlock)
                {
                    new frmMessageBox(LRes.exitmessage, e.Error, 200, 560).ShowMsgDialog(this);
                }
                else if (nowarning)
                {
                    // This dialog and the externalphonelogin one pass 240 instead of 200 as the
                    // first size argument.
                    new frmMessageBox(LRes.exitmessage, e.Error, 240, 560).ShowMsgDialog(this);
                }
                else
                {
                    // Any unmatched code, including an empty or null one, gets the generic
                    // connection message.
                    new frmMessageBox(LRes.exitmessage, LRes.connectmessage, 200, 560).ShowMsgDialog(this);
                }
                // Exit is reached for every error code once the dialog call returns.
                Exit();
            }
            catch (Exception ex)
            {
                LogHelper.Log("启动" + ex.ToString());
            }
        }
        #endregion

        #endregion
    }
}
