namespace WCClient.Code.Models
{
    /// <summary>
    /// 操作员（操作员缓存的模型）
    /// </summary>
    public class OperatorItem
    {
        public long operatorid { get; set; }
        public string operatorname { get; set; }
        public long groupid { get; set; }
        public string avatar { get; set; }
    }
}
