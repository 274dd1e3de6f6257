/*
 * Handles chat actions raised from the embedded HTML page: sending files, inviting and submitting
 * evaluations, opening inner or WeChat chats, resending or undoing messages, and adding or
 * removing a visitor blacklist entry. Methods keyed by a visitor id first look up a SessionItem in
 * SessionCacheManager under Config.SessionCacheKey plus that id, and stop when none is cached. The
 * real work mostly runs in a delegate started with BeginInvoke, so the caller returns at once.
 * Results go out as socket messages built by Public.GetMessageRequest, and as script strings
 * pushed to the page through DoTask. Exceptions are written to SystemKey.ErrorLog and not
 * rethrown.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.GongZhong;
using System.Media;
using WCClient.Code.Action.WeChatAction;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;
using WCClient.Code.Action.IndexAction;
using ThoughtWorks.QRCode.Codec;
using System.Drawing;
using WCClient.Code.Action.ItemAction;


namespace WCClient.Forms
{
    //主界面
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Lets the agent pick files and upload them to the visitor's chat. It validates everything
        /// on the calling thread, then starts ProcessUpload in the background. The locals below are
        /// declared before the delegate so it captures them, and it reads the values they hold once
        /// BeginInvoke runs, not the values they hold when it is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendFile(string visitorid)
        {
            // Filled from the session cache further down; ProcessUpload reads chatid and visitorid
            // from it.
            SessionItem session = null;

            string[] uploads = null;

            // After the validation loop this holds the last selected path, which ProcessUpload
            // tests to pick the status update branch.
            string filename = string.Empty;

            bool isimage = false;

            FileInfo fi = null;

            // Runs off the calling thread: shows the wait layer, uploads every selected file in
            // one request, and on success announces each file over the socket.
            Action ProcessUpload = delegate
            {
                try
                {

                    #region (假)加载层

                    //加载层出来  
                    this.DoTask(
                        $"logic.call('{Fun.HTMLObjCode.chatHTML.ShowSendFileWaitName}',{Fun.ObjToJson(new { content = Resources.Language.Language.wait, type =  Fun.HTMLObjCode.chatHTML.ShowSendFileWaitName})});");

                    // Paired with wait(false) at the top of the upload callback, which runs for
                    // any status, so the layer is cleared on failure too.
                    wait(true);

                    #endregion

                    // The target address is Config.UPLOAD_URL with the session's chatid appended
                    // directly. The callback gets only the HTTP status, and only OK leads to
                    // socket messages.
                    HttpManager.Upload($"{Config.UPLOAD_URL}{session.chatid}", uploads, status =>
                    {
                        wait(false);

                        if (status == HttpStatusCode.OK)
                        {
                            try
                            {
                                
                                // One socket file message is sent per uploaded file, in the order
                                // the dialog returned them.
                                foreach (var file in uploads)
                                {
                                    //必须复制文件,不然dll引用会报错

                                    var cachefilename = Path.Combine(SystemKey.TempPath, Path.GetFileName(file));

                                    // The cache path keeps only the file name under
                                    // SystemKey.TempPath. Two selected files with the same name
                                    // from different folders map to one cache path, and the later
                                    // copy replaces the earlier one.
                                    if (System.IO.File.Exists(cachefilename))
                                    {
                                        System.IO.File.Delete(cachefilename);
                                    }

                                    // The socket message refers to this temp copy, not to the file
                                    // the user picked.
                                    System.IO.File.Copy(file, cachefilename, true);

                                    // The request carries a __SendStatus payload with the sender
                                    // account and an image flag from the file extension. It is
                                    // passed to SendChatMessage together with the cached path.
                                    var m = Public.GetMessageRequest(Config.UserSetting.AccountID, session, null, new
                                    {
                                        type = SocketDefine.MessageType.__SendStatus.ToString(),
                                        data = new[]
                                            {
                                                new
                                                {
                                                    SenderId = Config.UserSetting.AccountID,
                                                    IsImg = XNTool.IsImg(Path.GetExtension(file))
                                                }
                                            }
                                    });

                                    SocketManager.SendChatMessage(SocketDefine.MessageType.file.ToString(), new { file = cachefilename }, m);
 

                                    //把上传成功的路径绝对路径变成 Sucess(绝对路径)

                                    if (!string.IsNullOrEmpty(filename))
                                    {
                                        // Marks the visitor's transfer entry as successful in the
                                        // page.
                                        this.DoTask(CefCode.visitor_back_html.UpdateTransFerStatus2Success(session.visitorid));
                                    }
                                    else
                                    { 
                                        // Local display record for the sent file. Its id and
                                        // clientmsgid are hash codes of the original and cached
                                        // paths, converted with ToUnicodeString. Its content is
                                        // the cached path prefixed with [file].
                                        var item = new
                                        {
                                            id = file.GetHashCode().ToUnicodeString(),
                                            content = $"[file]{cachefilename}",
                                            spokesman = "user",
                                            localid = 0,
                                            isVisitor = false,
                                            avatar = string.Empty,
                                            createTime = DateTime.Now.ToTimeStamp(),
                                            btnvisible = false,
                                            sendStatus = string.Empty,
                                            clientmsgid = cachefilename.GetHashCode().ToUnicodeString(),
                                            agent_real_name = Config.UserSetting.AccountUsername,
                                            isimage = false,
                                            type = MessageType.image,
                                            extend = new { }
                                        };

                                        this.DoTask(
                                        $"logic.call(\"{Fun.HTMLObjCode.chatHTML.ShowSendFileToReceiverName}\",{Fun.ObjToJson(new { content = item.Key(), type = Fun.HTMLObjCode.chatHTML.ShowSendFileToReceiverName })});");
                                    }
                                }  
                            }
                            catch (Exception ex)
                            {
                                $"Error! frmMain SendFile(JSON),error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                            }

                        }
                        else
                        {
                            // Any non-OK status shows a message in RGB(56,127,214) saying the
                            // upload failed and to check the network or whether the file is over
                            // the size limit. No socket message is sent.
                            LayoutForm.Message("上传失败,请检查网络又或者文件大小是否超出最大限制！", Color.FromArgb(56,127,214));
                        }
                    });
                }
                catch (Exception ex)
                {
                    $"Error! frmMain SendFile,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                }
            };

            // The cache key is Config.SessionCacheKey followed by the raw visitor id.
            session = SessionCacheManager.GetCacheModel<SessionItem>($"{Config.SessionCacheKey}{visitorid}", "");

            if (session == null)
            {
                // With no cached session the page gets the offline script and no dialog opens.
                this.DoTask(Fun.HTMLObjCode.OfflineHTML.HTMLCode);

                return;
            }

            // ShowDialog is modal and blocks the calling thread until the user closes the dialog.
            System.Windows.Forms.OpenFileDialog sf = new System.Windows.Forms.OpenFileDialog();

            sf.Multiselect = true;

            // Cancelling, or confirming with nothing selected, leaves without any page update.
            if (sf.ShowDialog() != System.Windows.Forms.DialogResult.OK || sf.FileNames.Length == 0)
            {
                return;
            }

            uploads = sf.FileNames;

            // Selecting six or more files closes the transfer panel and shows "at most 5 files can
            // be sent at once" through the IframeIndex handler.
            if (uploads.Length > 5)
            {
                this.DoTask($"{Fun.HTMLObjCode.chatHTML.CloseTransFileHTML}logic.call('{Fun.HTMLObjCode.IframeIndex}',{Fun.ObjToJson(new { content = "一次最多只能发送5个文件。", type = Fun.HTMLObjCode.IframeIndex })});");

                return;
            }

            // The captured values are reset before validation so the loop sets them fresh.
            filename = string.Empty;

            isimage = false;

            fi = null;

            int i = 0;
            // Checks each file in order, and the first failure returns, so nothing is uploaded
            // unless every file passes. The general limit applies to all files, so an image must
            // also be within Config.Doc_Size_Max.
            while(i < uploads.Length)
            {
                var file = uploads[i];

                filename = file;

                isimage = XNTool.IsImg(Path.GetExtension(filename));

                fi = new FileInfo(filename);

                // Image size limit. The message shows the limit divided by 1024 twice, formatted
                // with two decimals as megabytes.
                if (isimage && fi.Length > Config.Send_Pic_Size_Max)
                {
                    this.DoTask($"{Fun.HTMLObjCode.chatHTML.CloseTransFileHTML}logic.call('{Fun.HTMLObjCode.IframeIndex}',{Fun.ObjToJson(new { content = $"图片不能大于{Config.Send_Pic_Size_Max / 1024 / 1024:0.00}M。", type = Fun.HTMLObjCode.IframeIndex })});");

                    return;
                }

                // MP4 files have their own limit, checked before the general one.
                if (XNTool.IsMp4(Path.GetExtension(filename)) && fi.Length > Config.MP4_Size_Max)
                {
                    this.DoTask($"{Fun.HTMLObjCode.chatHTML.CloseTransFileHTML}logic.call('{Fun.HTMLObjCode.IframeIndex}',{Fun.ObjToJson(new { content = $"视频不能大于{Config.MP4_Size_Max / 1024 / 1024:0.00}M。", type = Fun.HTMLObjCode.IframeIndex })});");

                    return;
                }

                if (fi.Length > Config.Doc_Size_Max)
                {
                    this.DoTask($"{Fun.HTMLObjCode.chatHTML.CloseTransFileHTML}logic.call('{Fun.HTMLObjCode.IframeIndex}',{Fun.ObjToJson(new { content = $"传输文件大小不能大于{Config.Doc_Size_Max / 1024 / 1024:0.00}M。", type = Fun.HTMLObjCode.IframeIndex })});");

                    return;
                }

                i++;
            }  

            // Reached only when all files pass; upload work then continues in the background.
            ProcessUpload.BeginInvoke(null, null);
        }

        /// <summary>
        /// Requires a cached session, otherwise shows the offline script. The session is only
        /// checked for existence. The invite markup is then pushed to the page asynchronously as a
        /// ShowInviteScore logic.call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InviteScore(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{Config.SessionCacheKey}{visitorid}", "");

                if (session == null)
                {
                    this.DoTask(Fun.HTMLObjCode.OfflineHTML.HTMLCode);

                    return;
                }

                Action RunRequest = delegate
                {
                    string type = Fun.HTMLObjCode.chatHTML.ShowInviteScoreName;

                    string text = Fun.HTMLObjCode.chatHTML.ShowInviteScoreHTML;

                    //评价消息       
                    this.DoTask($"logic.call(\"{type}\",{Fun.ObjToJson(new { content = text, type = type })});");
                };

                RunRequest.BeginInvoke(null, null);
            }
            catch(Exception ex)
            {
                $"Error! frmMain InviteScore,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        }

        /// <summary>
        /// Hands the receiver id to the page script that opens an inner chat. The inner catch logs
        /// failures of the background work, and the outer catch covers only starting it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartInnerChat(long receiver)
        {
            Action FetchData = delegate
            {
                try
                {
                    this.DoTask(CefCode.chathtml.StartInnerChat(receiver));
                }
                catch (Exception ex)
                {
                    $"Error! frmMain StartInnerChat,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                }
            };

            try
            {
                FetchData.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                $"Error! frmMain StartInnerChat,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        }

        /// <summary>
        /// Opens a WeChat chat for the contact id in data["id"]. JObject's indexer returns null
        /// when "id" is absent, so ToString then throws and the error is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartWeChat(JObject data)
        {
            Action UpdateChatUser = delegate
            {
                try
                {

                    // When Device.IsNetwork is false, the page shows a $.alert with the
                    // no-internet text instead of opening the chat.
                    if (Device.IsNetwork)
                    {
                        this.DoTask(CefCode.chathtml.StartWeChat(data["id"].ToString()));
                    }
                    else
                    {
                        this.DoTask("$.alert('" + Resources.Language.Language.no_internet + "');");
                    }
                  
                  
                }
                catch (Exception ex)
                {
                    $"Error! frmMain StartWeChat,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                }
            };

            try
            {
                UpdateChatUser.BeginInvoke(null, null);

            }
            catch (Exception ex)
            {
                $"Error! frmMain StartWeChat,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }

        }
               
        /// <summary>
        /// Resends the message with the given client message id. Sessions from WeChat go through
        /// SendLogin.SendMessageLoad. Other sessions send a __ResendMsg request over the socket. A
        /// null session fails inside the delegate and is only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResendMsg(SessionItem session,string clientmsgid)
        {
            Action LoadSessionData = delegate
            {
                try
                {
                    if (session.IsFormWeChat)
                    {
                        SendLogin.SendMessageLoad(session, clientmsgid);
                    }
                    else
                    { 
                        // Called before building the request; its return value is not used here.
                        SocketManager.IsConnecting();

                        var m = Public.GetMessageRequest(Config.UserSetting.AccountID, session, null, new
                        {
                            type = SocketDefine.MessageType.__ResendMsg.ToString(),
                            data = new { clientmsgid = clientmsgid }
                        });

                        SocketManager.SendMessage(m); 
                    }
                }
                catch (Exception ex)
                {
                    $"Error! frmMain ResendMsg,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                }
            };

            try
            {
                LoadSessionData.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                $"Error! frmMain ResendMsg,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }


        }

        /// <summary>
        /// Same socket path as the non-WeChat branch of ResendMsg, with an __UndoMsg payload.
        /// WeChat sessions get no separate branch, and the type comes from MessageType rather than
        /// SocketDefine.MessageType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UndoMsg(SessionItem session, string clientmsgid)
        {
            Action PollSession = delegate
            {
                try
                {
                    SocketManager.IsConnecting();

                    var m = Public.GetMessageRequest(Config.UserSetting.AccountID, session, null, new
                    {
                        type = MessageType.__UndoMsg.ToString(),
                        data = new { clientmsgid = clientmsgid }
                    });

                    SocketManager.SendMessage(m);
                }
                catch (Exception ex)
                {
                    $"Error! frmMain UndoMsg,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                }
            };
            

            try
            {
                PollSession.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                $"Error! frmMain UndoMsg,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        }
        
        /// <summary>
        /// Submits the visitor's evaluation. A missing session returns silently, and no offline
        /// script is shown here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EvaluateChat(string visitorid, int evaluateid, string evaluate, string remark)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{Config.SessionCacheKey}{visitorid}", "");

                if (session == null)
                {
                    return;
                }

                Action SaveRemark = delegate
                {
                    try
                    {
                        //关闭窗口
                        this.DoTask(Fun.HTMLObjCode.EvaluateHTML.CloseEvaluateHTML);

                        // An evaluateid of -1 only closes the evaluation and prompts with
                        // CloseName. Nothing is marked or sent for it.
                        if (evaluateid == -1)
                        {
                            this.DoTask(CefCode.chathtml.PromptMsg(Fun.HTMLObjCode.chatHTML.CloseName));

                            return;
                        }

                        //标记已评价                     
                        this.DoTask(Fun.HTMLObjCode.ActionsHTML.SetVisitorHasEvaluateHTML);

                        // Built before the page message because m.index and m.localid are embedded
                        // in that markup, both as data attributes and in extend.attrs.
                        var m = Public.GetMessageRequest(Config.UserSetting.AccountID, session, null, new
                        {
                            type = SocketDefine.MessageType.EvaluateChat.ToString(),
                            data = new
                            {
                                evaluateid = evaluateid,
                                evaluate = evaluate,
                                remark = remark
                            }
                        });

                        SocketManager.SendMessage(m);

                        // This text, "the agent has invited you to rate this agent", appears three
                        // times below: in content, in cmd.content and in extend.prompt.
                        var prompt = "客服已邀请您对该坐席人员进行评价。";

                        //发送系统评价消息(发送成功后执行)
                        this.DoTask(
                                    $"logic.call(\"{Fun.HTMLObjCode.chatHTML.InviteScoreMsgName}\",{Fun.ObjToJson(new { 
                                    content = @$"<div data-index='{m.index}' data-local-id='{m.localid}'>{prompt}</div>",
                                    cmd = new
                                    {
                                        content = @$"<div data-index='{m.index}' data-local-id='{m.localid}'>{prompt}</div>",
                                        extend = new
                                        {
                                            show_answer = 0,
                                            type = "later",
                                            prompt = prompt,

                                            css = new
                                            {
                                                iframe = new
                                                {
                                                    display = "none"
                                                }
                                            },
                                            attrs = new
                                            {
                                                data_type = "evaluation",
                                                data_index = m.index,
                                                data_local_id = m.localid
                                            }
                                        }
                                    }.ToJson(), type = Fun.HTMLObjCode.chatHTML.InviteScoreMsgName })});");
                    }
                    catch (Exception ex)
                    {
                        $"Error! frmMain EvaluateChat,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                    }

                };

                SaveRemark.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                $"Error! frmMain EvaluateChat,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }

        }

        /// <summary>
        /// 弹出客户评价信息
        /// </summary>
        /// <param name="visitorid"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowChatEvaluate(string visitorid)
        {
            // Runs synchronously on the calling thread, unlike most handlers here, and needs a
            // cached session.
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{Config.SessionCacheKey}{visitorid}", "");

                if (session == null)
                {
                    return;
                }

                var json = new JObject();

                // Both the aid and sender keys get ServerAccount, and username gets ServerName.
                // The key names come from Config fields.
                json[Config.aid] = session.ServerAccount;
                json[Config.username] = session.ServerName;
                json[Config.sender] = session.ServerAccount;             

                 
                // The function name is ShowName followed by the literal ChatQualityEvaluationName.
                // The JSON is written with Formatting.None so it stays on one line inside the
                // script call.
                this.DoTask(
                          $@"logic.call(""{Fun.HTMLObjCode.evaluationHTML.ShowName}ChatQualityEvaluationName"",{json.ToString(Formatting.None)});"); 
            }
            catch (Exception ex)
            {
                $"Error! frmMain ShowChatEvaluate,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        }        

        /// <summary>
        /// Blacklists the visitor. It closes the summary panel and shows the blacklist notice
        /// before sending the AddVisitorBlack request, so the page changes even if the send then
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddVisitorBlack(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{Config.SessionCacheKey}{visitorid}", "");

                if (session == null)
                {
                    return;
                }

                Action SaveBlockStatus = delegate
                {
                    try
                    {
                        //关闭窗口
                        this.DoTask(CefCode.visitor_summary_html.CloseSummaryHTML);
                        
                        //发送通知
                        this.DoTask(CefCode.visitor_summary_html.AddVisitorBlackHTML);

                        // The payload carries the visitor id and an empty remark.
                        var m = Public.GetMessageRequest(Config.UserSetting.AccountID, session, null, new
                        {
                            type = SocketDefine.MessageType.AddVisitorBlack.ToString(),
                            data = new
                            {
                                visitorid = visitorid,
                                remark = "" //备注信息
                            }
                        });

                        SocketManager.SendMessage(m);
                    }
                    catch (Exception ex)
                    {
                        $"Error! frmMain AddVisitorBlack,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                    }
                };

                SaveBlockStatus.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                $"Error! frmMain AddVisitorBlack,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        }

        /// <summary>
        /// 被邀请者取消再次倒计时操作
        /// </summary>
        /// <param name="visitorid"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelCountDown(string visitorid)
        {
            // Does nothing when Config.UserSetting.TurnoffWaiting is 1.
            try
            {
                if (Config.UserSetting.TurnoffWaiting == 1)
                {
                    return;
                }

                // Invoke runs the work on the form's UI thread and blocks the caller until it
                // finishes. It is skipped when the handle is missing or the form is disposed.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    Invoke(new Action(delegate 
                    { 
                        // Cancels the transfer countdown keyed by the current WeChat user's
                        // LocalID, then tells the page to cancel it for this visitor.
                        bool status = TransCount.Cancel(WeChat.Current.user.LocalID);

                        this.DoTask($"common.cancel(\"{visitorid}\");");
                    }));
                }
            }
            catch (Exception ex)
            {
                $"Error! frmMain CancelCountDown,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        }

        /// <summary>
        /// Removes the visitor from the blacklist; requires a cached session.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveVisitorBlack(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"{Config.SessionCacheKey}{visitorid}", "");

                if (session == null)
                {
                    return;
                }

                Action SyncSession = delegate { 
                    
                    try
                        {
                            //关闭窗口
                            this.DoTask(CefCode.visitor_summary_html.RemoveSummaryHTML);

                            //发送通知
                            this.DoTask(CefCode.visitor_summary_html.RemoveVisitorBlackHTML);

                            // The data field is an empty string, so the visitor is identified only
                            // through the session passed to GetMessageRequest.
                            var m = Public.GetMessageRequest(Config.UserSetting.AccountID, session, null, new
                            {
                                type = SocketDefine.MessageType.RemoveVisitorBlack.ToString(),
                                data = ""
                            });

                            SocketManager.SendMessage(m);
                        }
                    catch(Exception ex)
                    {
                        $"Error! frmMain RemoveVisitorBlack,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
                    }
                };

                // As in AddVisitorBlack, the page scripts run before the socket send inside the
                // background delegate.
                SyncSession.BeginInvoke(null, null);
            }
            catch(Exception ex)
            {
                $"Error! frmMain RemoveVisitorBlack,error:{ex.ToString()}".WriteToFile(SystemKey.ErrorLog);
            }
        } 
        
    }
}
