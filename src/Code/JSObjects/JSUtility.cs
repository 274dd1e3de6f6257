namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 页面对象取参数用的小工具
    /// </summary>
    internal static class JSUtility
    {
        /// <summary>
        /// 页面没给的文字(null)当作空串
        /// </summary>
        public static string ToEmptyString(string value)
        {
            return value ?? string.Empty;
        }
    }
}
