using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 页面对象处理出错时的记录
    /// </summary>
    internal static class Msg
    {
        /// <summary>
        /// 记录出错信息(处理名+异常)
        /// </summary>
        public static void Err(string message)
        {
            LogHelper.Log(message);
        }
    }
}
