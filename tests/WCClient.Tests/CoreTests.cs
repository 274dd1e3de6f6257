using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Properties;
using Xunit;

namespace WCClient.Tests
{
    public class CoreTests
    {
        private static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wcclient-core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SettingsAreSavedBesideTheProgramAndReadBack()
        {
            string old = SettingsFileProvider.FilePath;
            try
            {
                SettingsFileProvider.FilePath = Path.Combine(NewTempDir(), "WCClient.settings.xml");
                var settings = new Settings();
                Assert.Equal(30, settings.SessionTimeout);
                settings.PrivateHost = "127.0.0.1:8123";
                settings.PrivateSsl = 1;
                settings.Save();

                var reread = new Settings();
                Assert.Equal("127.0.0.1:8123", reread.PrivateHost);
                Assert.Equal(1, reread.PrivateSsl);
                Assert.Equal(30, reread.SessionTimeout);
            }
            finally
            {
                SettingsFileProvider.FilePath = old;
            }
        }

        [Fact]
        public void ConfigCachePathsFollowTheCacheFolderSettingAndAccount()
        {
            string oldFolder = Settings.Default.CacheFolder;
            long oldAccount = Config.AccountID, oldOperator = Config.OperatorID;
            try
            {
                string root = NewTempDir();
                Config.CacheDir = root;
                Config.AccountID = 123456;
                Config.OperatorID = 1001;

                string cache = Path.Combine(root, AppInfo.CacheFolderName + "/");
                Assert.Equal(cache, Config.CacheDir);
                Assert.True(Directory.Exists(cache));
                Assert.Equal(Path.Combine(cache, "123456/"), Config.AccountCacheDir);
                Assert.Equal(Path.Combine(cache, "123456/1001/"), Config.OperatorCacheDir);
                // The Cache*Dir folders are made on demand.
                Assert.Equal(Path.Combine(cache, "123456/", "Image/"), Config.CacheImageDir);
                Assert.True(Directory.Exists(Config.CacheImageDir));
            }
            finally
            {
                Config.CacheDir = oldFolder;
                Config.AccountID = oldAccount;
                Config.OperatorID = oldOperator;
            }
        }

        [Fact]
        public void CachedAccountsAndOperatorsAreTheNumberedFoldersNewestFirst()
        {
            string oldFolder = Settings.Default.CacheFolder;
            long oldAccount = Config.AccountID;
            try
            {
                // no account signed in: work a closed window left running makes no account folder here
                Config.AccountID = 0;
                string root = NewTempDir();
                Config.CacheDir = root;
                string cache = Config.CacheDir;
                foreach (string name in new[] { "123456", "654321", "99", "tmp", "1234567" })
                {
                    Directory.CreateDirectory(Path.Combine(cache, name));
                }
                Directory.SetLastWriteTime(Path.Combine(cache, "123456"), DateTime.Now.AddDays(-2));
                Directory.SetLastWriteTime(Path.Combine(cache, "654321"), DateTime.Now.AddDays(-1));
                Assert.Equal(new long[] { 654321, 123456 }, Config.GetCacheAccounts());

                foreach (string name in new[] { "1001", "2002", "12", "99999" })
                {
                    Directory.CreateDirectory(Path.Combine(cache, "123456", name));
                }
                Directory.SetLastWriteTime(Path.Combine(cache, "123456", "1001"), DateTime.Now);
                Directory.SetLastWriteTime(Path.Combine(cache, "123456", "2002"), DateTime.Now.AddHours(-1));
                Assert.Equal(new long[] { 1001, 2002 }, Config.GetCacheOperators(123456));
            }
            finally
            {
                Config.CacheDir = oldFolder;
                Config.AccountID = oldAccount;
            }
        }

        [Fact]
        public void OperatorPermissionStringRoundTripsAndSkipsAll()
        {
            long value = PermissionHelper.GetOperatorPermission("k4,k46,all,k4");
            Assert.Equal((1L << 4) | (1L << 46), value);
            Assert.Equal("k4,k46,", PermissionHelper.GetOperatorPermissionString(value));
            Assert.Equal(0L, PermissionHelper.GetOperatorPermission(""));
            Assert.Throws<ArgumentException>(() => PermissionHelper.GetOperatorPermission("k4,nosuch"));
        }

