namespace WCClient.Code.Common
{
    /// <summary>
    /// 错误日志
    /// </summary>
    internal static class CommFunc
    {
        public static void WriteErr(string method, string text)
        {
            LogHelper.Log(method + ":" + text);
        }
    }
}
