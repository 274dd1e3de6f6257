namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 页面常量：原值不在源码中，每项为其自身名称(中性标记)
    /// </summary>
    internal static class CSDefine
    {
        /// <summary>页面中执行脚本的框架名</summary>
        public const string JSBaseFun = "JSBaseFun";

        /// <summary>本地页面的根路径</summary>
        public const string CefUrlPath_Home = "CefUrlPath_Home";
    }
}
