// Stand-in for the WeChat web platform that the personal WeChat link (src/Code/WeiXin: ChatService over HttpService)
// calls: QR login (session uuid, QR image, login-status progression, ticket page with the session cookies, init with the
// signed-in user and the recent chats), the contact list, message sync (with messages a test injects) and send (recorded
// and answered with a server message id). The phone's part (scan, then confirm) is played by the status polls: the first
// poll waits, the second is the scan, the third and later the confirmation.
// An HttpListener on 127.0.0.1. Where the client reads a reply through its hidden-string lookups, the reply carries the
// lookup's neutral token for that id ("s" + id, see Token), since that is what the client looks for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;

namespace WeiXinStandIn
{
    public class WeiXinServer : IDisposable
    {
        public const string Uin = "1000001";
        public const string Sid = "SID0001";
        public const string SKey = "@crypt_skey0001";
        public const string PassTicket = "passticket0001";
        public const string DataTicket = "dataticket0001";

        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly List<JObject> pending = new List<JObject>();
        private int loginPolls;
        private int syncKey = 1;
        private long msgId = 9000000;

        /// <summary>The session uuid handed out for the QR code.</summary>
        public string QRUuid { get; private set; }

        public string BaseUrl { get; private set; }

        /// <summary>Where each request is written as one line (the program sets standard output); null writes nothing.</summary>
        public TextWriter Log { get; set; }

        /// <summary>The contact list answered to webwxgetcontact.</summary>
        public List<JObject> Contacts { get; } = new List<JObject>();

        /// <summary>Every message posted to webwxsendmsg ("Msg" of the request), in order.</summary>
        public List<JObject> Sent { get; } = new List<JObject>();

        /// <summary>The neutral token the client's hidden-string lookup gives for an id.</summary>
        public static string Token(int id)
        {
            return "s" + id;
        }

        public WeiXinServer()
        {
            QRUuid = "QRUUID" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Contacts.Add(Contact("@friend01", "Friend One", "friendone"));
            Contacts.Add(Contact("@friend02", "Friend Two", "friendtwo"));
        }

        public static JObject Contact(string userName, string nickName, string pinyin)
        {
            return new JObject
            {
                ["Uin"] = 0,
                ["UserName"] = userName,
                ["NickName"] = nickName,
                ["HeadImgUrl"] = "/cgi-bin/mmwebwx-bin/webwxgeticon?username=" + userName,
                ["RemarkName"] = "",
                ["PYQuanPin"] = pinyin,
                ["RemarkPYQuanPin"] = "",
                ["Sex"] = 1,
                ["Signature"] = "",
                ["City"] = "",
                ["Province"] = "",
                ["Alias"] = "",
                ["ContactFlag"] = 3,
                ["VerifyFlag"] = 0,
                ["DisplayName"] = ""
            };
        }

