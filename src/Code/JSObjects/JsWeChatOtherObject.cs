/*
 * Declares a JSObject subclass that adds no members or behaviour of its own.
 */
using Chromium;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Remote;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public class JsWeChatOtherObject: JSObject
    {

    }
}
