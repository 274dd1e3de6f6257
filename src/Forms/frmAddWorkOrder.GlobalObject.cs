/*
 * A singleton Chromium-hosted window where an agent fills in and submits a work order for the
 * selected chat contact or session. CreateWorkOrder records the selection and pushes any prefilled
 * content and title into the page. When the main frame finishes loading,
 * GlobalObject_LoadCompleted gathers operator data and cached lists on a pool thread and hands
 * them to initTabWorkOrder. The script-invoked handlers for image upload and order submission do
 * their HTTP work on the thread pool and return results through BeginInvoke, after checking that
 * the window handle still exists. Submission reads the SelectedID and SelectedKind set by
 * CreateWorkOrder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote.Event;
using Chromium.Event;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Drawing;
using System.IO;
using Net.HtmlUI;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Data;

namespace WCClient.Forms
{
    public partial class frmAddWorkOrder : Formium
    {
        #region 单例模式
        /// <summary>
        /// Created on first access and returned on every later access, so all callers share one
        /// window and its selection state.
        /// </summary>
        static frmAddWorkOrder instance;
        public static frmAddWorkOrder Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new frmAddWorkOrder();
                }

                return instance;
            }
        }
        #endregion

        /// <summary>
        /// For the wchat kind this holds two ids joined by '|', which submission splits. For other
        /// kinds it is the key inside the "Session_{id}_Item" cache entry.
        /// </summary>
        private string SelectedID;

        private EnumSelectedKind SelectedKind;

        /// <summary>
        /// Content and Title are kept so that GlobalObject_LoadCompleted can still send them if the
        /// page finishes loading after CreateWorkOrder has run.
        /// </summary>
        private string Content;

        private string Title;

        /// <summary>
        /// The object the page submits, extended with VisitorID, Channel and, for sessions,
        /// RecordID. It is replaced on each submit and read later by the worker thread.
        /// </summary>
        private JObject JWorkOrder;

        /// <summary>
        /// 新建工单
        /// </summary>
        /// <param name="content">用户输入的内容，如果为空，留空</param>
        /// <param name="title">工单标题，如果为空，留空</param>
        public void CreateWorkOrder(string selected, int kind, string content = null, string title = null)
        {
            try
            {

                // An empty selection is ignored, and so is a repeat call for the selection already
                // showing. For example, while visible with "a|b", a call with "a|b" returns here
                // and the page's form is not reloaded, but a call with "a|c" goes on. A hidden
                // window always reloads.
                if (string.IsNullOrEmpty(selected)
                    || (this.Visible
                    && (string.Compare(selected, SelectedID) == 0)))
                {
                    return;
                }

                this.Visible = true;

                BringToFront();

                this.SelectedID = selected;
                this.SelectedKind = (EnumSelectedKind)kind;
                this.Content = content;
                this.Title = title;

                JObject data = new JObject();

                // A null argument becomes a JSON null rather than an empty string. The string cast
                // wraps a non-null value in a JValue.
                data.Add("Content", content == null ? null : (JToken)content);

                data.Add("Title", title == null ? null : (JToken)title);

                // The jQuery ready wrapper delays loadWorkOrder until the page DOM is ready. If
                // the DOM is already ready, it runs at once.
                this.ExecuteJavascript("$(function () {loadWorkOrder("
                    + JsonConvert.SerializeObject(data, Formatting.None)
                    + ");});"
                    );
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller never learns that the call failed.
                LogHelper.Log("CreateWorkOrder exception: " + ex.ToString());
            }
            
        }

        #region 构造函数
        /// <summary>
        /// Sets the field explicitly to null, which is already its default value.
        /// </summary>
        static frmAddWorkOrder()
        {
            instance = null;
        }
        #endregion

       

        /// <summary>
        /// Argument 0 is a JSON object naming a page callback in successCallBack. On success, that
        /// same object is passed back to the callback with the stored path, the full URL, and the
        /// image width and height added.
        /// </summary>
        void GlobalObject_UploadImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // With no callback there is nothing to report to, so no file dialog is shown.
                if (data == null || data["successCallBack"] == null)
                {
                    return;
                }

                string successCallBack = CheckData.Check_String(data["successCallBack"]);

                if (string.IsNullOrEmpty(successCallBack))
                {
                    return;
                }

                // The dialog and the size check run synchronously on the calling thread. Only the
                // upload itself is queued.
                OpenFileDialog selectdlg = new OpenFileDialog();

                selectdlg.Filter = CGlobal.AllImageFilter();

                if (selectdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                string filename = selectdlg.FileName;

                FileInfo fi = new FileInfo(filename);

                // Files over Pic_Size_Max are refused outright. Smaller files go on to the
                // compression decision below.
                if (fi.Length > Config.Pic_Size_Max)
                {
                    this.ExecuteJavascript("showMessage('" + CGlobal.ImageTooLargeTip() + "');");
                    return;
                }

                // The lambda captures data, filename, fi and successCallBack. Those values are
                // still used after this handler has returned.
                ThreadPool.QueueUserWorkItem((waitCallback => {

                    try
                    {
                        Size size = new Size(0, 0);

                        size = CImageLibrary.GetImageSize(filename);

                        // Appending the current Ticks makes each request URL distinct.
                        string url = Config.ServerURL
                            + "/Upload.ashx?type=2&id=" + Config.AccountID
                            + "&time=" + DateTime.Now.Ticks;

                        string response1 = string.Empty;

                        // The comparison is strict: a file exactly Pic_Normal_Size_Max bytes long
                        // is sent as is, while one byte larger is compressed in memory first.
                        bool compress = (fi.Length > Config.Pic_Normal_Size_Max);

                        if (compress)
                        {
                            byte[] bytes = CImageLibrary.CompressToBytes(filename, 50L);

                            response1 = RequestCommon.HttpGetData(url, CProtoHead.The_MSG_ID_UPLOAD_MEMORIES_PHOTO(), bytes, filename, null);
                        }
                        else
                        {
                            response1 = RequestCommon.HttpGetData(url, CProtoHead.The_MSG_ID_UPLOAD_MEMORIES_PHOTO(), filename, null);
                        }

                        bool success = false;

                        JObject response = null;

                        string msg = string.Empty;

                        // Any reply other than the MSG_ID_ERROR sentinel is parsed as JSON. A
                        // false error flag means the upload succeeded.
                        if (CProtoHead.MSG_ID_ERROR() != response1)
                        {
                            response = JsonConvert.DeserializeObject(response1) as JObject;

                            if (!CheckData.Check_Bool(response[CProtoHead.Error()]))
                            {
                                success = true;

                                // The server's stored path is sent both as-is under MemoryFile and
                                // prefixed with UploadURL, so the page gets a ready-to-use link.
                                data.Add(CProtoHead.MemoryFile(), response[CProtoHead.CaseRecord()]["path"]);

                                data.Add("url", Config.UploadURL + response[CProtoHead.CaseRecord()]["path"]);

                                data.Add(CProtoHead.MemoryWidth(), size.Width.ToString());

                                data.Add(CProtoHead.MemoryHeight(), size.Height.ToString());
                            }
                            else
                            {
                                msg = CheckData.Check_String(response[CProtoHead.MsgContent()]);
                            }
                        }

                        // BeginInvoke needs a live window handle, so the result is dropped if the
                        // form was never shown or has been disposed.
                        if (this.IsHandleCreated == false || this.IsDisposed == true) return;

                        this.BeginInvoke(new Action(() => {

                            if (success)
                            {
                                this.ExecuteJavascript(successCallBack
                                    + "("
                                    + JsonConvert.SerializeObject(data, Formatting.None)
                                    + ");"
                                    );
                            }
                            else 
                            {
                                // Every kind of failure, including a server error message, shows
                                // the same generic failure text.
                                this.ExecuteJavascript("showMessage('" + OperationFailedTip.Text() + "');");
                            }

                        }));

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("GlobalObject_UploadImage exception: " + ex.ToString());
                    }
                   
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GlobalObject_UploadImage exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// 工单上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void GlobalObject_UploadUserWorkOrder(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }

                // The page's data is taken as the base for the request. The extra fields below are
                // added to it with JObject.Add, which throws if the page already sent a field with
                // that name.
                JWorkOrder = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                string visitorid = string.Empty;

                if (this.SelectedKind == EnumSelectedKind.wchat)
                {
                    // SelectedID must contain a '|'. Without one, ids[1] throws, the exception is
                    // logged at the outer catch, and the window stays open.
                    string[] ids = SelectedID.Split('|');
                    string selected_object_id = ids[0];
                    string channel_member_id = ids[1];

                    ChatContext ctx = GlobalContext.GetChatContext(selected_object_id);

                    if (ctx != null)
                    {

                        WXUser contact = ctx.GetContactInAll(channel_member_id) as WXUser;

                        if (contact != null)
                        {

                            // If the chat context or the contact is not found, no VisitorID is
                            // added and visitorid stays empty. Channel is still set to 3.
                            visitorid = selected_object_id + "|" + contact.Seq;

                            // 设置访客信息
                            JWorkOrder.Add("VisitorID", visitorid);
                        }

                    }

                    JWorkOrder.Add("Channel", 3);
                }
                else
                {
                    // The session entry is looked up from the cache using SelectedID. Its
                    // visitorid, sessionid and accessway supply the visitor, record and channel
                    // fields.
                    SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("Session_" + SelectedID + "_Item", "");

                    visitorid = session.visitorid;

                    JWorkOrder.Add("RecordID", session.sessionid);

                    // 设置访客信息
                    JWorkOrder.Add("VisitorID", visitorid);

                    JWorkOrder.Add("Channel", AppGlobal.AccesswayToChannel(session.accessway));
                }

                // The window is hidden before the upload starts, so the outcome is reported
                // through DisplayTip rather than the page.
                this.Visible = false;

                ThreadPool.QueueUserWorkItem((waitCallback => {

                    try
                    {

                        Dictionary<string, string> paramter = new Dictionary<string, string>();

                        #region 遍历每个Json值
                        // Each top-level property becomes one string parameter. String values come
                        // through as their raw text, while nested objects and arrays are sent as
                        // their JSON text.
                        IEnumerable<JProperty> ips = JWorkOrder.Properties();

                        foreach (JProperty ip in ips)
                        {
                            paramter.Add(ip.Name, ip.Value.ToString());
                        }
                        #endregion

                        string url = Config.ServerURL
                            + "/Upload.ashx?type=3&id=" + Config.AccountID
                            + "&time=" + DateTime.Now.Ticks;

                        string response1 = RequestCommon.HttpGetData(url, CProtoHead.The_MSG_ID_USER_CASE_REC(), paramter);

                        bool result = false;

                        JObject response = null;

                        WorkOrderItem workOrderItem = null;

                        string msg = string.Empty;

                        if (CProtoHead.MSG_ID_ERROR() != response1)
                        {
                            response = JsonConvert.DeserializeObject(response1) as JObject;
                            if (!CheckData.Check_Bool(response[CProtoHead.Error()]))
                            {
                                // The created record is read from the CaseRecord field and stored
                                // locally through WorkOrderData. The result counts as a success
                                // only when that record deserializes.
                                workOrderItem = JsonConvert.DeserializeObject<WorkOrderItem>(response[CProtoHead.CaseRecord()].ToString());
                                result = workOrderItem != null;

                                if (result)
                                {
                                    WorkOrderData workOrderData = new WorkOrderData();
                                    workOrderData.AddWorkOrderItem(workOrderItem);
                                }
                            }
                            else
                            {
                                msg = CheckData.Check_String(response[CProtoHead.MsgContent()]);
                            }
                        }

                        // The window is hidden but not disposed at this point, so its handle
                        // normally still exists for BeginInvoke.
                        if (this.IsHandleCreated == false || this.IsDisposed == true) return;

                        this.BeginInvoke(new Action(() => {

                            if (!result)
                            {
                                AppGlobal.DisplayTip(OperationFailedTip.Text(), false);
                                return;
                            }

                            AppGlobal.DisplayTip(OperationSucceededTip.Text(), true);

                            // The main window is found by its Name and asked to refresh work
                            // orders for visitorid. This can be an empty string when the chat
                            // contact was not found.
                            for (int i = 0; i < Application.OpenForms.Count; i++)
                            {
                                if (Application.OpenForms[i].Name == "frmMain")
                                {
                                    frmMain main = Application.OpenForms[i] as frmMain;
                                    main.UpdateWorkOrders(visitorid);
                                }
                            }
                        }));

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("GlobalObject_UploadWorkOrder exception: " + ex.ToString());

                        // Failures inside the worker also show the failure tip, but only when the
                        // window can still marshal the call.
                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(() => AppGlobal.DisplayTip(OperationFailedTip.Text(), false)));
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GlobalObject_UploadWorkOrder exception: " + ex.ToString());
            }
        }

        
        /// <summary>
        /// The selection is kept. Because the window is now hidden, the next CreateWorkOrder call
        /// reloads the page even for the same id.
        /// </summary>
        void GlobalObject_SuspendWorkOrder(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            this.Visible = false;
        }

        /// <summary>
        /// The message is passed to base processing first. A message that is the dev-tools message
        /// and carries the dev-tools key in WParam then opens Chromium's developer tools.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WinAPI.DevToolsMessage)
            {

                if (((int)m.WParam) == WinAPI.DevToolsKey)
                {
                    this.Chromium.ShowDevTools();
                }
            }
        }

        void GlobalObject_LoadCompleted(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Load-end events from child frames are ignored, so initialization runs once per
                // page load.
                if(e.Frame.IsMain == false) return;

                ThreadPool.QueueUserWorkItem((waitCallback => {

                    try
                    {
                        JObject data = new JObject();

                        // ===== 系统参数

                        // 登陆工号
                        data.Add("OperatorID", WCClient.Code.Config.OperatorID);

                        // 座席姓名
                        data.Add("OperatorName", WCClient.Code.Config.OperatorName);

                        // 所属部门
                        data.Add("GroupID", WCClient.Code.Config.GroupID);

                        // config的服务器URL
                        data.Add("ServerURL", WCClient.Code.Config.ServerURL);

                        // 上传URL
                        data.Add("UploadURL", WCClient.Code.Config.UploadURL);

                        // 图片URL
                        data.Add("FaceURL", WCClient.Code.Config.FaceURL);

                        // 头像URL
                        data.Add("AvatarURL", WCClient.Code.Config.AvatarURL);

                        // 座席头像
                        data.Add("Avatar", WCClient.Code.Config.Avatar);

                        // The dictionary cache key uses the integer value of
                        // DictionaryEnum.workorder_kind.
                        List<DictionaryItem> list2 = SettingCacheManager.GetCacheList<DictionaryItem>("Dictionary_" + (int)DictionaryEnum.workorder_kind, "");
                       

                        #region 类型下拉框选择部分
                        // Each list is sent as a JSON array, or as null when the cache returns
                        // nothing.
                        data.Add("Kind", list2 == null ? null : JToken.FromObject(list2));
                        List<SimpleOperatorItem> ooList = OperatorCacheManager.GetOperators();
                        data.Add("OperatorList", ooList == null ? null : JToken.FromObject(ooList));
                        List<OperatorGroupItem> oglist = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                        data.Add("GroupList", oglist == null ? null : JToken.FromObject(oglist));
                        // Content and Title are read when the worker runs, so they reflect the
                        // most recent CreateWorkOrder call made before that point.
                        data.Add("Content", Content == null ? null : (JToken)Content);

                        #endregion

                        data.Add("Title", Title == null ? null : (JToken)Title);

                        //===== end

                        if (this.IsHandleCreated == false || this.IsDisposed == true) return;

                        this.BeginInvoke(new Action(() => {

                            // The page script is run on the UI thread, since ExecuteJavascript is
                            // called inside BeginInvoke.
                            this.ExecuteJavascript("initTabWorkOrder(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("GlobalObject_LoadCompleted exception: " + ex.ToString());
                    }
                    
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GlobalObject_LoadCompleted exception: " + ex.ToString());
            }
        }

        #region 资源释放
        /// <summary>
        /// Frees the designer container, if one was created, before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void frmAddWorkOrder_Load(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                // The hotkey is registered only when dev tools are enabled, so WndProc's dev-tools
                // branch has nothing to react to otherwise.
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        /// <summary>
        /// A visible window is hidden instead of closed, which keeps the instance usable. A window
        /// that is already hidden, or closed by application exit or system shutdown, closes normally.
        /// </summary>
        private void frmAddWorkOrder_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.Visible
                || e.CloseReason == CloseReason.ApplicationExitCall
                || e.CloseReason == CloseReason.WindowsShutDown
                || e.CloseReason == CloseReason.TaskManagerClosing)
            {
                return;
            }

            this.Visible = false;

            // Cancelling the close keeps the singleton usable. Without it, the shared instance
            // would be disposed and later calls to Instance would return a closed form.
            e.Cancel = true;
        }
    }
}
