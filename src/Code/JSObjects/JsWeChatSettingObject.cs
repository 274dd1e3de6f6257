using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 公众号设置页面的JS对象
    /// </summary>
    public class JsWeChatSettingObject : JSObject
    {
        internal JsWeChatSettingObject(frmSetting frm)
        {
        }
    }
}
