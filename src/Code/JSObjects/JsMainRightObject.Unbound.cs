using System;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    // 右侧面板的预约邀请、群发、头像模式、消息内容(原在 JsMainRightObject.cs)：它们调用的 frmMain.OpenMessageInfo、
    // OpenAppointmentInvite、AppCBNull、SendMassMessage、CallbackGetIMAvatarServerModeFromLocal、
    // SaveAppointmentInvite 以及 frmAppointmentInvite 哪个版本都没有；构造函数不绑定这些函数(会话评价见 JsMainRightObject.Panel.cs)
    public partial class JsMainRightObject
    {
        private void OnGetMessageHtml(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data;

                    // The first argument must be JSON text for an object. JSON null yields null,
                    // which is checked below. Other JSON types throw and are logged.
                    data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());

                    bool flag = data == null;
                    if (!flag)
                    {
                        string id = (string)data["id"];

                        // BeginInvoke runs the call on a thread-pool thread and returns at once,
                        // so the script gets no result and this catch never sees errors from the
                        // call.
                        new Action(() =>
                        {
                            frm.OpenMessageInfo(id);
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetMessageHTML error: " + ex.ToString());
            }
        }

        private void OnOpenAppointmentInvite(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data;

                    data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());

                    bool bOk;
                    bOk = data != null;
                    if (bOk)
                    {

                        new Action(() =>
                        {
                            frm.OpenAppointmentInvite(data);

                            // Both calls run in this order on the same worker thread, so AppCBNull
                            // always follows the invite call.
                            frm.AppCBNull();

                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("OpenAppointmentInvite error: " + ex.ToString());
                // Only failures while reading the arguments reach this catch, and the page is told
                // the form could not be filled. Errors thrown inside the queued call are never
                // seen here.
                frm.Browser.ExecuteJavascript(string.Concat("AppointmentInviteFillError('", frmAppointmentInvite.GetAppointmentInviteFormID(), "');"));
            }
        }

        private void OnSendMassMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data;

                    data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());

                    bool bOk;
                    bOk = data != null;
                    if (bOk)
                    {
                        string json;
                        json = (string)data["visitorid"];
                        frm.SendMassMessage(json);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SendMassMessage error: " + ex.ToString());
            }
        }

        private void OnGetIMAvatarServerModeFromLocal(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data;

                    data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());
                    bool bOk = data != null;

                    if (bOk)
                    {
                        string value = (string)data["visitorid"];
                        frm.CallbackGetIMAvatarServerModeFromLocal(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetIMAvatarServerModeFromLocal error: " + ex.ToString());
            }
        }

        private void OnOpenAppointmentInviteDialog(object sender, CfrV8HandlerExecuteEventArgs e)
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
                    string id;

                    visitorid = (string)data["visitorid"];
                    id = (string)data["id"];
                    // Both values are required. If either is missing, nothing is shown and the
                    // page gets no notice.
                    if (string.IsNullOrEmpty(visitorid) || string.IsNullOrEmpty(id))
                    {
                        return;
                    }

                    // Cache key example: visitorid "v1" gives "MessageMenu:v1:". Without a cached
                    // session the dialog is not shown.
                    SessionItem sessionItem = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat("MessageMenu:", visitorid, ":"), "");
                    if (sessionItem == null)
                    {
                        return;
                    }

                    frmAppointmentInvite frm = new frmAppointmentInvite();
                    frm.InviteId = id;
                    frm.CustomerName = sessionItem.CustomerName;
                    frm.Phone = sessionItem.Phone;
                    frm.Email = sessionItem.Email;
                    frm.QQ = sessionItem.QQ;
                    frm.WeChat = sessionItem.WeChat;
                    frm.Remark = sessionItem.Remark;
                    frm.Act = 1;
                    // The task item is looked up by invite id with the same key pattern, for
                    // example "CloudTaskMenu:" + id + ":".
                    frm.CloudTaskItem = SessionCacheManager.GetCacheModel<DummyCloudTaskItem>(string.Concat("CloudTaskMenu:", id, ":"), "");
                    // ShowDialog is modal and runs on the calling thread, so this handler does not
                    // return to the page until the dialog closes.
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // FormData is read on this thread before queuing, so the save uses the
                        // values present when the dialog closed.
                        JObject frmdata = (JObject)frm.FormData;
                        new Action(() =>
                        {
                            this.frm.SaveAppointmentInvite(frmdata);
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log label uses the name the page calls, not the handler's name.
                Console.WriteLine("SetMenuCount error: " + ex.ToString());
            }
        }
    }
}
