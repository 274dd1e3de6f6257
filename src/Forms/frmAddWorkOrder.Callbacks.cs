/*
 * Hosts a Chromium page for creating a work order in one shared form that is hidden instead of
 * closed. CreateWorkOrder records the selected conversation, its kind and any preset content and
 * title, then shows the form and calls OpenAddWorkOrder in the page. When the main frame finishes
 * loading, BindContext collects operator settings and cached lists on a worker thread and passes
 * them to UpdateAddWorkOrder on the UI thread. The page calls back into two handlers: one picks
 * and uploads an image, and the other builds the order, posts it and refreshes the main form.
 * Background work checks the window handle and returns to the UI thread through BeginInvoke before
 * touching the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Services;
using System.Drawing;
using WCClient.Code.Data;
using NetDimension.WinForm;
using Net.HtmlUI;
using Chromium.Remote.Event;
using Chromium.Event;
using Chromium.Remote;
using Chromium.WebBrowser;
using Chromium;

namespace WCClient.Forms
{
    public partial class frmAddWorkOrder : Formium
    {
        /// <summary>
        /// Creates the shared form on first read and returns that same form afterwards. FormClosing
        /// hides the form on user closes, so the instance and its state outlive them.
        /// </summary>
        public static frmAddWorkOrder Instance
        {
            get
            {
                if (frmAddWorkOrder._Instance == null)
                {
                    frmAddWorkOrder._Instance = new frmAddWorkOrder();
                }

                return frmAddWorkOrder._Instance;
            }
        }

        /// <summary>
        /// Content and Title keep the values from the last CreateWorkOrder call so that BindContext
        /// can send them again whenever the page reloads.
        /// </summary>
        string Content { get; set; }

        string Title { get; set; }

        #region 响应页面加载
        /// <summary>
        /// Runs on a thread-pool thread started by LoadHandler_OnLoadEnd. It builds one JObject
        /// holding the operator's identity, server URLs, the cached dictionary, operator and group
        /// lists, and the pending content and title, then passes it to UpdateAddWorkOrder on the UI
        /// thread.
        /// </summary>
        void BindContext()
        {
            List<DictionaryItem> dic = null;
            List<SimpleOperatorItem> ops = null;
            List<OperatorGroupItem> groups = null;

            try
            {
                JObject data = new JObject();
                data.Add("myid", Config.OperatorID);
                data.Add("faceid", Config.OperatorName);
                data.Add(GetResourceText(8768), Config.GroupID);

                data.Add("serverurl", Config.ServerURL);
                data.Add("uploadurl", Config.UploadURL);
                data.Add("faceurl", Config.FaceURL);
                data.Add("avatarurl", Config.AvatarURL);
                data.Add("avatar", Config.Avatar);

                // The dictionary cache key is built as the string "3". If a cache lookup returns
                // null, that entry is sent as JSON null, so the page still receives every key.
                dic = SettingCacheManager.GetCacheList<DictionaryItem>("" + 3, "");
                data.Add("dictionary", dic == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(dic));

                ops = OperatorCacheManager.GetOperators();
                data.Add("operatorlist", ops == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(ops));

                groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                data.Add("grouplist", groups == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(groups));

                data.Add("content", Content);

                data.Add("title", Title);

                // This check comes after the cache reads because BeginInvoke throws on a form that
                // has no handle or has been disposed. In that case the collected data is dropped.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                this.BeginInvoke(new Action(() =>
                {
                    // Formatting.None serializes the object on one line, so it fits directly into
                    // the script call as its argument.
                    this.ExecuteJavascript("UpdateAddWorkOrder(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("BindContext:" + ex.ToString());
            }
        }
        #endregion

        #region 创建工单
        /// <summary>
        /// Returns early on an empty selection. It also returns when the same selection is
        /// requested again while the form is visible, so the page is not reset during editing. For
        /// example, calling twice with "a|b" does nothing the second time, but once the form is
        /// hidden the same selection opens it again.
        /// </summary>
        public void CreateWorkOrder(string selected, int kind, string content = null, string title = null)
        {
            try
            {
                if (String.IsNullOrEmpty(selected) || (this.Visible && string.Compare(selected, selectSeq) == 0))
                {
                    return;
                }
                this.Visible = true;
                this.BringToFront();
                selectSeq = selected;
                // The kind value is cast straight to EnumSelectedKind. JSHandler_VisitorCallBack
                // later uses it to choose between the wchat path and the session path.
                selectedKind = (EnumSelectedKind)kind;
                Content = content;
                Title = title;
                JObject data = new JObject();
                data.Add("Content", content);
                data.Add("Title", title);
                // Here the page receives "Content" and "Title" with capital letters. BindContext
                // sends the same values under lowercase keys.
                this.ExecuteJavascript("OpenAddWorkOrder(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("CreateWorkOrder:" + ex.ToString());
            }
        }
        #endregion


        #region Load
        private void frmAddWorkOrder_Load(object sender, EventArgs e)
        {
            // The dev tools hook is installed only when AppGlobal.DevToolsEnabled returns true.
            if (AppGlobal.DevToolsEnabled())
            {
                cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.OOBmVhXDbr(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal message processing is unchanged. Only one
            // specific message and WParam pair then opens the Chromium dev tools.
            base.WndProc(ref m);
            if (m.Msg == cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.FvwmRyZnqF && (int)m.WParam == cbacZ9zqPIFlyP8tki.gtdlECyQB8ybeXQaAh.latmq84NB8)
            {
                this.Chromium.ShowDevTools();
            }
        }

        private void LoadHandler_OnLoadEnd(object a, CfxOnLoadEndEventArgs b)
        {
            try
            {
                // Only the main frame's load pushes context, so frame loads inside the page do not
                // send it again. BindContext runs through a delegate BeginInvoke so the browser
                // callback returns at once.
                if (b.Frame.IsMain)
                {
                    new Action(BindContext).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("BindContext:" + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Called by the page with a JSON object that names a JavaScript success function. It lets
        /// the user pick a file, rejects files above Config.Pic_Size_Max, and uploads the rest in
        /// the background. It then calls the named function with the same object the page sent,
        /// extended with the stored path, the full URL, and the image width and height.
        /// </summary>
        void CfrNativeHandler_PaySuccessCallBack(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                string filename;
                string successCallBack;
                //成功后的回调函数名是由调用页面提供的
                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                // Without a callback name there is no function to send the result to, so the
                // method returns before the dialog opens.
                if (data == null || data["successCallBack"] == null)
                {
                    return;
                }

                successCallBack = Code.Common.CheckData.Check_String(data["successCallBack"]);

                if (string.IsNullOrEmpty(successCallBack))
                {
                    return;
                }
                //选择文件
                OpenFileDialog openFileDialog = new OpenFileDialog();

                openFileDialog.Filter = (string)Defaults.DefaultValues.O15swujIrh();

                // If the user cancels the dialog, the method ends without any message to the page.
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                filename = openFileDialog.FileName;

                FileInfo fi = new FileInfo(filename);

                //检查文件大小
                if (fi.Length > Config.Pic_Size_Max)
                {
                    this.ExecuteJavascript(GetResourceText(8396) + (string)Defaults.DefaultValues.qQfpMHP6Ti() + GetResourceText(8428));
                    return;
                }
                new Action(() =>
                {
                    try
                    {
                        string url;
                        string result;
                        bool upsuccess;
                        JObject jr;
                        //获取图片尺寸信息
                        System.Drawing.Size si = new System.Drawing.Size(0, 0);
                        // The image dimensions are read from the original file, before any
                        // compression, and are later returned as strings.
                        si = CImageLibrary.GetImageSize(filename);
                        // The tick count changes on every request, so each upload URL is
                        // different.
                        url = Config.ServerURL + "/api/v2/file/upload?operatorid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                        result = string.Empty;
                        //超过Config.Pic_Normal_Size_Max的图片先压缩再上传
                        if (fi.Length > Config.Pic_Normal_Size_Max)
                        {
                            byte[] ByteData = (byte[])CImageLibrary.CompressToBytes(filename, 50);
                            result = RequestCommon.HttpGetData(url, GetResourceText(110656), ByteData, filename, (Dictionary<string, string>)null);
                        }
                        else
                        {
                            result = RequestCommon.HttpGetData(url, GetResourceText(110656), filename, (Dictionary<string, string>)null);
                        }

                        //向页面返回结果
                        upsuccess = false;
                        // A result equal to "{" counts as failure. Any other result is parsed as a
                        // JSON object, and the upload counts as successful when Check_Bool of its
                        // flag returns false.
                        if (string.Compare("{", result) != 0)
                        {
                            jr = JsonConvert.DeserializeObject(result) as JObject;
                            if (!Code.Common.CheckData.Check_Bool(jr["flag"]))
                            {
                                upsuccess = true;
                                data.Add(GetResourceText(363342), jr[GetResourceText(25774)][GetResourceText(363352)]);
                                // The stored path from the response is added twice: once as
                                // returned, and once prefixed with Config.UploadURL as fileurl.
                                data.Add("fileurl", Config.UploadURL + jr[GetResourceText(25774)][GetResourceText(363352)]);
                                data.Add(GetResourceText(122782), si.Width.ToString());
                                data.Add(GetResourceText(122796), si.Height.ToString());
                            }
                        }

                        if (!this.IsHandleCreated || this.IsDisposed)
                        {
                            return;
                        }

                        this.BeginInvoke(new Action(() =>
                        {
                            if (upsuccess)
                            {
                                string jsonData = JsonConvert.SerializeObject(data, Formatting.None);
                                // The script is the page-supplied function name, then a resource
                                // fragment, then the JSON, then the closing ");".
                                this.ExecuteJavascript(successCallBack + GetResourceText(640) + jsonData + ");");
                            }
                            else
                            {
                                // Every failure, whether a "{" result or a flag Check_Bool treats
                                // as true, runs the same error script in the page.
                                this.ExecuteJavascript(GetResourceText(8396) + (string)IGnkK44VuV9cttidsx.NoRa135oAqeIEPy3QZ.DuoLUd8oHH() + GetResourceText(8428));
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("CfrNativeHandler_PaySuccessCallBack:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("CfrNativeHandler_PaySuccessCallBack:" + ex.ToString());
            }
        }

        /// <summary>
        /// Called when the page submits the filled-in form as JSON. It adds visitorid and kind
        /// according to selectedKind and hides the form at once. It then posts the fields in the
        /// background; on success it stores the returned item, shows a tip and asks the main form
        /// to refresh that visitor's work orders.
        /// </summary>
        void JSHandler_VisitorCallBack(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string visitorid;
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }

                // JWorkOrder is replaced on each submit, so fields from an earlier submit are not
                // carried over.
                JWorkOrder = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                visitorid = string.Empty;
                if (selectedKind == EnumSelectedKind.wchat)
                {
                    // For wchat selections, selectSeq holds a context key and a contact name
                    // separated by '|'. For example, "ctx1|alice" gives the context "ctx1" and the
                    // contact "alice". If the context or contact is not found, no visitorid is
                    // added, but kind is still set to 3.
                    string[] parts = selectSeq.Split(new char[] { '|' });
                    string contextKey = parts[0];
                    string contactName = parts[1];
                    ChatContext context = GlobalContext.GetChatContext(contextKey);
                    if (context != null)
                    {
                        WCClient.Code.WeiXin.Models.WXUser user = context.GetContactInAll(contactName) as WCClient.Code.WeiXin.Models.WXUser;
                        if (user != null)
                        {
                            visitorid = contextKey + GetResourceText(8498) + user.Seq;
                            JWorkOrder.Add("visitorid", visitorid);
                        }
                    }
                    JWorkOrder.Add("kind", 3);
                }
                else
                {
                    // For other kinds, selectSeq is placed between two resource strings to form
                    // the session cache key. The session's id and visitor id are then copied into
                    // the order.
                    SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(GetResourceText(8544) + selectSeq + GetResourceText(584), "");
                    visitorid = session.visitorid;
                    JWorkOrder.Add(GetResourceText(8570), session.sessionid);
                    JWorkOrder.Add("visitorid", visitorid);
                    int kind;
                    // Maps session.accessway to the work-order kind: 0 and 1 give 0, 3 gives 1, 4
                    // gives 2, 5 gives 3 and 6 gives 5. Any other value, including 2, gives 4; for
                    // example, accessway 6 produces kind 5.
                    switch (session.accessway)
                    {
                        case 0:
                        case 1:
                            kind = 0;
                            break;
                        case 3:
                            kind = 1;
                            break;
                        case 4:
                            kind = 2;
                            break;
                        case 5:
                            kind = 3;
                            break;
                        case 6:
                            kind = 5;
                            break;
                        default:
                            kind = 4;
                            break;
                    }
                    JWorkOrder.Add("kind", kind);
                }
                // The form is hidden before the request starts. The outcome is reported through
                // AppGlobal.DisplayTip rather than through the page.
                this.Visible = false;

                new Action(() =>
                {
                    try
                    {
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        // Each property value is turned into a string with ToString and becomes a
                        // request parameter. JObject property names are unique, so Dictionary.Add
                        // meets no duplicate keys.
                        foreach (JProperty property in JWorkOrder.Properties())
                        {
                            parameters.Add(property.Name, property.Value.ToString());
                        }
                        string url = Config.ServerURL + GetResourceText(64218) + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                        string result = RequestCommon.HttpGetData(url, GetResourceText(363372), parameters);
                        bool success = false;
                        if (string.Compare("{", result) != 0)
                        {
                            JObject jr = JsonConvert.DeserializeObject(result) as JObject;
                            if (!CheckData.Check_Bool(jr["flag"]))
                            {
                                // The response's data object is deserialized into a WorkOrderItem.
                                // A null item counts as failure, and only a non-null item is added
                                // to a new WorkOrderData.
                                WorkOrderItem item = JsonConvert.DeserializeObject<WorkOrderItem>(jr[GetResourceText(25774)].ToString());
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
                            if (success)
                            {
                                AppGlobal.DisplayTip((string)jRfcCLvPLhp1BTLnuB.ClientInfoProvider.br1eJHhbT4(), true);
                                // Searches the open forms for the name given by the resource
                                // string. Each match is cast to frmMain and told to refresh using
                                // the visitorid captured before the request.
                                for (int i = 0; i < Application.OpenForms.Count; i++)
                                {
                                    if (Application.OpenForms[i].Name == GetResourceText(26106))
                                    {
                                        frmMain main = Application.OpenForms[i] as frmMain;
                                        main.UpdateWorkOrders(visitorid);
                                    }
                                }
                            }
                            else
                            {
                                AppGlobal.DisplayTip((string)IGnkK44VuV9cttidsx.NoRa135oAqeIEPy3QZ.DuoLUd8oHH(), false);
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions in the background request are logged. The failure tip is
                        // still shown if the form is alive.
                        LogHelper.Log("JSHandler_VisitorCallBack:" + ex.ToString());
                        if (this.IsHandleCreated && !this.IsDisposed)
                        {
                            this.BeginInvoke(new Action(() => AppGlobal.DisplayTip((string)IGnkK44VuV9cttidsx.NoRa135oAqeIEPy3QZ.DuoLUd8oHH(), false)));
                        }
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSHandler_VisitorCallBack:" + ex.ToString());
            }
        }

        void JSHandler_WorkOrderCallBack(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The page can hide the form through this handler. The form and its fields stay in
            // memory for the next CreateWorkOrder call.
            this.Visible = false;
        }

        private void frmAddWorkOrder_FormClosing(object a, FormClosingEventArgs b)
        {
            // While the form is visible, a close is turned into a hide, except for application
            // exit, Windows shutdown and Task Manager closes. A close on an already hidden form
            // goes ahead.
            if (this.Visible && b.CloseReason != CloseReason.ApplicationExitCall
                && b.CloseReason != CloseReason.WindowsShutDown && b.CloseReason != CloseReason.TaskManagerClosing)
            {
                this.Visible = false;
                b.Cancel = true;
            }
        }

        #region Create_View
        private void Create_View()
        {
            // Sets the form's size, scaling and centred start position and wires the FormClosing
            // and Load handlers. SuspendLayout and ResumeLayout group these changes into one
            // layout pass.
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

        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only when disposing is true. The base Dispose runs
            // in every case.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private static string GetResourceText(int id)
        {
            // Returns the string stored under this numeric id in ResourceLookup.StringTable, cast
            // to string.
            return (string)ResourceLookup.StringTable.kfkltptokUF(id);
        }

        #region 代码
        static frmAddWorkOrder()
        {
            frmAddWorkOrder._Instance = null;
        }

        #region Property

        private static frmAddWorkOrder _Instance;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The selection key from the last accepted CreateWorkOrder call. Its format depends on
        /// selectedKind: a '|'-separated pair for wchat, part of a session cache key otherwise.
        /// </summary>
        private string selectSeq;

        /// <summary>
        /// The order fields from the latest page submit, extended with visitorid, kind and, on the
        /// session path, the session id.
        /// </summary>
        private JObject JWorkOrder = new JObject();

        private EnumSelectedKind selectedKind;

        #endregion
        #endregion

    }
}
