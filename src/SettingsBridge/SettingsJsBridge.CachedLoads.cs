/*
 * Two handlers answer page requests by running a script in the browser frame, fetching JSON
 * through frmSetting's WeChat_Token_WbHttpRequest, and sending it back to the page as a script
 * built from fixed fragments, the serialized data and the caller's data entry read through
 * I39m704EPVs(424520). Each keeps its own cache: mTcmlhHKtoQ for RequestPageData and a28ml3QC8qe
 * for RequestListData. A cache is read and written only when the request's Int and Long fields
 * both check as 0. Any exception is caught and logged rather than passed to the caller.
 */
using Chromium.WebBrowser;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code;
using WCClient.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SettingsBridge
{
    /// <summary>
    /// 网页中与之调用的方法
    /// </summary>
    internal partial class SettingsJsBridge : JSObject
    {
        /// <summary>
        /// Steps run in order: run the opening script, apply the refresh flag, serve from cache if
        /// possible, otherwise request, validate, maybe cache, then send the result to the page.
        /// </summary>
        private void RequestPageData(JObject data)
        {
            try
            {
                // This is the first step of the try block, so it also runs when the cache answers
                // the request.
                this.cqGmlQ9xE9S.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424350));

                // A true refresh flag empties the cache before the cache check, which forces a new
                // request.
                bool bRefresh = CheckData.Check_Bool(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424532)]);
                if (bRefresh)
                {
                    // sanmlUywkMP is cleared along with the page cache but is not read in this
                    // method.
                    this.sanmlUywkMP = null;
                    this.mTcmlhHKtoQ = null;
                }

                // The cache is used only when both fields are 0. For example, a request whose Int
                // field is 3 skips the cache even when it is filled.
                if (this.mTcmlhHKtoQ != null &&
                    CheckData.Check_Int(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424402)]) == 0 &&
                    CheckData.Check_Long(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424438)]) == 0)
                {
                    // The script is queued on the form's thread. The lambda reads mTcmlhHKtoQ when
                    // it runs, not when it is queued.
                    this.cqGmlQ9xE9S.BeginInvoke(new Action(() =>
                    {
                        this.cqGmlQ9xE9S.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(string.Concat(new string[] {
                        s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424550), JsonConvert.SerializeObject(this.mTcmlhHKtoQ, Formatting.None, Consts.DateTimeConverter), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(404250), data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424520)]?.ToString(), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526)
                    }));
                    }));
                    return;
                }

                // The whole request object is passed on unchanged, with an empty third argument.
                string result = ((frmSetting)this.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(153276), data, "");
                // A result equal to this fixed string ends the call with no script and no error
                // callback.
                if (string.Compare(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27596), result) == 0)
                    return;

                // Because of the "as" cast, a JSON array or scalar is treated like unparseable
                // text, and CiXmZtG3OK0 is queued.
                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                if (json == null)
                {
                    this.cqGmlQ9xE9S.BeginInvoke(new Action(this.CiXmZtG3OK0));
                    return;
                }

                bool bError = CheckData.Check_Bool(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27622)]);

                // This runs after the null check, so a form without a handle, or one that is
                // disposed, still gets the parse-failure callback but not the error callback.
                if (this.cqGmlQ9xE9S.IsHandleCreated == false ||
                    this.cqGmlQ9xE9S.IsDisposed)
                    return;

                if (bError)
                {
                    this.cqGmlQ9xE9S.BeginInvoke(new Action(this.oWkmZWquQyt));
                    return;
                }

                // The payload is the response's inner entry, parsed again. If that entry is
                // missing, ToString throws and the catch logs it.
                JObject dataJson = JsonConvert.DeserializeObject(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27676)].ToString()) as JObject;
                if (dataJson == null)
                    return;

                if (CheckData.Check_Int(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424402)]) == 0 &&
                    CheckData.Check_Long(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424438)]) == 0)
                {
                    // Only a response to a request with both fields at 0 is stored, which is the
                    // only case in which the cache is read. Other responses reach the page but
                    // leave the cache unchanged.
                    this.mTcmlhHKtoQ = dataJson;
                }

                // Unlike the cached path, this script runs directly on the calling thread, with no
                // BeginInvoke.
                this.cqGmlQ9xE9S.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(string.Concat(new string[] {
                s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424550), JsonConvert.SerializeObject(dataJson, Formatting.None, Consts.DateTimeConverter), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(404250), data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424520)]?.ToString(),
                s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526)
            }));
            }
            catch (Exception err)
            {
                // Failures go only to the log, so the page gets no script.
                LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(153718) + err.ToString());
            }
        }

        /// <summary>
        /// This mirrors RequestPageData but uses a28ml3QC8qe, different script fragments and
        /// callbacks, and a different request argument. It has no refresh flag, so a filled list
        /// cache is cleared only by code not shown here.
        /// </summary>
        private void RequestListData(JObject data)
        {
            try
            {
                this.cqGmlQ9xE9S.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424616));

                // The cache is used under the same rule, with both fields at 0.
                if (this.a28ml3QC8qe != null &&
                    CheckData.Check_Int(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424402)]) == 0 &&
                    CheckData.Check_Long(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424438)]) == 0)
                {
                    this.cqGmlQ9xE9S.BeginInvoke(new Action(() =>
                    {
                        this.cqGmlQ9xE9S.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(string.Concat(new string[] {
                        s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424662), JsonConvert.SerializeObject(this.a28ml3QC8qe, Formatting.None, Consts.DateTimeConverter), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(404250), data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424520)]?.ToString(), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526)
                    }));
                    }));
                    return;
                }

                // Only the first argument differs from the page request.
                string result = ((frmSetting)this.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(153234), data, "");
                if (string.Compare(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27596), result) == 0)
                    return;

                // A non-object or unparseable result queues evFmZCjhJhA.
                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                if (json == null)
                {
                    this.cqGmlQ9xE9S.BeginInvoke(new Action(this.evFmZCjhJhA));
                    return;
                }

                bool bError = CheckData.Check_Bool(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27622)]);

                // If the form has no handle or is disposed, the call stops before IsRmZ10870v is
                // queued.
                if (this.cqGmlQ9xE9S.IsHandleCreated == false ||
                    this.cqGmlQ9xE9S.IsDisposed)
                    return;

                if (bError)
                {
                    this.cqGmlQ9xE9S.BeginInvoke(new Action(this.IsRmZ10870v));
                    return;
                }

                JObject dataJson = JsonConvert.DeserializeObject(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27676)].ToString()) as JObject;
                if (dataJson == null)
                    return;

                if (CheckData.Check_Int(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424402)]) == 0 &&
                    CheckData.Check_Long(data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424438)]) == 0)
                {
                    // A new response replaces the cached list only under the same zero-field rule.
                    this.a28ml3QC8qe = dataJson;
                }

                this.cqGmlQ9xE9S.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(string.Concat(new string[] {
                s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424662), JsonConvert.SerializeObject(dataJson, Formatting.None, Consts.DateTimeConverter), s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(404250), data[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(424520)]?.ToString(),
                s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526)
            }));
            }
            catch (Exception err)
            {
                // The log prefix differs from the page handler's, so the log shows which handler
                // failed.
                LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(153794) + err.ToString());
            }
        }
    }
}
