/*
 * Hosts an HTML page in a Chromium-based Formium window where an operator fills in a work order
 * for a chat target chosen elsewhere. The page calls three registered script functions (getfile,
 * savewo, closeWO), and the form answers by running page script such as init, showtip or a named
 * callback. CreateWorkOrder stores the target and its kind, and funck_savewo later reads them to
 * add visitor, session and channel fields before SubmitWorkOrder posts the order. Page setup,
 * picture upload and submission run on background delegates, and their results are marshalled back
 * with Control.BeginInvoke only while the window handle exists and the form is not disposed.
 * Closing normally hides the window, so Instance keeps handing out the same form.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using NetDimension.WinForm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Properties;
using Formium = Net.HtmlUI.Formium;

namespace WCClient.Forms
{
    public class frmAddWorkOrder : Formium
    {
        /// <summary>
        /// Backs Instance. It is created on first access and kept, because a normal close only
        /// hides the window.
        /// </summary>
        private static frmAddWorkOrder _instance;
        /// <summary>
        /// Target of the current work order. For the wchat kind it holds an account and a contact
        /// key joined by '|', and otherwise it is the key passed to frmMain.GetCachedSession.
        /// </summary>
        private string _selected;
        /// <summary>
        /// Kind of _selected, which decides in funck_savewo which target fields are added and how
        /// the channel is set.
        /// </summary>
        private EnumSelectedKind _selectedKind;
        private IContainer components = null;

        public string Title { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Form data from the page's last savewo call, with target fields added, which
        /// SubmitWorkOrder flattens into POST fields.
        /// </summary>
        public JObject JWorkOrder { get; set; }

        /// <summary>
        /// Later calls return the same form even while it is hidden.
        /// </summary>
        public static frmAddWorkOrder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new frmAddWorkOrder();
                }
                return _instance;
            }
        }

        public frmAddWorkOrder()
        {
            InitializeComponent();
            // Registers the page's callable functions and load handler. Without it, getfile,
            // savewo and closeWO would not exist in the page.
            resources_init();
        }

        /// <summary>
        /// 发起工单
        /// </summary>
        public void CreateWorkOrder(string selected, int kind, string content = null, string title = null)
        {
            try
            {
                if (string.IsNullOrEmpty(selected))
                {
                    return;
                }
                // A repeat request for the same target while the window is showing is ignored. A
                // different target, or any target while hidden, replaces the current one.
                if (Visible && string.Compare(selected, _selected) == 0)
                {
                    return;
                }
                Visible = true;
                BringToFront();
                _selected = selected;
                // The int is cast without a range check. Any value other than wchat takes the
                // session branch in funck_savewo.
                _selectedKind = (EnumSelectedKind)kind;
                Content = content;
                // InitPageData also reads Content and Title, so a page that finishes loading after
                // this call still receives them through init.
                Title = title;
                JObject jsonData = new JObject();
                jsonData.Add("content", (JToken)content);
                jsonData.Add("title", (JToken)title);
                // Null values serialize as JSON null. For example, content "abc" with a null title
                // runs showtip({"content":"abc","title":null});.
                this.ExecuteJavascript("showtip(" + JsonConvert.SerializeObject(jsonData, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                string log = Resources.CreateWorkOrderClickError;
                log += ex.ToString();
                LogHelper.Log(log);
            }
        }
        /// <summary>
        /// 选取图片回调
        /// </summary>
        private void funck_getfile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string successCallBack;
                string filename;
                JObject data;
                // The first argument must be JSON text naming a page function in successCallBack.
                // After an upload that same object is passed back to it with filename, image,
                // width and height added.
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["successCallBack"] == null)
                {
                    return;
                }
                successCallBack = CheckData.Check_String(data["successCallBack"]);
                if (string.IsNullOrEmpty(successCallBack))
                {
                    return;
                }
                // Nothing is uploaded if the dialog is cancelled.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = Resources.FtmAddWorkOrder_funck_getfileFilter;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    filename = ofd.FileName;
                    FileInfo fi = new FileInfo(filename);
                    // Files larger than Config.Pic_Size_Max are rejected before any upload, and
                    // the page shows a tip.
                    if (fi.Length > Config.Pic_Size_Max)
                    {
                        this.ExecuteJavascript("showtip('" + Resources.FtmAddWorkOrder_funck_getfilePicTooLarge + "',1);");
                        return;
                    }

                    // The upload runs on a thread-pool thread through the delegate's BeginInvoke,
                    // and page script is only run back on the UI thread.
                    new Action(() =>
                    {
                        try
                        {
                            bool success = false;
                            byte[] bytecontext = null;
                            string responseData = string.Empty;
                            JObject jo = null;
                            Size size = new Size(0, 0);
                            size = CImageLibrary.GetImageSize(filename);
                            // Appending the current tick count makes each upload URL distinct.
                            // webid carries the account id.
                            string uploadUrl = Config.ServerURL + "/uploadPic?webid=" + Config.AccountID.ToString() + "&" + DateTime.Now.Ticks.ToString();
                            // Files above Pic_Normal_Size_Max, up to the Pic_Size_Max limit, are
                            // passed through CompressToBytes with 50 and sent as bytes. Smaller
                            // files are sent from disk unchanged.
                            if (fi.Length > Config.Pic_Normal_Size_Max)
                            {
                                bytecontext = CImageLibrary.CompressToBytes(filename, 50);
                                responseData = RequestCommon.HttpGetData(uploadUrl, "isFaceUpload", bytecontext, filename, (Dictionary<string, string>)null);
                            }
                            else
                            {
                                responseData = RequestCommon.HttpGetData(uploadUrl, "isFaceUpload", filename, (Dictionary<string, string>)null);
                            }
                            // A response equal to the literal "error" counts as failure without
                            // parsing. Any other text is parsed as a JSON object.
                            if (string.Compare("error", responseData) != 0)
                            {
                                jo = JsonConvert.DeserializeObject(responseData) as JObject;
                                // Success is set only when Check_Bool reads result as false. The
                                // returned newfilename is then added as-is and also appended to
                                // Config.UploadURL to form the image value.
                                if (!CheckData.Check_Bool(jo["result"]))
                                {
                                    success = true;
                                    data.Add("filename", jo["data"]["newfilename"]);
                                    data.Add("image", (JToken)(Config.UploadURL + jo["data"]["newfilename"]?.ToString()));
                                    // Width and height are sent as strings, measured from the
                                    // local file before any compression.
                                    data.Add("width", (JToken)(size.Width.ToString()));
                                    data.Add("height", (JToken)(size.Height.ToString()));
                                }
                            }
                            // Control.BeginInvoke needs a live handle, so the page is not told
                            // anything once the window is gone.
                            if (this.IsHandleCreated && !this.IsDisposed)
                            {
                                this.BeginInvoke(new Action(() =>
                                {
                                    if (success)
                                    {
                                        // The callback named by the page is called with the
                                        // enlarged data object as its only argument.
                                        this.ExecuteJavascript(successCallBack + "(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                                    }
                                    else
                                    {
                                        this.ExecuteJavascript("showtip('" + Resources.OperationFailed + "',1);");
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Worker-thread failures are only logged, and the page gets no tip in
                            // that case.
                            string log = Resources.UploadPicError;
                            log += ex.ToString();
                            LogHelper.Log(log);
                        }
                    }).BeginInvoke(null, null);

                }
            }
            catch (Exception ex)
            {
                string log = Resources.UploadPicError;
                log += ex.ToString();
                LogHelper.Log(log);
            }
        }
        /// <summary>
        /// Handles the page's savewo call. It stores the posted form in JWorkOrder, adds target
        /// fields according to _selectedKind, hides the window and submits on a background
        /// delegate.
        /// </summary>
        private void funck_savewo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string[] array;
            string account;
            string visitorid = string.Empty;
            string accesskey;
            WXUser contact = null;
            SessionItem session;
            try
            {
                // With no argument nothing is saved and the window stays open.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                JWorkOrder = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (_selectedKind == EnumSelectedKind.wchat)
                {
                    // Splits the wchat target on '|': the first part is the account and the second
                    // is the contact key.
                    array = _selected.Split('|');
                    account = array[0];
                    accesskey = array[1];
                    ChatContext context = GlobalContext.GetChatContext(account);
                    if (context != null)
                    {
                        contact = context.GetContactInAll(accesskey) as WXUser;
                    }
                    // If the chat context or contact is not found, no visitorid field is added and
                    // visitorid stays empty. The order is still submitted.
                    if (contact != null)
                    {
                        // For example, account "a1" and contact Seq 7 give the visitor id "a1_7".
                        visitorid = account + "_" + contact.Seq.ToString();
                        JWorkOrder.Add("visitorid", (JToken)visitorid);
                    }
                    // This branch always sets channel to 3, whether or not a contact was found.
                    JWorkOrder.Add("channel", (JToken)3);
                }
                else
                {
                    // The session is looked up in the session cache by its visitor id, _selected.
                    // A missing entry ends in an exception that is logged here.
                    session = frmMain.GetCachedSession(_selected);
                    visitorid = session.visitorid;
                    JWorkOrder.Add("sessionid", (JToken)session.sessionid);
                    JWorkOrder.Add("visitorid", (JToken)visitorid);
                    // The channel is derived from the session's access way by
                    // AppGlobal.AccesswayToChannel.
                    JWorkOrder.Add("channel", (JToken)AppGlobal.AccesswayToChannel(session.accessway));
                }
                // The window hides before submission finishes. The outcome is shown with
                // AppGlobal.DisplayTip, not in the page.
                this.Visible = false;
                // visitorid is passed in so frmMain refreshes the same visitor this method
                // resolved.
                new Action(() => SubmitWorkOrder(visitorid)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                string log = Resources.CreateWOSaveError;
                log += ex.ToString();
                LogHelper.Log(log);
            }
        }

        /// <summary>
        /// Posts JWorkOrder to addWorkOrder. On success it hands the returned item to WorkOrderData
        /// and asks frmMain to refresh that visitor's work orders.
        /// </summary>
        private void SubmitWorkOrder(string visitorid)
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>();
                foreach (JProperty property in JWorkOrder.Properties())
                {
                    // Each top-level property becomes one field via JToken.ToString. Strings are
                    // sent without quotes, and nested objects or arrays are sent as their JSON
                    // text.
                    postData.Add(property.Name, property.Value.ToString());
                }
                string url = Config.ServerURL + "/addWorkOrder?webid=" + Config.AccountID.ToString() + "&" + DateTime.Now.Ticks.ToString();
                string responseData = RequestCommon.HttpGetData(url, "isWorkOrder", postData);
                bool success = false;
                if (string.Compare("error", responseData) != 0)
                {
                    JObject jo = JsonConvert.DeserializeObject(responseData) as JObject;
                    // Uses the same result convention as the picture upload: a false result means
                    // success, and data holds the new item.
                    if (!CheckData.Check_Bool(jo["result"]))
                    {
                        WorkOrderItem item = JsonConvert.DeserializeObject<WorkOrderItem>(jo["data"].ToString());
                        // A data value that deserializes to null counts as failure even when
                        // result is false.
                        success = item != null;
                        if (success)
                        {
                            WorkOrderData workOrderData = new WorkOrderData();
                            workOrderData.AddWorkOrderItem(item);
                        }
                    }
                }
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        AppGlobal.DisplayTip(Resources.OperationFailed, false);
                        return;
                    }
                    AppGlobal.DisplayTip(Resources.OperationSucceeded, true);
                    // Every open form named "frmMain" is asked to update work orders for
                    // visitorid. If none is open, only the success tip appears.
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
                string log = Resources.CreateWOSaveError;
                log += ex.ToString();
                LogHelper.Log(log);
                // Exceptions are logged and, while the handle exists, also shown as a failure tip.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() => AppGlobal.DisplayTip(Resources.OperationFailed, false)));
                }
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void funck_closeBtn(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Only hides the window and keeps _selected. Because the window is now hidden, a later
            // CreateWorkOrder for the same target is not blocked.
            this.Visible = false;
        }
        #region "窗口初始化"
        /// <summary>
        /// Wires the FormClosing and Load handlers, and takes Name and Text from a resource string.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmAddWorkOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 682);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnWindowClosing);
            this.Load += new EventHandler(this.frmAddWorkOrder_Load);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = Resources.FrmChatRecord_InitializeComponent_formAddWorkOrder;
            this.Text = Resources.FrmChatRecord_InitializeComponent_formAddWorkOrder;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 相关资源处理对象初始化
        /// </summary>
        private void resources_init()
        {
            // Each name becomes a global function in the page, and calling it raises the matching
            // handler with the script arguments.
            this.Chromium.GlobalObject.AddFunction("getfile").Execute += new CfrV8HandlerExecuteEventHandler(this.funck_getfile);
            this.Chromium.GlobalObject.AddFunction("savewo").Execute += new CfrV8HandlerExecuteEventHandler(this.funck_savewo);
            this.Chromium.GlobalObject.AddFunction("closeWO").Execute += new CfrV8HandlerExecuteEventHandler(this.funck_closeBtn);
            // Page data is pushed only after loading ends, so the page's init function exists when
            // it is called.
            this.LoadHandler.OnLoadEnd += this.OnLoadEnd;
            // Returns true for every drag entering the browser, which CEF's drag handler treats as
            // cancelling the drag.
            this.DragHandler.OnDragEnter += (sender, args) =>
            {
                args.SetReturnValue(true);
            };
        }

        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs args)
        {
            try
            {
                // Loads of subframes are ignored, so init is sent once per main-frame load.
                if (!args.Frame.IsMain) return;
                // Cache reads and JSON building run on a thread-pool thread, and only the script
                // call returns to the UI thread.
                new Action(this.InitPageData).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmAddWorkOrder page init error:" + ex.ToString());
            }
        }

        private void InitPageData()
        {
            try
            {
                //绑定初始化数据
                JObject Data = new JObject();
                Data.Add("global_operatorid", new JValue(Config.OperatorID));
                Data.Add("global_operatorname", new JValue(Config.OperatorName));
                Data.Add("global_groupid", new JValue(Config.GroupID));
                Data.Add("global_serverurl", new JValue(Config.ServerURL));
                Data.Add("global_imageurl", new JValue(Config.UploadURL));
                Data.Add("global_faceurl", new JValue(Config.FaceURL));
                Data.Add("global_avatarurl", new JValue(Config.AvatarURL));
                Data.Add("global_avatar", new JValue(Config.Avatar));
                // The cache key is "dictionary_" followed by the numeric value of
                // DictionaryType.Source.
                List<DictionaryItem> items = SettingCacheManager.GetCacheList<DictionaryItem>("dictionary_" + ((int)DictionaryType.Source).ToString(), "");
                // A missing list is sent to the page as null instead of stopping initialisation;
                // the same holds for operators and groups below.
                Data.Add("global_EventSourceItems", items == null ? null : JToken.FromObject(items));
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                Data.Add("global_operators", operators == null ? null : JToken.FromObject(operators));
                var groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                Data.Add("global_groups", groups == null ? null : JToken.FromObject(groups));
                // These are the values from the last CreateWorkOrder call, and are null if the
                // page loads before any call.
                Data.Add("global_content", (JToken)Content);
                Data.Add("global_title", (JToken)Title);
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(() =>
                {
                    // All initial values reach the page in a single init call.
                    this.ExecuteJavascript("init(" + JsonConvert.SerializeObject(Data, Formatting.None) + ");");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmAddWorkOrder page init error:" + ex.ToString());
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Base processing runs first. When the dev-tools message arrives with the dev-tools
            // key, the browser's developer tools open.
            if (m.Msg == WinAPI.DevToolsMessage && (int)m.WParam == WinAPI.DevToolsKey)
            {
                this.Chromium.ShowDevTools();
            }
        }
        #endregion

        private void frmAddWorkOrder_Load(object sender, EventArgs e)
        {
            // The hotkey is registered only when AppGlobal.DevToolsEnabled returns true.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        private void OnWindowClosing(object sender, FormClosingEventArgs e)
        {
            // A visible window is hidden and the close is cancelled, except at application exit or
            // shutdown. Otherwise only a window that is already hidden closes and is disposed.
            if (this.Visible && e.CloseReason != CloseReason.ApplicationExitCall
                && e.CloseReason != CloseReason.WindowsShutDown && e.CloseReason != CloseReason.TaskManagerClosing)
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Disposes the designer container, if any, before the base Formium cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
