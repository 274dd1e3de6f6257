/*
 * Handles calls from the embedded Chromium page. Each handler parses a JSON object from its first
 * argument, may show a WinForms dialog (a session-item form or a file picker), and answers by
 * running JavaScript in the page, usually a function named by the "callback" field. Some handlers
 * pass further work to helper objects, either synchronously on CEF's thread through Invoke or in
 * the background through delegate BeginInvoke. The parameterless methods at the end each make one
 * WebInterface.ShowQRCode or ShowMyQRCode call with a Config message. Handler exceptions are
 * caught and reported through SendMsg along with the handler name.
 */
using System;
using System.IO;
using System.Text;
using Encoding = System.Text.Encoding;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Code.Common;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {
        private void CEF_onlyOne(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            btn H;
            try
            {
                // With no argument the call returns quietly and no callback runs.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                H = new btn();
                H.hir = this;
                // The argument's text must be a JSON object. Text that parses to null is caught by
                // the next check, and invalid JSON throws into the catch below.
                H.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (H.data == null)
                {
                    return;
                }
                H.frmweapp = new frmSessionItem();
                // The form gets the callback name, type and both directory strings from the
                // request's keys.
                H.frmweapp.callback = H.data["callback"].Check_String();
                H.frmweapp.type = H.data["type"].Check_Int();
                H.frmweapp.title_group = H.data["第一级目录"].Check_String();
                H.frmweapp.nickName = H.data["第二级目录"].Check_String();
                // Any result other than OK, such as cancel or closing the window, calls back with
                // the first-level directory. For example, {"callback":"f","第一级目录":"A"} runs f("A")
                // in the "main" frame.
                if (H.frmweapp.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    CEF.chromium.Browser.GetFrame("main").ExecuteJavascript(
                        H.data["callback"].Check_String()
                        + "("
                        + ToJsStringLiteral(H.data["第一级目录"].Check_String())
                        + ")");
                    return;
                }
                // Invoke needs a live window handle, so a control with no handle yet or one
                // already disposed ends the call here.
                if (!CEF.IsHandleCreated || CEF.IsDisposed)
                {
                    return;
                }
                // Invoke blocks until H.his has run on the thread that owns CEF.
                CEF.Invoke(new Action(H.his));
            }
            catch (Exception ex)
            {
                SendMsg("请求javascript:CEF_onlyOne 失败：" + ex.ToString());
            }
        }

        private void SelMonitor_FileNoToast_C(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            bto bto = new bto();

            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                bto.hit = this;
                bto.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (bto.data == null)
                {
                    return;
                }
                bto.ofd = new OpenFileDialog();
                //设置文件类型 
                bto.ofd.Filter = Config.SelFilePicTypeFilter;
                // Cancelling the picker ends the call without any message to the page.
                if (bto.ofd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                bto.filename = bto.ofd.FileName;
                // The check compares the file's size in bytes. A file over Config.Pic_Size_Max
                // shows Config.Pic_Size_Msg and is not passed on.
                if (new System.IO.FileInfo(bto.filename).Length > Config.Pic_Size_Max)
                {
                    CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.Pic_Size_Msg + "\")");
                    return;
                }
                // BeginInvoke runs bto.hiu in the background and returns at once, so this catch
                // does not see exceptions thrown inside it.
                new Action(bto.hiu).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                SendMsg("请求javascript:SelectMedia_File 失败：" + ex.ToString());
            }
        }

        private void GameControl_GetGamelist(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            btq btq2 = new btq();

            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                btq2.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (btq2.data == null)
                {
                    return;
                }
                // A null or empty callback name drops the request before any work starts.
                if (btq2.data["callback"].Check_String() == null)
                {
                    return;
                }
                if (btq2.data["callback"].Check_String() == "")
                {
                    return;
                }
                btq2.hix = this;
                // The helper gets the parsed data and this object, then runs in the background
                // through BeginInvoke.
                new Action(btq2.hiy).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                SendMsg("请求javascript:GetGameList 失败：" + ex.ToString());
            }
        }

        private void CreateRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog;
            string filename, filetitle;
            System.IO.FileInfo fileInfo;
            string filecode;
            JObject data;
            try
            {
                // This handler does not check the argument count. A call with no arguments throws
                // here and is reported through the catch.
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                //打开文件选择框 
                openFileDialog = new System.Windows.Forms.OpenFileDialog();
                //设置文件类型 
                openFileDialog.Filter = Config.SelFilePicTypeFilter;
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                filename = openFileDialog.FileName;
                fileInfo = new System.IO.FileInfo(filename);
                if (fileInfo.Length > Config.Pic_Size_Max)
                {
                    CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.Pic_Size_Msg + "\")");
                    return;
                }
                filetitle = Path.GetFileNameWithoutExtension(filename);
                // The full path is sent as Base64 of its UTF-8 bytes. For example, the path "a"
                // becomes "YQ==".
                filecode = Convert.ToBase64String(Encoding.UTF8.GetBytes(filename));
                // The callback gets three string literals: the name without extension, the encoded
                // path, and SafeFileName, which is the name with its extension but no folder.
                // C:\p\x.png gives f("x","<base64>","x.png").
                CEF.chromium.Browser.GetFrame("main").ExecuteJavascript(
                    data["callback"].Check_String()
                    + "("
                    + ToJsStringLiteral(filetitle)
                    + ","
                    + ToJsStringLiteral(filecode)
                    + ","
                    + ToJsStringLiteral(openFileDialog.SafeFileName)
                    + ")");
            }
            catch (Exception ex)
            {
                SendMsg("请求javascript:CreateRequest 失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// Serializing a string gives a quoted JSON string with quotes and backslashes escaped,
        /// which JavaScript reads as a string literal. For example, a"b becomes "a\"b", and null
        /// becomes "".
        /// </summary>
        private static string ToJsStringLiteral(string value)
        {
            return JsonConvert.SerializeObject(value ?? "");
        }

        private string getselorgcontext(string semarr)
        {
            // Returns "" when no entry matches or qrcodegroup is empty.
            string context = "";
            foreach (JToken jo in qrcodegroup)
            {
                // The loop does not stop at a match, so with duplicate nicknames the last matching
                // entry's desc wins.
                if (jo["nickname"].Check_String() == semarr)
                {
                    context = jo["desc"].Check_String();
                }
            }
            return context;
        }

        /// <summary>
        /// Shows Config.QRCode_Msg through ShowQRCode. Several methods below have exactly this
        /// body.
        /// </summary>
        private void plclosemyqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        private void plopenmyqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        private void scwpqrclose()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        /// <summary>
        /// Calls ShowMyQRCode rather than ShowQRCode, with Config.MyQRCode_Msg.
        /// </summary>
        private void scwpqropen()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowMyQRCode(\"" + Config.MyQRCode_Msg + "\")");
        }

        private void scwloginclear()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        private void scwloginqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        /// <summary>
        /// Calls ShowMyQRCode with Config.Monitor_Msg, the same call as scwmyqropen.
        /// </summary>
        private void plMonitor_openmyqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowMyQRCode(\"" + Config.Monitor_Msg + "\")");
        }

        private void plMonitor_monitorclearqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        /// <summary>
        /// Same call as scwpqropen: ShowMyQRCode with Config.MyQRCode_Msg.
        /// </summary>
        private void plMonitor_monitorqropen()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowMyQRCode(\"" + Config.MyQRCode_Msg + "\")");
        }

        private void plMonitor_monitorqrclose()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        private void plMonitor_clearmyqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        /// <summary>
        /// Same call as plMonitor_openmyqr.
        /// </summary>
        private void scwmyqropen()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowMyQRCode(\"" + Config.Monitor_Msg + "\")");
        }

        private void scwmyqrclose()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }

        /// <summary>
        /// Same body as the other ShowQRCode methods, showing Config.QRCode_Msg.
        /// </summary>
        private void plMonitor_closemyqr()
        {
            CEF.chromium.ExecuteJavascript("WebInterface.ShowQRCode(\"" + Config.QRCode_Msg + "\")");
        }
    }

}
