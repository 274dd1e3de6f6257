using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.JSObjects;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The settings window's reply modules (quick replies, auto replies): each section loaded
    /// through frmSetting.LoadModule as the page's menu loads it, its object called as the page
    /// calls it, against the server stand-in and a fresh local database.
    /// </summary>
    [Collection("UI")]
    public class RepliesTests : IDisposable
    {
        private static int account = 5000;
        private readonly StandInServer server = new StandInServer();
        private readonly StringWriter serverLog = new StringWriter();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wcc-replies-" + Guid.NewGuid().ToString("N"));
        private readonly frmSetting frm;

        public RepliesTests()
        {
            server.Log = TextWriter.Synchronized(serverLog);
            int port = server.Start(0);
            Config.ServerURL = "http://127.0.0.1:" + port + "/";
            Config.CacheDir = dir;
            Config.AccountID = System.Threading.Interlocked.Increment(ref account);
            Config.OperatorID = 1;
            Config.Permission = 0;
            frm = FormHelper.OpenForm<frmSetting>();
            Application.DoEvents();
        }

        public void Dispose()
        {
            frm.Close();
            server.Stop();
        }

        /// <summary>Loads a section as the page's menu does (these sections need no permission).</summary>
        private void LoadModule(string module)
        {
            JSRegistry.Call(frm, "LoadModule", module);
        }

        private void Call(string path, params object[] args)
        {
            JSRegistry.Call(frm, "AppMemoryCleanFree." + path, args);
        }

        private int Seen => JSRegistry.Scripts(frm).Count;

        /// <summary>The first script run after the first <paramref name="skip"/> that starts with one of the prefixes.</summary>
        private string Next(int skip, params string[] prefixes)
        {
            string found = null;
            StartTests.Pump(() => (found = JSRegistry.Scripts(frm).Skip(skip).FirstOrDefault(s => prefixes.Any(p => s.StartsWith(p)))) != null);
            Assert.True(found != null, string.Join("|", prefixes) + " not run; scripts:\n" + string.Join("\n", JSRegistry.Scripts(frm)) + "\nserver:\n" + serverLog);
            return found;
        }

        private static JToken Arg(string script)
        {
            int open = script.IndexOf('(');
            return JToken.Parse(script.Substring(open + 1, script.LastIndexOf(')') - open - 1));
        }

        [Fact]
        public void QuickReplyTypeAndItemAddedSortedFoundByKindAndDeleted()
        {
            LoadModule("fastreply");
            const string ok = "window.FastReply.";
            const string failed = "window.Tips.Error(";

            int seen = Seen;
            Call("fastReply.AddWxFastReplyType", "{\"kind\":1,\"name\":\"greetings\"}");
            long typeId = (long)Arg(Next(seen, ok + "AddWxFastReplyType_Callback(", failed))["id"];

            seen = Seen;
            Call("fastReply.AddWxFastReply", "{\"kind\":1,\"typeid\":" + typeId + ",\"title\":\"hello\",\"content\":\"Hello!\",\"shortcut\":\"h\",\"seq\":1}");
            long id1 = (long)Arg(Next(seen, ok + "AddWxFastReply_Callback(", failed))["id"];
            seen = Seen;
            Call("fastReply.AddWxFastReply", "{\"kind\":0,\"typeid\":0,\"title\":\"bye\",\"content\":\"Bye!\",\"seq\":2}");
            long id2 = (long)Arg(Next(seen, ok + "AddWxFastReply_Callback(", failed))["id"];

            // the chat desk's local reply database holds the personal reply
            Assert.Contains(new ReplyData().GetReplyItemList(Config.OperatorID), r => r.id == id1 && r.content == "Hello!" && r.shortcut == "h");

            seen = Seen;
            Call("fastReply.SortWxFastReply", "{\"id1\":" + id1 + ",\"seq1\":2,\"id2\":" + id2 + ",\"seq2\":1,\"kind\":1}");
            Next(seen, ok + "SortWxFastReply_Callback(", failed);
            Assert.Equal(2, new ReplyData().GetReplyItemList(Config.OperatorID).Single(r => r.id == id1).seq);

            seen = Seen;
            Call("fastReply.GetWxFastReplyByKind", "{\"kind\":1}");
            JToken mine = Arg(Next(seen, ok + "GetWxFastReplyByKind_Callback(", failed));
            Assert.Equal(new[] { id1 }, mine["ReplyItemList"].Select(r => (long)r["id"]).ToArray());
            Assert.Equal(new[] { typeId }, mine["ReplyTypeList"].Select(r => (long)r["id"]).ToArray());

            seen = Seen;
            Call("fastReply.DeleteWxFastReply", "{\"id\":" + id1 + "}");
            Next(seen, ok + "DeleteWxFastReply_Callback(", failed);
            seen = Seen;
            Call("fastReply.DelWxFastReplyType", "{\"id\":" + typeId + "}");
            Next(seen, ok + "DelWxFastReplyType_Callback(", failed);
            // the deleted reply is hidden from the chat desk
            Assert.DoesNotContain(new ReplyData().GetReplyItemList(Config.OperatorID) ?? new System.Collections.Generic.List<WCClient.Code.Models.ReplyItem>(), r => r.id == id1);
            Assert.Empty(server.Rows("replytype"));
            Assert.Single(server.Rows("reply"));
        }

        [Fact]
        public void QuickReplyWithoutTitleIsNotSent()
        {
            LoadModule("fastreply");
            Call("fastReply.AddWxFastReply", "{\"kind\":1,\"title\":\"\",\"content\":\"x\"}");
            Call("fastReply.AddWxFastReplyType", "{\"kind\":1,\"name\":\"\"}");
            StartTests.Pump(() => false, 500);
            Assert.Empty(server.Rows("reply"));
            Assert.Empty(server.Rows("replytype"));
        }

        private const string Rule = "{\"issid\":0,\"account_name\":\"shop\",\"script\":\"hi\",\"script_is_use\":1,\"xgt\":0,\"is_allReply\":1,\"allreply_interval\":\"1.5\",\"allreply_content\":\"later\",\"is_writeFile\":0,\"writeFile_priceCondition\":0,\"type\":1,\"noquan\":0,\"iscopy\":0,\"memo\":\"m\"}";

        [Fact]
        public void AutoReplyRuleCreatedStartedStoppedDeleted()
        {
            LoadModule("autoreply_setting");

            int seen = Seen;
            Call("autoReply.CreateAutoReply", "{}");
            Next(seen, "LoginRequired(");

            seen = Seen;
            Call("autoReply.SaveAutoReply", Rule);
            Assert.Equal(1, (int)Arg(Next(seen, "CreateAutoReply("))["state"]);
            JObject row = server.Rows("autoreply").Single();
            long id = (long)row["id"];
            Assert.Equal("later", (string)row["allreply_content"]);

            Call("autoReply.StartAutoReply", "{\"issid\":" + id + "}");
            Assert.True(StartTests.Pump(() => AutoReplyHelper.Runing.ContainsKey(id)));
            Assert.Equal("shop", AutoReplyHelper.Runing[id].accountName);
            Assert.Equal(1.5, AutoReplyHelper.Runing[id].allreply_interval);
            Assert.Equal(1L, (long)server.Rows("autoreply").Single()["isrun"]);

            seen = Seen;
            Call("autoReply.StopAutoReply", "{\"issid\":" + id + ",\"state\":0}");
            Assert.Equal(1, (int)Arg(Next(seen, "StartScript("))["state"]);
            Assert.Equal(0L, (long)server.Rows("autoreply").Single()["isrun"]);

            seen = Seen;
            Call("autoReply.DelAutoReply", "{\"issid\":" + id + "}");
            Assert.Equal(1, (int)Arg(Next(seen, "DelAutoReply("))["state"]);
            Assert.Empty(server.Rows("autoreply"));
        }

        [Fact]
        public void AutoReplyDeleteOrStopOfAnUnknownRuleIsRefused()
        {
            LoadModule("autoreply_setting");
            int seen = Seen;
            Call("autoReply.DelAutoReply", "{\"issid\":42}");
            Assert.Equal(0, (int)Arg(Next(seen, "DelAutoReply("))["state"]);
            seen = Seen;
            Call("autoReply.StopAutoReply", "{\"issid\":42,\"state\":0}");
            Assert.Equal(0, (int)Arg(Next(seen, "StartScript("))["state"]);
        }

        [Fact]
        public void AutoReplyEditOfAnUnknownRuleIsAnswered()
        {
            LoadModule("autoreply_setting");
            int seen = Seen;
            Call("autoReply.GetAutoReply", "{\"issid\":42}");
            Assert.Equal(0, (int)Arg(Next(seen, "CreateAutoReply("))["state"]);
        }
    }
}
