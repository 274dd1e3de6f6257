/*
 * Handles a status change for a path on the media object, recording an "unload" history entry only
 * when the change type is positive.
 */
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using WCClient.Forms;
using System.Collections;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject
        :JSObject
    {
        MessageManager _messageManager;
        public void OnStatusChange(string sPath, int fType)
        {
            // Zero or negative types leave history untouched.
            if ( fType > 0)
            {
                JSCallAddHistory(sPath, new ArrayList{"unload"});
            }
        }
    }
}
