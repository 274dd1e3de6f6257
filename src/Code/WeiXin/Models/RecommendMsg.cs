namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 好友推荐（加好友请求）
    /// </summary>
    public class RecommendMsg
    {
        public string UserName { get; set; }
        public string NickName { get; set; }
        public string Alias { get; set; }
        public string Ticket { get; set; }
        public string Content { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Signature { get; set; }
        public int QQNum { get; set; }
        public int Sex { get; set; }
        public int Scene { get; set; }
        public int OpCode { get; set; }
        public int VerifyFlag { get; set; }
        public long AttrStatus { get; set; }
    }
}