        /// <summary>Queues a message for the next webwxsync answer.</summary>
        public JObject InjectMessage(string from, string to, string content)
        {
            JObject msg;
            lock (sync)
            {
                msg = new JObject
                {
                    ["MsgId"] = (++msgId).ToString(),
                    ["FromUserName"] = from,
                    ["ToUserName"] = to,
                    ["MsgType"] = 1,
                    ["Content"] = content,
                    ["Status"] = 3,
                    ["CreateTime"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds
                };
                pending.Add(msg);
            }
            return msg;
        }

        /// <summary>Starts listening on http://127.0.0.1:port (0 picks a free port).</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Thread thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("WeiXinServer: " + ex);
                    ctx.Response.StatusCode = 500;
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            string body = "";
            if (ctx.Request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Log?.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + (body.Length > 0 ? " " + body : ""));
            // The init path is the client's hidden-string token (its api host + Token(97948) + query).
            if (path.Contains(Token(97948)))
            {
                Json(ctx, Init());
                return;
            }
            if (path.Contains("/qrcode/"))
            {
                QRCodeEncoder encoder = new QRCodeEncoder();
                encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                using (Bitmap image = encoder.Encode(BaseUrl + "/l/" + name))
                using (MemoryStream ms = new MemoryStream())
                {
                    image.Save(ms, ImageFormat.Png);
                    Write(ctx, ms.ToArray(), "image/png");
                }
                return;
            }
            switch (name)
            {
                case "jslogin":
                    // A new QR session: the phone has not scanned it yet.
                    Interlocked.Exchange(ref loginPolls, 0);
                    Text(ctx, "window.QRLogin.code = 200; window.QRLogin.uuid = \"" + QRUuid + "\";");
                    return;
                case "login":
                    Text(ctx, LoginStatus());
                    return;
                case "webwxnewloginpage":
                    foreach (KeyValuePair<string, string> c in new Dictionary<string, string>
                    {
                        ["wxsid"] = Sid, ["wxuin"] = Uin, ["webwx_uin"] = Uin, ["webwx_data_ticket"] = DataTicket,
                        ["wx.qq.com"] = Sid, ["wx2.qq.com"] = Uin, [Token(99868)] = Uin, [Token(99882)] = Sid
                    })
                    {
                        ctx.Response.Headers.Add("Set-Cookie", c.Key + "=" + c.Value + "; Path=/");
                    }
                    Text(ctx, "<error><" + Token(97830) + ">0</" + Token(97830) + "><" + Token(42142) + ">OK</" + Token(42142) + "><"
                        + Token(97840) + ">" + PassTicket + "</" + Token(97840) + "><" + Token(97866) + ">" + SKey + "</" + Token(97866) + "></error>");
                    return;
                case "webwxgetcontact":
                    JArray list = new JArray();
                    lock (sync)
                    {
                        foreach (JObject c in Contacts)
                        {
                            list.Add(c);
                        }
                    }
                    Json(ctx, new JObject { ["BaseResponse"] = Ok(), ["MemberCount"] = list.Count, ["MemberList"] = list, ["Seq"] = 0 });
                    return;
                case "webwxbatchgetcontact":
                    Json(ctx, new JObject { ["BaseResponse"] = Ok(), ["Count"] = 0, ["ContactList"] = new JArray() });
                    return;
                case "webwxsync":
                    JArray msgs = new JArray();
                    lock (sync)
                    {
                        foreach (JObject m in pending)
                        {
                            msgs.Add(m);
                        }
                        pending.Clear();
                        syncKey++;
                    }
                    JObject key = new JObject { ["Key"] = 1, ["Val"] = syncKey };
                    Json(ctx, new JObject
                    {
                        ["BaseResponse"] = Ok(),
                        ["AddMsgCount"] = msgs.Count,
                        ["AddMsgList"] = msgs,
                        ["SyncKey"] = new JObject { ["Count"] = 1, ["List"] = new JArray(key) }
                    });
                    return;
                case "webwxsendmsg":
                    JObject request = JsonConvert.DeserializeObject(body) as JObject;
                    string svrId;
                    lock (sync)
                    {
                        Sent.Add(request != null ? request["Msg"] as JObject : null);
                        svrId = (++msgId).ToString();
                    }
                    Json(ctx, new JObject
                    {
                        ["BaseResponse"] = Ok(),
                        ["MsgID"] = svrId,
                        ["LocalID"] = request != null ? request["Msg"]?["LocalID"] : null
                    });
                    return;
                default:
                    if (path.Length == 0)
                    {
                        Text(ctx, "<html></html>");
                        return;
                    }
                    Json(ctx, new JObject { ["BaseResponse"] = Ok() });
                    return;
            }
        }

        /// <summary>Login status by poll: waiting, then scanned, then confirmed with the ticket page address.</summary>
        private string LoginStatus()
        {
            int poll = Interlocked.Increment(ref loginPolls);
            if (poll == 1)
            {
                return "window.code=408;";
            }
            if (poll == 2)
            {
                return "window.code=201;" + Token(96526);
            }
            return "window.code=200;" + Token(96580) + Token(96440) + BaseUrl
                + "/cgi-bin/mmwebwx-bin/webwxnewloginpage?ticket=T0001&uuid=" + QRUuid + "&lang=zh_CN&scan=1";
        }

        /// <summary>webwxinit: the signed-in user, the sync keys (also under the tokens the client's init reads them by)
        /// and the recent chats (ChatSet), the first contact being one.</summary>
        private JObject Init()
        {
            JObject key = new JObject { ["Key"] = 1, ["Val"] = syncKey };
            JObject me = Contact("@me", "Me", "me");
            me["Uin"] = long.Parse(Uin);
            string chatSet;
            lock (sync)
            {
                chatSet = (Contacts.Count > 0 ? (string)Contacts[0]["UserName"] + "," : "") + "filehelper";
            }
            return new JObject
            {
                ["BaseResponse"] = Ok(),
                ["User"] = me,
                ["SyncKey"] = new JObject { ["Count"] = 1, ["List"] = new JArray(key) },
                [Token(90572)] = new JObject { [Token(100100)] = new JArray(new JObject { [Token(100112)] = 1, [Token(100122)] = syncKey }) },
                ["ChatSet"] = chatSet
            };
        }

        private static JObject Ok()
        {
            return new JObject { ["Ret"] = 0, ["ErrMsg"] = "" };
        }

        private static void Json(HttpListenerContext ctx, JObject obj)
        {
            Write(ctx, Encoding.UTF8.GetBytes(obj.ToString(Formatting.None)), "application/json; charset=UTF-8");
        }

        private static void Text(HttpListenerContext ctx, string text)
        {
            Write(ctx, Encoding.UTF8.GetBytes(text), "text/plain; charset=UTF-8");
        }

        private static void Write(HttpListenerContext ctx, byte[] data, string type)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }
    }
}
