using System;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 访客黑名单：供页面对象 JsMainRightObject 的 AddVisitorBlack、DeleteVisitorBlack 按访客编号调用，
    /// 从会话缓存取得会话后在线程池里向服务器提交(frmMain.VisitorApi.cs)；
    /// 会话评价：供 JsMainRightObject 的 MainRightFunctionD 调用，交给 SaveEvaluate(frmMain.Callback.cs)；
    /// 邀请评价(InviteScore，原在 frmMain.BlacklistAndResend.cs)：供 JsMainDialogueObject 的 InviteScore 调用，由 SendInviteScore(frmMain.VisitorApi.cs)提交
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

        /// <summary>
        /// 评价会话：按会话编号取会话缓存，把评价提交到服务器(页面对象已在线程池里调用)
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        /// <param name="sessionid">会话编号</param>
        /// <param name="evaluateid">评价编号</param>
        /// <param name="evaluateremark">评价备注</param>
        /// <param name="evaluate">评价</param>
        public void EvaluateSessionInit(string visitorid, string sessionid, int evaluateid, string evaluateremark, string evaluate)
        {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(Constant.CacheKeySession + CheckData.Check_Long(sessionid), "");
            if (session == null)
            {
                return;
            }
            SaveEvaluate(session, evaluateid, evaluate, evaluateremark);
        }

        //互动
        public void InviteScore(string visitorid)
        {
            try
            {
                var session = GetCachedSession(visitorid);
                if (session == null)
                {
                    Chromium.Browser.GetFrame("chatframe").ExecuteJavaScript("ShowMessageBox('session_fail', " + Newtonsoft.Json.JsonConvert.ToString(visitorid) + ")");
                    return;
                }

                new System.Action(() => SendInviteScore(visitorid, session)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
    }
}
