/*
 * Fetches a page of WeChat works orders and loads or updates mini-program items, pushing each
 * result into the "gr2_app" frame of the embedded Chromium browser as a JavaScript call. Each HTTP
 * request runs on the caller's thread. GetWeiXinWorksOrder then parses and renders on a new worker
 * thread. LoadMPItems and SubmitMPItems marshal their results back to the form's UI thread through
 * BeginInvoke.
 */
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using Net.HtmlUI;
using WCClient.Code;
using System.Web;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 给JS调用的对象, 把浏览器同这个程序关联起来...
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
       
        public string GetWeiXinWorksOrder(int pageindex)
        {
            // The HTTP request blocks the caller. Only parsing and rendering move to the worker
            // thread, so JS gets the status string only after the request has finished.
            string ret = mainForm.WeChatProgramClientHttpGet("mp/worksorder", "pageindex=" + pageindex);
            int pagecount = WCClient.Code.Controls.TsmAppOrderForm.inspectCount;
            JObject data = new JObject();
            new Thread((ThreadStart)delegate
            {
                var de = ParseResponse(ret);
                // On failure nothing is pushed to the page, so it keeps only the returned status
                // text.
                if (!CheckData.Check_Bool(de["success"])) return;

                JObject content = new JObject();
                int total = 0;
                int count = 0;
                JObject actual = JsonConvert.DeserializeObject<JObject>(de["data"].ToString());
                if (actual != null)
                {
                    total = CheckData.Check_Int(actual["pagecount"]);
                    // Page count rounds up: 45 records with a page size of 20 gives ceil(2.25) =
                    // 3.
                    count = (int)Math.Ceiling(((double)total) / pagecount);
                    content.Add("message", actual["orders"]);
                }
                else
                {
                    content.Add("message", null);
                }

                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                content.Add("operators", operators == null ? null : JToken.FromObject(operators));
                content.Add("operatorID", Config.OperatorID);
                content.Add("pageindex", pageindex);
                // "total" carries the page count and "count" carries the raw pagecount value from
                // the server.
                content.Add("total", count);
                content.Add("count", total);
                content.Add("query", data);
                content.Add("pagesize", pagecount);

                // JsonConvert.ToString with a single quote turns the JSON text into an escaped
                // single-quoted JS string literal.
                mainForm.Chromium.Browser.GetFrame("gr2_app").ExecuteJavaScript($"setContent({JsonConvert.ToString(content.ToString(), '\'')});");
            })
            {
                Name = "加载微信流水线"
            }.Start();
            return "正在获取数据";
        }

        private void LoadMPItems(JObject data)
        {
            try
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null) return;

                // JObject.Add throws if "token" already exists in data, and the catch below then
                // logs the exception.
                data.Add("token", token.token);
                string result = mainForm.WeChatProgramClientHttpRequest("mp/list", data, "");
                // BeginInvoke needs a live window handle, so results for a closed form are
                // dropped.
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed) return;

                mainForm.BeginInvoke(new Action(() =>
                {
                    JObject json = ParseResponse(result);
                    if (!CheckData.Check_Bool(json["success"])) return;

                    // mpItems is assigned on the UI thread, before loadData runs.
                    mpItems = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(json["data"]));
                    mainForm.Chromium.Browser.GetFrame("gr2_app").ExecuteJavaScript("loadData(" + JsonConvert.ToString(json?.ToString() ?? string.Empty, '\'') + ");");
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log("获取小程序数据异常：" + e.ToString());
            }
        }

        private void SubmitMPItems(JObject data, Action<string> onResult)
        {
            try
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                // If no token is returned, or an exception is caught, onResult is never called.
                if (token == null) return;

                data.Add("token", token.token);
                string result = mainForm.WeChatProgramClientHttpRequest("mp/update", data, "");
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed) return;

                mainForm.BeginInvoke(new Action(() => onResult(result)));
            }
            catch (Exception e)
            {
                LogHelper.Log("提交小程序数据异常：" + e.ToString());
            }
        }

    }
}
