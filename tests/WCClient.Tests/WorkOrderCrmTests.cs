using System;
using System.Data.SQLite;
using System.IO;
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
    // 工单、留言、CRM、SCRM 窗口：经页面对象调用，服务器替身在本进程内
    public partial class WorkOrderCrmTests : IDisposable
    {
        private readonly string dir;
        private readonly ServerStandIn.StandInServer server = new ServerStandIn.StandInServer();
        private readonly string oldServer = Config.ServerURL;

        public WorkOrderCrmTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "wcclient-h11-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            Config.CacheDir = dir;
            Config.AccountID = 100001;
            Config.OperatorID = 1;
            Config.UserSetting = new SettingItem();
            // 与登录一样，把客户端指向服务器
            Config.ServerURL = "http://127.0.0.1:" + server.Start(0) + "/";
        }

        public void Dispose()
        {
            server.Stop();
            Config.ServerURL = oldServer;
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch { }
        }

        private static string WaitForScript(Form form, string start, string part = "")
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                string s = JSRegistry.Scripts(form).LastOrDefault(x => x.StartsWith(start) && x.Contains(part));
                if (s != null) return s;
                System.Threading.Thread.Sleep(20);
            }
            return null;
        }

        private static frmSCRM OpenSCRM()
        {
            frmSCRM frm = new frmSCRM();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        // SCRM 窗口打开后页面收到初始化数据，线索提交到服务器后页面收到回调
        [Fact]
        public void ScrmClueIsSavedToTheServer()
        {
            using (frmSCRM frm = OpenSCRM())
            {
                Assert.NotNull(WaitForScript(frm, "onClientLoaded("));
                JSRegistry.Call(frm, "jsSCrmObject.u_SCRMDataObjectSubmitFromJS", "{\"name\":\"clue1\",\"phone\":\"13800000000\"}");
                Assert.NotNull(WaitForScript(frm, "CallBackDataObjectSubmitFromJS(", "clue1"));
                Assert.Contains(server.Rows("root"), r => (string)r["name"] == "clue1" && (string)r["phone"] == "13800000000");
            }
        }

        // 线索列表：回调带回页码与每页条数；缺少页码时仍回调（数据为空）
        [Theory]
        [InlineData("{\"pageindex\":\"2\",\"pagesize\":\"10\"}", "{\"page\":\"2\",\"pagesize\":\"10\"")]
        [InlineData("{\"pagesize\":\"10\"}", "CallBackDataSubmitFromJS({}")]
        public void ScrmClueListAnswersThePage(string filter, string expected)
        {
            using (frmSCRM frm = OpenSCRM())
            {
                JSRegistry.Call(frm, "jsSCrmObject.u_SCRMDataSubmitFromJS", filter);
                string s = WaitForScript(frm, "CallBackDataSubmitFromJS(");
                Assert.NotNull(s);
                Assert.Contains(expected, s);
            }
        }

        private static frmWorkOrder Open()
        {
            frmWorkOrder frm = new frmWorkOrder();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        // 从程序的开始（页面脚本登录后的主窗口）经顶部菜单打开各窗口
        [Theory]
        [InlineData("ShowWorkOrder", typeof(frmWorkOrder))]
        [InlineData("ShowLeaveMessage", typeof(frmLeaveMessage))]
        [InlineData("ShowCRM", typeof(frmSCRM))]
        public void WindowOpensFromTheMainMenu(string menu, Type window)
        {
            StartTests.UseStandIn(server.Port, dir);
            string script = Path.Combine(dir, "pagescript.txt");
            File.WriteAllText(script, "frmLogin login [{\"AccountID\":100001,\"OperatorName\":\"kefu1\",\"Password\":\"123456\",\"LoginStatus\":1}]\n");
            Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
            frmMain main;
            try
            {
                main = new frmMain();
                main.Show();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
            }
            try
            {
                Assert.True(WaitFor(() => JSRegistry.Scripts(main).Any(x => x.StartsWith("app.onlineState("))));
                JSRegistry.Call(main, "jsMainTopObject." + menu);
                Assert.True(WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType() == window && f.Visible)));
            }
            finally
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == window).ToList())
                    f.Close();
                // 留着的主窗口会遇到已停的服务器并弹出提示框
                Config.UserSetting.CloseDotExit = false;
                main.Close();
                WaitFor(() => main.IsDisposed);
            }
        }

        private static WorkOrderItem Order(long id, int state)
        {
            return new WorkOrderItem { id = id, state = state, title = "t" + id, content = "c" + id, creator = 1, createtime = DateTime.Now };
        }

        // 打开工单窗口：三个页面对象都注册，页面加载后收到初始化数据
        [Fact]
        public void WorkOrderDeskOpensWithItsObjects()
        {
            using (frmWorkOrder frm = Open())
            {
                Assert.True(JSRegistry.Has(frm, "jsWorkOrderObject.LoadWorkOrders"));
                Assert.True(JSRegistry.Has(frm, "jsWorkOrderLeftObject.getorderlist"));
                Assert.True(JSRegistry.Has(frm, "jsWorkOrderDialogueObject.JSCreate"));
                Assert.NotNull(WaitForScript(frm, "win.MpMessage.readworkorderdata("));
            }
        }

        // 服务器上新建的工单：取数量时先同步到本地库，再在列表里出现
        [Fact]
        public void ServerWorkOrderSyncedCountedAndListed()
        {
            using (System.Net.WebClient web = new System.Net.WebClient())
            {
                web.UploadValues(Config.ServerURL + "_test/add", new System.Collections.Specialized.NameValueCollection
                {
                    { "family", "workorder" }, { "id", "41" }, { "state", "1" }, { "title", "from server" }, { "creator", "1" }
                });
            }
            using (frmWorkOrder frm = Open())
            {
                JSRegistry.Call(frm, "jsWorkOrderObject.LoadWorkOrdersCount");
                Assert.NotNull(WaitForScript(frm, "OnLoadWorkOrdersCount("));
                JSRegistry.Call(frm, "jsWorkOrderLeftObject.searchid", "41");
                Assert.Contains("\"id\":41", WaitForScript(frm, "loadorderlist(", "from server"));
            }
        }

        // 本地工单按页列出；按工单号查找只列出那一单
        [Fact]
        public void WorkOrdersListedAndSearchedById()
        {
            WorkOrderData data = new WorkOrderData();
            Assert.True(data.AddWorkOrderItem(Order(11, 1)));
            Assert.True(data.AddWorkOrderItem(Order(12, 2)));
            using (frmWorkOrder frm = Open())
            {
                JSRegistry.Call(frm, "jsWorkOrderLeftObject.init");
                string all = WaitForScript(frm, "loadorderlist(");
                Assert.Contains("\"id\":11", all);
                Assert.Contains("\"id\":12", all);

                JSRegistry.Call(frm, "jsWorkOrderLeftObject.searchid", "12");
                string one = WaitForScript(frm, "loadorderlist(", "\"count\":1");
                Assert.Contains("\"id\":12", one);
                Assert.DoesNotContain("\"id\":11", one);
                Assert.NotNull(frm.GetWorkOrderFromCache(12));
            }
        }

        // 按状态搜索：只列出该状态的工单
        [Fact]
        public void WorkOrdersSearchedByState()
        {
            WorkOrderData data = new WorkOrderData();
            data.AddWorkOrderItem(Order(61, 1));
            data.AddWorkOrderItem(Order(62, 2));
            using (frmWorkOrder frm = Open())
            {
                JSRegistry.Call(frm, "jsWorkOrderLeftObject.searchorder", "{\"state\":2}");
                string s = WaitForScript(frm, "loadorderlist(", "\"id\":62");
                Assert.NotNull(s);
                Assert.DoesNotContain("\"id\":61", s);
            }
        }

        // frmMain.ShowWorkOrder 对已开窗口调用 ReLoadList：取出那一单交给页面
        [Fact]
        public void ReLoadListSendsTheOneOrder()
        {
            new WorkOrderData().AddWorkOrderItem(Order(21, 1));
            using (frmWorkOrder frm = Open())
            {
                frm.ReLoadList(21);
                string s = WaitForScript(frm, "win.MpMessage.loadoneworkorder(");
                Assert.Contains("\"id\":21", s);
            }
        }

        // 服务器上的一张工单
        private void OfferOrder(long id)
        {
            using (System.Net.WebClient web = new System.Net.WebClient())
            {
                web.UploadValues(Config.ServerURL + "_test/add", new System.Collections.Specialized.NameValueCollection
                {
                    { "family", "workorder" }, { "id", id.ToString() }, { "state", "1" }, { "title", "t" + id }, { "creator", "1" }
                });
            }
        }

        private static bool WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < end && !done())
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }

        // 本地工单库里符合条件的工单（没有时为空表）
        private static System.Collections.Generic.List<WorkOrderItem> LocalOrders(string where)
        {
            return new WorkOrderData().GetWorkOrderList(where) ?? new System.Collections.Generic.List<WorkOrderItem>();
        }

        // 回复工单：内容提交到服务器，服务器返回的工单存入本地库
        [Fact]
        public void CommentIsPostedToTheServer()
        {
            OfferOrder(31);
            using (frmWorkOrder frm = Open())
            {
                JSRegistry.Call(frm, "jsWorkOrderDialogueObject.JSCreate", "{\"content\":\"hello\",\"orderid\":\"31\",\"replytype\":1}");
                Assert.True(WaitFor(() => LocalOrders("a.id=31").Count == 1));
                Assert.Contains(server.Rows("workordermsg"), r => (string)r["orderid"] == "31" && (string)r["content"] == "hello");
            }
        }

        // 派单、关单：服务器返回更新后的工单（updatemsg.update），存入本地库并交给页面
        [Theory]
        [InlineData("dispatch")]
        [InlineData("close")]
        public void OrderActionStoresTheServersUpdate(string act)
        {
            OfferOrder(51);
            using (frmWorkOrder frm = Open())
            {
                JSRegistry.Call(frm, "jsWorkOrderDialogueObject.OpenBrowserOrTask", "{\"act\":\"" + act + "\",\"orderid\":\"51\"}");
                Assert.NotNull(WaitForScript(frm, "updateDatabase(", "\"id\":51"));
                Assert.Contains(server.Rows("workorder"), r => (string)r["id"] == "51" && (string)r["act"] == act);
                Assert.Single(LocalOrders("a.id=51"));
                Assert.NotNull(frm.GetWorkOrderFromCache(51));
            }
        }

        // 服务器没有这张工单（拒绝）：页面只收到一段完整的 try/catch 提示脚本，不更新，本地库不变
        [Fact]
        public void RefusedOrderActionChangesNothing()
        {
            using (frmWorkOrder frm = Open())
            {
                JSRegistry.Call(frm, "jsWorkOrderDialogueObject.OpenBrowserOrTask", "{\"act\":\"dispatch\",\"orderid\":\"52\"}");
                Assert.NotNull(WaitForScript(frm, "try{", "}catch(e){}"));
                Assert.DoesNotContain(JSRegistry.Scripts(frm), x => x.StartsWith("updateDatabase("));
                Assert.Empty(LocalOrders("a.id=52"));
            }
        }

        // 程序只有一个新建工单窗口（Instance）；前一个测试已关闭（释放）它时换一个新的
        private static frmAddWorkOrder AddWorkOrderWindow()
        {
            if (frmAddWorkOrder.Instance.IsDisposed)
                typeof(frmAddWorkOrder).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            return frmAddWorkOrder.Instance;
        }

        // 在聊天里发起工单（个人微信会话 "账号|联系人"）：提交到服务器，返回的工单存入本地工单库
        [Fact]
        public void WorkOrderCreatedFromAChat()
        {
            frmAddWorkOrder frm = AddWorkOrderWindow();
            try
            {
                frm.CreateWorkOrder("wx1|c1", (int)EnumSelectedKind.wchat, "content", "new order");
                Application.DoEvents();
                Assert.True(frm.Visible);
                JSRegistry.Call(frm, "savewo", "{\"title\":\"new order\",\"content\":\"content\"}");
                Assert.True(WaitFor(() => LocalOrders("a.title='new order'").Count == 1));
                Assert.Contains(server.Rows("workorder"), r => (string)r["title"] == "new order" && (string)r["channel"] == "3");
                Assert.False(frm.Visible);
            }
            finally
            {
                // 隐藏的窗口关闭即释放
                frm.Visible = false;
                frm.Close();
            }
        }

        // 刷新已缓存的工单：服务器没有确认更新时页面显示错误，本地不变
        [Fact]
        public void UnconfirmedRefreshShowsTheError()
        {
            new WorkOrderData().AddWorkOrderItem(Order(71, 1));
            using (frmWorkOrder frm = Open())
            {
                frm.ReLoadList(71);
                Assert.NotNull(WaitForScript(frm, "win.MpMessage.loadoneworkorder(", "\"id\":71"));
                JSRegistry.Call(frm, "jsWorkOrderDialogueObject.ShowWorkOrderDownloadForm", "71");
                Assert.NotNull(WaitForScript(frm, "showError("));
                Assert.DoesNotContain(JSRegistry.Scripts(frm), x => x.StartsWith("loadOrder("));
            }
        }

        // 页面参数不对时什么都不做：没有参数、工单号不是数字或为 0
        [Theory]
        [InlineData("jsWorkOrderLeftObject.searchid", "abc")]
        [InlineData("jsWorkOrderLeftObject.searchid", "0")]
        [InlineData("jsWorkOrderDialogueObject.ShowWorkOrderDownloadForm", "-5")]
        [InlineData("jsWorkOrderObject.LoadWorkOrders", "{\"action\":\"nosuch\"}")]
        [InlineData("jsWorkOrderLeftObject.getorderlist", "null")]
        public void BadArgumentsAreIgnored(string path, string arg)
        {
            using (frmWorkOrder frm = Open())
            {
                Assert.NotNull(WaitForScript(frm, "win.MpMessage.readworkorderdata("));
                int before = JSRegistry.Scripts(frm).Count;
                JSRegistry.Call(frm, path, arg);
                System.Threading.Thread.Sleep(200);
                Application.DoEvents();
                Assert.Equal(before, JSRegistry.Scripts(frm).Count);
            }
        }

        private static frmCRM OpenCRM()
        {
            frmCRM frm = new frmCRM();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        // 页面经 $app 发给服务器的请求（动作, 客户数据），返回服务器的应答
        private static string CrmRequest(frmCRM frm, string act, string data)
        {
            return JSRegistry.Call(frm, "$app.WeChatHttpRequest", act, data).StringValue;
        }

        // 页面调用 $app 的查询函数后交给页面的下一份数据（pageData=... 或 listData=...）
        private static string NextData(frmCRM frm, string start, Action call)
        {
            int before = JSRegistry.Scripts(frm).Count(x => x.StartsWith(start));
            call();
            Assert.True(WaitFor(() => JSRegistry.Scripts(frm).Count(x => x.StartsWith(start)) > before));
            return JSRegistry.Scripts(frm).Last(x => x.StartsWith(start));
        }

        // 开始查询：把服务器上的客户同步到本地库，再把第一页交给页面
        private static string Search(frmCRM frm, string filter)
        {
            return NextData(frm, "pageData=", () => JSRegistry.Call(frm, "$app.BeginSearch", filter));
        }

        private static CustomItem LocalCustomer(string customid)
        {
            return new CRMData().GetCustomItem("customid='" + customid + "'", false);
        }

        // 新增客户：提交到服务器，查询时同步到本地库并列出
        [Fact]
        public void CrmCustomerAddedAndListed()
        {
            using (frmCRM frm = OpenCRM())
            {
                Assert.Contains("\"customid\":\"a1\"", CrmRequest(frm, "addcustom", "{\"customid\":\"a1\",\"name\":\"Alice\"}"));
                Assert.Contains("\"name\":\"Alice\"", Search(frm, "{}"));
                Assert.Equal("Alice", LocalCustomer("a1").name);
            }
        }

        // 按名称查找：只列出名称含关键字的客户
        [Fact]
        public void CrmCustomerSearchedByName()
        {
            using (frmCRM frm = OpenCRM())
            {
                CrmRequest(frm, "addcustom", "{\"name\":\"Alice\"}");
                CrmRequest(frm, "addcustom", "{\"name\":\"Bob\"}");
                string s = Search(frm, "{\"From\":\"Ali\"}");
                Assert.Contains("\"name\":\"Alice\"", s);
                Assert.DoesNotContain("\"name\":\"Bob\"", s);
            }
        }

        // 修改客户：服务器上的修改在下次查询时同步到本地库
        [Fact]
        public void CrmCustomerEdited()
        {
            using (frmCRM frm = OpenCRM())
            {
                CrmRequest(frm, "addcustom", "{\"customid\":\"a1\",\"name\":\"Alice\"}");
                Search(frm, "{}");
                CrmRequest(frm, "editcustom", "{\"customid\":\"a1\",\"name\":\"Alicia\",\"tel\":\"555\"}");
                Assert.Contains("\"name\":\"Alicia\"", Search(frm, "{}"));
                Assert.Equal("555", LocalCustomer("a1").tel);
            }
        }

        // 删除客户：同步后本地标记为已删除，不再列出
        [Fact]
        public void CrmCustomerDeleted()
        {
            using (frmCRM frm = OpenCRM())
            {
                CrmRequest(frm, "addcustom", "{\"customid\":\"a1\",\"name\":\"Alice\"}");
                Assert.Contains("\"name\":\"Alice\"", Search(frm, "{}"));
                CrmRequest(frm, "delcustom", "{\"customid\":\"a1\"}");
                Assert.DoesNotContain("\"name\":\"Alice\"", Search(frm, "{}"));
                Assert.Equal(1, LocalCustomer("a1").isdel);
            }
        }

        // 没有数据统计权限时只列出自己的客户
        [Theory]
        [InlineData(0L, false)]
        [InlineData((long)EnumOperatorPermission.k8, true)]
        public void OthersCustomersListedOnlyWithPermission(long permission, bool listed)
        {
            long old = Config.Permission;
            Config.Permission = permission;
            try
            {
                using (frmCRM frm = OpenCRM())
                {
                    CrmRequest(frm, "addcustom", "{\"name\":\"Mine\"}");
                    CrmRequest(frm, "addcustom", "{\"name\":\"Theirs\",\"owner\":2}");
                    string s = Search(frm, "{}");
                    Assert.Contains("\"name\":\"Mine\"", s);
                    Assert.Equal(listed, s.Contains("\"name\":\"Theirs\""));
                }
            }
            finally
            {
                Config.Permission = old;
            }
        }

        // 翻页：按页码读取本地库，20 条一页，页数向上取整
        [Fact]
        public void CrmPageChangeListsTheNextPage()
        {
            using (frmCRM frm = OpenCRM())
            {
                for (int i = 0; i < 21; i++)
                    CrmRequest(frm, "addcustom", "{\"name\":\"n" + i + "\"}");
                Assert.Contains("\"pageCount\":2", Search(frm, "{}"));
                string s = NextData(frm, "listData=", () => JSRegistry.Call(frm, "$app.PageChange", "2"));
                Assert.Contains("\"pageIndex\":2", s);
                Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(s, "\"customid\":").Count);
            }
        }

        private static frmLeaveMessage OpenLeaveMessage()
        {
            frmLeaveMessage frm = new frmLeaveMessage();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        // 服务器上的一条留言（列表经 /api/LeaveMessage/List 读取）
        private void OfferLeaveMessage()
        {
            using (System.Net.WebClient web = new System.Net.WebClient())
            {
                web.UploadValues(Config.ServerURL + "_test/add", new System.Collections.Specialized.NameValueCollection
                {
                    { "family", "leavemessage" }, { "id", "1" }, { "visitorid", "v1" }, { "notes", "please call" }
                });
            }
        }

        // 留言列出
        [Fact]
        public void LeaveMessagesListed()
        {
            OfferLeaveMessage();
            using (frmLeaveMessage frm = OpenLeaveMessage())
            {
                JSRegistry.Call(frm, "jsLeaveMessageObject.LoadMessageList", "{\"pageindex\":1}");
                Assert.Contains("please call", WaitForScript(frm, "leavemessageapp.init({"));
            }
        }

        // 查看列表里的一条留言：带回留言与回复记录
        [Fact]
        public void LeaveMessageViewed()
        {
            OfferLeaveMessage();
            using (System.Net.WebClient web = new System.Net.WebClient())
            {
                web.UploadValues(Config.ServerURL + "_test/add", new System.Collections.Specialized.NameValueCollection
                {
                    { "family", "send" }, { "senderid", "1" }, { "content", "called back" }
                });
            }
            using (frmLeaveMessage frm = OpenLeaveMessage())
            {
                JSRegistry.Call(frm, "jsLeaveMessageObject.LoadMessageList", "{\"pageindex\":1}");
                Assert.NotNull(WaitForScript(frm, "leavemessageapp.init({"));
                JSRegistry.Call(frm, "jsLeaveMessageObject.LoadRecordItem", "1");
                string s = WaitForScript(frm, "DisplayRecordItem(");
                Assert.Contains("please call", s);
                Assert.Contains("called back", s);
            }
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
