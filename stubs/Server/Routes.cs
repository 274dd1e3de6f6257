// Stand-in for the web server WCClient talks to: which handler answers a path or an "_act", and in which envelope
// the calling client code reads the answer. File:line names the client call each entry answers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
    /// <summary>What a handler does with the rows of a family (see StandInServer.Handlers).</summary>
    public enum Op
    {
        Dispatch, Login, Logout, Status, Heartbeat,
        List, Get, Add, Update, Remove,
        Accept, Refuse, Transfer, Close,
        Upload, ChunkUpload, Download, State, Count, ReplySync,
        TestAdd, TestList,
        HistoryDownload, Notify
    }

    /// <summary>The answer's outer shape, as the callers read it.</summary>
    public enum Style
    {
        /// <summary>{error, success, code, msg, message, data[, rows, total]}: dispatch, login, and calls that test success = true.</summary>
        Std,
        /// <summary>{error, message, rows}: the clent_sync calls.</summary>
        Rows,
        /// <summary>{exception, message, returnvalue}: the .svc syncs.</summary>
        Svc,
        /// <summary>{status, success, msg, data} where a true flag means "refused": the pieces that read it so.</summary>
        Flag,
        /// <summary>{Success, Msg, Data}, Success true meaning "refused" (wcfront/GetTransfer.ashx).</summary>
        FlagCap,
        /// <summary>{ok, message, data}: the NEditor session calls.</summary>
        Ok,
        /// <summary>{type:"result", code, result}: Server/Old/server.aspx.</summary>
        Result,
        /// <summary>{iserror, msg, data}: /mobile/*.</summary>
        IsError,
        /// <summary>{isError, error, data}, error holding the refusal's code: the operator roles.</summary>
        IsErrorCode,
        /// <summary>{Success, ReturnStr}: each chunk of RequestCommon.HttpChunkSendFile.</summary>
        Chunk,
        /// <summary>The data itself (a page callback's argument, a .json file, a file's bytes).</summary>
        Raw,
        /// <summary>{success, msg: data}, success true meaning "refused" (message.aspx).</summary>
        Msg
    }

    public class Route
    {
        public string Key;
        public string Family;
        /// <summary>Set where the path alone says what to do (its "_act" is a placeholder, a charset or a hidden name).</summary>
        public Op? Op;
        public Style Style;
        /// <summary>Answer as Base64 of the GZip of the UTF-8 JSON, read by GZipUtil.DecompressString.</summary>
        public bool Gzip;

        public Route(string key, string family, Op? op, Style style = Style.Std, bool gzip = false)
        {
            Key = key;
            Family = family;
            Op = op;
            Style = style;
            Gzip = gzip;
        }
    }

    public partial class StandInServer
    {
        /// <summary>Paths (as Call.KeyOf gives them) the client code names. A path not listed is stored and listed
        /// under its last segment's name in the Std envelope.</summary>
        public static readonly Route[] Routes =
        {
            // sign-in
            new Route("/ds/get", "dispatch", Op.Dispatch),                                  // Forms/frmLogin.cs:248
            new Route("/ds/gettest", "dispatch", Op.Dispatch),                              // Forms/frmLogin.cs:251
            new Route("/api/login", "login", Op.Login, Style.Std, true),                    // Forms/frmLogin.cs:350
            // operator status, logout, heartbeat
            new Route("/getclientlanip", "status", Op.Status, Style.Flag),                  // Forms/frmMain.AccountLogout.cs:32
            new Route("/v1/user/checklogin", "status", Op.Status, Style.Flag),              // Forms/frmMain.Logout.cs:80
            new Route("/visitorapi", "status", null),                                       // Forms/frmMain.UnblockVisitorPush.cs:44 (StatusPush), frmMain.BlockVisitorPush.cs:47 (BlockPush)
            new Route("/quit", "logout", Op.Logout, Style.Flag),                            // Forms/frmMain.AccountLogout.cs:166
            new Route("/org_staffchat/home/curticks", "heartbeat", Op.Heartbeat),           // Forms/frmMain.ServerDataSync.cs:332
            new Route("/synlogmaker.axd", "status", Op.List, Style.Raw),                    // Forms/frmMain.MenuAndSessionClicks.cs:44 (initmonitor)
            // sync
            new Route("/monitor/clent_sync/c_sync_msgs.ashx", "message", null, Style.Rows, true),        // Code/SynchCommonData.ServerRequests.cs:41,77,110
            new Route("/monitor/clent_sync/c_sync_workorder.ashx", "workorder", null, Style.Rows, true), // Code/SynchCommonData.ServerRequests.cs:212
            new Route("/monitor/clent_sync/c_sync_stateall.ashx", "status", null, Style.Rows),           // Code/SynchCommonData.ServerRequests.cs:304,357
            new Route("/clent_sync/getcloudtask.ashx", "task", null, Style.Rows),                        // Code/SynchCommonData.ServerRequests.cs:254 (MPHost)
            new Route("/dictionaryservice.svc/dictionarysynch", "dictionary", Op.List, Style.Svc),       // Code/SynchCommonData.cs:145
            new Route("/replyservice.svc/synchreply", "reply", Op.ReplySync, Style.Svc),                 // Code/SynchCommonData.cs:265,284
            new Route("/t/liveobject", "liveobject", Op.List, Style.Raw),                                // Forms/frmMain.LoginOut.cs:63,137
            // sessions
            new Route("/api/account/operatormsg", "session", null, Style.Flag),             // Forms/frmMain.Summary.cs:51,87 (InvokeService, LoadSessions)
            new Route("/wcfront/gettransfer.ashx", "session", null, Style.FlagCap),         // Forms/frmMain.Transfer.cs:24,87,123
            new Route("/neditor/wcoperatesession.ashx", "join", Op.Add, Style.Ok),          // Forms/frmMain.InviteJoin.cs:111,244,289
            new Route("/neditor/wccoop.ashx", "join", Op.Add, Style.Ok),                    // Forms/frmMain.InviteJoin.cs:111,148
            new Route("/server/old/server.aspx", "session", Op.Get, Style.Result),          // Forms/frmMain_Deal.cs:55-372
            new Route("/mobile/evaluate", "evaluate", null, Style.IsError),                 // Forms/frmMain.Callback.cs:39,87
            new Route("/request", "session", null),                                         // Forms/frmMain.Function.cs:36,77 (end sessions)
            new Route("/api/common", "session", null, Style.FlagCap),                       // Forms/frmMain.CommonApi.cs:46 (Code/Net/APIServerURLConfig: Success true means refused)
            // sending and files
            new Route("/split.ashx", "message", OperatorSend, Style.Flag),                  // Forms/frmMain.send.cs:70,168
            new Route("/sendmessage", "message", Op.Add, Style.Flag),                       // Forms/frmMain.AccountLogout.cs:115
            new Route("/data/sendfile.ashx", "file", null, Style.Flag),                     // Forms/frmMain.Upload.cs:71-80
            new Route("/data/sessioninfo.ashx", "session", Op.Get, Style.Flag),             // Forms/frmMain.Upload.cs:108
            new Route("/api/uploadfile2", "file", null),                                    // Forms/frmMain.UploadAndSessionState.cs:72-88
            new Route("/uploadfile", "file", Op.Download, Style.Raw),                       // Code/JSObjects/JsMainDialogueObject.WeChatUsers.cs:106 (file URLs answered here)
            new Route("/downloadfile.aspx", "file", Op.Download, Style.Raw),                // Code/JSObjects/JsMainDialogueObject.WeChatUsers.cs:109
            new Route("/download.php", "file", Op.Download, Style.Raw),                     // Code/JSObjects/JsMainDialogueObject.WeChatUsers.cs:109 (Config.DownloadURL)
            // history download (path + account id) and notifications
            new Route(HistoryPath, "hsession", Op.HistoryDownload, Style.Raw),             // Code/SynchHistoryData.cs:429
            new Route("/message.aspx", "notify", Op.Notify, Style.Msg),                    // Code/JSObjects/JsNewsObject.cs:50,114,220
            // translation service (an outside server; the client takes its address from the TranslateURL setting):
            // answers the first translation kept (POST /_test/add family=translation, dst=...) in the Std envelope
            new Route("/translate", "translation", Op.Get),                                 // Code/Common/TranslateHelper.cs:71
            // work orders, leave messages, CRM (handlers in WorkOrderCrm.cs; the msghub acts are in Acts)
            new Route("/addworkorder", "workorder", Op.Add),                                // Forms/frmAddWorkOrder.cs:289 (kept where the sync lists orders)
            new Route("/api/leavemessage/list", "leavemessage", Op.List, Style.Flag),       // Code/JSObjects/JsLeaveMessageObject.MessageList.cs:52
            new Route("/crmservice.svc/crmsynch", "custom", CrmSync, Style.Svc),            // Code/SynchCommonData.cs:156
            new Route("/operator/getclueandcustomerlist", "root", ClueList, Style.Raw),     // Code/JSObjects/JsSCrmObject.Export.cs:121 (the clues the SCRM page saved)
            // settings: companies (one store for both services; the act says what to do) and operator roles (handler in StandInServer.cs)
            new Route("/webservice/soapservice.asmx/jsonservice", "company", null),          // Code/JSObjects/JsCompanyObject.cs (insert, delete, save, set)
            new Route("/webservice/soapservice.asmx/companyservice", "company", null),       // Code/JSObjects/JsCompanyObject.cs (list, update)
            new Route("/app/wx/szzx/json_selectroles.do", "role", RoleAction, Style.IsErrorCode), // Code/JSObjects/JsOperatorRoleObject.cs:154,309,424,513,621
            // WeChat customer-service rules (Config.WXKFHost; handler in Channels.cs)
            new Route("/wxkf", "wxkfrule", WxkfRule),                                      // Forms/frmSetting.WXKF.cs:20
            // WeChat data source of the data-analysis page (Config.WeChatHost; handler in Channels.cs)
            new Route("/wechat/wedatasource", "wedatasource", WeDataSource),              // Code/JSObjects/JsWeChatDataAnalysisObject.cs (frmSetting.WeChatKfHttpRequest)
            // Douyin keyword replies (Config.DYHost; handler in Douyin.cs)
            new Route("/index.php", "dykeyword", DouyinKeyword),                           // Code/Common/HttpUtil.cs:33
            // the interactive platform (Config.IPlatformHost; handler in Interactive.cs): the api is the act, getToken is known by svc
            new Route("/api/outer/service.php", "activity", Interactive, Style.Raw),         // Forms/frmInteractive.Modules.cs:209 Inter_Token_HttpRequest (JsInterTurntableObject.Activities.cs:48, JsInterRedObject.Groups.cs:28, JsInterFormObject.Start.cs:124)
            // the personal-WeChat link's account registration after the QR login (WeiXinApp.ServerURL; handler in WeiXinLink.cs)
            new Route("/app/webwx/api/login", "weixinaccount", WeiXinAccountLogin, Style.Raw), // Code/WeiXin/WeiXinLogin.cs DoLogin
            // used by tests and runs only
            new Route("/_test/offer", "session", Op.TestAdd),
            new Route("/_test/message", "message", Op.TestAdd),
            new Route("/_test/add", null, Op.TestAdd),
            new Route("/_test/list", null, Op.TestList),
        };

        /// <summary>"_act" names the client sends, with what they do and to which family. An act not listed is read
        /// by its first word (ActVerbs) and the rest as the family; failing that the route decides.</summary>
        public static readonly Dictionary<string, KeyValuePair<Op, string>> Acts = new Dictionary<string, KeyValuePair<Op, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "get_sessions", A(Op.List, "session") },          // Code/SynchCommonData.ServerRequests.cs:39 SynchSessions: List<SessionItem>
            { "get_msgs", A(Op.List, "message") },              // Code/SynchCommonData.ServerRequests.cs:78 SynchMsgs: List<MessageItem>
            { "get_tracks", A(Op.List, "track") },              // Code/SynchCommonData.ServerRequests.cs:77
            { "get_session", A(Op.Get, "session") },            // Code/SynchCommonData.ServerRequests.cs:110: one DummySessionItem
            { "get_workorders", A(Op.List, "workorder") },      // Code/SynchCommonData.ServerRequests.cs:212
            { "get_task", A(Op.List, "task") },                 // Code/SynchCommonData.ServerRequests.cs:254
            { "get_stateall", A(Op.State, "status") },          // Code/SynchCommonData.ServerRequests.cs:304
            { "get_state_lm", A(Op.Count, "leavemessage") },    // Code/SynchCommonData.ServerRequests.cs:357
            { "initmonitor", A(Op.List, "status") },            // Forms/frmMain.MenuAndSessionClicks.cs:44
            { "获取应用程序中本发行版的当前局域网IP", A(Op.Status, "status") }, // Forms/frmMain.AccountLogout.cs:32
            { "StatusPush", A(Op.Status, "status") },           // Forms/frmMain.UnblockVisitorPush.cs:44
            { "账号退出", A(Op.Logout, "logout") },              // Forms/frmMain.AccountLogout.cs:166
            { "发送消息", A(Op.Add, "message") },                // Forms/frmMain.AccountLogout.cs:115
            { "LoadSessions", A(Op.List, "session") },          // Forms/frmMain.Summary.cs:87
            { "InvokeService", A(Op.Transfer, "session") },     // Forms/frmMain.Summary.cs:51 (VisitorID, TargetOperatorID, Remark)
            { "AcceptTransfer", A(Op.Accept, "session") },      // Forms/frmMain.Transfer.cs:123
            { "RejectTransfer", A(Op.Refuse, "session") },      // Forms/frmMain.Transfer.cs:87
            { "ConfirmTransfer", A(Op.Accept, "session") },     // Forms/frmMain.Transfer.cs:24 (tick, visitorid: the operator takes the session)
            { "/file/upload", A(Op.Upload, "file") },           // Forms/frmMain.Upload.cs:78
            { "/image/chunkupload", A(Op.Upload, "file") },     // Forms/frmMain.Upload.cs:71,73 (one request)
            { "/file/chunkupload", A(Op.ChunkUpload, "file") }, // Forms/frmMain.Upload.cs:76 via RequestCommon.HttpChunkSendFile
            { "file", A(Op.ChunkUpload, "file") },              // Forms/frmMain.UploadAndSessionState.cs:72,76 (one request), 84 (HttpChunkSendFile)
            { "/session/info", A(Op.Get, "session") },          // Forms/frmMain.Upload.cs:108
            { "/mobile/evaluate", A(Op.Add, "evaluate") },      // Forms/frmMain.Callback.cs:39
            { "/mobile/block", A(Op.Add, "block") },            // Forms/frmMain.Callback.cs:87
            { "wxcmd", A(CustomerCard, "customercard") },       // Forms/frmMain_CustomerInfo.cs RequestCustomerData ("?opt=wxcmd", handler in CustomerCard.cs)
            { "/API/CRM/cancel.do", A(Op.Add, "custominfo") },  // Forms/frmMain.CustomInfo.cs SaveCustomInfoToServer (visitorid, column, value, act=update)
            { "blockvisitor", A(Op.Add, "block") },             // Forms/frmMain.VisitorApi.cs:80
            { "unblockvisitor", A(Op.Remove, "block") },        // Forms/frmMain.VisitorApi.cs:39
            { "invitescore", A(Op.Add, "invitescore") },        // Forms/frmMain.VisitorApi.cs SendInviteScore (sessionid, visitorid)
            { "BlockPush", A(Op.Add, "block") },                // Forms/frmMain.BlockVisitorPush.cs:47
            { "请求", A(Op.Close, "session") },                  // Forms/frmMain.Function.cs:77 EndSessionRequest
            { "批量请求", A(Op.Close, "session") },              // Forms/frmMain.Function.cs:36 EndSessionsRequest (sessionids)
            { "SetRecentChatEnd", A(Op.Add, "recentchat") },    // Code/SynchCommonData.RecentChat.cs (app/recentChat.do): the ended recent chat is kept (visitorid, oendchat)
            { "BatchInviteToChat", A(Op.Add, "invite") },       // Forms/frmMain.CommonApi.cs:55 BatchInviteToChatAsync (sessionid, visitorid, targetoperatorid, remark)
            { "savemsg", A(OrderAction, "workorder") },         // Code/JSObjects/JsWorkOrderDialogueObject.Requests.cs:114 (comment on an order, "?action=msghub")
            { "dispatch", A(OrderAction, "workorder") },        // JsWorkOrderDialogueObject.Requests.cs:27: order actions the work-order page names
            { "close", A(OrderAction, "workorder") },           //   (OpenBrowserOrTask {act, orderid})
            { "LoadLeaveMessageRecordURL", A(LeaveNotes, "send") }, // Code/JSObjects/JsLeaveMessageObject.RecordItem.cs:37 (Consts token)
            // Code/SettingCacheManager.cs (Tools/R.aspx): the platforms' access tokens, one act a kind (handler in CloudRecent.cs)
            { "9MPAccessToken", A(PlatformToken, "token") }, { "9WAccessToken", A(PlatformToken, "token") },
            { "9WeiboAccessToken", A(PlatformToken, "token") }, { "9IPlatformAccessToken", A(PlatformToken, "token") },
            { "9SMSAccessToken", A(PlatformToken, "token") }, { "9QYAccessToken", A(PlatformToken, "token") },
            { "9DYAccessToken", A(PlatformToken, "token") }, { "9AppKFAccessToken", A(PlatformToken, "token") },
            { "9BCPAccessToken", A(PlatformToken, "token") }, { "9WXKFAccessToken", A(PlatformToken, "token") },
            { "s420218", A(RecentChatList, "recentchat") },     // Code/JSObjects/JsRecentChatOperationObject.Queries.cs:113 (app/recentChat.do; a hidden-string token): the kept recent chats
            { "add_task", A(CloudTaskAdd, "task") },            // Code/JSObjects/JsMPCloudTaskObject.Tasks.cs (Api/WeChat): kept where SynchCommonData.GetCloudTask lists "task"
            { "del_task", A(CloudTaskRemove, "task") },         // Code/JSObjects/JsMPCloudTaskObject.Tasks.cs (Api/WeChat)
            { "addcustom", A(CrmCustom, "custom") },            // Forms/frmCRM.CustomerList.cs:404 WeChatHttpRequest: the CRM page's acts
            { "editcustom", A(CrmCustom, "custom") },
            { "delcustom", A(CrmCustom, "custom") },
            { "/JsonHandler.ashx?operate=getCompanys", A(Op.List, "company") },     // Code/JSObjects/JsCompanyObject.cs
            { "/JsonHandler.ashx?operate=insertCompany", A(Op.Add, "company") },
            { "/JsonHandler.ashx?operate=deleteCompany", A(Op.Remove, "company") },  // (_id)
            { "/JsonHandler.ashx?operate=updateCompany", A(Op.Update, "company") },
            { "/JsonHandler.ashx?operate=saveCompany", A(Op.Update, "company") },
            { "/JsonHandler.ashx?operate=setCompany", A(Op.Update, "company") },
            { "s89706", A(WeiXinStart, "weixinstart") },    // Code/WeiXin/WeiXinApp.Start.cs Start (a hidden-string token): the link's settings (WeiXinLink.cs)
            { "post", A(ScrmUser, null) },                      // Code/JSObjects/JsSCrmObject.Submit.cs:42,92 the SCRM clue list/save (other "post" calls as before)
        };

        /// <summary>First word of an act not listed above (LoadSessions, get_x, AcceptChat, del_y ...).</summary>
        public static readonly Dictionary<string, Op> ActVerbs = new Dictionary<string, Op>(StringComparer.OrdinalIgnoreCase)
        {
            { "get", Op.List }, { "list", Op.List }, { "load", Op.List }, { "query", Op.List }, { "search", Op.List },
            { "sync", Op.List }, { "synch", Op.List }, { "find", Op.List }, { "select", Op.List }, { "fetch", Op.List },
            { "add", Op.Add }, { "save", Op.Add }, { "send", Op.Add }, { "create", Op.Add }, { "insert", Op.Add },
            { "submit", Op.Add }, { "post", Op.Add }, { "push", Op.Add },
            { "update", Op.Update }, { "edit", Op.Update }, { "set", Op.Update }, { "modify", Op.Update }, { "change", Op.Update },
            { "del", Op.Remove }, { "delete", Op.Remove }, { "remove", Op.Remove }, { "cancel", Op.Remove },
            { "accept", Op.Accept }, { "refuse", Op.Refuse }, { "reject", Op.Refuse },
            { "close", Op.Close }, { "end", Op.Close }, { "transfer", Op.Transfer },
        };

        private static KeyValuePair<Op, string> A(Op op, string family) => new KeyValuePair<Op, string>(op, family);

        /// <summary>The longest route whose key is the path or a leading part of it; else one made from the path.</summary>
        public static Route FindRoute(string pathKey)
        {
            var route = Routes.Where(r => pathKey == r.Key || pathKey.StartsWith(r.Key + "/") || (r.Key == HistoryPath && pathKey.StartsWith(r.Key)))
                              .OrderByDescending(r => r.Key.Length).FirstOrDefault();
            if (route != null)
                return route;
            string last = pathKey.Substring(pathKey.LastIndexOf('/') + 1);
            int dot = last.IndexOf('.');
            return new Route(pathKey, dot > 0 ? last.Substring(0, dot) : (last.Length > 0 ? last : "root"), null);
        }

        /// <summary>Splits an act into words ("LoadSessions" -> load, sessions; "get_state_lm" -> get, state, lm).</summary>
        public static bool TryReadAct(string act, out Op op, out string family)
        {
            op = Op.List;
            family = null;
            var words = System.Text.RegularExpressions.Regex.Matches(act ?? "", "[A-Z]?[a-z]+|[A-Z]+(?![a-z])|\\d+")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value.ToLowerInvariant()).ToList();
            if (words.Count == 0 || !ActVerbs.TryGetValue(words[0], out op))
                return false;
            if (op == Op.Accept || op == Op.Refuse || op == Op.Close || op == Op.Transfer)
            {
                family = "session";
                return true;
            }
            string rest = string.Concat(words.Skip(1));
            if (rest.Length > 3 && rest.EndsWith("s"))
                rest = rest.Substring(0, rest.Length - 1);
            family = rest.Length > 0 ? rest : null;
            return true;
        }
    }
}
