/*
 * Connects the commands of the main HTML-hosted form to JavaScript in the page, mostly by calling
 * $.cc functions through ExecJS. Most visitor actions first read the cached SessionItem under the
 * key "{visitorid}.session". They treat only the status "CHATTING" as an active chat, and
 * otherwise ask the page to log in again. Sending images or files opens a dialog on the calling
 * thread and shows a confirm overlay. A background delegate then checks the selection again,
 * queues one message per file and closes the overlay with hideconfirm. Every value placed inside a
 * script goes through JsString, except the numeric receiver id and the serialized evaluation
 * object.
 */
using System;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;





namespace WCClient.Forms
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class frmMain : Formium


    {


        #region 功能


        /// <summary>
        /// 选择图片
        /// </summary>
        /// <param name="visitorid"></param>
        public void SendImage(string visitorid)
        {
            

            // The cache key is the visitor id plus ".session", so visitor "abc" reads
            // "abc.session". A missing session and any status other than "CHATTING" both count as
            // not logged in.
            var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}.session", "");
            var logged = false;
         
            if (session == null)
            {
                logged = false;
            }
            else if (session.status == "CHATTING")
            {
                logged = true;
            }
            if (!logged)
            {


                ExecJS("$.cc.retrylogin()");

                return;
            }
                      
            // The dialog stays referenced after ShowDialog returns, because the background
            // delegate reads its FileNames later.
            var myFileDialog = new OpenFileDialog();
            // InitialDirectory is set through Invoke when the caller is off the UI thread, and
            // directly otherwise.
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    myFileDialog.InitialDirectory = WMTM.Path_Image_Choose;

                }));
            }
            else {
                myFileDialog.InitialDirectory = WMTM.Path_Image_Choose;
            
            }

          
            myFileDialog.Filter = "图片文件（JPG，PNG，GIf）|*.jpg;*.jpeg;*.png;*.gif";
            myFileDialog.Multiselect = true;
            myFileDialog.SupportMultiDottedExtensions = true;
            myFileDialog.Title = "请选择文件";
            myFileDialog.CheckFileExists = true;
            myFileDialog.CheckPathExists = true;
            if (myFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // If the selection is empty, the method returns before the confirm overlay appears, so
            // no hideconfirm is needed.
            if (myFileDialog.FileNames.Length == 0)
            {
                return;
            }

            // The delegate started below closes this overlay with hideconfirm, passing a prompt
            // text when it rejects the selection.
            this.ExecJS($"$.cc.confirm({JsString(visitorid)})");

            // The session is checked again on the worker thread because the dialog may have stayed
            // open a long time. If the chat is no longer "CHATTING", no file is processed.
            new Action<string>((vid) =>
            {

                var vsession = SessionCacheManager.GetCacheModel<SessionItem>($"{vid}.session", "");
                var vlogged = false;

                if (vsession == null)
                {
                    vlogged = false;
                }
                else if (vsession.status == "CHATTING")
                {
                    vlogged = true;
                }
                if (!vlogged)
                {
                    ExecJS("$.cc.retrylogin()");
                    return;
                }

                var fds = myFileDialog.FileNames;

                // The flag is overwritten on each pass, but the loop stops at the first file over
                // its limit, so it ends true if any file is too large. GIFs are compared with
                // MP4_Size_Max and the other files with Send_Pic_Size_Max.
                var largerfilesize = false;

                foreach (var filename in fds)
                {
                    if (filename.ToLower().EndsWith(".gif"))
                    {
                        largerfilesize = new System.IO.FileInfo(filename).Length > Config.MP4_Size_Max;
                    }
                    else
                    {
                        largerfilesize = new System.IO.FileInfo(filename).Length > Config.Send_Pic_Size_Max;
                    }
                    if (largerfilesize)
                        break;
                }

                // An oversized file rejects the whole batch before anything is queued for sending.
                if (largerfilesize)
                {
                    this.ExecJS($"$.cc.hideconfirm({JsString(visitorid)},{JsString(Language._Input_Prompt_Filesize2)})");
                    return;
                }

                // The second pass checks and sends in one loop. It checks the extension from
                // GetExtension, which includes the dot, for example ".png", and then applies
                // Send_Pic_Size_Max to every file, GIFs included. A return here leaves the files
                // before the failing one already handed off.
                foreach (var filename in fds)
                {
                    //判断选择的图片格式不支持时
                    if (!WMTM.IsSupportedPicMsgIFormat(System.IO.Path.GetExtension(filename)))
                    {
                        this.ExecJS($"$.cc.hideconfirm({JsString(visitorid)},{JsString(Language._Input_Prompt_Filesize4)})");
                        return;
                    }

                    if (new System.IO.FileInfo(filename).Length > Config.Send_Pic_Size_Max)
                    {
                        this.ExecJS($"$.cc.hideconfirm({JsString(visitorid)},{JsString(Language._Input_Prompt_Filesize3)})");
                        return;
                    }

                    // Each image becomes a message built by MessageManager.HandleImage from the
                    // session's visitor id, the peer user id and the path. It is serialized to
                    // JSON and passed to $.cc.sendmessage as a quoted string through RunUITask. It
                    // uses the session read before the dialog opened.
                    var _this = this;
                    HUITools.RunUITask(new Action(() =>
                    {
                        _this.ExecJS($"$.cc.sendmessage({JsString(WCClient.Code.MessageManager.HandleImage(session.visitorid, session.peer.userid, filename).JsonSerialize())})");
                    }));
                }

                // With no prompt argument, the overlay closes without showing a message.
                this.ExecJS($"$.cc.hideconfirm({JsString(vsession.visitorid)})");

            }).BeginInvoke(visitorid, null, null);


        }

        /// <summary>
        /// 选择文件发送
        /// </summary>
        /// <param name="visitorid"></param>
        public void SendFile(string visitorid)
        {

            // This is the same login gate as in SendImage: no dialog opens unless the cached
            // session is "CHATTING".
            var session = SessionCacheManager.GetCacheModel<SessionItem>($"{visitorid}.session", "");
            var logged = false;

            if (session == null)
            {
                logged = false;
            }
            else if (session.status == "CHATTING")
            {
                logged = true;
            }
            if (!logged)
            {
                ExecJS("$.cc.retrylogin()");
                return;
            }

            // An empty result lets the dialog open. Any other text is shown to the user through
            // hideconfirm in the else branch.
            var NotSupportOperatingSystem =  HUITools.IsWindows7OR10();
            if (NotSupportOperatingSystem == "")
            {
                // This dialog accepts all file types and keeps its default starting folder.
                var myFileDialog = new OpenFileDialog();
                myFileDialog.Filter = "所有文件|*.*";
                myFileDialog.Multiselect = true;
                myFileDialog.SupportMultiDottedExtensions = true;
                myFileDialog.Title = "请选择文件"; 
                myFileDialog.CheckFileExists = true;
                myFileDialog.CheckPathExists = true;
                if (myFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (myFileDialog.FileNames.Length == 0)
                {
                    return;
                }

                this.ExecJS($"$.cc.confirm({JsString(visitorid)})");

                // The session is checked again on a worker thread, as for images, before the
                // selected paths are used.
                new Action<string>((vid) =>
                {

                    var vsession = SessionCacheManager.GetCacheModel<SessionItem>($"{vid}.session", "");
                    var vlogged = false;

                    if (vsession == null)
                    {
                        vlogged = false;
                    }
                    else if (vsession.status == "CHATTING")
                    {
                        vlogged = true;
                    }
                    if (!vlogged)
                    {
                        ExecJS("$.cc.retrylogin()");
                        return;
                    }

                    var fds = myFileDialog.FileNames;
                    // GIFs are limited by MP4_Size_Max and the other files by Doc_Size_Max. Either
                    // rejection shows the same Filesize1 prompt.
                    var largerfilesize = false;
                    foreach (var filename in fds)
                    {
                        if (filename.ToLower().EndsWith(".gif"))
                        {
                            largerfilesize = new System.IO.FileInfo(filename).Length > Config.MP4_Size_Max;
                        }
                        else
                        {
                            largerfilesize = new System.IO.FileInfo(filename).Length > Config.Doc_Size_Max;
                        }
                        if (largerfilesize)
                            break;
                    }
                    if (largerfilesize)
                    {
                        this.ExecJS($"$.cc.hideconfirm({JsString(visitorid)},{JsString(Language._Input_Prompt_Filesize1)})");
                        return;
                    }
                    // Every file is checked again against Doc_Size_Max, so a GIF under
                    // MP4_Size_Max but over Doc_Size_Max is stopped here. Files before it have
                    // already been handed off. No format check is made on this path.
                    foreach (var filename in fds)
                    {

                        if (new System.IO.FileInfo(filename).Length > Config.Doc_Size_Max)
                        {
                            this.ExecJS($"$.cc.hideconfirm({JsString(visitorid)},{JsString(Language._Input_Prompt_Filesize1)})");
                            return;
                        }


                        // Each file is wrapped by MessageManager.HandleFile and sent the same way
                        // as images, with the session captured before the dialog.
                        var _this = this;
                        HUITools.RunUITask(new Action(() =>
                        {
                            _this.ExecJS($"$.cc.sendmessage({JsString(WCClient.Code.MessageManager.HandleFile(session.visitorid, session.peer.userid, filename).JsonSerialize())})");
                        }));
                    }

                    // The overlay closes after the loop has handed off every file.
                    this.ExecJS($"$.cc.hideconfirm({JsString(vsession.visitorid)})");

                }).BeginInvoke(visitorid, null, null);
            }
            else {

                // The text returned by IsWindows7OR10 becomes the prompt, and no dialog is opened.
                this.ExecJS($"$.cc.hideconfirm({JsString(visitorid)},{JsString(NotSupportOperatingSystem)})");
            
            }
            
        }

        /// <summary>
        /// 评价客服
        /// </summary>
        /// <param name="visitorid"></param>
        public void InviteScore(string visitorid)
        {
            // The session check runs on a worker thread, and any exception is shown in a message
            // box. Only the "CHATTING" branch moves to the UI thread with Invoke. The retrylogin
            // calls run on the worker thread.
            new Action<string>((vid) =>
            {
                try
                {
                    var session = SessionCacheManager.GetCacheModel<SessionItem>($"{vid}.session", "");


                    if (session == null)
                    {

                        ExecJS("$.cc.retrylogin()");
                        return;
                    }
                    else if (session.status == "CHATTING")
                    {
                        Invoke(new Action(() =>
                        {
                            ExecJS("$.cc.showevaluate()");
                        }));
                    }
                    else
                    {
                        ExecJS("$.cc.retrylogin()");
                    }

                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show($"InviteScoreError: {ex.ToString()}");
                }
            }).BeginInvoke(visitorid, null, null);

        }

        /// <summary>
        /// 启动坐席聊天
        /// </summary>
        /// <param name="receiver">坐席编号</param>
        public void StartInnerChat(long receiver)
        {

            // BeginInvoke returns at once, so the caller is not blocked. The worker only moves the
            // call to the UI thread with Invoke.
            new Action(() =>
            {
                try
                {
                    Invoke(new Action(() =>
                    {
                        // The receiver is a long, so it is placed between single quotes without
                        // escaping. Its digits and optional minus sign need none.
                        ExecJS($"$.cc.startinner('{receiver}')");
                    }));

                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show($"StartInnerChatError: {ex.ToString()}");
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 启动微信聊天
        /// </summary>
        /// <param name="data"></param>
        public void StartWeChat(JObject data)
        {
            new Action(() =>
            {
                try
                {
                    Invoke(new Action(() =>
                    {
                        // JsString turns the JObject into its JSON text, so the page receives a
                        // quoted string, not an object literal.
                        ExecJS($"$.cc.startwechat({JsString(data)})");
                    }));

                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show($"StartWeChatError: {ex.ToString()}");
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 消息重发
        /// </summary>
        /// <param name="session"></param>
        /// <param name="clientmsgid"></param>
        public void ResendMsg(SessionItem session, string clientmsgid)
        {

            // The call runs synchronously. Off the UI thread, Invoke blocks until the script has
            // run. The visitor id comes from the session passed in, not from the cache.
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    ExecJS($"$.cc.resend({JsString(session.visitorid)},{JsString(clientmsgid)})");
                     
                }));
            }
            else
            {
                ExecJS($"$.cc.resend({JsString(session.visitorid)},{JsString(clientmsgid)})");
            }

        }

        /// <summary>
        /// 消息撤回
        /// </summary>
        /// <param name="session"></param>
        /// <param name="clientmsgid"></param>
        public void UndoMsg(SessionItem session,string clientmsgid) {

            new Action(() =>
            {
                try
                {
                    Invoke(new Action(() =>
                    {
                        // Recalling a message names the peer user id rather than the visitor id,
                        // together with the client message id.
                        ExecJS($"$.cc.undomessage({JsString(session.peer.userid)},{JsString(clientmsgid)})");
                    }));

                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show($"InviteScoreError: {ex.ToString()}");
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 评价当次会话
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="evaluateid"></param>
        /// <param name="evaluate"></param>
        /// <param name="remark"></param>
        public void EvaluateChat(string visitorid, int evaluateid, string evaluate, string remark)
        {
            // While the session is "CHATTING", this delegate does nothing. A missing session
            // triggers retrylogin. Any other status goes to the agent branch below.
            new Action<string>((vid) => {
                try
                {
                    var session = SessionCacheManager.GetCacheModel<SessionItem>($"{vid}.session", "");

                    if (session == null)
                    {
                        ExecJS("$.cc.retrylogin()");
                        return;
                    }
                    else if (session.status == "CHATTING")
                    {

                    }
                    else
                    {
                        if (WCClient.Code.Setting.EnableAgent)
                        {
                            // Trimming the slashes from ServerUrl means "base/" and "base" both
                            // give exactly one slash before "api/setstatus".
                            var setstatus = Code.HttpHelper.Post($"{WCClient.Code.Setting.ServerUrl.Trim('/')}/api/setstatus");
                            // Item1 is the success flag and Item2 the response body. Because of
                            // &&, the body is parsed only on success. A body without a boolean
                            // "status" throws, and the catch shows the message box.
                            var setstatus_result = setstatus.Item1 && JToken.Parse(setstatus.Item2).ToObject<JObject>()["status"].ToObject<Boolean>();
                            
                            // A true status asks the page to log in again. Otherwise the overlay
                            // closes with the queuing label.
                            ExecJS(setstatus_result ? "$.cc.retrylogin()" : $"$.cc.hideconfirm({JsString(vid)},{JsString(Language._Label_Queing_WaitSession)})");
                        }
                        else
                        {
                            ExecJS("$.cc.retrylogin()");
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show($"EvaluateChatError: {ex.ToString()}");
                }
            }).BeginInvoke(visitorid, null, null);
        }

        /// <summary>
        /// 展示会话评价
        /// </summary>
        public void ShowChatEvaluate(string visitorid)
        {
            // The session is read on a worker thread, but the JObject is built and sent inside
            // Invoke on the UI thread.
            Action<string> _a = (vid) =>
            {
                try
                {
                    var session = SessionCacheManager.GetCacheModel<SessionItem>($"{vid}.session", "");


                    this.Invoke(new Action(() =>
                    {
                        var obj = new JObject();

                        if (session == null)
                        {
                            // A missing session calls relogin here, not retrylogin as the other
                            // methods do.
                            ExecJS("$.cc.relogin()");
                            return;
                        }

                        // A missing evaluate becomes an empty string, so the page sees either an
                        // object or "". Evaluates is stored as serialized text, not as nested
                        // JSON.
                        obj["evaluate"] = session.evaluate == null ? (JToken)"" : session.evaluate.ToJObject();
                        obj["evaluates"] = session.evaluates == null ? "" : session.evaluates.JsonSerializer();
                        obj["Customize"] =  session.CustomizeVoting == null ? "" : session.CustomizeVoting;
                        // An isawaiting of 0 gives type 1 (agent connected), and any other value
                        // gives type 0 (queuing).
                        if (session.isawaiting == 0)
                        {
                            //已接入客服
                            obj["type"] = 1;
                        }
                        else {

                             //排队中
                            obj["type"] = 0;
                        }

                        // The JObject is placed in the script as its own JSON text, so it arrives
                        // as an object literal and is not quoted like JsString values.
                        this.ExecJS($"$.cc.showEvaluate({obj})");
              
                    }));

                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show($"ShowChatEvaluateError: {ex.ToString()}");
                }
            };

            _a.BeginInvoke(visitorid, null, null);
        }

        /// <summary>
        /// 生成单引号 JavaScript 字符串字面量
        /// </summary>
        private static string JsString(object value)
        {
            // Convert.ToString turns null into an empty string. JsonConvert.ToString with a
            // single-quote delimiter wraps the text and escapes quotes, backslashes and control
            // characters, so it's becomes 'it\'s'.
            return JsonConvert.ToString(Convert.ToString(value), '\'');
        }
        #endregion
    }
}
