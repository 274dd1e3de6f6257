/*
 * Handlers for calls from page JavaScript in the embedded Chromium browser. Every handler reads
 * the first call argument as JSON text, parses it into a JObject, and only when that yields a
 * non-null object does it pass its work to Invoke. Inside Invoke they ask the user to confirm a
 * subscription and answer the page through window.callBackWechatOAuth, show the auth box, close
 * the shell, or open fixed-size HtmlWin windows. Each window's Changed event calls its helper's
 * GetAll both once binding completes and on the refresh menu command. Exceptions are shown and
 * logged but not rethrown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote.Event;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信小程序和服务通知相关的JS对象
    /// </summary>
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// 授权服务通知（confirm弹窗）
        /// </summary>
        private void AuthorizeServiceNotifyWithDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments is ignored silently; only the first argument is read,
                // and any extra arguments are dropped.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // DeserializeObject<JObject> throws on text that is not a JSON object, which
                    // lands in the catch below. The text null yields null, so nothing happens.
                    // Typing it as dynamic lets RemindingMessage be read as a property.
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                            // The question to the user embeds the RemindingMessage value from the
                            // payload.
                            DialogResult dialogResult = MessageBox.Show(Form, $"授权后，收到{data.RemindingMessage}的通知消息，是否继续授权？", "授权提醒", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                            // Only OK maps to accept; Cancel, or closing the box (which MessageBox
                            // reports as Cancel), maps to reject.
                            string newStatus = (dialogResult == DialogResult.OK) ? "accept" : "reject";
                            var obj = data as JObject;
                            // Status is added, or overwritten if the page already sent one; every
                            // other field of the incoming object goes back to the page unchanged.
                            obj["Status"] = newStatus;
                            // The JObject's JSON text is pasted in as an object literal, so the
                            // page's callback receives an object, not a string, e.g.
                            // callBackWechatOAuth({"RemindingMessage": "x", "Status": "accept"}).
                            ExecuteScripts($"window.callBackWechatOAuth({obj.ToString()})");
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // The same exception is both shown to the user and written to the log.
                ex.ShowError("AuthorizeServiceNotifyWithDialog执行错误：" + ex.ToString());
                LogHelper.Error("requestSubscribeMessage执行错误：", "错误位置", ex.ToString(), "");
            }
        }

        /// <summary>
        /// 授权服务通知（authBox弹窗）
        /// </summary>
        private void AuthorizeServiceNotify(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // The payload only has to parse to a non-null object; none of its fields are
                    // passed to ShowAuth.
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                            Form.ShowAuth(true);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowError("AuthorizeServiceNotify执行错误：" + ex.ToString());
                LogHelper.Error("AuthorizeServiceNotify执行错误：", "错误位置", ex.ToString(), "");
            }
        }

        /// <summary>
        /// 关闭小程序窗口
        /// </summary>
        private void CloseMiniProgramWin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // As above, a payload is required to parse, though none of its fields are read
                    // before closing.
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                            // Closing the shell from inside its own page's handler; anything
                            // queued after this in the page may not run.
                            Shell.Close();
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowError("CloseMiniProgramWin执行错误：" + ex.ToString());
                Log.LogError("CloseMiniProgramWin执行错误：", $"错误位置", ex.ToString(), "");
            }
        }

        /// <summary>
        /// 打开聊天消息记录查看
        /// </summary>
        private void ViewMessageHistory(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                            if (data != null)
                            {
                                // Only the value index opens the history window; any other
                                // Identify value, or a missing one, does nothing.
                                if (data.Identify == "index")
                                {
                                    HtmlWin win = new HtmlWin(Shell.WeChatFactory.MessagePage, "聊天记录");
                                    // Size and maximum size get the same 1000 by 700 values.
                                    win.SetSize(1000, 700);
                                    win.SetMaxWinSize(1000, 700);
                                    // The window's Changed event drives its data loading:
                                    // BindCompleted triggers the first load, and the refresh menu
                                    // command reloads.
                                    win.Changed += (s, d) =>
                                    {
                                        if (d.Type == UpdateType.HtmlMenuCommand && d.Data is string cmd)
                                        {
                                            if (cmd == "刷新")
                                            {
                                                // The refresh path runs GetAll on a background task,
                                                // while the BindCompleted path below calls it
                                                // directly on the current thread.
                                                Task.Factory.StartNew(Shell.WeChatFactory.MessageHelper.GetAll);
                                            }
                                        }
                                        else if (d.Type == UpdateType.BindCompleted)
                                        {
                                            Shell.WeChatFactory.MessageHelper.GetAll();
                                        }
                                    };
                                    win.Tag = "视频号";
                                    // The window is registered with Window.Show only after its
                                    // Changed handler is attached, so a BindCompleted raised after
                                    // showing is not missed.
                                    Window.Show(win);
                                }
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowError("ViewMessageHistory执行错误：" + ex.ToString());
                Log.LogError("ViewMessageHistory执行错误：", $"错误位置", ex.ToString(), "");
            }
        }

        /// <summary>
        /// 打开视频号直播窗口
        /// </summary>
        private void OpenFinderLiveRoomWindow(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                            if (data != null)
                            {
                                // Page picks one of two windows: broadcastIndex gives the 1060 by
                                // 740 live room index, and previewLive gives the 716 by 1100
                                // preview. Any other value opens nothing.
                                if (data.Page == "broadcastIndex")
                                {
                                    HtmlWin win = new HtmlWin(Shell.WeChatFactory.FinderLiveIndexPage, "视频号直播间");
                                    win.SetSize(1060, 740);
                                    win.SetMaxWinSize(1060, 740);
                                    win.Changed += (s, d) =>
                                    {
                                        if (d.Type == UpdateType.HtmlMenuCommand && d.Data is string cmd)
                                        {
                                            if (cmd == "刷新")
                                            {
                                                // Unlike the message history window, refresh here
                                                // calls GetAll directly rather than on a background
                                                // task.
                                                Shell.WeChatFactory.FinderLiveIndexHelper.GetAll();
                                            }
                                        }
                                        else if (d.Type == UpdateType.BindCompleted)
                                        {
                                            Shell.WeChatFactory.FinderLiveIndexHelper.GetAll();
                                        }
                                    };
                                    win.Tag = "视频号直播间";
                                    // The handler is attached before Show, as with the history
                                    // window, so the initial BindCompleted load reaches
                                    // FinderLiveIndexHelper.
                                    Window.Show(win);
                                }
                                else if (data.Page == "previewLive")
                                {
                                    // The preview window is taller than it is wide (716 by 1100),
                                    // and it loads through FinderLivePreviewHelper rather than the
                                    // index helper.
                                    HtmlWin win = new HtmlWin(Shell.WeChatFactory.FinderLivePreviewPage, "视频号直播间预览视频流");
                                    win.SetSize(716, 1100);
                                    win.SetMaxWinSize(716, 1100);
                                    win.Changed += (s, d) =>
                                    {
                                        if (d.Type == UpdateType.HtmlMenuCommand && d.Data is string cmd)
                                        {
                                            if (cmd == "刷新")
                                            {
                                                // Both the refresh command and BindCompleted call
                                                // the preview helper's GetAll synchronously.
                                                Shell.WeChatFactory.FinderLivePreviewHelper.GetAll();
                                            }
                                        }
                                        else if (d.Type == UpdateType.BindCompleted)
                                        {
                                            Shell.WeChatFactory.FinderLivePreviewHelper.GetAll();
                                        }
                                    };
                                    win.Tag = "视频号直播预览";
                                    // The Tag differs from the title text given to the
                                    // constructor.
                                    Window.Show(win);
                                }
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowError("OpenFinderLiveRoomWindow执行错误：" + ex.ToString());
                Log.LogError("OpenFinderLiveRoomWindow执行错误：", $"错误位置", ex.ToString(), "");
            }
        }

        /// <summary>
        /// 启动小游戏
        /// </summary>
        private void LaunchMiniGame(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The parse still takes place, so malformed JSON text is reported through the
                    // catch even though the delegate below is empty.
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported and logged like the other handlers; the exception does not propagate
                // back to the V8 call.
                ex.ShowError("LaunchMiniGame执行错误：" + ex.ToString());
                Log.LogError("LaunchMiniGame执行错误：", $"错误位置", ex.ToString(), "");
            }
        }

        /// <summary>
        /// 处理小程序请求
        /// </summary>
        private void HandleMiniProgramRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // As in the other handlers, a non-object JSON argument throws here and is
                    // handled by the catch.
                    dynamic data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        Invoke(new Action(() =>
                        {
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // The handler name is repeated in both the dialog text and the log entry so the
                // two can be matched.
                ex.ShowError("HandleMiniProgramRequest执行错误：" + ex.ToString());
                Log.LogError("HandleMiniProgramRequest执行错误：", $"错误位置", ex.ToString(), "");
            }
        }
    }
}
