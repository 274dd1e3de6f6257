/*
 * Gathers the small static accessors the report code uses for statistics rows, operators, Json.NET
 * objects and WinForms controls, along with the state objects its predicates and callbacks
 * capture. Service statistics come from HSessionData and transfer statistics from HMessageData as
 * plain objects. Per-row counts, spans and rate strings are then read and written through the
 * ReportHelpers getter/setter pairs, and values go into a JObject through ToToken and AddToReport.
 * WorkloadReportState sends a finished report to the host form's Chromium browser as a script. The
 * matcher classes each keep one captured value and expose a predicate over SimpleOperatorItem.
 */
namespace WCClient.Code.JSObjects
{
    using Chromium.WebBrowser;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using WCClient.Code.Common;
    using WCClient.Code.Data.History;
    using WCClient.Code.Models;

    public partial class JsReportObject : JSObject
    {
        private sealed partial class ReportHelpers
        {
            /// <summary>
            /// Every helper is marked NoInlining, so the JIT keeps each one as a real call rather
            /// than folding the field access into the caller. These four read the busy, hide, leave
            /// and total spans of a service row as doubles.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetBusySpan(StatisticsServiceItem item) => 
                item.busyspan;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetHideSpan(StatisticsServiceItem item) => 
                item.hidespan;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetLeaveSpan(StatisticsServiceItem item) => 
                item.leavespan;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetSumSpan(StatisticsServiceItem item) => 
                item.sumspan;

            /// <summary>
            /// Reads sumspan from a workload row, which is a different type from the service row
            /// read by GetSumSpan, so the two must not be swapped.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetWorkloadSumSpan(StatisticsWorkloadItem item) => 
                item.sumspan;

            /// <summary>
            /// Operator id and group id are longs, the same type the matcher classes below compare
            /// against after converting their captured strings.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetOperatorId(SimpleOperatorItem op) => 
                op.operatorid;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetOperatorGroupId(SimpleOperatorItem op) => 
                op.groupid;

            /// <summary>
            /// Overwrites the group id on a service row, so a row can be attached to whatever group
            /// the caller resolved for its operator.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetGroupId(StatisticsServiceItem item, long value) => 
                item.groupid = value;

            /// <summary>
            /// Returns the session store's result typed only as object, so the caller has to cast
            /// it to the list type it expects before iterating.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetServiceStatisticsList(HSessionData service, DateTime begin, DateTime end, string first, string second) => 
                service.GetServiceStatisticsList(begin, end, first, second);

            /// <summary>
            /// From here the int counters (chat, invalid, general, good, best and the others below)
            /// come in get/set pairs, so a caller can read a row's value, add another row's value
            /// and write the total back.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetChatCount(StatisticsServiceItem item) => 
                item.chatcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetChatCount(StatisticsServiceItem item, int value) => 
                item.chatcount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetInvalidCount(StatisticsServiceItem item) => 
                item.invalidcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetInvalidCount(StatisticsServiceItem item, int value) => 
                item.invalidcount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetGeneralCount(StatisticsServiceItem item) => 
                item.generalcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetGeneralCount(StatisticsServiceItem item, int value) => 
                item.generalcount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetGoodCount(StatisticsServiceItem item) => 
                item.goodcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetGoodCount(StatisticsServiceItem item, int value) => 
                item.goodcount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetBestCount(StatisticsServiceItem item) => 
                item.bestcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetBestCount(StatisticsServiceItem item, int value) => 
                item.bestcount = value;

            /// <summary>
            /// Average reply time and average span are doubles, while responsetime below is an int,
            /// so mixing them in arithmetic needs the right conversions.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetAvgRpTime(StatisticsServiceItem item) => 
                item.avgrptime;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetAvgRpTime(StatisticsServiceItem item, double value) => 
                item.avgrptime = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double GetAvgSpan(StatisticsServiceItem item) => 
                item.avgspan;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetAvgSpan(StatisticsServiceItem item, double value) => 
                item.avgspan = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetResponseTime(StatisticsServiceItem item) => 
                item.responsetime;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetResponseTime(StatisticsServiceItem item, int value) => 
                item.responsetime = value;

