// Stand-in for the embedded Chromium engine's namespace Chromium (browser, frames, handlers, menus, settings): renders nothing.
using System;
using System.Collections.Generic;
using Chromium.Event;
using Chromium.WebBrowser;

namespace Chromium
{
    public class CfxObject : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A browser of a BrowserCore: its frames by name; scripts run in them are echoed.</summary>
    public class CfxBrowser : CfxObject
    {
        private readonly Dictionary<string, CfxFrame> frames = new Dictionary<string, CfxFrame>();

        internal CfxBrowser(BrowserCore core)
        {
            Core = core;
            MainFrame = new CfxFrame(this, "", true);
        }

        internal BrowserCore Core { get; }

        public CfxFrame MainFrame { get; }

        internal IEnumerable<CfxFrame> Frames
        {
            get
            {
                yield return MainFrame;
                foreach (CfxFrame frame in frames.Values)
                {
                    yield return frame;
                }
            }
        }

        public CfxFrame GetFrame(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return MainFrame;
            }
            lock (frames)
            {
                if (!frames.TryGetValue(name, out CfxFrame frame))
                {
                    frame = new CfxFrame(this, name, false);
                    frames[name] = frame;
                }
                return frame;
            }
        }

        public bool IdentifierEquals(CfxBrowser that)
        {
            return ReferenceEquals(this, that);
        }
    }

    /// <summary>A frame of a page; the scripts run in it are written to standard output.</summary>
    public class CfxFrame : CfxObject
    {
        internal CfxFrame(CfxBrowser browser, string name, bool isMain)
        {
            Browser = browser;
            Name = name;
            IsMain = isMain;
        }

        public CfxBrowser Browser { get; }

        public string Name { get; }

        public bool IsMain { get; }

        public string Url
        {
            get { return IsMain ? Browser.Core.Url : ""; }
        }

        public void ExecuteJavaScript(string code, string scriptUrl = "", int startLine = 0)
        {
            Net.HtmlUI.JSRegistry.Echo(Browser.Core, code);
        }

        public void ExecuteJavascript(string code)
        {
            Net.HtmlUI.JSRegistry.Echo(Browser.Core, code);
        }

        public void ExecuteJavaScriptAsync(string code)
        {
            Net.HtmlUI.JSRegistry.Echo(Browser.Core, code);
        }
    }

    public class CfxLoadHandler : CfxObject
    {
        public event CfxOnLoadEndEventHandler OnLoadEnd;

        internal void RaiseLoadEnd(CfxOnLoadEndEventArgs e)
        {
            OnLoadEnd?.Invoke(this, e);
        }
    }

    public class CfxLifeSpanHandler : CfxObject
    {
        public event CfxOnBeforePopupEventHandler OnBeforePopup;
    }

    public class CfxRequestHandler : CfxObject
    {
        public event CfxOnBeforeResourceLoadEventHandler OnBeforeResourceLoad;
    }

    public class CfxDragHandler : CfxObject
    {
        public event CfxOnDragEnterEventHandler OnDragEnter;
    }

    public class CfxContextMenuHandler : CfxObject
    {
        public event CfxOnBeforeContextMenuEventHandler OnBeforeContextMenu;

        public event CfxOnContextMenuCommandEventHandler OnContextMenuCommand;
    }

    public class CfxResourceHandler : CfxObject
    {
        public event CfxProcessRequestEventHandler ProcessRequest;

        public event CfxGetResponseHeadersEventHandler GetResponseHeaders;

        public event CfxReadResponseEventHandler ReadResponse;

        public event CfxProcessRequestEventHandler OnProcessRequest;

        public event CfxGetResponseHeadersEventHandler OnGetResponseHeaders;

        public event CfxReadResponseEventHandler OnReadResponse;
    }

    public static class CfxBrowserProcessHandler
    {
        public static bool IsChromeToolslEnabled { get; } = true;
    }

    public class CfxRequest : CfxObject
    {
        public string Url { get; set; }
    }

    public class CfxResponse : CfxObject
    {
        public string MimeType { get; set; }

        public int Status { get; set; }

        public int StatusCode { get; set; }
    }

    public class CfxCallback : CfxObject
    {
        public void Continue()
        {
        }
    }

    public class CfxRequestCallback : CfxObject
    {
        public void Continue(bool allow)
        {
        }
    }

    public class CfxMenuModel : CfxObject
    {
        private readonly List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

        public int Count
        {
            get { return items.Count; }
        }

        public void AddItem(int commandId, string label)
        {
            items.Add(new KeyValuePair<int, string>(commandId, label));
        }

        public void AddItem(CfxMenuId commandId, string label)
        {
            AddItem((int)commandId, label);
        }

        public void AddSeparator()
        {
            items.Add(new KeyValuePair<int, string>(-1, null));
        }

        public void Clear()
        {
            items.Clear();
        }

        public void Remove(CfxMenuId commandId)
        {
            items.RemoveAll(item => item.Key == (int)commandId);
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }

    public class CfxContextMenuParams : CfxObject
    {
        public CfxContextMenuMediaType MediaType { get; set; }

        public CfxContextMenuEditStateFlags EditStateFlags { get; set; }

        public CfxContextMenuTypeFlags TypeFlags { get; set; }
    }

    public enum CfxContextMenuMediaType
    {
        None = 0,
        Image = 1
    }

    [Flags]
    public enum CfxContextMenuEditStateFlags
    {
        None = 0,
        CanUndo = 1,
        CanRedo = 2,
        CanCut = 4,
        CanCopy = 8,
        CanPaste = 16,
        CanDelete = 32,
        CanSelectAll = 64
    }

    [Flags]
    public enum CfxContextMenuTypeFlags
    {
        None = 0,
        Page = 1,
        Frame = 2,
        Link = 4,
        Media = 8,
        Selection = 16,
        Editable = 32
    }

    public enum CfxMenuId
    {
        Reload = 102,
        ReloadNoCache = 103,
        StopLoad = 104,
        Undo = 110,
        Cut = 112,
        Copy = 113,
        Paste = 114,
        Delete = 115,
        SelectAll = 116,
        Find = 130,
        Print = 131,
        ViewSource = 132
    }

    public enum CfxLogSeverity
    {
        Default = 0,
        Disable = 99
    }

    public class CfxSettings
    {
        public string AcceptLanguageList { get; set; }

        public CfxLogSeverity LogSeverity { get; set; }
    }

    public class CfxCommandLine
    {
        internal readonly List<string> Switches = new List<string>();

        public void AppendSwitch(string name)
        {
            Switches.Add(name);
        }
    }

    public class CfxV8Value : CfxObject
    {
        public string StringValue { get; set; }
    }

    public class CfxV8Context : CfxObject
    {
    }
}
