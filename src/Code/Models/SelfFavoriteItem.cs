namespace WCClient.Code.Models
{
    /// <summary>
    /// 个人收藏（设置缓存 SelfFavorite 的模型，按 id 存取）
    /// </summary>
    public class SelfFavoriteItem
    {
        public long id { get; set; }
    }
}
