using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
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

        private SQLiteConnection Open(string file)
        {
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + dir + file + ";Pooling=false;FailIfMissing=false");
            conn.Open();
            return conn;
        }

        // Every local database is created from its schema text; each one must build in a fresh file.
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
            using (SQLiteConnection conn = Open("schema.db"))
            {
                SQLiteHelper helper = new SQLiteHelper(new SQLiteCommand(conn));
                helper.Execute(schema);
                foreach (string table in tables.Split(','))
                {
                    Assert.Equal(1, helper.ExecuteScalar<int>("select count(*) from sqlite_master where type='table' and name=@name",
                        new Dictionary<string, object> { { "name", table } }));
                }
            }
        }

        // Callers name parameters both with and without the @ prefix.
        [Fact]
        public void ParametersBindWithOrWithoutPrefix()
        {
            using (SQLiteConnection conn = Open("p.db"))
            {
                SQLiteHelper helper = new SQLiteHelper(new SQLiteCommand(conn));
                helper.Execute(LocalSchema.ChatTop);
                helper.Execute("replace into support_chattop (visitorid, istop, settime, operatorid) values (@visitorid, @istop, @settime, @operatorid)",
                    new Dictionary<string, object> { { "visitorid", "v1" }, { "@istop", 1L }, { "settime", new DateTime(2024, 5, 6, 7, 8, 9) }, { "@operatorid", 3 } });
                DataTable dt = helper.Select("select * from support_chattop where visitorid=@visitorid", new Dictionary<string, object> { { "@visitorid", "v1" } });
                Assert.Single(dt.Rows);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), dt.Rows[0]["settime"]);
                Assert.Equal(3, Convert.ToInt32(dt.Rows[0]["operatorid"]));
            }
        }

        // GetMaxTicks-style reads: max() of an empty table is NULL and becomes default(T); an
        // INTEGER result converts to int. ExecuteNonQuery reports 0 rows for an update that
        // matched nothing (HSynMarkData then inserts).
        [Fact]
        public void ScalarAndAffectedRows()
        {
            using (SQLiteConnection conn = Open("s.db"))
            {
                SQLiteHelper helper = new SQLiteHelper(new SQLiteCommand(conn));
                helper.Execute(LocalSchema.History);
                Assert.Equal(0, helper.ExecuteScalar<int>("select max(historynumber) from synmark", null));
                Dictionary<string, object> p = new Dictionary<string, object> { { "@datamonth", new DateTime(2024, 1, 1) }, { "@historynumber", 7 } };
                Assert.Equal(0, helper.ExecuteNonQuery("update synmark set historynumber=@historynumber where datamonth=@datamonth", p));
                Assert.Equal(1, helper.ExecuteNonQuery("insert into synmark (datamonth, historynumber) values (@datamonth, @historynumber)", p));
                Assert.Equal(7, helper.ExecuteScalar<int>("select max(historynumber) from synmark", null));
            }
        }

        // Update(table, data, column, value) writes only the given columns of the matching row.
        [Fact]
        public void UpdateChangesOnlyTheMatchingRow()
        {
            using (SQLiteConnection conn = Open("u.db"))
            {
                SQLiteHelper helper = new SQLiteHelper(new SQLiteCommand(conn));
                helper.Execute(LocalSchema.WorkOrder);
                helper.Execute("insert into workorder (id, title, state) values (1, 'a', 1)");
                helper.Execute("insert into workorder (id, title, state) values (2, 'b', 1)");
                helper.Update("workorder", new Dictionary<string, object> { { "state", 3 } }, "id", 2L);
                Assert.Equal("1", helper.ExecuteScalar("select state from workorder where id=1").ToString());
                Assert.Equal("3", helper.ExecuteScalar("select state from workorder where id=2").ToString());
                Assert.Equal("b", helper.ExecuteScalar("select title from workorder where id=2"));
            }
        }

        // A rolled-back transaction leaves nothing behind.
        [Fact]
        public void RollbackDiscardsWrites()
        {
            using (SQLiteConnection conn = Open("r.db"))
            {
                SQLiteHelper helper = new SQLiteHelper(new SQLiteCommand(conn));
                helper.Execute(LocalSchema.Reply);
                helper.BeginTransaction();
                helper.Execute("replace into replytype (id, name, ownerid) values (@id, @name, @ownerid)",
                    new Dictionary<string, object> { { "id", 1L }, { "name", "t" }, { "ownerid", 5L } });
                helper.Rollback();
                Assert.Equal(0, helper.ExecuteScalar<int>("select count(*) from replytype", null));
            }
        }

        // The SQLite engine shipped here has no encryption: changing a password fails, so
        // BaseData.GetSqliteFile (which catches it) would give no file when UserHistoryPwd is set.
        [Fact]
        public void ResetPasswordIsNotSupported()
        {
            using (SQLiteConnection conn = Open("pw.db"))
            {
                new SQLiteHelper(new SQLiteCommand(conn)).Execute(LocalSchema.ChatTop);
            }
            Assert.Throws<SQLiteException>(() => SQLiteHelper.ResetPassword(dir + "pw.db", "new", ""));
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
        }


        // CRM groups and tags are the dictionary entries of kind 1 and 2.
        [Fact]
        public void DictionaryGroupsAndTags()
        {
            UseFreshAccount();
            DictionaryData data = new DictionaryData();
            data.UpdateLocalDictionary(new List<DictionaryItem>
            {
                new DictionaryItem { dictid = 1, kind = 1, name = "group" },
                new DictionaryItem { dictid = 2, kind = 2, name = "tag" },
                new DictionaryItem { dictid = 3, kind = 5, name = "other" },
            });
            Assert.Equal(new[] { "group", "tag" }, data.GetGroupTagList().ConvertAll(d => d.name).ToArray());
            Assert.Equal(3, data.GetDictionaryItemTable().Rows.Count);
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
    }
}
