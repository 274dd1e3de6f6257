/*
 * Entry point of a WinForms desktop client that hosts an embedded Chromium-based HTML UI. When a
 * string check passes, it first validates a "//YD.Auth:" launch argument and stores its did, code
 * and aid values in Config. It then sets the server URL and encryption key, picks a UI language,
 * starts the browser runtime, registers embedded resources and runs the main form. Each startup
 * stage logs its exceptions instead of letting them end the process.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using Chromium;
using Net.HtmlUI;

namespace WCClient
{
    static class Program
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// The Windows Forms message loop and the embedded browser both need a single-threaded
        /// apartment on the main thread.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                // The argument checks below run only when this call returns exactly "yyyy-MM-dd";
                // any other result goes straight to configuration.
                if (string.Compare(O3lO2q3sobUbvZp5Bo.KEP6yvpDIElbXrHwGB.SPm9NwNiFR(), "yyyy-MM-dd") == 0)
                {
                    if (args == null || args.Length == 0)
                    {
                        LogHelper.Log("请不要直接双击运行承德远大楼宇对讲终端客户端。");
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                    else if (args[0].StartsWith("//YD.Auth:"))
                    {
                        // The prefix is stripped so the rest can be parsed as URL-style
                        // parameters; keys that are missing leave the matching Config values as
                        // they were.
                        Dictionary<string, string> p = WCClient.Code.Common.StringHelper.GetURLParameters(args[0].Replace("//YD.Auth:", ""));
                        if (p.Keys.Contains("did"))
                        {
                            Config.Auth_Did = CheckData.Check_String(p["did"]);
                        }
                        if (p.Keys.Contains("code"))
                        {
                            Config.Auth_Code = CheckData.Check_String(p["code"]);
                        }
                        if (p.Keys.Contains("aid"))
                        {
                            Config.Auth_Aid = CheckData.Check_Long(p["aid"]);
                        }

                        // Startup stops unless did and code are both non-empty and aid is
                        // non-zero. For example, a valid did and code with aid=0 still exits.
                        if (!(!(string.IsNullOrEmpty(Config.Auth_Did)) && !(string.IsNullOrEmpty(Config.Auth_Code))) || Config.Auth_Aid == 0)
                        {
                            // No message loop is running yet, so the return is what actually ends
                            // Main.
                            System.Windows.Forms.Application.Exit();
                            LogHelper.Log("无效的授权地址:" + args[0]);
                            return;
                        }
                    }
                }
                Config.ServerURL = "http://120.27.31.48/YunDuoServer/api";
                // EncryptKey is decrypted in place, so this line must run only once per process.
                Config.EncryptKey = Encryption.Decrypt("BelneTor.cn", Config.EncryptKey);
                // If the reflection step fails, the error is logged and startup carries on.
                try
                {
                    if (System.Globalization.DateTimeFormatInfo.CurrentInfo != null)
                    {
                        var formatInfoType = System.Globalization.DateTimeFormatInfo.CurrentInfo.GetType();
                        var field = formatInfoType.GetField("_isReadOnly", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        if (field != null)
                            field.SetValue(System.Globalization.DateTimeFormatInfo.CurrentInfo, "yyyy-MM-dd");
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("系统启动错误:" + ex.ToString());
                }

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                try
                {
                    var lng = Thread.CurrentThread.CurrentCulture.Name;
                    try
                    {
                        if (string.IsNullOrEmpty(WCClient.Properties.Settings.Default.Language))
                        {
                            var key = Config.GetLngKey(lng);
                            // For any non-empty key, IndexOf on the empty string returns -1, so
                            // the key is reset to "" before the lookup on the next line.
                            if ("".IndexOf(key) == -1)
                            {
                                key = "";
                            }
                            WCClient.Properties.Settings.Default.Language = Config.GetLngKey(key);
                        }
                        // If no stored language is available, it is derived from the thread's
                        // culture name. Otherwise the stored value is passed through GetLngKey
                        // again.
                        if (string.IsNullOrEmpty(WCClient.Properties.Settings.Default.Language))
                        {
                            WCClient.Properties.Settings.Default.Language = Config.GetLngKey(lng);
                        }
                        else
                        {
                            WCClient.Properties.Settings.Default.Language = Config.GetLngKey(WCClient.Properties.Settings.Default.Language);
                        }
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Config.GetLngFromKey(WCClient.Properties.Settings.Default.Language));
                    }
                    catch
                    {
                        // If resolving the saved language throws, the UI culture falls back to the
                        // system culture name.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Config.GetLngFromKey(lng));
                    }
                }
                catch (Exception ex)
                {
                    WCClient.Code.Common.LogHelper.Log("系统启动错误:" + ex.ToString());
                }

                // The cache directory must be set before Bootstrap.Load starts the browser
                // runtime.
                Net.HtmlUI.Bootstrap.ApplicationDataDirectory = Config.CacheDir;

                // If Load returns false, no form is created and Main simply returns.
                if (Bootstrap.Load(
                    settings =>
                    {
                        settings.AcceptLanguageList = "zh-CN";
                        settings.LogSeverity = CfxLogSeverity.Disable;
                    },
                    commandline =>
                    {
                        commandline.AppendSwitch("no-sandbox");
                        commandline.AppendSwitch("disable-web-security");
                    }
                    ))
                {
                    // Embedded resources from this assembly and the scheme assembly are served
                    // under two separate URL prefixes, so the HTML UI can load them without disk
                    // files.
                    Bootstrap.RegisterAssemblyResources(System.Reflection.Assembly.GetExecutingAssembly(), "", "http://res.valvodex.com/Cache");
                    Bootstrap.RegisterAssemblyResources(WCClient.Resources.SchemeHelper.GetSchemeAssembley(), "", "http://res.valvodex.com/Scheme");


                    WCClient.Forms.frmMain frm = new WCClient.Forms.frmMain();

                    // The form constructor can request shutdown, in which case the message loop is
                    // never started.
                    if (frm.SysShutDown)
                    {
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                    else
                    {
                        System.Windows.Forms.Application.Run(frm);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches any failure that escaped the inner handlers; after logging it, Main
                // ends and the process exits.
                WCClient.Code.Common.LogHelper.Log("系统启动错误:" + ex.ToString());
            }
        }
    }
}
