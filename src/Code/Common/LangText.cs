namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LangText
    {
        public static string GetFavoriteSuccess()
        {
            return "GetFavoriteSuccess";
        }

        public static string GetLoadFailed()
        {
            return "GetLoadFailed";
        }

        public static string GetServerError()
        {
            return "GetServerError";
        }

        public static string Loading()
        {
            return "Loading";
        }

        public static string Searching()
        {
            return "Searching";
        }

        public static string SoundFileFilter()
        {
            return "SoundFileFilter";
        }

        public static string SoundFileTooLarge()
        {
            return "SoundFileTooLarge";
        }

        public static string UpdateFailed()
        {
            return "UpdateFailed";
        }

        public static string UpdateSucceeded()
        {
            return "UpdateSucceeded";
        }
    }
}
