using System;
using System.Collections.Generic;
using NetDimension.WinForm;
using WCClient.Code.Controls;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Forms;
using WCClient.Code;
using Net.HtmlUI;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Forms
{
    /// <summary>
    /// 聊天主窗体
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="ret">退出请求返回的数据</param>
        private void LoginOut(string ret)
        {
            // Stays false when the reply is empty or its success flag is true, and either case
            // shows the message box.
            bool result = false;
            if (string.Compare("", ret) != 0)
            {
                JObject jObj = JsonConvert.DeserializeObject(ret) as JObject;
                if (CheckData.Check_Bool(jObj["success"]))
                {
                    LogHelper.Log("LoginOut:" + CheckData.Check_String(jObj["msg"]));
                }
                else
                {
                    result = true;
                }
            }
            if (!result)
            {
                frmMessageBox frm = new frmMessageBox("消息提示", "确定要退出登录(N爱客户端)?", 200, 560);
                frm.ShowDialog(this);
            }
            // Runs after any reply and whatever the dialog returns, so the client always exits.
            Application.Exit();
        }

        /// <summary>
        /// 更改在线状态
        /// </summary>
        /// <param name="status">新的在线状态</param>
        private void BurstClass(ELoginStatus status)
        {
            try
            {
                bool result = false;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("status", ((int)status).ToString());
                // The tick count differs on each call, so every request URL is distinct.
                string strUrl = Config.ServerURL + "T/LiveObject/" + Config.AccountID + ".json?_t=" + DateTime.Now.Ticks;
                string json = RequestCommon.HttpGetData(strUrl, "qnUIMj", dic);
                if (string.Compare("", json) != 0)
                {
                    object ret = JsonConvert.DeserializeObject(json);
                    JObject jObj = ret as JObject;
                    // Status is stored only when the success flag reads false. A true flag is
                    // logged and leaves Config.LoginStatus unchanged.
                    if (CheckData.Check_Bool(jObj["success"]))
                    {
                        LogHelper.Log("BurstClass fail:" + CheckData.Check_String(jObj["msg"]));
                    }
                    else
                    {
                        Config.LoginStatus = (int)status;
                        result = true;
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("sactive", Config.LoginStatus);
                        // Saves the new status under "sactive" so the setting persists along with
                        // Config.LoginStatus.
                        Config.SettingManage.UpdateSettings(dicData);
                    }
                }
                // BeginInvoke needs a window handle, so the refresh is skipped once the form has
                // no handle or is disposed.
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (result)
                        {
                            RefreshLoginStatus();
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("BurstClass:" + ex.ToString());
            }
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="session"></param>
        private void SendMsg(MemMessenger msg, SessionItem session)
        {
            try
            {
                bool result = false;
                string resultTran = msg.msg;
                //翻译发出的文本消息
                if (msg.msgtype == 0 && Config.UserSetting.TranslateOMsg == 1 && TranslateManage.IsTranslate(resultTran) && Config.AccountPermission.ContainsKey(EnumAccountPermission.k32))
                {
                    string text = TranslateManage.FormatText(resultTran);
                    string fromLng = "auto";
                    string toLng = Config.UserSetting.TranslateOLng;
                    string translated = TranslateManage.Translate(text, fromLng, toLng);
                    // An empty translation keeps the original text.
                    if (!CheckData.strIsEmpty(translated))
                    {
                        resultTran = translated;
                    }
                }
                Dictionary<string, string> dic2 = new Dictionary<string, string>();
                dic2.Add("jid", msg.session);
                dic2.Add("msg", CommonUnlit.EncodeMsg(resultTran));
                dic2.Add("subtype", msg.msgtype.ToString());
                dic2.Add("msgid", msg.msgid.ToString());
                dic2.Add("sessionid", session.sessionid);
                dic2.Add("sessiontype", session.sessiontype.ToString());
                dic2.Add("annomode", Config.UserSetting.AnnotateMode.ToString());
                string strUrl2 = Config.ServerURL + "T/LiveObject/" + Config.AccountID + ".json?_t=" + DateTime.Now.Ticks;
                string saveMessage = RequestCommon.HttpGetData(strUrl2, "yUAf5DyI", dic2);
                JObject jOSaveMessage = null;
                string errMsg = string.Empty;
                // An empty reply leaves result false, so the send is reported as failed.
                if (!CheckData.strIsEmpty(saveMessage) && string.Compare("", saveMessage) != 0)
                {
                    jOSaveMessage = JsonConvert.DeserializeObject(saveMessage) as JObject;
                    if (!CheckData.Check_Bool(jOSaveMessage["success"]))
                    {
                        result = true;
                    }
                    else
                    {
                        errMsg = CheckData.Check_String(jOSaveMessage["msg"]);
                        // Only these two error strings update and redraw the session. Any other
                        // error only leaves result false.
                        if (string.Compare("SessionNotExist", errMsg) == 0 || string.Compare("SessionExpired", errMsg) == 0)
                        {
                            UpdateSessionStatus(session.telphone, errMsg);
                            //刷新会话
                            BeginInvoke(new Action(() =>
                            {
                                // Reassigns the captured session to the cached copy before it is
                                // serialized into the chat frame.
                                session = SessionCacheManager.GetCacheModel<SessionItem>("Session_" + session.sessionid + "_Cache", "");
                                Chromium.Browser.GetFrame("chat").ExecuteJavascript("updateSession(" + JsonConvert.SerializeObject(session, Formatting.None) + ");");
                            }));
                        }
                    }
                }
                if (IsHandleCreated && !IsDisposed)
                {
                    // A reply that fails or is empty still reaches SendMsgCompleted with false.
                    // After an exception only the log entry is written.
                    BeginInvoke(new Action(() => SendMsgCompleted(result)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SendMsg:" + ex.ToString());
            }
        }
    }
}
