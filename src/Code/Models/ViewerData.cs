namespace WCClient.Code.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 页面交给查看器的数据（要显示的各项）
    /// </summary>
    public class ViewerData
    {
        public List<JToken> items { get; set; }
    }
}
