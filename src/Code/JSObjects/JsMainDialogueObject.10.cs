using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// JS 对象 主对话框
    /// </summary>
    public partial class JsMainDialogueObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 对话框页面所在的主窗体
        /// </summary>
        private WCClient.Forms.frmMain mainForm;

        internal JsMainDialogueObject(WCClient.Forms.frmMain frm)
        {
            mainForm = frm;
        }
    }
}
