using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.DS;
using WCClient.Code.Models;
using Xunit;

namespace WCClient.Tests
{
    public class DataTests : IDisposable
    {
        private readonly string dir;

        public DataTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "wcclient-data-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch { }
        }

        // Every local database is created from its schema text where the template used to be
        // copied (BaseData.GetSqliteFile); each schema must build its tables in a fresh file.
        [Theory]
        [InlineData(LocalSchema.History, "hsession,messagelist,htrack,operatorlog,synmark")]
        [InlineData(LocalSchema.Tmp, "tmpsession,tmpmsgs")]
        [InlineData(LocalSchema.WorkOrder, "workorder,member,message")]
        [InlineData(LocalSchema.CRM, "custom,customgroup,customtag")]
        [InlineData(LocalSchema.Reply, "reply,replytype")]
        [InlineData(LocalSchema.Dictionary, "dictionary")]
        [InlineData(LocalSchema.ChatTop, "support_chattop")]
        public void SchemaCreatesItsTables(string schema, string tables)
        {
            BaseData data = new BaseData();
            string file = data.GetSqliteFile(schema, "schema.db", dir);
            using (SQLiteConnection conn = new SQLiteConnection(data.GetSQLiteConnectionString(file)))
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand("select name from sqlite_master where type='table' order by name", conn);
                List<string> names = new List<string>();
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) names.Add(reader.GetString(0));
                }
                Assert.Equal(new SortedSet<string>(tables.Split(',')), new SortedSet<string>(names));
            }
        }

        // This SQLite engine has no encryption, so a new database cannot take the history password:
        // with UserHistoryPwd set, GetSqliteFile logs the failure and gives no file (the flag is
        // never set by the program, so its databases open without a password).
        [Fact]
        public void HistoryPasswordIsNotSupported()
        {
            BaseData data = new BaseData();
            Assert.NotNull(data.GetSqliteFile(LocalSchema.ChatTop, "plain.db", dir));
            data.UserHistoryPwd = true;
            Assert.Null(data.GetSqliteFile(LocalSchema.ChatTop, "pw.db", dir));
        }

        // The caches store a model as a row (ModelToRow + ImportRow), find it by its key column and
        // read it back by property name; a second row with the same key is refused, which is why
        // the cache managers look the key up before importing.
        [Fact]
        public void CacheTablesKeepModelsByKey()
        {
            DataTable sessions = new DSSessionCache().Tables["ChatSession"];
            sessions.ImportRow(CheckData.ModelToRow(new SessionItem { visitorid = "v1", istop = 1 }));
            SessionItem session = CheckData.RowToModel<SessionItem>(sessions.Rows.Find("v1"));
            Assert.Equal(1, session.istop);
            Assert.Null(sessions.Rows.Find("v2"));
            Assert.Throws<ConstraintException>(() => sessions.ImportRow(CheckData.ModelToRow(new SessionItem { visitorid = "v1" })));

            DataTable crm = new DSCRMCache().Tables["CRM"];
            crm.ImportRow(CheckData.ModelToRow(new CustomItem { customid = "c1", name = "n1" }));
            Assert.Equal("n1", CheckData.RowToModel<CustomItem>(crm.Rows.Find("c1")).name);
            Assert.Single(crm.Select("name = 'n1'"));
        }

        private static int account = 1000;

        // Points the program's cache folder at the temp folder and picks a fresh account, so each
        // Data class creates its database anew under <temp>/<CacheFolderName>/<account>/.
        private void UseFreshAccount()
        {
            Config.CacheDir = dir;
            Config.AccountID = System.Threading.Interlocked.Increment(ref account);
        }

        // A Data class creates its database file from the schema on first use, in the account's
        // cache folder, and a later instance opens the same file.
        [Fact]
        public void DatabaseIsCreatedOnceInAccountFolder()
        {
            UseFreshAccount();
            Assert.False(File.Exists(Config.AccountCacheDir + "chattop.db"));
            Assert.True(new ChatTopData().SetChatTopItem(new ChatTopItem { visitorid = "v1", istop = 1, settime = DateTime.Now, operatorid = 2 }));
            Assert.True(File.Exists(Config.AccountCacheDir + "chattop.db"));
            Assert.NotNull(new ChatTopData().GetChatTopItem("v1"));
        }

        // Chat-top: setting a visitor again replaces its row; removing it clears it.
        [Fact]
        public void ChatTopSetReplaceRemove()
        {
            UseFreshAccount();
            ChatTopData data = new ChatTopData();
            data.SetChatTopItem(new ChatTopItem { visitorid = "v1", istop = 1, settime = new DateTime(2024, 1, 2, 3, 4, 5), operatorid = 7 });
            data.SetChatTopItem(new ChatTopItem { visitorid = "v1", istop = 2, settime = new DateTime(2024, 1, 2, 3, 4, 6), operatorid = 7 });
            ChatTopItem item = data.GetChatTopItem("v1");
            Assert.Equal(2, item.istop);
            Assert.Equal(7, item.operatorid);
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 6), item.settime);
            Assert.Single(data.GetChatTopItemTable().Rows);
            Assert.True(data.RemoveChatTopItem("v1"));
            Assert.Null(data.GetChatTopItem("v1"));
        }

        // Work orders: a locally added order is stored with ticks 0 (so it never raises the sync
        // mark), synced orders keep theirs, and column updates and the lookups read them back.
        [Fact]
        public void WorkOrdersStoreAndReadBack()
        {
            UseFreshAccount();
            WorkOrderData data = new WorkOrderData();
            Assert.True(data.AddWorkOrderItem(new WorkOrderItem { id = 5, title = "t", state = 1, visitorid = "v1", createtime = DateTime.Now, ticks = 99 }));
            Assert.True(data.UpdateLocalData(new List<WorkOrderItem> { new WorkOrderItem { id = 6, title = "s", state = 1, ticks = 1234, createtime = DateTime.Now } }));
            // A second local add of the same id is refused and rolled back; the stored order stays.
            Assert.False(data.AddWorkOrderItem(new WorkOrderItem { id = 5, title = "dup", createtime = DateTime.Now }));
            WorkOrderItem item = data.GetWorkOrderItem("id=5");
            Assert.Equal("t", item.title);
            Assert.Equal(0, item.ticks);
            Assert.Equal(1234, data.GetMaxTicks());
            Assert.True(data.UpdateWorkOrderColumns("5", new Dictionary<string, object> { { "state", 3 } }));
            Assert.Equal(3, data.GetWorkOrderItem("id=5").state);
            Assert.Single(data.GetWorkOrderListByVisitorID("v1"));
            Assert.Equal(1, data.GetUntreatedCount());
            int count = 0;
            Assert.Equal(2, data.GetWorkOrderList(1, 10, ref count, null, null).Count);
            Assert.Equal(2, count);
        }

        // CRM: synced customers are read back by filter, their max ticks drive the next sync, and
        // column updates stick.
        [Fact]
        public void CustomersStoreAndReadBack()
        {
            UseFreshAccount();
            CRMData data = new CRMData();
            Assert.True(data.UpdateLocalData(new List<CustomItem> { new CustomItem { customid = "c1", name = "n1", ticks = 77, createtime = DateTime.Now } }));
            Assert.Equal("n1", data.GetCustomItem("customid='c1'").name);
            Assert.Equal(77, data.GetMaxTicks());
            Assert.True(data.UpdateCustomColumns("c1", new Dictionary<string, object> { { "name", "n2" } }));
            Assert.Equal("n2", data.GetCustomItem("customid='c1'").name);
            int count = 0;
            Assert.Single(data.GetCustomList(1, 10, ref count, null, null));
            // A tag counts the customers whose comma list holds its id, not one that holds 11.
            Assert.True(data.UpdateLocalData(new List<CustomItem> { new CustomItem { customid = "c2", tags = "11", createtime = DateTime.Now }, new CustomItem { customid = "c3", tags = "5,1", createtime = DateTime.Now } }));
            Assert.Equal(1, data.GetGroupTagCount(new List<DictionaryItem> { new DictionaryItem { dictid = 1, kind = 2 } })[0].num);
        }


        // CRM groups and tags are the dictionary entries of kind 1 and 2; the entries keep the server's ticks.
        [Fact]
        public void DictionaryGroupsAndTags()
        {
            UseFreshAccount();
            DictionaryData data = new DictionaryData();
            data.UpdateLocalDictionary(new List<DictionaryItem>
            {
                new DictionaryItem { dictid = 1, kind = 1, name = "group", ticks = 5 },
                new DictionaryItem { dictid = 2, kind = 2, name = "tag", ticks = 7 },
                new DictionaryItem { dictid = 3, kind = 5, name = "other", ticks = 6 },
            });
            // The next dictionary sync asks the server for entries after the newest one kept.
            Assert.Equal(7, data.GetMaxTicks());
            Assert.Equal(new[] { "group", "tag" }, data.GetGroupTagList().ConvertAll(d => d.name).ToArray());
            // The settings cache loads the whole local dictionary by merging this table.
            DataTable cache = new DSSettingCache().Tables["Dictionary"];
            cache.Merge(data.GetDictionaryItemTable());
            Assert.Equal(3, cache.Rows.Count);
            Assert.Equal("other", CheckData.RowToModel<DictionaryItem>(cache.Rows.Find(3L)).name);
        }

        // The dispatch cache keeps one entry per account, stamped when cached, until its file is removed.
        [Fact]
        public void DispatchCacheAddGetRemove()
        {
            UseFreshAccount();
            DSData data = new DSData();
            Assert.Null(data.GetDSItem(Config.AccountID));
            data.AddDSItem(new DSItem { accountid = (int)Config.AccountID, host = "http://127.0.0.1:1", ssl = 1 });
            DSItem item = new DSData().GetDSItem(Config.AccountID);
            Assert.Equal("http://127.0.0.1:1", item.host);
            Assert.True(item.createtime > DateTime.Now.AddMinutes(-1));
            data.RemoveDSFile();
            Assert.Null(data.GetDSItem(Config.AccountID));
        }

        // Quick replies: saving a server snapshot stores types and replies for the owner (another
        // owner gets none: null, as ConvertHelper gives for no rows); the max ticks read back
        // drive the next sync.
        [Fact]
        public void RepliesStoreAndReadBack()
        {
            UseFreshAccount();
            ReplyData data = new ReplyData();
            ReplyContent content = new ReplyContent();
            content.ReplyTypeUpdate = 1;
            content.ReplyUpdate = 1;
            content.ReplyTypeList = new List<ReplyTypeItem> { new ReplyTypeItem { id = 1, name = "ty", ownerid = 9, ticks = 5 } };
            content.ReplyItemList = new List<ReplyItem> { new ReplyItem { id = 2, typeid = 1, title = "hi", content = "hello", ownerid = 9, ticks = 6 } };
            Assert.True(data.SaveData(content, 9));
            Assert.Equal("hello", Assert.Single(data.GetReplyItemList(9)).content);
            Assert.Equal("ty", Assert.Single(data.GetReplyTypeItemList(9)).name);
            Assert.Equal(6, data.GetMaxTicks(9));
            Assert.Equal(5, data.GetTypeMaxTicks(9));
            Assert.Null(data.GetReplyItemList(8));
        }

        // Quick replies: a later merge of a reply that carries no buttons keeps the buttons the
        // snapshot stored.
        [Fact]
        public void ReplyMergeKeepsStoredButtons()
        {
            UseFreshAccount();
            ReplyData data = new ReplyData();
            ReplyContent content = new ReplyContent();
            content.ReplyUpdate = 1;
            content.ReplyItemList = new List<ReplyItem> { new ReplyItem { id = 2, title = "hi", content = "hello", ownerid = 9, ticks = 6, buttons = "[\"b1\"]" } };
            Assert.True(data.SaveData(content, 9));
            Assert.True(data.UpdateLocalData(null, new List<ReplyItem> { new ReplyItem { id = 2, title = "hi", content = "hello2", ownerid = 9, ticks = 7 } }));
            ReplyItem read = Assert.Single(data.GetReplyItemList(9));
            Assert.Equal("hello2", read.content);
            Assert.Equal("[\"b1\"]", read.buttons);
        }

        // Sync marks: the first save of a month inserts, later saves update in place, and each
        // kind of mark keeps the others' columns.
        [Fact]
        public void SyncMarksInsertThenUpdate()
        {
            UseFreshAccount();
            HSynMarkData data = new HSynMarkData();
            DateTime month = new DateTime(2024, 3, 1);
            HistorySynMarkItem mark = data.GetSynMarkItem(month);
            Assert.Equal(0, mark.historyreadline);
            mark.historyreadline = 10;
            mark.historyticks = 300;
            Assert.True(data.UpdateSessionSynMarkItem(mark));
            mark.editlogreadline = 4;
            Assert.True(data.UpdateEditLogSynMarkItem(mark));
            mark.historyreadline = 20;
            Assert.True(data.UpdateSessionSynMarkItem(mark));
            HistorySynMarkItem read = new HSynMarkData().GetSynMarkItem(month);
            Assert.Equal(20, read.historyreadline);
            Assert.Equal(300, read.historyticks);
            Assert.Equal(4, read.editlogreadline);
        }

        // History: imported sessions and their messages are read back by visitor and session, and
        // an evaluation written later updates the stored session.
        [Fact]
        public void HistorySessionsAndMessagesStoreAndReadBack()
        {
            UseFreshAccount();
            HSessionData sessions = new HSessionData();
            Assert.True(sessions.AddHSessionList(new List<HSessionItem> { new HSessionItem { sessionid = 100, visitorid = "v1", sessionstarttime = new DateTime(2024, 3, 2), createtime = new DateTime(2024, 3, 2) } }));
            HMessageData messages = new HMessageData();
            Assert.True(messages.AddHMessageList(new List<TmpMessageItem>
            {
                new TmpMessageItem { msgid = "m2", sessionid = 100, content = "b", createtime = new DateTime(2024, 3, 2, 2, 0, 0), visitorid = "v1" },
                new TmpMessageItem { msgid = "m1", sessionid = 100, content = "a", createtime = new DateTime(2024, 3, 2, 1, 0, 0), visitorid = "v1" },
            }));
            Assert.Equal(100, Assert.Single(sessions.GetHistorySessions("v1", null)).sessionid);
            List<TmpMessageItem> list = messages.GetMessageBySessionId("100");
            Assert.Equal(new[] { "a", "b" }, list.ConvertAll(m => m.content).ToArray());
            Assert.Equal("m2", Assert.Single(messages.GetHistoryMessages("v1", new DateTime(2024, 3, 2, 1, 30, 0))).msgid);
            Assert.True(sessions.UpdateColumns(new Dictionary<string, object> { { "sessionid", 100L } }, new Dictionary<string, object> { { "evaluateid", 3 }, { "remark", "r" } }));
            Assert.Equal(3, sessions.GetHSessionItem(100).evaluateid);
        }

        // History: the visitor's sessions are read back with a filter condition too.
        [Fact]
        public void HistorySessionsOfAVisitorAreFiltered()
        {
            UseFreshAccount();
            HSessionData sessions = new HSessionData();
            Assert.True(sessions.AddHSessionList(new List<HSessionItem>
            {
                new HSessionItem { sessionid = 100, visitorid = "v1", lastoperator = "a", sessionstarttime = new DateTime(2024, 3, 2), createtime = new DateTime(2024, 3, 2) },
                new HSessionItem { sessionid = 101, visitorid = "v1", lastoperator = "b", sessionstarttime = new DateTime(2024, 3, 3), createtime = new DateTime(2024, 3, 3) },
            }));
            Assert.Equal(100, Assert.Single(sessions.GetHistorySessions("v1", "lastoperator='a'")).sessionid);
        }

        // History sync: an exported session line (space-separated URL-encoded fields, its messages
        // in field 41) is imported into the history store, and the month's mark advances by the
        // lines read.
        [Fact]
        public void HistoryImportStoresSessionMessagesAndMark()
        {
            UseFreshAccount();
            DateTime time = new DateTime(2024, 3, 2, 10, 0, 0);
            string[] fields = new string[53];
            for (int i = 0; i < fields.Length; i++) fields[i] = "0";
            fields[0] = "100";
            fields[1] = "v1";
            fields[3] = time.Ticks.ToString();
            fields[31] = "";
            fields[41] = Uri.EscapeDataString(time.Ticks + " hello 1 0 v1 visitor o1 op x m1");
            DateTime month = new DateTime(2024, 3, 1);
            HistorySynMarkItem mark = new HSynMarkData().GetSynMarkItem(month);
            Assert.True(HistoryData.SaveHistoryData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(string.Join(" ", fields) + "\n")), mark));
            Assert.Equal("v1", new HSessionData().GetHSessionItem(100).visitorid);
            Assert.Equal("hello", Assert.Single(new HMessageData().GetMessageBySessionId("100")).content);
            Assert.Equal(1, new HSynMarkData().GetSynMarkItem(month).historyreadline);
        }

        // History sync: a session line of 52 fields (no robot field) is imported too.
        [Fact]
        public void HistoryImportTakesLinesOf52Fields()
        {
            UseFreshAccount();
            DateTime time = new DateTime(2024, 3, 2, 10, 0, 0);
            string[] fields = new string[52];
            for (int i = 0; i < fields.Length; i++) fields[i] = "0";
            fields[0] = "100";
            fields[1] = "v1";
            fields[3] = time.Ticks.ToString();
            fields[31] = "";
            DateTime month = new DateTime(2024, 3, 1);
            HistorySynMarkItem mark = new HSynMarkData().GetSynMarkItem(month);
            Assert.True(HistoryData.SaveHistoryData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(string.Join(" ", fields) + "\n")), mark));
            Assert.Equal("v1", new HSessionData().GetHSessionItem(100).visitorid);
            Assert.Equal(1, new HSynMarkData().GetSynMarkItem(month).historyreadline);
        }

        // Operator status logs: imported log lines (ten space-separated fields) are paged back by
        // the state report with its operator filter, and the month's mark advances.
        [Fact]
        public void OperatorLogImportAndStateReport()
        {
            UseFreshAccount();
            DateTime time = new DateTime(2024, 3, 2, 10, 0, 0);
            string lines = "a 1.1.1.1 x " + time.Ticks + " 1 0 0 m w q\n"
                + "a 1.1.1.1 x " + time.AddMinutes(1).Ticks + " 2 0 0 m w q\n"
                + "b 1.1.1.2 x " + time.AddMinutes(2).Ticks + " 1 0 0 m w q\n";
            DateTime month = new DateTime(2024, 3, 1);
            HistorySynMarkItem mark = new HSynMarkData().GetSynMarkItem(month);
            Assert.True(HistoryData.SaveOperatorLogData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(lines)), mark));
            Assert.Equal(3, new HSynMarkData().GetSynMarkItem(month).operatorlogreadline);
            int total = 0;
            DataTable page = new HOperatorLogData().GetStateStatisticsDataTable(time.AddHours(-1), time.AddHours(1), 1, 10, ref total, "operatorname='a'");
            Assert.Equal(2, total);
            Assert.Equal(new[] { "1", "2" }, new[] { page.Rows[0]["status"].ToString(), page.Rows[1]["status"].ToString() });
            // The columns the report export reads are filled by the import.
            Assert.Equal(time, CheckData.Check_DateTime(page.Rows[0]["date"]));
            Assert.Equal(new[] { "a", "w", "a" }, new[] { page.Rows[0]["operator"].ToString(), page.Rows[0]["nickname"].ToString(), page.Rows[0]["account"].ToString() });
            page = new HOperatorLogData().GetStateStatisticsDataTable(time.AddHours(-1), time.AddHours(1), 2, 2, ref total, null);
            Assert.Equal(3, total);
            Assert.Equal("b", Assert.Single(page.Rows.Cast<DataRow>())["operatorname"]);
        }
    }
}
