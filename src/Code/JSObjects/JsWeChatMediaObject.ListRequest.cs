/*
 * Fetches one page of the media material list for the web page and hands the reply back to page
 * script. MediaListRequest.Request reads paging and filter values from the page's JSON arguments
 * and posts them with the current access token. It parses the reply and then, through Form.Invoke,
 * either reports a failure via an owner callback or passes a MediaListPager to Render.
 * MediaResultHandler picks a script prefix by reply type and runs it in a Chromium frame with the
 * returned data appended.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        private sealed partial class MediaResultHandler
        {
            /// <summary>
            /// 按类型把返回结果交给页面脚本
            /// </summary>
            internal void ExecuteScript()
            {
                // Comparisons run in order and the first match wins; a type that matches none
                // falls through to the list branch below.
                string type = CheckData.Check_String(fvh.data["type"]);
                if (type == "")
                {
                    RunScript("");
                }
                else if (type == "")
                {
                    RunScript("");
                }
                else if (type == "")
                {
                    RunScript("");
                }
                else if (type == "")
                {
                    RunScript("");
                }
                else if (type == "")
                {
                    RunScript("");
                }
                else
                {
                    //保存返回的列表
                    fvh.owner.mediaItems = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(jobj[""]));
                    // Only this branch updates owner.mediaItems; the other types leave the
                    // previously stored list in place.
                    RunScript("");
                }
            }

            /// <summary>
            /// 在页面框架中执行脚本，参数为返回的数据
            /// </summary>
            /// <param name="prefix"></param>
            private void RunScript(string prefix)
            {
                // The script is built as prefix, then the returned data string, then a fixed
                // suffix, so the data is spliced into the script text as-is.
                fvh.owner.form.Chromium.Browser.GetFrame("").ExecuteJavaScript(prefix + CheckData.Check_String(jobj[""]) + "");
            }
        }

        private sealed partial class MediaListRequest
        {
            public JObject data;
            public JsWeChatMediaObject owner;

            /// <summary>
            /// 获取列表
            /// </summary>
            internal void Request()
            {
                //分页的实体
                MediaListOptions options = new MediaListOptions();
                // The back reference lets code holding only the options reach this request and its
                // owner.
                options.owner = this;

                //网页参数
                string value1 = CheckData.Check_String(data[""]);
                //--begin---分页---
                options.number = CheckData.Check_Int(data["pagenum"]);
                options.pagesize = CheckData.Check_Int(data["pagesize"]);
                //--end---分页---
                string value2 = CheckData.Check_String(data[""]);
                string value3 = CheckData.Check_String(data[""]);
                options.isblack = CheckData.Check_String(data[""]);
                string value4 = CheckData.Check_String(data[""]);
                string value5 = CheckData.Check_String(data[""]);
                string value6 = CheckData.Check_String(data[""]);
                string value7 = CheckData.Check_String(data[""]);
                string value8 = CheckData.Check_String(data[""]);
                string value9 = CheckData.Check_String(data[""]);
                string value10 = CheckData.Check_String(data[""]);
                string value11 = CheckData.Check_String(data[""]);
                string value12 = CheckData.Check_String(data[""]);
                string value13 = CheckData.Check_String(data[""]);
                options.isloadtag = CheckData.Check_String(data["isloadtag"]);

                //提交数据
                JObject postData = new JObject();
                // The offset turns the 1-based page number into a record index: pagenum 3 with
                // pagesize 20 gives offset 40 and count 20.
                postData.Add("offset", (options.number - 1) * options.pagesize);
                postData.Add("count", options.pagesize);
                postData.Add("", value1);
                postData.Add("", value2);
                postData.Add("", value3);
                postData.Add("", options.isblack);
                postData.Add("", value4);
                postData.Add("", value5);
                postData.Add("", value6);
                postData.Add("", value7);
                postData.Add("", value8);
                postData.Add("", value9);
                postData.Add("", value10);
                postData.Add("", value11);
                postData.Add("", value12);
                postData.Add("", value13);
                postData.Add("", options.isloadtag);

                //当前TOKEN
                WCClient.Code.Models.TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                // A missing token ends the request with no callback, so the page gets no reply.
                if (token == null)
                {
                    return;
                }
                postData.Add("access_token", CheckData.Check_String(token.token));
                string json_strData = owner.form.WeChat_Token_HttpRequest("material/batchget_material", postData, "");
                // A reply equal to this fixed value also ends the request without notifying the
                // page.
                if (string.Compare("", json_strData) == 0)
                {
                    return;
                }

                MediaListResult result = new MediaListResult();
                result.options = options;
                JObject obj_jsonData = null;
                try
                {
                    // Malformed JSON becomes null instead of throwing, and valid JSON that is not
                    // an object also ends up null through the as cast.
                    obj_jsonData = JsonConvert.DeserializeObject(json_strData) as JObject;
                }
                catch (JsonException)
                {
                    obj_jsonData = null;
                }
                // Control.Invoke needs a live window handle, so if the form has closed meanwhile,
                // the result is dropped without any callback.
                if (!owner.form.IsHandleCreated || owner.form.IsDisposed)
                {
                    return;
                }
                if (obj_jsonData == null)
                {
                    owner.form.Invoke(new Action(owner.OnRequestFailed));
                    return;
                }
                // When the reply carries an error flag, one specific value means the token
                // expired, so the cached token is reset before the page is told. Any other value
                // is reported as a general result error.
                if (Convert.ToBoolean(obj_jsonData[""]))
                {
                    if (obj_jsonData[""].ToString() == "")
                    {
                        ResetAccessToken();
                        owner.form.Invoke(new Action(owner.OnTokenExpired));
                        return;
                    }
                    owner.form.Invoke(new Action(owner.OnResultError));
                    return;
                }

                // The payload is a JSON string nested inside the reply and is parsed a second
                // time. If it is not an object, the method returns silently.
                result.obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(obj_jsonData[""])) as JObject;
                if (result.obj_data == null)
                {
                    return;
                }

                MediaListPager pager = new MediaListPager();
                pager.result = result;
                //分页需要，总共多少记录
                pager.total = CheckData.Check_Int(result.obj_data[""]["total_count"]);
                //总共几页(计算页数)
                pager.totalpage = (int)Math.Ceiling((double)pager.total / (double)pager.result.options.pagesize);
                // Page count rounds up: a total of 45 with pagesize 20 gives 2.25, so 3 pages.
                // Render then runs on the UI thread.
                owner.form.Invoke(new Action(pager.Render));
            }
        }
    }
}
