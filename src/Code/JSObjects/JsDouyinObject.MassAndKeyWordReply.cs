/*
 * Connects JavaScript calls from an embedded Chromium page to backend operations for Douyin mass
 * messages and keyword replies. Most handlers follow one path: read the first JS argument as a
 * JSON map of strings, queue work with BeginInvokeOnMainThread, call a method on Config.Do(), and
 * pass the result text to a page function named by e.Parameters[0]. The handlers share only this
 * instance and its Frame, and need no call order among them. ExportKeyWordReply instead branches
 * on a second parameter, either to queue an Excel export or to build a report file and navigate to
 * it. UploadImg posts an image with form fields and returns the data part of the JSON reply.
 */
using System;
using System.Collections.Generic;
using WCClient.Properties;
using WCClient.Code.Common;
using System.Windows.Forms;
using WCClient.Code.Models;
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using WCClient.Code.JSObjects;
using Chromium.Remote;
using Chromium.Remote.Event;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 抖音相关操作
    /// </summary>
    public partial class JsDouyinObject : JSObject
    {

        /// <summary>
        /// 上传图片拿图片ID
        /// </summary>
        /// <param name="img"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public JObject UploadImg(string img, Dictionary<string, string> dic)
        {
            // The image and form fields go out in one request, and the raw response text comes
            // back; a null or empty reply counts as a failed upload.
            var ret = HttpUtil.DoYinHttpRequest(Config.Url_Douyin_UploadImg, dic, img);
            if (!string.IsNullOrEmpty(ret))
            {
                var retobj = JsonConvert.DeserializeObject<JObject>(ret);
                // Only the data member is kept. It is turned back into text and parsed again, so
                // the caller gets a standalone JObject and not a token inside the full response.
                var data = JsonConvert.DeserializeObject<JObject>(retobj["data"].ToString());
                
                return data;
            }
            // Callers must handle null, which here means the request returned no text.
            return null;
        }

        /// <summary>
        /// 获取抖音群发送记录
        /// </summary>
        public void GetMassList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // With no arguments nothing is queued, so the page callback never fires; the page must
            // pass its filter object as the first argument.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // The argument must be a flat JSON object whose values are strings or plain values
                // such as numbers, for example {"page":"1"}. A nested object makes this conversion
                // throw before any main-thread work starts.
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                // Bundles this handler and the parsed map so the queued lambda can reach both.
                var parms = new
                {
                    curr = this,
                    dic = dic,
                };
                // The backend call and the reply run later on the main thread. This handler
                // returns to the V8 call at once, and the page gets its result only through the
                // callback.
                BeginInvokeOnMainThread((() =>
                {
                    string ret = Config.Do().GetDySendMasLogList(parms.dic);

                    // ret is spliced in unquoted, so the backend must return a valid JavaScript
                    // expression such as JSON. With callback onList and ret {"total":0}, the page
                    // runs onList({"total":0}).
                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }
        
        /// <summary>
        /// 获取抖音群发送明细
        /// </summary>
        public void GetMassDetails(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same flow as GetMassList, using the detail lookup.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic,
                };
                BeginInvokeOnMainThread((() =>
                {
                    string ret = Config.Do().GetDyMasDetails(parms.dic);

                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }

        /// <summary>
        /// 删除抖音群发记录
        /// </summary>
        public void DelMass(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same flow as GetMassList, using the delete call. No arguments means no delete and no
            // callback.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic,
                };
                BeginInvokeOnMainThread((() =>
                {
                    // ret is concatenated below, so its string form is what the page receives.
                    var ret = Config.Do().DelDymaslog(parms.dic);
                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }


        /// <summary>
        /// 取消抖音群发
        /// </summary>
        public void CancelMass(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same flow as GetMassList, using the cancel call.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {

                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic
                };
                BeginInvokeOnMainThread((() =>
                {
                    string ret = Config.Do().CancelDySendMasLog(parms.dic);
                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }


        /// <summary>
        /// 抖音新建群发
        /// </summary>
        public void AddMass(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same flow as GetMassList. The whole map from the page is handed to AddDyMasLog.
            if (e.Arguments!=null &&  e.Arguments.Length > 0)
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic
                };
                BeginInvokeOnMainThread((() =>
                {
                    string ret = Config.Do().AddDyMasLog(parms.dic);
                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }


        /// <summary>
        /// 导出关键词
        /// </summary>
        private void ExportKeyWordExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Arguments are ignored. The export is queued on the main thread and runs after this
            // method returns.
            BeginInvokeOnMainThread(new Action(DoExportKeyWordExcel));
        }

        private void ExportExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Like ExportKeyWordExcel, this ignores its arguments and only queues DoExportExcel.
            BeginInvokeOnMainThread(new Action(DoExportExcel));
        }

        /// <summary>
        /// 导出抖音关键词
        /// </summary>
        public void InitKeyWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            var parms = new
            {
                curr = this

            };
            BeginInvokeOnMainThread((() =>
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var arr = JsonConvert.DeserializeObject<List<MiniParamItem>>(e.Arguments[0].ToString());
                }
            }));
        }
        /// <summary>
        /// 导出抖音关键词
        /// </summary>
        private void ExportKeyWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // The same first argument is parsed twice, once as a raw JArray and once as typed
                // MiniParamItem entries, so it must be a JSON array. Both forms go to the report
                // generator.
                var arr = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                var parmlist = JsonConvert.DeserializeObject<List<MiniParamItem>>(e.Arguments[0].ToString());

                // Both parses above run outside the try block, so malformed input throws to the
                // caller and never reaches the exception callback.
                BeginInvokeOnMainThread((() =>
                {
                    try
                    {
                        // The second parameter picks the action: 导出 (export) or 打开 (open). Any
                        // other value does nothing and sends no reply.
                        switch (GetParameters(1).ToString())
                        {
                            case "导出":
                                // This queues DoExportKeyWordExcel as a further main-thread
                                // action, so the export starts only after this lambda ends. arr
                                // and parmlist play no part in it.
                                ExportKeyWordExcel(sender, e);
                                break;
                            case "打开":
                                var file = DouYinKeyWordReportHelper.GenerateKeyWord(arr, parmlist);
                                DoJump(Config.Url_DouYinKeyWords_Check + "?path=" + file);
                                break;
                            default:
                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        // The action name and the exception text are both JSON-serialized, so they
                        // reach the shared exception callback as quoted JavaScript strings.
                        Frame.ExecuteJavaScript($"{WxStaticVariable.ExceptionCallBack}({JsonConvert.SerializeObject(GetParameters(1).ToString())},{JsonConvert.SerializeObject(ex.ToString())})", "", 0);
                    }
                }));
            }
        }

        /// <summary>
        /// 获取抖音回复关键词
        /// </summary>
        public void GetKeyWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same flow as GetMassList, fetching keyword replies for the given filters.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic
                };
                BeginInvokeOnMainThread((() =>
                {
                    var ret = Config.Do().DouyinKeyWordReply(parms.dic);

                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }

        /// <summary>
        /// 获取抖音所有回复关键词
        /// </summary>
        public void GetKeyAllWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same flow as GetKeyWordReply, using the call that returns all keyword replies.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic
                };
                BeginInvokeOnMainThread((() =>
                {
                    string ret = Config.Do().DouyinKeyAllWordReply(parms.dic);
                    parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                }));
            }
        }


        /// <summary>
        /// 新建抖音关键词
        /// </summary>
        public void AddKeyWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            // Same flow as GetMassList. The map is passed whole to DouyinAddWordReply, and its
            // reply goes to the page callback.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {

                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

                var parms = new
                {
                    curr = this,
                    dic = dic
                };
                BeginInvokeOnMainThread((() =>
                {
                    {
                        string ret = Config.Do().DouyinAddWordReply(parms.dic);

                        parms.curr.Frame.ExecuteJavaScript(e.Parameters[0] + "(" + ret + ")", "", 0);
                    }
                }));
            }
        }
    }
}
