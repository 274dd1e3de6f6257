using ChromeUI;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.DirectX.DirectSound;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
using WCClient.Code.RegisterMsg;
using WCClient.Code.RegisterMsg.OtherMsg;
using WCClient.Code.RegisterMsg.OtherMsg.Param;
using WCClient.Code.RequestData;
using WCClient.Code.RequestData.Expert;
using WCClient.Controls;
using WCClient.Emoji;
using WCClient.Forms.LoginConfig;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
    }
}
