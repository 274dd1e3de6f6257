/*
 * Ties a JSObject for the embedded browser to the frmRecentChat instance given at construction.
 */
using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsRecentChatObject : JSObject
    {
        private frmRecentChat parentFrm;

        internal JsRecentChatObject(frmRecentChat frm)
        {
            this.parentFrm = frm;
        }
    }
}
