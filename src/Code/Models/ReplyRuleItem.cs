namespace WCClient.Code.Models
{
    /// <summary>
    /// 自动回复规则
    /// </summary>
    public class ReplyRuleItem
    {
        public long id { get; set; }
        public int replytype { get; set; }
    }
}
