using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The settings window's channel modules and the material windows: each module's main
    /// path through the server stand-in, which also plays the platforms' hosts (Config.*Host).
    /// </summary>
    [Collection("UI")]
    public partial class ChannelsTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly StringWriter serverLog = new StringWriter();

        public ChannelsTests()
        {
            server.Log = TextWriter.Synchronized(serverLog);
            int port = server.Start(0);
            string host = "127.0.0.1:" + port;
            // as login sets them from the server's answer
            Config.ServerURL = "http://" + host + "/";
            Config.MPHost = Config.WeChatHost = Config.SMSHost = Config.DYHost = Config.QYHost = host;
            Config.WXKFHost = Config.APPKFHost = Config.BCPHost = host;
            Config.AccountID = 100001;
            Config.OperatorID = 1;
            // no token kept from an earlier test: each module fetches its platform's token from the stand-in (Tools/R.aspx)
            SettingCacheManager.RemoveCacheModel<TokenItem>();
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>The server log line of the call, after waiting for it.</summary>
        private string Served(string contains)
        {
            string line = null;
            StartTests.Pump(() => (line = serverLog.ToString().Split('\n').FirstOrDefault(l => l.Contains(contains))) != null);
            Assert.True(line != null, contains + " not served; server:\n" + serverLog);
            return line;
        }

        /// <summary>Opens the settings window (frmMain.ShowSetting) and loads the channel section as the page's menu does.</summary>
        private static frmSetting OpenChannels()
        {
            var frm = FormHelper.OpenForm<frmSetting>();
            Application.DoEvents();
            Config.Permission = (long)EnumOperatorPermission.k14;
            JSRegistry.Call(frm, "LoadModule", "wechat_setting");
            return frm;
        }

        private static string Script(Form frm, string prefix)
        {
            string found = null;
            StartTests.Pump(() => (found = JSRegistry.Scripts(frm).FirstOrDefault(s => s.Contains(prefix))) != null);
            Assert.True(found != null, prefix + " not run; scripts:\n" + string.Join("\n", JSRegistry.Scripts(frm)));
            return found;
        }

        [Fact]
        public void MaterialWindowListsAndReturnsTheChosenItem()
        {
            // as the chat page's caller opens it (JsMainDialogueObject: AppID, then AppData/Contenttype)
            var frm = new frmMPMaterial { AppID = "wx1" };
            frm.Show();
            Application.DoEvents();
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("SetData("))));

            JSRegistry.Call(frm, "jsMPMaterialObject.GetMaterialData", new JObject { ["pagecount"] = 10, ["begin"] = 1, ["media_type"] = "news" }.ToString());
            Assert.Contains("/accountapi/GetApiResult.ashx", Served("GetApiResult"));

            JSRegistry.Call(frm, "jsMPMaterialObject.RefreshToken", new JObject { ["appdata"] = "{\"id\":7}", ["content"] = "title", ["contenttype"] = 2 }.ToString());
            Assert.Equal(DialogResult.OK, frm.DialogResult);
            Assert.Equal("{\"id\":7}", frm.AppData);
            Assert.Equal(2, frm.Contenttype);
        }

        // A material change the server accepts is confirmed on the page.
        [Fact]
        public void TemplateMaterialChangeIsConfirmed()
        {
            var frm = new frmMPTemplate { AppID = "wx1" };
            frm.Show();
            Application.DoEvents();
            JSRegistry.Call(frm, "jsMPTemplateObject.ChangeMPEvent", "{\"id\":7}");
            Script(frm, "showSuccess(");
            frm.Close();
        }

        // A details reply without dest_url fills the item with an empty address.
        [Fact]
        public void MaterialDetailsWithoutAnAddressFillAnEmptyOne()
        {
            var frm = new frmMPMaterial { AppID = "wx1" };
            frm.Show();
            Application.DoEvents();
            JSRegistry.Call(frm, "jsMPMaterialObject.GetMaterialDetails", new JObject { ["appMsgStashToken"] = "t1" }.ToString());
            Assert.Equal("FillData('','t1')", Script(frm, "FillData("));
            frm.Close();
        }
    }
}
