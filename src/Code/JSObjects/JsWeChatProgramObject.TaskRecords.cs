/*
 * Two methods the page script can call forward requests through
 * aG4mTuub3dx.WeChatProgramClientHttpRequest on a pool thread and return the reply by running
 * script in a browser frame. Each one first gets a token from SettingCacheManager.GetMPAccessToken
 * and adds it to the request, and does nothing if no token comes back. Results go back to the
 * frame through aG4mTuub3dx.BeginInvoke, and only when the control's handle exists and it is not
 * disposed. Every key, endpoint, frame name and script prefix is a string looked up by number
 * through VMc3CXvF5HwBLPmW44ma.
 */
using Chromium;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Common.CookieHelper;
using WCClient.Code.Models;
using WCClient.Code.WinForms;
using WCClient.Controls;
using WCClient.Controls.WindowCommControls;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Returns the string that s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs gives for
        /// the numeric id.
        /// </summary>
        private static string VMc3CXvF5HwBLPmW44ma(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
            /// <summary>
        /// 调用小程序接口
        /// </summary>
        [JSMethod(InvokeMode.Asynchronous)]
        public void WeChatProgramClientHttpRequest(JToken JSData)
        {
            // The first element of the argument array must be a JSON object. The cast runs before
            // the task starts, so a failure here is not caught by the task's handler.
            JObject data = (JObject)JSData[0];
            // The work runs on a pool thread, so the call from the page returns at once and the
            // answer arrives later as a script call.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                    bool token_null = token == null ;
                    if (token_null)
                    {
                        // Without a token the page gets no callback and nothing is logged.
                        return;
                    }
                    // JObject.Add throws if the page already sent this key, and that exception is
                    // logged below.
                    data.Add((string)VMc3CXvF5HwBLPmW44ma(27540), token.token);
                    //调用封包的API
                    string result = aG4mTuub3dx.WeChatProgramClientHttpRequest((string)VMc3CXvF5HwBLPmW44ma(27578), data,"");
                    // BeginInvoke needs a created handle, so the reply is dropped if the control
                    // is not ready or is gone.
                    if (aG4mTuub3dx.IsHandleCreated && !aG4mTuub3dx.IsDisposed)
                    {
                        aG4mTuub3dx.BeginInvoke(new Action(() =>
                        {
                            if (aG4mTuub3dx.Chromium != null)
                            {
                                if (aG4mTuub3dx.Chromium.Browser != null)
                                {
                                    if (aG4mTuub3dx.Chromium.Browser.GetFrame((string)VMc3CXvF5HwBLPmW44ma(104456))!= null)
                                    {
                                        // The result goes through ToScriptArgument so it is
                                        // inserted as a JSON value, and the closing parenthesis
                                        // ends the call expression.
                                        aG4mTuub3dx.Chromium.Browser.GetFrame((string)VMc3CXvF5HwBLPmW44ma(104456)).ExecuteJavaScript((string)VMc3CXvF5HwBLPmW44ma(122226) + ToScriptArgument(result) + (string)")");
                                    }
                                }
                            }
                        }));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log((string)VMc3CXvF5HwBLPmW44ma(205984) + e.ToString());
                }
            });
        }


        /// <summary>
        /// 调用小程序接口,分页获取记录
        /// </summary>
        [JSMethod(InvokeMode.Asynchronous)]
        public void WeChatProgramClientGetTaskRecords(JToken JSData)
        {
            JObject data = (JObject)JSData[0];
            Task.Factory.StartNew(() =>
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                bool token_null = token == null;
                if (!token_null)
                {
                    string arg1 = CheckData.Check_String(data[(string)VMc3CXvF5HwBLPmW44ma(9410)]);
                    string arg2 = CheckData.Check_String(data[(string)VMc3CXvF5HwBLPmW44ma(392846)]);
                    int pagecount = CheckData.Check_Int(data[(string)VMc3CXvF5HwBLPmW44ma(204502)]);
                    // A missing or zero page size falls back to 20, which also keeps the page
                    // count below from dividing by zero.
                    pagecount = pagecount == 0 ? 20 : pagecount;//避免参数错误
                    int pageindex = CheckData.Check_Int(data[(string)VMc3CXvF5HwBLPmW44ma(117090)]);
                    string arg3 = CheckData.Check_String(data[(string)VMc3CXvF5HwBLPmW44ma(68308)]);
                    JObject postdata = new JObject();
                    // Turns the 1-based page index into a record offset. For example, pageindex 3
                    // with pagecount 20 sends 40.
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(117090),(pageindex-1)*pagecount);
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(2220), pagecount);
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(9410), arg1);
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(27540), token.token);
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(392846), arg2);
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(68308), arg3);
                    // Adds a timestamp two days before the local time now.
                    DateTime Date = DateTime.Now.AddDays(-2);
                    postdata.Add((string)VMc3CXvF5HwBLPmW44ma(210110), Date);
                    string ret = aG4mTuub3dx.WeChatProgramClientHttpRequest((string)VMc3CXvF5HwBLPmW44ma(203610), postdata,"");
                    if (aG4mTuub3dx.IsHandleCreated && !aG4mTuub3dx.IsDisposed)
                    {
                        aG4mTuub3dx.BeginInvoke(new Action(() =>
                        {
                            JObject temp = TvvmT5OCVVH(ret);
                            bool success = CheckData.Check_Bool(temp[(string)VMc3CXvF5HwBLPmW44ma(8476)]);
                            if (!success)
                            {
                                // If the reply does not report success, the page gets no callback.
                                return;
                            }
                            JObject data3 = new JObject();
                            int total = 0;
                            int pages = 0;
                            // The nested field is serialized to text and parsed again into its own
                            // JObject.
                            JObject data2 = JsonConvert.DeserializeObject<JObject>(temp[(string)VMc3CXvF5HwBLPmW44ma(27676)].ToString());
                            bool hasdata = (data2 != null);
                            if (hasdata)
                            {
                                total = CheckData.Check_Int(data2[(string)VMc3CXvF5HwBLPmW44ma(188806)]);
                                // For example, a total of 45 with a page size of 20 gives
                                // Math.Ceiling(2.25) = 3 pages. A total of 0 gives 0 pages.
                                pages =(int)Math.Ceiling((double)total/(double)pagecount);
                                data3.Add((string)VMc3CXvF5HwBLPmW44ma(69438), data2[(string)VMc3CXvF5HwBLPmW44ma(49732)]);
                            }
                            else
                            {
                                // The list key is still added with a null value, so the page sees
                                // the same keys in both cases.
                                data3.Add((string)VMc3CXvF5HwBLPmW44ma(69438), null);
                            }
                            data3.Add((string)VMc3CXvF5HwBLPmW44ma(161854), pageindex);
                            data3.Add((string)VMc3CXvF5HwBLPmW44ma(390020), pages);
                            data3.Add((string)VMc3CXvF5HwBLPmW44ma(187812), total);
                            // The original request object is sent back so the page can match the
                            // reply to the query that produced it.
                            data3.Add((string)VMc3CXvF5HwBLPmW44ma(390042), data);
                            aG4mTuub3dx.Chromium.Browser.GetFrame((string)VMc3CXvF5HwBLPmW44ma(19246)).ExecuteJavaScript((string)VMc3CXvF5HwBLPmW44ma(456106) + data3.ToString() + (string)")");
                        }));
                    }
                }
            });
        }

        /// <summary>
        /// 将接口返回内容转换为脚本参数(JSON 值)
        /// </summary>
        private static string ToScriptArgument(string text)
        {
            // For a null or empty result, only the prefix and the closing parenthesis reach the
            // script.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            try
            {
                // Valid JSON is written out again without indentation, so it is inserted into the
                // script on one line.
                return JToken.Parse(text).ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (JsonReaderException)
            {
                // Text that is not JSON becomes a quoted and escaped JSON string literal. For
                // example, abc becomes "abc".
                return JsonConvert.ToString(text);
            }
        }

    }
}
