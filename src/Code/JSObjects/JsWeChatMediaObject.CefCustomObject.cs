/*
 * Holds JavaScript callbacks that take a JSON object text as their first argument, read its "url"
 * property and then change the owner form's embedded browser view. Most handlers marshal their
 * work to the owner's UI thread with BeginInvoke and then switch the page-switch component to slot
 * 0 or 2, load the url and add it to forward history. The three template handlers instead open a
 * modal frmMPTemplate and, when it returns OK, embed that form in slot 2. Every handler catches
 * exceptions raised before it hands work to the UI thread and passes their text to ShowMessage.
 */
using System;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// Javascript脚本交互类
    /// </summary>
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Javascript脚本窗体调用的方法-图片盒子( https://file.wx.qq.com/cgi-bin/uploadMediaHd )
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_cgiBinUploadMediaHd(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no arguments the call is ignored silently, so the page gets no error
                // message.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Only the first argument is read. Its text must be a JSON object: the text
                    // "null" gives a null result and is skipped below, while an array such as
                    // "[1]" fails to parse and ends in the catch.
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    // Unlike most handlers here, this one does not test the url for emptiness, so
                    // an empty "url" value still gets loaded.
                    if (data != null)
                    {
                        // This lambda runs on the owner's UI thread after the handler has returned,
                        // so the surrounding catch never sees its exceptions.
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            // The page switch is set to slot 0 before the url is assigned, so the
                            // browser slot is showing when navigation starts.
                            this.owner.htmlView2.PageSwitch.trigger("set",0);
                            this.owner.htmlView2.Url = data["url"].ToString();
                            // The same url string is then pushed onto the view's forward history,
                            // which keeps that history in step with the page just loaded.
                            this.owner.htmlView2.BrowserHistory.addForwardHistory(data["url"].ToString());
                        }));
                    }
                }
            }catch (Exception ex)
            {
                // Catches only failures on the calling thread, such as bad JSON or a missing "url"
                // key, because data["url"] is then null and ToString throws.
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Javascript脚本窗体调用的方法-媒体资料库( https://mp.weixin.qq.com/cgi-bin/filetransfer?action=page_upload&from=newmedia )
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_cgiBinFileTransferAction_page_upload(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    // The empty-url test also covers a present but empty string: for {"url":""}
                    // nothing is queued on the UI thread.
                    if (data != null && !string.IsNullOrEmpty(data["url"].ToString()))
                    {
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            // The upload form is built on the UI thread inside the lambda, because
                            // WinForms controls belong to the thread that creates them.
                            frmInternetUploadMedia frm = new frmInternetUploadMedia();
                            frm.Dock=DockStyle.Fill;
                            // Setting TopLevel to false lets the form be hosted as a child
                            // control, which the page switch needs in order to embed it.
                            frm.TopLevel = false;
                            // UpdateData receives the integer 1 before the switch is triggered.
                            // The same order is used in every handler here that moves to slot 2.
                            this.owner.htmlView2.PageSwitch.UpdateData(new Chromium.Remote.CfrV8Value[] { CfrV8Value.CreateInt(1)});
                            // The url passed by the script is checked but not used, because this
                            // slot shows the embedded form and not a web page.
                            this.owner.htmlView2.PageSwitch.trigger("set", 2,frm);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Javascript脚本窗体调用的方法-微信工具>登录设备管理(https://login.wx.qq.com/cgi-bin/weixin-lawrence-bin/logdevice)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_cgiBinWeixinLawrenceBinLogdevice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null && !string.IsNullOrEmpty(data["url"].ToString()))
                    {
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            this.owner.htmlView2.PageSwitch.UpdateData(new Chromium.Remote.CfrV8Value[] { CfrV8Value.CreateInt(1) });

                            // Slot 2 is selected without a form argument, and then a url is
                            // assigned, so this path relies on the view to load the page itself.
                            this.owner.htmlView2.PageSwitch.trigger("set", 2);
                            this.owner.htmlView2.Url = data["url"].ToString();
                            this.owner.htmlView2.BrowserHistory.addForwardHistory(data["url"].ToString());
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Javascript脚本窗体调用的方法-图片解码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_qrDecode_picture(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null && !string.IsNullOrEmpty(data["url"].ToString()))
                    {
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            // Same sequence as the device handler: update the data, switch to slot
                            // 2, load the url, then record it in forward history.
                            this.owner.htmlView2.PageSwitch.UpdateData(new Chromium.Remote.CfrV8Value[] { CfrV8Value.CreateInt(1) });
                            this.owner.htmlView2.PageSwitch.trigger("set", 2);
                            this.owner.htmlView2.Url = data["url"].ToString();
                            this.owner.htmlView2.BrowserHistory.addForwardHistory(data["url"].ToString());
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// Javascript脚本窗体调用的方法-崩溃文件上传
        /// </summary>
        /// <param name="e">事件参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_upreport_error(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null && !string.IsNullOrEmpty(data["url"].ToString()))
                    {
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            // Goes back to slot 0, the browser slot, like the media box handler,
                            // but only after the url has passed the emptiness check.
                            this.owner.htmlView2.PageSwitch.trigger("set", 0);
                            this.owner.htmlView2.Url = data["url"].ToString();
                            this.owner.htmlView2.BrowserHistory.addForwardHistory(data["url"].ToString());
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// 微信头像(http://windows.weixin.qq.com/cgi-bin/geticon.cgi?username)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_wechatIcon_error(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null && !string.IsNullOrEmpty(data["url"].ToString()))
                    {
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            this.owner.htmlView2.PageSwitch.trigger("set", 0);
                            this.owner.htmlView2.Url = data["url"].ToString();
                            this.owner.htmlView2.BrowserHistory.addForwardHistory(data["url"].ToString());
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// 公众账号贴图库
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_stickerTabUploadFiles(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0 )
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Unlike the other handlers, the form is created and shown here on the
                        // callback's own thread, not through BeginInvoke.
                        var frmmp = new frmMPTemplate();
                        // ExecuteJs gets the url text before the dialog opens. A missing "url" key
                        // throws here, before any window appears.
                        frmmp.ExecuteJs(data["url"].ToString());
                        // ShowDialog blocks this thread until the dialog closes. Only after that
                        // are the owner's handle and disposed state checked, because Invoke needs
                        // a live window handle.
                        if (frmmp.ShowDialog() == System.Windows.Forms.DialogResult.OK && this.owner.IsHandleCreated && !this.owner.IsDisposed)
                        {
                            // Invoke is synchronous, so this handler returns only after the dialog
                            // form has been docked into slot 2.
                            this.owner.Invoke(new Action(() =>
                            {
                                // The form has just closed as a modal dialog, and it is now reused
                                // as a docked, non-top-level child of the page switch.
                                frmmp.Dock = System.Windows.Forms.DockStyle.Fill;
                                frmmp.TopLevel = false;
                                this.owner.htmlView2.PageSwitch.trigger("set", 2, frmmp);
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// 运行代码页右键菜单-公众平台模版器
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件实例</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_runEditorRightMenu_mpTemplate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        var frmmp = new frmMPTemplate();
                        frmmp.ExecuteJs(data["url"].ToString());
                        // This has the same flow as the sticker library handler: a modal template
                        // form whose OK result embeds the form in slot 2.
                        if (frmmp.ShowDialog() == System.Windows.Forms.DialogResult.OK && this.owner.IsHandleCreated && !this.owner.IsDisposed)
                        {
                            this.owner.Invoke(new Action(() =>
                            {
                                frmmp.Dock = System.Windows.Forms.DockStyle.Fill;
                                frmmp.TopLevel = false;
                                this.owner.htmlView2.PageSwitch.trigger("set", 2, frmmp);
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// 微信公众号单图文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_internetMpMedia(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0 )
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        var frmmp = new frmMPTemplate();
                        // The template form receives the url text as a script argument. The
                        // embedding below runs only on an OK result, and any other result drops
                        // the form.
                        frmmp.ExecuteJs(data["url"].ToString());
                        if (frmmp.ShowDialog() == System.Windows.Forms.DialogResult.OK && this.owner.IsHandleCreated && !this.owner.IsDisposed)
                        {
                            this.owner.Invoke(new Action(() =>
                            {
                                frmmp.Dock = System.Windows.Forms.DockStyle.Fill;
                                frmmp.TopLevel = false;
                                this.owner.htmlView2.PageSwitch.trigger("set", 2, frmmp);
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ex.ToString());
            }
        }
        /// <summary>
        /// 源代码(view-source)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cefCustomObject_viewSourceHelper(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    // This handler needs a non-empty url, because the url is combined into a
                    // view-source address below.
                    if (data != null && !string.IsNullOrEmpty(data["url"].ToString()))
                    {
                        this.owner.BeginInvoke(new Action(() =>
                        {
                            // Here slot 0 is selected by running a script string through the
                            // owner's ExecuteJs, not through the PageSwitch object that the other
                            // handlers call.
                            this.owner.ExecuteJs("cyriVik.pageSwitch.trigger('set', 0);");
                            // The prefix is joined to the url as it is, so a url of "a.html"
                            // becomes "view-source:a.html". Nothing is added to forward history on
                            // this path.
                            this.owner.ShowView_Source("view-source:"+ data["url"].ToString());
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised later inside the queued lambda run on the UI thread and do not
                // reach this catch.
                this.ShowMessage(ex.ToString());
            }
        }
    }
}