        [Fact]
        public void OperatorPermissionChecksAddAndRemoveSingleBits()
        {
            long value = PermissionHelper.AddPermission(0L, EnumOperatorPermission.k46);
            Assert.True(PermissionHelper.CheckPermission(value, EnumOperatorPermission.k46));
            Assert.False(PermissionHelper.CheckPermission(value, EnumOperatorPermission.k4));
            value = PermissionHelper.RemovePermission(value | (1L << 4), EnumOperatorPermission.k46);
            Assert.Equal(1L << 4, value);
            Assert.True(PermissionHelper.CheckPermission(EnumOperatorPermission.all, EnumOperatorPermission.k7));
        }

        [Fact]
        public void SessionCacheMergeReturnsTheOldSessionAndKeepsIgnoredFields()
        {
            string oldFolder = Settings.Default.CacheFolder;
            long oldAccount = Config.AccountID;
            try
            {
                Config.CacheDir = NewTempDir();
                Config.AccountID = 345678;
                SessionCacheManager.Clear();

                var first = new WCClient.Code.Models.SessionItem { visitorid = "v-merge", nickname = "old", visitorname = "kept" };
                // A new session is added and nothing older is returned.
                Assert.Null(SessionCacheManager.MergeSessionCacheModel(first));

                var second = new WCClient.Code.Models.SessionItem { visitorid = "v-merge", nickname = "new", visitorname = "changed" };
                var before = SessionCacheManager.MergeSessionCacheModel(second, "visitorname");
                Assert.Equal("old", before.nickname);

                var now = SessionCacheManager.GetCacheModel<WCClient.Code.Models.SessionItem>("visitorid='v-merge'");
                Assert.Equal("new", now.nickname);
                Assert.Equal("kept", now.visitorname);
                Assert.Equal(1, SessionCacheManager.GetCacheCount<WCClient.Code.Models.SessionItem>("visitorid='v-merge'"));
            }
            finally
            {
                Config.CacheDir = oldFolder;
                Config.AccountID = oldAccount;
            }
        }

        [Fact]
        public void SessionsPastTheTimeoutAreClearedOncePerVisitor()
        {
            SessionCacheManager.Clear();
            DateTime now = DateTime.Now;
            SessionCacheManager.AddCacheModel(new WCClient.Code.Models.SessionItem { id = 1, sessionid = 1, visitorid = "v-old", tstate = 1, lastaccesstime = now.AddHours(-1) });
            SessionCacheManager.AddCacheModel(new WCClient.Code.Models.SessionItem { id = 2, sessionid = 2, visitorid = "v-new", tstate = 1, lastaccesstime = now });
            SessionCacheManager.AddCacheModel(new WCClient.Code.Models.SessionItem { id = 3, sessionid = 3, visitorid = "v-open", tstate = 0, lastaccesstime = now.AddHours(-1) });

            Assert.Equal(new List<string> { "v-old" }, SessionCacheManager.ClearTimeoutSessions(now.AddMinutes(-10)));
            Assert.Equal(0, SessionCacheManager.GetCacheCount<WCClient.Code.Models.SessionItem>("visitorid='v-old'"));
            Assert.Equal(2, SessionCacheManager.GetCacheCount<WCClient.Code.Models.SessionItem>(null));
        }

        [Fact]
        public void EveryTimedOutSessionIsClearedAndReturned()
        {
            SessionCacheManager.Clear();
            DateTime now = DateTime.Now;
            SessionCacheManager.AddCacheModel(new WCClient.Code.Models.SessionItem { id = 1, sessionid = 1, visitorid = "v-a", tstate = 1, lastaccesstime = now.AddHours(-2) });
            SessionCacheManager.AddCacheModel(new WCClient.Code.Models.SessionItem { id = 2, sessionid = 2, visitorid = "v-b", tstate = 1, lastaccesstime = now.AddHours(-1) });

            Assert.Equal(new List<string> { "v-b", "v-a" }, SessionCacheManager.ClearTimeoutSessions(now.AddMinutes(-10)));
            Assert.Equal(0, SessionCacheManager.GetCacheCount<WCClient.Code.Models.SessionItem>(null));
        }

