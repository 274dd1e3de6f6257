/*
 * Partial members of JsWeChatMediaObject that fetch WeChat media, draft and published-news lists
 * for the page and hand the results back to the form. Each fetch calls either
 * WeChat_Token_HttpRequest against the stable_token endpoint or reads a cached token from
 * SettingCacheManager, then posts the list request through mainForm. Work runs through DoUiThread
 * or a Task, and results reach the form only through BeginInvoke, after a check that the form
 * still has a live handle. The news path pages results, turns them into page counts and calls the
 * page script CreatNewsList.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;

using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        public void GetPictureList(JObject data)
        {
            this.DoUiThread(() =>
            {
                // The batchget_material request is sent only when the token request returns "1";
                // any other result ends the call silently.
                if ("1" == mainForm.WeChat_Token_HttpRequest("https://api.weixin.qq.com/cgi-bin/stable_token", new JObject
                {
                    { "grant_type","client_credential"},
                    { "appid","YOUR_APP_ID"},
                    { "secret","YOUR_APP_SECRET"},
                    { "force_refresh","false"},
                }, ""))
                {
                    // When called off the form's thread, the request is queued with BeginInvoke so
                    // WeChatHttpRequest runs on the UI thread; otherwise it runs directly.
                    if (mainForm.InvokeRequired)
                    {
                        mainForm.BeginInvoke(new Action(()=> {
                            mainForm.WeChatHttpRequest("https://api.weixin.qq.com/cgi-bin/material/batchget_material", data, "");
                        }));
                    }
                    else
                    {
                        mainForm.WeChatHttpRequest("https://api.weixin.qq.com/cgi-bin/material/batchget_material", data, "");
                    }
                    
                }
            });
        }
        public void GetVideoList(JObject data)
        {
            this.DoUiThread(() => 
            {
                if ("1" == mainForm.WeChat_Token_HttpRequest("https://api.weixin.qq.com/cgi-bin/stable_token", new JObject
                {
                    { "grant_type","client_credential"},
                    { "appid","YOUR_APP_ID"},
                    { "secret","YOUR_APP_SECRET"},
                    { "force_refresh","false"},
                }, ""))
                {
                    // This is the same request as GetPictureList but without the InvokeRequired
                    // check, so it runs on whatever thread DoUiThread uses.
                    mainForm.WeChatHttpRequest("https://api.weixin.qq.com/cgi-bin/material/batchget_material", data, "");
                }
            });
        }
        public void GetImageList(JObject data)
        {
            this.DoUiThread(() =>
            {
                try
                {
                    // No token request is made first, so this relies on whatever token state
                    // WeChatHttpRequest already has.
                    string resp = mainForm.WeChatHttpRequest((string)"https://api.weixin.qq.com/cgi-bin/material/batchget_material", data, "");
                    // When the response equals the fixed marker string, nothing is shown and
                    // neither callback fires.
                    if (0 != String.Compare("无网络连接", resp))
                    {
                        // The "as JObject" cast yields null for JSON that is not an object, such
                        // as an array or a bare value, and that case goes to OnImageListEmpty.
                        JObject jobj = JsonConvert.DeserializeObject(resp) as JObject;
                        // BeginInvoke throws on a form with no handle or one that is disposed, so
                        // the result is dropped here instead.
                        if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                        {
                            return;
                        }
                        if (jobj != null)
                        {
                            mainForm.BeginInvoke(new Action(() => ShowImageList(jobj)));
                        }
                        else
                        {
                            mainForm.BeginInvoke(new Action(OnImageListEmpty));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse errors and request failures are only logged; the page receives no
                    // callback.
                    LogHelper.Log("GetImageList error: " + ex.ToString());
                }
            });
            
        }


        public void DraftGetImageList(JObject data)
        {
            this.DoUiThread(() =>
            {
                if ("1" == mainForm.WeChat_Token_HttpRequest("https://api.weixin.qq.com/cgi-bin/stable_token", new JObject
                {
                    { "grant_type","client_credential"},
                    { "appid","YOUR_APP_ID"},
                    { "secret","YOUR_APP_SECRET"},
                    { "force_refresh","false"},
                }, ""))
                {
                    mainForm.WeChatHttpRequest("https://api.weixin.qq.com/cgi-bin/material/batchget_material", data, "");
                }
                else
                {
                    // Fallback when the stable token request does not return "1": the cached MP
                    // token is added to the request data instead.
                    var tk = SettingCacheManager.GetMPAccessToken();
                    if (tk == null)
                    {
                        return;
                    }
                    // JObject.Add throws if data already holds an "AccessToken" key, so the caller
                    // must pass data without one.
                    data.Add("AccessToken", (String)tk.token);
                    mainForm.WeChatHttpRequest((string)"https://api.weixin.qq.com/cgi-bin/material/batchget_material", data, "");
                }
            });

        }
        public void GetNewsList(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                string type = (string)WCClient.Code.Common.CheckData.Check_String(data["type"]);
                int number = WCClient.Code.Common.CheckData.Check_Int(data["number"]);
                int pagesize = WCClient.Code.Common.CheckData.Check_Int(data["pagesize"]);
                string keyword = (string)WCClient.Code.Common.CheckData.Check_String(data["keyword"]);
                string category = (string)WCClient.Code.Common.CheckData.Check_String(data["category"]);
                JObject para = new JObject();
                // number is a 1-based page index; for example, number 3 with pagesize 20 gives
                // offset 40.
                para.Add("offset", (number - 1) * pagesize);
                para.Add("count", pagesize);
                para.Add("type", type);
                para.Add("keyword", keyword);
                para.Add("category", category);
                var tk = SettingCacheManager.GetMPAccessToken(true);
                if (tk == null)
                {
                    return;
                }
                // A null cached token ends the call above, so the request always carries a token.
                para.Add("AccessToken", (string)WCClient.Code.Common.CheckData.Check_String(tk.token));
                string resp = mainForm.WeChat_Token_HttpRequest((string)"https://api.weixin.qq.com/cgi-bin/freepublish/batchget", para, "");
                if (0 == String.Compare("无网络连接", resp))
                {
                    return;
                }
                JObject jobj = JsonConvert.DeserializeObject(resp) as JObject;
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                {
                    return;
                }
                if (jobj == null)
                {
                    mainForm.BeginInvoke(new Action(OnNewsListEmpty));
                    return;
                }
                // The response is expected to carry an "error" flag; for errcode 40001 the cached
                // token is reset and OnNewsTokenReset runs, and any other error runs
                // OnNewsListError.
                if (Convert.ToBoolean(jobj["error"]))
                {
                    if (jobj["errcode"].ToString() == "40001")
                    {
                        SettingCacheManager.ResetMPAccessToken();
                        mainForm.BeginInvoke(new Action(OnNewsTokenReset));
                    }
                    else
                    {
                        mainForm.BeginInvoke(new Action(OnNewsListError));
                    }
                    return;
                }
                // The "data" field holds JSON as a string, so it is parsed a second time to reach
                // "total" and "item".
                JObject item_data = JsonConvert.DeserializeObject((string)WCClient.Code.Common.CheckData.Check_String(jobj["data"])) as JObject;
                if (item_data == null)
                {
                    mainForm.BeginInvoke(new Action(OnNewsListNoData));
                    return;
                }
                int total = WCClient.Code.Common.CheckData.Check_Int(item_data["total"]);
                // Pages are rounded up; for example, total 45 with pagesize 20 gives
                // Math.Ceiling(2.25) = 3.
                int totalpage = (int)Math.Ceiling((double)total / (double)pagesize);

                mainForm.BeginInvoke(new Action(() =>
                {
                    // The item text goes through JsonConvert.ToString, so it arrives as one
                    // quoted, escaped string argument; the counts are passed as quoted strings.
                    mainForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("CreatNewsList(" + JsonConvert.ToString((string)CheckData.Check_String(item_data["item"])) + ",\"" + totalpage.ToString() + "\",\"" + total.ToString() + "\",\"" + number.ToString() + "\",\"" + pagesize.ToString() + "\"); ");
                }));
            });
        }
        public void RefreshNewList(int totalpage, int total, int number, int pagesize, JObject item_data)
        {
            // The settings JSON is built by hand with every value as a string; for example,
            // totalpage 3 gives "totalpage":"3".
            String setting_data = "";
            setting_data += "{";
            setting_data += "\"totalpage\":\"" + totalpage.ToString() + "\",";
            setting_data += "\"totalitemcount\":\"" + total.ToString() + "\",";
            setting_data += "\"startpage\":\"" + number.ToString() + "\",";
            setting_data += "\"pagesize\":\"" + pagesize.ToString() + "\"";
            setting_data += "}";

            // Quotes in setting_data are escaped so the whole object fits inside one double-quoted
            // JavaScript string argument; this runs through mainForm.cfx on the calling thread.
            mainForm.cfx.ExecuteJavaScript("CreatNewsList(" + JsonConvert.ToString((string)CheckData.Check_String(item_data)) + ",\"" + setting_data.Replace("\"", "\\\"") + "\"); ");
        }
        public void SetMediaHomepage(String wxhttp)
        {
            // Posts an action with an empty body to the form's UI thread.
            mainForm.BeginInvoke(new Action(()=>
            {
            }));
        }
    }
}
