namespace WCClient.Code.Common
{
    /// <summary>
    /// 常量：保存评价(frmMain.SaveEvaluate)所用的会话缓存条件与会话表列名
    /// </summary>
    internal static class Constant
    {
        /// <summary>
        /// 按会话编号取会话缓存的条件前缀，后接会话编号(会话缓存按行条件查询)
        /// </summary>
        public const string CacheKeySession = "sessionid=";

        /// <summary>
        /// 评价备注在本地会话表(hsession、tmpsession)中的列名，与会话缓存所用的键相同
        /// </summary>
        public const string AppendEvaluateRemark = "remark";
    }
}
