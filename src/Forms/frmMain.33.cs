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
    using global::WCClient.Code.Log;
    using global::WCClient.Code.Model.DataPort;
    using global::WCClient.Code.StringTool;
    using global::WCClient.Code.WebCode;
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

        /// <summary>
        /// 在浏览器链接中 开启额外【弹窗】时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // The popup is cancelled first, so it is blocked even if the shell launch below
                // throws. Only absolute http or https targets go to the default browser; anything
                // else is dropped.
                e.SetReturnValue(true);
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    Uri target;
                    if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out target) && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(e.TargetUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("程序错误：MainWeb_OnBeforePopup" + ex.ToString());
            }
        }

        /// <summary>
        /// 加载内嵌的资源文件
        /// </summary>
        void HandleBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
        {
            // Every branch, including the early returns and any exception, ends in the finally
            // block, which always lets the request continue.
            try
            {
                BrowserCore chromium = (BrowserCore)GetChromium(this);
                // Cases are tested in order, so a URL containing several markers is handled only
                // by the first one that matches.
                switch (e.Request.Url)
                {
                    case var x when x.Contains(GetLocalizedString(17804)):
                        {
                            // Resources are keyed by the full request URL. This check comes before
                            // Add, because Add would throw on a duplicate key.
                            if (chromium.WebResources.ContainsKey(e.Request.Url))
                            {
                                return;
                            }
                            string path = e.Request.Url.Replace(GetLocalizedString(17804), "");
                            WebResource resource = null;
                            // The root-relative path is checked after it is joined, so ".."
                            // segments cannot reach outside the web root. A path that fails the
                            // check, or a file that does not load, gets the missing-page resource.
                            if (IsPathWithinDirectory(GetWebRootDirectory(), GetWebRootDirectory() + path))
                            {
                                resource = WebHelper.GetFileWebResource(chromium, GetWebRootDirectory() + path);
                            }
                            if (resource == null)
                            {
                                resource = WebHelper.GetLocalWebResource(chromium, GetMissingPagePath(), GetLocalizedString(17882));
                            }
                            chromium.WebResources.Add(e.Request.Url, resource);
                        }
                        break;
                    case var x when x.Contains(GetLocalizedString(17894)):
                        {
                            NavigationState navigation = new NavigationState();
                            navigation.Owner = this;
                            navigation.url = e.Request.Url;
                            // Parsing uses the URL cut at this marker, but the cache key stays the
                            // full request URL. Two URLs that differ only after the marker get
                            // separate entries.
                            if (navigation.url.IndexOf(GetLocalizedString(17966)) > -1)
                            {
                                navigation.url = navigation.url.Substring(0, navigation.url.IndexOf(GetLocalizedString(17966)));
                            }
                            if (chromium.WebResources.ContainsKey(e.Request.Url))
                            {
                                return;
                            }
                            ResourceRequest request = new ResourceRequest();
                            request.Navigation = navigation;
                            // At least three '/'-separated segments are expected, and any extra
                            // ones are ignored. With fewer, indexing throws, the error is logged,
                            // and nothing is cached for this URL.
                            string[] message = request.Navigation.url.Replace(GetLocalizedString(17894), "").Split('/');
                            request.uin = message[0];
                            request.msgid = message[1];
                            request.extension = message[2];

                            string imagePath = GetImageDirectory() + request.msgid + GetLocalizedString(17972) + request.extension;
                            // msgid and extension come from the URL. A name that resolves outside
                            // the image folder gets the default image, and no download is started.
                            if (!IsPathWithinDirectory(GetImageDirectory(), imagePath))
                            {
                                chromium.WebResources.Add(e.Request.Url, WebHelper.GetLocalWebResource(chromium, GetDefaultImagePath(), GetLocalizedString(17882)));
                                return;
                            }
                            WebResource resource = WebHelper.GetFileWebResource(chromium, imagePath);
                            // A missing file is answered at once with the default image. The
                            // download runs on a thread-pool thread, so page loading does not wait
                            // for it. The placeholder is what gets cached under this URL here.
                            if (resource == null)
                            {
                                resource = WebHelper.GetLocalWebResource(chromium, GetDefaultImagePath(), GetLocalizedString(17882));
                                new Action(request.DownloadImage).BeginInvoke(null, null);
                            }
                            chromium.WebResources.Add(e.Request.Url, resource);
                        }
                        break;
                    case var x when x.Contains(GetLocalizedString(17978)):
                        {
                            PageContext page = new PageContext();
                            page.Owner = this;
                            page.url = e.Request.Url;
                            if (page.url.IndexOf(GetLocalizedString(17966)) > -1)
                            {
                                page.url = page.url.Substring(0, page.url.IndexOf(GetLocalizedString(17966)));
                            }
                            if (chromium.WebResources.ContainsKey(e.Request.Url))
                            {
                                return;
                            }
                            AccountInfo account = new AccountInfo();
                            account.Page = page;
                            string[] message = account.Page.url.Replace(GetLocalizedString(17978), "").Split('/');
                            account.uin = message[0];
                            account.username = message[1];

                            // Avatars always start as the default image, and the real head image
                            // is loaded in the background.
                            WebResource resource = WebHelper.GetLocalWebResource(chromium, GetDefaultAvatarPath(), GetLocalizedString(17882));
                            new Action(account.LoadHeadImage).BeginInvoke(null, null);
                            chromium.WebResources.Add(e.Request.Url, resource);
                        }
                        break;
                    case var x when x.Contains(GetLocalizedString(18066)):
                        {
                            RequestInfo requestInfo = new RequestInfo();
                            requestInfo.Owner = this;
                            requestInfo.url = e.Request.Url;
                            if (requestInfo.url.IndexOf(GetLocalizedString(17966)) > -1)
                            {
                                requestInfo.url = requestInfo.url.Substring(0, requestInfo.url.IndexOf(GetLocalizedString(17966)));
                            }
                            if (chromium.WebResources.ContainsKey(e.Request.Url))
                            {
                                return;
                            }
                            UserSession session = new UserSession();
                            session.Request = requestInfo;
                            string[] message = session.Request.url.Replace(GetLocalizedString(18066), "").Split('/');
                            session.uin = message[0];
                            session.username = message[1];

                            WebResource resource = WebHelper.GetLocalWebResource(chromium, GetDefaultAvatarPath(), GetLocalizedString(17882));
                            new Action(session.LoadHeadImage).BeginInvoke(null, null);
                            chromium.WebResources.Add(e.Request.Url, resource);
                        }
                        break;
                    case var x when x.Contains(GetLocalizedString(13582)):
                        {
                            if (chromium.WebResources.ContainsKey(e.Request.Url))
                            {
                                return;
                            }
                            string file = GetCacheDirectory() + e.Request.Url.Replace(GetLocalizedString(13582), "");
                            // If the file is outside the cache folder or does not exist, nothing
                            // is cached and the request continues unchanged.
                            if (IsPathWithinDirectory(GetCacheDirectory(), file) && File.Exists(file))
                            {
                                WebResource resource = WebHelper.GetFileWebResource(chromium, GetCacheDirectory() + file);
                                if (resource != null)
                                {
                                    chromium.WebResources.Add(e.Request.Url, resource);
                                }
                            }
                        }
                        break;
                    case var x when x.Contains(GetLocalizedString(13648)):
                        {
                            if (chromium.WebResources.ContainsKey(e.Request.Url))
                            {
                                return;
                            }
                            string file = GetDownloadDirectory() + e.Request.Url.Replace(GetLocalizedString(13648), "");
                            // Like the cache branch, nothing is cached for files outside the
                            // download folder or for missing files.
                            if (IsPathWithinDirectory(GetDownloadDirectory(), file) && File.Exists(file))
                            {
                                WebResource resource = WebHelper.GetFileWebResource(chromium, GetDownloadDirectory() + file);
                                if (resource != null)
                                {
                                    chromium.WebResources.Add(e.Request.Url, resource);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("程序错误：MainWeb_OnBeforeResourceLoad" + ex.ToString());
            }
            finally
            {
                //继续向后调用
                e.Callback.Continue(true);
            }
        }

        private void HandleLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are skipped, so the settings script runs once for each main-page
                // load.
                if (e.Frame.IsMain)
                {
                    JObject o = new JObject();
                    o.Add(GetLocalizedString(18262), GetSettingValue(GetSettingsDefault()));
                    // Formatting.None keeps the JSON on one line inside the script text.
                    this.ExecuteJavascript(GetLocalizedString(18292) + o.ToString(Formatting.None) + GetLocalizedString(18344));
                }
            }
            catch (Exception ex)
            {
                Log.Error("程序错误：MainWeb_OnLoadEnd" + ex.ToString());
            }
        }

        private void HandleFormLoad(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Maximized;
            RefreshOperatorStatus();
            this.Text = string.Format(GetTitleFormat(), GetProductTitle(), Config.AccountID, Config.OperatorName);
            SetNotifyIconText(notifyIcon, string.Format(GetNotifyTextFormat(), GetProductTitle(), Config.AccountID, Config.OperatorName));
            InitializeMainSession();
        }

        private bool EnsureAuthenticated()
        {
            // The OAuth dialog is used only when all three stored values are present and Auth_Aid
            // is non-zero. Otherwise the login dialog is shown.
            bool authorized = !string.IsNullOrEmpty(Config.Auth_Did) && !string.IsNullOrEmpty(Config.Auth_Code) && Config.Auth_Aid != 0;
            if (authorized)
            {
                frmOAuth oauth = new frmOAuth();
                // Closing or cancelling either dialog returns false.
                return oauth.ShowDialog(this) == DialogResult.OK;
            }
            frmLogin login = new frmLogin();
            return login.ShowDialog(this) == DialogResult.OK;
        }

        private static bool IsPathWithinDirectory(string baseDirectory, string path)
        {
            try
            {
                // An empty base directory means the current directory.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
                // The trailing separator stops a sibling folder with the same prefix from
                // matching. For example, "C:\cache2\a" must not pass for root "C:\cache".
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                // GetFullPath resolves ".." segments, so the prefix test sees the real target.
                string full = Path.GetFullPath(path);
                // The comparison ignores case, matching Windows path rules.
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath rejects count as outside.
                return false;
            }
        }
    }
}
