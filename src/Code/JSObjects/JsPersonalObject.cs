using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 个人设置页面的JS对象
    /// </summary>
    public class JsPersonalObject : JSObject
    {
        internal JsPersonalObject(frmSetting frm)
        {
        }
    }
}
