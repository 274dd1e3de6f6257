/*
 * Both methods fetch WeChat official-account article data in the background and pass it to the
 * page's script in the "main" browser frame. Each parses request fields from the page's JObject,
 * posts them through mainForm.WeChatHttpRequest, and parses the reply as JSON. A reply that
 * doesn't parse, or that has a true or non-zero "ret", triggers a failure callback on this object.
 * Success and failure paths both reach the UI thread only through mainForm.BeginInvoke.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCClient.Code.Common;
namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject: Chromium.WebBrowser.JSObject
    {
        //获取公众号图文消息列表
        public void GetMp_Article(JObject data)
        {
            // The HTTP call runs on a thread-pool task so the UI thread is not blocked while
            // waiting for it.
            Task.Factory.StartNew(() =>
            {
                string fakeid = (string)CheckData.Check_String(data["fakeid"]);
                // The "count" field is read as the page number and "size" as the page length.
                int page = CheckData.Check_Int(data["count"]);
                int count = CheckData.Check_Int(data["size"]);
                JObject d = new JObject();
                // Converts the 1-based page into an item offset, e.g. page 3 with size 10 gives
                // begin 20.
                d.Add("begin", (page - 1) * count);
                d.Add("count", count);
                d.Add("fakeid", fakeid);
                d.Add("type", 5);
                string result = mainForm.WeChatHttpRequest("https://mp.weixin.qq.com/cgi-bin/appmsg", d, "");
                // An empty response ends the task silently, with no callback to the page.
                if (string.Compare("", result) != 0)
                {
                    JObject json = JsonConvert.DeserializeObject(result) as JObject;
                    // If the form is closed or its handle isn't created yet, results are dropped,
                    // since BeginInvoke needs a live window handle.
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                        return;
                    }
                    if (json == null)
                    {
                        mainForm.BeginInvoke(new Action(this.ArticleRequestFail));
                    }
                    else if (Convert.ToBoolean(json["ret"]))
                    {
                        //返回错误
                        mainForm.BeginInvoke(new Action(this.ArticleCredentialsFail));
                    }
                    else
                    {
                        string action = (string)CheckData.Check_String(data["action"]);
                        // The reply's "data" field is itself a JSON string and is parsed a second
                        // time. If it isn't an object, nothing is sent to the page.
                        JObject obj_data = JsonConvert.DeserializeObject((string)CheckData.Check_String(json["data"])) as JObject;
                        if (obj_data != null)
                        {
                            // Only "list_ex" goes to the list handler. Any other action, including
                            // a missing one, goes to get_article.
                            if (action == "list_ex")
                            {
                                mainForm.BeginInvoke(new Action(() =>
                                {
                                    // JsonConvert.ToString with a single quote escapes the list
                                    // text into a quoted JavaScript string, so the page receives
                                    // it as a string argument and not as code.
                                    mainForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("WxMpDownloadMedia.get_mp_article_list(" + JsonConvert.ToString((string)CheckData.Check_String(obj_data["list"]), '\'') + ");");
                                }));
                            }
                            else
                            {
                                mainForm.BeginInvoke(new Action(() =>
                                {
                                    mainForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("WxMpDownloadMedia.get_article(" + JsonConvert.ToString((string)CheckData.Check_String(obj_data["list"]), '\'') + ");");
                                }));
                            }
                        }
                    }
                }
            });
        }//GetMp_Article() end

        //获取公众号图文消息内容
        public void GetMp_Article_Content(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                string fakeid = (string)CheckData.Check_String(data["fakeid"]);
                int pid = CheckData.Check_Int(data["pid"]);
                JObject d = new JObject();
                d.Add("fakeid", fakeid);
                d.Add("pid", pid);
                string result = mainForm.WeChatHttpRequest("https://mp.weixin.qq.com/cgi-bin/appmsgdetail", d, "");
                if (string.Compare("", result) != 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject(result) as JObject;
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                        return;
                    }
                    if (jobj == null)
                    {
                        mainForm.BeginInvoke(new Action(this.ArticleContentRequestFail));
                    }
                    else if (Convert.ToBoolean(jobj["ret"]))
                    {
                        //返回错误
                        mainForm.BeginInvoke(new Action(this.ArticleContentCredentialsFail));
                    }
                    else
                    {
                        mainForm.BeginInvoke(new Action(() =>
                        {
                            // The pid is appended as a second argument, so the page receives the
                            // requested id with the content.
                            mainForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("WxMpDownloadMedia.get_article(" + JsonConvert.ToString((string)CheckData.Check_String(jobj["data"]), '\'') + "," + pid.ToString() + ");");
                        }));
                    }
                }
            });
        }//GetMp_Article_Content() end
    }

}
