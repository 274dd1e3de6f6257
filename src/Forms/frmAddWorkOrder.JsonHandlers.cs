/*
 * Drives a Chromium-hosted work-order window that is reused as a single instance. CreateWorkOrder
 * shows the window, records which chat or session the order is for, and sends content and title to
 * the page. When the main frame finishes loading, InitPageData gathers operator settings,
 * dictionaries, operators and groups on a background thread and calls the page's init. V8 handler
 * callbacks let the page upload an image attachment, save the order or hide the window. Uploads
 * and saves run on thread-pool delegates, and their results return through BeginInvoke only while
 * the form's handle exists and the form is not disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WCClient.Code;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using Chromium.WebBrowser;
using Chromium;
using Chromium.Event;

namespace WCClient.Forms
{
    public partial class frmAddWorkOrder : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Created on first read of Instance. Nothing in this code resets it, and FormClosing hides
        /// a visible form instead of closing it, so later calls find the same object.
        /// </summary>
        private static frmAddWorkOrder instance = null;

        /// <summary>
        /// Target of the order. For the wchat kind it holds "seq|contactId"; for any other kind it
        /// is a session id looked up in the session cache at save time.
        /// </summary>
        private string selectedId;

        /// <summary>
        /// Cast from CreateWorkOrder's int argument; it picks the branch JsonSaveWorkOrder_Execute
        /// takes when filling visitor and channel fields.
        /// </summary>
        private EnumSelectedKind selectedKind;

        private System.ComponentModel.IContainer components = null;

        public static frmAddWorkOrder Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new frmAddWorkOrder();
                }
                return instance;
            }
        }
		
        /// <summary>
        /// 创建工单界面
        /// </summary>
        ///<param name="selected">选项</param>
        ///<param name="kind">选项类型</param>
        ///<param name="content">反馈内容</param>
        ///<param name="title">工单标题</param>
        public void CreateWorkOrder(string selected, int kind, string content = null, string title = null)
        {
            JObject JWorkOrder = null;

            try
            {
                // Returns early when there is no target, or when the window is already showing the
                // same target. A repeat call for "abc" while visible leaves the open page
                // untouched; if the window was hidden, it is shown again and the page is re-sent
                // the values.
                if (string.IsNullOrEmpty(selected) || (this.Visible == true && string.Compare(selected, this.selectedId) == 0))
                {
                    return;
                }
                this.Visible = true;
                this.BringToFront();

                selectedId = selected;
                selectedKind = (EnumSelectedKind)kind;
                // Content and Title are kept so InitPageData can send them again whenever the
                // page's main frame loads.
                this.Content = content;
                Title = title;

                JWorkOrder = new JObject();
                JWorkOrder.Add("content", content);
                JWorkOrder.Add("title", title);

                // The JObject is embedded as a JavaScript object literal in the call to the page's
                // CreateWorkOrder; Formatting.None keeps the script on one line.
                this.ExecuteJavascript("CreateWorkOrder(" + JsonConvert.SerializeObject(JWorkOrder, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("PopWorkOrder_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Expects one argument: a JSON object string whose successCallBack names a page function.
        /// It lets the user pick an image, rejects oversized files, uploads in the background, then
        /// calls that function with the same object plus attachments, preview, width and height.
        /// </summary>
        private void JsonWorkOrder_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                string successCallBack = string.Empty;

                // Arguments[0] is read without a length check; a missing argument or unparsable
                // JSON falls to the outer catch and is only logged.
                JObject data = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());

                if (data == null || data["successCallBack"] == null)
                    return;

                successCallBack = (string)CheckData.Check_String(data["successCallBack"]);
                // Without a callback name there is nothing to report to, so no dialog is shown.
                if (successCallBack == null || successCallBack == string.Empty)
                    return;

                // The dialog runs modally on the calling thread before any background work starts,
                // so the selected filename is fixed before the upload delegate captures it.
                OpenFileDialog openFile = new OpenFileDialog();
                openFile.Filter = ImageText.Filter();
                if (openFile.ShowDialog() != DialogResult.OK)
                    return;

                string filename= (string)openFile.FileName;
                FileInfo fi = new FileInfo(filename);
                // Files larger than Pic_Size_Max are refused with a page alert before any upload.
                if (fi.Length > Config.Pic_Size_Max)
                {
                    this.ExecuteJavascript("alert('" + ImageText.TooLarge() + "');");
                    return;
                }

                // Invoking the delegate with BeginInvoke runs it on the thread pool. The delegate
                // captures filename, fi, data and successCallBack.
                new Action(delegate
                {
                    try
                    {
                        bool success = false;
                        Size oSize = new Size(0, 0);
                        // Dimensions come from the file on disk, so width and height describe the
                        // source image even when a compressed copy is uploaded.
                        oSize = CImageLibrary.GetImageSize(filename);

                        // The tick count makes each upload URL unique.
                        string uploadUrl = Config.ServerURL + "FileUploadRoom.do?accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                        string changyong = string.Empty;
                        // Files above Pic_Normal_Size_Max (but within Pic_Size_Max) are passed
                        // through CompressToBytes with 50 and sent as a byte buffer. Smaller files
                        // are sent directly from disk.
                        if (fi.Length > Config.Pic_Normal_Size_Max)
                        {
                            byte[] buffer = CImageLibrary.CompressToBytes(filename, 50);
                            changyong = RequestCommon.HttpGetData(uploadUrl, "changyong", buffer, filename, null);
                        }
                        else
                        {
                            changyong = RequestCommon.HttpGetData(uploadUrl, "changyong", filename, (Dictionary<string, string>)null);
                        }

                        JObject obj = null;

                        // An empty response leaves success false, so the failure alert is shown.
                        // Otherwise the response is read as JSON with an "error" flag and
                        // data.url.
                        if (changyong != string.Empty)
                        {
                            obj = JsonConvert.DeserializeObject(changyong) as JObject;
                            if (CheckData.Check_Bool(obj["error"]) == false)
                            {
                                success = true;
                                data.Add("attachments", obj["data"]["url"]);
                                // attachments keeps the server's url as returned, while preview
                                // prefixes it with UploadURL so the page can display it.
                                data.Add("preview", Config.UploadURL + obj["data"]["url"]);
                                data.Add("width", oSize.Width.ToString());
                                data.Add("height", oSize.Height.ToString());
                            }
                        }

                        // Control.BeginInvoke needs a live handle, so the UI step is skipped if
                        // the form was destroyed during the upload.
                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(delegate
                            {
                                if (success)
                                {
                                    // The callback receives the original request object extended
                                    // with the upload fields, not just the new values.
                                    this.ExecuteJavascript(successCallBack + "(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                                }
                                else
                                {
                                    this.ExecuteJavascript("alert('" + FailureText.Get() + "');");
                                }
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsonWorkOrder_Error" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsonWorkOrder_Error" + ex.ToString());
            }
        }

        /// <summary>
        /// Takes the page's form JSON and adds visitor, session and channel fields according to
        /// selectedKind. It then hides the window and posts every field in the background. On
        /// success it stores the returned item locally and refreshes work orders in frmMain.
        /// </summary>
        private void JsonSaveWorkOrder_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                if (args.Arguments == null || args.Arguments.Length == 0)
                    return;

                // JWorkOrder is replaced on each save. JObject.Add throws if the page already sent
                // visitorid, channel or sessionid, and that exception is only logged by the outer
                // catch.
                JWorkOrder = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                string visitorid = string.Empty;

                if (selectedKind == EnumSelectedKind.wchat)
                {
                    // selectedId must contain a '|' for index 1 to exist; otherwise the outer
                    // catch logs the error and the form stays visible.
                    string[] editorid = selectedId.Split('|');
                    string WeChatSeq = editorid[0];
                    string WeChatID = editorid[1];
                    ChatContext context = GlobalContext.GetChatContext(WeChatSeq);
                    WXUser contact = null;
                    if (context != null)
                    {
                        contact = context.GetContactInAll(WeChatID) as WXUser;
                    }
                    // If the contact is not found, visitorid stays empty and is not added, but
                    // channel 3 still is. UpdateWorkOrders later receives the empty string.
                    if (contact != null)
                    {
                        visitorid = WeChatSeq + "|" + contact.Seq;
                        JWorkOrder.Add("visitorid", visitorid);
                    }
                    JWorkOrder.Add("channel", 3);
                }
                else
                {
                    // A missing session makes session_item null, and the next line throws. Because
                    // hiding happens later, the window then stays open.
                    SessionItem session_item = SessionCacheManager.GetCacheModel<SessionItem>("sessionid='" + selectedId + "'", "");
                    visitorid = session_item.visitorid;
                    JWorkOrder.Add("sessionid", session_item.sessionid);
                    JWorkOrder.Add("visitorid", visitorid);
                    JWorkOrder.Add("channel", AppGlobal.AccesswayToChannel(session_item.accessway));
                }

                // The window is hidden before the network call, so the outcome is reported through
                // DisplayTip instead of the page.
                this.Visible = false;

                new Action(delegate
                {
                    try
                    {
                        Dictionary<string, string> paras = new Dictionary<string, string>();
                        // Every property becomes a string form field; nested objects or arrays are
                        // sent as their JSON text.
                        foreach (JProperty property in JWorkOrder.Properties())
                        {
                            paras.Add(property.Name, property.Value.ToString());
                        }

                        string saveUrl = Config.ServerURL + "WorkOrderSave.do?accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                        string responseString = RequestCommon.HttpGetData(saveUrl, "workorder", paras);
                        bool success = false;

                        if (responseString != string.Empty)
                        {
                            JObject objReturnDatas = JsonConvert.DeserializeObject(responseString) as JObject;
                            if (CheckData.Check_Bool(objReturnDatas["error"]) == false)
                            {
                                // The response's data is parsed into a WorkOrderItem, and only a
                                // non-null item counts as success and is stored through
                                // WorkOrderData.
                                WorkOrderItem item = JsonConvert.DeserializeObject<WorkOrderItem>(objReturnDatas["data"].ToString());
                                success = item != null;
                                if (success)
                                {
                                    WorkOrderData wo = new WorkOrderData();
                                    wo.AddWorkOrderItem(item);
                                }
                            }
                        }

                        // If the form is gone, no tip is shown even when the save succeeded.
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;

                        this.BeginInvoke(new Action(delegate
                        {
                            if (success)
                            {
                                AppGlobal.DisplayTip(SuccessText.Get(), true);
                                // Each open form named "frmMain" gets UpdateWorkOrders with the
                                // visitorid resolved above.
                                for (int i = 0; i < System.Windows.Forms.Application.OpenForms.Count; i++)
                                {
                                    if (System.Windows.Forms.Application.OpenForms[i].Name == "frmMain")
                                    {
                                        frmMain fm = System.Windows.Forms.Application.OpenForms[i] as frmMain;
                                        fm.UpdateWorkOrders(visitorid);
                                    }
                                }
                            }
                            else
                            {
                                AppGlobal.DisplayTip(FailureText.Get(), false);
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("SaveWorkOrder_Error:" + ex.ToString());
                        // Exceptions in the background step are logged and also reported with a
                        // failure tip, because the hidden window can no longer show errors.
                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(delegate
                            {
                                AppGlobal.DisplayTip(FailureText.Get(), false);
                            }));
                        }
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveWorkOrder_Error:" + ex.ToString());
            }
        }

        private void JsonCloseWorkOrder_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
        {
            // Only hides; the instance and its selectedId, Content and Title stay as they were.
            this.Visible = false;
        }

        private void frmAddWorkOrder_Load(object sender, EventArgs e)
        {
            // The dev-tools hotkey is registered only when AppGlobal allows it; WndProc handles
            // the resulting message.
            if (AppGlobal.DevToolsEnabled())
                DevToolsHelper.Register(this);
        }
        
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base handler runs first, then a hotkey message whose WParam matches HotKeyCode
            // opens the Chromium dev tools.
            base.WndProc(ref m);
            if (m.Msg == DevToolsHelper.HotKeyMessage)
            {
                if (m.WParam.ToInt32() == DevToolsHelper.HotKeyCode)
                {
                    this.Chromium.ShowDevTools();
                }
            }
        }

        private void chromeWidget0_LoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are ignored. Every main-frame load, including a reload, starts
                // InitPageData on the thread pool and re-sends init.
                if (!e.Frame.IsMain)
                {
                    return;
                }
                new Action(InitPageData).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadEnd_Error" + ex.ToString());
            }
        }

        private void frmAddWorkOrder_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A visible window is hidden and the close is cancelled so the singleton survives. A
            // hidden window is allowed to close normally.
            if (this.Visible)
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the window size and centred start position, and wires the FormClosing and Load
        /// handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 682);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "frmAddWorkOrder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmAddWorkOrder";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmAddWorkOrder_FormClosing);
            this.Load += new System.EventHandler(this.frmAddWorkOrder_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs on a thread-pool thread and builds one JSON payload for the page's init, including
        /// the stored Content and Title. The script itself is run on the UI thread through
        /// BeginInvoke.
        /// </summary>
        private void InitPageData()
        {
            try
            {
                JObject data = new JObject();

                data.Add("operatorid", Config.OperatorID);
                data.Add("operator", Config.OperatorName);
                data.Add("groupid", Config.GroupID);
                data.Add("serverURL", Config.ServerURL);
                data.Add("uploadServer", Config.UploadURL);
                data.Add("faceServer", Config.FaceURL);
                data.Add("avatarServer", Config.AvatarURL);
                data.Add("avatar", Config.Avatar);

                // The filter string is "type=3". A null list from any of the caches is sent as
                // JSON null rather than failing.
                List<DictionaryItem> dictionaries = SettingCacheManager.GetCacheList<DictionaryItem>("type=" + 3, "");
                data.Add("config", dictionaries == null ? null : JToken.FromObject(dictionaries));

                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                data.Add("operators", operators == null ? null : JToken.FromObject(operators));

                List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                data.Add("groups", groups == null ? null : JToken.FromObject(groups));

                data.Add("content", Content);
                data.Add("title", Title);

                // The handle check protects against a form closed or disposed while the caches
                // were being read.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(delegate
                    {
                        this.ExecuteJavascript("init(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadEnd_Error" + ex.ToString());
            }
        }
    }
}
