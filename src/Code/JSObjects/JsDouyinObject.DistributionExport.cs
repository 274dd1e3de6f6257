/*
 * Most of these handlers are called from page JavaScript through the Chromium V8 bridge. They read
 * the first argument, usually parse it as a JSON object, and store it in a per-call state object
 * that holds a back-reference to this instance. They then start that state's Run on a background
 * thread through Action.BeginInvoke, so the handler returns at once. The two export handlers first
 * show a save dialog on the calling thread and stop without starting work if it is not confirmed.
 * Two helpers turn distribution and flow-contribution lists into ModeOne rows with display names,
 * formatted numbers and percentage text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using StringTable = ResourceLookup.StringTable;
using static ResourceLookup.StringTable;


namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        /// <summary>
        /// Parses the request, asks for a target file, works out how many pages the export spans
        /// and hands all of it to ExportPagedDataState.Run; nothing happens without an argument or
        /// if the dialog is cancelled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportPagedData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The state is created before the argument check; owner lets Run call back into this
            // instance once it is on another thread.
            ExportPagedDataState state = new ExportPagedDataState();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            state.jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            SaveFileDialog dialog = new SaveFileDialog();
            ApplyDialogDefault(dialog, GetPagedExportDefault());
            ApplyDialogText(dialog, GetString(113394));
            // ShowDialog blocks until the user answers, and cancelling returns before any state
            // beyond the parsed JSON is filled in.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            state.filename = dialog.FileName;
            state.pagesize = TokenToInt(state.jobj[GetString(59376)]);
            int total = TokenToInt(state.jobj[GetString(113418)]);
            // Division is done in double so a partial last page counts, e.g. total 95 with
            // pagesize 20 gives 4.75, rounded up to 5 pages, where integer division would give 4.
            state.totalpage = (int)Math.Ceiling((double)total / (double)state.pagesize);
            // The log line reports the start as page 1 of totalpage before any background work
            // begins.
            WriteLog(string.Concat(GetTypeText(Type.GetTypeFromHandle(logTypeHandle)), GetString(19246)), string.Concat(GetString(113440), string.Format(GetPageFormat(), 1, state.totalpage), GetString(8526)));
            // The handler does not wait for Run; the asynchronous call is given no callback and
            // its result is never collected here.
            new Action(state.Run).BeginInvoke(null, null);
        }

        /// <summary>
        /// Same pattern as the export handlers without a dialog: the first argument is parsed as
        /// JSON and processed by ObjectRequest1State.Run in the background.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunObjectRequest1(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ObjectRequest1State state = new ObjectRequest1State();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            state.obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(state.Run).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunMethodRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            MethodRequestState state = new MethodRequestState();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            state.jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            // A default method value is set first and replaced only when the parsed object
            // contains the key.
            state.method = GetString(113362);
            if (state.jobj[GetString(113378)] != null)
            {
                state.method = TokenToString(state.jobj[GetString(113378)]);
            }
            new Action(state.Run).BeginInvoke(null, null);
        }

        /// <summary>
        /// Unlike the other handlers, this one runs even with no arguments, falling back to the
        /// default method; an argument is passed through ConvertArgument as raw text, not parsed as
        /// JSON.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunNamedMethodRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            NamedMethodRequestState state = new NamedMethodRequestState();
            state.owner = this;
            state.method = GetString(113362);
            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                state.method = ConvertArgument(e.Arguments[0].ToString());
            }
            new Action(state.Run).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunAppRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            AppRequestState state = new AppRequestState();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // The app id is the argument's plain text, with no JSON parsing.
            state.appid = e.Arguments[0].ToString();
            new Action(state.Run).BeginInvoke(null, null);
        }

        /// <summary>
        /// Builds one ModeOne per source item, in order. Names are mapped for two kinds and passed
        /// through otherwise; values are abbreviated above 1000 and shares are formatted as
        /// percentages. An empty list gives an empty result. Any exception is logged and the
        /// entries built so far are returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ModeOne> BuildDistributionItems(List<EveryDistributions> source, string kind)
        {
            List<ModeOne> result = new List<ModeOne>();
            ModeOne entry = null;
            EveryDistributions item = null;
            try
            {
                // The sum of all values is the denominator for every share except the last.
                double total = Enumerable.Sum(source, new Func<EveryDistributions, double>(Selectors.Instance.DistributionValue));
                int usedPercent = 0;
                for (int i = 0; i < source.Count; i++)
                {
                    item = source[i];
                    entry = new ModeOne();
                    // For this kind, four known item codes get fixed labels and anything else gets
                    // a shared fallback label; matching uses string.Compare, which is
                    // culture-sensitive.
                    if (kind == StringTable.Get(113484))
                    {
                        if (string.Compare(item.item, StringTable.Get(113538)) == 0)
                        {
                            entry.name = StringTable.Get(113548);
                        }
                        else if (string.Compare(item.item, StringTable.Get(113556)) == 0)
                        {
                            entry.name = StringTable.Get(113568);
                        }
                        else if (string.Compare(item.item, StringTable.Get(113576)) == 0)
                        {
                            entry.name = StringTable.Get(113590);
                        }
                        else if (string.Compare(item.item, StringTable.Get(113598)) == 0)
                        {
                            entry.name = StringTable.Get(113612);
                        }
                        else
                        {
                            entry.name = StringTable.Get(106894);
                        }
                    }
                    else if (kind == StringTable.Get(113620))
                    {
                        // This branch compares with ==, which is ordinal, and has two known codes
                        // plus a fallback.
                        if (item.item == StringTable.Get(3008))
                        {
                            entry.name = StringTable.Get(113664);
                        }
                        else if (item.item == StringTable.Get(86916))
                        {
                            entry.name = StringTable.Get(113670);
                        }
                        else
                        {
                            entry.name = StringTable.Get(113676);
                        }
                    }
                    else
                    {
                        entry.name = item.item;
                    }
                    // Large values are scaled by 10000 and rounded to one decimal with a suffix,
                    // e.g. 25400 becomes 2.54, rounded to 2.5; values up to 1000 stay as plain
                    // numbers.
                    if (item.value > 1000d)
                    {
                        entry.number = Math.Round(Convert.ToDecimal(item.value / 10000d), 1).ToString() + StringTable.Get(113684);
                    }
                    else
                    {
                        entry.number = item.value.ToString();
                    }
                    // The last entry takes whatever is left of 100 rather than its own share, so
                    // the displayed whole-number shares add up to 100; if earlier entries parse to
                    // 33 and 33, the last shows 34, and a single-item list shows 100.
                    if (i == source.Count - 1)
                    {
                        entry.percent = (100 - usedPercent).ToString() + StringTable.Get(84616);
                    }
                    else
                    {
                        entry.percent = (item.value / total).ToString(StringTable.Get(113690));
                        // The formatted share, with its suffix removed, is converted back to an
                        // int and added to the running total that the last entry subtracts from
                        // 100.
                        usedPercent += CheckData.Check_Int(entry.percent.Replace(StringTable.Get(84616), ""));
                    }
                    result.Add(entry);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the exception text instead of rethrown, so callers always
                // receive a list.
                LogHelper.Log(StringTable.Get(113698) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds one ModeOne per flow entry, where the percent is that entry's fans_sum over its
        /// own all_sum rather than a share of the list; an exception is logged and the partial list
        /// is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ModeOne> BuildFlowContributionItems(List<FlowContributions> source, string kind)
        {
            List<ModeOne> result = new List<ModeOne>();
            ModeOne entry = null;
            FlowContributions item = null;
            try
            {
                double total = Enumerable.Sum(source, new Func<FlowContributions, long>(Selectors.Instance.FlowValue));
                for (int i = 0; i < source.Count; i++)
                {
                    item = source[i];
                    entry = new ModeOne();
                    // For this kind, only four known flow codes get labels; any other flow leaves
                    // name at ModeOne's default.
                    if (kind == StringTable.Get(113752))
                    {
                        if (item.flow == StringTable.Get(113792))
                        {
                            entry.name = StringTable.Get(113800);
                        }
                        else if (item.flow == StringTable.Get(113808))
                        {
                            entry.name = StringTable.Get(113828);
                        }
                        else if (item.flow == StringTable.Get(113836))
                        {
                            entry.name = StringTable.Get(113862);
                        }
                        else if (item.flow == StringTable.Get(113870))
                        {
                            entry.name = StringTable.Get(113904);
                        }
                    }
                    else
                    {
                        entry.name = item.flow;
                    }
                    // An entry with all_sum below 1 gets a fixed placeholder instead of a ratio,
                    // which avoids dividing by zero.
                    if (!(item.all_sum < 1L))
                    {
                        // For example, fans_sum 30 and all_sum 120 give 0.25 before formatting.
                        entry.percent = ((double)item.fans_sum / (double)item.all_sum).ToString(StringTable.Get(113690));
                        // Here the suffix is stripped and left off, unlike in the distribution
                        // rows, where it is kept.
                        entry.percent = entry.percent.Replace(StringTable.Get(84616), "");
                    }
                    else
                    {
                        entry.percent = StringTable.Get(17908);
                    }
                    result.Add(entry);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringTable.Get(113912) + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Parses the first argument as JSON and runs ObjectRequest2State.Run in the background.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunObjectRequest2(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ObjectRequest2State state = new ObjectRequest2State();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            state.obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(state.Run).BeginInvoke(null, null);
        }

        /// <summary>
        /// Parses the first argument as JSON and runs ObjectRequest3State.Run in the background.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunObjectRequest3(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ObjectRequest3State state = new ObjectRequest3State();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            state.obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(state.Run).BeginInvoke(null, null);
        }

        /// <summary>
        /// Parses the first argument as JSON and runs ObjectRequest4State.Run in the background.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunObjectRequest4(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ObjectRequest4State state = new ObjectRequest4State();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            state.obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(state.Run).BeginInvoke(null, null);
        }

        /// <summary>
        /// Single export: the save dialog comes before the argument is parsed, so malformed JSON
        /// only throws after the user has picked a file and the start has been logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            ExportDataState state = new ExportDataState();
            state.owner = this;
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog();
            ApplyDialogDefault(dialog, GetExportDefault());
            ApplyDialogText(dialog, GetString(113966));
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            state.filename = dialog.FileName;
            // Logs the export start with descriptive text from GetExportInfo before the background
            // work is queued.
            WriteLog(string.Concat(GetTypeText(Type.GetTypeFromHandle(logTypeHandle)), GetString(19246)), string.Concat(GetString(113994), GetExportInfo(), GetString(8526)));
            state.obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(state.Run).BeginInvoke(null, null);
        }
    }
}
