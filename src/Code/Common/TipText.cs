namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class TipText
    {
        public static string LoadFailed()
        {
            return "LoadFailed";
        }

        public static string LoginExpired()
        {
            return "LoginExpired";
        }

        public static string SaveFailed()
        {
            return "SaveFailed";
        }

        public static string SaveSuccess()
        {
            return "SaveSuccess";
        }
    }
}
