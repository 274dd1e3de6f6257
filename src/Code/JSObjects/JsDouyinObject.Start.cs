using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的抖音页面 JS 对象
        /// </summary>
        internal JsDouyinObject(frmSetting frm)
        {
        }
    }
}
