using System;
using System.Linq;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 个人微信扫码登录(WeiXinLogin)：页面开始登录，各步状态回报给页面，成功后交给 WeiXinApp；登录所得的联系人
    /// </summary>
    public partial class JsMainObject
    {
        /// <summary>
        /// 开始扫码登录(再次调用时结束上一次的扫码等待)
        /// </summary>
        private void login(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (_weiXinLogin != null)
            {
                _weiXinLogin.CheckLogin = false;
            }
            _weiXinLogin = new WeiXinLogin(this);
            _weiXinLogin.DoLogin();
        }

        /// <summary>
        /// 扫码登录的状态(WeiXinLogin 在后台线程回报)：0 二维码，1 已扫码(image 为头像)，2 登录失败(uid)，3 已在别处登录，
        /// 4 服务器登记失败，5 成功，6 取不到二维码，7 出错。成功时先把登录交给 WeiXinApp.WXLogin，再在界面线程告诉页面
        /// </summary>
        public void ReportWeiXinLoginState(int state, string uid, string image)
        {
            WeiXinLogin wx = _weiXinLogin;
            if (state == 5 && wx != null)
            {
                WeiXinApp.Instance.WXLogin(wx._chatservice, wx._me, wx.seq, wx.chatSets, wx._contact_all, wx._contact_latest, wx.RestoreChatList);
            }
            JObject alt = new JObject();
            alt.Add("state", state);
            alt.Add("imgurl", image);
            alt.Add("uid", uid);
            if (_frmMain.IsHandleCreated && !_frmMain.IsDisposed)
            {
                _frmMain.BeginInvoke(new Action(() => _frmMain.ExecuteJavascript("callScanstate(" + alt.ToString(Formatting.None) + ")")));
            }
        }

        /// <summary>
        /// 取登录微信号的通讯录，加入登录所得的联系人(同一列表即聊天上下文的联系人)，最近聊天(ChatSet)中的也加入最近联系人；
        /// 返回全部联系人(JSON 数组)
        /// </summary>
        private void syncInitContact(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                WeiXinLogin wx = _weiXinLogin;
                if (wx == null || wx._me == null)
                {
                    return;
                }
                JObject result = wx._chatservice.GetContact(wx.seq);
                if (result != null && result["MemberList"] != null)
                {
                    lock (wx._contact_all)
                    {
                        foreach (JToken c in result["MemberList"])
                        {
                            string userName = CheckData.Check_String(c["UserName"]);
                            if (wx._contact_all.Any(p => p is WXUser && ((WXUser)p).UserName == userName))
                            {
                                continue;
                            }
                            WXUser user = new WXUser();
                            user.Owner = wx._me.Uin;
                            user.UserName = userName;
                            user.NickName = CheckData.Check_String(c["NickName"]);
                            user.RemarkName = CheckData.Check_String(c["RemarkName"]);
                            user.PYQuanPin = CheckData.Check_String(c["PYQuanPin"]);
                            user.RemarkPYQuanPin = CheckData.Check_String(c["RemarkPYQuanPin"]);
                            user.Sex = CheckData.Check_String(c["Sex"]);
                            user.Signature = CheckData.Check_String(c["Signature"]);
                            user.City = CheckData.Check_String(c["City"]);
                            user.Province = CheckData.Check_String(c["Province"]);
                            user.Alias = CheckData.Check_String(c["Alias"]);
                            user.HeadImgUrl = CheckData.Check_String(c["HeadImgUrl"]);
                            user.ContactFlag = CheckData.Check_Int(c["ContactFlag"]);
                            user.VerifyFlag = CheckData.Check_Int(c["VerifyFlag"]);
                            user.Seq = CheckData.GetHeadImgUrlSeq(user.HeadImgUrl);
                            wx._contact_all.Add(user);
                            if (wx.chatSets.Contains(userName))
                            {
                                wx._contact_latest.Add(user);
                            }
                        }
                    }
                    wx.seq = CheckData.Check_Int(result["Seq"]);
                    ChatContext context = GlobalContext.GetChatContext(wx._me.Uin);
                    if (context != null)
                    {
                        context.InitLatest(wx._contact_latest);
                    }
                }
                JArray list;
                lock (wx._contact_all)
                {
                    list = new JArray(wx._contact_all.OfType<WXUser>().Select(ContactJson));
                }
                e.SetReturnValue(list.ToString(Formatting.None));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("syncInitContact error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 发给个人微信联系人：id 为 "微信号uin|联系人UserName"，该微信号已登录且有此联系人时发出
        /// </summary>
        private void SendWeiXinMessage(string id, int msgType, string content)
        {
            string[] split = id.Split('|');
            ChatContext context = split.Length == 2 ? GlobalContext.GetChatContext(split[0]) : null;
            WXUser user = context == null ? null : context.GetContactInAll(split[1]) as WXUser;
            if (user == null)
            {
                return;
            }
            WXMsg msg = new WXMsg();
            msg.FromUserName = context.me.UserName;
            msg.ToUserName = user.UserName;
            msg.Content = content;
            msg.Type = msgType;
            msg.Readed = true;
            msg.CreateTime = DateTime.Now;
            msg.MsgId = DateTime.Now.Ticks.ToString();
            user.SendMsg(msg, false);
        }

        /// <summary>
        /// 在最近联系人中按显示名、备注名查找：参数0 为关键字(空时全部)，返回 JSON 数组
        /// </summary>
        private void searchLatestContactJsonList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            WeiXinLogin wx = _weiXinLogin;
            if (wx == null)
            {
                return;
            }
            string key = e.Arguments != null && e.Arguments.Length > 0 ? Convert.ToString(e.Arguments[0]) : string.Empty;
            JArray list = new JArray(wx._contact_latest
                .Where(u => string.IsNullOrEmpty(key) || (u.ShowName ?? string.Empty).IndexOf(key) > -1 || (u.RemarkName ?? string.Empty).IndexOf(key) > -1)
                .Select(ContactJson));
            e.SetReturnValue(list.ToString(Formatting.None));
        }

        /// <summary>
        /// 交给页面的联系人字段(WXUser 本身不能整个序列化：其 TmpUser 每次读都是新的 WXUser)
        /// </summary>
        private static JObject ContactJson(WXUser u)
        {
            JObject o = new JObject();
            o.Add("Owner", u.Owner);
            o.Add("UserName", u.UserName);
            o.Add("NickName", u.NickName);
            o.Add("RemarkName", u.RemarkName);
            o.Add("ShowName", u.ShowName);
            o.Add("Sex", u.Sex);
            o.Add("Province", u.Province);
            o.Add("City", u.City);
            o.Add("HeadImgUrl", u.HeadImgUrl);
            return o;
        }
    }
}
