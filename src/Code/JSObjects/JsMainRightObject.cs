/*
 * Exposes a JavaScript object to the page in the main form's right-side panel. The constructor
 * binds script function names to handlers, and each handler forwards to a method on the owning
 * frmMain. The blacklist handlers read their first argument as a JSON object, pull out the visitor
 * id (and a record id for edits), and pass them to the form. No handler sets a return value, and
 * failures are only written to the console.
 */
using System;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient.Forms;
using Chromium;
using Newtonsoft.Json;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using ICSharpCode.SharpZipLib.Zip;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainRightObject : JSObject
    {
        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        internal JsMainRightObject(frmMain frm)
        {
            // The form is stored before any function is bound, so frm is already set whenever page
            // script triggers a handler.
            this.frm = frm;
            // 注释掉的函数不绑定：SendSelectedMessage、MainRightFunctionA-C 的处理方法哪里都没有，名称也不说做什么；
            // 其余几个的处理方法调用的主窗体成员哪个版本都没有，见 JsMainRightObject.Unbound.cs(不编译)
            this.AddFunction("RefreshView").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnRefreshView);
            // this.AddFunction("SendSelectedMessage").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.PEnmwk2IQN0);
            // this.AddFunction("MainRightFunctionA").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.RX2mwEjJSCt);
            // this.AddFunction("MainRightFunctionB").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.kZXmw94Fhve);
            // this.AddFunction("MainRightFunctionC").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.i7emwmLMHgu);
            // Page scripts call this handler by the name "SetMenuCount", so that name must stay as
            // it is even though the handler opens the invitation dialog.
            // this.AddFunction("SetMenuCount").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.OnOpenAppointmentInviteDialog);
            this.AddFunction("AddVisitorBlack").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnAddVisitorBlack);
            // Page scripts reach OnEvaluateSessionInit only through the string
            // "MainRightFunctionD", so that string, not the method name, must match what the page
            // calls.
            this.AddFunction("MainRightFunctionD").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnEvaluateSessionInit);
            this.AddFunction("SaveCustomInfo").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnSaveCustomInfo);
            this.AddFunction("SaveWeChatCustomInfo").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnSaveWeChatCustomInfo);
            // this.AddFunction("SendMassMessage").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.OnSendMassMessage);
            // this.AddFunction("GetIMAvatarServerModeFromLocal").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.OnGetIMAvatarServerModeFromLocal);
            this.AddFunction("EditVisitorBlack").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnEditVisitorBlack);
            // this.AddFunction("OpenAppointmentInvite").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.OnOpenAppointmentInvite);
            // this.AddFunction("GetMessageHTML").Execute +=
            //     new CfrV8HandlerExecuteEventHandler(this.OnGetMessageHtml);
            this.AddFunction("DeleteVisitorBlack").Execute +=
                new CfrV8HandlerExecuteEventHandler(this.OnDeleteVisitorBlack);
        }

        #endregion


        /// <summary>
        /// 页面所在的主窗体
        /// </summary>
        private frmMain frm;

        /// <summary>
        /// 刷新右侧面板：主窗体把当前选中项和它的工单交给页面
        /// </summary>
        private void OnRefreshView(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Any arguments the script passes are ignored; the form decides what to push to the
            // page.
            frm.InitRightTabContent();
        }

        /// <summary>
        /// 拉黑访客：参数0 为 {"visitorid":...}
        /// </summary>
        private void OnAddVisitorBlack(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Parse failures and exceptions from the form method are caught here, so they never
            // leave the handler.
            try
            {
                var eArgs = e.Arguments;
                // A call with no arguments does nothing and reports nothing back to the page.
                if (eArgs != null && eArgs.Length > 0)
                {
                    // The first argument's ToString() text is parsed as JSON. Text that is not a
                    // JSON object throws, and the catch below logs it.
                    JObject data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());
                    // This is null when the text is JSON null; the form is then not called.
                    if (data == null)
                    {
                        return;
                    }
                    // A missing "visitorid" key casts to a null string, and that null is still
                    // passed to the form.
                    frm.AddVisitorBlack((string)data["visitorid"]);
                }
            }
            catch (Exception ex)
            {
                // The page gets no error signal; the message appears only in console output.
                Console.WriteLine("AddVisitorBlack error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 把访客移出黑名单：参数0 为 {"visitorid":...}
        /// </summary>
        private void OnDeleteVisitorBlack(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // Same parsing and guards as the add handler, but the id goes to
                    // RemoveVisitorBlack.
                    frm.RemoveVisitorBlack((string)data["visitorid"]);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("DeleteVisitorBlack error: " + ex.ToString());
            }
        }

        #region JSObject Event ハンドラ
        /// <summary>
        /// Expects an argument like {"visitorid":"v1","recordid":12}, which results in
        /// frm.EditVisitorBlack("v1", 12).
        /// </summary>
        private void OnEditVisitorBlack(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data;

                    data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    string visitorid;
                    int recordid;
                    visitorid = (string)data["visitorid"];
                    // The int cast throws if "recordid" is missing or not numeric. For example,
                    // {"visitorid":"v1"} ends in the catch, and EditVisitorBlack is never called.
                    // A numeric string such as "12" converts to 12.
                    recordid = (int)data["recordid"];
                    frm.EditVisitorBlack(visitorid, recordid);
                }
            }
            catch (Exception ex)
            {
                // As with the other handlers, the page cannot tell from the result that the edit
                // was skipped.
                Console.WriteLine("EditVisitorBlack error: " + ex.ToString());
            }
        }



        #endregion
    }
}
