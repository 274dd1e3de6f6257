namespace WCClient.Code.Common
{
    /// <summary>
    /// 会话来源
    /// </summary>
    public static class XtHelper
    {
        /// <summary>
        /// 会话来源类型
        /// </summary>
        public enum SrcType
        {
            其他 = 0,
            公众微信号 = 3,
            企业微信客服 = 4
        }
    }
}
