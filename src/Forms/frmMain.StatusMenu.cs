using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using System.IO;
using System.Text.RegularExpressions;
using File = System.IO.File;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {

        /// <summary>
        /// 改变状态
        /// </summary>
        public void ChangeStatus(EnumOperatorStatus status)
        {
            new Action(() => {
                Config.LoginStatus = (int)status;
                this.mnuStatusOnline.Checked = status == EnumOperatorStatus.online;
                this.mnuStatusBusy.Checked = status == EnumOperatorStatus.busy;
                this.mnuStatufLeave.Checked = status == EnumOperatorStatus.leave;
                this.mnuStatusHide.Checked = status == EnumOperatorStatus.hide;
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// 初次载入
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                //连接服务端
                InitSocket(false);
                this.ExecuteLocalJs("administration/jscript/mainfrm_init()");
            }
            catch (Exception ex)
            {
                _log.Error("载入窗口时出错：\n" + ex.ToString());
            }
        }
        /// <summary>
        /// 改变状态 ：在线
        /// </summary>
        private void mnuStatusOnline_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.online);
        }
        /// <summary>
        /// 改变状态 ：离开
        /// </summary>
        private void mnuStatufLeave_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.leave);
        }
        /// <summary>
        /// 改变状态 ：忙碌
        /// </summary>
        private void mnuStatusBusy_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.busy);
        }
        /// <summary>
        /// 改变状态 ：隐身
        /// </summary>
        private void mnuStatusHide_Click(object sender, EventArgs e)
        {
            ChangeStatus(EnumOperatorStatus.hide);
        }
        /// <summary>
        /// 重新登录
        /// </summary>
        private void mnuRelogin_Click(object sender, EventArgs e)
        {
            InitSocket(true);
        }

        /// <summary>
        /// 打开菜单时刷新状态
        /// </summary>
        private void cmsStatus_Opening(object sender, CancelEventArgs e)
        {
            mnuShowWindow.Text = this.Visible ? Properties.Resources.HideWindow : Properties.Resources.ShowWindow;
            var status = (EnumOperatorStatus)Config.LoginStatus;
            mnuStatusOnline.Enabled = !(status == EnumOperatorStatus.online);
            mnuStatusBusy.Enabled = !(status == EnumOperatorStatus.busy);
            mnuStatufLeave.Enabled = !(status == EnumOperatorStatus.leave);
            mnuStatusHide.Enabled = !(status == EnumOperatorStatus.hide);
        }

        /// <summary>
        /// 处理访客事件
        /// </summary>
        /// <param name="visitorid">客户ID</param>
        /// <param name="msg">消息内容</param>
        private void HandleVisitorEvent(long visitorid, string msg){
            Dictionary<string, object> data = null;

            if (msg == ConstCommonEvents.COMMON_EVENT_VISITOR_CHECKING_WRITING)
            {
                var session = SynchCommonData.GetSession(visitorid, "");
                if (session == null)
                {
                    data = new Dictionary<string,object>();
                    data.Add("v", 0);
                    SessionCacheManager.UpdateCacheModel<SessionItem>(data, "s" + session.VisitorID + "");
                }
                else
                {
                    SessionCacheManager.AddCacheModel(session);
                }
            }
            else if (msg == "COMMON_EVENT_VISITOR_STOP_WRITING")
            {
                data = new Dictionary<string,object>();
                data.Add("v", 0);
                SessionCacheManager.UpdateCacheModel<SessionItem>(data, "m" + visitorid);
            }
        }

        /// <summary>
        /// 接受到服务端消息时解析
        /// </summary>
        /// <param name="data">接收到服务端的数据</param>
        public void Send(JObject data)
        {
            try
            {
                if (data == null) return;
                var visitorId = (string)(data["visitorid"]);
                var msg = (string)(data["message"]);
                var type = (int)data["islocal"];
                var clientMsgId = (string)(data["clientmsgid"]);
                var msgType = 2;
                if (data["msgtype"] != null)
                    msgType = (int)data["msgtype"];
                var state = (data["msgstatus"] == null ? 0 : (int)data["msgstatus"]);
                
                var session = SessionCacheManager.GetCacheModel<SessionItem>("s" + visitorId + "", "");

                if (session == null)
                {
                    this.Chromium.Browser.GetFrame("main").ExecuteJavaScript("sessionNotFound(" + JsonConvert.ToString(visitorId ?? "", '\'') + ")");
                    return;
                }

                SaveAndBroadcastMessage(msg, clientMsgId, session, msgType, state);
            }
            catch (Exception ex)
            {
                _log.Error("错误：\n" + ex.ToString());
            }
        }
        /// <summary>
        /// 保存消息中的图片
        /// </summary>
        private void SaveImages(string msg)
        {
            try
            {
                if (String.IsNullOrEmpty(msg) || msg.IndexOf("DXDATA", 0, StringComparison.OrdinalIgnoreCase) == -1) return;
                Regex regex = new Regex(@"{DXDATA src=(.+?) id=(.+?) filename=(.+?) mimetype=image/jpeg}");
                MatchCollection matches = regex.Matches(msg);
                string src = string.Empty;
                string content = string.Empty;
                string filename = string.Empty;
                string name = string.Empty;
                string path = Environment.CurrentDirectory + "/web/html/upload/images/";
                foreach (Match item in matches)
                {
                    src = item.Value;
                    //超过3张图片时不处理
                    if (matches.Count > 3)
                        continue;
                    regex = new Regex(@"{DXDATA=WechatAssets}(.+?){DXDATA=WechatPacketID id=(.+?) filename=(.+?) mimetype=image/jpeg}", RegexOptions.IgnoreCase);
                    Match match = regex.Match(src);
                    if (!match.Success)
                    {
                        msg = msg.Replace(src, "");
                        continue;
                    }
                    content = match.Groups["1"].Value;
                    regex = new Regex(@"(DXDATA)(.+?)", RegexOptions.IgnoreCase);
                    match = regex.Match(src);
                    if (!match.Success)
                        continue;
                    filename = match.Groups["1"].Value;
                    if (String.IsNullOrEmpty(filename))
                    {
                        msg = msg.Replace(src, "");
                        continue;
                    }
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    //图片路径格式
                    name = Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + filename;
                    byte[] bytes = Convert.FromBase64String(content.Substring(content.IndexOf(',') + 1));
                    FileStream fs = new FileStream(path + name, FileMode.Create);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                _log.Error("下载网络图片失败：\n" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存并广播消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="clientMsgId"></param>
        /// <param name="session"></param>
        /// <param name="msgType"></param>
        /// <param name="state"></param>
        private void SaveAndBroadcastMessage(string message, string clientMsgId, SessionItem session, int msgType, int state = 0)
        {
            try
            {
                var msg = new MessageItem();
                msg.FromUserID = Config.OperatorID.ToString();
                msg.FromName = Config.OperatorName;
                msg.MessageBody = message;
                msg.ContactUserID = session.VisitorID;
                msg.ContactName = session.VisitorName;
                msg.FromMsgID = MessageCacheManager.GetMaxTicks<MessageItem>("m" + msg.ContactUserID);
                msg.MessageID = msg.ClientMsgID = clientMsgId;
                msg.MsgType = msgType;
                msg.IsRead = 1;
                msg.MsgState = state;
                MessageCacheManager.AddCacheModel(msg);
                //广播消息
                BroadcastMessage(session, msg);
            }
            catch (Exception ex)
            {
                _log.Error("错误：\n" + ex.ToString());
            }
        }
        /// <summary>
        /// 广播消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="msg"></param>
        /// <param name="isRePush"></param>
        private void BroadcastMessage(SessionItem session, MessageItem msg, bool isRePush = false)
        {
            new Action(() =>
            {
                ExecuteLocalJs("sendMessageToAllOperators", msg, session);
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 重发送消息消息
        /// </summary>
        /// <param name="data">重发送数据</param>
        public void RePushMsg(JObject data)
        {
            if ((object)data == null) return;

            var visitorid = (string)(data["visitorid"]);
            var clientmsgid = (string)(data["clientmsgid"]);
            var message = MessageCacheManager.GetCacheModel<MessageItem>("m" + clientmsgid + "", "");
            if (message == null)
                return;
            var session = SessionCacheManager.GetCacheModel<SessionItem>("s" + visitorid + "", "");
            if (session == null)
            {
                this.Chromium.Browser.GetFrame("main").ExecuteJavaScript("rePushFailed(" + JsonConvert.ToString(visitorid ?? "", '\'') + ");");
                return;
            }

            var miss = (message.MsgState == 2);
            if (miss)
            {
                new Action(() =>
                {
                    SaveAndBroadcastMessage((string)data["message"], clientmsgid, session, 0, (int)(data["clientmsgstatus"]));
                }).BeginInvoke(null, null);
                return;
            }

            var isState = message.MsgState == 3;
            if (isState)
                BroadcastMessage(session, message, true);
        }
    }
}