        [Fact]
        public void CrmCacheKeepsOneRowPerCustomerAndUpdatesIt()
        {
            CRMCacheManager.Clear();
            var first = new WCClient.Code.Models.CustomItem { customid = "c-merge", name = "first" };
            var second = new WCClient.Code.Models.CustomItem { customid = "c-merge", name = "second" };
            Assert.True(CRMCacheManager.AddCacheModel(first));
            Assert.True(CRMCacheManager.AddCacheModel(second));
            var rows = CRMCacheManager.GetCacheList<WCClient.Code.Models.CustomItem>("customid='c-merge'");
            Assert.Single(rows);
            Assert.Equal("second", rows[0].name);
        }

        [Fact]
        public void CrmMissIsCachedAsPlaceholderOnlyByTheNamedLookup()
        {
            string oldFolder = Settings.Default.CacheFolder;
            long oldAccount = Config.AccountID;
            try
            {
                Config.CacheDir = NewTempDir();
                Config.AccountID = 234567;
                CRMCacheManager.Clear();

                // The one-argument lookup caches nothing when the local CRM has no such customer.
                Assert.Null(CRMCacheManager.GetCustomItem("c-unknown"));
                Assert.Null(CRMCacheManager.GetCacheModel<WCClient.Code.Models.CustomItem>("customid='c-unknown'"));

                // The named lookup caches a placeholder under that name, answered from the cache next time.
                var item = CRMCacheManager.GetCustomItem("c-new", "Visitor O'Neil");
                Assert.Equal("c-new", item.customid);
                Assert.Equal("Visitor O'Neil", item.name);
                var cached = CRMCacheManager.GetCacheModel<WCClient.Code.Models.CustomItem>("customid='c-new'");
                Assert.Equal("Visitor O'Neil", cached.name);
            }
            finally
            {
                Config.CacheDir = oldFolder;
                Config.AccountID = oldAccount;
            }
        }

        [Fact]
        public void StartSynRunsTheReplyAndDictionarySyncOnItsTimer()
        {
            string oldUrl = Config.ServerURL, oldFolder = Settings.Default.CacheFolder;
            long oldAccount = Config.AccountID;
            try
            {
                using (var server = new LocalServer(200, body => "{\"exception\":false,\"returnvalue\":null}"))
                {
                    Config.CacheDir = NewTempDir();
                    Config.AccountID = 456789;
                    Config.ServerURL = server.Url;
                    SynchCommonData.StartSyn();
                    DateTime until = DateTime.Now.AddSeconds(20);
                    bool asked = false;
                    while (!asked && DateTime.Now < until)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                        lock (server.Bodies)
                        {
                            asked = server.Urls.Exists(u => u.Contains("/ReplyService.svc/SynchReply") || u.Contains("/DictionaryService.svc/DictionarySynch"));
                        }
                    }
                    SynchCommonData.StopSyn();
                    Assert.True(asked);
                }
            }
            finally
            {
                SynchCommonData.StopSyn();
                Config.ServerURL = oldUrl;
                Config.CacheDir = oldFolder;
                Config.AccountID = oldAccount;
            }
        }

