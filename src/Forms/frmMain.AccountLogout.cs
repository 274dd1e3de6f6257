using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region 提交登录状态
        /// <summary>
        /// 提交登录状态
        /// </summary>
        /// <param name="status"></param>
        private void getClientLANIP(Variable.LoginStatusEnum status)
        {
            Thread th = new Thread(() =>
            {
                try
                {
                    Dictionary<string, string> td = new Dictionary<string, string>();
                    td.Add("login_status", ((int)status).ToString());
                    // The tick count makes each request URL unique.
                    string url = Config.ServerURL + "/GetClientLANIP/" +
                        Config.AccountID.ToString() + "/" +
                        DateTime.Now.Ticks.ToString();
                    string ret = RequestCommon.HttpGetData(url, "获取应用程序中本发行版的当前局域网IP", td);
                    bool success = false;
                    // HttpGetData returns "-1" when the request fails; then nothing is parsed, and
                    // the status and settings stay as they were.
                    if (ret != "-1")
                    {
                        JObject json = JsonConvert.DeserializeObject(ret) as JObject;
                        // A true "status" means the server rejected the change; a false one means
                        // it was accepted. The same reading applies in the other two requests
                        // below.
                        if (CheckData.Check_Bool(json["status"]))
                        {
                            LogHelper.Log("getClientLANIP failed:" + CheckData.Check_String(json["msg"]));
                        }
                        else
                        {
                            // The login status is stored and saved to settings only after the
                            // server accepts it, so the local value never gets ahead of the
                            // server's.
                            Config.LoginStatus = (int)status;
                            success = true;
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            param.Add(Variable.SettingLoginStatus, Config.LoginStatus);

                            Config.SettingManage.UpdateSettings(param);
                        }
                    }
                    // BeginInvoke needs a live window handle, so the refresh is skipped if the
                    // form is not shown yet or is already closed.
                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                                this.refreshLoginStatus();
                        }));
                }
                catch (Exception e)
                {
                    LogHelper.Log("getClientLANIP Exception:" + e.ToString());
                }
            });
            // As a background thread, it does not keep the process alive after the application
            // exits.
            th.IsBackground = true;
            th.Start();
        }
        #endregion

        #region 发送消息（文本，图片，文件）
        /// <summary>
        /// 发送消息（文本，图片，文件）
        /// </summary>
        private void sendMessage(WXSession session, WXMessage msg)
        {
            Thread th = new Thread(() =>
            {
                try
                {
                    string content = msg.Content;
                    // Only text messages (type 0) are translated, and only when outgoing
                    // translation is switched on, the text is not blank and the account has the
                    // k32 permission.
                    if (msg.MsgType == 0 && Config.UserSetting.TranslateOMsg == 1
                        && !string.IsNullOrWhiteSpace(content)
                        && Config.AccountPermission.HasFlag(EnumAccountPermission.k32))
                    {
                        string translated = TranslateHelper.Translate(content.Trim(), "auto", Config.UserSetting.TranslateOLng);
                        // If translation returns nothing, the original text is sent.
                        if (!string.IsNullOrEmpty(translated))
                            content = translated;
                    }
                    Dictionary<string, string> td = new Dictionary<string, string>();
                    td.Add("msgid", msg.ClientMsgId);
                    td.Add("content", HttpUtility.UrlEncode(content));
                    td.Add("type", msg.MsgType.ToString());
                    td.Add("localid", msg.LocalId.ToString());
                    td.Add("username", session.UserName);
                    td.Add("sessiontype", session.SessionType.ToString());
                    td.Add("annotate_mode", Config.UserSetting.AnnotateMode.ToString());
                    td.Add("filepath", msg.FilePath);
                    string url = Config.ServerURL + "/SendMessage/" +
                        Config.AccountID.ToString() + "/" +
                        DateTime.Now.Ticks.ToString();
                    string ret = RequestCommon.HttpGetData(url, "发送消息", td);
                    bool success = false;
                    JObject json = null;
                    string code = string.Empty;
                    if (!string.IsNullOrEmpty(ret) && ret != "-1")
                    {
                        json = JsonConvert.DeserializeObject(ret) as JObject;
                        if (CheckData.Check_Bool(json["status"]))
                        {
                            code = CheckData.Check_String(json["msg"]);
                            // Only codes "-2" and "-3" get session-level error handling; any other
                            // rejection just reports failure through the callback.
                            if (code == "-2" || code == "-3")
                            {
                                this.handleSendError(session.SessionID, code);
                                this.BeginInvoke(new Action(() => this.showSendError(session)));
                            }
                        }
                        else
                        {
                            success = true;
                        }
                    }
                    // The callback runs on the UI thread for both success and failure; an
                    // exception reports failure too.
                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() => this.sendMessageCallback(success, session, msg)));
                }
                catch (Exception e)
                {
                    LogHelper.Log("sendMessage Exception:" + e.ToString());
                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() => this.sendMessageCallback(false, session, msg)));
                }
            });
            th.IsBackground = true;
            th.Start();
        }
        #endregion

        #region 账号退出
        /// <summary>
        /// 账号退出
        /// </summary>
        public void accountLogout()
        {
            try
            {
                Dictionary<string, string> td = new Dictionary<string, string>();
                string url = Config.ServerURL + "/Quit/" +
                    Config.AccountID.ToString() + "/" +
                    DateTime.Now.Ticks.ToString();
                // This request runs on the calling thread and blocks it until the server answers.
                string ret = RequestCommon.HttpGetData(url, "账号退出", td);
                this.BeginInvoke(new Action(() =>
                {
                    bool success = false;
                    if (ret != "-1")
                    {
                        JObject json = JsonConvert.DeserializeObject(ret) as JObject;
                        if (CheckData.Check_Bool(json["status"]))
                            LogHelper.Log("accountLogout failed:" + CheckData.Check_String(json["msg"]));
                        else
                            success = true;
                    }
                    // A failed or rejected logout shows a warning first, but the application exits
                    // in either case.
                    if (!success)
                        new frmMessageBox(Variable.VFPHelp.GetVFPField("MessageBox" + "INVOICE_PRINTMACHINE_SETUP_SSUPPORTED_STATE"),
                            Variable.VFPHelp.GetVFPField("MessageBoxPUBLIC_CONNECT_TIMEOUT"), 200, 560).ShowDialog(this);
                    Application.Exit();
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("accountLogout Exception:" + ex.ToString());
            }
        }
        #endregion
    }
}
