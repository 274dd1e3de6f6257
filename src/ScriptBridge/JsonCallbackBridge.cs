/*
 * Handles calls made from page script into the host application. Most handlers read the first
 * script argument as JSON text, parse it into a Json.NET JObject, and, when that yields an object,
 * point Browser at a fixed address chosen by the handler rather than by the JSON. The URL
 * assignment is queued with delegate BeginInvoke, so the script callback returns before navigation
 * starts. Failures are swallowed and written through WriteLog, using one string-table prefix for
 * the reading and parsing stage and a different one for the navigation stage. Two handlers skip
 * the argument-count check, and one skips both the check and the parse.
 */
using System;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using static ResourceLookup.StringTable;

namespace ScriptBridge
{
    partial class JsonCallbackBridge : JSObject
    {
       
        /// <summary>
        /// 跳转案件总览
        /// </summary>
        void OnLoadRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            // The outer try only sees failures on the calling thread, which means reading and
            // parsing the argument. Anything thrown later inside the queued lambda runs on another
            // thread and never reaches this catch.
            try
            {
                // With a null or empty argument array the handler returns without navigating and
                // without logging.
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // Parsing example: the text {} gives an empty, non-null JObject, so navigation
                    // goes ahead. The text null gives null, so the call ends silently. Malformed
                    // text, or JSON that is not an object such as [1], throws and is logged by the
                    // outer catch.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    // Navigation is stopped only by a null parse result. The fields of the object
                    // are never consulted.
                    if (data != null )
                    {
                        // BeginInvoke queues the lambda on a thread-pool thread and returns at
                        // once, so the script callback is not held up by navigation. No callback
                        // or EndInvoke is attached, which is why the lambda catches and logs its
                        // own errors.
                        new Action(() =>
                        {
                            try
                            {
                                // The destination is a fixed literal passed through
                                // UrlHelper.Format, and the result is assigned to Browser.Url on
                                // the worker thread.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//anjian/allinq.shtml");
                            }
                            catch (Exception e)
                            {
                               // This inner catch uses a different string-table entry from the
                               // outer one. A log line from this handler therefore shows whether
                               // the failure came from navigating or from reading the argument.
                               WriteLog(GetString(152892) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception text is appended to the looked-up prefix and then swallowed, so
                // the handler always returns normally to the script side.
                WriteLog(GetString(152818) + e.ToString());
            }
        }
        /// <summary>
        /// 调转积木版本
        /// </summary>
        void OnSaveRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // The gate is the same as in the first handler: at least one argument, parsed
                    // into a non-null JObject.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // The query string is part of the fixed literal. Nothing from the
                                // incoming JSON is added to it.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//webapp/prod/#/casePerception?extension=2&caseType=3&fromSource=pc&chooseIndex=0");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153058) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                // This prefix is the same entry used by the previous handler's outer catch, so the
                // prefix alone doesn't tell which of the two handlers failed.
                WriteLog(GetString(152818) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转案件管理
        /// </summary>
        void OnRefreshRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // Only the first argument is read; any further arguments are ignored.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // This assignment runs after the handler has already returned, so
                                // script code cannot rely on the new page being loaded when its
                                // call completes.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//anjian/index.shtml");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153176) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(152892) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转案件详情
        /// </summary>
        void OnCloseRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // A parse exception here skips the BeginInvoke entirely, so no navigation is
                    // queued for bad input.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // The destination is one fixed page. Reaching a different record
                                // means changing this literal.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//anjian/44932b9a-0d14-4a56-bcb4-23fc9a3ffdde.shtml");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153232) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(152976) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转合同管理
        /// </summary>
        void OnReloadRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // The parse result is typed dynamic, but only its null check is used before
                    // navigating.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // Failures while assigning this URL are logged with the entry in
                                // the inner catch below, not with the outer entry.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//agreement/elecIndex.shtml");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153292) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(153052) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转签署文件
        /// </summary>
        void OnFocusRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // The argument text is produced by ToString on the first script value, and it
                    // must be JSON object text for the parse to succeed.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // Each call queues its own delegate, so rapid repeated calls can
                                // leave several assignments pending. The last one to run decides
                                // the final page.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//agreement/index.shtml");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153192) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(153120) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转待办
        /// </summary>
        void OnZoomRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // Parsing is done synchronously on the callback thread before anything is
                    // queued.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // The assignment sits inside its own try because an exception from
                                // a BeginInvoke delegate without EndInvoke would otherwise not be
                                // logged.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//backlog/index.shtml");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153304) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(153188) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转人物地点
        /// </summary>
        void OnScrollRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // The fragment after # is part of the fixed address passed to
                                // UrlHelper.Format.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//maj/#/personalTime");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(188284) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(153250) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转全部法律法规
        /// </summary>
        void OnResizeRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments != null && b.Arguments.Length > 0)
                {
                    string jsonString = b.Arguments[0].ToString();
                    // An input such as {"x":1} navigates exactly like {}, because only the
                    // non-null result is checked.
                    dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                    if (data != null)
                    {
                        new Action(() =>
                        {
                            try
                            {
                                // The query value type=1 is fixed here and is not taken from the
                                // script argument.
                                this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn//law/?type=1");
                            }
                            catch (Exception e)
                            {
                                WriteLog(GetString(153352) + e.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(153326) + e.ToString());
            }
        }
        /// <summary>
        /// 案例中心跳转
        /// </summary>
        void OnNavigateRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // Unlike the other handlers, this one neither checks nor parses any argument, so
                // every call queues navigation.
                new Action(() =>
                {
                    // The outer try covers only queuing the delegate. This assignment runs later
                    // on the worker thread, outside that try.
                    this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn/law/index.shtml");
                }).BeginInvoke(null, null);
            }
            catch (Exception e)
            {
                WriteLog(GetString(153398) + e.ToString());
            }
        }
        /// <summary>
        /// 调转积木尽调
        /// </summary>
        void OnHideRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // No argument check comes before this index. A null array throws
                // NullReferenceException and an empty one throws IndexOutOfRangeException, and the
                // outer catch logs either without navigating.
                string jsonString = b.Arguments[0].ToString();
                dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                if (data != null)
                {
                    new Action(() =>
                    {
                        try
                        {
                            this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn/webapp/prod/#/dueList");
                        }
                        catch (Exception e)
                        {
                            WriteLog(GetString(153558) + e.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(153472) + e.ToString());
            }
        }
        /// <summary>
        /// 跳转积木生态
        /// </summary>
        void OnShowRequested(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // As in the previous handler, a missing first argument shows up as a logged
                // exception rather than as a silent return.
                string jsonString = b.Arguments[0].ToString();
                dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonString);

                if (data != null)
                {
                    new Action(() =>
                    {
                        try
                        {
                            // Navigation here happens only after the first argument has parsed to
                            // a non-null object.
                            this.Browser.Url = UrlHelper.Format("https://www.ivlaw.cn/webapp/prod/#/dueList");
                        }
                        catch (Exception e)
                        {
                            WriteLog(GetString(153618) + e.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                // This entry covers three cases together: a missing argument, malformed JSON and
                // non-object JSON.
                WriteLog(GetString(153530) + e.ToString());
            }
        }
    }
}
