using NetDimension.WinForm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using NPOI.POIFS.Properties;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.Util;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 退出登录
        /// </summary>
        private void Logout(string ret)
        {
            // Invoke runs the body on the UI thread, which the dialog and Application.Exit need;
            // the calling thread waits until the body finishes.
            this.Invoke(new Action(delegate ()
            {
                bool success = false;
                // An empty reply skips parsing, so success stays false and the failure dialog is
                // shown before exit.
                if (string.Compare(string.Empty, ret) != 0)
                {
                    JObject json = JsonConvert.DeserializeObject(ret) as JObject;
                    if (CheckData.Check_Bool(json["success"]))
                    {
                        LogHelper.Log("退出登录失败:" + CheckData.Check_String(json["msg"]));
                    }
                    else
                    {
                        success = true;
                    }
                }

                if (!success)
                {
                    ModernUIForm frm = new frmMessageBox("提醒", "退出登录失败", 200, 560);
                    frm.ShowDialog(this);
                }
                // The application exits whether or not logout succeeded; the dialog only delays
                // exit until it is dismissed.
                Application.Exit();
            }));
        }

        System.Threading.Thread checkLoginThread;
        /// <summary>
        /// Sends the status on a worker thread so the HTTP call does not block the UI. The setting
        /// is saved and RefreshOperatorStatus runs only on the path that sets success.
        /// </summary>
        void CheckLogin(int status)
        {
            checkLoginThread = new System.Threading.Thread(delegate ()
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("status", status.ToString());
                    // Ticks makes every URL distinct, so a cached reply to an earlier GET is not
                    // reused.
                    string url = Config.ServerURL + "V1/User/checkLogin?aid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    string retData = RequestCommon.HttpGetData(url, "", param);

                    bool success = false;
                    if (string.Compare(string.Empty, retData) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(retData) as JObject;
                        if (CheckData.Check_Bool(json["success"]))
                        {
                            LogHelper.Log("登录出错:" + CheckData.Check_String(json["msg"]));
                        }
                        else
                        {
                            Config.LoginStatus = status;
                            success = true;
                            Dictionary<string, object> settingDict = new Dictionary<string, object>();
                            settingDict.Add("LoginStatus", Config.LoginStatus);
                            Config.SettingManage.UpdateSettings(settingDict);
                        }
                    }

                    // The form may close while the request runs, and BeginInvoke would throw on a
                    // disposed form or one without a handle.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(delegate ()
                        {
                            if (success)
                            {
                                RefreshOperatorStatus();
                            }
                        }));
                    }
                }
                catch (Exception exp)
                {
                    // Any failure, including a reply that is not a JSON object, is only logged,
                    // and Config.LoginStatus keeps its old value.
                    LogHelper.Log("登录出错，错误原因:" + exp.ToString());
                }
            });
            // A background thread does not keep the process alive after the window exits.
            checkLoginThread.IsBackground = true;
            checkLoginThread.Start();
        }
    }
}
