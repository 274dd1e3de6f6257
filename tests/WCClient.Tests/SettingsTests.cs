using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The settings window as frmMain.ShowSetting opens it: the page's LoadModule call, the
    /// permission rule, and each organisation/service-rule module's main path through the server
    /// stand-in.
    /// </summary>
    [Collection("UI")]
    public class SettingsTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly StringWriter serverLog = new StringWriter();
        private readonly frmSetting frm;

        public SettingsTests()
        {
            server.Log = TextWriter.Synchronized(serverLog);
            int port = server.Start(0);
            // as login sets it: "http://" + host + "/"
            Config.ServerURL = "http://127.0.0.1:" + port + "/";
            Config.AccountID = 100001;
            Config.OperatorID = 1;
            Config.Permission = 0;
            // frmMain.ShowSetting
            frm = FormHelper.OpenForm<frmSetting>();
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (!frm.IsDisposed)
            {
                frm.Close();
            }
            server.Stop();
        }

        /// <summary>Loads a module as the page's menu does, for an operator holding that permission.</summary>
        private void LoadModule(string module, EnumOperatorPermission permission)
        {
            Config.Permission = (long)permission;
            JSRegistry.Call(frm, "LoadModule", module);
        }

        /// <summary>Calls a function of the module's object as the page does.</summary>
        private void Call(string path, params object[] args)
        {
            JSRegistry.Call(frm, "AppMemoryCleanFree." + path, args);
        }

        /// <summary>The first script, after those already seen, that starts with the prefix.</summary>
        private string Script(string prefix, int skip = 0)
        {
            string found = null;
            StartTests.Pump(() => (found = JSRegistry.Scripts(frm).Skip(skip).FirstOrDefault(s => s.StartsWith(prefix))) != null);
            Assert.True(found != null, prefix + " not run; scripts:\n" + string.Join("\n", JSRegistry.Scripts(frm)) + "\nserver:\n" + serverLog);
            return found;
        }

        /// <summary>The first script run after the first <paramref name="skip"/> that starts with one of the prefixes.</summary>
        private string Next(int skip, params string[] prefixes)
        {
            string found = null;
            StartTests.Pump(() => (found = JSRegistry.Scripts(frm).Skip(skip).FirstOrDefault(s => prefixes.Any(p => s.StartsWith(p)))) != null);
            Assert.True(found != null, string.Join("|", prefixes) + " not run; scripts:\n" + string.Join("\n", JSRegistry.Scripts(frm)) + "\nserver:\n" + serverLog);
            return found;
        }

        private int Seen => JSRegistry.Scripts(frm).Count;

        /// <summary>The server log line of the call, after waiting for it.</summary>
        private string Served(string contains)
        {
            string line = null;
            StartTests.Pump(() => (line = serverLog.ToString().Split('\n').FirstOrDefault(l => l.Contains(contains))) != null);
            Assert.True(line != null, contains + " not served; server:\n" + serverLog);
            return line;
        }

        [Fact]
        public void MainWindowOpensSettingsAndThePageLoadsAModule()
        {
            // one settings window at a time: FormHelper.OpenForm activates an open one
            frm.Close();
            string dir = Path.Combine(Path.GetTempPath(), "wcc-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "pagescript.txt");
            File.WriteAllText(script, "frmLogin login [{\"AccountID\":100001,\"OperatorName\":\"kefu1\",\"Password\":\"123456\",\"LoginStatus\":1}]\n"
                + "frmSetting LoadModule [\"company_setting\"]\n");
            WCClient.Properties.Settings.Default.PrivateHost = new Uri(Config.ServerURL).Authority;
            WCClient.Properties.Settings.Default.CacheFolder = dir;
            WCClient.Properties.Settings.Default.ShowGuidePage = false;
            Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
            frmMain main = null;
            frmSetting settings = null;
            try
            {
                main = new frmMain();
                main.Show();
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(main).Any(s => s.StartsWith("app.onlineState("))));
                JSRegistry.Call(main, "jsMainTopObject.ShowSetting");
                settings = Application.OpenForms.OfType<frmSetting>().Single();
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(settings).Contains("company.init();")), string.Join("\n", JSRegistry.Scripts(settings)));
                Assert.True(JSRegistry.Has(settings, "AppMemoryCleanFree.company"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
                settings?.Close();
                if (main != null)
                {
                    // a main window left open would meet the stopped server and show its error box to later tests
                    Config.UserSetting.CloseDotExit = false;
                    main.Close();
                    StartTests.Pump(() => main.IsDisposed);
                }
            }
        }

        [Theory]
        [InlineData("company_setting", EnumOperatorPermission.k10, "company")]
        [InlineData("group_setting", EnumOperatorPermission.k11, "operatorGroup")]
        [InlineData("operator_role", EnumOperatorPermission.k12, "operatorRole")]
        [InlineData("allot_setting", EnumOperatorPermission.k17, "allot")]
        [InlineData("invite", EnumOperatorPermission.k18, "invite")]
        [InlineData("label", EnumOperatorPermission.k19, "label")]
        [InlineData("customer", EnumOperatorPermission.k20, "customer")]
        [InlineData("workorder_settings", EnumOperatorPermission.k30, "workOrderSetting")]
        [InlineData("anti_setting", EnumOperatorPermission.k33, "antiSetting")]
        [InlineData("chat_rule", EnumOperatorPermission.k37, "chatRule")]
        [InlineData("evaluate_setting", EnumOperatorPermission.k39, "evaluateSetting")]
        [InlineData("survey_form", EnumOperatorPermission.k40, "surveyForm")]
        [InlineData("appraise", EnumOperatorPermission.k42, "appraise")]
        [InlineData("sensitive_setting", EnumOperatorPermission.k51, "sensitive")]
        [InlineData("wechat_setting", EnumOperatorPermission.k14, "wechatSetting")]
        public void ModuleLoadsOnlyWithItsPermission(string module, EnumOperatorPermission permission, string name)
        {
            // without the permission: the page gets the notice and no object
            LoadModule(module, EnumOperatorPermission.k4 | EnumOperatorPermission.k7);
            Assert.False(JSRegistry.Has(frm, "AppMemoryCleanFree." + name));
            Assert.Equal("actionResult({error:'true',errmsg:'" + Lang.NoPermissionTip + "'})", JSRegistry.Scripts(frm).Last());

            // with it: the object is registered and started
            LoadModule(module, permission);
            Assert.True(JSRegistry.Has(frm, "AppMemoryCleanFree." + name));
            Assert.Equal(name + ".init();", JSRegistry.Scripts(frm).Last());
        }

        [Theory]
        [InlineData("personal_setting", "personal")]
        [InlineData("fastreply", "fastReply")]
        [InlineData("autoreply_setting", "autoReply")]
        [InlineData("autokeyword", "autoKeyword")]
        [InlineData("wework", "weworkParam")]
        public void ModuleWithoutPermissionLoadsForEveryOperator(string module, string name)
        {
            Config.Permission = 0;
            JSRegistry.Call(frm, "LoadModule", module);
            Assert.True(JSRegistry.Has(frm, "AppMemoryCleanFree." + name));
            Assert.Equal(name + ".init();", JSRegistry.Scripts(frm).Last());
        }

        [Fact]
        public void AutoKeywordGetsTheIdThePageMenuPasses()
        {
            JSRegistry.Call(frm, "LoadModule", "autokeyword", "42");
            Assert.Equal("autoKeyword.init();autoKeyword.id=42", JSRegistry.Scripts(frm).Last());
        }

        [Fact]
        public void ChannelSectionRegistersEveryChannelObjectBeforeItStarts()
        {
            LoadModule("wechat_setting", EnumOperatorPermission.k14);
            var names = JSRegistry.Paths(frm).Where(p => p.StartsWith("AppMemoryCleanFree.") && p.Count(c => c == '.') == 1).Select(p => p.Substring("AppMemoryCleanFree.".Length));
            Assert.Equal(new[] { "douyin", "message", "webPlugin", "wechatAddressBook", "wechatDataAnalysis", "wechatManagement", "wechatMass", "wechatMedia", "wechatMoments",
                "wechatProgram", "wechatQiye", "wechatSetting", "wechatTranspond", "weworkParam", "wxkf" }, names.OrderBy(n => n, StringComparer.Ordinal).ToArray());
        }

        [Fact]
        public void LoadingAModuleDropsTheObjectsOfTheOneBefore()
        {
            LoadModule("label", EnumOperatorPermission.all);
            LoadModule("appraise", EnumOperatorPermission.all);
            Assert.False(JSRegistry.Has(frm, "AppMemoryCleanFree.label"));
            Assert.True(JSRegistry.Has(frm, "AppMemoryCleanFree.appraise"));
        }

        [Fact]
        public void CompanyAddListChangeDelete()
        {
            LoadModule("company_setting", EnumOperatorPermission.k10);
            int seen = Seen;
            Call("company.insertCompany", "{\"name\":\"c1\"}");
            Assert.Contains("\"name\":\"c1\"", Script("insertCompanySuccess(", seen));
            Served("operate=insertCompany");

            seen = Seen;
            Call("company.getCompanys");
            Assert.Contains("\"name\":\"c1\"", Script("setCompanys(", seen));

            seen = Seen;
            Call("company.updateCompany", "{\"id\":1,\"name\":\"c2\"}", "{\"id\":1,\"name\":\"c1\"}");
            Assert.Contains("\"name\":\"c2\"", Script("refreshCompany(", seen));
            Assert.Equal("c2", (string)server.Rows("company").Single()["name"]);

            seen = Seen;
            Call("company.deleteCompany", "1");
            Assert.Equal("deleteCompanySuccess(1)", Script("deleteCompanySuccess(", seen));
            Assert.Empty(server.Rows("company"));
        }

        [Fact]
        public void OperatorRoleAddListChangeDelete()
        {
            LoadModule("operator_role", EnumOperatorPermission.k12);
            int seen = Seen;
            Call("operatorRole.getPermissionItemList", "{\"Name\":\"r1\"}");
            Assert.Contains("\"Name\":\"r1\"", Next(seen, "thisController.addRole(", "MessageBox.show("));
            seen = Seen;
            Call("operatorRole.getRoleList");
            Assert.Contains("\"roleid\":1,\"Name\":\"r1\"", Next(seen, "thisController.setRoleList(", "MessageBox.show("));
            seen = Seen;
            Call("operatorRole.saveRole", "{\"roleid\":1,\"Name\":\"r2\"}");
            Assert.Contains("\"Name\":\"r2\"", Next(seen, "thisController.updateRole(", "MessageBox.show("));
            seen = Seen;
            Call("operatorRole.deleteRole", "1");
            Assert.Equal("thisController.deleteRole(1);", Next(seen, "thisController.deleteRole(", "MessageBox.show("));
            Assert.Empty(server.Rows("role"));
            // deleted already: the server refuses (isError) and the page gets the warning
            seen = Seen;
            Call("operatorRole.deleteRole", "1");
            Assert.StartsWith("MessageBox.show(\"warning\",", Next(seen, "thisController.deleteRole(", "MessageBox.show("));
        }

        // After a role is added the page is sent to the role's edit address in a script that parses.
        [Fact]
        public void OperatorRoleAddedOpensTheEditAddress()
        {
            LoadModule("operator_role", EnumOperatorPermission.k12);
            int seen = Seen;
            Call("operatorRole.getPermissionItemList", "{\"Name\":\"r1\"}");
            string open = Next(seen, "thisController.show404(", "MessageBox.show(");
            Assert.StartsWith("thisController.show404('/app/wx/account/user/edit.do?aid=", open);
            Assert.EndsWith("');", open);
        }

        [Fact]
        public void LabelAddListChangeDelete()
        {
            LoadModule("label", EnumOperatorPermission.k19);
            int seen = Seen;
            Call("label.addLabel", "{\"name\":\"l1\"}");
            Assert.StartsWith("showSuccess(", Next(seen, "showSuccess(", "showError("));
            seen = Seen;
            Call("label.getCache");
            Assert.Contains("\"name\":\"l1\"", Next(seen, "getLabelCallback(", "showError("));
            seen = Seen;
            Call("label.updateLabel", "{\"id\":1,\"name\":\"l2\"}");
            Assert.StartsWith("showSuccess(", Next(seen, "showSuccess(", "showError("));
            seen = Seen;
            Call("label.deleteLabel", "1");
            Assert.StartsWith("showSuccess(", Next(seen, "showSuccess(", "showError("));
        }

        [Fact]
        public void CustomerFieldAddListChangeDelete()
        {
            // these calls read the reply's "success" as a refusal flag, so the page's answer is
            // not checked here: the server side of each call is
            LoadModule("customer", EnumOperatorPermission.k20);
            int seen = Seen;
            Call("customer.create", "{\"name\":\"f1\"}");
            Next(seen, "set_customer(", "show_msgbox(");
            Assert.Equal("f1", (string)server.Rows("dictionary").Single()["name"]);
            seen = Seen;
            Call("customer.load", "{}");
            Next(seen, "Dom.customers.refresh_customer(", "show_msgbox(");
            Assert.Contains("-> List dictionary", Served("_act=list"));
            seen = Seen;
            Call("customer.update", "{\"id\":1,\"name\":\"f2\"}");
            Next(seen, "show_tip(", "show_msgbox(");
            // a field's change is saved with the settings
            Served("_act=" + StringResources.Get(43522));
            seen = Seen;
            Call("customer.delete", "1");
            Next(seen, "remove_customer(", "show_msgbox(");
            Assert.Contains("-> Remove dictionary", Served("_act=delete"));
        }

        [Fact]
        public void WorkOrderColumnAddListChangeDelete()
        {
            LoadModule("workorder_settings", EnumOperatorPermission.k30);
            int seen = Seen;
            Call("workOrderSetting.addWorkOrderColumn", "{\"name\":\"c1\"}");
            Assert.Contains("\"name\":\"c1\"", Next(seen, "addColumnByEnd(", "showError("));
            seen = Seen;
            Call("workOrderSetting.getWorkOrderColumn");
            Next(seen, "getColumnsByEnd(", "showError(");
            seen = Seen;
            Call("workOrderSetting.editWorkOrderColumn", "{\"id\":1,\"name\":\"c2\"}");
            Assert.Contains("\"name\":\"c2\"", Next(seen, "editColumnByEnd(", "showError("));
            seen = Seen;
            Call("workOrderSetting.setFilterColumn", "1");
            Assert.Equal("removeColumnByEnd(1);", Next(seen, "removeColumnByEnd(", "showError("));
        }

        [Fact]
        public void AntiHarassmentAddChangeDelete()
        {
            LoadModule("anti_setting", EnumOperatorPermission.k33);
            int seen = Seen;
            Call("antiSetting.AddAEAntiSetting", "{\"ipsstart\":\"10.0.0.1\",\"ipsend\":\"10.0.0.9\",\"expirekind\":0}");
            Assert.Contains("10.0.0.1", Next(seen, "refreshBlackList(", "JSObjBack.Error("));
            seen = Seen;
            Call("antiSetting.UpdateAnti", "{\"id\":1,\"ipsstart\":\"10.0.0.2\",\"ipsend\":\"10.0.0.9\",\"expirekind\":0}");
            Assert.StartsWith("JSObjBack.Success(", Next(seen, "JSObjBack."));
            seen = Seen;
            Call("antiSetting.DeleteAnti", "{\"id\":1}");
            Assert.StartsWith("JSObjBack.Success(", Next(seen, "JSObjBack."));
        }

        [Fact]
        public void EvaluationDictionaryAddListChangeDelete()
        {
            // these calls read the reply's "success" as a refusal flag, so the page's answer is
            // not checked here: the server side of each call is
            LoadModule("evaluate_setting", EnumOperatorPermission.k39);
            int seen = Seen;
            Call("evaluateSetting.addDictionary", "{\"name\":\"e1\"}");
            Next(seen, "appendDictionary(", "showError(");
            Assert.Equal("e1", (string)server.Rows("dictionary").Single()["name"]);
            seen = Seen;
            Call("evaluateSetting.bindDictionary", "{}");
            Next(seen, "bindDictionaryData(", "showError(");
            Assert.Contains("-> List", Served("_act=getSDict"));
            seen = Seen;
            Call("evaluateSetting.saveDictionary", "{\"id\":1,\"name\":\"e2\"}");
            Next(seen, "updateDictionary(", "showError(");
            Assert.Contains(server.Rows("dictionary"), r => (string)r["name"] == "e2");
            seen = Seen;
            Call("evaluateSetting.deleteDictionary", "1");
            Next(seen, "removeDictionary(", "showError(");
            Assert.Single(server.Rows("dictionary"));
        }

        [Fact]
        public void ChatRuleSaveAndLoad()
        {
            LoadModule("chat_rule", EnumOperatorPermission.k37);
            int seen = Seen;
            Call("chatRule.Soft_Save", "{\"rule1\":\"1\"}");
            Assert.StartsWith("showSuccess(", Next(seen, "showSuccess(", "showError("));
            Call("chatRule.Soft_GetValue");
            Served("/Setting/Get");
        }

        [Fact]
        public void InvitationSaveAndLoad()
        {
            LoadModule("invite", EnumOperatorPermission.k18);
            int seen = Seen;
            Call("invite.SaveData", "{\"ckxq\":\"1\"}");
            Next(seen, "main.Callback");
            Call("invite.GetData");
            Served("/Setting/Get");
        }

        [Fact]
        public void SurveyFormSaveAndLoad()
        {
            LoadModule("survey_form", EnumOperatorPermission.k40);
            int seen = Seen;
            Call("surveyForm.SetSqlitePython", "[{\"paramname\":\"p1\",\"paramvalue\":\"1\"}]");
            Assert.Equal("doResponseCallBack('success','更新参数成功');", Next(seen, "doResponseCallBack("));
            seen = Seen;
            Call("surveyForm.setSingleSettingParam", "{\"paramname\":\"p1\",\"paramvalue\":\"2\"}");
            Assert.Equal("doResponseCallBack('success','更新参数成功');", Next(seen, "doResponseCallBack("));
            Call("surveyForm.doChangeMainpage", "{}");
            Served("/Setting/Get");
        }

        [Fact]
        public void AppraisalSaveAndLoad()
        {
            LoadModule("appraise", EnumOperatorPermission.k42);
            int seen = Seen;
            Call("appraise.UpdateSettings", "{\"paramname\":\"recallnum\",\"paramvalue\":\"3\"}");
            Next(seen, "NIMSettingApp.");
            Call("appraise.GetSettings");
            Served("/Setting/Get");
        }

        [Fact]
        public void SensitiveWordSaveAndLoad()
        {
            LoadModule("sensitive_setting", EnumOperatorPermission.k51);
            int seen = Seen;
            Call("sensitive.UpdateSettings", "[{\"paramname\":\"sensenable\",\"paramvalue\":\"1\"}]");
            Assert.StartsWith("showSuccess(", Next(seen, "showSuccess(", "showError("));
            Call("sensitive.GetLicenses");
            Served("/Setting/Get");
        }

        [Fact]
        public void AllotSaveAndLoad()
        {
            LoadModule("allot_setting", EnumOperatorPermission.k17);
            // the page's names for the allot functions are hidden strings: saveAllotOperators,
            // saveAllotSetting, updateAllotSetting, getSysSettings in the order they are added
            var names = JSRegistry.Paths(frm).Where(p => p.StartsWith("AppMemoryCleanFree.allot.")).Select(p => p.Substring("AppMemoryCleanFree.".Length)).ToList();
            int seen = Seen;
            Call(names[1], "{\"mode\":\"1\"}");
            Assert.Contains(Lang.SaveSuccess(), Next(seen, WCLang.GetLang(119420)));
            Call(names[3]);
            Served("/Setting/Get");
        }

        [Fact]
        public void OperatorGroupAddListDelete()
        {
            LoadModule("group_setting", EnumOperatorPermission.k11);
            int seen = Seen;
            Call("operatorGroup.AddOperatorGroup", "{\"OperatorName\":\"g1\",\"groupname\":\"g1\"}");
            Assert.Contains("\"groupname\":\"g1\"", Next(seen, "insertOperatorGroupSuccess(", "actionResult({error:'true'"));
            Assert.Contains("_act=AddOperatorGroup -> Add", Served("_act=AddOperatorGroup"));
            Call("operatorGroup.GetOperatorGroups");
            Served("-> List");
            seen = Seen;
            Call("operatorGroup.DelOperatorGroups", "{\"id\":1}");
            Next(seen, "deleteOperatorGroupSuccess(", "actionResult({error:'true'");
            Assert.Contains("-> Remove", Served("_act=DelOperatorGroups"));
        }

        [Fact]
        public void NoPermissionOperatorCannotAddAGroupToTheDefaultGroup()
        {
            LoadModule("group_setting", EnumOperatorPermission.k11);
            Call("operatorGroup.AddOperatorGroup", "{\"OperatorName\":\"default\",\"OperatorID\":1000}");
            Assert.Equal(LangStringResource.NOPERMISSION_ADDOPERATORGROUP, JSRegistry.Scripts(frm).Last());
            Assert.DoesNotContain("AddOperatorGroup", serverLog.ToString());
        }
    }
}
