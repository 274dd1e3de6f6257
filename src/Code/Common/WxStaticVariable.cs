namespace WCClient.Code.Common
{
    /// <summary>
    /// 页面的固定函数名(原文不在源码中，中性标记)
    /// </summary>
    public static class WxStaticVariable
    {
        /// <summary>页面出错回调：参数为动作名与异常文字</summary>
        public static string ExceptionCallBack = "ExceptionCallBack";
    }
}