        private static string Gzip(string text)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    gz.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        [Fact]
        public void SynchDataFetchesNewSessionsMessagesAndTracksFromTheirTicks()
        {
            string oldUrl = Config.ServerURL;
            long oldM = SynchData.MTicks, oldS = SynchData.STicks, oldT = SynchData.TTicks;
            var synch = new SynchData();
            try
            {
                using (var server = new LocalServer(200, body =>
                {
                    if (body.Contains("\r\n\r\nget_sessions\r\n"))
                        return Gzip("{\"error\":false,\"rows\":[{\"sessionid\":7,\"visitorid\":\"v1\"}]}");
                    if (body.Contains("\r\n\r\nget_msgs\r\n"))
                        return Gzip("{\"error\":false,\"rows\":[{\"msgid\":\"m1\",\"content\":\"hi\",\"sessionid\":7}]}");
                    return Gzip("{\"error\":false,\"rows\":[]}");
                }))
                {
                    Config.ServerURL = server.Url;
                    SynchData.MTicks = 5;
                    DummySynchDataHolder got = new DummySynchDataHolder();
                    synch.OnSynchDataSuccess += (sender, e) => got.Set((WCClient.Code.Models.DummySynchData)e.data);
                    synch.Start(true);
                    Assert.True(got.Done.WaitOne(15000));
                    synch.Stop();

                    Assert.False(got.Data.NoData);
                    Assert.Equal("v1", Assert.Single(got.Data.sessions).visitorid);
                    Assert.Equal("hi", Assert.Single(got.Data.msgs).content);
                    Assert.Empty(got.Data.tracks);
                    lock (server.Bodies)
                    {
                        Assert.Contains(server.Bodies, b => b.Contains("\r\n\r\nget_msgs\r\n") && b.Contains("name=\"BeginDate\"\r\n\r\n5\r\n"));
                    }
                    Assert.True(SynchData.MTicks > 5);
                }
            }
            finally
            {
                synch.Stop();
                Config.ServerURL = oldUrl;
                SynchData.MTicks = oldM;
                SynchData.STicks = oldS;
                SynchData.TTicks = oldT;
            }
        }

        private sealed class DummySynchDataHolder
        {
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
            public WCClient.Code.Models.DummySynchData Data;

            public void Set(WCClient.Code.Models.DummySynchData data)
            {
                if (Data != null) return;
                Data = data;
                Done.Set();
            }
        }

        /// <summary>
        /// A listener on a free 127.0.0.1 port that answers every request with reply(body).
        /// </summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly int status;
            private readonly Func<string, string> reply;
            public readonly string Url;
            public readonly List<string> Bodies = new List<string>();
            public readonly List<string> Urls = new List<string>();
            public string Method, ContentType, Body;

            public LocalServer(int status, Func<string, string> reply)
            {
                this.status = status;
                this.reply = reply;
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Url);
                listener.Start();
                listener.BeginGetContext(Handle, null);
            }

            private void Handle(IAsyncResult ar)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.EndGetContext(ar);
                    listener.BeginGetContext(Handle, null);
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                lock (Bodies)
                {
                    Method = ctx.Request.HttpMethod;
                    ContentType = ctx.Request.ContentType;
                    Body = body;
                    Bodies.Add(body);
                    Urls.Add(ctx.Request.RawUrl);
                }
                byte[] data = Encoding.UTF8.GetBytes(reply(body));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        [Fact]
        public void RequestCommonPostsTheActionAndFieldsAndReadsTheReply()
        {
            long oldOperator = Config.OperatorID, oldSid = Config.SID;
            try
            {
                Config.OperatorID = 1001;
                Config.SID = 77;
                using (var server = new LocalServer(200, body => "{\"error\":false,\"msg\":\"中文\"}"))
                {
                    string reply = RequestCommon.HttpGetData(server.Url + "api/get", "get_sessions",
                        new Dictionary<string, string> { { "BeginDate", "5" }, { "Empty", null } });
                    Assert.Equal("{\"error\":false,\"msg\":\"中文\"}", reply);
                    Assert.Equal("POST", server.Method);
                    Assert.StartsWith("multipart/form-data; boundary=", server.ContentType);
                    Assert.Contains("name=\"_operatorid\"\r\n\r\n1001\r\n", server.Body);
                    Assert.Contains("name=\"_sid\"\r\n\r\n77\r\n", server.Body);
                    Assert.Contains("name=\"_act\"\r\n\r\nget_sessions\r\n", server.Body);
                    Assert.Contains("name=\"BeginDate\"\r\n\r\n5\r\n", server.Body);
                    Assert.Contains("name=\"Empty\"\r\n\r\n\r\n", server.Body);
                }
            }
            finally
            {
                Config.OperatorID = oldOperator;
                Config.SID = oldSid;
            }
        }

        [Fact]
        public void RequestCommonReturnsMinus3WhenTheServerFails()
        {
            using (var server = new LocalServer(500, body => "boom"))
            {
                Assert.Equal("-3", RequestCommon.HttpGetData(server.Url + "api/get", "get_sessions"));
            }
        }
    }
}
