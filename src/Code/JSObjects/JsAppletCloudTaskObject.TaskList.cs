/*
 * Lets the embedded browser page list, remove and add cloud tasks. Each call gets an access token
 * from the settings cache, calling it again with true when the first call returns null. It then
 * sends a named request through mainform's HTTP helper and reports back by running a page function
 * in the Chromium view. Remove and add also drop a session-cached item keyed by the task id.
 * Callbacks that run after background work first check that the form still has a handle and is not
 * disposed, then marshal to the UI thread with BeginInvoke.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsAppletCloudTaskObject : JSObject
    {
        public void _GetList1()
        {
        }

        #region 读取数据
        /// <summary>
        /// 读取数量
        /// </summary>
        public void _GetAppletCloudTaskList(JObject data)
        {
            try
            {
                // The request runs on a thread-pool task, so the page's call returns immediately
                // and the result arrives later through GetListSuccess.
                Task.Factory.StartNew(() =>
                {
                    TokenItem tokenItem = SettingCacheManager.GetMPAccessToken();
                    if (tokenItem == null) tokenItem = SettingCacheManager.GetMPAccessToken(true);

                    //获取缓存后的页码
                    int pagecount = CheckData.Check_Int(data["pagecount"]);
                    // A page size of 0 falls back to 20, which also keeps the page-count division
                    // below from dividing by zero.
                    pagecount = pagecount == 0 ? 20 : pagecount;
                    // "start" holds a page number from the page, not a row offset. It is converted
                    // below: page 3 with 20 per page gives offset (3-1)*20 = 40.
                    int pageindex = CheckData.Check_Int(data["start"]);

                    // This token comes from the page's request data, separate from the cached
                    // token sent as "token".
                    string token = CheckData.Check_String(data["wc_mp_access_token"]);

                    JObject param = new JObject();
                    param.Add("start", (pageindex - 1) * pagecount);
                    param.Add("limit", pagecount);
                    param.Add("token", tokenItem.token);
                    param.Add("wc_mp_access_token", token);

                    string ret = mainform.WeChatProgramClientHttpRequest("QueryWxOpenCloudBaseTaskList", param, "");

                    // Once the form is closing there is no browser to call back, so the result is
                    // dropped.
                    if (!mainform.IsHandleCreated || mainform.IsDisposed) return;

                    mainform.BeginInvoke(new Action(() =>
                    {
                        JObject jObjectResult = ParseResult(ret);
                        bool code = CheckData.Check_Bool(jObjectResult["code"]);
                        // When the response code is false, GetListSuccess is never called, so the
                        // page gets no reply.
                        if (code == false) return;

                        JObject jsobj = new JObject();
                        int listCount = 0;
                        int pagenum = 0;
                        // "data" is re-parsed from its string form into a JObject before its
                        // fields are read.
                        JObject resultData = JsonConvert.DeserializeObject<JObject>(jObjectResult["data"].ToString());
                        if (resultData != null)
                        {
                            listCount = CheckData.Check_Int(resultData["dataCount"]);

                            // The total row count is rounded up to whole pages: 45 rows at 20 per
                            // page gives ceil(2.25) = 3.
                            pagenum = (int)Math.Ceiling((double)listCount / (double)pagecount);

                            jsobj.Add("list", resultData["rows"]);
                        }
                        else
                        {
                            jsobj.Add("list", (dynamic)null);
                        }
                        jsobj.Add("curpage", pageindex);
                        jsobj.Add("pagenum", pagenum);
                        jsobj.Add("count", listCount);
                        // The original request is echoed back so the page can match the reply to
                        // what it asked for.
                        jsobj.Add("wxopntask", data);
                        // The JSON is JavaScript-string-encoded because it is placed inside a
                        // single-quoted literal in the script.
                        var readingdata = mainform.Chromium.ExecuteJavascript("GetListSuccess('" + HttpUtility.JavaScriptStringEncode(jsobj?.ToString()) + "');");
                    }));
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("_GetAppletCloudTaskList1:" + e.ToString());
            }
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 删除数据
        /// </summary>
        public void _RemoveAppletCloudTaskData(JObject data)
        {
            try
            {
                TokenItem tokenItem = null;
                // With a window handle, the HTTP request runs on a background task and only the
                // page callback is marshalled to the UI thread. Without one, it runs on the caller's thread.
                if (mainform.IsHandleCreated)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // This try is the only one that catches errors raised inside the
                        // background task. The outer catch only sees errors from starting it.
                        try
                        {
                            tokenItem = SettingCacheManager.GetMPAccessToken();
                            if (tokenItem == null) tokenItem = SettingCacheManager.GetMPAccessToken(true);

                            JObject param = new JObject();
                            param.Add("token", tokenItem.token);
                            // The "item" object is sent as its JSON text rather than as a nested
                            // object.
                            param.Add("data", data["item"].ToString());
                            var ret = mainform.WeChatProgramClientHttpRequest("RemoveWxOpenTimingTask", param, "");
                            var cacheData = CheckData.Check_String(data["config"]["id"]);

                            // The cached item for config.id is removed whatever the server
                            // returned, because the response is not checked first.
                            SessionCacheManager.RemoveCacheModel<DummyCloudTaskItem>($"wcgzh_dummycloudtask_{cacheData}");

                            if (!mainform.IsHandleCreated || mainform.IsDisposed) return;

                            mainform.BeginInvoke(new Action(() =>
                            {
                                // The raw server response is passed to the page unparsed.
                                var retvalue = mainform.Chromium.ExecuteJavascript("RemoveListItemSuccess('" + HttpUtility.JavaScriptStringEncode(ret) + "');");
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("_RemoveAppletCloudTaskData:" + ex.ToString());
                        }
                    });

                }
                else
                {
                    tokenItem = SettingCacheManager.GetMPAccessToken();
                    if (tokenItem == null) tokenItem = SettingCacheManager.GetMPAccessToken(true);

                    JObject param = new JObject();
                    param.Add("token", tokenItem.token);
                    param.Add("data", data["item"].ToString());
                    var ret = mainform.WeChatProgramClientHttpRequest("RemoveWxOpenTimingTask", param, "");
                    var cacheData = CheckData.Check_String(data["config"]["id"]);

                    SessionCacheManager.RemoveCacheModel<DummyCloudTaskItem>($"wcgzh_dummycloudtask_{cacheData}");

                    // This branch calls the browser directly on the current thread, without
                    // BeginInvoke.
                    var retvalue = mainform.Chromium.ExecuteJavascript("RemoveListItemSuccess('" + HttpUtility.JavaScriptStringEncode(ret) + "');");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("_RemoveAppletCloudTaskData:" + e.ToString());
            }
        }

        #endregion

        #region 添加数据
        /// <summary>
        /// 添加数据
        /// </summary>
        public void _AddAppletCloudTask(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    TokenItem tokenItem = SettingCacheManager.GetMPAccessToken();
                    if (tokenItem == null) tokenItem = SettingCacheManager.GetMPAccessToken(true);

                    // JObject.Add throws if the page already sent a "token" key. The catch below
                    // logs that, and the page gets no callback.
                    data.Add("token", tokenItem.token);
                    string ret = mainform.WeChatProgramClientHttpRequest("AddWxOpenTimingTask", data, "");

                    if (!mainform.IsHandleCreated || mainform.IsDisposed) return;

                    mainform.BeginInvoke(new Action(() =>
                    {
                        var jsobj = ParseResult(ret);
                        bool code = CheckData.Check_Bool(jsobj["code"]);
                        if (code == false) return;

                        var cacheData = CheckData.Check_String(data["id"]);
                        // Unlike removal, the cached item is cleared only after a successful
                        // response, and its key comes from the top-level "id".
                        SessionCacheManager.RemoveCacheModel<DummyCloudTaskItem>($"wcgzh_dummycloudtask_{cacheData}");

                        // The task list is refreshed with the current client context before the
                        // success callback runs.
                        mainform.Chromium.ExecuteJavascript("RefreshAppletCloudTask('" + HttpUtility.JavaScriptStringEncode(ClientContext.GetCurrentValue()?.ToString()) + "')");
                        var retvalue = mainform.Chromium.ExecuteJavascript("AddCloudTaskSuccess('" + HttpUtility.JavaScriptStringEncode(jsobj?.ToString()) + "');");
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log("_AddAppletCloudTask:" + e.ToString());
                }
            });
        }
        #endregion
    }
}
