using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using Xunit;

namespace WCClient.Tests
{
    // Issue 8, the customer card of a personal WeChat contact: the panel page saves a field
    // (jsMainRightObject.SaveWeChatCustomInfo), the main window posts it with the contact's data
    // (RequestCustomerData) and hands the customer record the server returns to the page (CustomDataAccess.PushCardData).
    public partial class VisitorPanelTests
    {
        /// <summary>
        /// A signed-in WeChat account holding one contact. Nothing in the build registers a chat context (the QR driver
        /// that signs accounts in, WeiXinLogin, stays out: README "Personal WeChat link"), so the test puts the context
        /// where GlobalContext keeps them.
        /// </summary>
        private static void SignedInContact(string uin, string username)
        {
            var wx = new WXUser { UserName = username, Owner = uin, Seq = 7, NickName = "Ann", Province = "Zhejiang", City = "Hangzhou", Sex = "2" };
            var contexts = (Dictionary<string, ChatContext>)typeof(GlobalContext).GetField("_contexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (contexts)
            {
                contexts[uin] = new ChatContext { Contact_All = new List<object> { wx } };
            }
        }

        private static JObject SaveArgs(string visitorid, string column, string value, int? tagid = null)
        {
            var data = new JObject { ["visitorid"] = visitorid, ["kind"] = (int)EnumSelectedKind.wfriend, ["column"] = column, ["value"] = Uri.EscapeDataString(value) };
            if (tagid != null)
            {
                data["tagact"] = "add";
                data["tagid"] = tagid;
            }
            return data;
        }

        private static string PushedCard(Form frm)
        {
            return JSRegistry.Scripts(frm).FirstOrDefault(s => s.StartsWith("app.pushCardData("));
        }

        [Fact]
        public void ContactFieldIsSavedAndItsCardPushedToPanel()
        {
            var frm = StartMain();
            SignedInContact("wxuin1", "@ann");
            try
            {
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", SaveArgs("wxuin1|@ann", "remark", "老客户 vip", 5).ToString());
                string card = null;
                Assert.True(StartTests.Pump(() => (card = PushedCard(frm)) != null), string.Join("\n", JSRegistry.Scripts(frm)));
                var sent = Assert.Single(server.Rows("customercard"));
                Assert.Equal("wxuin1", (string)sent["openid"]);
                Assert.Equal("wxuin1_7", (string)sent["sessionid"]);
                Assert.Equal("Ann", (string)sent["name"]);
                Assert.Equal("remark", (string)sent["column"]);
                Assert.Equal("老客户 vip", (string)sent["value"]);
                Assert.Equal("add", (string)sent["tagact"]);
                Assert.Equal(5, (int)sent["tagid"]);
                // the page gets the customer record the server returned
                JObject pushed = JObject.Parse(card.Substring("app.pushCardData(".Length, card.Length - "app.pushCardData(".Length - 1));
                Assert.Equal("老客户 vip", (string)pushed["remark"]);
                Assert.Equal("Hangzhou", (string)pushed["city"]);
            }
            finally
            {
                GlobalContext.RemoveChatContext("wxuin1");
            }
        }

        [Fact]
        public void UnknownAccountOrContactSendsNothingAndNoTagWithoutTagAction()
        {
            var frm = StartMain();
            SignedInContact("wxuin2", "@bob");
            try
            {
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", SaveArgs("nosuchuin|@bob", "remark", "x").ToString());
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", SaveArgs("wxuin2|@nobody", "remark", "y").ToString());
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", SaveArgs("wxuin2|@bob", "tel", "13800000000").ToString());
                Assert.True(StartTests.Pump(() => PushedCard(frm) != null), string.Join("\n", JSRegistry.Scripts(frm)));
                var sent = Assert.Single(server.Rows("customercard"));
                Assert.Equal("tel", (string)sent["column"]);
                Assert.Null(sent["tagact"]);
                Assert.Null(sent["tagid"]);
            }
            finally
            {
                GlobalContext.RemoveChatContext("wxuin2");
            }
        }

        [Fact]
        public void UnreachableServerPushesNoCard()
        {
            var frm = StartMain();
            SignedInContact("wxuin3", "@cat");
            string serverURL = Config.ServerURL;
            int failures = StartTests.LoggedLines("RequestCustomerData: ");
            try
            {
                Config.ServerURL = "http://127.0.0.1:" + ClosedPort() + "/";
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", SaveArgs("wxuin3|@cat", "remark", "z").ToString());
                // the failure ends in the log before the card would be handed to the page
                Assert.True(StartTests.Pump(() => StartTests.LoggedLines("RequestCustomerData: ") > failures));
                Assert.Null(PushedCard(frm));
            }
            finally
            {
                Config.ServerURL = serverURL;
                GlobalContext.RemoveChatContext("wxuin3");
            }
        }
    }
}