            /// <summary>
            /// The rate fields (resprate, misschatrate, delaychatrate, scorerate) are strings
            /// rather than numbers, so any computed ratio must be formatted before it is stored.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetRespRate(StatisticsServiceItem item) => 
                item.resprate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetRespRate(StatisticsServiceItem item, string value) => 
                item.resprate = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetMissChat(StatisticsServiceItem item) => 
                item.misschat;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetMissChat(StatisticsServiceItem item, int value) => 
                item.misschat = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetMissChatRate(StatisticsServiceItem item) => 
                item.misschatrate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetMissChatRate(StatisticsServiceItem item, string value) => 
                item.misschatrate = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetDelayChat(StatisticsServiceItem item) => 
                item.delaychat;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetDelayChat(StatisticsServiceItem item, int value) => 
                item.delaychat = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetDelayChatRate(StatisticsServiceItem item) => 
                item.delaychatrate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetDelayChatRate(StatisticsServiceItem item, string value) => 
                item.delaychatrate = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetMsgCount(StatisticsServiceItem item) => 
                item.msgcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetMsgCount(StatisticsServiceItem item, int value) => 
                item.msgcount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetOCount(StatisticsServiceItem item) => 
                item.ocount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetOCount(StatisticsServiceItem item, int value) => 
                item.ocount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetVCount(StatisticsServiceItem item) => 
                item.vcount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetVCount(StatisticsServiceItem item, int value) => 
                item.vcount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetScoreCount(StatisticsServiceItem item) => 
                item.scorecount;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetScoreCount(StatisticsServiceItem item, int value) => 
                item.scorecount = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetScoreRate(StatisticsServiceItem item) => 
                item.scorerate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetScoreRate(StatisticsServiceItem item, string value) => 
                item.scorerate = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetScoreGood(StatisticsServiceItem item) => 
                item.scoregood;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetScoreGood(StatisticsServiceItem item, int value) => 
                item.scoregood = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetScoreGeneral(StatisticsServiceItem item) => 
                item.scoregeneral;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetScoreGeneral(StatisticsServiceItem item, int value) => 
                item.scoregeneral = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetScoreBad(StatisticsServiceItem item) => 
                item.scorebad;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetScoreBad(StatisticsServiceItem item, int value) => 
                item.scorebad = value;

            /// <summary>
            /// Uses string.IndexOf(string), which compares with the current culture and returns -1
            /// when value is absent; a null value throws ArgumentNullException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int IndexOf(string text, string value) => 
                text.IndexOf(value);

            /// <summary>
            /// Like GetServiceStatisticsList, the message store's transfer result comes back as
            /// object for one operator id and date range and must be cast by the caller.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetTransferStatistics(HMessageData service, DateTime begin, DateTime end, long operatorid) => 
                service.GetTransferStatistics(begin, end, operatorid);

            /// <summary>
            /// The transfer getters read a StatisticsTransferItem while the matching setters write
            /// a StatisticsServiceItem, so a pair carries the transfer counts from the transfer
            /// list onto a service row.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetTransferChat(StatisticsTransferItem item) => 
                item.transferchat;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetTransferChat(StatisticsServiceItem item, int value) => 
                item.transferchat = value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetTransferedChat(StatisticsTransferItem item) => 
                item.transferedchat;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetTransferedChat(StatisticsServiceItem item, int value) => 
                item.transferedchat = value;

            /// <summary>
            /// These read the transfer counts already stored on a service row, for example to total
            /// them after SetTransferChat and SetTransferedChat have filled them in.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetServiceTransferChat(StatisticsServiceItem item) => 
                item.transferchat;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetServiceTransferedChat(StatisticsServiceItem item) => 
                item.transferedchat;

            /// <summary>
            /// Converts an untyped value to double through CheckData.Check_Double, which keeps the
            /// conversion rules in one shared place.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static double ToDouble(object value) => 
                CheckData.Check_Double(value);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string Concat(string first, string second) => 
                string.Concat(first, second);

