using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的网页插件页面 JS 对象
        /// </summary>
        internal JsWebPluginObject(frmSetting frm)
        {
        }
    }
}
