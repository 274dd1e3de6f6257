using System;
using Net.HtmlUI;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 访客黑名单：供页面对象 JsMainRightObject 的 AddVisitorBlack、DeleteVisitorBlack 按访客编号调用，
    /// 从会话缓存取得会话后在线程池里向服务器提交(frmMain.20.4.cs)
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 把访客加入黑名单，过期类型为 EditVisitorBlack 的默认值 1(一年)
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        public void AddVisitorBlack(string visitorid)
        {
            SessionItem session = GetCachedSession(visitorid);
            if (session == null)
            {
                return;
            }
            new Action(() => BlockVisitor(visitorid, session, 1)).BeginInvoke(null, null);
        }

        /// <summary>
        /// 把访客移出黑名单
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        public void RemoveVisitorBlack(string visitorid)
        {
            SessionItem session = GetCachedSession(visitorid);
            if (session == null)
            {
                return;
            }
            new Action(() => UnblockVisitor(visitorid, session)).BeginInvoke(null, null);
        }
    }
}
