namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class WCClientResource
    {
        public static string RightMenu_Undo
        {
            get { return "RightMenu_Undo"; }
        }

        public static string RightMenu_Cut
        {
            get { return "RightMenu_Cut"; }
        }

        public static string RightMenu_Copy
        {
            get { return "RightMenu_Copy"; }
        }

        public static string RightMenu_Paste
        {
            get { return "RightMenu_Paste"; }
        }

        public static string RightMenu_Delete
        {
            get { return "RightMenu_Delete"; }
        }

        public static string RightMenu_SelectAll
        {
            get { return "RightMenu_SelectAll"; }
        }
    }
}
