namespace WCClient.Code
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class Lang
    {
        public static string DeleteSuccess()
        {
            return "DeleteSuccess";
        }

        public static string FastReplyNotExist()
        {
            return "FastReplyNotExist";
        }

        public static string LoadFailed()
        {
            return "LoadFailed";
        }

        public static string OperationFailed()
        {
            return "OperationFailed";
        }

        public static string RequestFailed()
        {
            return "RequestFailed";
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

        public static string SyncSuccess()
        {
            return "SyncSuccess";
        }

        public static string ChatOffline
        {
            get { return "ChatOffline"; }
        }

        public static string ExportingTip
        {
            get { return "ExportingTip"; }
        }

        public static string FileFilterText
        {
            get { return "FileFilterText"; }
        }

        public static string FileOverSize
        {
            get { return "FileOverSize"; }
        }

        public static string NoPermissionTip
        {
            get { return "NoPermissionTip"; }
        }

        public static string SaveFileTitle
        {
            get { return "SaveFileTitle"; }
        }

        public static string SendDocSizeOver
        {
            get { return "SendDocSizeOver"; }
        }

        public static string SendFileCountOver
        {
            get { return "SendFileCountOver"; }
        }

        public static string SendFileFilter
        {
            get { return "SendFileFilter"; }
        }

        public static string SendPicSizeOver
        {
            get { return "SendPicSizeOver"; }
        }

        public static string SendVideoSizeOver
        {
            get { return "SendVideoSizeOver"; }
        }

        public static string file_too_large_this
        {
            get { return "file_too_large_this"; }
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

        public static string mp4_too_large
        {
            get { return "mp4_too_large"; }
        }

        public static string pic_too_large_this
        {
            get { return "pic_too_large_this"; }
        }

        public static string upload_too_many
        {
            get { return "upload_too_many"; }
        }
    }
}
