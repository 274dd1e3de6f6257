/*
 * Asks the server for a session's state or block state with an HTTP GET, then writes the answer
 * into the cached SessionItem for that visitor. On the UI thread it runs page JavaScript to report
 * a failed check. Both check methods follow the same steps: build the parameters, call
 * RequestCommon.HttpGetData, parse the JSON, update the SessionCacheManager entry, then marshal
 * the outcome to the UI with BeginInvoke. The URL comes from Config.ServerURL and
 * Config.AccountID.
 */
using System;
using System.Collections.Generic;

using WCClient.Code;
using Net.HtmlUI;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 检查会话状态
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="session"></param>
        private void CheckSessionState(string visitorid, SessionItem session)
        {
            // The request carries session.visitorid, while the cache key below is built from the
            // visitorid argument.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("str_8570", session.sessionid.ToString());
            parameters.Add("str_8504", session.visitorid);
            // DateTime.Now.Ticks is appended, so each call produces a different URL.
            string url = Config.ServerURL + "str_89084" + Config.AccountID + "str_10704" + DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, "str_382126", parameters);
            bool success = false;
            JObject json = null;
            // The result is parsed only when it differs from the fixed string; otherwise success
            // stays false and the failure script runs.
            if (string.Compare("str_27406", result) != 0)
            {
                json = JsonConvert.DeserializeObject(result) as JObject;
                // When this flag reads false, the check counts as a success and the cached entry
                // is reset: one field is set to 0 and the other to DateTime.MinValue.
                if (!CheckData.Check_Bool(json["str_27432"]))
                {
                    success = true;
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>()
                    {
                        { "str_24194", 0 },
                        { "str_24208", DateTime.MinValue }
                    }, "str_8544" + visitorid + "str_584");
                }
            }

            // BeginInvoke needs a window handle, so the UI step is skipped before the handle
            // exists or after disposal.
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            // BeginInvoke queues the lambda on the UI thread and returns without waiting; the
            // lambda uses the success value captured here.
            this.BeginInvoke(new Action(() =>
            {
                if (!success)
                {
                    this.ExecuteJavascript("str_21212" + ScriptTexts.GetCheckText() + "str_8428");
                }
            }));
        }

        /// <summary>
        /// 检查会话封禁状态
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="expirekind"></param>
        /// <param name="session"></param>
        private void CheckSessionBlockState(string visitorid, int expirekind, SessionItem session)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("str_8570", session.sessionid.ToString());
            parameters.Add("str_8504", session.visitorid);
            // expirekind is sent as its decimal text, for example 3 becomes "3".
            parameters.Add("str_109174", expirekind.ToString());
            string url = Config.ServerURL + "str_89084" + Config.AccountID + "str_10704" + DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, "str_382166", parameters);
            bool success = false;
            JObject json = null;
            if (string.Compare("str_27406", result) != 0)
            {
                json = JsonConvert.DeserializeObject(result) as JObject;
                if (!CheckData.Check_Bool(json["str_27432"]))
                {
                    success = true;
                    // The cache changes only when this field exists and deserializes to a non-null
                    // BlockStatusMsg; success is already true either way.
                    if (json["str_27486"] != null)
                    {
                        BlockStatusMsg blockStatus = JsonConvert.DeserializeObject<BlockStatusMsg>(json["str_27486"].ToString());
                        if (blockStatus != null)
                        {
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>()
                            {
                                { "str_24194", blockStatus.status },
                                { "str_24208", blockStatus.blocktime }
                            }, "str_8544" + visitorid + "str_584");
                        }
                    }
                }
            }

            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }

            // The outcome is passed to ShowBlockStateResult, which runs on the UI thread.
            this.BeginInvoke(new Action(() => this.ShowBlockStateResult(success)));
        }

        /// <summary>
        /// 检查失败时提示
        /// </summary>
        /// <param name="success"></param>
        private void ShowSessionCheckResult(bool success)
        {
            // Nothing runs when the check succeeded.
            if (!success)
            {
                this.ExecuteJavascript("str_21212" + ScriptTexts.GetSessionText() + "str_8428");
            }
        }

        /// <summary>
        /// 在页面框架中执行访客脚本
        /// </summary>
        /// <param name="visitorid"></param>
        private void ExecuteVisitorFrameScript(string visitorid)
        {
            // visitorid is joined into the script text as it stands.
            this.Chromium.Browser.GetFrame("str_19158").ExecuteJavaScript("str_382074" + visitorid + "str_8428");
        }
    }
}
