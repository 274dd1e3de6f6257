using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    // From the chat page: the evaluation request (jsMainDialogueObject.InviteScore) and a quick reply
    // (the reply sync hands receiveReply to the page, which sends the reply found by its shortcut).
    public partial class VisitorPanelTests
    {
        [Fact]
        public void EvaluationIsRequestedFromDialogue()
        {
            JObject session = server.Offer(new JObject { ["visitorid"] = "vInvite" });
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => Cached("vInvite")));
            // a visitor without a cached session is told to the page and nothing is sent
            JSRegistry.Call(frm, "jsMainDialogueObject.InviteScore", "vNobody");
            Assert.Contains("ShowMessageBox('session_fail', \"vNobody\")", JSRegistry.Scripts(frm));
            JSRegistry.Call(frm, "jsMainDialogueObject.InviteScore", "vInvite");
            Assert.True(StartTests.Pump(() => server.Rows("invitescore").Any()));
            var sent = Assert.Single(server.Rows("invitescore"));
            Assert.Equal("vInvite", (string)sent["visitorid"]);
            Assert.Equal(session["sessionid"].ToString(), sent["sessionid"].ToString());
        }

        [Fact]
        public void QuickReplyIsFoundByShortcutAndSent()
        {
            JObject session = server.Offer(new JObject { ["visitorid"] = "vReply" });
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => Cached("vReply")));
            // the operator adds a personal quick reply in the settings window (kept in the local reply database)
            JSRegistry.Call(frm, "jsMainTopObject.ShowSetting");
            var settings = Application.OpenForms.OfType<frmSetting>().Single();
            try
            {
                JSRegistry.Call(settings, "LoadModule", "fastreply");
                JSRegistry.Call(settings, "AppMemoryCleanFree.fastReply.AddWxFastReply", "{\"kind\":1,\"typeid\":0,\"title\":\"hi\",\"content\":\"您好，请问有什么可以帮您？\",\"shortcut\":\"/hi\",\"seq\":1}");
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(settings).Any(s => s.StartsWith("window.FastReply.AddWxFastReply_Callback("))), string.Join("\n", JSRegistry.Scripts(settings)));
            }
            finally
            {
                settings.Close();
            }
            // the next reply sync hands the local replies to the chat page
            SynchCommonData.SynchReply();
            string replies = null;
            Assert.True(StartTests.Pump(() => (replies = JSRegistry.Scripts(frm).LastOrDefault(s => s.StartsWith("receiveReply(") && s.Contains("/hi"))) != null),
                string.Join("\n", JSRegistry.Scripts(frm)));
            // the page finds the reply by its shortcut and sends its text
            JObject data = JObject.Parse(replies.Substring("receiveReply(".Length, replies.Length - "receiveReply(".Length - 1));
            string content = data.Properties().Where(p => p.Value.Type == JTokenType.String).SelectMany(p => JArray.Parse((string)p.Value).Children<JObject>())
                .Where(r => (string)r["shortcut"] == "/hi").Select(r => (string)r["content"]).Single();
            JSRegistry.Call(frm, "jsMainObject.sendMessage", new JObject { ["userName"] = "vReply", ["msgType"] = 1, ["content"] = content }.ToString());
            Assert.True(StartTests.Pump(() => server.Rows("message").Any(r => (string)r["content"] == "您好，请问有什么可以帮您？" && (long)r["sessionid"] == (long)session["sessionid"])));
        }
    }
}
