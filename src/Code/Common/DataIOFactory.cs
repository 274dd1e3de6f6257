using WCClient.Code.Models;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 会话数据来源
    /// </summary>
    public static class DataIOFactory
    {
        /// <summary>
        /// 会话的来源类型：接入方式 3 为公众号，4 为企业微信客服，其余为其他
        /// </summary>
        public static XtHelper.SrcType GetCurrentSourceType(SessionItem session)
        {
            if (session.accessway == (int)XtHelper.SrcType.公众微信号 || session.accessway == (int)XtHelper.SrcType.企业微信客服)
            {
                return (XtHelper.SrcType)session.accessway;
            }
            return XtHelper.SrcType.其他;
        }
    }
}
