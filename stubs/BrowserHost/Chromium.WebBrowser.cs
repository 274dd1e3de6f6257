// Stand-in for the embedded Chromium engine's namespace Chromium.WebBrowser (browser control, JS objects, web resources): renders nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;

namespace Chromium.WebBrowser
{
    /// <summary>
    /// The browser control of a form. It renders nothing: a load records the address and raises the load end;
    /// scripts run in its page are written to standard output.
    /// </summary>
    public class BrowserCore : Control
    {
        private bool shown;
        private bool pageScriptDone;

        public BrowserCore()
        {
            Browser = new CfxBrowser(this);
            GlobalObject = new JSObject();
            GlobalObject.Attach(this);
        }

        /// <summary>The form the page belongs to; its class name prefixes the echoed scripts.</summary>
        internal Form HostForm { get; set; }

        /// <summary>The scripts run in this page, in order (without prefix).</summary>
        internal List<string> Scripts { get; } = new List<string>();

        public CfxBrowser Browser { get; }

        public BrowserCore Chromium
        {
            get { return this; }
        }

        public JSObject GlobalObject { get; }

        public CfxLoadHandler LoadHandler { get; } = new CfxLoadHandler();

        public CfxLifeSpanHandler LifeSpanHandler { get; } = new CfxLifeSpanHandler();

        public CfxRequestHandler RequestHandler { get; } = new CfxRequestHandler();

        public CfxDragHandler DragHandler { get; } = new CfxDragHandler();

        public CfxContextMenuHandler ContextMenuHandler { get; } = new CfxContextMenuHandler();

        public Dictionary<string, WebResource> WebResources { get; } = new Dictionary<string, WebResource>();

        private string url;

        /// <summary>The page address; setting it loads that page.</summary>
        public string Url
        {
            get { return url; }
            set { LoadUrl(value); }
        }

        public IEnumerable<CfxFrame> Frames
        {
            get { return Browser.Frames; }
        }

        /// <summary>Loads a page: at once when the form is shown already, else when it is first shown.</summary>
        public void LoadUrl(string address)
        {
            url = address;
            if (shown)
            {
                Navigate();
            }
        }

        /// <summary>Called when the form is first shown: loads the page given so far, or a blank one.</summary>
        internal void OnFormShown()
        {
            if (shown)
            {
                return;
            }
            shown = true;
            if (string.IsNullOrEmpty(url))
            {
                url = "about:blank";
            }
            Navigate();
        }