            /// <summary>
            /// JObject.Add throws ArgumentException when the key already exists, so each report key
            /// may be added only once per JObject.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void AddToReport(JObject report, string key, JToken value) => 
                report.Add(key, value);

            /// <summary>
            /// Serializes any object, such as a statistics list, into a JToken that AddToReport can
            /// store under a key.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static JToken ToToken(object value) => 
                JToken.FromObject(value);

            /// <summary>
            /// BeginInvoke throws InvalidOperationException when the control has no window handle,
            /// so these checks let a caller skip posting to a form that is not yet created or is
            /// already disposed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(Control control) => 
                control.IsHandleCreated;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(Control control) => 
                control.IsDisposed;

            /// <summary>
            /// Queues the delegate on the control's UI thread and returns at once, so the work runs
            /// later and exceptions surface on that thread, not in the caller.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static IAsyncResult BeginInvoke(Control control, Delegate method) => 
                control.BeginInvoke(method);

            /// <summary>
            /// Passes the message straight to LogHelper.Log.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void Log(string message) => 
                LogHelper.Log(message);
        }

        /// <summary>
        /// Holds a workload statistics list and the report built from it, so a callback posted to
        /// the UI thread can send the report once the data is ready.
        /// </summary>
        private sealed class WorkloadReportState
        {
            /// <summary>
            /// Rows read by OperatorNameMatcher through its index, so this list must stay unchanged
            /// while a matcher is still in use.
            /// </summary>
            public List<StatisticsWorkloadItem> statistics;
            /// <summary>
            /// Report object that ShowReport serializes; the keys it holds are whatever has been
            /// added before ShowReport runs.
            /// </summary>
            public JObject report;
            /// <summary>
            /// Link back to the helper whose owner gives access to the host form's browser.
            /// </summary>
            public ReportHelpers parent;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ShowReport()
            {
                // Serializes the report as compact JSON with no indentation and runs the result as
                // JavaScript in the Chromium browser of the owner's host form. A null parent,
                // owner or hostForm throws NullReferenceException here.
                this.parent.owner.hostForm.Chromium.ExecuteJavascript("" + JsonConvert.SerializeObject(this.report, Formatting.None) + "");
            }
        }

        /// <summary>
        /// Predicate state for selecting operators by id, with the id captured as a string.
        /// </summary>
        private sealed class OperatorIdMatcher
        {
            public string s;

            /// <summary>
            /// Converts s with CheckData.Check_Long on every call, so testing N operators converts
            /// the same string N times; the result is compared to operatorid with long equality.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool Matches(SimpleOperatorItem op) => 
                op.operatorid == CheckData.Check_Long(this.s);
        }

        private sealed class GroupIdMatcher
        {
            /// <summary>
            /// Group id as a string, converted the same way as in OperatorIdMatcher but compared to
            /// groupid.
            /// </summary>
            public string s;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool Matches(SimpleOperatorItem op) => 
                op.groupid == CheckData.Check_Long(this.s);
        }

        /// <summary>
        /// Predicate that matches an operator to one workload row by name, with the row chosen by
        /// index into the shared state's statistics list.
        /// </summary>
        private sealed class OperatorNameMatcher
        {
            /// <summary>
            /// Index into state.statistics. It must be a valid index when Matches runs, or the List
            /// indexer throws ArgumentOutOfRangeException.
            /// </summary>
            public int i;
            public WorkloadReportState state;

            /// <summary>
            /// Compares names with string ==, which is ordinal and case-sensitive, so "Ann" and
            /// "ann" differ; two null names count as equal.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool Matches(SimpleOperatorItem op) => 
                op.operatorname == this.state.statistics[this.i].operatorname;
        }

        private sealed partial class StatusChangeState
        {
            /// <summary>
            /// Values captured for a status-change callback: the first chat's operator and group
            /// ids are kept as strings, together with the status type and the report object that
            /// owns the work.
            /// </summary>
            public string firstchatoid;
            public string firstchatgid;
            public string statustype;
            public JsReportObject owner;
        }
    }
}
