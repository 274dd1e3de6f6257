namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 群关键词回复：关键词以"|"分隔
    /// </summary>
    public class GroupReplyItem
    {
        public string Keywords { get; set; }
        public string ReplyContent { get; set; }
    }
}
