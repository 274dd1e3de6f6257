using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 工作时间设置页面的JS对象
    /// </summary>
    public class JsWorkTimeObject : JSObject
    {
        internal JsWorkTimeObject(frmSetting frm)
        {
        }
    }
}
