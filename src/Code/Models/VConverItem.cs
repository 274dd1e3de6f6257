namespace WCClient.Code.Models
{
    /// <summary>
    /// 访客转化统计（合计）
    /// </summary>
    public class VConverItem
    {
        public int visitorcount { get; set; }
        public int validcustom { get; set; }
        public int newdialogue { get; set; }
        public int olddialogue { get; set; }
        public int validolddialoguechat { get; set; }
    }
}
