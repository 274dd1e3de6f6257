/*
 * Loads one leave-message record for display in the embedded browser. On a pool thread it fetches
 * the message's notes from the server and gathers the visitor's local chat history, the two
 * quick-text lists and cached customer info into one JSON object. It then moves back to the form's
 * UI thread, which either passes that object to the page's DisplayRecordItem function or shows an
 * error alert.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Chromium.Remote.Event;
using WCClient.Code.Common;
using System.Web;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using Net.HtmlUI;
using System.Net.NetworkInformation;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsLeaveMessageObject : JSObject
    {
        /// <summary>
        /// Returns at once; all work, including the blocking HTTP call, runs later on a thread-pool
        /// thread.
        /// </summary>
        public void LoadRecordItem(long id, LeaveMessageItem item)
        {
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                #region Main

                try
                {
                    Dictionary<string, string> postdic = new Dictionary<string, string>();
                    postdic.Add(Consts.POST_LEAVEMESSAGE_ID, id.ToString());
                    // The current tick count is appended to the path, so each call requests a
                    // different URL.
                    string loadUrl = Config.ServerURL + Consts.LoadLeaveMessageRecordsListURL + Config.AccountID.ToString() + "/" + DateTime.Now.Ticks.ToString();
                    var returnhtml = RequestCommon.HttpGetData(loadUrl, Consts.LoadLeaveMessageRecordURL, postdic);

                    bool success = false;
                    JObject jsonobj = null;
                    string msg = string.Empty;
                    JObject data = new JObject();
                    data.Add("item", JToken.FromObject(item));

                    // Each session key becomes a "session" entry with its messages as
                    // "messageList"; if there is no history, recordList stays null rather than an
                    // empty array.
                    var sessionlist = HistoryData.GetHistoryRecord(item.visitorid, 0L, 0L);
                    JArray sessionarray = null;
                    if (sessionlist != null && sessionlist.Count > 0)
                    {
                        sessionarray = new JArray();
                        foreach (var session in sessionlist)
                        {
                            JObject sessionitem = new JObject();
                            sessionitem.Add("session", JToken.FromObject(session.Key));
                            sessionitem.Add("messageList", JToken.FromObject(session.Value));
                            sessionarray.Add(sessionitem);
                        }
                    }
                    data.Add("recordList", sessionarray);

                    // Suffix "1" selects the quick-send list and "2" the quick-reply list below; a
                    // missing cache list is sent as null.
                    var quicksend = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.QuickSendSettingPrefix + "1", "");
                    data.Add("quicksend", quicksend == null ? null : JToken.FromObject(quicksend));

                    var quickreply = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.QuickSendSettingPrefix + "2", "");
                    data.Add("quickreply", quickreply == null ? null : JToken.FromObject(quickreply));

                    // Customer info is looked up only when the item has a visitor id; without one,
                    // or on a cache miss, the "userinfo" key is left out.
                    if (!String.IsNullOrEmpty(item.visitorid))
                    {
                        CustomItem CurrentCustomerInfo = (CustomItem)CRMCacheManager.GetCustomItem(item.visitorid, item.visitorname);
                        if (CurrentCustomerInfo != null) data.Add("userinfo", JToken.FromObject(CurrentCustomerInfo));
                    }
                    // A reply that equals PARAM_SUCCESS exactly is not parsed, so success stays
                    // false and the error alert is shown.
                    if (String.Compare(Consts.PARAM_SUCCESS, returnhtml) != 0)
                    {
                        // If the reply is not a JSON object, jsonobj is null and the indexer below
                        // throws, which the outer catch logs.
                        jsonobj = JsonConvert.DeserializeObject(returnhtml) as JObject;
                        if (!CheckData.Check_Bool(jsonobj[Consts.PARAM_RESULT]))
                        {
                            success = true;
                            List<LeaveMessageNoteItem> notelist = JsonConvert.DeserializeObject<List<LeaveMessageNoteItem>>(jsonobj[Consts.PARAM_RECORDLIST].ToString());
                            data.Add("notelist", notelist == null ? null : JToken.FromObject(notelist));
                        }
                        else
                        {
                            msg = (string)CheckData.Check_String(jsonobj[Consts.PARAM_MSG]);
                        }
                    }

                    // Control.BeginInvoke needs a live window handle, so the UI update is dropped
                    // if the form has no handle yet or was disposed.
                    if (this.wf.IsHandleCreated && !this.wf.IsDisposed)
                    {
                        this.wf.BeginInvoke(new Action(delegate()
                        {
                            if (success)
                            {
                                // The whole data object is written as one JSON literal argument,
                                // with dates formatted by the shared converter.
                                this.wf.Chromium.ExecuteJavascript("DisplayRecordItem(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ");");
                            }
                            else
                            {
                                this.wf.Chromium.ExecuteJavascript("OperationErrorAlert('" + Language.LANG_UI_GettingInformationFailed + "');");
                            }
                        }));
                    }
                }
                catch (Exception emsg)
                {
                    // Any failure, including network or parse errors, is only logged; the page
                    // gets no alert in this case.
                    LogHelper.Log("加载访客档案异常：" + emsg.ToString());
                }

                #endregion
            });
        }
    }
}
