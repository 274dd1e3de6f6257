using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 安全设置页面的JS对象
    /// </summary>
    public class JsSecuritySetting : JSObject
    {
        internal JsSecuritySetting(frmSetting frm)
        {
        }
    }
}
