namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 消息内容判断
    /// </summary>
    internal static class util
    {
        /// <summary>
        /// 图片消息是否为客服助手发送的内容；缓存消息时只为这类图片消息保留内容
        /// </summary>
        public static bool IsStaffAssist(string content)
        {
            return false;
        }
    }
}
