/*
 * Bridges the embedded Chromium page and leave-message data. It reads and writes leave messages in
 * the local SQLite store and posts send and handle requests to the server's admin handler. The two
 * network methods run on a background task: each builds a form body, posts it, reads the reply,
 * then uses BeginInvoke to move back onto the form's UI thread and call JavaScript functions on
 * the page. Both post to the same handler mode and read the reply the same way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using System.Web;
using WCClient.Code.Data;

namespace WCClient.Code.JSObjects
{
    public partial class JsLeaveMessageObject:JSObject
    {
        /// <summary>
        /// Returns the rows from LeaveMessageQuery(0) as a JSON array string for the page to parse.
        /// </summary>
        public string GetLeaveMessageList()
        {
            List<Models.LeaveMessageItem> items = MySqliteDb.Instance.LeaveMessageQuery(0);
            return  JsonConvert.SerializeObject(items);
        }

        public void AddLeaveMessageForCustom(dynamic jData)
        {
            Models.LeaveMessageItem item = new WCClient.Code.Models.LeaveMessageItem();

            item.customid = jData.customid;
            item.notes = jData.notes;
            item.nickname = jData.nickname;

            // The page callback runs before the local insert, so the page shows the note even if
            // the SQLite write then throws.
            if (wf.Chromium != null)
            {
                wf.Chromium.ExecuteJavascript("callbackAddNoteForCustom(" + JsonConvert.SerializeObject(item) + ")");
            }

            DateTime dt = DateTime.Now;
            // The timestamp is stored as local-time text in a sortable 24-hour format.
            string strDate = dt.ToString("yyyy-MM-dd HH:mm:ss");

            MySqliteDb.Instance.AddLeaveMessage(item.customid.ToString(),item.notes,strDate);
        }

        public void SendLeaveMessage(long id, string notes,int send)
        {
            // The HTTP post runs on a task so the caller is not blocked; any exception inside it
            // is only logged, and the caller never sees it.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("id", id.ToString());
                    // The notes are URL-encoded before they go into the form body.
                    dict.Add("message", HttpUtility.UrlEncode(notes));

                    // For any value other than 1, the send key is left out of the body entirely.
                    if (send == 1)
                    {
                        dict.Add("send", "1");
                    }

                    string url = string.Empty;
                    // The current tick count makes each request URL different.
                    url = Config.ServerURL + "/adminHandler.ashx?mode=100112&accountid="+Config.AccountID.ToString()+"&time=" + DateTime.Now.Ticks.ToString();

                    string data = RequestCommon.HttpGetData(url, "POST", dict);

                    bool success = false;

                    JObject jData = null;

                    // A reply of exactly "ok" skips parsing and leaves success false, so it takes
                    // the failure branch.
                    if (string.Compare("ok", data) != 0)
                    {
                        // If the reply is JSON but not an object, jData is null and the next line
                        // throws; the catch logs it and the page is not updated.
                        jData = JsonConvert.DeserializeObject(data) as JObject;

                        // Success is set when CheckData.Check_Bool returns false for the reply's
                        // ok field.
                        success = !CheckData.Check_Bool((jData["ok"]));
                    }

                    // UI work is skipped when the form has no window handle or is disposed,
                    // because BeginInvoke needs a live handle.
                    if (!wf.IsHandleCreated || wf.IsDisposed)
                    {
                        return;
                    }

                    wf.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // On success the reply's data field is serialized compactly and passed
                            // with code 3; on failure the failed-tip text is passed with code 1.
                            wf.Chromium.ExecuteJavascript("OperationMessage(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ",3)");
                        }
                        else
                        {
                            string message = TipsHelper.GetFailedTips();
                            wf.Chromium.ExecuteJavascript("OperationMessage('" + message + "',1)");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SendLeaveMessage" + ex.ToString());
                }
            });
        }

        public void DealLeaveMessage(long id)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("id", id.ToString());
                    // This body has no message field; it asks the server to set the message's
                    // state to 1.
                    dict.Add("state", "1");

                    string url = Config.ServerURL + "/adminHandler.ashx?mode=100112&accountid=" + Config.AccountID.ToString() + "&time=" + DateTime.Now.Ticks.ToString();

                    string data = RequestCommon.HttpGetData(url, "POST", dict);

                    bool success = false;

                    JObject jData = null;

                    if (string.Compare("ok", data) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(data) as JObject;

                        // The same check as in SendLeaveMessage. The local state is updated only
                        // after the server reports success, and this happens on the worker thread.
                        if (!CheckData.Check_Bool(jData["ok"]))
                        {
                            success = true;
                            UpdateLeaveMessageState(id, 1);
                        }
                    }

                    if (!wf.IsHandleCreated || wf.IsDisposed)
                    {
                        return;
                    }

                    wf.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // On success the page receives the data through
                            // callbackDealLeaveMessage and then a success tip. On failure it uses
                            // the same OperationMessage path as SendLeaveMessage.
                            wf.Chromium.ExecuteJavascript("callbackDealLeaveMessage(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ",3)");
                            wf.Chromium.ExecuteJavascript("ShowMessageTips('" + TipsHelper.GetSuccessTips() + "',1)");
                        }
                        else
                        {
                            string message = TipsHelper.GetFailedTips();
                            wf.Chromium.ExecuteJavascript("OperationMessage('" + message + "',1)");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // The method name is put before the exception text so log entries show which
                    // request failed.
                    LogHelper.Log("DealLeaveMessage" + ex.ToString());
                }
            });
        }
    }
}
