/*
 * Downloads an account's history data from the server one month at a time on a BackgroundWorker
 * and stores it locally. Start records the month range and calls Cmd_CheckSynReady, which launches
 * worker_DoWork for the month in BeginTime. DoWork runs a request loop: each response header names
 * the next action, moving from history files through the edit, operator and reply logs, and each
 * body is saved through HistoryData. DoWork returns an object array of a status text and a detail.
 * worker_RunWorkerCompleted reads that array to retry, stop or advance BeginTime a month and start
 * the worker again. Every run holds a named mutex keyed by the account ID.
 */
namespace WCClient.Code
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using WCClient.Code.Common;
    using WCClient.Code.Data;
    using WCClient.Code.Data.History;
    using WCClient.Code.Models;
    using WCClient.Properties;

    public class SynchHistoryData
    {
        /// <summary>
        /// Integer ids passed to GetText. Every message, post key, action, status, URL path and
        /// padding text in the class is looked up by one of these ids, and all comparisons match
        /// against the looked-up text.
        /// </summary>
        private const int TextNoAccount = 69544;
        private const int TextFailLogPrefix = 69610;
        private const int TextCancelled = 64514;
        private const int TextOk = 64506;
        private const int TextError = 64430;
        private const int TextHttpError = 69694;
        private const int TextAlreadyRunning = 69712;
        private const int TextOkNoAdvance = 69726;
        private const int TextNoSynMark = 69782;
        private const int TextEmptyHeader = 70062;
        private const int TextBadHeader = 70086;
        private const int TextUnexpectedEnd = 70160;
        private const int TextNoResponse = 70184;

        /// <summary>
        /// Action texts posted to the server. DoWork compares its current action with these to
        /// choose which sync-mark fields to send and which save to call.
        /// </summary>
        private const int ActionFirstHistory = 69744;
        private const int ActionHistoryPrefix = 32850;
        private const int ActionEditLog = 69918;
        private const int ActionOperatorLog = 69936;
        private const int ActionReplyLog = 69962;
        private const int ActionFinished = 70140;

        /// <summary>
        /// Status texts expected as the first '|'-separated field of a response header. Each one
        /// picks the next action in DoWork's loop.
        /// </summary>
        private const int StatusHistoryDone = 70108;
        private const int StatusEditLogDone = 70116;
        private const int StatusOperatorLogDone = 70124;
        private const int StatusAllDone = 70132;
        private const int StatusFileDone = 70152;

        /// <summary>
        /// Post key names, the URL path segment, and the text removed from the fixed-size response
        /// header before it is parsed.
        /// </summary>
        private const int KeyClear = 59340;
        private const int KeyAction = 2170;
        private const int KeyAccount = 69766;
        private const int KeyOperator = 36036;
        private const int KeySid = 59176;
        private const int KeyDataMonth = 2198;
        private const int KeyReadLine = 69814;
        private const int KeyTicks = 69852;
        private const int KeyFileNumber = 69884;
        private const int UrlPath = 69982;
        private const int HeaderPadding = 2028;

        /// <summary>
        /// Lazily created by Instance. Start and CancelDownload work through this shared object.
        /// </summary>
        private static SynchHistoryData instance;
        /// <summary>
        /// Named mutex held by a running DoWork. DoWork releases it in its finally block, and
        /// worker_RunWorkerCompleted closes it.
        /// </summary>
        private Mutex mutex;
        /// <summary>
        /// Set to the account ID in Cmd_CheckSynReady. Two runs for the same account therefore
        /// compete for the same mutex name.
        /// </summary>
        private string mutexName = string.Empty;
        private BackgroundWorker worker;
        /// <summary>
        /// The month to download next. The completed handler moves it forward one month after each
        /// finished month, so it also serves as the loop position across runs.
        /// </summary>
        public DateTime BeginTime;
        /// <summary>
        /// Cancellation request flag. DoWork checks it before the mutex is taken and at the top of
        /// every request. The completed handler checks it before chaining the next month.
        /// </summary>
        public bool Cancel;
        public string CallForm;
        /// <summary>
        /// Created fresh in every DoWork run. It supplies the sync-mark item for the current month,
        /// which holds each data kind's read position and ticks.
        /// </summary>
        private HSynMarkData CurrentHSynMarkData;
        private DateTime DataMonth;
        public string DataMonthStr;
        public DateTime EndTime;
        private bool loading;
        public string NewCallForm;
        /// <summary>
        /// Counts consecutive error results. It is reset to zero by any OK or cancelled result, and
        /// a sixth error in a row is reported as a failure.
        /// </summary>
        private int nRetryCount;
        /// <summary>
        /// Taken from header field 4 only on the first history request of a month. It is zero until
        /// then.
        /// </summary>
        public int ServerMaxFileNumber;
        public int CurrentFileNumber;
        public int BeginFileNumber;
        public int BeginFileReadLine;

        /// <summary>
        /// Creates the shared object on first use. Start and CancelDownload always go through this
        /// object rather than a caller's own instance.
        /// </summary>
        public static SynchHistoryData Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (instance == null)
                {
                    instance = new SynchHistoryData();
                }
                return instance;
            }
        }

        /// <summary>
        /// True while DoWork is executing. Start and Cmd_CheckSynReady refuse to launch a second
        /// run while it is true.
        /// </summary>
        public bool IsBusy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.worker.IsBusy;
            }
        }

        /// <summary>
        /// Sets the shared Cancel flag only when callform matches the CallForm given to Start. A
        /// form that did not start the download cannot cancel it. The run stops at its next Cancel
        /// check rather than at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelDownload(string callform)
        {
            if (string.Compare(callform, CallForm) == 0)
            {
                Instance.Cancel = true;
            }
        }

        /// <summary>
        /// Resets all state and builds the worker with progress reporting and cancellation support.
        /// Its completed and progress events are raised on the synchronization context captured
        /// when RunWorkerAsync is called, if there is one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynchHistoryData()
        {
            this.mutex = null;
            this.worker = null;
            this.BeginTime = DateTime.MinValue;
            this.EndTime = DateTime.MinValue;
            this.nRetryCount = 0;
            this.CallForm = string.Empty;
            this.NewCallForm = string.Empty;
            this.Cancel = false;
            this.loading = false;
            this.ServerMaxFileNumber = 0;
            this.CurrentFileNumber = 0;
            this.BeginFileNumber = 0;
            this.BeginFileReadLine = 0;
            this.CurrentHSynMarkData = null;
            this.worker = new BackgroundWorker();
            this.worker.WorkerReportsProgress = true;
            this.worker.WorkerSupportsCancellation = true;
            this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
        }

        /// <summary>
        /// Starts one worker run for the month in BeginTime. It is called by Start and again by the
        /// completed handler to chain months; the worker is no longer busy when its completed event
        /// runs. It returns false without starting when the worker is busy or no positive account
        /// ID is configured.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Cmd_CheckSynReady()
        {
            if (this.worker.IsBusy)
            {
                return false;
            }
            if (Config.AccountID <= 0L)
            {
                LogHelper.Log(GetText(TextNoAccount));
                return false;
            }
            // The mutex name is refreshed on every run, so a changed account ID takes effect at
            // the next month.
            this.mutexName = Config.AccountID.ToString();
            this.Cancel = false;
            // loading stays true across the chained runs until Stop clears it. The completed
            // handler starts the next month only while it is set.
            this.loading = true;
            this.worker.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// Stores the inclusive month range and the calling form, then launches the first month.
        /// The fields are set before the account check, so a false return from Cmd_CheckSynReady
        /// still leaves the range recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Start(DateTime begin, DateTime end, string callform)
        {
            if (Instance.IsBusy)
            {
                return false;
            }
            Instance.BeginTime = begin;
            Instance.EndTime = end;
            Instance.CallForm = callform;
            return Instance.Cmd_CheckSynReady();
        }

        /// <summary>
        /// Clearing loading stops the completed handler from chaining another month. CancelAsync
        /// only sets CancellationPending, which DoWork checks once, before it takes the mutex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            this.Cancel = true;
            this.loading = false;
            if (this.worker.IsBusy)
            {
                this.worker.CancelAsync();
            }
        }

        /// <summary>
        /// Forwards the message text to AppGlobal.HistoryDownProgress. Every report from DoWork
        /// passes 0 as the percentage and the position text as the user state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                AppGlobal.HistoryDownProgress(e.ProgressPercentage, e.UserState as string);
            }
        }

        /// <summary>
        /// Decides what follows a run from its result array: report failure, retry the same month,
        /// stop, or advance BeginTime and start the next month. Any exception here is only logged,
        /// so it ends the chain without a failure report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Closed first, before any early return, so the next run for this account can
                // create the named mutex again. DoWork holds it for the whole run and releases it
                // at its end.
                if (this.mutex != null)
                {
                    this.mutex.Close();
                    this.mutex = null;
                }
                // Cancelled is set when DoWork found no range or a pending CancelAsync. The chain
                // then ends silently.
                if (e.Cancelled)
                {
                    return;
                }
                // An exception escaping DoWork is reported as a failure and ends the chain without
                // a retry.
                if (e.Error != null)
                {
                    AppGlobal.HistoryDownFail(e.Error.ToString());
                    LogHelper.Log(GetText(TextFailLogPrefix) + e.Error.ToString());
                    return;
                }
                // Element 0 is the status text and element 1 the detail. A cancelled result from
                // DoWork has only element 0, and that branch never reads element 1.
                object[] result = (object[])e.Result;
                if (result[0].ToString().StartsWith(GetText(TextError)))
                {
                    this.nRetryCount++;
                    // Retrying happens only when element 0 also starts with the TextHttpError text
                    // and this is at most the fifth error in a row. For example, a sixth
                    // consecutive error gives nRetryCount 6, which is greater than 5, so the
                    // failure is reported.
                    bool fail = !result[0].ToString().StartsWith(GetText(TextHttpError)) || this.nRetryCount > 5;
                    if (fail)
                    {
                        AppGlobal.HistoryDownFail(result[1].ToString());
                        LogHelper.Log(GetText(TextFailLogPrefix) + result[1].ToString());
                        return;
                    }
                    // A retryable error runs the same month again.
                    if (this.loading && !this.Cancel)
                    {
                        this.Cmd_CheckSynReady();
                    }
                    return;
                }
                else if (string.Compare(result[0].ToString(), GetText(TextOk)) == 0)
                {
                    // An OK result resets the retry count. The AlreadyRunning and OkNoAdvance
                    // details end the chain without moving to the next month; AlreadyRunning comes
                    // back when another holder has the account's mutex.
                    this.nRetryCount = 0;
                    if (string.Compare(result[1].ToString(), GetText(TextAlreadyRunning)) == 0
                        || string.Compare(result[1].ToString(), GetText(TextOkNoAdvance)) == 0)
                    {
                        return;
                    }
                }
                else if (string.Compare(result[0].ToString(), GetText(TextCancelled)) == 0)
                {
                    // Clears the flag so a later Start is not cancelled at once, then ends the
                    // chain without advancing.
                    this.nRetryCount = 0;
                    this.Cancel = false;
                    return;
                }

                // Only year and month are compared, so the day part of BeginTime never matters.
                // For example, with BeginTime in month 11 and EndTime in month 12 of one year,
                // BeginTime becomes month 12 and that month runs. After it, BeginTime becomes
                // month 1 of the next year, which is later, so completion is reported.
                if (this.BeginTime != DateTime.MinValue && this.EndTime != DateTime.MinValue)
                {
                    this.BeginTime = this.BeginTime.AddMonths(1);
                    bool finished = this.BeginTime.Year > this.EndTime.Year
                        || (this.BeginTime.Year == this.EndTime.Year && this.BeginTime.Month > this.EndTime.Month);
                    if (finished)
                    {
                        AppGlobal.HistoryDownCompleted();
                        return;
                    }
                }
                // The next month starts only while loading is set and no cancel is pending. A Stop
                // made during the run ends the chain here.
                if (this.loading && !this.Cancel)
                {
                    this.Cmd_CheckSynReady();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(TextFailLogPrefix) + ex.ToString());
            }
        }

        /// <summary>
        /// Downloads every data kind for one month and sets e.Result to a status text and a detail
        /// for the completed handler. Early exits set the error, OK or cancelled text rather than
        /// throwing, and any exception becomes an error result carrying its message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread does not inherit the UI culture. It is set from the configured
            // language so resource formats read on this thread follow that language.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.GetLngFromKey(Settings.Default.Language));
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;
            StreamReader reader = null;
            HttpHelper http = null;
            bool createdNew = false;
            try
            {
                try
                {
                    // Without both ends of the range there is nothing to download. The cancelled
                    // outcome makes the completed handler return without any report.
                    if (this.BeginTime == DateTime.MinValue || this.EndTime == DateTime.MinValue)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // A cancel requested before the mutex is taken is consumed here and reported
                    // as cancelled.
                    if (this.Cancel)
                    {
                        this.Cancel = false;
                        e.Result = new object[] { GetText(TextCancelled) };
                        return;
                    }
                    if (this.mutex != null)
                    {
                        this.mutex.Close();
                        this.mutex = null;
                    }
                    // The mutex is requested with initial ownership. createdNew is false when the
                    // name already exists, and then this thread does not own it, which is why the
                    // finally block releases it only when createdNew is true.
                    this.mutex = new Mutex(true, this.mutexName, out createdNew);
                    if (!createdNew)
                    {
                        e.Result = new object[] { GetText(TextOk), GetText(TextAlreadyRunning) };
                        return;
                    }
                    // DataMonth is moved to the first day of BeginTime's month. Its Ticks value is
                    // posted as the month key and also selects the sync-mark item.
                    this.DataMonth = this.BeginTime;
                    if (this.DataMonth == DateTime.MinValue)
                    {
                        this.DataMonth = this.EndTime;
                    }
                    this.DataMonth = new DateTime(this.DataMonth.Year, this.DataMonth.Month, 1);
                    this.DataMonthStr = this.DataMonth.ToString(Resources.DsnTimeFmt);
                    this.ServerMaxFileNumber = 0;
                    this.CurrentFileNumber = 0;
                    this.BeginFileNumber = 0;
                    this.BeginFileReadLine = 0;
                    // Every month starts with the first-history action. Only that action takes the
                    // server's file count from header field 4.
                    string action = GetText(ActionFirstHistory);
                    this.CurrentHSynMarkData = new HSynMarkData();
                    // Each pass sends one request for the current action and sets the next action
                    // from the response header. The loop ends when the action becomes the finished
                    // text.
                    while (string.Compare(action, GetText(ActionFinished)) != 0)
                    {
                        if (this.Cancel)
                        {
                            e.Result = new object[] { GetText(TextCancelled) };
                            return;
                        }
                        // A single HttpHelper serves every request of the month. Requests after
                        // the first post the KeyClear key with an empty value before the new keys.
                        if (http == null)
                        {
                            http = new HttpHelper();
                            http.PostMode = 2;
                            http.HandleCookies = false;
                            http.KeepAlive = true;
                            http.Timeout = 60;
                        }
                        else
                        {
                            http.AddPostKey(GetText(KeyClear), "");
                        }
                        // The previous response's stream is closed before the next request
                        // replaces it.
                        if (reader != null)
                        {
                            reader.Close();
                            reader = null;
                        }
                        http.AddPostKey(GetText(KeyAction), action);
                        http.AddPostKey(GetText(KeyAccount), Config.AccountID.ToString());
                        http.AddPostKey(GetText(KeyOperator), Config.OperatorID.ToString());
                        http.AddPostKey(GetText(KeySid), Config.SID.ToString());
                        http.AddPostKey(GetText(KeyDataMonth), this.DataMonth.Ticks.ToString());
                        // The item is looked up again on every pass. Changes saved through the
                        // sync-mark data can therefore show up in the read positions and ticks
                        // sent next.
                        HistorySynMarkItem item = this.CurrentHSynMarkData.GetSynMarkItem(this.DataMonth);
                        if (item == null)
                        {
                            e.Result = new object[] { GetText(TextError), GetText(TextNoSynMark) };
                            return;
                        }
                        // History actions send the stored file number, read line and ticks, and
                        // record the file and line where this month's history resumed. Each log
                        // action sends only its own read line and ticks.
                        if (action.StartsWith(GetText(ActionHistoryPrefix)))
                        {
                            this.BeginFileNumber = item.historynumber;
                            this.BeginFileReadLine = item.historyreadline;
                            http.AddPostKey(GetText(KeyReadLine), item.historyreadline.ToString());
                            http.AddPostKey(GetText(KeyTicks), item.historyticks.ToString());
                            http.AddPostKey(GetText(KeyFileNumber), item.historynumber.ToString());
                        }
                        else if (string.Compare(action, GetText(ActionEditLog)) == 0)
                        {
                            http.AddPostKey(GetText(KeyReadLine), item.editlogreadline.ToString());
                            http.AddPostKey(GetText(KeyTicks), item.editlogticks.ToString());
                        }
                        else if (string.Compare(action, GetText(ActionOperatorLog)) == 0)
                        {
                            http.AddPostKey(GetText(KeyReadLine), item.operatorlogreadline.ToString());
                            http.AddPostKey(GetText(KeyTicks), item.operatorlogticks.ToString());
                        }
                        else if (string.Compare(action, GetText(ActionReplyLog)) == 0)
                        {
                            http.AddPostKey(GetText(KeyReadLine), item.replylogreadline.ToString());
                            http.AddPostKey(GetText(KeyTicks), item.replylogticks.ToString());
                        }
                        // The account ID is appended to the URL as well as posted as a key.
                        string url = Config.ServerURL + GetText(UrlPath) + Config.AccountID.ToString();
                        reader = (StreamReader)http.GetUrlStream(url);
                        if (http.Error)
                        {
                            e.Result = new object[] { GetText(TextHttpError), http.ErrorMsg };
                            return;
                        }
                        string status = string.Empty;
                        if (reader == null)
                        {
                            e.Result = new object[] { GetText(TextError), GetText(TextNoResponse) };
                            return;
                        }
                        // The first 256 bytes of the response are a header. The padding text is
                        // removed before decoding it as '|'-separated fields, and the rest of the
                        // stream is the body.
                        byte[] header = new byte[256];
                        reader.BaseStream.Read(header, 0, 256);
                        string headerText = Encoding.UTF8.GetString(header).Replace(GetText(HeaderPadding), "");
                        if (string.IsNullOrEmpty(headerText))
                        {
                            e.Result = new object[] { GetText(TextError), GetText(TextEmptyHeader) };
                            return;
                        }
                        string[] parts = headerText.Split(new char[] { '|' });
                        if (parts.Length < 1)
                        {
                            e.Result = new object[] { GetText(TextError), GetText(TextBadHeader) };
                            return;
                        }
                        // Field 0 is the status. On status OK, field 1 is the compressed flag and
                        // field 2 the ticks. For history actions, field 3 is the current file
                        // number and field 4 the server file count.
                        status = parts[0];
                        // These statuses move to the next data kind without reading a body. The
                        // edit-log and operator-log done statuses still count one file each, so
                        // the progress total stays ServerMaxFileNumber + 3.
                        if (string.Compare(status, GetText(StatusHistoryDone)) == 0)
                        {
                            action = GetText(ActionEditLog);
                        }
                        else if (string.Compare(status, GetText(StatusEditLogDone)) == 0)
                        {
                            this.CurrentFileNumber++;
                            action = GetText(ActionOperatorLog);
                        }
                        else if (string.Compare(status, GetText(StatusOperatorLogDone)) == 0)
                        {
                            this.CurrentFileNumber++;
                            action = GetText(ActionReplyLog);
                        }
                        else if (string.Compare(status, GetText(StatusAllDone)) == 0)
                        {
                            action = GetText(ActionFinished);
                        }
                        else if (string.Compare(status, GetText(StatusFileDone)) == 0)
                        {
                            // A file-done status is accepted only during a history action.
                            // Otherwise it ends the run as an error.
                            if (!action.StartsWith(GetText(ActionHistoryPrefix)))
                            {
                                e.Result = new object[] { GetText(TextError), GetText(TextUnexpectedEnd) };
                                return;
                            }
                            this.CurrentFileNumber = CheckData.Check_Int(parts[3]);
                            if (string.Compare(action, GetText(ActionFirstHistory)) == 0)
                            {
                                this.ServerMaxFileNumber = CheckData.Check_Int(parts[4]);
                            }
                            if (this.CurrentFileNumber < this.ServerMaxFileNumber)
                            {
                                item.historynumber = this.CurrentFileNumber;
                                item.historyreadline = 0;
                                item.historyticks = 0L;
                                this.CurrentHSynMarkData.UpdateSessionSynMarkItem(item);
                                action = GetText(ActionHistoryPrefix);
                                continue;
                            }
                            action = GetText(ActionEditLog);
                        }
                        else if (string.Compare(status, GetText(TextOk)) == 0)
                        {
                            // Field 2 is parsed as the new ticks value. It is stored in the item
                            // for whichever data kind this action saves.
                            bool compressed = CheckData.Check_Int(parts[1]) == 1;
                            bool saved = false;
                            long ticks = CheckData.Check_Long(parts[2]);
                            if (action.StartsWith(GetText(ActionHistoryPrefix)))
                            {
                                this.CurrentFileNumber = CheckData.Check_Int(parts[3]);
                                if (string.Compare(action, GetText(ActionFirstHistory)) == 0)
                                {
                                    this.ServerMaxFileNumber = CheckData.Check_Int(parts[4]);
                                }
                            }
                            MemoryStream output = new MemoryStream();
                            MemoryStream input = new MemoryStream();
                            try
                            {
                                // The whole remaining body is buffered in 1024-byte reads until
                                // Read returns 0. It is then rewound and passed to ZipHelper.UnZip
                                // when the compressed flag is 1, or to ZipHelper.Decompress
                                // otherwise.
                                byte[] buffer = new byte[1024];
                                int read = 0;
                                do
                                {
                                    read = reader.BaseStream.Read(buffer, 0, 1024);
                                    if (read > 0)
                                    {
                                        input.Write(buffer, 0, read);
                                    }
                                }
                                while (read > 0);
                                input.Position = 0L;
                                if (compressed)
                                {
                                    ZipHelper.UnZip(input, output);
                                }
                                else
                                {
                                    ZipHelper.Decompress(input, output);
                                }
                                input.Close();
                            }
                            finally
                            {
                                if (input != null)
                                {
                                    input.Dispose();
                                }
                            }
                            // The decoded data is rewound so each save reads it from the start.
                            output.Position = 0L;
                            if (action.StartsWith(GetText(ActionHistoryPrefix)))
                            {
                                // The progress text reports the month, a total of
                                // ServerMaxFileNumber + 3 and the current file number. For
                                // example, with 4 history files, the last history file is number
                                // 4, and the edit, operator and reply logs raise the count to 7,
                                // which matches the total.
                                backgroundWorker.ReportProgress(0, string.Format(Resources.DsnTimeFmt4, this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                if (item.historynumber != this.CurrentFileNumber)
                                {
                                    item.historyreadline = 0;
                                }
                                item.historynumber = this.CurrentFileNumber;
                                item.historyticks = ticks;
                                saved = HistoryData.SaveHistoryData(output, item, compressed);
                                output.Close();
                                if (saved)
                                {
                                    // History continues while the current file number is below the
                                    // server count. A count of 0 goes straight to the edit log
                                    // after a single file.
                                    if (this.ServerMaxFileNumber == 0 || !(this.CurrentFileNumber < this.ServerMaxFileNumber))
                                    {
                                        action = GetText(ActionEditLog);
                                    }
                                    else
                                    {
                                        action = GetText(ActionHistoryPrefix);
                                    }
                                }
                                else
                                {
                                    // A failed save ends this month's run as an error.
                                    e.Result = new object[] { GetText(TextError), action };
                                    return;
                                }
                            }
                            else if (string.Compare(action, GetText(ActionEditLog)) == 0)
                            {
                                // Each log counts as one more file in the progress total. Its
                                // ticks are stored in the item before saving, and a failed save
                                // ends the run with the action as the detail.
                                this.CurrentFileNumber++;
                                backgroundWorker.ReportProgress(0, string.Format(Resources.DsnTimeFmt4, this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                item.editlogticks = ticks;
                                saved = HistoryData.SaveEditLogData(output, item);
                                output.Close();
                                if (!saved)
                                {
                                    e.Result = new object[] { GetText(TextError), action };
                                    return;
                                }
                                action = GetText(ActionOperatorLog);
                            }
                            else if (string.Compare(action, GetText(ActionOperatorLog)) == 0)
                            {
                                this.CurrentFileNumber++;
                                backgroundWorker.ReportProgress(0, string.Format(Resources.DsnTimeFmt4, this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                item.operatorlogticks = ticks;
                                saved = HistoryData.SaveOperatorLogData(output, item);
                                output.Close();
                                if (!saved)
                                {
                                    e.Result = new object[] { GetText(TextError), action };
                                    return;
                                }
                                action = GetText(ActionReplyLog);
                            }
                            else if (string.Compare(action, GetText(ActionReplyLog)) == 0)
                            {
                                this.CurrentFileNumber++;
                                backgroundWorker.ReportProgress(0, string.Format(Resources.DsnTimeFmt4, this.DataMonthStr, (this.ServerMaxFileNumber + 3).ToString(), this.CurrentFileNumber.ToString()));
                                item.replylogticks = ticks;
                                // The reply-log save result is not checked. The month finishes
                                // whatever it returns.
                                HistoryData.SaveReplyLogData(output, item);
                                output.Close();
                                action = GetText(ActionFinished);
                            }
                        }
                        else
                        {
                            // An unknown status ends the run as an error, with the status text as
                            // the detail.
                            e.Result = new object[] { GetText(TextError), status };
                            return;
                        }
                    }
                    // A normal finish returns OK with an empty detail. That is neither
                    // AlreadyRunning nor OkNoAdvance, so the completed handler advances to the
                    // next month.
                    e.Result = new object[] { GetText(TextOk), "" };
                }
                catch (Exception ex)
                {
                    // An exception becomes an error result with its message. It then goes through
                    // the same retry rule as other errors.
                    e.Result = new object[] { GetText(TextError), ex.Message };
                }
            }
            finally
            {
                // A mutex taken here is released here, on the thread that owns it; the completed
                // handler then closes it, so the next run for this account can take the name again.
                if (createdNew)
                {
                    this.mutex.ReleaseMutex();
                }
                // The last response stream is closed here for every exit path, including early
                // returns and exceptions.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                // Closing the response and aborting the request releases the connection that
                // KeepAlive held open across the month's requests.
                if (http != null)
                {
                    if (http.WebResponse != null)
                    {
                        http.WebResponse.Close();
                    }
                    if (http.WebRequest != null)
                    {
                        http.WebRequest.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text for an integer id from the lookup call, cast to string. Every key,
        /// action, status and message in the class comes from this method.
        /// </summary>
        private static string GetText(int id)
        {
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
