namespace WCClient.Code.Models
{
    /// <summary>
    /// 微信客服(开源版)的访问令牌设置：网页插件重置令牌后保存(JsWebPluginObject.Save_RefreshWXKFAccessToken)
    /// </summary>
    public class WXKFSettingItem
    {
        public string WXKFAccessToken { get; set; }
        public int WXKFExpires { get; set; }
    }
}
