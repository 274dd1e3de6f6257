/*
 * Serves the embedded Chromium view's requests and the form's startup, and decides which sign-in
 * dialog to show. HandleBeforeResourceLoad matches each request URL against a series of prefixes.
 * It maps the URL to a local file or a placeholder image and caches the result in the browser's
 * WebResources dictionary, keyed by the full request URL; some branches also start a background
 * Download. Popups are blocked, and web links from them open outside the app. After the main frame
 * loads, the app settings are pushed into the page's webview function.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;

namespace WCClient.Forms
{

    public partial class frmMain : Net.HtmlUI.Formium
    {
        private bool isReady;

        /// <summary>
        /// Only assigning true has an effect beyond storing the value: it clears the tray icon tag
        /// and refreshes operator status, and it does so again on every assignment of true, even
        /// when already true.
        /// </summary>
        private bool IsReady
        {
            get { return isReady; }
            set
            {
                isReady = value;
                if (isReady)
                {
                    SetNotifyIconTag(trayIcon, null);
                    RefreshOperatorStatus();
                }
            }
        }

        #region OnBeforeResourceLoad
        /// <summary>
        /// 记载资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
        {
            // Any exception is logged and swallowed, so the request still reaches Continue below.
            try
            {
                BrowserCore browser = (BrowserCore)GetChromium(this);
                string url = e.Request.Url;

                // Branches are tested in order and use Contains, not StartsWith, so the first
                // prefix found anywhere in the URL decides the branch.
                if (url.Contains(LookupString(17306)))
                {
                    if (!browser.WebResources.ContainsKey(url))
                    {
                        // Replace removes every occurrence of the prefix, not only the leading
                        // one.
                        string fileName = url.Replace(LookupString(17306), "");
                        WebResource webResource = (WebResource)LoadFileResource(browser, Path.Combine(GetStaticDirectory(), fileName));
                        // When loading the static file yields null, the default image is cached
                        // under this URL instead.
                        if (webResource == null)
                            webResource = (WebResource)CreateResource(browser, GetDefaultImage(), LookupString(17384));
                        browser.WebResources.Add(url, webResource);
                    }
                }
                else if (url.Contains(LookupString(17396)))
                {
                    ResourceRequest request = new ResourceRequest();
                    request.Owner = this;
                    request.url = url;
                    // The URL is cut at the first occurrence of the marker; if it sits at index
                    // 30, only the first 30 characters are kept. The cache check below still uses
                    // the uncut URL as its key.
                    if (request.url.IndexOf(LookupString(17468)) > -1)
                        request.url = request.url.Substring(0, request.url.IndexOf(LookupString(17468)));
                    if (!browser.WebResources.ContainsKey(url))
                    {
                        ParsedRequest model = new ParsedRequest();
                        model.Request = request;
                        string value = model.Request.url.Replace(LookupString(17396), "");
                        // The remainder needs at least three '/'-separated parts, e.g. "a/b/c"
                        // gives uin "a", msgid "b", extension "c". With fewer parts the indexing
                        // throws, the catch logs it and nothing is cached.
                        string[] strs = value.Split('/');
                        model.uin = strs[0];
                        model.msgid = strs[1];
                        model.extension = strs[2];
                        // The local file name is msgid, then the separator string, then the
                        // extension.
                        WebResource webResource = (WebResource)LoadFileResource(browser, Path.Combine(GetMessageDirectory(), string.Concat(model.msgid, LookupString(17474), model.extension)));
                        // With no local copy, a loading image is cached and served now, and
                        // Download runs asynchronously through the delegate's BeginInvoke.
                        if (webResource == null)
                        {
                            webResource = (WebResource)CreateResource(browser, GetLoadingImage(), LookupString(17384));
                            new Action(model.Download).BeginInvoke(null, null);
                        }
                        browser.WebResources.Add(url, webResource);
                    }
                }
                else if (url.Contains(LookupString(17480)))
                {
                    UrlInfo info = new UrlInfo();
                    info.Owner = this;
                    info.url = url;
                    if (info.url.IndexOf(LookupString(17468)) > -1)
                        info.url = info.url.Substring(0, info.url.IndexOf(LookupString(17468)));
                    if (!browser.WebResources.ContainsKey(url))
                    {
                        // Unlike the message branch, this one never looks for a local file: it
                        // always caches a placeholder and starts a download, and it needs at least
                        // two path parts.
                        ResourceTarget target = new ResourceTarget();
                        target.Info = info;
                        string value = target.Info.url.Replace(LookupString(17480), "");
                        string[] strs = value.Split('/');
                        target.uin = strs[0];
                        target.username = strs[1];
                        WebResource webResource = (WebResource)CreateResource(browser, GetPlaceholderImage(), LookupString(17384));
                        new Action(target.Download).BeginInvoke(null, null);
                        browser.WebResources.Add(url, webResource);
                    }
                }
                else if (url.Contains(LookupString(17568)))
                {
                    RedirectInfo redirect = new RedirectInfo();
                    redirect.Owner = this;
                    redirect.url = url;
                    if (redirect.url.IndexOf(LookupString(17468)) > -1)
                        redirect.url = redirect.url.Substring(0, redirect.url.IndexOf(LookupString(17468)));
                    if (!browser.WebResources.ContainsKey(url))
                    {
                        // Same shape as the previous branch, for URLs with a different prefix.
                        ResourceEntry entry = new ResourceEntry();
                        entry.Info = redirect;
                        string value = entry.Info.url.Replace(LookupString(17568), "");
                        string[] strs = value.Split('/');
                        entry.uin = strs[0];
                        entry.username = strs[1];
                        WebResource webResource = (WebResource)CreateResource(browser, GetPlaceholderImage(), LookupString(17384));
                        new Action(entry.Download).BeginInvoke(null, null);
                        browser.WebResources.Add(url, webResource);
                    }
                }
                else if (url.Contains(LookupString(13114)))
                {
                    if (!browser.WebResources.ContainsKey(url))
                    {
                        // When GetFileDirectory is absolute, path is already rooted, so the second
                        // Path.Combine below returns path unchanged.
                        string path = Path.Combine(GetFileDirectory(), url.Replace(LookupString(13114), ""));
                        // A missing file or a null load caches nothing, so later requests for this
                        // URL repeat the lookup.
                        if (File.Exists(path))
                        {
                            WebResource webResource = (WebResource)LoadFileResource(browser, Path.Combine(GetFileDirectory(), path));
                            if (webResource != null)
                                browser.WebResources.Add(url, webResource);
                        }
                    }
                }
                else if (url.Contains(LookupString(13180)))
                {
                    if (!browser.WebResources.ContainsKey(url))
                    {
                        string path = Path.Combine(GetLocalDirectory(), url.Replace(LookupString(13180), ""));
                        if (File.Exists(path))
                        {
                            WebResource webResource = (WebResource)LoadFileResource(browser, Path.Combine(GetLocalDirectory(), path));
                            if (webResource != null)
                                browser.WebResources.Add(url, webResource);
                        }
                    }
                }
            }
            catch (Exception ex) { LogHelper.WriteLog("【Error】OnBeforeResourceLoad:" + ex.ToString()); }
            // Always reached, whether or not a branch matched or an exception was logged.
            e.Callback.Continue(true);
        }
        #endregion

        #region OnBeforePopup弹窗事件
        /// <summary>
        /// 弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBeforePopup(object sender, Chromium.Event.CfxOnBeforePopupEventArgs e)
        {
            try {
                // Setting the return value first cancels the popup even if the later steps throw.
                e.SetReturnValue(true);
                if (!string.IsNullOrWhiteSpace(e.TargetUrl))
                {
                    Uri target;
                    // Only absolute http or https targets go to the default shell handler;
                    // anything else is dropped silently.
                    if (Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out target)
                        && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(target.AbsoluteUri);
                    }
                }
            } catch (Exception ex) { LogHelper.WriteLog("【Error】OnBeforePopup:" + ex.ToString()); }
        }
        #endregion

        #region OnLoadEnd页面加载完成后执行
        /// <summary>
        /// 页面加载后事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Loads of sub-frames are ignored.
                bool isMain = e.Frame.IsMain;
               
                if (isMain)
                {
                    JObject jo = new JObject();
                    // The settings become a JSON string stored as a string value, so they are
                    // encoded twice. Settings {"a":1} give {"user":"{\"a\":1}"}, and
                    // JsonConvert.ToString turns that into a quoted, escaped JavaScript string
                    // literal, so webview receives a string to parse.
                    jo.Add("user", JsonConvert.SerializeObject(GetAppSettings()));
                    ExecuteJavascript("webview(" + JsonConvert.ToString(JsonConvert.SerializeObject(jo, Formatting.None)) + ")");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("【Error】Form_Load:" + ex.ToString());
            }
        }
        #endregion

        #region 窗口加载
        /// <summary>
        /// 窗体加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoad(object sender, EventArgs e)
        {
            // The title and tray text both fill the format with the product name, account ID and
            // operator name; the WeiXin services start only after these are set.
            this.WindowState = FormWindowState.Maximized;
            RefreshOperatorStatus();
            this.Text = string.Format(GetTitleFormat(), GetProductName(), WCClient.Code.Config.AccountID, WCClient.Code.Config.OperatorName);
            trayIcon.Text = string.Format(GetTrayTextFormat(), GetProductName(), WCClient.Code.Config.AccountID, WCClient.Code.Config.OperatorName);
            InitializeWeiXinServices();
        }
        #endregion

        #region 登录认证
        /// <summary>
        /// Returns true only when the chosen modal dialog ends with OK. The OAuth dialog is used
        /// when Auth_Did and Auth_Code are non-blank and Auth_Aid is nonzero; otherwise the login
        /// dialog is shown.
        /// </summary>
        private bool ShowAuthentication()
        {
            DialogResult rs;
            if (!string.IsNullOrWhiteSpace(WCClient.Code.Config.Auth_Did) && !string.IsNullOrWhiteSpace(WCClient.Code.Config.Auth_Code) && WCClient.Code.Config.Auth_Aid != 0)
            {
                frmOAuth f = new frmOAuth();
                rs = f.ShowDialog(this);
                return rs == DialogResult.OK;
            }
            frmLogin login = new frmLogin();
            rs = login.ShowDialog(this);
            return rs == DialogResult.OK;
        }
        #endregion
    }
}
