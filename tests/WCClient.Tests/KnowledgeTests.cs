using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The settings window's knowledge-base module as the page uses it: the window opened as
    /// frmMain.ShowSetting opens it, the module loaded by the page's LoadModule call, and the
    /// module's functions (their names are hidden-string tokens, as the page calls them) answered
    /// by the server stand-in.
    /// </summary>
    [Collection("UI")]
    public class KnowledgeTests : IDisposable
    {
        // the registered names (JsKnowledgeObject's constructor)
        private const string Edit = "knowledge.s158098";
        private const string Del = "knowledge.s154696";
        private const string SearchKb = "knowledge.s158162";
        private const string VoteDocKb = "knowledge.s158188";
        private const string ExportRecentData = "knowledge.s158776";
        private const string OpenImportFile = "knowledge.s158540";

        private static int account = 7000;
        private readonly StandInServer server = new StandInServer();
        private readonly StringWriter serverLog = new StringWriter();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wcc-knowledge-" + Guid.NewGuid().ToString("N"));
        private readonly frmSetting frm;

        public KnowledgeTests()
        {
            Directory.CreateDirectory(dir);
            server.Log = TextWriter.Synchronized(serverLog);
            int port = server.Start(0);
            Config.ServerURL = "http://127.0.0.1:" + port + "/";
            Config.CacheDir = dir;
            Config.AccountID = System.Threading.Interlocked.Increment(ref account);
            Config.OperatorID = 1;
            Config.Permission = 0;
            // frmMain.ShowSetting
            frm = FormHelper.OpenForm<frmSetting>();
            Application.DoEvents();
            // the page's menu
            Config.Permission = (long)EnumOperatorPermission.k22;
            JSRegistry.Call(frm, "LoadModule", "knowledge");
        }

        public void Dispose()
        {
            frm.Close();
            server.Stop();
        }

        private void Call(string path, params object[] args)
        {
            JSRegistry.Call(frm, "AppMemoryCleanFree." + path, args);
        }

        private int Seen => JSRegistry.Scripts(frm).Count;

        /// <summary>The first script run after the first <paramref name="skip"/> that starts with the prefix.</summary>
        private string Next(int skip, string prefix)
        {
            string found = null;
            StartTests.Pump(() => (found = JSRegistry.Scripts(frm).Skip(skip).FirstOrDefault(s => s.StartsWith(prefix))) != null);
            Assert.True(found != null, prefix + " not run; scripts:\n" + string.Join("\n", JSRegistry.Scripts(frm)) + "\nserver:\n" + serverLog);
            return found;
        }

        /// <summary>The server's log line of the call with this "_act", after waiting for it.</summary>
        private string Served(string act)
        {
            string line = null;
            StartTests.Pump(() => (line = Lines().LastOrDefault(l => l.Contains(" _act=" + act + " "))) != null);
            Assert.True(line != null, act + " not served; server:\n" + serverLog);
            return line;
        }

        private string[] Lines()
        {
            return serverLog.ToString().Split('\n');
        }

        /// <summary>The row the stand-in kept for a call (its log line ends with "-> Add family").</summary>
        private JObject RowOf(string logLine)
        {
            string family = logLine.Trim().Split(' ').Last();
            return server.Rows(family).Last();
        }

        private string Success => "s119420" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj();

        // Added: the page's form goes to the server field by field, the page gets the entry back,
        // and the knowledge data is synced with the server afterwards.
        [Fact]
        public void EntryIsAdded()
        {
            Assert.Equal("knowledge.init();", JSRegistry.Scripts(frm).Last());
            // as after login (frmMain.InitMain); logout stops it again
            SynchCommonData.StartSyn();
            try
            {
                AddEntry();
            }
            finally
            {
                SynchCommonData.StopSyn();
            }
        }

        private void AddEntry()
        {
            int seen = Seen;
            Call(Edit, "{\"s32050\":\"0\",\"s360\":\"shipping\",\"answer\":\"3 days\"}");
            JObject entry = JObject.Parse(Next(seen, "Edit_Callback(").Substring("Edit_Callback(".Length).TrimEnd(';', ')'));
            Assert.Equal("shipping", (string)entry["s360"]);
            Next(seen, Success);
            JObject added = RowOf(Served("s431350"));
            Assert.Equal("shipping", (string)added["s360"]);
            Assert.Equal("3 days", (string)added["answer"]);
            Assert.True(StartTests.Pump(() => Lines().Any(l => l.Contains("/KnowledgeService.svc/KnowledgeSynch"))), "no knowledge sync; server:\n" + serverLog);
        }

        // Searched: page and range go to the server; begin/end widened to whole days.
        [Fact]
        public void SearchAsksForPageAndRange()
        {
            DateTime from = DateTime.Today.AddDays(-10), to = DateTime.Today.AddDays(-1);
            Call(SearchKb, "{\"s131940\":2,\"s37488\":20,\"s13980\":\"" + from.ToString("yyyy-MM-dd HH:mm") + "\",\"s13994\":\"" + to.ToString("yyyy-MM-dd") + "\"}");
            JObject search = RowOf(Served("HttpGetLoadKnowledgeData"));
            Assert.Equal(2L, (long)search["currpage"]);
            Assert.Equal(20L, (long)search["pagesize"]);
            Assert.Equal(from.Ticks, (long)search["begintime"]);
            Assert.Equal(to.AddDays(1).AddSeconds(-1).Ticks, (long)search["endtime"]);
        }

        // Imported from a sheet with a match-type column but no remarks column: the rows go to
        // the server, and its success is shown as success.
        [Fact]
        public void SheetIsImported()
        {
            string file = Path.Combine(dir, "import.xlsx");
            IWorkbook book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("知识库");
            string[] head = { "文本问法", "回答内容", "分类1", "匹配类型", "分类2" };
            string[] row = { "shipping", "3 days", "orders", "1", "post" };
            for (int r = 0; r < 2; r++)
            {
                IRow line = sheet.CreateRow(r);
                for (int c = 0; c < head.Length; c++)
                {
                    line.CreateCell(c).SetCellValue(r == 0 ? head[c] : row[c]);
                }
            }
            using (FileStream fs = File.Create(file))
            {
                book.Write(fs);
            }
            int seen = Seen;
            StartTests.AnswerSaveDialog(file);
            Call(OpenImportFile);
            string shown = null;
            StartTests.Pump(() => (shown = JSRegistry.Scripts(frm).Skip(seen).FirstOrDefault(s => s.StartsWith("app.showMsgTxt(") || s.StartsWith("app.showErrMsgTxt("))) != null);
            Assert.StartsWith("app.showMsgTxt(", shown);
            Assert.Contains(Lines(), l => l.Contains("/wechat/batch/knowledge _act=POST"));
        }

        [Fact]
        public void EntryIsVoted()
        {
            int seen = Seen;
            Call(VoteDocKb, "{\"s32050\":\"7\",\"vote\":\"1\"}");
            Next(seen, "VoteDocKb_Callback(");
            Assert.Equal(1L, (long)RowOf(Served("VoteDocKb"))["vote"]);
        }

        // Exported: the save dialog is answered, the export runs in the background.
        [Fact]
        public void RecentEntriesAreExported()
        {
            string file = Path.Combine(dir, "knowledge.xlsx");
            int seen = Seen;
            StartTests.AnswerSaveDialog(file);
            Call(ExportRecentData, "{\"type\":1}");
            Next(seen, "$('#message').popup3s('提示','" + MessageText.ExportSucceeded + "');");
            Assert.True(File.Exists(file));
            JObject export = RowOf(Served("ret_data"));
            // type 1: fifteen days back, whole days
            Assert.Equal(DateTime.Today.AddDays(-15).Ticks, (long)export["begin"]);
        }

        [Fact]
        public void EntryIsDeleted()
        {
            int seen = Seen;
            Call(Del, "7");
            Next(seen, "s431292" + "7" + "s702");
            Next(seen, Success);
            Assert.Equal(7L, (long)RowOf(Served("s431274"))["s32050"]);
        }

        // A search range of more than 90 days, or ending before it starts, keeps the last 7 days.
        [Theory]
        [InlineData(-100, 0)]
        [InlineData(-1, -5)]
        public void SearchOutsideTheAllowedRangeFallsBackToTheLastSevenDays(int fromDays, int toDays)
        {
            Call(SearchKb, "{\"s131940\":1,\"s37488\":10,\"s13980\":\"" + DateTime.Today.AddDays(fromDays).ToString("yyyy-MM-dd") + "\",\"s13994\":\"" + DateTime.Today.AddDays(toDays).ToString("yyyy-MM-dd") + "\"}");
            JObject search = RowOf(Served("HttpGetLoadKnowledgeData"));
            Assert.Equal(DateTime.Today.AddDays(-7).Ticks, (long)search["begintime"]);
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1).Ticks, (long)search["endtime"]);
        }

        // Id 0 is no entry: nothing goes to the server.
        [Fact]
        public void DeleteWithoutAnEntrySendsNothing()
        {
            Call(Del, "0");
            StartTests.Pump(() => false, 500);
            Assert.DoesNotContain(Lines(), l => l.StartsWith("POST"));
        }

        [Fact]
        public void CancelledExportWritesNothing()
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    FieldInfo ownerField = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (ownerField != null && ownerField.GetValue(f) is FileDialog)
                    {
                        timer.Stop();
                        f.Close();
                        return;
                    }
                }
            };
            timer.Start();
            int seen = Seen;
            Call(ExportRecentData, "{\"type\":2}");
            StartTests.Pump(() => false, 500);
            Assert.Empty(JSRegistry.Scripts(frm).Skip(seen));
            Assert.DoesNotContain(Lines(), l => l.StartsWith("POST"));
            Assert.Empty(Directory.GetFiles(dir, "*.xlsx"));
        }
    }
}
