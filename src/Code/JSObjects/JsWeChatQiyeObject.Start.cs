using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatQiyeObject : JSObject
    {
        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的企业微信页面 JS 对象
        /// </summary>
        internal JsWeChatQiyeObject(frmSetting frm)
        {
        }
    }
}
