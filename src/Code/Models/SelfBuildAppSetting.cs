namespace WCClient.Code.Models
{
    /// <summary>
    /// 自建应用的自定义设置(按应用名)：网页插件重置令牌后保存(JsWebPluginObject.Save_RefreshWXKFAccessToken)
    /// </summary>
    public class SelfBuildAppSetting
    {
        public string Secret { get; set; }
        public string CorpAccessToken { get; set; }
        public int Expires { get; set; }
    }
}
