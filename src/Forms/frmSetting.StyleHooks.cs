/*
 * Fills the settings form's WebResources map, keyed by request URL, with content for the embedded
 * browser, and sends popup URLs to an outside navigation call instead. Stylesheet requests get CSS
 * generated either from user theme files on disk or from embedded resources. Other URLs try a
 * resource file, then an icon lookup, then avatar images under the data folder. A URL is only
 * added when it is not already a key, so the first stored entry stays. Any exception is logged,
 * not rethrown.
 */
using System;
using System.Windows.Forms;
using Chromium;
using Net.HtmlUI;
using Chromium.WebBrowser;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmSetting : WinFormium
    {
        private void HandleBeforeResourceLoad(object sender, Chromium.Event.CfxOnBeforeResourceLoadEventArgs e)
        {
            try
            {
                // Any URL containing ".css" anywhere takes this branch, including query strings.
                if (e.Request.Url.IndexOf(".css") > -1)
                {
                    WebResource strContent;
                    string cssname;
                    // For example, ".../KYMergeStyle.css" selects "setting", and every other
                    // stylesheet selects "base".
                    if (e.Request.Url.IndexOf("KYMergeStyle.css") > -1)
                    {
                        cssname = "setting";
                    }
                    else
                    {
                        cssname = "base";
                    }
                    if (e.Request.Url.IndexOf("themes/user") > -1)
                    {
                        // The chosen sheet is followed by custom.css. If either file is missing,
                        // ReadAllText throws, the catch logs it, and no entry is stored.
                        strContent = this.GeneratePage(HttpUtility.UrlDecode(e.Request.Url), System.IO.File.ReadAllText(strXML + @"\style\user\" + cssname + ".css") + System.IO.File.ReadAllText(strXML + "/style/user/custom.css"));
                    }
                    else
                    {
                        strContent = this.GeneratePage(HttpUtility.UrlDecode(e.Request.Url), this.GetResourceString("WCClient.Resources.style." + cssname + ".css"));
                    }
                    if (!this.WebResources.ContainsKey(e.Request.Url)) { this.WebResources.Add(e.Request.Url, strContent); }
                }
                // A stylesheet URL stored above skips this fallback chain.
                if (!this.WebResources.ContainsKey(e.Request.Url))
                {
                    WebResource webFavicon = this.GetResourceFile(e.Request.Url);
                    if (webFavicon != null)
                    {
                        if (!this.WebResources.ContainsKey(e.Request.Url)) { this.WebResources.Add(e.Request.Url, webFavicon); } 
                    }
                    else
                    {
                        WebResource webImg = this.GetIconFromResources(e.Request.Url);
                        if (webImg != null)
                        {
                            if (!this.WebResources.ContainsKey(e.Request.Url)) { this.WebResources.Add(e.Request.Url, webImg); } 
                        }
                        else
                        {
                            if (e.Request.Url.IndexOf("http://userhost/head/") > -1)
                            {
                                string str = "";
                                if (e.Request.Url.IndexOf("default") > -1)
                                {
                                    str = e.Request.Url.Replace("http://userhost/head/", strDataPath + @"\Head\").Replace("/", @"\") + ".bmp";
                                }
                                else
                                {
                                    str = e.Request.Url.Replace("http://userhost/head/", strDataPath + @"\Head\").Replace("/", @"\") + ".jpg";
                                }
                                string headDir = System.IO.Path.GetFullPath(strDataPath + @"\Head\");
                                string headFile = System.IO.Path.GetFullPath(str);
                                // Both paths are made absolute, so ".." segments are resolved. A
                                // file that lands outside the Head folder is not served.
                                if (headFile.StartsWith(headDir, StringComparison.OrdinalIgnoreCase))
                                {
                                    WebResource webHead = base.GetFile(headFile);
                                    if (!base.WebResources.ContainsKey(e.Request.Url)) { base.WebResources.Add(e.Request.Url, webHead); }
                                }
                            }
                        }
                    }
                                  
                }
            }
            catch (Exception ex)
            {
                // The tag names the handler so log entries can be traced back to it.
                InportExport.WriteLog("--- Instance_OnBeforeResourceLoad ---\r\n" + ex.ToString());
            }
            
        }

        private void HandleBeforePopup(object sender, Chromium.Event.CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // The popup is marked handled before the URL is checked, so an empty target still
                // opens no window.
                e.Handled = true;
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    KYPubFunction.NavigateToURL(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                InportExport.WriteLog("--- Instance_OnBeforePopup ---\r\n" + ex.ToString());
            }
        }

        

    }
}
