using System.Collections.Generic;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 左侧面板(JsMainLeftObject)的个人微信登录、退出；扫码登录(WeiXinLogin)成功后登记该微信号
    /// </summary>
    public partial class WeiXinApp
    {
        /// <summary>
        /// 登录微信：重新登录个人微信服务(Start：取服务配置，成功时通知 OnTelsaRenLoginSuccess 并开始同步，失败时通知 OnTelsaRenLoginFail)
        /// </summary>
        public void Login()
        {
            Start();
        }

        /// <summary>
        /// 扫码登录成功(WeiXinLogin)：按 uin 登记聊天服务和聊天上下文(联系人即登录时的同一列表)，
        /// 通知登录成功、联系人和会话列表已有
        /// </summary>
        public void WXLogin(ChatService service, WXUser me, int seq, List<string> chatSets, List<object> contact_all, List<WXUser> contact_latest, bool restoreChatList)
        {
            string uin = service.uin;
            GlobalService.AddService(uin, service);
            ChatContext context = new ChatContext();
            context.uin = uin;
            context.seq = seq;
            context.me = me;
            context.Contact_All = contact_all;
            context.InitLatest(contact_latest);
            context.RestoreChatList = restoreChatList;
            context.Status = ChatStatus.Chatting;
            GlobalContext.AddChatContext(uin, context);
            if (OnTelsaRenLoginSuccess != null)
            {
                OnTelsaRenLoginSuccess();
            }
            if (OnTelsaRenContactUpdate != null)
            {
                OnTelsaRenContactUpdate();
            }
            if (OnTelsaRenChatListUpdate != null)
            {
                OnTelsaRenChatListUpdate();
            }
        }

        /// <summary>
        /// 微信号已退出(其 ChatService 已 WxLogout)：注销个人微信服务(WXExit)并通知 OnTelsaRenLogout
        /// </summary>
        /// <param name="uin">退出的微信号</param>
        public void WXLogout(string uin)
        {
            WXExit();
            if (OnTelsaRenLogout != null)
            {
                OnTelsaRenLogout(uin);
            }
        }
    }
}
