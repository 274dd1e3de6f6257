using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// History window (frmHistory + jsHistoryObject) and report window (frmReport), driven as the
    /// page would: through the functions registered in the stand-in browser's registry.
    /// </summary>
    public class HistoryTests : IDisposable
    {
        private static int account = 5000;
        private readonly string dir;
        private readonly StandInServer server;
        private readonly string language = WCClient.Properties.Settings.Default.Language;

        public HistoryTests()
        {
            // As Program.Main leaves it: the language key the sync and export threads take their
            // culture from.
            WCClient.Properties.Settings.Default.Language = "Chinese";
            dir = Path.Combine(Path.GetTempPath(), "h10-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Config.CacheDir = dir;
            Config.AccountID = Interlocked.Increment(ref account);
            Config.OperatorID = 1;
            Config.OperatorName = "admin";
            // k4: may see every operator's sessions, so the search adds no operator filter.
            Config.Permission = (long)EnumOperatorPermission.k4;
            // As login leaves it: the page's start data reads the operator's settings.
            Config.UserSetting = new SettingItem();
            // The client talks to the server stand-in, as after login.
            server = new StandInServer();
            Config.ServerURL = "http://127.0.0.1:" + server.Start(0) + "/";
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is frmHistory || f is frmReport)
                {
                    f.Close();
                }
            }
            Application.DoEvents();
            server.Stop();
            WCClient.Properties.Settings.Default.Language = language;
            try
            {
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Pumps the UI thread until the condition holds or 15 s pass.</summary>
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                if (DateTime.Now > until)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        private static int ScriptCount(Form form, string start)
        {
            return JSRegistry.Scripts(form).Count(s => s.StartsWith(start));
        }

        /// <summary>Opens the window as frmMain.ShowHistory does and lets its page load.</summary>
        private static frmHistory OpenHistory()
        {
            frmHistory form = FormHelper.OpenForm<frmHistory>();
            Application.DoEvents();
            return form;
        }

        /// <summary>Two sessions of visitor "v1" (Ann) and one of "v2" (Bob), stored as the sync stores them.</summary>
        private static void SeedSessions(DateTime day)
        {
            List<HSessionItem> list = new List<HSessionItem>
            {
                new HSessionItem { sessionid = 11, visitorid = "v1", visitorname = "Ann", createtime = day.AddHours(9), sessionstarttime = day.AddHours(9), chatmsgs = "hello from Ann" },
                new HSessionItem { sessionid = 12, visitorid = "v1", visitorname = "Ann", createtime = day.AddHours(10), sessionstarttime = day.AddHours(10), chatmsgs = "again" },
                new HSessionItem { sessionid = 21, visitorid = "v2", visitorname = "Bob", createtime = day.AddDays(-5), sessionstarttime = day.AddDays(-5), chatmsgs = "old" },
            };
            Assert.True(new HSessionData().AddHSessionList(list));
        }

        /// <summary>The rows of the last ui.bindList the window sent to the page.</summary>
        private static JObject LastBindList(Form form)
        {
            string script = JSRegistry.Scripts(form).Last(s => s.StartsWith("ui.bindList("));
            return JObject.Parse(script.Substring("ui.bindList(".Length, script.Length - "ui.bindList(".Length - 2));
        }

        private static JObject Search(frmHistory form, JObject criteria)
        {
            int before = ScriptCount(form, "ui.bindList(");
            JSRegistry.Call(form, "jsHistoryObject.GetSessions", criteria.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, "ui.bindList(") > before), "no ui.bindList");
            return LastBindList(form);
        }

        private static ISheet ReadSheet(string file)
        {
            using (FileStream fs = File.OpenRead(file))
            {
                IWorkbook book = file.EndsWith(".xlsx") ? (IWorkbook)new XSSFWorkbook(fs) : new HSSFWorkbook(fs);
                return book.GetSheetAt(0);
            }
        }

        // The window opens the way frmMain.ShowHistory opens it; its page gets ui.onload and finds
        // jsHistoryObject registered.
        [Fact]
        public void HistoryWindowOpensWithItsPageObject()
        {
            frmHistory form = OpenHistory();
            Assert.Same(form, JSRegistry.Find("frmHistory"));
            Assert.Equal(1, ScriptCount(form, "ui.onload("));
            Assert.True(JSRegistry.Has(form, "jsHistoryObject.GetSessions"));
            Assert.True(JSRegistry.Has(form, "jsHistoryObject.GetViewDataBySession"));
            // A second ShowHistory brings the same window forward.
            Assert.Same(form, FormHelper.OpenForm<frmHistory>());
        }

        private static void AddToServer(JObject row)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Config.ServerURL + "_test/add", row.ToString());
            }
        }

        private static int LocalOperatorLogs(DateTime day)
        {
            int total = 0;
            new HOperatorLogData().GetStateStatisticsDataTable(day, day.AddDays(1), 1, 20, ref total, "");
            return total;
        }

        // A search over a new range starts the history download from the server stand-in; the
        // operator log it sends lands in the local history database and the list is bound
        // afterwards. A second search over another range downloads again (the first run gave its
        // account lock back). The sessions file itself can't land here: under the hidden-string
        // tokens the first history action does not start with the history prefix, so the stand-in
        // holds no sessions.
        [Fact]
        public void SearchDownloadsHistoryIntoLocalDatabase()
        {
            DateTime day = DateTime.Today;
            AddToServer(new JObject { ["family"] = "operatorlog", ["operatorname"] = "admin", ["status"] = 1, ["acttime"] = day.AddHours(8).ToString("yyyy-MM-dd HH:mm:ss") });

            frmHistory form = OpenHistory();
            Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = day.ToString("yyyy-MM-dd"), ["DateEnd"] = day.AddDays(1).ToString("yyyy-MM-dd") });
            Assert.Equal(1, LocalOperatorLogs(day));

            AddToServer(new JObject { ["family"] = "operatorlog", ["operatorname"] = "admin", ["status"] = 2, ["acttime"] = day.AddHours(9).ToString("yyyy-MM-dd HH:mm:ss") });
            Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = day.AddDays(-1).ToString("yyyy-MM-dd"), ["DateEnd"] = day.AddDays(1).ToString("yyyy-MM-dd") });
            Assert.Equal(2, LocalOperatorLogs(day));
        }

        // Searches by visitor name and by date range return the matching sessions only; a page
        // change keeps the query.
        [Fact]
        public void SearchByVisitorAndByDateRange()
        {
            DateTime day = DateTime.Today;
            SeedSessions(day);
            frmHistory form = OpenHistory();

            JObject byRange = Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = day.ToString("yyyy-MM-dd"), ["DateEnd"] = day.AddDays(1).ToString("yyyy-MM-dd") });
            Assert.Equal(2, (int)byRange["Total"]);
            Assert.Equal(new long[] { 11, 12 }, byRange["Rows"].Select(r => (long)r["sessionid"]).OrderBy(i => i));
            Assert.Equal(2, JSRegistry.Call(form, "jsHistoryObject.GetSessionCount").IntValue);

            JObject byVisitor = Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = day.AddDays(-10).ToString("yyyy-MM-dd"), ["DateEnd"] = day.AddDays(1).ToString("yyyy-MM-dd"), ["Appoint"] = "Bob" });
            Assert.Equal(new long[] { 21 }, byVisitor["Rows"].Select(r => (long)r["sessionid"]));

            JObject page = Search(form, new JObject { ["PageIndex"] = 1 });
            Assert.Equal(new long[] { 21 }, page["Rows"].Select(r => (long)r["sessionid"]));
        }

        // Error paths of the range check: an explicit range over 90 days is refused with
        // ui.searchComplete and no list; a range that finds nothing binds an empty list.
        [Fact]
        public void SearchRefusesLongRangeAndBindsEmptyResult()
        {
            frmHistory form = OpenHistory();
            JSRegistry.Call(form, "jsHistoryObject.GetSessions", new JObject { ["Range"] = 0, ["DateBegin"] = "2024-01-01", ["DateEnd"] = "2024-06-01" }.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, "ui.searchComplete(") == 1));
            Assert.Equal(0, ScriptCount(form, "ui.bindList("));

            JObject empty = Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = "2024-01-01", ["DateEnd"] = "2024-01-02" });
            Assert.Equal(0, (int)empty["Total"]);
            Assert.Equal(JTokenType.Null, empty["Rows"].Type);
        }

        // Viewing a session shows its chat content in the detail panel; a call without content
        // or session is ignored.
        [Fact]
        public void SessionMessagesAreShown()
        {
            DateTime day = DateTime.Today;
            SeedSessions(day);
            frmHistory form = OpenHistory();
            JObject list = Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = day.ToString("yyyy-MM-dd"), ["DateEnd"] = day.AddDays(1).ToString("yyyy-MM-dd") });
            JToken row = list["Rows"].First(r => (long)r["sessionid"] == 11);

            JSRegistry.Call(form, "jsHistoryObject.GetViewDataBySession", new JObject { ["sessionid"] = 0, ["content"] = "x" }.ToString());
            JSRegistry.Call(form, "jsHistoryObject.GetViewDataBySession", new JObject { ["sessionid"] = row["sessionid"], ["content"] = row["chatmsgs"] }.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, "ui.showRight(") == 1));
            Assert.Equal(new[] { "ui.appendReceptionText(\"hello from Ann\");" }, JSRegistry.Scripts(form).Where(s => s.StartsWith("ui.appendReceptionText(")));
        }

        // Download exports the current result to the .xls the user picks; NPOI reads it back. With
        // no rows no file is written and the page is told the export failed.
        [Fact]
        public void SearchResultIsExportedToXls()
        {
            DateTime day = DateTime.Today;
            SeedSessions(day);
            frmHistory form = OpenHistory();
            Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = day.ToString("yyyy-MM-dd"), ["DateEnd"] = day.AddDays(1).ToString("yyyy-MM-dd") });

            string file = Path.Combine(dir, "history.xls");
            StartTests.AnswerSaveDialog(file);
            JSRegistry.Call(form, "jsHistoryObject.Download");
            Assert.True(WaitFor(() => ScriptCount(form, "ui.searchComplete(") == 1));
            ISheet sheet = ReadSheet(file);
            List<string> header = sheet.GetRow(0).Cells.Select(c => c.StringCellValue).ToList();
            int col = header.IndexOf("sessionid");
            Assert.Equal(new[] { "11", "12" }, new[] { sheet.GetRow(1), sheet.GetRow(2) }.Select(r => r.GetCell(col).StringCellValue).OrderBy(s => s));
            Assert.Null(sheet.GetRow(3));

            Search(form, new JObject { ["Range"] = 0, ["DateBegin"] = "2024-01-01", ["DateEnd"] = "2024-01-02" });
            string none = Path.Combine(dir, "none.xls");
            StartTests.AnswerSaveDialog(none);
            JSRegistry.Call(form, "jsHistoryObject.Download");
            Assert.True(WaitFor(() => ScriptCount(form, "ui.searchComplete(") == 2));
            Assert.False(File.Exists(none));
        }

        // The report window opens as frmMain.ShowReport opens it and hands the page its start data.
        [Fact]
        public void ReportWindowOpens()
        {
            frmReport form = FormHelper.OpenForm<frmReport>();
            Application.DoEvents();
            Assert.Equal(1, ScriptCount(form, "window.loadInitData("));
            Assert.True(JSRegistry.Has(form, "fun_getHistoryData"));
            Assert.True(JSRegistry.Has(form, "fun_executeReport"));
        }

        /// <summary>Asks the report page for a range as the page does; waits for its callback.</summary>
        private static void ReportRange(frmReport form, string begin, string end, string callback)
        {
            JSRegistry.Call(form, "fun_getHistoryData", new JObject { ["time_type"] = 0, ["begin_time"] = begin, ["end_time"] = end, ["callback"] = callback }.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, callback) == 1), "no " + callback);
        }

        // A report over a date range: fun_getHistoryData fixes the range (after the history
        // download), fun_executeReport computes the operators' state statistics of that range from
        // the local history database and writes them to the .xlsx the user picks.
        [Fact]
        public void ReportOverRangeIsExportedToXlsx()
        {
            DateTime day = DateTime.Today;
            Assert.True(new HOperatorLogData().SaveOperatorLogData(new List<HOperatorStatusItem>
            {
                new HOperatorStatusItem { operatorname = "admin", acttime = day.AddHours(9), status = 1 },
                new HOperatorStatusItem { operatorname = "admin", acttime = day.AddHours(12), status = 2 },
                new HOperatorStatusItem { operatorname = "admin", acttime = day.AddDays(-3), status = 1 },
            }));
            frmReport form = FormHelper.OpenForm<frmReport>();
            Application.DoEvents();
            ReportRange(form, day.ToString("yyyy-MM-dd"), day.AddDays(1).ToString("yyyy-MM-dd"), "report.loaded()");

            string file = Path.Combine(dir, "report.xlsx");
            StartTests.AnswerSaveDialog(file);
            JSRegistry.Call(form, "fun_executeReport", new JObject { ["filename"] = "report", ["pagesize"] = 20, ["total"] = 2 }.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, "exportSuccess(") == 1));
            ISheet sheet = ReadSheet(file);
            // A header and the two entries of the range; the older entry is left out.
            Assert.Equal(6, sheet.GetRow(0).Cells.Count);
            Assert.NotNull(sheet.GetRow(2));
            Assert.Null(sheet.GetRow(3));
        }

        // Error path: a range without rows writes no file and the page is told the export failed.
        [Fact]
        public void ReportWithoutRowsFails()
        {
            frmReport form = FormHelper.OpenForm<frmReport>();
            Application.DoEvents();
            ReportRange(form, "2024-01-01", "2024-01-02", "report.loaded()");
            string file = Path.Combine(dir, "empty.xlsx");
            StartTests.AnswerSaveDialog(file);
            JSRegistry.Call(form, "fun_executeReport", new JObject { ["filename"] = "report", ["pagesize"] = 20, ["total"] = 0 }.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, "exportFail(") == 1));
            Assert.False(File.Exists(file));
        }

        // The table the page computed is written as it is to the .xls the user picks.
        [Fact]
        public void PageTableIsExportedToXls()
        {
            frmReport form = FormHelper.OpenForm<frmReport>();
            Application.DoEvents();
            string file = Path.Combine(dir, "total.xls");
            StartTests.AnswerSaveDialog(file);
            JArray table = new JArray { new JObject { ["operator"] = "admin", ["sessions"] = "2" } };
            JSRegistry.Call(form, "fun_loadTotalChatData", new JObject { ["json"] = table.ToString(), ["filename"] = "total" }.ToString());
            Assert.True(WaitFor(() => ScriptCount(form, "exportSuccess(") == 1));
            ISheet sheet = ReadSheet(file);
            Assert.Equal("operator", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("2", sheet.GetRow(1).GetCell(1).StringCellValue);
        }

        // The range check of the report page: over 90 days is refused with error_date and no
        // callback; a reversed range falls back to today and goes on.
        [Fact]
        public void ReportRangeChecks()
        {
            frmReport form = FormHelper.OpenForm<frmReport>();
            Application.DoEvents();
            JSRegistry.Call(form, "fun_getHistoryData", new JObject { ["time_type"] = 0, ["begin_time"] = "2024-01-01", ["end_time"] = "2024-06-01", ["callback"] = "cb1()" }.ToString());
            Assert.Equal(1, ScriptCount(form, "error_date("));
            Assert.Equal(0, ScriptCount(form, "cb1()"));

            DateTime begin = DateTime.MinValue, end = DateTime.MinValue;
            Assert.True(form.VerifyDateTime(new JObject { ["time_type"] = 0, ["begin_time"] = "2024-02-01", ["end_time"] = "2024-01-01" }, ref begin, ref end));
            Assert.Equal(DateTime.Today, begin);
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), end);
        }
    }
}
