using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using WCClient.Code;
using WCClient.Code.Common;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The settings window's Douyin and web-plugin pages (LoadModule "wechat_setting"): the Douyin platform through
    /// HttpUtil.DoYinHttpRequest and the server stand-in (Config.DYHost), the plugin's token through the page.
    /// </summary>
    public partial class ChannelsTests
    {
        [Fact]
        public void DouyinKeywordReplyAddedListedAndExported()
        {
            var frm = OpenChannels();
            string dir = Path.Combine(Path.GetTempPath(), "channels-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string reply = new JObject { ["keyword"] = "price", ["content"] = "see the shop" }.ToString(Newtonsoft.Json.Formatting.None);
                JSRegistry.Call(frm, "AppMemoryCleanFree.douyin.AddKeyWord", reply);
                Script(frm, reply + "(");
                Assert.Contains("/index.php", Served("_act=DouyinAddWordReply"));
                Assert.Equal("see the shop", (string)server.Rows("dykeyword").Single()["content"]);

                JSRegistry.Call(frm, "AppMemoryCleanFree.douyin.GetKeyWord", "{\"page\":\"1\"}");
                Assert.Contains("\"keyword\":\"price\"", Script(frm, "{\"page\":\"1\"}("));

                string file = Path.Combine(dir, "keywords.xls");
                StartTests.AnswerSaveDialog(file);
                JSRegistry.Call(frm, "AppMemoryCleanFree.douyin.ExportKeyWordReply", "[{\"paramname\":\"keyword\",\"paramvalue\":\"\"}]", "导出");
                Script(frm, "alert('" + MessageText.ExportSucceeded + "');");
                Served("_act=DouyinKeyAllWordReply");
                using (FileStream fs = File.OpenRead(file))
                {
                    var row = new HSSFWorkbook(fs).GetSheetAt(0).GetRow(1);
                    Assert.Contains("see the shop", row.Cells.Select(c => c.ToString()));
                }
            }
            finally
            {
                frm.Close();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The corp token the plugin page hands over, as the web server gave it to the page.</summary>
        private static string PluginToken(string token)
        {
            return new JObject
            {
                [WeChatResource.WebServerJsonParams_Result] = true,
                [WeChatResource.ResetWeChatKFTokenCallbackParam_GetTokenInfo] = "OpenSource",
                [WeChatResource.ResetWeChatKFTokenCallbackParam_CorpAccessToken] = token,
                [WeChatResource.ResetWeChatKFTokenCallbackParam_CorpExpires] = "7200",
                [WeChatResource.ResetWeChatKFTokenCallbackParam_CorpCid] = "12",
                [WeChatResource.WebServerJsonParams_data] = new JObject { ["expires"] = 7200 }
            }.ToString();
        }

        [Fact]
        public void WebPluginTokenRefreshed()
        {
            var frm = OpenChannels();
            try
            {
                JSRegistry.Call(frm, "AppMemoryCleanFree.webPlugin.RefreshWXKFAccessToken", PluginToken("kf-2"));
                Assert.Equal("kf-2", SettingCacheManager.WXKFSetting.WXKFAccessToken);
                Assert.Equal(7200, SettingCacheManager.WXKFSetting.WXKFExpires);
                Assert.Equal(12, Config.OperatorCid);
                Script(frm, WeChatResource.Chromium_MainFrame_RefreshWXKFAccessTokenCallBack + "{");
            }
            finally
            {
                frm.Close();
            }
        }

        [Fact]
        public void WebPluginTokenRefusedTellsThePageItIsNotAuthorized()
        {
            var frm = OpenChannels();
            try
            {
                JSRegistry.Call(frm, "AppMemoryCleanFree.webPlugin.RefreshWXKFAccessToken", PluginToken("kf-1"));
                var refused = new JObject
                {
                    [WeChatResource.WebServerJsonParams_Result] = false,
                    [WeChatResource.WebServerJsonParams_type] = WeChatResource.ResetWeChatKFTokenCallbackParam_type_NotAuthorized
                };
                JSRegistry.Call(frm, "AppMemoryCleanFree.webPlugin.RefreshWXKFAccessToken", refused.ToString());
                Script(frm, TokenMessageText.NotAuthorized());
                Script(frm, WeChatResource.Chromium_MainFrame_ConfiGetCorpInfoCallBack);
                Assert.Equal("kf-1", SettingCacheManager.WXKFSetting.WXKFAccessToken);
            }
            finally
            {
                frm.Close();
            }
        }

        // 刷新被拒但回复里仍带着令牌来源：缓存的令牌不变，页面得知失败
        [Fact]
        public void WebPluginTokenRefusalNamingItsSourceKeepsTheToken()
        {
            var frm = OpenChannels();
            try
            {
                JSRegistry.Call(frm, "AppMemoryCleanFree.webPlugin.RefreshWXKFAccessToken", PluginToken("kf-1"));
                var refused = new JObject
                {
                    [WeChatResource.WebServerJsonParams_Result] = false,
                    [WeChatResource.ResetWeChatKFTokenCallbackParam_GetTokenInfo] = "OpenSource"
                };
                JSRegistry.Call(frm, "AppMemoryCleanFree.webPlugin.RefreshWXKFAccessToken", refused.ToString());
                Script(frm, WeChatResource.Chromium_MainFrame_ConfiGetCorpInfoCallBack);
                Assert.Equal("kf-1", SettingCacheManager.WXKFSetting.WXKFAccessToken);
                Assert.Equal(7200, SettingCacheManager.WXKFSetting.WXKFExpires);
            }
            finally
            {
                frm.Close();
            }
        }

    }
}
