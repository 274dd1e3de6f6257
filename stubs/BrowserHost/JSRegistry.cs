// Stand-in part of the HTML-UI framework: the registry of JS objects per browser form, the script echo and the page script (HTMLUI_PAGE_SCRIPT).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;

namespace Net.HtmlUI
{
    /// <summary>
    /// What a page would see of its form: the functions and objects registered in the form's global object
    /// (by path, e.g. "login" or "AppMemoryCleanFree.operatorGroup.GetList"), and the scripts the C# side runs there.
    /// </summary>
    public static class JSRegistry
    {
        private static readonly Dictionary<string, Form> lastForms = new Dictionary<string, Form>();

        internal static void Register(Formium form)
        {
            lock (lastForms)
            {
                lastForms[form.GetType().Name] = form;
            }
        }

        /// <summary>The browser form of that class created last, or null.</summary>
        public static Form Find(string formClassName)
        {
            lock (lastForms)
            {
                lastForms.TryGetValue(formClassName, out Form form);
                return form;
            }
        }

        /// <summary>Calls the function registered under that path in the form's page, as the page script does; returns its return value (null when it sets none).</summary>
        public static CfrV8Value Call(Form form, string path, params object[] args)
        {
            CfrV8Value[] arguments = Array.ConvertAll(args ?? new object[] { null }, a => CfrV8Value.From(a));
            return CallMember(Resolve(BrowserOf(form), path), path, arguments);
        }

        /// <summary>True when something is registered under that path in the form's page.</summary>
        public static bool Has(Form form, string path)
        {
            return Lookup(BrowserOf(form).GlobalObject, path) != null;
        }

        /// <summary>Every registered path of the form's page, in the order added.</summary>
        public static List<string> Paths(Form form)
        {
            List<string> paths = new List<string>();
            AddPaths(BrowserOf(form).GlobalObject, "", paths);
            return paths;
        }

        /// <summary>The scripts the C# side has run in the form's page so far, in order.</summary>
        public static List<string> Scripts(Form form)
        {
            BrowserCore browser = BrowserOf(form);
            lock (browser.Scripts)
            {
                return new List<string>(browser.Scripts);
            }
        }

        /// <summary>Writes a script run in a page to standard output, prefixed with the form's class name.</summary>
        internal static void Echo(BrowserCore browser, string code)
        {
            lock (browser.Scripts)
            {
                browser.Scripts.Add(code);
            }
            Console.WriteLine(NameOf(browser) + "> " + OneLine(code));
        }

        /// <summary>After the first page of a form has loaded: calls the functions the page script names for that form's class.</summary>
        internal static void RunPageScript(BrowserCore browser)
        {
            string formName = NameOf(browser);
            RunLines(browser, formName, ReadPageScript().FindAll(line => line[0] == formName), 0);
        }

        /// <summary>Calls the lines from the one at start on; a line "FormClassName wait N" lets N milliseconds pass
        /// (the message loop running) before the lines after it.</summary>
        private static void RunLines(BrowserCore browser, string formName, List<string[]> lines, int start)
        {
            for (int i = start; i < lines.Count; i++)
            {
                string[] line = lines[i];
                if (line[1] == "wait")
                {
                    int next = i + 1;
                    Timer timer = new Timer { Interval = Math.Max(1, int.Parse(line[2])) };
                    timer.Tick += (sender, e) =>
                    {
                        timer.Dispose();
                        if (!browser.IsDisposed)
                        {
                            RunLines(browser, formName, lines, next);
                        }
                    };
                    timer.Start();
                    return;
                }
                string result;
                try
                {
                    JArray json = string.IsNullOrWhiteSpace(line[2]) ? new JArray() : JArray.Parse(line[2]);
                    CfrV8Value[] arguments = new CfrV8Value[json.Count];
                    for (int j = 0; j < arguments.Length; j++)
                    {
                        arguments[j] = CfrV8Value.From(json[j]);
                    }
                    CfrV8Value value = CallMember(Resolve(browser, line[1]), line[1], arguments);
                    result = value == null ? "undefined" : value.ToString();
                }
                catch (Exception ex)
                {
                    result = "error: " + (ex.InnerException ?? ex).Message;
                }
                Console.WriteLine(formName + " call " + line[1] + " -> " + OneLine(result));
            }
        }

        /// <summary>The lines of the file HTMLUI_PAGE_SCRIPT names, as form class name, path and JSON arguments; none without it.</summary>
        private static List<string[]> ReadPageScript()
        {
            List<string[]> lines = new List<string[]>();
            string file = Environment.GetEnvironmentVariable("HTMLUI_PAGE_SCRIPT");
            if (string.IsNullOrEmpty(file))
            {
                return lines;
            }
            foreach (string text in File.ReadAllLines(file))
            {
                string line = text.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                lines.Add(new[] { parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "" });
            }
            return lines;
        }

        private static BrowserCore BrowserOf(Form form)
        {
            return ((Formium)form).Chromium;
        }

        private static CfrV8Value CallMember(object member, string path, CfrV8Value[] arguments)
        {
            if (member is JSFunction function)
            {
                return function.Call(path, arguments);
            }
            if (member is JSProperty property)
            {
                return property.Call(path, arguments);
            }
            throw new InvalidOperationException(path + " is not a function");
        }

        private static object Resolve(BrowserCore browser, string path)
        {
            object member = Lookup(browser.GlobalObject, path);
            if (member == null)
            {
                throw new KeyNotFoundException(path + " is not registered");
            }
            return member;
        }

        private static object Lookup(JSObject root, string path)
        {
            object current = root;
            foreach (string name in path.Split('.'))
            {
                current = (current as JSObject)?.Find(name);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static void AddPaths(JSObject obj, string prefix, List<string> paths)
        {
            foreach (KeyValuePair<string, object> member in obj.Members)
            {
                paths.Add(prefix + member.Key);
                if (member.Value is JSObject child)
                {
                    AddPaths(child, prefix + member.Key + ".", paths);
                }
            }
        }

        private static string NameOf(BrowserCore browser)
        {
            return browser.HostForm == null ? "BrowserCore" : browser.HostForm.GetType().Name;
        }

        private static string OneLine(string text)
        {
            return text == null ? "" : text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }
    }
}
