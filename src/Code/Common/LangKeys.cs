namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class LangKeys
    {
        public static string FailUploadEvaluate
        {
            get { return "FailUploadEvaluate"; }
        }

        public static string InviteEvaluateFail
        {
            get { return "InviteEvaluateFail"; }
        }

        public static string InviteEvaluateSuccess
        {
            get { return "InviteEvaluateSuccess"; }
        }

        public static string SuccessUploadEvaluate
        {
            get { return "SuccessUploadEvaluate"; }
        }

        public static string SystemFlowAddVisitorBlack
        {
            get { return "SystemFlowAddVisitorBlack"; }
        }

        public static string SystemFlowEditVisitorBlack
        {
            get { return "SystemFlowEditVisitorBlack"; }
        }

        public static string SystemFlowRemoveVisitorBlack
        {
            get { return "SystemFlowRemoveVisitorBlack"; }
        }

        public static string SystemFlowRevokeDefaultMsg
        {
            get { return "SystemFlowRevokeDefaultMsg"; }
        }

        public static string UpdateUndoMsg
        {
            get { return "UpdateUndoMsg"; }
        }

        public static string WorkOrderS
        {
            get { return "WorkOrderS"; }
        }
    }
}
