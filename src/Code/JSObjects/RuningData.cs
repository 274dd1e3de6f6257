namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 正在运行的自动回复规则
    /// </summary>
    public class RuningData
    {
        public long issid { get; set; }
        public string accountName { get; set; }
        public string script { get; set; }
        public int script_is_use { get; set; }
        public int xgt { get; set; }
        public int is_allReply { get; set; }
        public double allreply_interval { get; set; }
        public string allreply_content { get; set; }
        public int is_writeFile { get; set; }
        public string writeFile_sourcePath { get; set; }
        public string writeFile_sendWxidType { get; set; }
        public string writeFile_sendWxid { get; set; }
        public int writeFile_priceCondition { get; set; }
        public string low_priceSource { get; set; }
        public string low_priceArea { get; set; }
        public double low_priceValue { get; set; }
        public string low_price_writeFilePath { get; set; }
        public int type { get; set; }
        public int noquan { get; set; }
        public int iscopy { get; set; }
        public string copywxid { get; set; }
        public string memo { get; set; }
    }
}
