/*
 * Serves the embedded Chromium browser's events for the main window. Pop-ups are blocked and web
 * links sent to the system. Resource requests whose URL contains a known marker are answered from
 * local cache folders or bundled images, registered in the shared Chromium.WebResources map keyed
 * by the full request URL. Missing message and avatar images start background downloads through
 * the Download* methods. After the main frame loads, a cookie hash is passed to page script, and
 * CheckLogin picks the OAuth or password dialog based on the stored credentials.
 */
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Properties;
using System.Diagnostics;
namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void CfxBrowser1_BeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // Returning true cancels the Chromium pop-up, so no pop-up window opens even when
                // the URL is rejected below.
                e.SetReturnValue(true);
                if (!String.IsNullOrEmpty(e.TargetUrl))
                {
                    Uri target;
                    // Only absolute http or https URLs are passed to Process.Start, which opens
                    // them with the system's default handler; any other scheme or relative text is
                    // dropped.
                    if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out target)
                        && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(e.TargetUrl);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(Resource.cstr131 + exception.ToString());
            }
        }

        private void CfxBrowser1_BeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                string url0 = e.Request.Url;

                // The branches test marker substrings in order and only the first match is
                // handled. Each one skips work when the full URL, query included, is already in
                // WebResources, so a URL is resolved once.
                if (url0.Contains(Resource.cstr203))
                {
                    if (!Chromium.WebResources.ContainsKey(url0))
                    {
                        string file = url0.Replace(Resource.cstr203, "");
                        string imageFile = Path.Combine(Config.CacheImageDir, file);
                        // Path.Combine returns the second part alone when it is rooted, and ".."
                        // segments can climb out. IsInsideFolder limits reads to the cache folder;
                        // a rejected or unreadable path falls back to the default image.
                        WebResource resw = IsInsideFolder(Config.CacheImageDir, imageFile) ? Chromium.LoadFileResource(imageFile) : null;
                        if (resw == null)
                        {
                            resw = Chromium.CreateResource(Properties.Resources.DefaultImage, Resource.cstr121);
                        }
                        Chromium.WebResources.Add(url0, resw);
                    }
                }
                else if (url0.Contains(Resource.cstr106))
                {
                    string url = url0;
                    // Text from the first Resource.cstr130 onward is cut off before the path is
                    // split, but the cache key stays the untrimmed url0.
                    if (url.IndexOf(Resource.cstr130) > -1)
                    {
                        url = url.Substring(0, url.IndexOf(Resource.cstr130));
                    }
                    if (!Chromium.WebResources.ContainsKey(url0))
                    {
                        // Expects at least three segments after the marker: uin, message id and
                        // extension, e.g. "u1/m9/jpg" gives a file named "m9" + Resource.cstr112 +
                        // "jpg". Fewer segments throw IndexOutOfRangeException, which the catch
                        // below reports.
                        string[] srctmp = url.Replace(Resource.cstr106, "").Split('/');
                        string uin = srctmp[0];
                        string msgid = srctmp[1];
                        string extension = srctmp[2];
                        string msgFile = Path.Combine(Config.CacheImageDir, msgid + Resource.cstr112 + extension);
                        WebResource resw = IsInsideFolder(Config.CacheImageDir, msgFile)
                            ? Chromium.LoadFileResource(msgFile)
                            : Chromium.CreateResource(Properties.Resources.DefaultImage, Resource.cstr121);
                        // Null here means the path was inside the cache but not loadable. The page
                        // gets the loading image while the download runs on a thread-pool thread.
                        // A path outside the cache instead gets the default image with no
                        // download.
                        if (resw == null)
                        {
                            resw = Chromium.CreateResource(Properties.Resources.LoadingImage, Resource.cstr121);
                            new Action(() => DownloadMsgImage(url, uin, msgid, extension)).BeginInvoke(null, null);
                        }
                        Chromium.WebResources.Add(url0, resw);
                    }
                }
                else if (url0.Contains(Resource.cstr88))
                {
                    string url = url0;
                    if (url.IndexOf(Resource.cstr130) > -1)
                    {
                        url = url.Substring(0, url.IndexOf(Resource.cstr130));
                    }
                    if (!Chromium.WebResources.ContainsKey(url0))
                    {
                        string[] srctmp = url.Replace(Resource.cstr88, "").Split('/');
                        string uin = srctmp[0];
                        string username = srctmp[1];
                        // Every uncached avatar request is served the default head at once and a
                        // download is started for it.
                        WebResource resw = Chromium.CreateResource(Properties.Resources.DefaultHead, Resource.cstr121);
                        new Action(() => DownloadHeadImage(url, uin, username)).BeginInvoke(null, null);
                        Chromium.WebResources.Add(url0, resw);
                    }
                }
                else if (url0.Contains(Resource.cstr83))
                {
                    string url = url0;
                    if (url.IndexOf(Resource.cstr130) > -1)
                    {
                        url = url.Substring(0, url.IndexOf(Resource.cstr130));
                    }
                    if (!Chromium.WebResources.ContainsKey(url0))
                    {
                        string[] srctmp = url.Replace(Resource.cstr83, "").Split('/');
                        string uin = srctmp[0];
                        string username = srctmp[1];
                        WebResource resw = Chromium.CreateResource(Properties.Resources.DefaultHead, Resource.cstr121);
                        new Action(() => DownloadRoomHeadImage(url, uin, username)).BeginInvoke(null, null);
                        Chromium.WebResources.Add(url0, resw);
                    }
                }
                else if (url0.Contains(Resource.cstr84))
                {
                    if (!Chromium.WebResources.ContainsKey(url0))
                    {
                        string file = Path.Combine(Config.FilePath, url0.Replace(Resource.cstr84, ""));
                        // If the file is missing or outside the folder nothing is registered, and
                        // the request goes on to load normally.
                        if (IsInsideFolder(Config.FilePath, file) && File.Exists(file))
                        {
                            WebResource resw = Chromium.LoadFileResource(Path.Combine(Config.FilePath, file));
                            if (resw != null)
                            {
                                Chromium.WebResources.Add(url0, resw);
                            }
                        }
                    }
                }
                else if (url0.Contains(Resource.cstr93))
                {
                    if (!Chromium.WebResources.ContainsKey(url0))
                    {
                        string file = Path.Combine(Config.CacheVideoDir, url0.Replace(Resource.cstr93, ""));
                        if (IsInsideFolder(Config.CacheVideoDir, file) && File.Exists(file))
                        {
                            WebResource resw = Chromium.LoadFileResource(Path.Combine(Config.CacheVideoDir, file));
                            if (resw != null)
                            {
                                Chromium.WebResources.Add(url0, resw);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(Resource.cstr86 + exception.ToString());
            }
            // Runs after the try/catch, so the request continues even when a branch throws.
            e.Callback.Continue(true);
        }

        /// <summary>
        /// Returns true only when path resolves under baseFolder; an empty or null base means the
        /// current directory. GetFullPath resolves "..", so "C:\cache\..\x" becomes "C:\x" and
        /// fails. The added separator stops "C:\cache2\a" from matching root "C:\cache", and the
        /// folder itself does not count as inside. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(String.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void CfxBrowser1_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Sub-frames are skipped so the script runs once per page load.
                if (e.Frame.IsMain)
                {
                    JObject instance = new JObject();
                    instance.Add(Resource.cstr129, CipherUtil.CookieToSHA1());
                    // Builds a one-property JSON object keyed by Resource.cstr129 holding the
                    // cookie SHA-1, serialized compactly and placed between the Resource.cstr258
                    // and Resource.cstr145 fragments before it runs in the page.
                    this.ExecuteJavascript(Resource.cstr258 + JsonConvert.SerializeObject(instance, Formatting.None) + Resource.cstr145);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(Resource.cstr265 + exception.ToString());
            }
        }

        private bool CheckLogin()
        {
            // OAuth is used only when the did and code strings are non-empty and the aid is
            // nonzero; otherwise the password login dialog is shown. Either dialog is modal and
            // owned by this form, and only DialogResult.OK counts as logged in.
            if (!String.IsNullOrEmpty(Config.Auth_Did) && !String.IsNullOrEmpty(Config.Auth_Code) && Config.Auth_Aid != 0L)
            {
                frmOAuth oauth = new frmOAuth();
                return oauth.ShowDialog(this) == DialogResult.OK;
            }
            else
            {
                frmLogin login = new frmLogin();
                return login.ShowDialog(this) == DialogResult.OK;
            }
        }

    }
}