        private void Navigate()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Navigate));
                return;
            }
            LoadHandler.RaiseLoadEnd(new CfxOnLoadEndEventArgs(Browser, Browser.MainFrame));
            if (!pageScriptDone)
            {
                pageScriptDone = true;
                // a page calls in after its load, from the message loop: not inside the Show or Visible = true that loaded it
                BeginInvoke(new Action(() => Net.HtmlUI.JSRegistry.RunPageScript(this)));
            }
        }

        public bool ExecuteJavascript(string code)
        {
            Net.HtmlUI.JSRegistry.Echo(this, code);
            return true;
        }

        public void ExecuteScriptAsync(string code)
        {
            Net.HtmlUI.JSRegistry.Echo(this, code);
        }

        public CfxBrowser GetBrowser()
        {
            return Browser;
        }

        public CfxFrame GetFrame()
        {
            return Browser.MainFrame;
        }

        public CfxFrame GetFrame(string name)
        {
            return Browser.GetFrame(name);
        }

        public CfxFrame GetMainFrame()
        {
            return Browser.MainFrame;
        }

        public void ShowDevTools(IntPtr? parent = null)
        {
        }

        /// <summary>A resource made of a local file's bytes (null where there is no such file).</summary>
        public WebResource GetLocalFile(string path)
        {
            return WebResource.FromFile(path, null);
        }

        public WebResource GetFileResource(string path)
        {
            return WebResource.FromFile(path, null);
        }

        public WebResource GetFileResource(string path, string mimeType)
        {
            return WebResource.FromFile(path, mimeType);
        }

        public WebResource LoadFileResource(string path)
        {
            return WebResource.FromFile(path, null);
        }

        public WebResource CreateFileResource(string path)
        {
            return WebResource.FromFile(path, null);
        }

        public WebResource GetWebResource(string path)
        {
            return WebResource.FromFile(path, null);
        }

        public WebResource CreateResource(byte[] data, string mimeType)
        {
            return new WebResource(data, mimeType);
        }

        public WebResource CreateResource(Image image, string mimeType)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return new WebResource(stream.ToArray(), mimeType);
            }
        }
    }

    /// <summary>Bytes and mime type the page would get for an address.</summary>
    public class WebResource
    {
        public WebResource(byte[] data, string mimeType)
        {
            Data = data;
            MimeType = mimeType;
        }

        public byte[] Data { get; }

        public string MimeType { get; }

        /// <summary>The file's bytes as a resource; null where there is no such file.</summary>
        internal static WebResource FromFile(string path, string mimeType)
        {
            return File.Exists(path) ? new WebResource(File.ReadAllBytes(path), mimeType ?? MimeMapping(path)) : null;
        }

        private static string MimeMapping(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".html":
                case ".htm":
                    return "text/html";
                case ".js":
                    return "application/javascript";
                case ".css":
                    return "text/css";
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                case ".mp3":
                    return "audio/mpeg";
                case ".mp4":
                    return "video/mp4";
                default:
                    return "application/octet-stream";
            }
        }
    }

    public enum JSPropertyType
    {
        Default = 0,
        Function = 1
    }

    /// <summary>A member of a page's JS object given by value; a function when Value is a delegate.</summary>
    public class JSProperty
    {
        public JSProperty()
        {
        }

        public JSProperty(string name, Delegate function)
        {
            Type = JSPropertyType.Function;
            Value = function;
        }

        public JSPropertyType Type { get; set; }

        public object Value { get; set; }

        /// <summary>Calls this member as the page script would; returns what it returns.</summary>
        internal CfrV8Value Call(string path, CfrV8Value[] arguments)
        {
            if (Value is Action<Net.HtmlUI.JavascriptFunction> action)
            {
                action(new Net.HtmlUI.JavascriptFunction(Array.ConvertAll(arguments, a => a.ToJToken())));
                return null;
            }
            if (Value is Delegate function)
            {
                System.Reflection.ParameterInfo[] parameters = function.Method.GetParameters();
                object[] values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = i < arguments.Length ? arguments[i].ToJToken().ToObject(parameters[i].ParameterType) : null;
                }
                object result = function.DynamicInvoke(values);
                return function.Method.ReturnType == typeof(void) ? null : CfrV8Value.From(result);
            }
            throw new InvalidOperationException(path + " is not a function");
        }
    }

    /// <summary>A function the page can call; its Execute event runs the C# handler.</summary>
    public class JSFunction
    {
        public event CfrV8HandlerExecuteEventHandler Execute;

        public event CfrV8HandlerExecuteEventHandler ExecuteEvent
        {
            add { Execute += value; }
            remove { Execute -= value; }
        }

        internal CfrV8Value Call(string path, CfrV8Value[] arguments)
        {
            CfrV8HandlerExecuteEventArgs e = new CfrV8HandlerExecuteEventArgs(arguments);
            Execute?.Invoke(this, e);
            return e.ReturnValue;
        }
    }

    /// <summary>A JS object of the page: named functions, objects and properties (JSFunction, JSObject, JSProperty), in the order added.</summary>
    public class JSObject
    {
        private readonly List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();

        /// <summary>The browser whose page holds this object (set when it is added there).</summary>
        public BrowserCore Browser { get; private set; }

        internal IEnumerable<KeyValuePair<string, object>> Members
        {
            get { return members; }
        }

        internal object Find(string name)
        {
            int index = members.FindIndex(m => m.Key == name);
            return index < 0 ? null : members[index].Value;
        }

        private void Put(string name, object member)
        {
            int index = members.FindIndex(m => m.Key == name);
            if (index < 0)
            {
                members.Add(new KeyValuePair<string, object>(name, member));
            }
            else
            {
                members[index] = new KeyValuePair<string, object>(name, member);
            }
            if (Browser != null && member is JSObject obj)
            {
                obj.Attach(Browser);
            }
        }

        public void Add(string name, JSProperty property)
        {
            Put(name, property);
        }

        public void Add(string name, JSObject obj)
        {
            Put(name, obj);
        }

        public JSFunction AddFunction(string name)
        {
            JSFunction function = new JSFunction();
            Put(name, function);
            return function;
        }

        public JSObject AddObject(string name, JSObject obj)
        {
            Put(name, obj);
            return obj;
        }

        /// <summary>The object of that name, added empty where none stands yet.</summary>
        public JSObject GetObject(string name)
        {
            JSObject obj = Find(name) as JSObject;
            if (obj == null)
            {
                obj = new JSObject();
                Put(name, obj);
            }
            return obj;
        }

        /// <summary>The function of that name, added where none stands yet.</summary>
        public JSFunction this[string name]
        {
            get { return Find(name) as JSFunction ?? AddFunction(name); }
        }

        public void Clear()
        {
            members.Clear();
        }

        /// <summary>Runs a script in a frame of the browser's page (echoed); the page gives back undefined, handed to the callback if given.</summary>
        public void EvaluateJavascript(BrowserCore browser, string code, Action<CfrV8Value> callback, string frameName)
        {
            browser.GetFrame(frameName).ExecuteJavaScript(code);
            callback?.Invoke(CfrV8Value.From(JValue.CreateUndefined()));
        }

        internal void Attach(BrowserCore browser)
        {
            Browser = browser;
            foreach (KeyValuePair<string, object> member in members)
            {
                (member.Value as JSObject)?.Attach(browser);
            }
        }
    }

    /// <summary>A callback handed to a C# method from the page.</summary>
    public interface IJSCallback
    {
    }
}
