namespace WCClient.Code.Models
{
    /// <summary>
    /// 转接会话（会话缓存 TransferSession 的模型，按 sessionid 存取）
    /// </summary>
    public class TransferItem
    {
        public long ID { get; set; }
        public long sessionid { get; set; }
    }
}
