/*
 * Three browser-callable handlers read a JSON object from the first argument and pass it to
 * PCAmKlyIuUb.VerifyDateTime, which can update XUAmKJH7qTG and B9mmK6R9faY through ref. Each then
 * copies the other keys into shared instance fields and starts a method with Action.BeginInvoke,
 * so the callback returns at once. BuildEvaluateReport reads XUAmKJH7qTG and B9mmK6R9faY, so it
 * relies on those values being set by an earlier verification. It totals evaluation counts by name
 * into a JObject and hands it to PCAmKlyIuUb's thread through Invoke. Each of the four methods
 * catches and logs its own exceptions under a distinct prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote;
using WCClient.Code.Models;
using WCClient.Code.Data.History;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// Unlike the other two handlers, this one also puts firstchatoid, firstchatgid and
        /// statustype into a new bkl object for each call instead of shared fields, then runs that
        /// object's gqm asynchronously.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleReportQuery(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // A call with no arguments, or with a null argument array, does nothing.
                if ((b.Arguments?.Length ?? 0) != 0)
                {
                    bkl state = new bkl();
                    state.gql = this;
                    // A malformed or non-object JSON argument throws here and ends in the catch,
                    // while the literal null gives a null JObject and a silent return.
                    Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                    if (jo == null)
                    {
                        return;
                    }
                    // When verification fails nothing below is assigned, so the shared fields keep
                    // the values from the previous call.
                    if (!PCAmKlyIuUb.VerifyDateTime(jo, ref XUAmKJH7qTG, ref B9mmK6R9faY))
                    {
                        return;
                    }
                    // A missing string key casts to null, but a missing or non-numeric "type"
                    // makes the int cast throw after the earlier fields have already been
                    // overwritten.
                    N9jmKATeMQf = (string)(jo["filter"]);
                    KpLmKS5uWN3 = (string)(jo["imgpath"]);
                    CeCmKMZ5xpq = (string)(jo["st"]);
                    AGLmKOfAIJJ = (string)(jo["et"]);
                    d1KmKjRxvPc = (string)(jo["filepath"]);
                    jOFmKvk67Xv = (int)(jo["type"]);
                    state.firstchatoid = (string)(jo["firstchatoid"]);
                    state.firstchatgid = (string)(jo["firstchatgid"]);
                    state.statustype = (string)(jo["statustype"]);
                    // The delegate runs on a thread-pool thread, so exceptions raised there are
                    // not caught by this handler's catch.
                    new Action(state.gqm).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                logger.Error("CreateResult-0" + ex.ToString());
            }
        }

        /// <summary>
        /// Parses and verifies the same way as HandleReportQuery, without the extra fields for each
        /// call, then starts GV3mKh8dxIa asynchronously.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleReportRequest(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if ((b.Arguments?.Length ?? 0) != 0)
                {
                    Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                    if (jo == null)
                    {
                        return;
                    }
                    if (!PCAmKlyIuUb.VerifyDateTime(jo, ref XUAmKJH7qTG, ref B9mmK6R9faY))
                    {
                        return;
                    }
                    N9jmKATeMQf = (string)(jo["filter"]);
                    KpLmKS5uWN3 = (string)(jo["imgpath"]);
                    CeCmKMZ5xpq = (string)(jo["st"]);
                    AGLmKOfAIJJ = (string)(jo["et"]);
                    d1KmKjRxvPc = (string)(jo["filepath"]);
                    jOFmKvk67Xv = (int)(jo["type"]);
                    new Action(GV3mKh8dxIa).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                logger.Error("CreateResult-1" + ex.ToString());
            }
        }

        /// <summary>
        /// Parses exactly as HandleReportRequest does, and differs only in the started method,
        /// ymlmKUx5qcq, and in the log prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleReportRefresh(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if ((b.Arguments?.Length ?? 0) != 0)
                {
                    Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(b.Arguments[0].ToString());
                    if (jo == null)
                    {
                        return;
                    }
                    if (!PCAmKlyIuUb.VerifyDateTime(jo, ref XUAmKJH7qTG, ref B9mmK6R9faY))
                    {
                        return;
                    }
                    N9jmKATeMQf = (string)(jo["filter"]);
                    KpLmKS5uWN3 = (string)(jo["imgpath"]);
                    CeCmKMZ5xpq = (string)(jo["st"]);
                    AGLmKOfAIJJ = (string)(jo["et"]);
                    d1KmKjRxvPc = (string)(jo["filepath"]);
                    jOFmKvk67Xv = (int)(jo["type"]);
                    new Action(ymlmKUx5qcq).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                logger.Error("CreateResult-2" + ex.ToString());
            }
        }

        /// <summary>
        /// Builds a payload with "names", "data" as name/value pairs, "total", and "list" holding
        /// the evaluation records with Percent filled in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildEvaluateReport()
        {
            try
            {
                bji state = new bji();
                state.gon = this;
                // The cache key evaluates to "dictionary_4", and the list it returns is passed
                // straight to StatisticEvaluate.
                List<DictionaryItem> dictionary = SettingCacheManager.GetCacheList<DictionaryItem>("dictionary_" + 4.ToString(), "");
                state.report = new JObject();
                JArray names = new JArray();
                JArray items = new JArray();
                JObject item = null;
                int total = 0;
                HSessionData sessionData = new HSessionData();
                List<StatisticEvaluate> list = sessionData.StatisticEvaluate(XUAmKJH7qTG, B9mmK6R9faY, dictionary, "");
                // A null or empty result still produces a report, with empty arrays and a total of
                // 0.
                if (list != null && list.Count > 0)
                {
                    foreach (StatisticEvaluate evaluate in list)
                    {
                        item = new JObject();
                        names.Add(evaluate.Name);
                        item.Add("name", evaluate.Name);
                        item.Add("value", evaluate.Count);
                        items.Add(item);
                        total += evaluate.Count;
                    }
                    // A second pass is needed because each percentage depends on the full total:
                    // for counts 3 and 1 the total is 4, giving "75.00%" and "25.00%".
                    foreach (StatisticEvaluate evaluate in list)
                    {
                        // When every count is 0, this skips a zero-by-zero division and reports
                        // "0%" instead.
                        if (total > 0)
                        {
                            evaluate.Percent = (Convert.ToDouble(evaluate.Count) / Convert.ToDouble(total) * 100d).ToString("0.00") + "%";
                        }
                        else
                        {
                            evaluate.Percent = "0%";
                        }
                    }
                }
                state.report.Add("names", names);
                state.report.Add("data", items);
                state.report.Add("total", total);
                // FromObject runs after the percent loop, so the serialized records include
                // Percent.
                state.report.Add("list", list == null ? null : JArray.FromObject(list));
                // Control.Invoke throws when the handle is missing or the control is disposed, so
                // in that case the finished report is dropped silently.
                if (!PCAmKlyIuUb.IsHandleCreated || PCAmKlyIuUb.IsDisposed)
                {
                    return;
                }
                // Invoke blocks the calling thread until state.goo has run on the thread that owns
                // PCAmKlyIuUb.
                PCAmKlyIuUb.Invoke(new Action(state.goo));
            }
            catch (Exception ex)
            {
                logger.Error("EvaluateReport-" + ex.ToString());
            }
        }
    }
}
