/*
 * Handles knowledge-base actions called from page script. Each handler receives a V8 execute event
 * and checks that at least one argument was passed. It copies the parsed values into a new
 * per-call context object, along with a reference back to this instance, and starts that context's
 * Run on a background thread with Action.BeginInvoke. The handlers set no return value on the
 * event and return to script as soon as the work is queued. All but FavoriteKb and VoteDocKb wrap
 * parsing in a try block that reports failures in a message box.
 */
namespace WCClient.Code.JSObjects
{
    using Chromium;
    using Chromium.Event;
    using Chromium.Remote.Event;
    using Chromium.WebBrowser;
    using ICSharpCode.SharpZipLib.Zip;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using WCClient;
    using WCClient.Code;
    using WCClient.Code.Log;

    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// Returns the text stored under a numeric id through the helper. Every JSON key and
        /// message prefix in this file is fetched this way instead of being written inline.
        /// </summary>
        private static string DecryptString(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendGroup(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The catch covers only argument parsing and context setup. Exceptions thrown inside
            // Run happen on the background thread after this method has returned, so they are not
            // seen here.
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    // Each call gets its own context, so two calls in quick succession do not
                    // overwrite each other's parsed values.
                    SendGroupContext context = new SendGroupContext();
                    context.owner = this;
                    string json = e.Arguments[0].StringValue;
                    // The direct cast requires the top-level JSON to be an object, and an array or
                    // scalar throws InvalidCastException. A missing key on the next two lines
                    // makes the indexer return null, so ToString throws. Both cases end in the
                    // message box.
                    JObject jobject = (JObject) JsonConvert.DeserializeObject(json);
                    context.id = jobject[DecryptString(0x7d32)].ToString();
                    context.passed = jobject[DecryptString(0x26f54)].ToString();
                    // BeginInvoke queues Run on a thread-pool thread and EndInvoke is never
                    // called, so the handler returns to script immediately.
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                // Shows the looked-up prefix followed by the full exception text, including the
                // stack trace.
                MsgBox.Show(DecryptString(0x2707a) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KbDele(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    KbDeleContext context = new KbDeleContext();
                    context.owner = this;
                    // Convert.ToInt32 yields 0 for a null string and throws FormatException for
                    // non-numeric text. A null argument therefore skips the action, while text
                    // such as "abc" reaches the catch.
                    context.id = Convert.ToInt32(e.Arguments[0].StringValue);
                    // Zero is treated as no item, so nothing is started.
                    if (context.id != 0)
                    {
                        new Action(context.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x2707a) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Edit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    EditContext context = new EditContext();
                    context.owner = this;
                    // The whole argument is handed to Run as a JObject, and no fields are checked
                    // here.
                    context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x271c2) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Del(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    DelContext context = new DelContext();
                    context.owner = this;
                    // Same id rule as KbDele: 0 or null returns silently, and non-numeric text is
                    // reported.
                    context.id = Convert.ToInt32(e.Arguments[0].StringValue);
                    if (context.id == 0)
                    {
                        return;
                    }
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x270fc) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FavoriteKb(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The context is created before the argument check and is simply dropped when no
            // argument was passed.
            FavoriteKbContext context = new FavoriteKbContext();
            context.owner = this;
            if ((e.Arguments == null) || (e.Arguments.Length == 0))
            {
                return;
            }
            context.result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(context.Run).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveTags(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    SaveTagsContext context = new SaveTagsContext();
                    context.owner = this;
                    // The ids arrive as one string and are passed to Run unsplit; only null or
                    // empty is rejected.
                    context.ids = e.Arguments[0].StringValue;
                    if (string.IsNullOrEmpty(context.ids))
                    {
                        return;
                    }
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x26f60) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTags(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    LoadTagsContext context = new LoadTagsContext();
                    context.owner = this;
                    // Same id rule as Del: 0 or null ends the call without loading anything.
                    context.id = Convert.ToInt32(e.Arguments[0].StringValue);
                    if (context.id == 0)
                    {
                        return;
                    }
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x270ba) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SearchKb(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    SearchKbContext context = new SearchKbContext();
                    context.owner = this;
                    context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // DeserializeObject returns null for input such as the JSON literal null,
                    // which ends the call without starting a search.
                    if (context.data == null)
                    {
                        return;
                    }
                    context.currpage = Convert.ToInt32(context.data[DecryptString(0x20364)]);
                    context.pagesize = Convert.ToInt32(context.data[DecryptString(0x9270)]);
                    // A missing start or end key makes the indexer return null, so ToString throws
                    // and control reaches the catch.
                    string strBegin = context.data[DecryptString(0x369c)].ToString();
                    string strEnd = context.data[DecryptString(0x36aa)].ToString();
                    // The default window is the last seven days up to now. It is kept whenever the
                    // supplied range is rejected.
                    context.begintime = DateTime.Now.AddDays(-7.0);
                    context.endtime = DateTime.Now;
                    // The supplied range is accepted only if the start is non-empty, both values
                    // parse to real dates and the end is not before the start. An empty end with a
                    // non-empty start makes Convert.ToDateTime throw FormatException.
                    if (!string.IsNullOrEmpty(strBegin)
                        && (Convert.ToDateTime(strBegin) != DateTime.MinValue)
                        && (Convert.ToDateTime(strEnd) != DateTime.MinValue)
                        && (Convert.ToDateTime(strEnd) >= Convert.ToDateTime(strBegin)))
                    {
                        TimeSpan span = Convert.ToDateTime(strEnd) - Convert.ToDateTime(strBegin);
                        // For example, a start and end 120 days apart fail this test and the
                        // seven-day default stays, while exactly 90 days passes.
                        if (span.TotalDays <= 90.0)
                        {
                            context.begintime = Convert.ToDateTime(strBegin);
                            context.endtime = Convert.ToDateTime(strEnd);
                        }
                    }
                    // The start is moved to midnight and the end to 23:59:59 of its day so both
                    // whole days are included. For example, a call at 14:30 searches from 00:00:00
                    // seven days back through 23:59:59 today.
                    context.begintime = new DateTime(context.begintime.Year, context.begintime.Month, context.begintime.Day, 0, 0, 0);
                    context.endtime = new DateTime(context.endtime.Year, context.endtime.Month, context.endtime.Day, 0x17, 0x3b, 0x3b);
                    // The record count is reset before Run starts.
                    context.recordcount = 0;
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x2717e) + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VoteDocKb(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // As in FavoriteKb, the context is built before the argument check, and parse errors
            // are not caught in this method.
            VoteDocKbContext context = new VoteDocKbContext();
            context.owner = this;
            if ((e.Arguments == null) || (e.Arguments.Length == 0))
            {
                return;
            }
            context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(context.Run).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeKbDate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if ((e.Arguments != null) && (e.Arguments.Length != 0))
                {
                    ChangeKbDateContext context = new ChangeKbDateContext();
                    context.owner = this;
                    context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (context.data == null)
                    {
                        return;
                    }
                    // The type code picks a window ending now: 1 is 15 days, 2 is 30, 3 is 180 and
                    // 4 is one calendar year. Any other value, including 0 from a missing key,
                    // keeps the seven-day default.
                    int itype = Convert.ToInt32(context.data[DecryptString(0xa586)]);
                    context.begin = DateTime.Now.AddDays(-7.0);
                    context.end = DateTime.Now;
                    if (itype == 1)
                    {
                        context.begin = context.end.AddDays(-15.0);
                    }
                    else if (itype == 2)
                    {
                        context.begin = context.end.AddDays(-30.0);
                    }
                    else if (itype == 3)
                    {
                        context.begin = context.end.AddDays(-180.0);
                    }
                    else if (itype == 4)
                    {
                        // AddYears keeps the month and day, so the window is 365 or 366 days
                        // depending on leap years. Starting from 29 February, it lands on 28
                        // February.
                        context.begin = context.end.AddYears(-1);
                    }
                    // Same normalization as SearchKb. For example, type 2 at 10:15 gives 00:00:00
                    // thirty days back through 23:59:59 today.
                    context.begin = new DateTime(context.begin.Year, context.begin.Month, context.begin.Day, 0, 0, 0);
                    context.end = new DateTime(context.end.Year, context.end.Month, context.end.Day, 0x17, 0x3b, 0x3b);
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                MsgBox.Show(DecryptString(0x27134) + exception.ToString());
            }
        }
    }
}
