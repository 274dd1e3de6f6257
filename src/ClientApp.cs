using WCClient.Code.Common;

namespace WCClient
{
    /// <summary>
    /// 客户端公共信息
    /// </summary>
    public static class ClientApp
    {
        /// <summary>
        /// 模版文件名的前缀
        /// </summary>
        public static string kinds = string.Empty;

        public static void WriteLog(string text)
        {
            LogHelper.Log(text);
        }
    }
}
