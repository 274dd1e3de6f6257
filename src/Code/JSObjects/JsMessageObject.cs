using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 消息设置页面的JS对象
    /// </summary>
    public class JsMessageObject : JSObject
    {
        internal JsMessageObject(frmSetting frm)
        {
        }
    }
}
