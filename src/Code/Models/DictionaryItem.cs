namespace WCClient.Code.Models
{
    /// <summary>
    /// 字典项（设置缓存中按 kind 分类，dictid 为编号）
    /// </summary>
    public class DictionaryItem
    {
        public string id { get; set; }
        public long dictid { get; set; }
        public int kind { get; set; }
        public string name { get; set; }
        public string Desc { get; set; }
        public string value { get; set; }
        public int num { get; set; }
        public long ticks { get; set; }
    }
}
