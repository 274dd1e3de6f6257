/*
 * Reports the state of the messaging component on the page's blocking overlay and restarts the
 * application when that component has failed. CheckComponentStatus shows "initializing, please
 * wait" while the server is not yet initialized. Once it is initialized but no longer alive, it
 * shows a restart notice, logs it, and calls RestartApp.
 */
using Chromium;
using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Media;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void CheckComponentStatus()
        {
            if (!AppGlobal.MsgServerInited)
            {
                chromiumWebBrowser1.ExecuteJavascript(AppGlobal.JS_FUNC_UPDATE_BLACK_UI, "通讯组件正在初始化，请稍候 ……",
                    1, 1);
            }
            else if (!AppGlobal.MsgServerAlive)
            {
                chromiumWebBrowser1.ExecuteJavascript(AppGlobal.JS_FUNC_UPDATE_BLACK_UI, "通讯组件发生了意外错误，应用程序即将重启 ……",
                    3, 1);
                Log("通讯组件发生了意外错误，即将重启……");
                RestartApp();
            }
        }

        public static void RestartApp()
        {
            // The new process gets a JSON argument asking it to skip the blocking form and the
            // login form, and the current application exits right after starting it.
            Process.Start("DalmeRia.exe", Utils.ConvertObjectToJson(new
                {SkipBlackFormLoad = true, SkipLoginFormLoad = true}));
            Application.Exit();
        }
    }
}
