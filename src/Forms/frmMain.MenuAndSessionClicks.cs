/*
 * Gathers data about the current selection held in AppGlobal and pushes it into the embedded page
 * by building JavaScript calls to named callback functions. initmonitor fetches operator state
 * over HTTP and passes the raw response to initmonitorCallback. The menu methods pass the
 * selection as a JSON string literal to getDataByMenuClickl. The two session methods branch on
 * AppGlobal.CurrentSelectedKind, assemble a JObject from caches, chat rooms and work order data,
 * and run getDataBySessionClickCallback on the UI thread through Invoke. In initmonitor and both
 * session methods, exceptions are caught and written through AddChromeLog instead of being thrown.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Net.HtmlUI;
using NPOI.SS.Formula.PTG;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Properties;
using System;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initmonitor()
        {
		  try
          {
              // Appending DateTime.Now.Ticks gives each request a distinct URL.
              string url = Config.ServerURL + "/SynLogMaker.axd?dowhat=GetOperatorState&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
              // The response is spliced unquoted into the script, so it must be a valid JavaScript
              // expression, such as a JSON object, for the callback to run.
              string ret = RequestCommon.HttpGetData(url, "initmonitor", null);
              // The form may have closed while the HTTP call blocked, and Invoke on a disposed
              // form or one without a handle throws, so the method leaves without a callback.
              if (!IsHandleCreated || IsDisposed) return;
              Invoke(new Action(delegate () {
                  ExecuteJavascript("initmonitorCallback(" + ret + ")");
              }));
          }catch(Exception ex)
          {

                // Network or script failures are logged under the tag "initmonitor", and the page
                // gets no callback.
                AddChromeLog(JsonHelper.GetErrorMessage("initmonitor", ex.ToString()));
          }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void changeSelected()
        {
            // JsonConvert.ToString yields a quoted, escaped JavaScript string literal, so a
            // selection such as ab"c arrives as the single argument "ab\"c".
            ExecuteJavascript("getDataByMenuClickl(" + JsonConvert.ToString(AppGlobal.CurrentSelected) + ")");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getDataByMenuClickl()
        {
            // Emits exactly the same script as changeSelected.
            ExecuteJavascript("getDataByMenuClickl(" + JsonConvert.ToString(AppGlobal.CurrentSelected) + ")");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getDataByMenuClick3()
        {
            // Also calls getDataByMenuClickl, the same page function as the two methods above.
            ExecuteJavascript("getDataByMenuClickl(" + JsonConvert.ToString(AppGlobal.CurrentSelected) + ")");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getDataBySessionClick()
        {
		   // Every branch sends "selected" and "selectedkind", the enum cast to its int value and
		   // then to a string. The branches differ in what they add as "currentContext".
		   try{
            JObject data = new JObject();
            data.Add("selected", JsonHelper.GetString(AppGlobal.CurrentSelected));
            data.Add("selectedkind", JsonHelper.GetString((int)AppGlobal.CurrentSelectedKind));
            if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
            {
                // Colleague: the operator is looked up in the cache with the filter "ID=" plus the
                // selection. A miss sends currentContext as null.
                OperatorItem cacheModel = OperatorCacheManager.GetCacheModel<OperatorItem>("ID=" + AppGlobal.CurrentSelected, "");
                data.Add("currentContext", (cacheModel != null) ? JsonHelper.ToJsonForMenu(cacheModel) : null);
                if (!IsHandleCreated || IsDisposed) return;
                Invoke(new Action(delegate () {
                    ExecuteJavascript("getDataBySessionClickCallback(" + data + ")");
                }));
            }
            else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser)
            {
                // The serialized X_Owner object is sent, not the WXUser itself.
                WXUser user2 = (WXUser) WXContext.GetUser(AppGlobal.CurrentSelected);
                data.Add("currentContext", (user2 == null) ? null : JsonHelper.ToJsonForMenu<WXUser>(user2.X_Owner));
                Invoke(new Action(delegate () {
                    ExecuteJavascript("getDataBySessionClickCallback(" + data + ")");
                }));
            }
            else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
            {
                // Friend selections take the form "room|member". For "r1|u9", room r1 is searched
                // for member u9. A selection without '|' splits into one part, so user stays null
                // and currentContext is sent as null.
                string[] strArray = AppGlobal.CurrentSelected.Split(new char[] { '|' });
                WXUser user = null;
                if (strArray.Length > 1)
                {
                    ChatContext context = (ChatContext) ChatContextList.GetRoom(strArray[0]);
                    if (context != null)
                    {
                        user = context.GetMember(strArray[1]) as WXUser;
                    }
                }
                data.Add("currentContext", (user == null) ? null : JsonHelper.ToJsonForMenu<WXUser>(user.X_Owner));
                Invoke(new Action(delegate () {
                    ExecuteJavascript("getDataBySessionClickCallback(" + data + ")");
                }));
            }
            else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat)
            {
                // Chat selections use the same "room|member" form. A missing room, member or chat
                // service returns without invoking the callback, so the page gets no update.
                string[] strArray2 = AppGlobal.CurrentSelected.Split(new char[] { '|' });
                string extractParameter = strArray2[0];
                string extractedParameter = strArray2[1];
                ChatContext context2 = (ChatContext) ChatContextList.GetRoom(extractParameter);
                if (context2 == null)
                {
                    return;
                }
                WXUser message = context2.GetMember(extractedParameter) as WXUser;
                if (message == null)
                {
                    return;
                }
                data.Add("currentContext", JsonHelper.ToJsonForMenu<WXUser>(message.X_Owner));
                // The room's own account is sent alongside the member as currentContext_WXContext.
                data.Add("currentContext_WXContext", JsonHelper.ToJsonForMenu<WXUser>(context2.me.X_Owner));
                List<WXMsg> msgs = message.GetMsgFromAll();
                ChatService service = (ChatService) ChatServiceList.GetService(extractParameter);
                if (service == null)
                {
                    return;
                }
                List<WXMsg> list2 = new List<WXMsg>();
                // Each message is either passed through as is or replaced by a rewritten copy.
                // Only the built list2 is sent to the page.
                if ((msgs != null) && (msgs.Count<WXMsg>() > 0))
                {
                   int counter = 0;
                    foreach (WXMsg msg2 in msgs)
                    {
                        if ((msg2.MsgType == 1) && !msg2.Visible)
                        {
                            msg2.Visible = true;
                            counter++;
                        }
                        // Group-style content has the form "sender@...:<br/>body". It is rewritten
                        // on a Clone of the message, and only when the member has group members.
                        if (Regex.IsMatch(msg2.Content, "<br/>") && (message.GroupMembers.Count > 0))
                        {
                            WXMsg item = (WXMsg) msg2.Clone();
                            // The lazy first group stops at the first '@', so "abc@x:<br/>hi" sets
                            // DstUserName to "abc".
                            Match match = Regex.Match(item.Content, "^(.+?)(@.+?):<br/>(.*)$", RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                item.DstUserName = match.Groups[1].ToString();
                                item.Content = Regex.Replace(item.Content, "^(.+?)(@.+?):<br/>(.*)$", "", RegexOptions.IgnoreCase);
                                item.Content = Regex.Replace(item.Content, @"^(.+?):<br/>(.*)", "");
                            }
                            // The sender is resolved among the member's group members. When found,
                            // a clone of that member is attached so the page can show who spoke.
                            if (!string.IsNullOrEmpty(item.DstUserName))
                            {
                                WXUser member = (WXUser) message.GetMember(item.DstUserName);
                                if (member != null)
                                {
                                    item.Member = (WXUser) member.Clone();
                                }
                            }
                            list2.Add(item);
                        }
                        else
                        {
                            list2.Add(msg2);
                        }
                    }
                    // The changed messages are persisted under the own account's BizUID and the
                    // member's BizUID.
                    if (counter > 0) service.SaveMsgs(context2.me.GetBizUID(), message.GetBizUID());
                }
                data.Add("messages", JsonHelper.ToJsonForMenu<List<WXMsg>>(list2));
                Invoke(new Action(delegate () {
                    ExecuteJavascript("getDataBySessionClickCallback(" + data + ")");
                }));
            }
            else
            {
                // For other kinds, the callback carries only "selected" and "selectedkind".
                SessionItem currentsession = SessionCacheManager.GetCacheModel<SessionItem>("ID=" + AppGlobal.CurrentSelected + "", "");
                if (!IsHandleCreated || IsDisposed) return;
		            Invoke(new Action(delegate () {
		                ExecuteJavascript("getDataBySessionClickCallback(" + data + ")");
		            }));
            }
          }catch(Exception ex)
          {
             AddChromeLog(JsonHelper.GetErrorMessage("getDataBySessionClick", ex.ToString()));
          }
        }

        /// <summary>
        /// Builds a larger detail payload than getDataBySessionClick. It adds dictionary lists for
        /// kinds 1 and 2, a matching CustomItem, work orders, and cloud tasks for some session
        /// kinds. A colleague gets only currentContext as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getDataBySessionClick2()
        {
        try
            {
            int selectedkind = (int)AppGlobal.CurrentSelectedKind;

            JObject data = new JObject();
            data.Add("selected", JsonHelper.GetString(AppGlobal.CurrentSelected));
            data.Add("selectedkind", JsonHelper.GetString(selectedkind));
            if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
            {
                data.Add("currentContext", null);


            }
            else if ((AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat) || (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend))
            {
                WXUser user2 = null;
                string[] strArray = AppGlobal.CurrentSelected.Split(new char[] { '|' });
                // Fewer than two parts, or a missing room or member, returns before Invoke, so the
                // page receives nothing.
                if (strArray.Length < 2)
                {
                    return;
                }

                string extractParameter = strArray[0];
                string exParame= strArray[1];
                ChatContext context = (ChatContext) ChatContextList.GetRoom(extractParameter);
                if (context == null)
                {
                    return;
                }

                user2 = context.GetMember(exParame) as WXUser;

                if (user2 == null)
                {
                    return;
                }
                // Dictionary kinds 1 and 2 go into the payload as "dictionary" and "customItems".
                // Absent lists are sent as null.
                List<DictionaryItem> cacheList = SettingCacheManager.GetCacheList<DictionaryItem>("kind=1", "");
                data.Add("dictionary", (cacheList == null) ? null : JsonHelper.ToJsonForMenu(cacheList));
                List<DictionaryItem> dictionary2 = SettingCacheManager.GetCacheList<DictionaryItem>("kind=2", "");

                data.Add("customItems", (dictionary2 == null) ? null : JsonHelper.ToJsonForMenu(dictionary2));
                // The customer number comes from the owner's "No" value, with UserName passed as
                // the second argument. The CustomItem is added only when the lookup finds one.
                string customNo = (string) user2.Owner.Get("No", user2.UserName);
                CustomItem item3 = (CustomItem) OperatorAddress.GetCustomItembyNo(customNo, exParame);
                if (item3 != null)
                {
                    data.Add("customItem", JsonHelper.ToJsonForMenu(item3));
                }

                data.Add("currentContext", JsonHelper.ToJsonForMenu<WXUser>(user2.X_Owner));
                // Work orders are fetched for the owner's "ID" with the arguments 0 and 50.
                List<WorkOrderItem> list2 = new WorkOrderData().GetWorkOrderListByVisitorID((string) user2.X_Owner.Get("ID", ""), 0, 50);
                data.Add("workOrders", (list2 == null) ? null : JsonHelper.ToJsonForMenu(list2));
            }
            else
            {
                // Other kinds read the session from the cache. When it is missing, the payload
                // still goes out with currentContext and workOrders as null.
                SessionItem item = SessionCacheManager.GetCacheModel<SessionItem>("ID=" + AppGlobal.CurrentSelected + "", "");

                if (item != null)
                {
                    List<DictionaryItem> list3 = SettingCacheManager.GetCacheList<DictionaryItem>("kind=1", "");
                    data.Add("dictionary", (list3 == null) ? null : JsonHelper.ToJsonForMenu(list3));
                    List<DictionaryItem> dictionary4 = SettingCacheManager.GetCacheList<DictionaryItem>("kind=2", "");
                    data.Add("customItems", (dictionary4 == null) ? null : JsonHelper.ToJsonForMenu(dictionary4));
                    // An empty or missing "No" skips the CustomItem lookup, so the "customItem"
                    // key is absent.
                    string strb = (string) item.Get("No");
                    if (!string.IsNullOrEmpty(strb))
                    {
                        CustomItem item4 = (CustomItem) OperatorAddress.GetCustomItembyNo(strb);
                        if (item4 != null)
                        {
                            data.Add("customItem", JsonHelper.ToJsonForMenu(item4));
                        }
                    }
                    // Cloud tasks are added only for cloud and warning sessions.
                    if ((AppGlobal.CurrentSelectedKind == EnumSelectedKind.cloud) || (AppGlobal.CurrentSelectedKind == EnumSelectedKind.warning))
                    {
                        List<DummyCloudTaskItem> cacheList = null;
                        // Tasks older than one day are refreshed remotely; otherwise the cache is
                        // used. For example, a LastVisitTime 30 hours ago triggers the remote
                        // fetch, and one 5 hours ago reads the cache.
                        if (((DateTime) item.Get("LastVisitTime")) < DateTime.Now.AddDays(-1))
                        {
                            TokenItem miniProgramToken = SettingCacheManager.GetMPAccessToken(true);
                            if (miniProgramToken != null)
                            {
                                bool more = false;
                                cacheList = SynchCommonData.GetCloudTask(miniProgramToken.access_token, (string) item.Get("ID"), (string) item.Get("No"), 0, 2, ref more);
                                // Fetched tasks are cached, and LastVisitTime is reset, only when
                                // the call reports more and returned a list. Otherwise the fetched
                                // list is still sent but not stored. A null token leaves
                                // cloudTasks as null.
                                if (more)
                                {
                                    if (cacheList != null)
                                    {
                                        foreach (DummyCloudTaskItem item5 in cacheList)
                                        {
                                            SessionCacheManager.AddCacheModel<DummyCloudTaskItem>(item5);
                                        }
                                        SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { 
                                            { 
                                                "LastVisitTime",
                                                 DateTime.Now 
                                            } }, "ID=" + item.Get("ID") + "");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The cache filter quotes both the session ID and No values.
                            cacheList = SessionCacheManager.GetCacheList<DummyCloudTaskItem>("SessionID='" + item.Get("ID") + "' and No='" + item.Get("No") + "'", "");
                        }

                        data.Add("cloudTasks", (cacheList == null) ? null : JsonHelper.ToJsonForMenu(cacheList));
                        // The payload is passed by ref, so currentColumClick can change or replace
                        // the object that is sent below.
                        currentColumClick(item, ref data);
                    }
                }
                data.Add("currentContext", (item == null) ? null : JsonHelper.ToJsonForMenu(item));
                List<WorkOrderItem> dictionary5 = null;
                if (item != null)
                {
                    dictionary5 = new WorkOrderData().GetWorkOrderListByVisitorID((string) item.Get("ID"), 0, 50);
                }
                data.Add("workOrders", (dictionary5 == null) ? null : JsonHelper.ToJsonForMenu(dictionary5));
            }

            // The shared exit for all branches that did not return early. It is skipped if the
            // form closed while the data was gathered.
            if (!IsHandleCreated || IsDisposed) return;
            Invoke(new Action(delegate () {
                ExecuteJavascript("getDataBySessionClickCallback(" + data + ")");
            }));
         }
            catch(Exception ex) { 
             // Any failure while building the payload, such as a cast or lookup error, is logged
             // under this method's name, and the page gets no callback.
             AddChromeLog(JsonHelper.GetErrorMessage("getDataBySessionClick2", ex.ToString()));

            }
        }
    }
}
