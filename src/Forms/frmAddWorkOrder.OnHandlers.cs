/*
 * Hosts an HTML work-order creation page in a Chromium-based form that is reused as a single
 * hidden-or-shown window. The constructor exposes SaveSetting, SendFile and Close to the page's
 * JavaScript, and once the main frame finishes loading InitPage sends operator settings, cached
 * lists and any pending content and title to the page's Init function. CreateWorkOrder records the
 * selected user or visitor and its kind, then shows the form. SendFile uploads a picked image on a
 * worker thread and calls back into the page. SaveSetting adds visitor and channel fields to the
 * page's data and SaveWorkOrder posts it in the background, reporting through a tip and refreshing
 * the main form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using System.IO;
using System.Drawing;
using WCClient.Forms;
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 新建工单 
    /// </summary>
    public partial class frmAddWorkOrder : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Returns one shared form, creating it on first access; because closing only hides it,
        /// later calls get the same window and page.
        /// </summary>
        public static frmAddWorkOrder Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new frmAddWorkOrder();
                }
                return _Instance;
            }
        }

        #region 业务对象
        /// <summary>
        /// 被选中的对象（微信端为用户信息，微聊端为访客信息）
        /// </summary>
        public void CreateWorkOrder(string selected, int kind, string content = null, string title = null)
        {
            try
            {
                // An empty selection is ignored, so the form is not shown without a target.
                if (string.IsNullOrEmpty(selected))
                    return;
                // Asking again for the selection already being edited in a visible form changes
                // nothing, so the page's entered data is not reset.
                if (this.Visible && string.Compare(selected, selectedId) == 0)
                    return;
                this.Visible = true;
                this.BringToFront();
                selectedId = selected;
                // selectedId and selectedKind are read later by OnSaveSetting, which decides how
                // to find the visitor from them.
                selectedKind = (WCClient.Code.EnumSelectedKind)kind;
                // Kept in fields so that InitPage can also pass them if the page finishes loading
                // after this call.
                Content = content;
                Title = title;
                JObject data = new JObject();
                data.Add("content", (Newtonsoft.Json.Linq.JToken)content);
                data.Add("title", (Newtonsoft.Json.Linq.JToken)title);
                // Sends only content and title to the page as one compact JSON object, for example
                // OnReceiveSelected({"content":"x","title":null}).
                ExecuteJavascript("OnReceiveSelected(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("CreateWorkOrder error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 发送图片文件
        /// </summary>
        private void OnSendFile(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                // The page passes a single JSON string; its onSuccessCallBack member names the
                // JavaScript function that receives the upload result.
                JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(args.Arguments[0].ToString());
                if (data == null || data["onSuccessCallBack"] == null)
                    return;
                string successCallBack = CheckData.Check_String(data["onSuccessCallBack"]);
                if (string.IsNullOrEmpty(successCallBack))
                    return;
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "图片文件|*.jpg;*.jpeg;*.png;*.gif;*.bmp";
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                string filename = dialog.FileName;
                var fi = new FileInfo(filename);
                // Files larger than Config.Pic_Size_Max are refused before any upload, with an
                // alert shown in the page.
                if (fi.Length > Config.Pic_Size_Max)
                {
                    ExecuteJavascript("alert('" + "图片大小超出限制，请更换文件！" + "');");
                    return;
                }
                // Action.BeginInvoke runs the upload on a thread-pool thread so the dialog and UI
                // are not blocked; every page call from it goes back through this.BeginInvoke.
                new Action(delegate
                {
                    try
                    {
                        bool success = false;
                        // The width and height are read from the original file, not from any
                        // compressed copy, and are returned to the page as strings.
                        Size sz = WCClient.Code.Common.CImageLibrary.GetImageSize(filename);

                        // The current tick count is appended as t, so each upload URL differs from
                        // the last.
                        string file_remote_path = WCClient.Code.Config.ServerURL + "/upload/image?accountid=" +
                            WCClient.Code.Config.AccountID + "&t=" +
                            DateTime.Now.Ticks;
                        string res;
                        // Files between Pic_Normal_Size_Max and Pic_Size_Max are sent as bytes
                        // from CompressToBytes with 50L; smaller ones are sent as the file itself.
                        if (fi.Length > WCClient.Code.Config.Pic_Normal_Size_Max)
                        {
                            byte[] bytes = WCClient.Code.Common.CImageLibrary.CompressToBytes(filename, 50L);
                            res = WCClient.Code.RequestCommon.HttpGetData(file_remote_path, "file", bytes, filename, (Dictionary<string, string>)null);
                        }
                        else
                        {
                            res = WCClient.Code.RequestCommon.HttpGetData(file_remote_path, "file", filename, (Dictionary<string, string>)null);
                        }
                        // An empty response counts as failure; otherwise the JSON's error flag
                        // decides.
                        if (string.Compare("", res) != 0)
                        {
                            JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject(res) as JObject;
                            if (!CheckData.Check_Bool(json["error"]))
                            {
                                success = true;
                                // The result fields are added to the same object the page sent, so
                                // the callback receives the page's own members plus filepath, url,
                                // width and height; url is UploadURL followed by the returned
                                // filepath.
                                data.Add("filepath", json["responsedata"]["filepath"]);
                                data.Add("url", WCClient.Code.Config.UploadURL + json["responsedata"]["filepath"]);
                                data.Add("width", sz.Width.ToString());
                                data.Add("height", sz.Height.ToString());
                            }
                        }
                        // The form may have been disposed while the upload ran, and BeginInvoke
                        // needs a live window handle, so the result is dropped in that case.
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;
                        this.BeginInvoke(new Action(delegate
                        {
                            if (success)
                            {
                                // Calls the page's named function, for example onSuccessCallBack
                                // "done" produces done({...}); with the merged object.
                                ExecuteJavascript(successCallBack + "(" +
                                    JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) +
                                    ");");
                            }
                            else
                            {
                                ExecuteJavascript("alert('" + "操作失败，请稍后重试！" + "');");
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("SendFile error: " + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SendFile error: " + ex.ToString());
            }
        }

        private void OnSaveSetting(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                // Without an argument there is nothing to save, and the form stays open.
                if (args.Arguments == null || args.Arguments.Length == 0)
                    return;
                // Replaces any earlier work order with the page's object; the fields below are
                // added to it before sending.
                JWorkOrder = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(args.Arguments[0].ToString());
                string visitorid = string.Empty;
                if (selectedKind == WCClient.Code.EnumSelectedKind.wchat)
                {
                    // For this kind selectedId is expected as chatId and the contact name joined
                    // by '|', split here into its first two parts.
                    var param = selectedId.Split(new char[] { '|' });
                    var chatId = param[0];
                    var touser = param[1];
                    WCClient.Code.WeiXin.Services.ChatContext chat = WCClient.Code.WeiXin.Services.GlobalContext.GetChatContext(chatId);
                    bool bExist = chat != null;
                    if (bExist)
                    {
                        WCClient.Code.WeiXin.Models.WXUser user = chat.GetContactInAll(touser) as WCClient.Code.WeiXin.Models.WXUser;
                        bool bResult = user != null;
                        if (bResult)
                        {
                            // The visitor id is built as chatId, an underscore and the user's Seq;
                            // if the chat or user is not found no visitorid is added, but channel
                            // 3 still is.
                            visitorid = chatId + "_" + user.Seq;
                            JWorkOrder.Add("visitorid", (JToken)visitorid);
                        }
                    }
                    JWorkOrder.Add("channel", (JToken)3);
                }
                else
                {
                    // The visitor id is placed in a quoted filter, with single quotes doubled so
                    // the value stays inside the literal; the cached session supplies session,
                    // visitor and channel.
                    var sessionItemModel = WCClient.Code.SessionCacheManager.GetCacheModel<WCClient.Code.Models.SessionItem>("visitorid='" + (selectedId ?? string.Empty).Replace("'", "''") + "'", "");
                    visitorid = sessionItemModel.visitorid;
                    JWorkOrder.Add("sessionid", (JToken)sessionItemModel.sessionid);
                    JWorkOrder.Add("visitorid", (JToken)visitorid);
                    // The channel is derived from the session's access way by
                    // AppGlobal.AccesswayToChannel.
                    JWorkOrder.Add("channel", (JToken)WCClient.Code.AppGlobal.AccesswayToChannel(sessionItemModel.accessway));
                }
                // The form is hidden at once and the save runs on a worker thread, so success or
                // failure is reported later through DisplayTip rather than in this window.
                this.Visible = false;
                new Action(delegate
                {
                    SaveWorkOrder(visitorid);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveSetting error: " + ex.ToString());
            }
        }

        private void SaveWorkOrder(string visitorid)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Every property becomes a string form field; nested objects or arrays are sent as
                // their JSON text.
                foreach (JProperty property in JWorkOrder.Properties())
                {
                    parameters.Add(property.Name, property.Value.ToString());
                }
                string url = WCClient.Code.Config.ServerURL + "/workorder/create?accountid=" +
                    WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks;
                // Posts the fields to the create endpoint, again with a tick-count t parameter.
                string res = WCClient.Code.RequestCommon.HttpGetData(url, "create", parameters);
                bool success = false;
                if (string.Compare("", res) != 0)
                {
                    JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject(res) as JObject;
                    if (!CheckData.Check_Bool(json["error"]))
                    {
                        // Success needs a non-empty response, a false error flag and a
                        // responsedata that deserializes to a WorkOrderItem, which is then stored
                        // locally through WorkOrderData.
                        WorkOrderItem item = Newtonsoft.Json.JsonConvert.DeserializeObject<WorkOrderItem>(json["responsedata"].ToString());
                        success = item != null;
                        if (success)
                        {
                            WCClient.Code.Data.WorkOrderData workOrderData = new WCClient.Code.Data.WorkOrderData();
                            workOrderData.AddWorkOrderItem(item);
                        }
                    }
                }
                // Skips all UI feedback if the form's handle is gone.
                if (!this.IsHandleCreated || this.IsDisposed)
                    return;
                this.BeginInvoke(new Action(delegate
                {
                    if (!success)
                    {
                        WCClient.Code.AppGlobal.DisplayTip("操作失败，请稍后重试！", false);
                        return;
                    }
                    WCClient.Code.AppGlobal.DisplayTip("工单创建成功！", true);
                    // Each open form named frmMain is told to reload work orders for this visitor,
                    // so its list shows the new one.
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
                LogHelper.Log("SaveSetting error: " + ex.ToString());
                // Exceptions during the save also end in a failure tip when the form is still
                // usable.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(delegate
                    {
                        WCClient.Code.AppGlobal.DisplayTip("操作失败，请稍后重试！", false);
                    }));
                }
            }
        }

        private void OnClose(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            // Only hides the window, keeping the page and its state for reuse.
            this.Visible = false;
        }
        #endregion

        void frmAddWorkOrder_Load(object sender, EventArgs e)
        {
            // The developer-tools item is added to the system menu only when
            // AppGlobal.DevToolsEnabled allows it.
            if (AppGlobal.DevToolsEnabled())
            {
                DevToolsMenu.Append(this);
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            // The message is handled normally first; only the added menu command opens the
            // browser's developer tools.
            if (m.Msg == DevToolsMenu.WM_SYSCOMMAND && (int)m.WParam == DevToolsMenu.IDM_SHOWDEVTOOLS)
            {
                this.Chromium.ShowDevTools();
            }
        }

        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Subframe loads are ignored, so InitPage runs once per main page load, on a
                // worker thread because it reads several caches.
                if (e.Frame.IsMain)
                {
                    new Action(InitPage).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("InitPage error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void frmAddWorkOrder_FormClosing(object sender, FormClosingEventArgs e)
        {
            // User closes are turned into a hide so the shared instance survives; an already
            // hidden form, application exit, Windows shutdown or Task Manager lets the close go
            // ahead.
            if (this.Visible == false || e.CloseReason == CloseReason.ApplicationExitCall
                || e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.TaskManagerClosing)
                return;
            else
            {
                this.Visible = false;
                e.Cancel = true;
            }
        }

        #region 非业务对象
        /// <summary>
        /// Clean up 
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal; the base class then
            // cleans up the rest.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows 窗体设计器生成的代码


        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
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
        #endregion

        #endregion

        const string title = "创建工单";
        public frmAddWorkOrder()
        {
            InitializeComponent();
            // The caption set by InitializeComponent is replaced with the title constant.
            this.Text = title;
            this.Icon = WCClient.Properties.Resources.AppIcon;
            // Kept off the taskbar, since the form is shown and hidden on demand.
            ShowInTaskbar = false;
            Init();
        }
        void Init()
        {
            try
            {
                JSObject obj = this.Chromium.GlobalObject;
                // Exposes the three handlers as global JavaScript functions of the page:
                // SaveSetting, SendFile and Close.
                obj.AddFunction("SaveSetting").Execute +=
                    new CfrV8HandlerExecuteEventHandler(OnSaveSetting);
                obj.AddFunction("SendFile").Execute +=
                    new CfrV8HandlerExecuteEventHandler(OnSendFile);
                obj.AddFunction("Close").Execute +=
                    new CfrV8HandlerExecuteEventHandler(OnClose);
                // In CEF a true return from OnDragEnter cancels the drag, so nothing can be
                // dropped onto this page.
                this.DragHandler.OnDragEnter += delegate(object sender, CfxOnDragEnterEventArgs args)
                {
                    args.SetReturnValue(true);
                };
                // Page setup waits for the load-end event, because Init must be called on the
                // loaded page.
                this.LoadHandler.OnLoadEnd += new CfxOnLoadEndEventHandler(this.LoadHandler_OnLoadEnd);
            }
            catch (Exception ex)
            {
                LogHelper.Log("Init error: " + ex.ToString());
            }
        }
        void InitPage()
        {
            try
            {
                JObject data = new JObject();
                data.Add("operatorId", (JToken)WCClient.Code.Config.OperatorID);
                data.Add("operatorName", (JToken)WCClient.Code.Config.OperatorName);
                data.Add("groupId", (JToken)WCClient.Code.Config.GroupID);
                data.Add("serverURL", (JToken)WCClient.Code.Config.ServerURL);
                data.Add("uploadURL", (JToken)WCClient.Code.Config.UploadURL);
                data.Add("facebookURL", (JToken)WCClient.Code.Config.FaceURL);
                data.Add("onlineUrl", (JToken)WCClient.Code.Config.AvatarURL);
                data.Add("avatar", (JToken)WCClient.Code.Config.Avatar);
                // Dictionary items are read from the settings cache with the filter d_Kind=3.
                var visitorGroupList = WCClient.Code.SettingCacheManager.GetCacheList<WCClient.Code.Models.DictionaryItem>("d_Kind=" + 3, "");
                // A null cache result is sent as JSON null instead of an empty list.
                data.Add("visitorGroupList", visitorGroupList == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(visitorGroupList));
                var operators = WCClient.Code.OperatorCacheManager.GetOperators();
                data.Add("operatorList", operators == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(operators));
                var groups = WCClient.Code.OperatorCacheManager.GetCacheList<WCClient.Code.Models.OperatorGroupItem>(null, "");
                data.Add("groupList", groups == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(groups));
                data.Add("content", (JToken)Content);
                // Content and Title hold the values from the last CreateWorkOrder call, so a page
                // that loads later still receives them.
                data.Add("title", (JToken)Title);
                if (!this.IsHandleCreated || this.IsDisposed)
                    return;
                // The gathered data is built on the worker thread, while the script runs through
                // the UI thread after checking the handle.
                this.BeginInvoke(new Action(delegate
                {
                    ExecuteJavascript("Init(" +
                        JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ");");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("InitPage error: " + ex.ToString());
            }
        }
    }
}
