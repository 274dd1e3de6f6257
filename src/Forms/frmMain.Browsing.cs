namespace WCClient.Forms
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Windows.Forms;
    using Chromium;
    using Chromium.Event;
    using Chromium.WebBrowser;
    using global::WCClient.Code;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class frmMain : Net.HtmlUI.Formium
    {
        private bool isBrowsing;

        private bool IsBrowsing
        {
            get
            {
                return isBrowsing;
            }
            set
            {
                isBrowsing = value;
                // Only setting this to true clears the tray tag and refreshes the status. Setting
                // it to false just stores the value.
                if (isBrowsing)
                {
                    SetNotifyIconTag(notifyIcon, null);
                    RefreshOperatorStatus();
                }
            }
        }
    }
}
