using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatAddressBookObject : JSObject
    {
        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的通讯录页面 JS 对象
        /// </summary>
        internal JsWeChatAddressBookObject(frmSetting frm)
        {
        }
    }
}
