/*
 * Handles plugin and app requests that page JavaScript sends through V8 handler events. Each
 * handler parses its first argument as JSON on the calling thread, then queues the real work on a
 * thread-pool thread with delegate BeginInvoke, so the script call returns before that work ends.
 * Most handlers pass the parsed object, or fields taken from it, to a matching Core method.
 * CheckPlugin does its own work: it posts the local plugin list to the update server and returns
 * the reply to a named page function. The try/catch blocks cover only parsing and queuing; errors
 * inside the queued delegates never reach them.
 */
using System;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Chromium.Remote.Event;

using System.Web;
using System.Text.RegularExpressions;

using WCClient.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// 检查插件
        /// </summary>
        private void CheckPlugin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Declared outside the delegate but assigned only inside it, so both values are set on
            // the background thread.
            string callback;
            string clientplugpath;

            try
            {
                // An absent or empty argument list silently does nothing here, while most handlers
                // below index Arguments[0] directly and reach the catch instead.
                if ((e.Arguments != null) && e.Arguments.Length > 0)
                {

                    // Empty text yields null and returns quietly; JSON that is not an object
                    // throws and is logged by the catch.
                    JObject jsonrequest = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (jsonrequest == null)
                    {
                        return;
                    }

                    // Everything from reading the fields to the HTTP post runs on a pool thread,
                    // so a missing "callback" or "clientplugpath" key throws there and is not
                    // logged by this method.
                    Action fun = delegate()
                    {
                        callback = jsonrequest["callback"].ToString();
                        // The C# literal "\\\\" is two backslashes, so a path sent as C:\\plugins
                        // becomes C:\plugins before the list is built.
                        clientplugpath = jsonrequest["clientplugpath"].ToString().Replace("\\\\", @"\");

                        // Accepts only a dotted chain of script identifiers, such as
                        // "app.onChecked", because the name is pasted into executed script;
                        // "f();g" fails, is logged, and the page gets no reply.
                        if (!Regex.IsMatch(callback, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
                        {
                            LogHelper.WriteLog("CheckPlugin error: invalid callback name");
                            return;
                        }

                        // The URL is joined by plain concatenation, so UpdateURL must already end
                        // with its path separator. The form body carries the plugin list from
                        // clientplugpath and the client version.
                        NetworkHelper.HttpPost(
                                Config.UpdateURL + "checkplugin.aspx",
                                "pluginmd5=" + FileHelper.LoocalPlugingList(clientplugpath + @"") + "&v=" + Config.ClientVersion,
                                "",
                                delegate(String info)
                                {
                                    this.Browser.GetMainFrame().ExecuteJavaScript("" + callback + "(" + ToScriptArgument(info) + ");", this.Browser.GetMainFrame().Url, 1);
                                }
                            );

                    };
                    // No EndInvoke is ever called, so the delegate's result and any exception it
                    // throws are never collected.
                    fun.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckPlugin error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Lets the page receive real JSON when the server sends it and a string otherwise. '{"a":
        /// 1}' becomes {"a":1}, "123" becomes the number 123, and plain ok fails to parse and
        /// becomes the quoted literal "ok".
        /// </summary>
        private static string ToScriptArgument(string info)
        {
            try
            {
                return JToken.Parse(info).ToString(Formatting.None);
            }
            catch (Exception)
            {
                return JsonConvert.ToString(info);
            }
        }

        private void DownloadPlugin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && e.Arguments.Length > 0)
                {
                    // The whole parsed object is captured and handed to DownloadPluginCore, which
                    // reads whatever fields it needs.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    Action fun = delegate()
                    {
                        this.DownloadPluginCore(data);
                    };
                    fun.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("DownloadPlugin error: " + ex.ToString());
            }
        }

        private void UpdatePlugin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Same guard as DownloadPlugin: a missing argument list ends the call without a
                // log entry.
                if ((e.Arguments != null) && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    Action fun = delegate()
                    {
                        this.UpdatePluginCore(data);
                    };
                    fun.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("UpdatePlugin error: " + ex.ToString());
            }
        }

        private void RunPlugin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no argument this indexing throws, and the catch logs the failure. The same
                // holds for every handler below that reads Arguments[0] without a length check.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                // The JObject is captured by reference. It is used only by RunPluginCore after
                // this method has returned.
                Action fun = delegate()
                {
                    this.RunPluginCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("RunPlugin error: " + ex.ToString());
            }
        }

        private void StopPlugin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    this.StopPluginCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("StopPlugin error: " + ex.ToString());
            }
        }

        private void InstallApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                // All three fields are read on the calling thread, so a missing key throws here
                // and is logged before any background work is queued.
                string appkey = data["appkey"].ToString();
                string appname = data["appname"].ToString();
                string appurl = data["appurl"].ToString();

                Action fun = delegate()
                {
                    // The full object is passed along with the extracted fields, so InstallAppCore
                    // can read further keys itself.
                    this.InstallAppCore(data, appkey, appname, appurl);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InstallApp error: " + ex.ToString());
            }
        }

        private void OpenApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                // Only the name and URL are read; unlike InstallApp, no appkey is required.
                string appname = data["appname"].ToString();
                string appurl = data["appurl"].ToString();

                Action fun = delegate()
                {
                    this.OpenAppCore(appname, appurl);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OpenApp error: " + ex.ToString());
            }
        }

        private void UninstallApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                // A missing "appkey" key throws here and is logged, so UninstallAppCore is not
                // queued.
                string appkey = data["appkey"].ToString();

                Action fun = delegate()
                {
                    this.UninstallAppCore(appkey);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("UninstallApp error: " + ex.ToString());
            }
        }

        private void OpenPluginCenter(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The permission check runs on the calling thread before anything is queued. HasFlag
            // passes when the Plugin bit is set, even if other bits are set too.
            if (!Config.AccountPermission.HasFlag(EnumAccountPermission.Plugin))
            {
                // MessageBox.Show blocks this handler until the user closes the box. This handler
                // has no try/catch, so any exception here propagates to the caller.
                MessageBox.Show(this.hostControl.FindForm().Text + " - this feature is not available for the current account.", "Notice");
                return;
            }

            // ShowPluginCenter takes no arguments, so nothing from the script call is passed on.
            new Action(this.ShowPluginCenter).BeginInvoke(null, null);
        }

        private void SavePluginConfig(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // SavePluginConfigCore receives the entire parsed object.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    this.SavePluginConfigCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SavePluginConfig error: " + ex.ToString());
            }
        }

        private void LoadPluginConfig(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Follows the same parse, null check and queue steps as SavePluginConfig.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    this.LoadPluginConfigCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LoadPluginConfig error: " + ex.ToString());
            }
        }

        private void SetPluginState(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A null result, from empty text, ends the call without queuing
                // SetPluginStateCore.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    this.SetPluginStateCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SetPluginState error: " + ex.ToString());
            }
        }

        private void InvokePluginMethod(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // This handler expects a JSON array rather than an object; sending an object
                // throws during parsing and is logged.
                JArray paramlist = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                if (paramlist == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    // The whole array is passed, so InvokePluginMethodCore decides how to read its
                    // elements.
                    this.InvokePluginMethodCore(paramlist);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InvokePluginMethod error: " + ex.ToString());
            }
        }

        private void SendPluginMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Any JSON object is accepted. No field is checked before SendPluginMessageCore
                // runs.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    this.SendPluginMessageCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SendPluginMessage error: " + ex.ToString());
            }
        }

        private void ClosePlugin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // ClosePluginCore runs after this handler returns, so the page cannot tell from
                // this call whether the close succeeded.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }

                Action fun = delegate()
                {
                    this.ClosePluginCore(data);
                };
                fun.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ClosePlugin error: " + ex.ToString());
            }
        }
    }
}
