/*
 * Fetches one page from the Douyin web favorite endpoint using paging values and a signature
 * supplied by the page script, then reports the result back to the embedded Chromium page. The
 * request goes through gCOmqM7ZSS7.DoYinHttpRequest, and PtcmQtIu73K converts the returned items.
 * The page callback douyinHistoryPage.uploadList is then run on the UI thread through BeginInvoke.
 * It receives either the reshaped object or 'error'.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        private void GetHomeDouyinVideo(JObject jobj)
        {
            // Reassigning this at the success branch compiles because an anonymous type with the
            // same member name and type is the same type.
            var def = new
            {
                success = false
            };
            try
            {
                var data = new Dictionary<string, string>();
                // If any of these keys is missing, the indexer returns null and ToString throws.
                // The catch then logs it and the page gets no callback.
                data.Add("__a_bogus", jobj["__a_bogus"].ToString());
                data.Add("count", jobj["count"].ToString());
                data.Add("max_cursor", jobj["max_cursor"].ToString());
                data.Add("min_cursor", jobj["min_cursor"].ToString());

                var json = gCOmqM7ZSS7.DoYinHttpRequest("/aweme/v1/web/aweme/favorite/", data, "");
                var ret = new JObject();
                // An empty response leaves def false, so the page still receives 'error'.
                if (string.IsNullOrEmpty(json) == false)
                {
                    var jobj_r = JsonConvert.DeserializeObject<JObject>(json);
                    if (CheckData.Check_Bool(jobj_r["aweme_list"]) == false)
                    {
                        // aweme_list is re-parsed from its text, so it must hold an object with
                        // aweme_item, count and max_cursor.
                        var data2 = JsonConvert.DeserializeObject<JObject>(jobj_r["aweme_list"].ToString());
                        var list_obj = PtcmQtIu73K(data2["aweme_item"].ToString());
                        ret.Add("count", data2["count"]);
                        ret.Add("max_cursor", data2["max_cursor"]);
                        // An empty or null converted list is sent as JSON null, not [].
                        ret.Add("list", list_obj == null || list_obj.Count == 0 ? null : JToken.FromObject(list_obj));
                        def = new
                        {
                            success = true
                        };
                    }
                    else
                    {
                        LogHelper.Log("抖音视频访问错误：" + json);
                    }
                }
                // BeginInvoke needs a live window handle, so a closed or unready control silently
                // drops the result.
                if (gCOmqM7ZSS7.IsHandleCreated && gCOmqM7ZSS7.IsDisposed == false)
                {
                    gCOmqM7ZSS7.BeginInvoke(new Action(() =>
                    {
                        if (def.success == false)
                        {
                            gCOmqM7ZSS7.Chromium.ExecuteJavascript("douyinHistoryPage.uploadList(" + "'error'" + ",1)");
                        }
                        else
                        {
                            var js = gCOmqM7ZSS7.Chromium.Browser.GetFrame("");
                            // JObject.ToString emits JSON text, which the script reads directly as
                            // an object literal.
                            js.ExecuteJavaScript("douyinHistoryPage.uploadList(" + ret?.ToString() + ",1)");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("抖音视频获取错误：" + ex.ToString());
            }
        }
    }
}
