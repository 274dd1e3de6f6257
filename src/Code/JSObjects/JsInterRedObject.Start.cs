using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterRedObject : JSObject
    {
        private frmInteractive interactiveForm;

        /// <summary>
        /// 互动窗口(frmInteractive.LoadModule)创建的页面 JS 对象
        /// </summary>
        internal JsInterRedObject(frmInteractive frm)
        {
            this.interactiveForm = frm;
        }
    }
}
