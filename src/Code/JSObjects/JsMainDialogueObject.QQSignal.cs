using System;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using WCClient.Code.WeiXin.Services.Signal;
using Newtonsoft.Json;
using WCClient.Code.WeiXin.Services;
using System.Management;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject
    {
        void FastResponse(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    // The message is built on a pool thread, so a missing "txt", "uin" or
                    // "username" throws there rather than inside this try.
                    new System.Action(delegate
                    {
                        JObject paramMsg = new JObject();
                        paramMsg.Add("type", "text");
                        paramMsg.Add("txt", data["txt"].ToString());
                        // A fresh id for each reply: 32 hex digits once the dashes are removed.
                        paramMsg.Add("_id", Guid.NewGuid().ToString().Replace("-", ""));
                        paramMsg.Add("uin", data["uin"].ToString());
                        paramMsg.Add("username", data["username"].ToString());
                        // Every message sent from this handler carries this flag as 1.
                        paramMsg.Add("fastresponse", 1);
                        //这里发送消息
                        QQSigalClient.Instance.Send(paramMsg);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }

        void dialogueCommand(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    // ProcessDialogueCommand runs on a pool thread, not the UI thread.
                    new System.Action(delegate
                    {
                        ProcessDialogueCommand(data);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }

        void dialogueNotify(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    new System.Action(delegate
                    {
                        // ProcessDialogueNotify runs on a pool thread, not the UI thread.
                        ProcessDialogueNotify(data);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }

        void quWxqqBind(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    // The explicit (string) cast gives null for a missing key, which the
                    // IsNullOrEmpty check then rejects. ToString() on a missing key would throw
                    // instead.
                    var uin = (string)data["uin"];
                    if (string.IsNullOrEmpty(uin))
                        return;
                    var username = (string)data["username"];
                    var ticket = (string)data["ticket"];
                    var msgid = (string)data["msgid"];
                    // A null context ends the call with no message to the page.
                    var ctx = (ChatContext)ChatContextsCollection.Contexts[uin];

                    if (ctx == null)
                        return;
                    // The offline check runs before queueing, on the handler's own thread, so the
                    // page gets the alert and no dialog is queued.
                    if (ctx.Status == ChatStatus.offline)
                    {
                        browser.ExecuteJavascript("alert('" + MainFrameData.GetOfflineTip() + "');");
                        return;
                    }
                    // Queued on a thread pool thread so the page's script call returns at once.
                    // The catch below covers only parsing and queueing; the delegate's body runs
                    // later, outside this try.
                    new System.Action(delegate
                    {
                        // The dialog opens only when InvokeRequired is true. On this pool thread
                        // that holds once the main window's handle exists; before the handle is
                        // created InvokeRequired is false and nothing is shown.
                        if (Program.MainWindow.InvokeRequired)
                        {
                            // Invoke blocks this pool thread until the modal ShowDialog returns,
                            // so each open dialog holds one pool thread.
                            Program.MainWindow.Invoke(new System.Action(delegate
                            {
                                var frm = new frmQuWxqqBind();
                                frm.OpenId = uin;
                                frm.Ticket = ticket;
                                frm.SignalId = msgid;
                                frm.Owner = Program.MainWindow;
                                frm.ShowDialog(Program.MainWindow);
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }

        /// <summary>
        /// Opens the same bind dialog, with the same checks, as quWxqqBind.
        /// </summary>
        void frquWxqqBind(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    var uin = (string)data["uin"];
                    if (string.IsNullOrEmpty(uin))
                        return;
                    var username = (string)data["username"];
                    var msgid = (string)data["msgid"];
                    var ticket = (string)data["ticket"];
                    var ctx = (ChatContext)ChatContextsCollection.Contexts[uin];

                    if (ctx == null)
                        return;
                    if (ctx.Status == ChatStatus.offline)
                    {
                        browser.ExecuteJavascript("alert('" + MainFrameData.GetOfflineTip() + "');");
                        return;
                    }
                    new System.Action(delegate
                    {
                        if (Program.MainWindow.InvokeRequired)
                        {
                            Program.MainWindow.Invoke(new System.Action(delegate
                            {
                                var frm = new frmQuWxqqBind();
                                frm.OpenId = uin;
                                frm.Ticket = ticket;
                                frm.SignalId = msgid;
                                frm.Owner = Program.MainWindow;
                                frm.ShowDialog(Program.MainWindow);
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }

        /// <summary>
        /// Opens the same shop setup dialog, with the same checks, as setupShop. It needs no msgid.
        /// </summary>
        void kejiRecommend(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    var uin = (string)data["uin"];
                    if (string.IsNullOrEmpty(uin))
                        return;
                    var username = (string)data["username"];
                    var ctx = (ChatContext)ChatContextsCollection.Contexts[uin];

                    if (ctx == null)
                        return;
                    if (ctx.Status == ChatStatus.offline)
                    {
                        browser.ExecuteJavascript("alert('" + MainFrameData.GetOfflineTip() + "');");
                        return;
                    }
                    new System.Action(delegate
                    {
                        if (Program.MainWindow.InvokeRequired)
                        {
                            Program.MainWindow.Invoke(new System.Action(delegate
                            {

                                frmSetupShop frm = new frmSetupShop(uin, username);
                                frm.ShowDialog(Program.MainWindow);
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }

        void setupShop(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    var uin = (string)data["uin"];
                    if (string.IsNullOrEmpty(uin))
                        return;
                    var username = (string)data["username"];
                    var msgid = (string)data["msgid"];
                    var ctx = (ChatContext)ChatContextsCollection.Contexts[uin];

                    if (ctx == null)
                        return;
                    if (ctx.Status == ChatStatus.offline)
                    {
                        browser.ExecuteJavascript("alert('" + MainFrameData.GetOfflineTip() + "');");
                        return;
                    }
                    new System.Action(delegate
                    {
                        if (Program.MainWindow.InvokeRequired)
                        {
                            Program.MainWindow.Invoke(new System.Action(delegate
                            {
                                frmSetupShop frm = new frmSetupShop(uin, username);
                                frm.ShowDialog(Program.MainWindow);
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                MyTrace.s(SystemConfig.Context.GetLanguageResourcesByKey("chat.css_EuaSjfJSC6") + exp.ToString());
            }
        }
    }
}
