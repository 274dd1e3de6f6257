/*
 * Serves the embedded browser's events for the main form and picks which login dialog to show.
 * Before each resource load, request URLs containing known image path markers are mapped to local
 * files or default images. The result is stored in the browser's WebResources map, keyed by the
 * full request URL, so a later request for the same URL is not mapped again. For message, member
 * and link images a loader is started in the background. Popups are cancelled and their target
 * handed to Global.OpenUrl, and each main-frame load writes a Settings object into the page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WCClient.Code;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Backing field of IsLoaded; volatile so a value written on one thread is seen by reads on
        /// another.
        /// </summary>
        private volatile bool isLoaded;

        /// <summary>
        /// Resolves both paths to full form and returns true only when the path lies under the
        /// folder, ignoring case; for example base "C:\data" with path "C:\data\..\x" resolves to
        /// "C:\x" and gives false. A null or empty base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                // Trimming then appending exactly one separator keeps "C:\data" from matching a
                // sibling such as "C:\database\x".
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any failure to resolve either path, such as invalid characters, counts as
                // outside the folder.
                return false;
            }
        }

        /// <summary>
        /// Shows the OAuth dialog only when Auth_Did and Auth_Code are non-empty and Auth_Aid is
        /// non-zero, otherwise the login dialog; both are modal with this form as owner, and the
        /// result is true only when the dialog closes with OK.
        /// </summary>
        private bool CheckLogin()
        {
            if (!string.IsNullOrEmpty(Config.Auth_Did) && !string.IsNullOrEmpty(Config.Auth_Code) && Config.Auth_Aid != 0)
            {
                frmOAuth frmOAuth = new frmOAuth();
                bool flag = frmOAuth.ShowDialog(this) == DialogResult.OK;
                return flag;
            }
            frmLogin frmLogin = new frmLogin();
            bool flag2 = frmLogin.ShowDialog(this) == DialogResult.OK;
            return flag2;
        }

        /// <summary>
        /// Each branch caches under the original request URL, so a URL seen once is served from
        /// WebResources afterwards. Any exception is logged and the request still continues.
        /// </summary>
        private void cefClient_OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                bool flag = e.Request.Url.Contains("/cgi-bin/micromsg-bin/getheadimg?seq=0&username=");
                if (flag)
                {
                    bool flag2 = !this.Chromium.WebResources.ContainsKey(e.Request.Url);
                    if (flag2)
                    {
                        // The name is whatever text remains after removing the marker. The
                        // combined path is used only if it stays inside HeadImgPath.
                        string username = e.Request.Url.Replace("/cgi-bin/micromsg-bin/getheadimg?seq=0&username=", "");
                        string headImgFile = Path.Combine(Config.HeadImgPath, username);
                        // A null resource, whether from the folder check or from GetFileResource,
                        // falls back to the default PNG.
                        Chromium.WebBrowser.WebResource webResource = IsInsideFolder(Config.HeadImgPath, headImgFile) ? this.Chromium.GetFileResource(headImgFile) : null;
                        bool flag3 = webResource == null;
                        if (flag3)
                        {
                            webResource = this.Chromium.GetFileResource(Config.DefaultHeadImg, "image/png");
                        }
                        this.Chromium.WebResources.Add(e.Request.Url, webResource);
                    }
                }
                else if (e.Request.Url.Contains("/cgi-bin/micromsg-bin/webwxgetmsgimg?"))
                {
                    MsgImgRequest request = new MsgImgRequest();
                    request.form = this;
                    request.url = e.Request.Url;
                    // Cuts "&type=slk" and everything after it from the loader's URL, for example
                    // "…/u/m/jpg&type=slk" becomes "…/u/m/jpg". The cache key still uses the uncut
                    // URL.
                    bool flag4 = request.url.IndexOf("&type=slk") > -1;
                    if (flag4)
                    {
                        request.url = request.url.Substring(0, request.url.IndexOf("&type=slk"));
                    }
                    bool flag5 = !this.Chromium.WebResources.ContainsKey(e.Request.Url);
                    if (flag5)
                    {
                        MsgImgLoader loader = new MsgImgLoader();
                        loader.request = request;
                        // After the marker is removed, the first three '/' segments become uin,
                        // msgid and extension. Fewer segments throw an index error, which is
                        // logged, and nothing is cached.
                        string[] array = loader.request.url.Replace("/cgi-bin/micromsg-bin/webwxgetmsgimg?", "").Split(new char[]
                        {
                            '/'
                        });
                        loader.uin = array[0];
                        loader.msgid = array[1];
                        loader.@extension = array[2];
                        // The local file is looked for at MsgImgPath/msgid/extension, and only if
                        // that path stays inside MsgImgPath.
                        string msgImgFile = Path.Combine(Config.MsgImgPath, loader.msgid + "/" + loader.@extension);
                        Chromium.WebBrowser.WebResource webResource = IsInsideFolder(Config.MsgImgPath, msgImgFile) ? this.Chromium.GetFileResource(msgImgFile) : null;
                        bool flag6 = webResource == null;
                        if (flag6)
                        {
                            webResource = this.Chromium.GetFileResource(Config.DefaultMsgImg, "image/png");
                            // Only when no local file was found is the default shown and
                            // loader.Load started asynchronously. The cached entry for this URL
                            // stays the default image.
                            new Action(loader.Load).BeginInvoke(null, null);
                        }
                        this.Chromium.WebResources.Add(e.Request.Url, webResource);
                    }
                }
                else if (e.Request.Url.Contains("/cgi-bin/micromsg-bin/webwxgetpublicmemberimg?url="))
                {
                    MemberImgRequest request = new MemberImgRequest();
                    request.form = this;
                    request.url = e.Request.Url;
                    bool flag7 = request.url.IndexOf("&type=slk") > -1;
                    if (flag7)
                    {
                        request.url = request.url.Substring(0, request.url.IndexOf("&type=slk"));
                    }
                    bool flag8 = !this.Chromium.WebResources.ContainsKey(e.Request.Url);
                    if (flag8)
                    {
                        // Unlike message images, no local file is checked. The default image is
                        // always cached and the loader always started, with uin and username taken
                        // from the first two segments.
                        MemberImgLoader loader = new MemberImgLoader();
                        loader.request = request;
                        string[] array2 = loader.request.url.Replace("/cgi-bin/micromsg-bin/webwxgetpublicmemberimg?url=", "").Split(new char[]
                        {
                            '/'
                        });
                        loader.uin = array2[0];
                        loader.username = array2[1];
                        Chromium.WebBrowser.WebResource webResource = this.Chromium.GetFileResource(Config.DefaultPubliclinkImg, "image/png");
                        new Action(loader.Load).BeginInvoke(null, null);
                        this.Chromium.WebResources.Add(e.Request.Url, webResource);
                    }
                }
                else if (e.Request.Url.Contains("/cgi-bin/mmwebwx-bin/webwxsearchbizpublink?url="))
                {
                    LinkImgRequest request = new LinkImgRequest();
                    request.form = this;
                    request.url = e.Request.Url;
                    bool flag9 = request.url.IndexOf("&type=slk") > -1;
                    if (flag9)
                    {
                        request.url = request.url.Substring(0, request.url.IndexOf("&type=slk"));
                    }
                    bool flag10 = !this.Chromium.WebResources.ContainsKey(e.Request.Url);
                    if (flag10)
                    {
                        // Same flow as member images, with uin and username read from the first
                        // two segments after the link marker.
                        LinkImgLoader loader = new LinkImgLoader();
                        loader.request = request;
                        string[] array3 = loader.request.url.Replace("/cgi-bin/mmwebwx-bin/webwxsearchbizpublink?url=", "").Split(new char[]
                        {
                            '/'
                        });
                        loader.uin = array3[0];
                        loader.username = array3[1];
                        Chromium.WebBrowser.WebResource webResource = this.Chromium.GetFileResource(Config.DefaultPubliclinkImg, "image/png");
                        new Action(loader.Load).BeginInvoke(null, null);
                        this.Chromium.WebResources.Add(e.Request.Url, webResource);
                    }
                }
                else if (e.Request.Url.Contains("/WeChat/moments/snslargeimg/"))
                {
                    // A moments image is cached only when the file exists and resolves inside
                    // SNSPath. Otherwise nothing is added, so the next request for this URL checks
                    // again.
                    bool flag11 = !this.Chromium.WebResources.ContainsKey(e.Request.Url);
                    if (flag11)
                    {
                        string file = Path.Combine(Config.SNSPath, e.Request.Url.Replace("/WeChat/moments/snslargeimg/", ""));
                        bool flag12 = File.Exists(file) && IsInsideFolder(Config.SNSPath, file) && IsInsideFolder(Config.SNSPath, Path.Combine(Config.SNSPath, file));
                        if (flag12)
                        {
                            Chromium.WebBrowser.WebResource webResource = this.Chromium.GetFileResource(Path.Combine(Config.SNSPath, file));
                            bool flag13 = webResource != null;
                            if (flag13)
                            {
                                this.Chromium.WebResources.Add(e.Request.Url, webResource);
                            }
                        }
                    }
                }
                else if (e.Request.Url.Contains("/WeChat/moments/sendpic/"))
                {
                    // Same rule as the moments images, using UploadPath: nothing is cached unless
                    // the file exists inside it.
                    bool flag14 = !this.Chromium.WebResources.ContainsKey(e.Request.Url);
                    if (flag14)
                    {
                        string file2 = Path.Combine(Config.UploadPath, e.Request.Url.Replace("/WeChat/moments/sendpic/", ""));
                        bool flag15 = File.Exists(file2) && IsInsideFolder(Config.UploadPath, file2) && IsInsideFolder(Config.UploadPath, Path.Combine(Config.UploadPath, file2));
                        if (flag15)
                        {
                            Chromium.WebBrowser.WebResource webResource = this.Chromium.GetFileResource(Path.Combine(Config.UploadPath, file2));
                            bool flag16 = webResource != null;
                            if (flag16)
                            {
                                this.Chromium.WebResources.Add(e.Request.Url, webResource);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.WriteLog("function cefClient_OnBeforeResourceLoad , message=" + ex.ToString());
            }
            // Placed after the try so the request is always allowed to proceed, even when mapping
            // threw.
            e.Callback.Continue(true);
        }

        private void cefClient_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // The popup is cancelled first, so it stays cancelled even if opening the URL
                // fails. A non-empty target is then passed to Global.OpenUrl.
                e.SetReturnValue(true);
                bool flag = !string.IsNullOrEmpty(e.TargetUrl);
                if (flag)
                {
                    Global.OpenUrl(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                Global.WriteLog("function cefClient_OnBeforePopup , message=" + ex.ToString());
            }
        }

        /// <summary>
        /// Setting true invokes loadedCallback with null and then OnLoaded. Setting true again
        /// repeats both, and setting false only stores the value.
        /// </summary>
        private bool IsLoaded
        {
            get
            {
                return this.isLoaded;
            }
            set
            {
                this.isLoaded = value;
                bool flag = this.isLoaded;
                if (flag)
                {
                    this.loadedCallback.Invoke(null);
                    this.OnLoaded();
                }
            }
        }

        private void cefClient_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are skipped, so Settings is written once per main-frame load.
                bool flag = e.Frame.IsMain;
                if (flag)
                {
                    JObject jObject = new JObject();
                    // Builds the value by trimming leading '/' from PubliclinkImgUrl, turning the
                    // remaining '/' into '\' and combining it with WebHost. For example "C:\web"
                    // with "/img/a.png" gives "C:\web\img\a.png".
                    jObject["URLPubliclinkImg"] = Path.Combine(Global.WebHost, Config.PubliclinkImgUrl.TrimStart(new char[]
                    {
                        '/'
                    }).Replace("/", "\\"));
                    // Assigns the compact JSON to window.Settings, replacing any value left by an
                    // earlier load.
                    this.ExecuteScriptAsync("window.Settings = " + jObject.ToString(Formatting.None) + ";");
                }
            }
            catch (Exception ex)
            {
                Global.WriteLog("function cefClient_OnLoadEnd , message=" + ex.ToString());
            }
        }
    }
}
