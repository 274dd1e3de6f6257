namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 工单更新的请求方法名
    /// </summary>
    public static class WorkOrderUpdateControlChecker
    {
        /// <summary>
        /// 下载单个工单的最新状态
        /// </summary>
        public const string WorkOrderDownloadMethod = "get_workorder";
    }
}
