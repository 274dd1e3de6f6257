using Chromium.WebBrowser;

namespace WCClient.Code
{
    /// <summary>
    /// 页面的全局请求对象（frmCRM 以 "$app" 注册）
    /// </summary>
    public class CommonRequest : JSObject
    {
    }
}
