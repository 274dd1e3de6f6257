using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using WCClient.Code.Common;
using WCClient.Code.Data;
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
    }
}
