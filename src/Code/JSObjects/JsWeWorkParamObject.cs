using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 企业微信参数页面的JS对象
    /// </summary>
    public class JsWeWorkParamObject : JSObject
    {
        internal JsWeWorkParamObject(frmSetting frm)
        {
        }
    }
}
