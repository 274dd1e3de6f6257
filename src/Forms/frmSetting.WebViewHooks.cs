/*
 * Serves selected CDN requests from local files and controls popups for the settings window's
 * Chromium view. The resource-load hook maps bootstrap and popper.js CDN URLs to local files and
 * caches each one in WebView.WebResources, keyed by request URL. ResolveLocalPath keeps each
 * mapped path inside its base folder. The popup hook cancels in-browser popups and passes http or
 * https targets to the operating system.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Diagnostics;
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
namespace WCClient.Forms
{
    public partial class frmSetting : WinFormium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WebView_OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                // Requests whose URL contains this fragment, and any .png or .jpg request, are not
                // mapped.
                var isRemote = (e.Request.Url.IndexOf(".resources.example") > -1);
                if (!isRemote)
                {
                    if (!e.Request.Url.Contains(".png") && !e.Request.Url.Contains(".jpg"))
                    {
                        if (e.Request.Url.Contains("https://cdn.bootcss.com/bootstrap/"))
                        {
                            // Only the first request for a URL is mapped. Later requests find the
                            // cached entry, and Add would throw on a duplicate key.
                            if (!WebView.WebResources.ContainsKey(e.Request.Url))
                            {
                                // Stripping the CDN prefix leaves a relative path, such as
                                // css/bootstrap.min.css, which is resolved under the startup
                                // folder. A null result means the path escaped that folder.
                                var path = ResolveLocalPath(Application.StartupPath, e.Request.Url.Replace("https://cdn.bootcss.com/bootstrap/", ""));
                                if (path != null && File.Exists(path))
                                {
                                    // path is already absolute, so Path.Combine returns it
                                    // unchanged.
                                    var resource = WebView.GetResource(Path.Combine(Application.StartupPath, path));
                                    if (resource != null)
                                    {
                                        WebView.WebResources.Add(e.Request.Url, resource);
                                    }
                                }
                            }
                        }
                        else if (e.Request.Url.Contains("https://cdn.bootcss.com/popper.js/"))
                        {
                            if (!WebView.WebResources.ContainsKey(e.Request.Url))
                            {
                                // popper.js files are looked up under the current working
                                // directory, which can differ from the startup folder.
                                var path = ResolveLocalPath(Environment.CurrentDirectory, e.Request.Url.Replace("https://cdn.bootcss.com/popper.js/", ""));
                                if (path != null && File.Exists(path))
                                {
                                    var resource = WebView.GetResource(Path.Combine(Environment.CurrentDirectory, path));
                                    if (resource != null)
                                    {
                                        WebView.WebResources.Add(e.Request.Url, resource);
                                    }
                                }
                            }
                        }
                    }
                }

                // Every request continues whether or not it was mapped, and the catch does the
                // same, so a failure never stalls loading.
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                WriteLog("|WebView_OnBeforeResourceLoad Exception|" + ex);
                e.Callback.Continue(true);
            }
        }

        /// <summary>
        /// Returns the absolute form of relativePath under baseFolder, or null if it resolves
        /// outside. For example, base C:\app with ..\x.js gives C:\x.js, which lacks the C:\app\
        /// prefix, so the result is null.
        /// </summary>
        private static string ResolveLocalPath(string baseFolder, string relativePath)
        {
            var root = Path.GetFullPath(baseFolder);
            // The trailing separator stops a sibling folder such as C:\app2 from passing the
            // prefix check.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void webView_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // The popup is cancelled first, so it stays cancelled even if the code below
                // throws.
                e.SetReturnValue(true);

                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    Uri target;
                    // Only absolute http or https URLs are opened externally. Other schemes are
                    // dropped.
                    if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out target)
                        && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(e.TargetUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("|webView_OnBeforePopup Exception|" + ex);
            }
        }
    }
}
