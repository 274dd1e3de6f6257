using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 公众号消息转发页面的JS对象
    /// </summary>
    public class JsWeChatTranspondObject : JSObject
    {
        internal JsWeChatTranspondObject(frmSetting frm)
        {
        }
    }
}
