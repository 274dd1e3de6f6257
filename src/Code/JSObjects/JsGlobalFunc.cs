namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 页面调用的 JS 函数名(红包页面对象绑定处理方法用的名字，与处理方法同名)
    /// </summary>
    public static class JsGlobalFunc
    {
        public const string JS_GET_REDGROUPS = "getRedGroups";

        public const string JS_OPEN_ADD_RED_DIALOG = "openAddRedDialog";
    }
}
