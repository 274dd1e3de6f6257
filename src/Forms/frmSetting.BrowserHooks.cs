/*
 * Browser event handlers for the settings form. Before each resource request, WeChat resource URLs
 * under two known prefixes are matched to files in the login-page cache folder or the store cache
 * folder, and any file found is registered in the browser's WebResources map under the request
 * URL; every request is then allowed to continue. Popups are cancelled, and http or https popup
 * targets are handed to the system shell.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Chromium.Event;
using Chromium.WebBrowser;

namespace WCClient.Forms
{
    public partial class frmSetting : Net.HtmlUI.WinFormium
    {
        //页面加载资源
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Browser_OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                // Any URL containing "qrcode", case-sensitive, is never mapped to a cached file.
                bool b_skip = e.Request.Url.IndexOf("qrcode") > -1;

                if (!b_skip
                    && !e.Request.Url.Contains("wx.qq.com/cgi-bin/mmwebwx-bin/webwxstatreport?fun=new")
                    && !e.Request.Url.Contains("zh_CN/htmledition/images/webwx/loading_icon28d03e.gif"))
                {
                    // Only the "https" zh_CN prefix is matched here, while the store branch
                    // matches "http". Removing the prefix leaves the relative path, e.g.
                    // ".../zh_CN/a/b.js" becomes "a/b.js" under LoginPageCachePath.
                    if (e.Request.Url.Contains("https://res.wx.qq.com/zh_CN/"))
                    {
                        // Registering only when the URL is absent means each URL is added once,
                        // and later requests keep the first entry.
                        if (this.Browser.WebResources.ContainsKey(e.Request.Url) == false)
                        {
                            //获取文件名
                            string file_path = Path.Combine(LoginPageCachePath, e.Request.Url.Replace("https://res.wx.qq.com/zh_CN/", ""));
                            // 判断文件是否存在
                            string cache_root = Path.GetFullPath(LoginPageCachePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                            // The trailing separator stops a sibling folder such as "cache2"
                            // matching root "cache". A path with "../" that resolves outside the
                            // root fails the check before File.Exists runs.
                            bool file_s = Path.GetFullPath(file_path).StartsWith(cache_root, StringComparison.OrdinalIgnoreCase) && File.Exists(file_path);

                            if (file_s)
                            {
                                // 自定义文件资源
                                WebResource wr = this.Browser.GetWebResource(Path.Combine(LoginPageCachePath, file_path));

                                // A null resource is skipped, and the request still goes on to
                                // Continue below.
                                if (wr != null)
                                {
                                    this.Browser.WebResources.Add(e.Request.Url, wr);
                                }
                            }
                        }
                    }
                    else if (e.Request.Url.Contains("http://res.wx.qq.com/wxa/storebucket/"))
                    {
                        if (this.Browser.WebResources.ContainsKey(e.Request.Url) == false)
                        {
                            //获取文件名
                            string file_path = Path.Combine(WebStoreCachePath, e.Request.Url.Replace("http://res.wx.qq.com/wxa/storebucket/", ""));
                            // 判断文件是否存在
                            string store_root = Path.GetFullPath(WebStoreCachePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                            // The same root-prefix and existence rule as the login cache, applied
                            // to WebStoreCachePath.
                            bool b_file_exists = Path.GetFullPath(file_path).StartsWith(store_root, StringComparison.OrdinalIgnoreCase) && File.Exists(file_path);

                            if (b_file_exists)
                            {
                                // 自定义文件资源
                                WebResource wr = this.Browser.GetWebResource(Path.Combine(WebStoreCachePath, file_path));

                                if (wr != null)
                                {
                                    this.Browser.WebResources.Add(e.Request.Url, wr);
                                }
                            }
                        }
                    }
                }

                // Continue is reached on every path, whether a file was mapped or not.
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {

                WriteLog(string.Concat(" OnBeforeResourceLoad 拦截资源 返回自定义资源数据失败 ", ex.ToString()));
                // After a logged failure the request is still continued rather than left waiting.
                e.Callback.Continue(true);
            }
        }

        //弹出新窗口
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Browser_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            // The return value is set first, so the popup is cancelled even if parsing or
            // launching below throws.
            try
            {
                //全部给返回true 阻止 弹出新窗口事件 
                e.SetReturnValue(true);

                Uri target;
                // Only absolute http or https targets reach the shell; other schemes and empty or
                // unparsable URLs are dropped.
                if (!string.IsNullOrEmpty(e.TargetUrl)
                    && Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out target)
                    && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(target.AbsoluteUri);
                }
            }
            catch (Exception ex)
            {
                WriteLog(string.Concat(" bn_OnBeforePopup  forbid bn_OnBeforePopup Error::: ", ex.ToString()));
            }
        }
    }
}
