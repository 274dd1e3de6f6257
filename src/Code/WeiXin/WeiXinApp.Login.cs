namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 左侧面板(JsMainLeftObject)的个人微信登录、退出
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
