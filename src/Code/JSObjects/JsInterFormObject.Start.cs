using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {
        private frmInteractive interactiveForm;

        /// <summary>
        /// 互动窗口(frmInteractive.LoadModule)创建的页面 JS 对象
        /// </summary>
        internal JsInterFormObject(frmInteractive frm)
        {
            this.interactiveForm = frm;
        }
    }
}
