using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code.JSObjects;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The settings window's channel section (LoadModule "wechat_setting"): each module's main path through the
    /// channel requests of frmSetting.ChannelRequests.cs and the server stand-in.
    /// </summary>
    public partial class ChannelsTests
    {
        [Fact]
        public void SmsTemplateSavedAndMessageSent()
        {
            var frm = OpenChannels();
            try
            {
                JSRegistry.Call(frm, "AppMemoryCleanFree.message.SubmitSmsData", new JObject { ["title"] = "welcome", ["content"] = "hello {name}" }.ToString());
                Script(frm, SmsTips.SubmitSuccessTip());

                JSRegistry.Call(frm, "AppMemoryCleanFree.message.SendSmsData", new JObject { ["tel"] = "13800138000", ["content"] = "hello" }.ToString());
                Script(frm, SmsTips.SendSuccessTip());
                // with the token the stand-in handed out
                Assert.Contains("/JSON/100001/", Served("/Sms/Send"));
                Assert.Contains("/token/token-9SMSAccessToken-100001", Served("/Sms/Send"));
            }
            finally
            {
                frm.Close();
            }
        }

        [Fact]
        public void DataAnalysisSummaryShown()
        {
            // the platform gathers an account's figures itself
            using (var web = new WebClient())
                web.UploadValues(WCClient.Code.Config.ServerURL + "_test/add", new NameValueCollection { { "family", "accountsummary" }, { "WXID", "wx1" }, { "users", "12" } });
            var frm = OpenChannels();
            try
            {
                JSRegistry.Call(frm, "AppMemoryCleanFree.wechatDataAnalysis.GetAccountSummary", "{\"WXID\":\"wx1\"}");
                Assert.Contains("\"users\": 12", Script(frm, "go.Allocation.GetAccountSummaryCallback("));
            }
            finally
            {
                frm.Close();
            }
        }

        [Fact]
        public void WxkfRoutingRuleSaved()
        {
            var frm = OpenChannels();
            try
            {
                var rule = new JObject { ["name"] = "vip", ["keyword"] = "price", ["accepter"] = "kefu1" };
                JSRegistry.Call(frm, "AppMemoryCleanFree.wxkf.saveRuleItem", new JObject { ["rule_obj"] = rule.ToString() }.ToString());
                Script(frm, "alert('" + WCClient.Code.Common.TipText.SaveSuccess() + "');");
                Assert.Contains("/wxkf/100001/", Served("_act=wxkfaddreplyrule"));
                Assert.Equal("kefu1", (string)server.Rows("wxkfrule").Single()["rule_obj"]["accepter"]);
            }
            finally
            {
                frm.Close();
            }
        }

        // The rules page of a live settings window gets the saved rules as its paged list.
        [Fact]
        public void WxkfRuleListFilledOnTheLivePage()
        {
            var frm = OpenChannels();
            try
            {
                JSRegistry.Call(frm, "AppMemoryCleanFree.wxkf.saveRuleItem", new JObject { ["rule_obj"] = "{\"name\":\"vip\"}" }.ToString());
                Script(frm, "alert('" + WCClient.Code.Common.TipText.SaveSuccess() + "');");
                JSRegistry.Call(frm, "AppMemoryCleanFree.wxkf.rulesPageLoad", "{\"page\":1,\"limit\":10}");
                Script(frm, "FillRuleToList(");
                StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.Contains("\"list\"")));
                string last = JSRegistry.Scripts(frm).Last(s => s.StartsWith("FillRuleToList("));
                Assert.Contains("\"list\"", last);
                Assert.Contains("\"total\": 1", last);
            }
            finally
            {
                frm.Close();
            }
        }
    }
}
