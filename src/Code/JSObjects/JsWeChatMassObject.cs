using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 公众号群发页面的JS对象
    /// </summary>
    public class JsWeChatMassObject : JSObject
    {
        internal JsWeChatMassObject(frmSetting frm)
        {
        }
    }
}
