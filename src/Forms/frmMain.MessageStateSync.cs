/*
 * Keeps a message's stored state and the embedded page in step after a send or a re-push.
 * SendSessionRequest runs the request, records the outcome in a MessageStatusTask, and queues that
 * task's UpdateMessageState onto bzo's UI thread. On success the cached MessageItem row is
 * updated; on failure a script carrying the client message id and a status code runs in a named
 * browser frame. SyncMessageCache uses the same two paths for the bzm message, but also writes the
 * cache when the send fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

using StringTable = ResourceLookup.StringTable;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private sealed partial class MessageSyncTask
        {
            internal void SyncMessageCache()
            {
                // The cache status is 4 on success and 3 on failure, and the row is selected by
                // bzm.msg.msgid.
                MessageCacheManager.UpdateCacheModel<MessageItem>(
                    new Dictionary<string, object>() { { StringTable.kfkltptokUF(22630), success ? 4 : 3 } },
                    StringTable.kfkltptokUF(18634) + bzm.msg.msgid + StringTable.kfkltptokUF(584));
                // A successful send needs no page update, because the page is only told about
                // failures.
                if (success)
                {
                    return;
                }
                JObject data = new JObject();
                data.Add(StringTable.kfkltptokUF(23600), bzm.msg.clientmsgid);
                data.Add(StringTable.kfkltptokUF(22630), 3);
                // The JSON is serialized without indentation so it fits inline between the two
                // script fragments.
                string jsscript = StringTable.kfkltptokUF(367608) + JsonConvert.SerializeObject(data, Formatting.None) + StringTable.kfkltptokUF(702);
                bzm.bzj.Chromium.Browser.GetFrame(StringTable.kfkltptokUF(17580)).ExecuteJavaScript(jsscript);
            }
        }

        private sealed partial class RePushState
        {
            internal void SendSessionRequest()
            {
                try
                {
                    MessageStatusTask task = new MessageStatusTask();
                    task.bzq = this;
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add(StringTable.kfkltptokUF(8570), session.sessionid.ToString());
                    param.Add(StringTable.kfkltptokUF(8504), visitorid);
                    param.Add(StringTable.kfkltptokUF(23600), clientmsgid);
                    param.Add(StringTable.kfkltptokUF(14552), session.accessway.ToString());
                    // Appending DateTime.Now.Ticks gives each request a different URL.
                    string url = Config.ServerURL + StringTable.kfkltptokUF(86224) + Config.AccountID + StringTable.kfkltptokUF(10704) + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, StringTable.kfkltptokUF(368190), param);
                    // Success stays false unless the response is non-empty, differs from the
                    // sentinel string, and its flag field reads false.
                    task.success = false;
                    if (!string.IsNullOrEmpty(result) && string.Compare(StringTable.kfkltptokUF(25694), result) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(json[StringTable.kfkltptokUF(25720)]))
                        {
                            task.success = true;
                        }
                    }
                    // BeginInvoke needs a live window handle, so the result is dropped if the form
                    // has no handle yet or is already disposed.
                    if (!bzo.IsHandleCreated || bzo.IsDisposed)
                    {
                        return;
                    }
                    // UpdateMessageState runs on the UI thread because it touches the browser
                    // frame.
                    bzo.BeginInvoke(new Action(task.UpdateMessageState));
                }
                catch (Exception ex)
                {
                    // A failed request or bad JSON is only logged, so no state update is queued.
                    LogHelper.Log(StringTable.kfkltptokUF(368212) + ex.ToString());
                }
            }
        }

        private sealed partial class MessageStatusTask
        {
            internal void UpdateMessageState()
            {
                if (success)
                {
                    // On success the cache row matched by clientmsgid gets status 0.
                    MessageCacheManager.UpdateCacheModel<MessageItem>(
                        new Dictionary<string, object>() { { StringTable.kfkltptokUF(22630), 0 } },
                        StringTable.kfkltptokUF(22644) + bzq.clientmsgid + StringTable.kfkltptokUF(584));
                    return;
                }
                // The payload is stored on bzq.data and overwrites any earlier value there.
                bzq.data = new JObject();
                bzq.data.Add(StringTable.kfkltptokUF(23600), bzq.clientmsgid);
                bzq.data.Add(StringTable.kfkltptokUF(22630), 2);
                string jsscript = StringTable.kfkltptokUF(367608) + JsonConvert.SerializeObject(bzq.data, Formatting.None) + StringTable.kfkltptokUF(702);
                bzq.bzo.Chromium.Browser.GetFrame(StringTable.kfkltptokUF(17580)).ExecuteJavaScript(jsscript);
            }
        }
    }
}
