/*
 * Builds the JavaScript object that the main dialogue page calls into. It keeps the hosting main
 * form so that handlers can reach it. The constructor registers page-visible members before the
 * object is used.
 */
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

        /// <summary>
        /// Stores the form first, then exposes five methods as JS properties. Each is wrapped in an
        /// Action delegate whose type arguments fix how many string arguments the page must pass.
        /// </summary>
        internal JsMainDialogueObject(WCClient.Forms.frmMain frm)
        {
            mainForm = frm;
            Add("ShowUserInfo", new Chromium.WebBrowser.JSProperty("ShowUserInfo", new System.Action<string, string, string, string>(ShowUserInfo)));
            Add("AddUserToContact", new Chromium.WebBrowser.JSProperty("AddUserToContact", new System.Action<string, string>(AddUserToContact)));
            Add("TranslateText", new Chromium.WebBrowser.JSProperty("TranslateText", new System.Action<string, string, string>(TranslateText)));
            Add("InviteScore", new Chromium.WebBrowser.JSProperty("InviteScore", new System.Action<string>(InviteScore)));
            Add("OpenDLURL", new Chromium.WebBrowser.JSProperty("OpenDLURL", new System.Action<string, string>(OpenDLURL)));
            // setItem is registered as a function whose Execute event is handled by setItem1,
            // rather than as a JSProperty like the members above.
            this.AddFunction("setItem").Execute += setItem1;
        }
    }
}
