// Leave messages: tests of the leave-message window (part of WorkOrderCrmTests; uses its server and WaitForScript).
using System;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    public partial class WorkOrderCrmTests
    {
        private static frmLeaveMessage OpenLeaveMessage()
        {
            frmLeaveMessage frm = new frmLeaveMessage();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        // 回复留言：内容提交到服务器，页面收到回调
        [Fact]
        public void LeaveMessageReplied()
        {
            using (frmLeaveMessage frm = OpenLeaveMessage())
            {
                JSRegistry.Call(frm, "jsLeaveMessageObject.SendMessageToCustomer", "{\"id\":1,\"content\":\"reply\",\"sendmode\":1}");
                Assert.NotNull(WaitForScript(frm, "app.sendoamsgCallBack("));
                Assert.Contains(server.Rows("send"), r => (string)r["senderid"] == "1" && (string)r["content"] == "reply");
            }
        }

        // 标记留言已处理：状态提交到服务器，页面收到回调
        [Fact]
        public void LeaveMessageMarkedHandled()
        {
            using (frmLeaveMessage frm = OpenLeaveMessage())
            {
                JSRegistry.Call(frm, "jsLeaveMessageObject.DealLeaveMessage", "1");
                Assert.NotNull(WaitForScript(frm, "callbackDealLeaveMessage("));
                Assert.Contains(server.Rows("adminhandler"), r => (string)r["id"] == "1" && (string)r["state"] == "1");
            }
        }

        // 回复内容为空或 id 不对时不发请求
        [Theory]
        [InlineData("{\"id\":0,\"content\":\"x\",\"sendmode\":1}")]
        [InlineData("{\"id\":5,\"content\":\"\",\"sendmode\":1}")]
        public void EmptyReplyIsNotSent(string arg)
        {
            using (frmLeaveMessage frm = OpenLeaveMessage())
            {
                JSRegistry.Call(frm, "jsLeaveMessageObject.SendMessageToCustomer", arg);
                System.Threading.Thread.Sleep(300);
                Application.DoEvents();
                Assert.DoesNotContain(JSRegistry.Scripts(frm), x => x.StartsWith("app.sendoamsgCallBack("));
            }
        }
    }
}
