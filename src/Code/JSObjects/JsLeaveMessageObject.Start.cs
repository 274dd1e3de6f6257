using System;
using System.Collections.Generic;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 留言板：页面调用的方法
    /// </summary>
    public partial class JsLeaveMessageObject : JSObject
    {
        /// <summary>
        /// 留言窗体
        /// </summary>
        private frmLeaveMessage wf = null;

        /// <summary>
        /// 列表条件：状态、时间段（页面没给时不限）、工作室
        /// </summary>
        private int status = 0;
        private DateTime begintime = DateTime.MinValue;
        private DateTime endtime = DateTime.MaxValue;
        private long studioid = 0;

        /// <summary>
        /// 已读取的留言（按id）
        /// </summary>
        private Dictionary<long, LeaveMessageItem> messages = new Dictionary<long, LeaveMessageItem>();

        internal JsLeaveMessageObject(frmLeaveMessage frm)
        {
            this.wf = frm;

            this.AddFunction("LoadMessageList").Execute += OnLoadMessageList;
            this.AddFunction("LoadRecordItem").Execute += OnLoadRecordItem;
            this.AddFunction("SendMessageToCustomer").Execute += OnSendMessageToCustomer;
            this.AddFunction("DealLeaveMessage").Execute += OnDealLeaveMessage;
        }

        /// <summary>
        /// 读取留言列表（参数：{"pageindex":页码,"status":状态,"begintime":"yyyy-MM-dd","endtime":"yyyy-MM-dd","studioid":工作室}）
        /// </summary>
        private void OnLoadMessageList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                int pageindex = CheckData.Check_Int(data["pageindex"]);
                this.status = CheckData.Check_Int(data["status"]);
                if (data["begintime"] != null)
                    this.begintime = CheckData.Check_DateTime(data["begintime"]);
                if (data["endtime"] != null)
                    this.endtime = CheckData.Check_DateTime(data["endtime"]);
                this.studioid = CheckData.Check_Long(data["studioid"]);

                new Action(() => LoadMessageList(pageindex)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OnLoadMessageList(" + ex.ToString());
            }
        }

        /// <summary>
        /// 查看一条留言（参数：留言id，须是列表中已读取的）
        /// </summary>
        private void OnLoadRecordItem(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                long id = CheckData.Check_Long(e.Arguments[0].ToString());
                LeaveMessageItem item = GetMessage(id);
                if (item == null)
                    return;

                LoadRecordItem(id, item);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OnLoadRecordItem(" + ex.ToString());
            }
        }

        /// <summary>
        /// 回复留言（参数：{"id":留言id,"content":内容,"sendmode":发送方式}）
        /// </summary>
        private void OnSendMessageToCustomer(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                long id = CheckData.Check_Long(data["id"]);
                string content = CheckData.Check_String(data["content"]);
                int sendmode = CheckData.Check_Int(data["sendmode"]);
                if (id <= 0 || string.IsNullOrEmpty(content))
                    return;

                new Action(() => SendMessageToCustomer(id, content, sendmode)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OnSendMessageToCustomer(" + ex.ToString());
            }
        }

        /// <summary>
        /// 标记留言已处理（参数：留言id）
        /// </summary>
        private void OnDealLeaveMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                long id = CheckData.Check_Long(e.Arguments[0].ToString());
                if (id <= 0)
                    return;

                DealLeaveMessage(id);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OnDealLeaveMessage(" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存读取到的留言
        /// </summary>
        private void SetMessages(List<LeaveMessageItem> list)
        {
            if (list == null) return;
            lock (messages)
            {
                foreach (LeaveMessageItem item in list)
                {
                    messages[item.id] = item;
                }
            }
        }

        /// <summary>
        /// 按id取已读取的留言，没有时返回null
        /// </summary>
        private LeaveMessageItem GetMessage(long id)
        {
            lock (messages)
            {
                LeaveMessageItem item;
                return messages.TryGetValue(id, out item) ? item : null;
            }
        }

        /// <summary>
        /// 处理后更新留言状态
        /// </summary>
        private void UpdateLeaveMessageState(long id, int state)
        {
            LeaveMessageItem item = GetMessage(id);
            if (item != null)
            {
                item.status = state;
            }
        }

        /// <summary>
        /// 发送留言回复
        /// </summary>
        private string SendRequest(Dictionary<string, string> param)
        {
            string url = Config.ServerURL + "/api/LeaveMessage/Send?accountid=" + Config.AccountID.ToString() + "&v=" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "POST", param);
        }
    }
}
