// Stand-in for the web server WCClient talks to (dispatch /ds/get, api/login and the "_act" posts), which in real
// use relays to chat platforms and other machines. An HttpListener on 127.0.0.1 that keeps what is posted in memory,
// as rows by family (session, message, status, file, ...), and lists them back in the envelope each caller reads
// (a message the operator sends is kept as msgtype 2, the operator's own).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class Reply
    {
        public bool Fail;
        public string Code;
        public string Msg = "";
        public JToken Data;
        /// <summary>More top-level fields (login's "other").</summary>
        public JObject Extra;
        /// <summary>Set where the handler's answer has one shape whatever the route (chunks, downloads).</summary>
        public Style? Style;
        public byte[] Bytes;
        public int HttpStatus = 200;

        public static Reply Ok(JToken data) => new Reply { Data = data };

        public static Reply Error(string code, string msg = null) => new Reply { Fail = true, Code = code, Msg = msg ?? code };
    }

    public partial class StandInServer
    {
        private class Chunked
        {
            public readonly SortedDictionary<int, byte[]> Parts = new SortedDictionary<int, byte[]>();
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, List<JObject>> families = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<long, Upload> files = new Dictionary<long, Upload>();
        private readonly Dictionary<string, Chunked> chunks = new Dictionary<string, Chunked>();
        private readonly Dictionary<Op, Func<Call, string, Reply>> handlers;
        private long lastId;
        private long lastTicks;
        private HttpListener listener;
        private Thread loop;

        public int Port { get; private set; }

        public AccountBook Accounts { get; private set; }

        /// <summary>Where each request is written as one line (the program sets standard output); null writes nothing.</summary>
        public TextWriter Log { get; set; }

        public StandInServer()
        {
            handlers = new Dictionary<Op, Func<Call, string, Reply>>
            {
                { Op.Dispatch, Dispatch }, { Op.Login, Login }, { Op.Logout, Logout }, { Op.Status, Status }, { Op.Heartbeat, Heartbeat },
                { Op.List, (c, f) => Reply.Ok(new JArray(Select(f, c))) },
                { Op.Get, (c, f) => Reply.Ok(Select(f, c).FirstOrDefault()) },
                { Op.Add, (c, f) => c.Files.Any() ? UploadFile(c, f) : Reply.Ok(Add(f, c.DataFields(), c.OperatorId)) },
                { Op.Update, Update }, { Op.Remove, Remove },
                { Op.Accept, Accept }, { Op.Refuse, (c, f) => SetSession(c, 3) }, { Op.Close, (c, f) => SetSession(c, 2) }, { Op.Transfer, Transfer },
                { Op.Upload, UploadFile }, { Op.ChunkUpload, ChunkUpload }, { Op.Download, Download },
                { Op.State, State }, { Op.Count, (c, f) => Reply.Ok(Rows(f).Count) }, { Op.ReplySync, ReplySync },
                { Op.TestAdd, (c, f) => Reply.Ok(Add(f ?? c.Get("family"), c.DataFields().Where(d => d.Key != "family"), 0)) },
                { Op.TestList, (c, f) => Reply.Ok(new JArray(Rows(c.Get("family")))) },
                { Op.HistoryDownload, HistoryDownload }, { Op.Notify, Notify },
            };
            AddWorkOrderCrmHandlers();
            AddChannelHandlers();
            AddCloudRecentHandlers();
            AddInteractiveHandlers();
            AddCustomerCardHandlers();
            handlers.Add(RoleAction, RoleReply);
            handlers.Add(OperatorSend, OperatorSendReply);
            AddWeiXinLinkHandlers();
        }

        /// <summary>Starts listening on http://127.0.0.1:port/ (0 picks a free port) and returns the port.</summary>
        public int Start(int port, string accountsFile = null)
        {
            Accounts = AccountBook.Load(accountsFile ?? Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "accounts.txt"));
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            loop = new Thread(Loop) { IsBackground = true, Name = "server stand-in" };
            loop.Start();
            return port;
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null)
                l.Close();
        }

        /// <summary>The rows kept for a family, oldest first (what a test checks the client sent).</summary>
        public List<JObject> Rows(string family)
        {
            lock (sync)
            {
                if (family == null || !families.TryGetValue(family, out var rows))
                    return new List<JObject>();
                return rows.OrderBy(r => (long)r["ticks"]).Select(r => (JObject)r.DeepClone()).ToList();
            }
        }

        /// <summary>Offers a visitor session (status 0, no operator), as POST /_test/offer does.</summary>
        public JObject Offer(JObject fields) => Add("session", fields.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)), 0);

        /// <summary>Delivers a message into a session, as POST /_test/message does.</summary>
        public JObject Deliver(JObject fields) => Add("message", fields.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)), 0);

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    var l = listener;
                    if (l == null)
                        return;
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                var call = Call.Read(context.Request);
                var route = FindRoute(call.PathKey);
                Op op;
                string family;
                if (route.Op.HasValue)
                {
                    op = route.Op.Value;
                    family = route.Family;
                }
                else if (Acts.TryGetValue(call.Act, out var known))
                {
                    op = known.Key;
                    family = known.Value;
                }
                else if (TryReadAct(call.Act, out op, out family))
                {
                    family = family ?? route.Family;
                }
                else
                {
                    // Neither path nor act says: what carries data is kept, a bare call lists.
                    op = call.DataFields().Any() ? Op.Add : Op.List;
                    family = route.Family;
                }

                Reply reply;
                try
                {
                    reply = handlers[op](call, family);
                }
                catch (Exception ex)
                {
                    reply = Reply.Error("fatal-server-exception", ex.Message);
                }

                byte[] body;
                var style = reply.Style ?? route.Style;
                if (reply.Bytes != null)
                    body = reply.Bytes;
                else
                {
                    string text = style == Style.Raw
                        ? (reply.Data ?? JValue.CreateNull()).ToString(Formatting.None)
                        : Envelope(style, reply).ToString(Formatting.None);
                    body = Encoding.UTF8.GetBytes(route.Gzip ? Gzip(text) : text);
                    context.Response.ContentType = "application/json; charset=utf-8";
                }
                Log?.WriteLine(call.Method + " " + call.Path + (call.Act != "" ? " _act=" + call.Act : "") + " -> " + op + " " + family
                    + (reply.Fail ? " refused: " + reply.Code : ""));
                context.Response.StatusCode = reply.HttpStatus;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Log?.WriteLine("error: " + ex.Message);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static JObject Envelope(Style style, Reply r)
        {
            JToken data = r.Data ?? JValue.CreateNull();
            JObject o;
            switch (style)
            {
                case Style.Rows:
                    o = new JObject { ["error"] = r.Fail, ["message"] = r.Msg, ["rows"] = data };
                    break;
                case Style.Svc:
                    o = new JObject { ["exception"] = r.Fail, ["message"] = r.Msg, ["returnvalue"] = data };
                    break;
                case Style.Flag:
                    o = new JObject { ["status"] = r.Fail, ["success"] = r.Fail, ["msg"] = r.Fail ? r.Code : r.Msg, ["data"] = data };
                    break;
                case Style.FlagCap:
                    o = new JObject { ["Success"] = r.Fail, ["Msg"] = r.Msg, ["Data"] = data };
                    break;
                case Style.Ok:
                    o = new JObject { ["ok"] = !r.Fail, ["message"] = r.Msg, ["data"] = data };
                    break;
                case Style.Result:
                    o = new JObject { ["type"] = "result", ["code"] = r.Fail ? 1 : 0, ["result"] = data };
                    break;
                case Style.IsError:
                    o = new JObject { ["iserror"] = r.Fail, ["msg"] = r.Msg, ["data"] = data };
                    break;
                case Style.IsErrorCode:
                    o = new JObject { ["isError"] = r.Fail, ["error"] = r.Fail ? r.Code : "", ["data"] = data };
                    break;
                case Style.Chunk:
                    o = new JObject { ["Success"] = !r.Fail, ["ReturnStr"] = data };
                    break;
                case Style.Msg:
                    o = new JObject { ["success"] = r.Fail, ["msg"] = r.Fail ? (JToken)r.Code : data };
                    break;
                default:
                    o = new JObject { ["error"] = r.Fail, ["success"] = !r.Fail, ["code"] = r.Fail ? (JToken)r.Code : 0, ["msg"] = r.Msg, ["message"] = r.Msg, ["data"] = data };
                    if (data is JArray list)
                    {
                        o["rows"] = list;
                        o["total"] = list.Count;
                    }
                    break;
            }
            if (r.Extra != null)
                o.Merge(r.Extra);
            return o;
        }

        /// <summary>What the client's GZipUtil.DecompressString reads: Base64 of the GZip of the UTF-8 text.</summary>
        public static string Gzip(string text)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gz.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        #region rows

        private long NextTicks()
        {
            // Strictly rising, so the client's "after the last ticks I have" paging never skips or repeats a row.
            long now = DateTime.Now.Ticks;
            lastTicks = Math.Max(now, lastTicks + 1);
            return lastTicks;
        }

        private static JToken Value(JToken v)
        {
            if (v.Type != JTokenType.String)
                return v.DeepClone();
            string s = (string)v;
            // Ids and numbers go back as numbers; text the client url-encodes before posting (content, JSON in one
            // field) is kept decoded, and JSON goes back as JSON.
            if (Regex.IsMatch(s, "^-?(0|[1-9][0-9]{0,17})$"))
                return long.Parse(s);
            string t = Regex.IsMatch(s, "%[0-9A-Fa-f]{2}") || s.Contains("+") ? HttpUtility.UrlDecode(s) : s;
            if (t.StartsWith("{") || t.StartsWith("["))
            {
                try
                {
                    return JToken.Parse(t);
                }
                catch (JsonException)
                {
                }
            }
            return t;
        }

        private static string IdKey(string family) => family == "session" ? "sessionid" : family == "message" ? "msgid" : family == "role" ? "roleid" : "id";

        /// <summary>Keeps the fields as a new row of the family, with an id, the server's ticks and the poster.</summary>
        private JObject Add(string family, IEnumerable<KeyValuePair<string, JToken>> fields, long operatorId)
        {
            var row = new JObject();
            foreach (var f in fields.Where(f => f.Value != null && f.Value.ToString() != ""))
                row[f.Key] = Value(f.Value);
            lock (sync)
            {
                long id = ++lastId;
                if (row["id"] == null)
                    row["id"] = id;
                if (row[IdKey(family)] == null)
                    row[IdKey(family)] = id;
                if (family == "session")
                {
                    if (row["visitorid"] == null)
                        row["visitorid"] = "v" + id;
                    if (row["status"] == null)
                        row["status"] = 0;
                    if (row["operatorid"] == null)
                        row["operatorid"] = 0;
                }
                if (row["operatorid"] == null && operatorId > 0)
                    row["operatorid"] = operatorId;
                if (row["createtime"] == null)
                    row["createtime"] = DateTime.Now;
                row["ticks"] = NextTicks();
                if (!families.TryGetValue(family, out var rows))
                    families[family] = rows = new List<JObject>();
                rows.Add(row);
                return (JObject)row.DeepClone();
            }
        }

        private List<JObject> RowsOf(string family)
        {
            if (!families.TryGetValue(family ?? "", out var rows))
                families[family ?? ""] = rows = new List<JObject>();
            return rows;
        }

        private static bool Same(JToken a, string b) => a != null && string.Equals(a.ToString(), b, StringComparison.OrdinalIgnoreCase);

        /// <summary>Rows a list call asks for: after BeginDate/ticks, up to EndDate, of the session/visitor/channel
        /// it names (where the row has that field), oldest first, at most MaxCount.</summary>
        private List<JObject> Select(string family, Call c)
        {
            long begin = c.Long("BeginDate", "beginticks", "ticks");
            long end = c.Long("EndDate", "endticks");
            long max = c.Long("MaxCount", "pagesize", "max");
            var filters = new[] { "sessionid", "visitorid", "channel" }
                .Select(k => new { k, v = c.Get(k, k == "sessionid" ? "tick" : k) })
                .Where(f => f.v != null && f.v != "0").ToList();
            var ids = (c.Get("SessionIDs") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            lock (sync)
            {
                var q = RowsOf(family).Where(r => (long)r["ticks"] > begin && (end <= 0 || (long)r["ticks"] <= end))
                    .Where(r => filters.All(f => r[f.k] == null || Same(r[f.k], f.v)))
                    .Where(r => ids.Length == 0 || ids.Any(i => Same(r["sessionid"], i)))
                    .OrderBy(r => (long)r["ticks"]).Select(r => (JObject)r.DeepClone());
                return (max > 0 ? q.Take((int)max) : q).ToList();
            }
        }

        /// <summary>The row a call names: any id it posts (id, sessionid or "tick", visitorid) against the row's ids
        /// (some callers post the session id under VisitorID).</summary>
        private JObject Find(string family, Call c)
        {
            var named = new[] { IdKey(family), "id", "_id", "sessionid", "tick", "SessionIDs", "visitorid" }
                .Select(k => c.Get(k)).Where(v => v != null && v != "0").ToList();
            return RowsOf(family).FirstOrDefault(r => new[] { IdKey(family), "id", "sessionid", "visitorid" }
                .Any(k => named.Any(v => Same(r[k], v))));
        }

        private Reply Update(Call c, string family)
        {
            lock (sync)
            {
                var row = Find(family, c);
                if (row == null)
                    return Reply.Error("not-exist");
                foreach (var f in c.DataFields())
                    row[f.Key] = Value(f.Value);
                row["ticks"] = NextTicks();
                return Reply.Ok(row.DeepClone());
            }
        }

        private Reply Remove(Call c, string family)
        {
            lock (sync)
            {
                var row = Find(family, c);
                if (row == null)
                    return Reply.Error("not-exist");
                RowsOf(family).Remove(row);
                return Reply.Ok(row);
            }
        }

        #endregion

        #region sign-in, status

        private Reply Dispatch(Call c, string family)
        {
            long accountId = c.Long("accountid", "aid");
            if (!Accounts.HasAccount(accountId))
                return Reply.Error("account-not-exist");
            // This server is the one the account is served by.
            return Reply.Ok(new JObject
            {
                ["accountid"] = accountId, ["host"] = c.Host, ["clienthost"] = "", ["updateurl"] = "", ["statichost"] = "",
                ["ssl"] = 0, ["version"] = 0, ["owned"] = 0
            });
        }

        private Reply Login(Call c, string family)
        {
            long accountId = c.Long("accountid", "aid");
            var entry = Accounts.Check(accountId, c.Get("opname", "uname"), c.Get("loginpwd", "upwd"), out string code, out int failures);
            if (entry == null)
            {
                var refused = Reply.Error(code);
                refused.Extra = new JObject { ["other"] = failures > 0 ? failures.ToString() : "" };
                return refused;
            }
            var status = SetStatus(entry.OperatorId, c.Get("loginst", "status") ?? "1");
            long ticks;
            lock (sync)
                ticks = NextTicks();
            var operators = new JArray(Accounts.Operators(accountId).Select(o => new JObject
            {
                ["id"] = o.OperatorId, ["operatorid"] = o.OperatorId, ["operatorname"] = o.Name,
                ["avatar"] = "", ["groupid"] = 1, ["roleid"] = 1, ["accountid"] = accountId
            }));
            string host = c.Host;
            return Reply.Ok(new JObject
            {
                ["dummyoperators"] = operators,
                ["groups"] = new JArray(new JObject { ["id"] = 1, ["groupid"] = 1, ["groupname"] = "1" }),
                ["roles"] = new JArray(new JObject
                {
                    ["id"] = 1, ["roleid"] = 1, ["name"] = "1", ["permission"] = -1L, ["permission1"] = -1L, ["permission2"] = -1L, ["permission4"] = -1L
                }),
                ["operatorid"] = entry.OperatorId, ["groupid"] = 1, ["roleid"] = 1,
                ["sid"] = status["id"], ["historypwd"] = "", ["clientpwd"] = AccountBook.Hash(entry.Password),
                ["accountpermission"] = -1L, ["ticks"] = ticks, ["msgtick"] = ticks, ["tracktick"] = ticks, ["servertime"] = ticks,
                ["visiblefields"] = "", ["fieldsname"] = "",
                ["robotid"] = "", ["robotname"] = "", ["robotsignature"] = "", ["robotavatar"] = "",
                // Every other host the client may call is this server too.
                ["mphost"] = host, ["wechathost"] = host, ["wechatmode"] = 0, ["miyunbind"] = entry.WeiXinBound ? 1 : 0, ["weibohost"] = host,
                ["iplatformhost"] = "http://" + host, ["iplatformmodule"] = 0, ["smshost"] = host, ["qyhost"] = host, ["bcphost"] = host,
                ["datahost"] = host, ["appkfhost"] = host, ["wxkfhost"] = host,
                ["sensenable"] = 0, ["senswords"] = "", ["sensattenable"] = 0, ["sensattwords"] = "", ["sensattcolor"] = "",
                ["sensattgroup"] = 0, ["sensattoperator"] = 0, ["sensattcurrent"] = 0,
                ["dataappid"] = "", ["dataappsecret"] = "", ["datatokenurl"] = "", ["datacardpushurl"] = "",
                ["dataordergeturl"] = "", ["dataworkorderpushurl"] = "",
                ["chattype"] = "", ["chatname"] = "", ["chaticon"] = "", ["shieldtencent"] = 0
            });
        }

        /// <summary>One "status" row per operator: its current status, kept until logout.</summary>
        private JObject SetStatus(long operatorId, string status)
        {
            lock (sync)
            {
                var rows = RowsOf("status");
                var row = rows.FirstOrDefault(r => (long)r["operatorid"] == operatorId);
                if (row == null)
                {
                    rows.Add(row = new JObject { ["id"] = ++lastId, ["operatorid"] = operatorId });
                    row["createtime"] = DateTime.Now;
                }
                row["status"] = Value(status);
                row["ticks"] = NextTicks();
                return (JObject)row.DeepClone();
            }
        }

        private Reply Status(Call c, string family)
        {
            string status = c.Get("login_status", "status", "loginst", "LoginStatus");
            if (status == null)
                return Reply.Error("no-status");
            return Reply.Ok(SetStatus(c.OperatorId, status));
        }

        private Reply Logout(Call c, string family)
        {
            lock (sync)
                RowsOf("status").RemoveAll(r => (long)r["operatorid"] == c.OperatorId);
            return Reply.Ok(Add("logout", c.DataFields(), c.OperatorId));
        }

        private Reply Heartbeat(Call c, string family)
        {
            lock (sync)
            {
                var rows = RowsOf("heartbeat");
                var row = rows.FirstOrDefault(r => (long)r["operatorid"] == c.OperatorId);
                if (row == null)
                    rows.Add(row = new JObject { ["id"] = ++lastId, ["operatorid"] = c.OperatorId, ["beats"] = 0 });
                row["beats"] = (long)row["beats"] + 1;
                row["ticks"] = NextTicks();
                return Reply.Ok((long)row["ticks"]);
            }
        }

        /// <summary>The counts the state overview shows, each from the rows kept.</summary>
        private Reply State(Call c, string family)
        {
            lock (sync)
            {
                string Count(string f) => RowsOf(f).Count.ToString();
                return Reply.Ok(new JObject
                {
                    ["Worker"] = Count("status"),
                    ["Visitor"] = Count("session"),
                    ["ACD"] = RowsOf("session").Count(r => (long)r["status"] == 0).ToString(),
                    ["LM"] = Count("leavemessage"),
                    ["Oper"] = Count("status"),
                    ["Update"] = Count("update"),
                    ["Group"] = Count("group"),
                    ["Task"] = Count("task"),
                    ["Wappush"] = Count("wappush")
                });
            }
        }

        /// <summary>Quick replies of one channel (ownerid 0 = shared, else the operator): the ReplyContent the client
        /// reads. ReplyData.SaveData replaces the channel's whole set where a flag is 1, so the lists are the whole set
        /// and a flag is 1 when the kept rows changed since the client's: one newer than the ticks it sends, or, for
        /// replies, another count than the one it sends (a reply deleted).</summary>
        private Reply ReplySync(Call c, string family)
        {
            long channel = c.Long("channel"), ticks = c.Long("ticks");
            var types = Rows("replytype").Where(r => Same(r["ownerid"] ?? 0, channel.ToString())).ToList();
            var items = Rows("reply").Where(r => Same(r["ownerid"] ?? 0, channel.ToString())).ToList();
            return Reply.Ok(new JObject
            {
                ["ReplyTypeList"] = new JArray(types),
                ["ReplyItemList"] = new JArray(items),
                ["ReplyUpdate"] = items.Count != c.Long("count") || items.Any(r => (long)r["ticks"] > ticks) ? 1 : 0,
                ["ReplyTypeUpdate"] = types.Any(r => (long)r["ticks"] > ticks) ? 1 : 0
            });
        }

        /// <summary>The roles page posts every change to one address (JsOperatorRoleObject.cs): a list asks by GET; a
        /// post without a roleid adds a role, one with only the roleid deletes it, one with more fields updates it. Each
        /// answer is {isError, error, data} (Style.IsErrorCode): isError true when refused, the reason under error.</summary>
        public const Op RoleAction = (Op)150;

        private Reply RoleReply(Call c, string family)
        {
            if (c.Method == "GET" || c.Act == "GET")
                return handlers[Op.List](c, family);
            if (c.Long("roleid") == 0)
                return handlers[Op.Add](c, family);
            return handlers[c.DataFields().Any(f => f.Key != "roleid") ? Op.Update : Op.Remove](c, family);
        }

        #endregion

        #region sessions

        // Session status kept by this stand-in: 0 waiting, 1 in chat, 2 closed, 3 refused.

        private Reply Accept(Call c, string family)
        {
            lock (sync)
            {
                var row = Find("session", c);
                if (row == null)
                    return Reply.Error("session-not-exist");
                long holder = (long)row["operatorid"];
                if ((long)row["status"] == 1 && holder != 0 && holder != c.OperatorId)
                    return Reply.Error("session-taken", "session " + row["sessionid"] + " is taken by operator " + holder);
                row["operatorid"] = c.OperatorId;
                row["status"] = 1;
                row["ticks"] = NextTicks();
                return Reply.Ok(row.DeepClone());
            }
        }

        /// <summary>Closes or refuses the session the call names, or each of a comma list of SessionIDs.</summary>
        private Reply SetSession(Call c, int status)
        {
            lock (sync)
            {
                var ids = (c.Get("SessionIDs") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var rows = ids.Length > 1
                    ? RowsOf("session").Where(r => ids.Any(i => Same(r["sessionid"], i))).ToList()
                    : new[] { Find("session", c) }.Where(r => r != null).ToList();
                if (rows.Count == 0)
                    return Reply.Error("session-not-exist");
                foreach (var row in rows)
                {
                    row["status"] = status;
                    row["ticks"] = NextTicks();
                }
                var reply = Reply.Ok(ids.Length > 1 ? (JToken)new JArray(rows.Select(r => r.DeepClone())) : rows[0].DeepClone());
                reply.Extra = new JObject { ["state"] = status };
                return reply;
            }
        }

        private Reply Transfer(Call c, string family)
        {
            long target = c.Long("TargetOperatorID", "targetoperatorid", "target");
            JObject moved;
            lock (sync)
            {
                var row = Find("session", c);
                if (row == null)
                    return Reply.Error("session-not-exist");
                if (target <= 0)
                    return Reply.Error("no-target");
                row["operatorid"] = target;
                row["status"] = 1;
                row["ticks"] = NextTicks();
                moved = (JObject)row.DeepClone();
            }
            var record = c.DataFields().ToList();
            record.Add(new KeyValuePair<string, JToken>("fromoperatorid", c.OperatorId));
            Add("transfer", record, c.OperatorId);
            return Reply.Ok(moved);
        }

        /// <summary>A message the operator sends (frmMain.send.cs SubmitMessage posts it to split.ashx) is kept with
        /// msgtype 2, the operator's own, as the client caches it; a visitor's message keeps what it came with.</summary>
        public const Op OperatorSend = (Op)151;

        private Reply OperatorSendReply(Call c, string family)
        {
            var fields = c.DataFields().ToList();
            fields.Add(new KeyValuePair<string, JToken>("msgtype", 2));
            return Reply.Ok(Add(family, fields, c.OperatorId));
        }

        #endregion

        #region files

        /// <summary>Keeps the file part and the fields; the file can then be fetched at the URL answered.</summary>
        private Reply UploadFile(Call c, string family)
        {
            var file = c.Files.FirstOrDefault(f => f.Field == "lcFile") ?? c.Files.FirstOrDefault();
            if (file == null)
                return Reply.Error("no-file");
            return Reply.Ok(Keep(c, file.Name, file.Bytes));
        }

        private JObject Keep(Call c, string name, byte[] bytes)
        {
            var fields = c.DataFields().Where(f => !f.Key.StartsWith("chunk") && f.Key != "lcFile").ToList();
            fields.Add(new KeyValuePair<string, JToken>("name", name));
            fields.Add(new KeyValuePair<string, JToken>("size", bytes.Length));
            var row = Add("file", fields, c.OperatorId);
            long id = (long)row["id"];
            lock (sync)
            {
                files[id] = new Upload { Name = name, Bytes = bytes };
                var kept = RowsOf("file").First(r => (long)r["id"] == id);
                kept["url"] = row["url"] = "http://" + c.Host + "/uploadfile/" + id + "/" + Uri.EscapeDataString(name);
            }
            // A file sent into a session is one of its messages too.
            if (c.Get("sessionid") != null)
                Add("message", new[]
                {
                    new KeyValuePair<string, JToken>("sessionid", c.Get("sessionid")),
                    new KeyValuePair<string, JToken>("visitorid", c.Get("visitorid") ?? ""),
                    new KeyValuePair<string, JToken>("content", row["url"]),
                    new KeyValuePair<string, JToken>("filename", name)
                }, c.OperatorId);
            return row;
        }

        /// <summary>One chunk of RequestCommon.HttpChunkSendFile: Success turns true with the file's URL once all are in.</summary>
        private Reply ChunkUpload(Call c, string family)
        {
            var part = c.Files.FirstOrDefault();
            string token = c.Get("chunkToken");
            // The same act also sends whole files in one request.
            if (token == null)
                return UploadFile(c, family);
            int total = (int)c.Long("chunkTotalNumber");
            if (part == null || token == null || total <= 0)
                return new Reply { Fail = true, Code = "no-file", Data = "", Style = ServerStandIn.Style.Chunk };
            byte[] whole = null;
            lock (sync)
            {
                if (!chunks.TryGetValue(token, out var upload))
                    chunks[token] = upload = new Chunked();
                upload.Parts[(int)c.Long("chunkPosition")] = part.Bytes;
                if (upload.Parts.Count == total)
                {
                    whole = upload.Parts.Values.SelectMany(b => b).ToArray();
                    chunks.Remove(token);
                }
            }
            if (whole == null)
                return new Reply { Fail = true, Data = "", Style = ServerStandIn.Style.Chunk };
            return new Reply { Data = Keep(c, part.Name, whole)["url"], Style = ServerStandIn.Style.Chunk };
        }

        private Reply Download(Call c, string family)
        {
            var m = Regex.Match(c.Path + " " + (c.Get("url") ?? ""), "uploadfile/(\\d+)");
            lock (sync)
            {
                if (!m.Success || !files.TryGetValue(long.Parse(m.Groups[1].Value), out var file))
                    return new Reply { Fail = true, Code = "not-exist", Bytes = new byte[0], HttpStatus = 404 };
                return new Reply { Bytes = file.Bytes };
            }
        }

        #endregion
    }
}
