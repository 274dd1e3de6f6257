namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 好友统计
    /// </summary>
    public class FriendCountItem
    {
        public long Uin { get; set; }
        public string NickName { get; set; }
        public int FriendCount { get; set; }
        public int GroupCount { get; set; }
        public int MaleCount { get; set; }
        public int FemaleCount { get; set; }
    }
}
