namespace WCClient.Code.Common
{
    /// <summary>
    /// 客户端版本标识：为空时按页面给出的地址打开外部链接，否则打开 GetOpenUrl 的地址
    /// </summary>
    public static class VersionInfo
    {
        public static string Version = string.Empty;

        public static string GetOpenUrl()
        {
            return string.Empty;
        }
    }
}
