// Stand-in for the HTML-UI form framework's namespace Net.HtmlUI (start-up, browser forms): renders nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;

namespace Net.HtmlUI
{
    /// <summary>Start-up of the browser engine: settings and resources are recorded only.</summary>
    public static class Bootstrap
    {
        internal static readonly List<string> AssemblyResources = new List<string>();

        public static string ApplicationDataDirectory { get; set; }

        internal static CfxSettings Settings { get; private set; }

        internal static CfxCommandLine CommandLine { get; private set; }

        public static bool Load(Action<CfxSettings> settings, Action<CfxCommandLine> commandLine)
        {
            Settings = new CfxSettings();
            CommandLine = new CfxCommandLine();
            settings?.Invoke(Settings);
            commandLine?.Invoke(CommandLine);
            return true;
        }

        public static void RegisterAssemblyResources(Assembly assembly, string path, string domain)
        {
            AssemblyResources.Add(domain + " <- " + assembly.GetName().Name + (string.IsNullOrEmpty(path) ? "" : "/" + path));
        }
    }

    /// <summary>A form whose client area is a browser. The page loads when the form is first shown.</summary>
    public class Formium : Form
    {
        public Formium()
        {
            Chromium = new BrowserCore { Dock = DockStyle.Fill, HostForm = this };
            Controls.Add(Chromium);
            JSRegistry.Register(this);
            Shown += (sender, e) => Chromium.OnFormShown();
        }

        public BrowserCore Chromium { get; }

        public BrowserCore Browser
        {
            get { return Chromium; }
        }

        public BrowserCore BrowserCore
        {
            get { return Chromium; }
        }

        public JSObject GlobalObject
        {
            get { return Chromium.GlobalObject; }
        }

        public CfxLoadHandler LoadHandler
        {
            get { return Chromium.LoadHandler; }
        }

        public CfxDragHandler DragHandler
        {
            get { return Chromium.DragHandler; }
        }

        public CfxRequestHandler RequestHandler
        {
            get { return Chromium.RequestHandler; }
        }

        public Dictionary<string, WebResource> WebResources
        {
            get { return Chromium.WebResources; }
        }

        public Image SplashImage { get; set; }

        public ImageLayout SplashImageLayout { get; set; }

        public void LoadUrl(string url)
        {
            Chromium.LoadUrl(url);
        }

        public void ExecuteJavascript(string code)
        {
            Chromium.ExecuteJavascript(code);
        }

        public void ExecuteJavaScript(string code)
        {
            Chromium.ExecuteJavascript(code);
        }

        public void ExecuteScriptAsync(string code)
        {
            Chromium.ExecuteJavascript(code);
        }

        public WebResource GetFile(string path)
        {
            return Chromium.GetLocalFile(path);
        }

        public void ShowHint(string text)
        {
        }

        public void UpdateLayout()
        {
        }
    }

    /// <summary>A plain-window browser form.</summary>
    public class WinFormium : Formium
    {
    }

    /// <summary>The call of a function property from the page: its arguments as JSON.</summary>
    public class JavascriptFunction
    {
        public JavascriptFunction(JToken[] arguments)
        {
            Arguments = arguments;
        }

        public JToken[] Arguments { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field)]
    public class JSPropertyAttribute : Attribute
    {
    }
}
