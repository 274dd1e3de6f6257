namespace WCClient.Code
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class Lang
    {
        public static string LoadFailed()
        {
            return "LoadFailed";
        }

        public static string SaveFailed()
        {
            return "SaveFailed";
        }

        public static string SaveSuccess()
        {
            return "SaveSuccess";
        }

        public static string SubmitFailed()
        {
            return "SubmitFailed";
        }

        public static string SubmitSuccess()
        {
            return "SubmitSuccess";
        }

        public static string NoPermissionTip
        {
            get { return "NoPermissionTip"; }
        }

        public static string main_ExistConfirmContent
        {
            get { return "main_ExistConfirmContent"; }
        }

        public static string main_HideWindow
        {
            get { return "main_HideWindow"; }
        }

        public static string main_ShowWindow
        {
            get { return "main_ShowWindow"; }
        }

        public static string main_TipTitle
        {
            get { return "main_TipTitle"; }
        }
    }
}
