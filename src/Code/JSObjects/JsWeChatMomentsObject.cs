using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 朋友圈页面的JS对象
    /// </summary>
    public class JsWeChatMomentsObject : JSObject
    {
        internal JsWeChatMomentsObject(frmSetting frm)
        {
        }
    }
}
