namespace WCClient.Code.Models
{
    /// <summary>
    /// 访客转化统计（按日）
    /// </summary>
    public class StatisticsVConverItem
    {
        public string time { get; set; }
        public int visitorcount { get; set; }
        public int validcustom { get; set; }
        public int newdialogue { get; set; }
        public int olddialogue { get; set; }
        public string olddialoguechat { get; set; }
    }
}
