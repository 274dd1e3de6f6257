namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 设置页面的脚本环境
    /// </summary>
    internal static class JSContext
    {
        /// <summary>
        /// 主框架名称，也是页面中接收回调的对象名
        /// </summary>
        public const string MainFrameName = "main";
    }
}
