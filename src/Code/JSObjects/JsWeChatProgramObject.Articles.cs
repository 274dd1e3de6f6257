/*
 * Fetches public-account articles and series articles for the embedded web page. Each method gets
 * an MP access token and returns quietly if there is none. It then makes a blocking HTTP request
 * through the owner form and, if the form still has a live handle, posts the response to the UI
 * thread with BeginInvoke. There the response is parsed and, when its "result" flag is true, the
 * data is passed to a JavaScript function in the "mainframe" frame.
 */
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {
        public void GetMpArticles(JObject data)
        {
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
                return;
            string query = CheckData.Check_String(data[KeyDefine.Query]);
            int pagecount = CheckData.Check_Int(data[KeyDefine.PageCount]);
            // A missing or zero page size becomes 20, which also keeps the page-count division
            // below from dividing by zero.
            pagecount = pagecount == 0 ? 20 : pagecount;
            // "begin" arrives as a 1-based page number, not an offset.
            int pageindex = CheckData.Check_Int(data["begin"]);
            string type = CheckData.Check_String(data["type"]);
            string filter = CheckData.Check_String(data["filter"]);
            JObject parameters = new JObject();
            // Converts the page number to a row offset: page 3 with 20 per page gives begin 40.
            parameters.Add("begin", ((pageindex - 1) * pagecount));
            parameters.Add("count", pagecount);
            parameters.Add(KeyDefine.Query, query);
            parameters.Add("token", token.token);
            parameters.Add("type", type);
            parameters.Add("filter", filter);
            string ret = _owner.WeChatProgramClientHttpRequest("api/mp/articles", parameters, "");
            // BeginInvoke needs a created handle, so a closed form drops the response instead of
            // posting to it.
            if (!_owner.IsHandleCreated || _owner.IsDisposed)
                return;
            _owner.BeginInvoke(new Action(() =>
            {
                JObject inputObj = this.ParseResponse(ret);
                bool result = CheckData.Check_Bool(inputObj["result"]);
                if (!result)
                    return;
                JObject obj = new JObject();
                int total = 0;
                int totalPage = 0;
                // If this yields null, results are sent as null with total and totalPage left at
                // 0.
                JObject dataObj = JsonConvert.DeserializeObject<JObject>(inputObj["data"].ToString());
                if (dataObj != null)
                {
                    total = CheckData.Check_Int(dataObj[KeyDefine.SearchTotal]);
                    // Rounds up so a partial last page counts: 45 results at 20 per page gives 3
                    // pages.
                    totalPage = (int)Math.Ceiling((double)((double)total / (double)pagecount));
                    obj.Add(KeyDefine.Results, dataObj["list"]);
                }
                else
                {
                    obj.Add(KeyDefine.Results, null);
                }
                obj.Add(KeyDefine.PageIndex, pageindex);
                obj.Add("totalPage", totalPage);
                obj.Add(KeyDefine.Total, total);
                // Echoes the caller's request so the page can tell which query this answers.
                obj.Add("param", data);
                _owner.Chromium.Browser.GetFrame("mainframe").ExecuteJavaScript(string.Concat("ShowMpArticles(", obj.ToString(), ")"));
            }));
        }
        public void QuerySeriesArticles(JObject data)
        {
            try
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null)
                    return;
                // Adds the token to the caller's own object; JObject.Add throws if "token" already
                // exists, and the catch below logs it.
                data.Add("token", token.token);
                string result = _owner.WeChatProgramClientHttpRequest("api/home/sample/0", data, "");
                if (_owner.IsHandleCreated && !_owner.IsDisposed)
                {
                    // Exceptions thrown inside this callback occur later on the UI thread, outside
                    // the surrounding try.
                    _owner.BeginInvoke(new Action(() =>
                    {
                        JObject inputObj = this.ParseResponse(result);
                        if (!CheckData.Check_Bool(inputObj["result"]))
                            return;
                        _owner.Chromium.Browser.GetFrame("mainframe").ExecuteJavaScript(string.Concat("MatchSeriesArticle(", inputObj["data"].ToString(), ")"));
                    }));
                }
            }
            catch (Exception ex) { LogHelper.Log("新的小程序.js报错1：" + ex.ToString()); }
        }
    }
}
