/*
 * Runs two mini-program server requests on thread-pool tasks, so each caller returns at once. Each
 * reads a cached access token, posts a JSON body through hf.WeChatProgramClientHttpRequest, then
 * uses BeginInvoke to hand the response back to page JavaScript or to ShowAllBrands. No request is
 * sent when no token is available. EncodeAutoCommitJsLiteral makes the auto-commit response fit
 * inside a double-quoted script literal.
 */
using System;
using System.Linq;
using Chromium.Remote;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using System.Windows.Forms;
using WCClient.Code.Common;
using Chromium;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信公众平台
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
        //**
        // * 请求小程序自动提交服务器关系
        // */
        public void RequestAutoCommitToServer() 
        {
            // Built before the task starts; the lambda captures it and fills in the token.
            var data = new JObject();
            Task.Run(() => {
                try
                {
                    var token = SettingCacheManager.GetMPAccessToken(true);
                    var result = "";
                    if (token != null)
                    {
                        data.Add("access_token", (JToken)token.token);
                    }
                    else
                    {
                        // With no token, the task ends quietly: no request is sent and no script
                        // runs.
                        return;
                    }
                    // The call blocks, but only on the background task.
                    result = hf.WeChatProgramClientHttpRequest("/cgi-bin/wxopen/autocommitretrieve", data, "");
                    // BeginInvoke needs a live handle. This check skips the UI update once hf is
                    // disposed or its handle is not yet created.
                    if (this.hf.IsHandleCreated && !this.hf.IsDisposed)
                    {
                        this.hf.BeginInvoke(new Action(() => {
                            // Parsing happens on the UI thread, and scripts run only when the
                            // response's "result" field checks as true.
                            JObject result_json = this.TryParseStringToJsonObject(result);
                            if (CheckData.Check_Bool(result_json["result"]))
                            {
                                // The callback is invoked with an empty string first, and then the
                                // "data" payload is sent to the frame named "main" as an escaped
                                // string.
                                this.hf.Chromium.ExecuteJavascript(string.Concat("try{xxxxp", JsHelper.GetCallbackName(), "@\"\")}catch(e){}"));
                                this.hf.Chromium.Browser.GetFrame("main").ExecuteJavaScript(string.Concat("try{xxxxpeWJsV2ViIU1hbkdlbk9ubGluZVN0dXR1cyEw@\"", EncodeAutoCommitJsLiteral(result_json["data"].ToString()), "\",\"true\")}catch(e){}"));
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and the page gets no callback.
                    LogHelper.Log("==WCJSF2==\r\n" + ex.ToString());
                }
            });
        }

        private static string EncodeAutoCommitJsLiteral(string value)
        {
            // JsonConvert.ToString returns a JSON string literal including its surrounding quotes.
            // A null value becomes an empty literal.
            string quoted = JsonConvert.ToString(value ?? "");
            // Removing the first and last character keeps only the escaped body. For example, a"b
            // becomes "a\"b" and then a\"b, which is ready to place between quotes.
            return quoted.Substring(1, quoted.Length - 2);
        }

        public void RequestAllBrands(JObject data) 
        {
            // All of the work below runs on a background task.
            Task.Run(()=> {
                this.hf.Chromium.Browser.GetFrame("main").ExecuteJavaScript("try{xxxxpBWhKhJ8YorozIEPX9X//@\"\",true){}catch(e){}");
                var token = SettingCacheManager.GetMPAccessToken(true);
                if (token == null)
                {
                    return;
                }
                string filter1 = CheckData.Check_String(data["filter1"]);
                string filter2 = CheckData.Check_String(data["filter2"]);
                int pagecount = CheckData.Check_Int(data["pagecount"]);
                // A missing or zero page size falls back to 20.
                pagecount = pagecount == 0 ? 20 : pagecount;
                int pageindex = CheckData.Check_Int(data["offset"]);
                string filter3 = CheckData.Check_String(data["filter3"]);
                string filter4 = CheckData.Check_String(data["filter4"]);
                string filter5 = CheckData.Check_String(data["filter5"]);
                string filter6 = CheckData.Check_String(data["filter6"]);
                string filter7 = CheckData.Check_String(data["filter7"]);
                string filter8 = CheckData.Check_String(data["filter8"]);
                string filter9 = CheckData.Check_String(data["filter9"]);
                string filter10 = CheckData.Check_String(data["filter10"]);
                string filter11 = CheckData.Check_String(data["filter11"]);
                string filter12 = CheckData.Check_String(data["filter12"]);

                var request_data = new JObject();
                // The offset is treated as a 1-based page number. For example, offset 3 with
                // pagecount 20 gives (3-1)*20 = 40.
                request_data.Add("offset", (JToken)((pageindex - 1) * pagecount));
                request_data.Add("Rlimit", (JToken)pagecount);
                request_data.Add("filter1", (JToken)filter1);
                request_data.Add("access_token", (JToken)token.token);
                request_data.Add("filter2", (JToken)filter2);
                request_data.Add("filter3", (JToken)filter3);
                request_data.Add("filter4", (JToken)filter4);
                request_data.Add("filter5", (JToken)filter5);
                request_data.Add("filter6", (JToken)filter6);
                request_data.Add("filter7", (JToken)filter7);
                request_data.Add("filter8", (JToken)filter8);
                request_data.Add("filter9", (JToken)filter9);
                request_data.Add("filter10", (JToken)filter10);
                request_data.Add("filter11", (JToken)filter11);
                request_data.Add("filter12", (JToken)filter12);

                // The raw reply, together with the page values, goes to ShowAllBrands on the UI
                // thread.
                string ret = hf.WeChatProgramClientHttpRequest("/cgi-bin/template/category/all", request_data, "");
                if (this.hf.IsHandleCreated && !this.hf.IsDisposed)
                {
                    this.hf.BeginInvoke(new Action(() => {
                        ShowAllBrands(ret, pageindex, pagecount);
                    }));
                }
            });
        }
    }
}
