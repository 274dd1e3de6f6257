/*
 * Handles two media calls from the embedded page: fetching one page of the media list and
 * submitting a media request. Each method parses its JSON argument on the calling thread, then
 * does the rest on a background task. That task gets the cached access token, adds it to the
 * request object, sends it through the main form's HTTP helper and parses the JSON reply. Before
 * any UI work it checks that the form still has a live handle. It then uses BeginInvoke to pass
 * the outcome to the UI thread, either to a status handler or, for a successful list, to a script
 * call in the wx_media frame.
 */
using Chromium;
using Chromium.WebBrowser;
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static System.Convert;
using WCClient.Code.Common;
using WCClient.Code.Models;
using static WCClient.Code.Common.CheckData;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject: JSObject
    {
        /// <summary>
        /// 获取媒体列表
        /// </summary>
        /// <param name="param"></param>
        [JSBindFunction(Name = "getMediaList")]
        public void Resource_GetMediaList(string param)
        {
            //处理数据
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject(param) as Newtonsoft.Json.Linq.JObject;

            // Page numbers start at 1, so the offset sent is (number - 1) * count: page 3 with 10
            // items per page asks for items from offset 20.
            Task.Factory.StartNew(() =>
            {
                //查询条件---接受状态
                string receivedstatus = CheckData.Check_String(data["Search_ReceivedStatus"]);

                //查询的页数
                int number = CheckData.Check_Int(data["number"]);

                //查询的条数
                int count = CheckData.Check_Int(data["count"]);

                //查询条件
                string searchword = CheckData.Check_String(data["searchword"]);
                string searchparam1 = CheckData.Check_String(data["search_param1"]);
                string searchparam2 = CheckData.Check_String(data["search_param2"]);

                //封装数据
                JObject data_pre3 = new JObject();

                //封装查询分页
                data_pre3.Add("offset", Newtonsoft.Json.Linq.JToken.FromObject((number - 1) * count));

                //封装查询媒体的条数
                data_pre3.Add("count", Newtonsoft.Json.Linq.JToken.FromObject(count));

                //封装查询条件
                data_pre3.Add("Search_ReceivedStatus", Newtonsoft.Json.Linq.JToken.FromObject(receivedstatus));
                data_pre3.Add("searchword", Newtonsoft.Json.Linq.JToken.FromObject(searchword));
                data_pre3.Add("search_param1", Newtonsoft.Json.Linq.JToken.FromObject(searchparam1));
                data_pre3.Add("search_param2", Newtonsoft.Json.Linq.JToken.FromObject(searchparam2));

                // Without a token the task ends here and the page gets no callback at all.
                var AccessToken = SettingCacheManager.GetMPAccessToken(true);
                if (AccessToken == null)
                {
                    return;
                }

                //封装access_token
                data_pre3.Add("access_token", Newtonsoft.Json.Linq.JToken.FromObject(CheckData.Check_String(AccessToken.token)));

                string back_batchget = this.mainForm.WeChat_Token_HttpRequest("Corp_Url_mediaBatchget", data_pre3, "");

                // Only a reply equal to "Error:" stops here; any other text goes on to be parsed
                // as JSON.
                if (string.Compare("Error:", back_batchget) == 0)
                {
                    return;
                }

                // The as-cast yields null when the reply is JSON but not an object, which leads to
                // the empty-response handler below.
                var jarray_batchget = Newtonsoft.Json.JsonConvert.DeserializeObject(back_batchget) as Newtonsoft.Json.Linq.JObject;

                // BeginInvoke needs a created window handle, so if the form is closed or has no
                // handle the result is dropped.
                if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                {
                    return;
                }

                if (jarray_batchget == null)
                {
                    this.mainForm.BeginInvoke(new Action(this.OnMediaListEmptyResponse));
                    return;
                }

                // A missing success field converts to false and takes this branch too.
                if (!Convert.ToBoolean(jarray_batchget["success"]))
                {
                    // The failure code picks the handler: token_expired, other_error, or any other
                    // value, including a missing code.
                    if (jarray_batchget["code"].ToString() == "token_expired")
                    {
                        ///重新搜索Token
                        SettingCacheManager.ResetMPAccessToken();
                        // The cache reset runs before the handler is queued, so it is done by the
                        // time the UI thread runs the handler.
                        this.mainForm.BeginInvoke(new Action(this.OnMediaListTokenExpired));
                    }
                    else if (jarray_batchget["code"].ToString() == "other_error")
                    {
                        this.mainForm.BeginInvoke(new Action(this.OnMediaListKnownError));
                    }
                    else
                    {
                        this.mainForm.BeginInvoke(new Action(this.OnMediaListRequestFailed));
                    }
                    return;
                }

                // The data field holds JSON as text, so it is parsed a second time; a result that
                // is not an object ends the task with no callback.
                JObject obj_data = Newtonsoft.Json.JsonConvert.DeserializeObject(CheckData.Check_String(jarray_batchget["data"])) as Newtonsoft.Json.Linq.JObject;
                if (obj_data == null)
                {
                    return;
                }

                //获取媒体总数
                int total = CheckData.Check_Int(obj_data["total"]);
                // The page count rounds up: 25 items at 10 per page gives 2.5, so 3 pages.
                int totalpage = (int)Math.Ceiling(total / (double)count);

                // The items text is parsed as JSON and written out again, so only a JSON value
                // reaches the script. If that fails, the page gets no callback.
                string items;
                try
                {
                    items = Newtonsoft.Json.Linq.JToken.Parse(CheckData.Check_String(obj_data["item"])).ToString(Formatting.None);
                }
                catch (JsonReaderException)
                {
                    return;
                }

                // The script call is queued onto the UI thread and uses the values this task
                // already computed.
                this.mainForm.BeginInvoke(new Action(() =>
                {

                    // The items JSON is inserted into the script as a literal. The arguments are
                    // items, page count, total and current page.
                    this.mainForm.Chromium.Browser.GetFrame("wx_media").ExecuteJavaScript(
                        "$.fn.init_media("
                        + items + "," +
                        totalpage.ToString() + "," +
                        total.ToString() + "," +
                        number.ToString()
                        + ")");

                }));
                
            });
        }

        /// <summary>
        /// 提交媒体请求
        /// </summary>
        /// <param name="param"></param>
        public void Resource_PostMediaRequest(string param)
        {
            //处理数据
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject(param) as Newtonsoft.Json.Linq.JObject;

            Task.Factory.StartNew(() =>
            {
                var AccessToken = SettingCacheManager.GetMPAccessToken(true);
                if (AccessToken == null)
                {
                    return;
                }

                //封装access_token
                data.Add("access_token", Newtonsoft.Json.Linq.JToken.FromObject(CheckData.Check_String(AccessToken.token)));

                // The page's whole object, now with the token added, is passed to the helper as
                // the request data.
                string back_request = this.mainForm.WeChat_Token_HttpRequest("Corp_Url_mediaRequest", data, "");

                if (string.Compare("Error:", back_request) == 0)
                {
                    return;
                }

                // A reply that is JSON but not an object becomes null and goes to the
                // empty-response handler.
                var jobject_request = Newtonsoft.Json.JsonConvert.DeserializeObject(back_request) as Newtonsoft.Json.Linq.JObject;

                if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                {
                    return;
                }

                if (jobject_request == null)
                {
                    this.mainForm.BeginInvoke(new Action(this.OnMediaRequestEmptyResponse));
                    return;
                }

                // Unlike the list call, no failure code is read and the token is not reset here; a
                // false or missing success flag goes to the failure handler.
                if (Convert.ToBoolean(jobject_request["success"]))
                {
                    this.mainForm.BeginInvoke(new Action(this.OnMediaRequestSucceeded));
                }
                else
                {
                    this.mainForm.BeginInvoke(new Action(this.OnMediaRequestFailed));
                }
            });
        }
    }
}
