using Chromium.Remote.Event;
using Net.HtmlUI;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Net;
using ThoughtWorks.QRCode.Codec;

namespace WCClient.Forms {
    /// <summary>
    /// Main agent window; deriving from Formium hosts its interface in the embedded Chromium
    /// browser shell.
    /// </summary>
    public partial class frmMain : Formium {
    }
}
