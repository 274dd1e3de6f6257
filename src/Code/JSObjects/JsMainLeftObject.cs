/*
 * Exposes native functions to JavaScript running in the main window's embedded Chromium browser,
 * giving the left panel access to session search, pinning, notices, contacts, logout and operator
 * lists. The constructor registers every handler on this JSObject under a name produced by
 * UtilityHelper.LangString. Most handlers read the first JS argument as a JSON object, check it,
 * and pass slower work to a thread-pool worker through Action.BeginInvoke. Those workers query
 * shared caches or per-account chat contexts, build a JObject reply and use mainForm.BeginInvoke
 * to run a script in a named frame with the JSON inlined. Other handlers call frmMain directly or
 * return a value synchronously, and most catch exceptions and log them.
 */
using System;
using System.Web;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections.Generic;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 界面与框架的交互类
    /// </summary>
    public class JsMainLeftObject : JSObject
    {
        /// <summary>
        /// The main form this object works through: handlers call its methods, marshal replies onto
        /// its UI thread and reach its Chromium browser to run scripts. It is assigned once in the
        /// constructor.
        /// </summary>
        private Forms.frmMain mainForm;

        /// <summary>
        /// Registers 18 JS-callable functions. Each AddFunction call returns a function object, and
        /// its Execute event is wired to the matching handler, so calling that name from the page
        /// runs the handler with the call's arguments in e.Arguments. The JS-visible names come
        /// from LangString lookups, not from literals.
        /// </summary>
        internal JsMainLeftObject(Forms.frmMain frm)
        {
            mainForm = frm;

            this.AddFunction(UtilityHelper.LangString(13428)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnShowDevTools);
            this.AddFunction(UtilityHelper.LangString(167512)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnGetOperators);
            this.AddFunction(UtilityHelper.LangString(162154)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnAcceptChat);
            this.AddFunction(UtilityHelper.LangString(167548)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnGetTransfers);
            this.AddFunction(UtilityHelper.LangString(162384)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnStartInnerChat);
            this.AddFunction(UtilityHelper.LangString(167586)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnSetFriendly);
            this.AddFunction(UtilityHelper.LangString(167624)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnRefreshChatList);
            this.AddFunction(UtilityHelper.LangString(167658)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnQueryFriendGroups);
            this.AddFunction(UtilityHelper.LangString(167694)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnSearchContacts);
            this.AddFunction(UtilityHelper.LangString(167734)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnLogoutChat);
            this.AddFunction(UtilityHelper.LangString(167762)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnWeiXinLogin);
            this.AddFunction(UtilityHelper.LangString(167786)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnGetContactInfo);
            this.AddFunction(UtilityHelper.LangString(167830)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnShowRecentChat);
            this.AddFunction(UtilityHelper.LangString(167854)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnShowContacts);
            this.AddFunction(UtilityHelper.LangString(167882)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnShowMarketTasks);
            this.AddFunction(UtilityHelper.LangString(167908)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnShowNotice);
            this.AddFunction(UtilityHelper.LangString(167946)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnToggleChatTop);
            this.AddFunction(UtilityHelper.LangString(167962)).Execute += new CfrV8HandlerExecuteEventHandler(this.OnSearchSessions);
        }

        /// <summary>
        /// 搜索会话与客服(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSearchSessions(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing and sends no reply to the page.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The first argument is turned into text and parsed as a JSON object. Text
                    // that is not a JSON object throws, and the catch below logs it.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // DeserializeObject returns null for JSON null input, which ends the call
                    // quietly.
                    if (data == null) return;
                    // If the search key is absent, the indexer yields null and ToString throws,
                    // which gets logged. Otherwise the text goes through
                    // StringHelper.SqlSafeString with true before it is placed into filter text.
                    string txt = StringHelper.SqlSafeString(data[UtilityHelper.LangString(134416)].ToString(), true);
                    if (string.IsNullOrEmpty(txt)) return;
                    // The delegate's BeginInvoke runs the search on a thread-pool thread, so the
                    // V8 callback returns at once. Results reach the page later through a script
                    // call, not as a return value.
                    new Action(() => SearchSessions(data, txt)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(167978) + ex.ToString());
            }
        }

        /// <summary>
        /// Builds a filter from fixed fragments, permission checks and the search text, then
        /// queries the session cache. It runs a second, single-condition query on the operator
        /// cache and adds both lists to the object the page sent before echoing it back.
        /// </summary>
        void SearchSessions(JObject data, string txt)
        {
            try
            {
                string where = string.Empty;
                List<string> conditions = new List<string>();
                // Each condition wraps the search text between two fixed fragments. The conditions
                // are joined later with the LangString(14694) separator.
                conditions.Add(UtilityHelper.LangString(436120) + txt + UtilityHelper.LangString(14822));
                // The second text condition is added only when the current operator lacks
                // permission k43, so operators with k43 match on fewer fields.
                if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k43))
                {
                    conditions.Add(UtilityHelper.LangString(186904) + txt + UtilityHelper.LangString(14822));
                }
                where = UtilityHelper.LangString(436162);

                // An operator-scoping clause is built only when the operator holds k34 or k54.
                // Holding neither leaves sessions unscoped by operator.
                if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k34) || PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k54))
                {
                    string operatorwhere = string.Empty;
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k34))
                    {
                        // With k34 and an operator id of 7, this gives the k34 fragment, then 7,
                        // then the closing fragment.
                        operatorwhere = operatorwhere + UtilityHelper.LangString(436190) + Config.OperatorID.ToString() + UtilityHelper.LangString(1800);
                    }
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k54))
                    {
                        // The separator is inserted only when an earlier piece exists, so the
                        // clause never starts with a separator. With both k34 and k54 the result
                        // is the k34 piece, the separator, then the k54 piece.
                        operatorwhere = (string.IsNullOrEmpty(operatorwhere) ? "" : operatorwhere + UtilityHelper.LangString(14694)) + UtilityHelper.LangString(436296) + Config.OperatorID.ToString() + UtilityHelper.LangString(1800);
                    }
                    // A fixed final piece is always appended. With only k34 the clause is the k34
                    // piece, the separator and that piece; with both permissions it has three
                    // pieces.
                    operatorwhere = (string.IsNullOrEmpty(operatorwhere) ? "" : operatorwhere + UtilityHelper.LangString(14694)) + UtilityHelper.LangString(436374);
                    where = where + UtilityHelper.LangString(186862) + operatorwhere + UtilityHelper.LangString(20094);
                }

                // At this point the list always holds at least the first text condition, so the
                // grouped condition block is always appended.
                if (conditions.Count > 0)
                {
                    where = where + UtilityHelper.LangString(186862) + string.Join(UtilityHelper.LangString(14694), conditions) + UtilityHelper.LangString(20094);
                }

                // A null result is sent to the page as JSON null under the sessions key rather
                // than omitted.
                List<SessionItem> sessionlist = SessionCacheManager.GetCacheList<SessionItem>(where, UtilityHelper.LangString(44862));
                // JObject.Add throws if the property already exists. A page object that already
                // carries this key (or the operators key) is therefore logged and gets no reply.
                data.Add(UtilityHelper.LangString(385504), sessionlist == null ? null : JToken.FromObject(sessionlist));

                // The list is reused for the operator search. Clearing it keeps the session
                // conditions out of the operator filter.
                conditions.Clear();
                conditions.Add(UtilityHelper.LangString(436400) + txt + UtilityHelper.LangString(14822));
                // With a single condition, the join returns that condition unchanged.
                List<OperatorItem> operatorlist = OperatorCacheManager.GetCacheList<OperatorItem>(string.Join(UtilityHelper.LangString(14694), conditions), "");
                data.Add(UtilityHelper.LangString(39294), operatorlist == null ? null : JToken.FromObject(operatorlist));

                // Control.BeginInvoke needs a live window handle. The check drops the reply while
                // the form is not yet created or has been disposed, instead of throwing.
                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        // The script is a fixed prefix, the compact JSON and a fixed suffix, so
                        // the data arrives as a JavaScript literal argument. It runs in the frame
                        // named by LangString(19286).
                        mainForm.Chromium.Browser.GetFrame(UtilityHelper.LangString(19286)).ExecuteJavaScript(UtilityHelper.LangString(436444) + JsonConvert.SerializeObject(data, Formatting.None) + UtilityHelper.LangString(702));
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(167978) + ex.ToString());
            }
        }

        /// <summary>
        /// 会话置顶或取消置顶(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnToggleChatTop(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) return;
                    // The selected id is read as text; a missing key throws at ToString and is
                    // logged.
                    string selected = data[UtilityHelper.LangString(164488)].ToString();
                    new Action(() => ToggleChatTop(selected)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168030) + ex.ToString());
            }
        }

        /// <summary>
        /// Flips the pin state of one session. An istop of 0 means unpinned, and a non-zero value
        /// holds the pin time from ConvertToJSMilliseconds. The pin store and the session cache are
        /// both updated, and the page is told only when both succeed.
        /// </summary>
        void ToggleChatTop(string selected)
        {
            try
            {
                // The selected id is quoted with QuoteLiteral and placed between fixed fragments
                // to form the lookup filter. An unknown id ends the call with no reply.
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(UtilityHelper.LangString(8642) + QuoteLiteral(selected) + UtilityHelper.LangString(584), "");
                if (session == null) return;

                // A session with no current operator (0) is pinned under the logged-in operator's
                // id instead.
                long operatorid = session.currentoperatorid == 0 ? Config.OperatorID : session.currentoperatorid;
                bool success = false;

                if (session.istop == 0)
                {
                    session.istop = CheckData.ConvertToJSMilliseconds(DateTime.Now);
                    // The session cache is updated only after ChatTopCacheManager accepts the pin.
                    // If that call returns false, success stays false.
                    if (ChatTopCacheManager.SetChatTop(session.visitorid, session.istop, (int)operatorid))
                    {
                        success = SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { UtilityHelper.LangString(60888), session.istop } }, UtilityHelper.LangString(8642) + QuoteLiteral(session.visitorid) + UtilityHelper.LangString(584));
                    }
                }
                else
                {
                    // Unpinning writes 0 into the cached session once
                    // ChatTopCacheManager.CancelChatTop succeeds.
                    session.istop = 0;
                    if (ChatTopCacheManager.CancelChatTop(session.visitorid))
                    {
                        success = SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { { UtilityHelper.LangString(60888), 0 } }, UtilityHelper.LangString(8642) + QuoteLiteral(session.visitorid) + UtilityHelper.LangString(584));
                    }
                }

                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)
                {
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        // success is read on the UI thread. When either step failed, nothing is
                        // sent, so the page keeps its previous pin state.
                        if (success)
                        {
                            // The serialized session already carries the new istop value, so the
                            // page can re-sort by it.
                            mainForm.Chromium.Browser.GetFrame(UtilityHelper.LangString(19286)).ExecuteJavaScript(UtilityHelper.LangString(436490) + JsonConvert.SerializeObject(session, Formatting.None) + UtilityHelper.LangString(702));
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168030) + ex.ToString());
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted literal in a
        /// cache filter; for example a'b becomes a''b. Null is returned as null.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 显示通知(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShowNotice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length < 1) return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                // Check_Int converts the count field, which is then formatted into the
                // NoticeFormat resource string.
                int count = CheckData.Check_Int(data[UtilityHelper.LangString(65190)]);
                // A new Guid, formatted with the LangString(25918) specifier, gives each notice
                // its own id. This runs synchronously on the callback thread.
                Forms.frmNotice.Instance.ShowNotice(Guid.NewGuid().ToString(UtilityHelper.LangString(25918)), string.Format(Properties.Resources.NoticeFormat, count));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168082) + ex.ToString());
            }
        }

        /// <summary>
        /// 打开市场任务(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShowMarketTasks(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Runs directly on the callback thread with no marshalling; any exception is only
                // logged.
                mainForm.ShowMarketTasks();
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168156) + ex.ToString());
            }
        }

        /// <summary>
        /// 打开通讯录(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShowContacts(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Same direct-call pattern as the market tasks handler.
                mainForm.ShowContacts();
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168218) + ex.ToString());
            }
        }

        /// <summary>
        /// 打开最近会话(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShowRecentChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Same direct-call pattern; failures are logged under this handler's own prefix.
                mainForm.ShowRecentChat();
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168282) + ex.ToString());
            }
        }

        /// <summary>
        /// 获取联系人信息(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnGetContactInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length < 1) return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                // Both values go through Check_String and, unlike the contact search, are not
                // checked for emptiness here.
                string uin = CheckData.Check_String(data[UtilityHelper.LangString(22268)]);
                string username = CheckData.Check_String(data[UtilityHelper.LangString(117114)]);
                new Action(() => GetContactInfo(uin, username, data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168342) + ex.ToString());
            }
        }

        /// <summary>
        /// Uses the contact lookup only to confirm the user exists for this account. The reply
        /// bundles the page's original data with the category list from WeiXinApp.
        /// </summary>
        void GetContactInfo(string uin, string username, JObject data)
        {
            try
            {
                ChatContext context = (ChatContext)GlobalContext.GetChatContext(uin);
                if (context == null) return;
                // For an offline account, a script built from the ChatOfflineTip resource is run
                // through ExecuteJavascript, and no contact reply is sent.
                if (context.Status == ChatStatus.offline)
                {
                    mainForm.ExecuteJavascript(UtilityHelper.LangString(21340) + Properties.Resources.ChatOfflineTip + UtilityHelper.LangString(21328));
                    return;
                }
                // The as cast yields null when the contact is missing or not a WXUser, ending the
                // call without a reply.
                WXUser user = context.GetContactInAll(username) as WXUser;
                if (user == null) return;

                JObject jobj = new JObject();
                // The page's request object is echoed back under one key so the page can match the
                // reply to its request.
                jobj.Add(UtilityHelper.LangString(384538), data);
                jobj.Add(UtilityHelper.LangString(22278), JToken.FromObject(WeiXinApp.GetCategoryList()));
                mainForm.BeginInvoke(new Action(() =>
                {
                    mainForm.ExecuteJavascript(UtilityHelper.LangString(436536) + JsonConvert.SerializeObject(jobj, Formatting.None) + UtilityHelper.LangString(702));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168342) + ex.ToString());
            }
        }

        /// <summary>
        /// 登录微信(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnWeiXinLogin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // There is no try/catch here, unlike most handlers, so an exception from Login
            // propagates out of this handler.
            WeiXinApp.Instance.Login();
        }

        /// <summary>
        /// 退出微信客户端(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLogoutChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length < 1) return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                // The account id is read with Check_String; LogoutChat accepts an empty value and
                // simply finds no context.
                string uin = CheckData.Check_String(data[UtilityHelper.LangString(22268)]);
                new Action(() => LogoutChat(uin, data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168422) + ex.ToString());
            }
        }

        void LogoutChat(string uin, JObject data)
        {
            try
            {
                ChatContext context = (ChatContext)GlobalContext.GetChatContext(uin);
                // Teardown happens only for a known context whose status is not unknown. In every
                // other case the page is still sent the logout reply.
                if (context != null && context.Status != ChatStatus.unknown)
                {
                    // Sync checking is stopped first, so polling ends before the service logs out
                    // and the context is removed.
                    context.StopSyncCheck();
                    ChatService service = (ChatService)GlobalService.GetService(uin);
                    // Without a service, the remote logout is skipped but the context and service
                    // entries are still removed.
                    if (service != null)
                    {
                        service.WxLogout();
                        WeiXinApp.Instance.WXLogout(uin);
                    }
                    // Both registries are cleared by uin, so a later login for the same account
                    // starts with fresh entries.
                    GlobalContext.RemoveChatContext(uin);
                    GlobalService.RemoveService(uin);
                }
                // The reply echoes the page's own data object, letting the page remove the
                // matching account entry.
                mainForm.BeginInvoke(new Action(() =>
                {
                    mainForm.Chromium.Browser.GetFrame(UtilityHelper.LangString(19286)).ExecuteJavaScript(UtilityHelper.LangString(435992) + JsonConvert.SerializeObject(data, Formatting.None) + UtilityHelper.LangString(702));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168422) + ex.ToString());
            }
        }

        /// <summary>
        /// 搜索好友(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSearchContacts(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length < 1) return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                string uin = CheckData.Check_String(data[UtilityHelper.LangString(22268)]);
                string txt = CheckData.Check_String(data[UtilityHelper.LangString(134416)]);
                // Both the account id and the search text are required; if either is empty, no
                // reply is sent.
                if (string.IsNullOrEmpty(uin) || string.IsNullOrEmpty(txt)) return;
                new Action(() => SearchContacts(uin, txt)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168486) + ex.ToString());
            }
        }

        void SearchContacts(string uin, string txt)
        {
            try
            {
                // Stays null when the account has no context, so the page still gets a reply with
                // the uin and a null list and can clear its view.
                List<FriendGroupItem> grouplist = null;
                ChatContext context = (ChatContext)GlobalContext.GetChatContext(uin);
                if (context != null)
                {
                    grouplist = context.Search_Contacts(txt);
                }
                JObject jobj = new JObject();
                // The reply is keyed by uin so the page knows which account's list it receives.
                jobj.Add(UtilityHelper.LangString(22268), uin);
                jobj.Add(UtilityHelper.LangString(22278), grouplist == null ? null : JToken.FromObject(grouplist));
                mainForm.BeginInvoke(new Action(() =>
                {
                    mainForm.Chromium.Browser.GetFrame(UtilityHelper.LangString(19286)).ExecuteJavaScript(UtilityHelper.LangString(436050) + JsonConvert.SerializeObject(jobj, Formatting.None) + UtilityHelper.LangString(702));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168486) + ex.ToString());
            }
        }

        /// <summary>
        /// 查询好友所在的群(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnQueryFriendGroups(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length < 1) return;
                // Unlike the other handlers, this one takes the raw account id string as its
                // argument, not JSON.
                string uin = e.Arguments[0].ToString();
                if (string.IsNullOrEmpty(uin)) return;
                new Action(() => QueryFriendGroups(uin)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // Shares its log prefix with the contact search handlers.
                LogHelper.Log(UtilityHelper.LangString(168486) + ex.ToString());
            }
        }

        /// <summary>
        /// Builds the same uin-plus-list reply as SearchContacts, but takes the list from
        /// Get_GroupContacts and sends it to a different script function.
        /// </summary>
        void QueryFriendGroups(string uin)
        {
            try
            {
                List<FriendGroupItem> grouplist = null;
                ChatContext context = (ChatContext)GlobalContext.GetChatContext(uin);
                if (context != null)
                {
                    grouplist = context.Get_GroupContacts();
                }
                JObject jobj = new JObject();
                jobj.Add(UtilityHelper.LangString(22268), uin);
                jobj.Add(UtilityHelper.LangString(22278), grouplist == null ? null : JToken.FromObject(grouplist));
                mainForm.BeginInvoke(new Action(() =>
                {
                    mainForm.Chromium.Browser.GetFrame(UtilityHelper.LangString(19286)).ExecuteJavaScript(UtilityHelper.LangString(385120) + JsonConvert.SerializeObject(jobj, Formatting.None) + UtilityHelper.LangString(702));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168486) + ex.ToString());
            }
        }

        /// <summary>
        /// 手动刷新微信列表(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnRefreshChatList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Runs on the callback thread and calls the form directly.
                mainForm.RefreshChatList();
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168558) + ex.ToString());
            }
        }

        /// <summary>
        /// 点击设置备注功能(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSetFriendly(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // ShowDialog is modal and owned by the main form, so this handler blocks until the
                // dialog closes. The chat list is refreshed only when the dialog returns OK.
                Forms.frmSetFriendlyObject frm = new Forms.frmSetFriendlyObject();
                var ok = frm.ShowDialog(mainForm) == DialogResult.OK;
                if (ok)
                {
                    mainForm.RefreshChatList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168628) + ex.ToString());
            }
        }

        /// <summary>
        /// 开始内部聊天(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnStartInnerChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The first argument is converted with Check_Long before it is passed to the
                    // form.
                    mainForm.StartInnerChat(CheckData.Check_Long(e.Arguments[0]));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168702) + ex.ToString());
            }
        }

        /// <summary>
        /// 获取转接列表(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnGetTransfers(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A null filter asks the cache for an unfiltered transfer list. The result is sent
                // synchronously through ExecuteJavascript, and a null list serializes as null.
                List<TransferItem> transferlist = SessionCacheManager.GetCacheList<TransferItem>(null, "");
                mainForm.ExecuteJavascript(UtilityHelper.LangString(28546) + JsonConvert.SerializeObject(transferlist, Formatting.None) + UtilityHelper.LangString(702));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168770) + ex.ToString());
            }
        }

        /// <summary>
        /// 接入会话(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAcceptChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The V8 value's StringValue is normalized with Check_String before the form
                    // accepts the chat.
                    mainForm.AcceptChat(CheckData.Check_String(e.Arguments[0].StringValue));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168844) + ex.ToString());
            }
        }

        /// <summary>
        /// 获取客服及客服分组列表(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnGetOperators(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Unlike most handlers, this one returns its result synchronously to the JS caller
                // instead of calling back through a script.
                JObject jobj = new JObject();

                List<OperatorItem> operatorlist = null;
                List<OperatorGroupItem> operatorgrouplist = null;

                operatorlist = OperatorCacheManager.GetCacheList<OperatorItem>(null, "");
                operatorgrouplist = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");

                // Operators and operator groups go under two separate keys of the one returned
                // object.
                jobj.Add(UtilityHelper.LangString(39294), JToken.FromObject(operatorlist));
                jobj.Add(UtilityHelper.LangString(22278), JToken.FromObject(operatorgrouplist));

                //序列化并返回
                e.SetReturnValue(CfrV8Value.CreateString(JsonConvert.SerializeObject(jobj, Formatting.None)));
            }
            catch (Exception ex)
            {
                LogHelper.Log(UtilityHelper.LangString(168904) + ex.ToString());
                // On any failure the JS caller receives null instead of a JSON string.
                e.SetReturnValue(CfrV8Value.CreateNull());
            }
        }

        /// <summary>
        /// 打开开发者工具(called by js)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Passes null to ShowDevTools and, like the login handler, has no try/catch.
            mainForm.ShowDevTools(null);
        }
    }
}
