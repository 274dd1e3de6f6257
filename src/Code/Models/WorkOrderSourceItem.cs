namespace WCClient.Code.Models
{
    /// <summary>
    /// 查看工单时返回的源数据
    /// </summary>
    public class WorkOrderSourceItem
    {
        public long id { get; set; }
    }
}
