using Chromium.Remote.Event;
using Net.HtmlUI;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Config;
using WCClient.Code.DbBase;
using WCClient.Code.Models;
using WCClient.Code.Msgs;
using WCClient.Code.Net;
using WCClient.Code.SoundRecord;
using WCClient.Code.UpgradeDeal;
using WCClient.Code.VoiceCall;
using WCClient.Code.WXCore;
using WCClient.Resources;
using ThoughtWorks.QRCode.Codec;
using ThoughtWorks.QRCode.Codec.Data;

namespace WCClient.Forms {
    /// <summary>
    /// Main agent window; deriving from Formium hosts its interface in the embedded Chromium
    /// browser shell.
    /// </summary>
    public class frmMain : Formium {
    }
}
