using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 实时竞猜页面的 JS 对象
    /// </summary>
    public class JsInterPlanObject : JSObject
    {
        private frmInteractive frm;

        internal JsInterPlanObject(frmInteractive frm)
        {
            this.frm = frm;
        }
    }
}
