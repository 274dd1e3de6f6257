namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 互动窗口页面中 JS 对象的变量名(frmInteractive.LoadModule 注册的名称)
    /// </summary>
    internal static class JsObject
    {
        public const string JS_VARNAME = "$REQUEST";
    }
}
