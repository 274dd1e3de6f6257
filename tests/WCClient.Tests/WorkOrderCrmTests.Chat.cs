using System;
using System.IO;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    public partial class WorkOrderCrmTests
    {
        // 在对话页面为会话发起工单（jsMainDialogueObject.setItem）：主窗体的新建工单窗口打开，其页面（页面脚本）
        // 载入后保存（savewo），提交时带上会话，返回的工单存入本地工单库；缓存里没有的会话不打开窗口
        [Fact]
        public void WorkOrderCreatedFromTheChatDesk()
        {
            StartTests.UseStandIn(server.Port, dir);
            frmMain main = StartTests.StartMain(dir);
            frmAddWorkOrder frm = AddWorkOrderWindow();
            string script = Path.Combine(dir, "pagescript-wo.txt");
            File.WriteAllText(script, "frmAddWorkOrder savewo [\"{\\\"title\\\":\\\"chat order\\\"}\"]\n");
            try
            {
                frm.Visible = false;
                JSRegistry.Call(main, "jsMainDialogueObject.setItem", "{\"ordernumber\":\"vNone\",\"ordertype\":0}");
                Assert.False(frm.Visible);

                server.Offer(new JObject { ["visitorid"] = "vWo" });
                Assert.True(StartTests.Pump(() => frmMain.GetCachedSession("vWo") != null));
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
                JSRegistry.Call(main, "jsMainDialogueObject.setItem", "{\"ordernumber\":\"vWo\",\"ordertype\":0}");
                Assert.True(frm.Visible);
                Assert.True(StartTests.Pump(() => LocalOrders("a.title='chat order'").Count == 1));
                Assert.Contains(server.Rows("workorder"), r => (string)r["title"] == "chat order" && (string)r["visitorid"] == "vWo");
            }
            finally
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
                frm.Visible = false;
                frm.Close();
                StartTests.CloseMains();
            }
        }
    }
}
