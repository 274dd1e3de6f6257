namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class I18NHelper
    {
        public static string DownloadFailedMsg()
        {
            return "DownloadFailedMsg";
        }

        public static string ExportSuccessMsg()
        {
            return "ExportSuccessMsg";
        }

        public static string NoDataWarningMsg()
        {
            return "NoDataWarningMsg";
        }
    }
}
