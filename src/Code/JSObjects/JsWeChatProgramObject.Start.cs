using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的小程序页面 JS 对象
        /// </summary>
        internal JsWeChatProgramObject(frmSetting frm)
        {
        }
    }
}
