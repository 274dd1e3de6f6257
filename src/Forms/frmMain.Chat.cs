using System;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 会话操作：接入。页面(JsMainLeftObject、JsMainDialogueObject)按访客编号调用，
    /// 从会话缓存取得会话后在线程池里向服务器提交(frmMain.Transfer.cs)
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 按访客编号取缓存的会话
        /// </summary>
        internal static SessionItem GetCachedSession(string visitorid)
        {
            return SessionCacheManager.GetCacheModel<SessionItem>("visitorid = '" + (visitorid ?? "").Replace("'", "''") + "'", "");
        }

        /// <summary>
        /// 接入会话
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        public void AcceptChat(string visitorid)
        {
            SessionItem session = GetCachedSession(visitorid);
            if (session == null)
            {
                return;
            }
            new Action(() => ConfirmTransfer(session, visitorid)).BeginInvoke(null, null);
        }

        /// <summary>
        /// 把服务器对会话操作的回复(如会话已被接入)作为一条提示消息加入该会话的消息缓存，
        /// 页面随后取缓存的会话时一并显示
        /// </summary>
        /// <param name="sessionid">会话编号</param>
        /// <param name="msg">提示内容</param>
        private void AddSessionMessage(long sessionid, string msg)
        {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("sessionid = " + sessionid.ToString(), "");
            MessageItem item = new MessageItem();
            item.msgid = Guid.NewGuid().ToString("N");
            item.sessionid = sessionid;
            item.visitorid = session == null ? "" : session.visitorid;
            item.msgtype = (int)EnumMsgType.pushfail;
            item.content = msg;
            item.createtime = DateTime.Now;
            item.ticks = DateTime.Now.Ticks;
            item.read = 1;
            MessageCacheManager.AddCacheModel<MessageItem>(item);
        }
    }
}
