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
    }
}
