using System.Linq;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The chat actions of the main window (frmMain.Chat.cs): accept, end and invite, against the server stand-in.
    /// </summary>
    public partial class DeskTests
    {
        /// <summary>Offers a session and waits until the sync has put it in the session cache.</summary>
        private JObject OfferAndSync(JObject fields)
        {
            JObject session = server.Offer(fields);
            string where = "visitorid = '" + session["visitorid"] + "'";
            Assert.True(StartTests.Pump(() => SessionCacheManager.GetCacheModel<SessionItem>(where) != null), Scripts());
            return session;
        }

        private JObject ServerSession(string visitorid)
        {
            return server.Rows("session").Single(r => (string)r["visitorid"] == visitorid);
        }

        [Fact]
        public void AcceptTakesOfferedSession()
        {
            OfferAndSync(new JObject { ["visitorid"] = "vAccept" });
            frm.AcceptChat("vAccept");
            Assert.True(StartTests.Pump(() => (long)ServerSession("vAccept")["status"] == 1));
            Assert.Equal(Config.OperatorID, (long)ServerSession("vAccept")["operatorid"]);
            // the next sync brings the taken session back into the cache
            Assert.True(StartTests.Pump(() => SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vAccept'").operatorid == Config.OperatorID));
        }

        [Fact]
        public void AcceptOfSessionTakenByAnotherOperatorIsRefused()
        {
            JObject session = OfferAndSync(new JObject { ["visitorid"] = "vTaken", ["status"] = 1, ["operatorid"] = 1003 });
            frm.AcceptChat("vTaken");
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("onTransfer("))), Scripts());
            Assert.Equal(1003L, (long)ServerSession("vTaken")["operatorid"]);
            MessageItem note = MessageCacheManager.GetCacheList<MessageItem>("sessionid = " + session["sessionid"]).First();
            Assert.Contains("taken", note.content);
        }

        [Fact]
        public void PageEndsTheSessionAndItsRecentChat()
        {
            OfferAndSync(new JObject { ["visitorid"] = "vClose" });
            JSRegistry.Call(frm, "jsMainObject.endSessionRequest", "vClose");
            Assert.True(StartTests.Pump(() => (long)ServerSession("vClose")["status"] == 2));
            Assert.True(StartTests.Pump(() => server.Rows("recentchat").Any(r => (string)r["visitorid"] == "vClose" && (long)r["oendchat"] == 1)));
            // the state the server answers goes into the cache and to the session list
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("ExtenFunction.UpdateSession(") && s.Contains("\"vClose\""))), Scripts());
            Assert.Equal("2", SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vClose'").status);
        }

        [Fact]
        public void EndOfSessionUnknownToServerIsNotedAndShown()
        {
            // a cached session the server no longer holds
            SessionCacheManager.AddCacheModel<SessionItem>(new SessionItem { sessionid = 987654, visitorid = "vGone", status = "1" });
            JSRegistry.Call(frm, "jsMainObject.endSessionRequest", "vGone");
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("ExtenFunction.ShowMessage("))), Scripts());
            Assert.Equal("session-not-exist", MessageCacheManager.GetCacheList<MessageItem>("sessionid = 987654").First().content);
            Assert.Equal("1", SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vGone'").status);
        }

        [Fact]
        public void PageInvitesAnOperatorIntoTheChat()
        {
            JObject session = OfferAndSync(new JObject { ["visitorid"] = "vInvite" });
            JSRegistry.Call(frm, "jsMainObject.batchInviteToChatAsync", new JObject { ["visitorid"] = "vInvite", ["targetoperatorid"] = 1003, ["remark"] = "please join" }.ToString());
            Assert.True(StartTests.Pump(() => server.Rows("invite").Any(r => (string)r["visitorid"] == "vInvite")));
            JObject invite = server.Rows("invite").Single(r => (string)r["visitorid"] == "vInvite");
            Assert.Equal(1003L, (long)invite["targetoperatorid"]);
            Assert.Equal((long)session["sessionid"], (long)invite["sessionid"]);
            Assert.Equal("please join", (string)invite["remark"]);
        }
    }
}
