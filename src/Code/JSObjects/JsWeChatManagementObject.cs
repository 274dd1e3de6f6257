using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 公众号管理页面的JS对象
    /// </summary>
    public class JsWeChatManagementObject : JSObject
    {
        internal JsWeChatManagementObject(frmSetting frm)
        {
        }
    }
}
