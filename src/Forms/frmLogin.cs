/*
 * Drives a login window whose interface is a Chromium page, and exposes three JavaScript functions
 * to that page: login, cancelLogin and deleteAccount. When the page finishes loading, a background
 * delegate reads up to ten cached accounts and the proxy settings and passes them to the page's
 * LoginReady function. Login finds the server host from a private host, a cached dispatch entry or
 * a dispatch request, then posts the credentials. On success it fills the static Config from the
 * response and sets DialogResult.OK; on failure it maps the error code to a localized tip and
 * calls LoginFailed. Slow work runs through Action.BeginInvoke and returns to the UI thread with
 * Control.BeginInvoke, and the shared isCancel flag makes that work drop its results after a
 * cancel.
 */
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// Relies on the Formium base for GlobalObject, LoadHandler, DragHandler, SplashImage and
    /// ExecuteJavascript, which carry all traffic between this form and its page.
    /// </summary>
    public class frmLogin : Formium
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the last SettingItem read, and is shared by the cache loader and Login. After the
        /// page loads it holds the item of the last cached account it read. Login reloads it only
        /// when OperatorID is positive; otherwise Login compares against whatever value is already
        /// here.
        /// </summary>
        SettingItem his;
        /// <summary>
        /// Set to true by CancelLogin and reset by each Login call. The background login work reads
        /// it before and after it posts results, so a cancel drops an attempt that is still
        /// running.
        /// </summary>
        private bool isCancel;
        /// <summary>
        /// Maps an account ID to the failure count the server last reported for a password-error or
        /// account-locked response. Any entry for an account sends the next Login for that account
        /// to ShowVerify unless the page passes a nonzero verified value. Nothing in this class
        /// removes entries.
        /// </summary>
        private Dictionary<long, int> errorCounts = new Dictionary<long, int>();

        public frmLogin()
        {
            InitializeComponent();
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = AppInfo.GetIcon();
            // JSObject设置成全局对象
            this.GlobalObject.Add("login", new JSProperty()
            {
                Type = JSPropertyType.Function,
                Value = new Action<JavascriptFunction>((func) =>
                {
                    // Browser callbacks can arrive off the UI thread, and Login calls
                    // ExecuteJavascript and touches form state, so the call is marshaled with
                    // BeginInvoke. The first argument must convert to a JObject.
                    this.BeginInvoke(new Action(() =>
                    {
                        var data = func.Arguments[0].ToObject<JObject>();
                        Login(data);
                    }));

                })
            });
            this.GlobalObject.Add("cancelLogin", new JSProperty()
            {
                Type = JSPropertyType.Function,
                Value = new Action<JavascriptFunction>((func) =>
                {
                    // Only sets a flag, so this callback is not marshaled to the UI thread.
                    this.CancelLogin();
                })
            });
            this.GlobalObject.Add("deleteAccount", new JSProperty()
            {
                Type = JSPropertyType.Function,
                Value = new Action<JavascriptFunction>((func) =>
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // A first argument that does not convert to a long throws here and is
                            // logged by the catch below. In that case no deletion is started.
                            long accountid = func.Arguments[0].ToObject<long>();
                            DeleteAccount(accountid);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("删除登陆信息失败：" + ex.ToString());
                        }
                    }));
                })
            });
            // Page load completion is the trigger that sends the cached accounts to the page.
            this.LoadHandler.OnLoadEnd += CFMobileWeb_OnLoadEnd;
            this.Text = AppInfo.AppTitle;
            this.DragHandler.OnDragEnter += (s, e) =>
            {
                // In CEF, a true return from OnDragEnter cancels the drag, so nothing can be
                // dropped onto the login page.
                e.SetReturnValue(true);
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Standard designer disposal; components stays null in this form, so in practice
                // only the base disposal runs.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a fixed 364x452 client size, uses the default kyd splash image until the Load
        /// handler picks a localized one, and wires frmLogin_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(364, 452);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "frmLogin";
            this.SplashImage = WCClient.Properties.Resources.kyd;
            this.SplashImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmLogin";
            this.Load += new System.EventHandler(this.frmLogin_Load);
            this.ResumeLayout(false);
        }

        #region 事件处理
        private void frmLogin_Load(object sender, EventArgs e)
        {
            // string.Compare here is case-sensitive, so only the exact values "zh-cn" and "zh-tw"
            // select a localized splash. Any other value, including "zh-CN", falls back to kyd.
            if (string.Compare(Properties.Settings.Default.Language, "zh-cn") == 0)
            {
                this.SplashImage = WCClient.Properties.Resources.kyd_zhcn;
            }
            else if (string.Compare(Properties.Settings.Default.Language, "zh-tw") == 0)
            {
                this.SplashImage = WCClient.Properties.Resources.kyd_zhtw;
            }
            else
            {
                this.SplashImage = WCClient.Properties.Resources.kyd;
            }
        }

        private void CFMobileWeb_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            // Runs on a thread-pool thread so reading the cache files does not block the browser's
            // load callback. Only the final ExecuteJavascript is marshaled back.
            new Action(() =>
            {
                try
                {
                    JObject cache = new JObject();
                    JArray cacheArray = new JArray();
                    var caches = Config.GetCacheAccounts();
                    int rememberCount = 0;

                    foreach (var account in caches)
                    {
                        // The counter goes up before the check and also counts skipped accounts,
                        // so at most ten accounts are examined. For example, if the first three
                        // have no operators, at most seven entries reach the page.
                        rememberCount++;
                        if (rememberCount > 10)
                            break;

                        // Only the first cached operator of each account is offered. Accounts with
                        // no cached operator are left out.
                        var cacheOperators = Config.GetCacheOperators(account);
                        if (cacheOperators.Count <= 0) continue;

                        // This assigns the shared field rather than a local, so whichever account
                        // the loop reads last stays in his for Login to use.
                        his = new SettingData(account, cacheOperators[0]).GetSettingItem();
                        if (his == null) continue;

                        JObject cacheObj = new JObject();
                        cacheObj["AccountID"] = account;
                        cacheObj["OperatorID"] = cacheOperators[0];
                        cacheObj["OperatorName"] = his.OperatorName;
                        // The stored password goes to the page as is. It is the value Login saved
                        // from the server's clientpwd, which Login later recognizes and sends back
                        // unchanged.
                        cacheObj["Password"] = his.Password;
                        cacheObj["LoginStatus"] = his.LoginStatus;
                        cacheObj["RemeberPassword"] = his.RemeberPassword;
                        cacheObj["AutoLogin"] = his.AutoLogin;
                        cacheArray.Add(cacheObj);
                    }
                    // The payload the page receives is cache, a list of account entries, plus the
                    // five proxy settings at the top level.
                    cache["cache"] = cacheArray;
                    cache["useproxy"] = Properties.Settings.Default.UseProxy;
                    cache["proxyaddress"] = Properties.Settings.Default.ProxyAddress;
                    cache["proxyport"] = Properties.Settings.Default.ProxyPort;
                    cache["proxyusername"] = Properties.Settings.Default.ProxyUsername;
                    cache["proxypassword"] = Properties.Settings.Default.ProxyPassword;

                    this.BeginInvoke(new Action(() =>
                    {
                        // ExecuteJavascript is called on the UI thread, which is why this call is
                        // marshaled.
                        this.ExecuteJavascript("LoginReady(" + JsonConvert.SerializeObject(cache, Formatting.None) + ")");
                    }));
                }
                catch (Exception ex)
                {
                    // On any failure the page never receives LoginReady and the error is only
                    // logged.
                    LogHelper.Log("加载登录缓存失败：" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        #endregion

        #region 当用户点击登录按钮时执行登录请求处理
        /// <summary>
        /// 用户点击登录按钮时执行登录请求处理。
        /// 传入用户输入的用户名ID和密码，去登录系统。
        /// 如果登录成功则将服务器返回的数据保存在
        /// 本地进行缓存；登录不成功则输出登录失败的原因
        /// </summary>
        /// <param name="data"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Login(JObject data)
        {
            // Clears an earlier cancel so it cannot suppress this new attempt.
            this.isCancel = false;
            // These statics must be set before the duplicate-window check, because the main window
            // title is built from them.
            Config.AccountID = CheckData.Check_Long(data["AccountID"]);
            Config.OperatorID = CheckData.Check_Long(data["OperatorID"]);
            Config.OperatorName = data["OperatorName"].ToString().Trim();
            ErrorCodeItem error = new ErrorCodeItem();

            // Searches for a top-level window whose title is exactly the main window title for
            // this account and operator name. If such a window already exists, the attempt stops
            // with AlreadyLoggedIn.
            int hwnd = WinAPI.FindWindow(null, string.Format(MainLang.MainWindowTitle(), AppInfo.AppTitle, Config.AccountID, Config.OperatorName));
            if (hwnd != 0)
            {
                error.tip = string.Format(MainLang.AlreadyLoggedIn(), Config.OperatorName);
                this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                return;
            }

            // A recorded failure count for this account forces a verification step. The page
            // receives the original data plus chathost through ShowVerify, and Login stops.
            // chathost at this point is the ServerURL left over from an earlier attempt.
            if (errorCounts.ContainsKey(Config.AccountID) && CheckData.Check_Int(data["verified"]) == 0)
            {
                data["chathost"] = Config.ServerURL;
                this.ExecuteJavascript("ShowVerify(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                return;
            }

            // The network part runs on a thread-pool thread, and every result is marshaled back
            // with this.BeginInvoke.
            new Action(() =>
            {
                string ret = string.Empty;
                string tip = string.Empty;
                bool success = false;
                try
                {
                    if (Config.OperatorID > 0L)
                        his = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();

                    // If the page sends back exactly the stored password, such as a remembered one
                    // delivered through LoginReady, it is used as is. Any other text is treated as
                    // newly typed and passed through Encryption.Encrypt32Bit first.
                    if (his != null && string.Compare(his.Password, data["Password"].ToString()) == 0)
                        Config.LoginPwd = his.Password;
                    else
                        Config.LoginPwd = Encryption.Encrypt32Bit(data["Password"].ToString());

                    // The proxy must be configured before the dispatch and login requests below
                    // are made.
                    Config.SetProxy();

                    //获得接口地址
                    JObject obj = null;
                    string code = string.Empty;
                    string host = string.Empty;
                    string clientHost = string.Empty;
                    string updateUrl = string.Empty;
                    DSItem ds = null;
                    var dsData = new DSData();
                    bool ssl = false;

                    if (!string.IsNullOrEmpty(AppInfo.GetPrivateHost()))
                    {
                        //私有化部署
                        host = AppInfo.GetPrivateHost();
                        // With a private host, dispatch is skipped entirely and ds stays null, so
                        // the version checks below are skipped too. SSL is on only when
                        // GetPrivateSsl parses to 1.
                        ssl = CheckData.Check_Int(AppInfo.GetPrivateSsl()) == 1;
                    }
                    else
                    {
                        // A locally stored dispatch entry for this account avoids a dispatch
                        // request. Only a missing entry triggers the request below.
                        ds = dsData.GetDSItem(Config.AccountID);
                        if (ds == null)
                        {
                            var checkUrl = AppInfo.GetDispatchHost() + "/ds/get?";
                            // Three specific account IDs are routed to the gettest endpoint
                            // instead of get.
                            if (Config.AccountID == 100000L || Config.AccountID == 100162L || Config.AccountID == 100005L)
                            {
                                checkUrl = AppInfo.GetDispatchHost() + "/ds/gettest?";
                            }
                            // The operator name and client ID are URL-encoded, and the tick-based
                            // v parameter makes each request URL unique.
                            checkUrl = checkUrl + "opname=" + System.Web.HttpUtility.UrlEncode(Config.OperatorName)
                                + "&clientid=" + System.Web.HttpUtility.UrlEncode(Config.ClientID)
                                + "&accountid=" + Config.AccountID.ToString()
                                + "&v=" + DateTime.Now.Ticks.ToString();

                            ret = RequestCommon.HttpGetData(checkUrl, "utf-8", (Dictionary<string, string>)null);
                            // An empty body or the literal text "null" counts as a network failure
                            // and ends the attempt.
                            if (string.IsNullOrEmpty(ret) || string.Compare("null", ret) == 0)
                            {
                                LogHelper.Log("获取服务器信息失败：" + ret);
                                this.BeginInvoke(new Action(() =>
                                {
                                    error.code = ret;
                                    error.tip = LoginLang.NetworkError();
                                    this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                                }));
                                return;
                            }

                            obj = JsonConvert.DeserializeObject(ret) as JObject;
                            // A body that is not a JSON object, or one with error set, ends the
                            // attempt with ServerUnavailable.
                            if (obj == null || CheckData.Check_Bool(obj["error"]))
                            {
                                LogHelper.Log("获取服务器信息失败：" + ret);
                                this.BeginInvoke(new Action(() =>
                                {
                                    error.code = ret;
                                    error.tip = LoginLang.ServerUnavailable();
                                    this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                                }));
                                return;
                            }

                            ds = new DSItem();
                            ds.accountid = CheckData.Check_Int(obj["data"]["accountid"]);
                            ds.host = CheckData.Check_String(obj["data"]["host"]);
                            ds.clienthost = CheckData.Check_String(obj["data"]["clienthost"]);
                            ds.updateurl = CheckData.Check_String(obj["data"]["updateurl"]);
                            ds.statichost = CheckData.Check_String(obj["data"]["statichost"]);
                            ds.ssl = CheckData.Check_Int(obj["data"]["ssl"]);
                            ds.version = CheckData.Check_Int(obj["data"]["version"]);
                            ds.owned = CheckData.Check_Int(obj["data"]["owned"]);
                            // Stores the new entry, so later logins for this account reuse it
                            // until it is removed after a failed login request.
                            new DSData().AddDSItem(ds);
                        }
                    }

                    if (ds != null)
                    {
                        host = ds.host;
                        clientHost = ds.clienthost;
                        updateUrl = ds.updateurl;
                        ssl = ds.ssl == 1;

                        int version = CheckData.Check_Int(AppInfo.Version);
                        // The version rule works both ways. If the server version is 3 or 5, the
                        // app version must also be 3 or 5 and ds.host must equal the private host.
                        // If the app version is 3 or 5, the server version must be too. For
                        // example, server 3 with app 5 and equal hosts passes, while server 1 with
                        // app 3 fails.
                        if (ds.version == 3 || ds.version == 5)
                        {
                            if ((version != 3 && version != 5) || string.Compare(ds.host, AppInfo.GetPrivateHost()) != 0)
                            {
                                this.BeginInvoke(new Action(() =>
                                {
                                    error.code = string.Empty;
                                    error.tip = LoginLang.ServerUnavailable();
                                    this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                                }));
                                return;
                            }
                        }
                        else if (version == 3 || version == 5)
                        {
                            this.BeginInvoke(new Action(() =>
                            {
                                error.code = string.Empty;
                                error.tip = LoginLang.ServerUnavailable();
                                this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                            }));
                            return;
                        }
                    }

                    Config.ServerURL = string.Concat(new string[] { "http", ssl ? "s" : "", "://", string.IsNullOrEmpty(clientHost) ? host : clientHost, "/" });
                    // The static host falls back to host when there is no dispatch entry or its
                    // statichost is empty. ServerVersion is 0 on the private-host path.
                    Config.StaticHost = (ds == null || string.IsNullOrEmpty(ds.statichost)) ? host : ds.statichost;
                    Config.ServerVersion = ds == null ? 0 : ds.version;
                    Config.WebURL = "http://" + host + "/";

                    var http = new HttpHelper();
                    http.PostMode = 2;
                    http.HandleCookies = false;
                    http.KeepAlive = true;
                    http.Timeout = 60;
                    http.AddPostKey("action", "login");
                    http.AddPostKey("opname", Config.OperatorName);
                    http.AddPostKey("loginpwd", Config.LoginPwd);
                    http.AddPostKey("mac", SystemInfo.GetMacAddress());
                    http.AddPostKey("clientid", Config.ClientID);
                    // Dots are removed from the version, so for example 1.2.3 is sent as 123.
                    http.AddPostKey("version", Config.AppVersion.Replace(".", ""));
                    http.AddPostKey("vcode", "");
                    http.AddPostKey("loginst", data["LoginStatus"].ToString());
                    http.AddPostKey("platform", "pc");

                    var url = Config.ServerURL + "api/login?accountid=" + Config.AccountID.ToString();
                    ret = http.GetUrl(url);
                    // The response body is gzip-decompressed before it is parsed. A failure here
                    // reaches the outer catch.
                    obj = JsonConvert.DeserializeObject(GZipUtil.DecompressString(ret)) as JObject;

                    // A cancel that arrives while the request is running drops the result without
                    // telling the page anything.
                    if (this.isCancel)
                        return;

                    success = false;
                    code = string.Empty;
                    tip = string.Empty;

                    // The branches are checked in order: transport error, unparseable body, server
                    // error flag, then success. Only the success branch sets success to true.
                    if (http.Error)
                    {
                        LogHelper.Log("登录请求失败：" + http.ErrorMsg);
                        // After a transport error, a dispatch entry older than five minutes is
                        // removed so the next attempt asks dispatch again. A younger entry is
                        // kept.
                        if (ds != null && ds.createtime.AddMinutes(5d) < DateTime.Now)
                        {
                            dsData.RemoveDSFile();
                        }
                        error.code = "network-error";
                    }
                    else if (obj == null)
                    {
                        error.code = "fatal-server-exception";
                    }
                    else if (CheckData.Check_Bool(obj["error"]))
                    {
                        code = obj["code"].ToString();
                        error.code = code;
                        // For password-error and account-locked responses, other carries the
                        // failure count that the UI-thread mapping below reads.
                        error.other = CheckData.Check_String(obj["other"]);
                        LogHelper.Log("登录失败，错误码：" + code);
                        if (this.isCancel)
                            return;
                    }
                    else
                    {
                        if (this.isCancel)
                            return;

                        // The operator, group and role lists are cached first, because the role
                        // and avatar lookups below read from that cache.
                        var result = obj["data"];
                        var dummyOperators = JsonConvert.DeserializeObject<List<OperatorItem>>(result["dummyoperators"].ToString());
                        OperatorCacheManager.AddListToCache<OperatorItem>(dummyOperators);
                        var groups = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(result["groups"].ToString());
                        OperatorCacheManager.AddListToCache<OperatorGroupItem>(groups);
                        var roles = JsonConvert.DeserializeObject<List<RoleItem>>(result["roles"].ToString());
                        OperatorCacheManager.AddListToCache<RoleItem>(roles);

                        Config.UpdateURL = updateUrl;
                        // The server's operator ID replaces the value the page sent.
                        Config.OperatorID = CheckData.Check_Long(result["operatorid"]);
                        Config.GroupID = CheckData.Check_Long(result["groupid"]);
                        Config.RoleID = CheckData.Check_Long(result["roleid"]);

                        //根据角色取权限
                        RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID.ToString(), "");
                        // Permissions are copied only when the role is found in the cache;
                        // otherwise Config keeps its earlier values.
                        if (role != null)
                        {
                            Config.Permission = role.permission;
                            Config.GZHPermission = role.permission1;
                            Config.XCXPermission = role.permission2;
                            Config.WBPermission = role.permission4;
                        }

                        Config.SID = CheckData.Check_Long(result["sid"]);
                        Config.HistoryPWD = CheckData.Check_String(result["historypwd"]);
                        Config.ClientPWD = CheckData.Check_String(result["clientpwd"]);
                        Config.AccountPermission = CheckData.Check_Long(result["accountpermission"]);
                        // The login status comes from the page's request data, not from the server
                        // response.
                        Config.LoginStatus = CheckData.Check_Int(data["LoginStatus"]);
                        Config.LoginTicks = CheckData.Check_Long(result["ticks"]);
                        Config.MsgTicks = CheckData.Check_Long(result["msgtick"]);
                        Config.TrackTicks = CheckData.Check_Long(result["tracktick"]);
                        // The servertime value is treated as a tick count for the DateTime
                        // constructor.
                        Config.ServerStart = new DateTime(CheckData.Check_Long(result["servertime"]));
                        // Reads the avatar through the operator-cache lookup for the server's
                        // operator ID, using the lists cached above.
                        Config.Avatar = OperatorCacheManager.GetCacheModel<OperatorItem>("operatorid=" + Config.OperatorID.ToString(), "").avatar;
                        Config.CustomerVisibleFields = CheckData.Check_String(result["visiblefields"]);
                        Config.CustomerFieldsName = CheckData.Check_String(result["fieldsname"]);
                        Config.RobotID = CheckData.Check_String(result["robotid"]);
                        Config.RobotName = CheckData.Check_String(result["robotname"]);
                        Config.RobotSignature = CheckData.Check_String(result["robotsignature"]);
                        Config.RobotAvatar = CheckData.Check_String(result["robotavatar"]);
                        Config.MPHost = CheckData.Check_String(result["mphost"]);
                        Config.WeChatHost = CheckData.Check_String(result["wechathost"]);
                        Config.WeChatMode = CheckData.Check_Int(result["wechatmode"]);
                        Config.TelsaRenBind = CheckData.Check_Int(result["miyunbind"]) == 1;
                        Config.WeiboHost = CheckData.Check_String(result["weibohost"]);
                        Config.IPlatformHost = CheckData.Check_String(result["iplatformhost"]);
                        Config.IPlatformModule = CheckData.Check_Long(result["iplatformmodule"]);
                        Config.SMSHost = CheckData.Check_String(result["smshost"]);
                        Config.QYHost = CheckData.Check_String(result["qyhost"]);
                        Config.BCPHost = CheckData.Check_String(result["bcphost"]);
                        Config.DYHost = CheckData.Check_String(result["datahost"]);
                        Config.APPKFHost = CheckData.Check_String(result["appkfhost"]);
                        Config.WXKFHost = CheckData.Check_String(result["wxkfhost"]);
                        Config.SensEnable = CheckData.Check_Int(result["sensenable"]);
                        Config.SensWords = CheckData.Check_String(result["senswords"]);
                        Config.SensAttEnable = CheckData.Check_Int(result["sensattenable"]);
                        Config.SensAttWords = CheckData.Check_String(result["sensattwords"]);
                        Config.SensAttColor = CheckData.Check_String(result["sensattcolor"]);
                        Config.SensAttGroup = CheckData.Check_Int(result["sensattgroup"]);
                        Config.SensAttOperator = CheckData.Check_Int(result["sensattoperator"]);
                        Config.SensAttCurrent = CheckData.Check_Int(result["sensattcurrent"]);
                        Config.DataAccessAppID = CheckData.Check_String(result["dataappid"]);
                        Config.DataAccessAppSecret = CheckData.Check_String(result["dataappsecret"]);
                        Config.DataAccessTokenURL = CheckData.Check_String(result["datatokenurl"]);
                        Config.DataAccessCardPushURL = CheckData.Check_String(result["datacardpushurl"]);
                        Config.DataAccessOrderGetURL = CheckData.Check_String(result["dataordergeturl"]);
                        Config.DataAccessWorkOrderPushURL = CheckData.Check_String(result["dataworkorderpushurl"]);
                        Config.SetChatType(CheckData.Check_String(result["chattype"]), CheckData.Check_String(result["chatname"]), CheckData.Check_String(result["chaticon"]));
                        Config.ShieldTencent = CheckData.Check_Int(result["shieldtencent"]);
                        // The three MI settings change only when MIEnable is present in the
                        // response; otherwise they keep their earlier values.
                        if (result["MIEnable"] != null)
                        {
                            Config.MInviteEnable = CheckData.Check_Int(result["MIEnable"]);
                            Config.MIRefusedForbid = CheckData.Check_Int(result["MIRefuseForbid"]);
                            Config.MIRefusedDelay = CheckData.Check_Int(result["MIRefuseDelay"]);
                        }

                        var settingManage = new SettingData(Config.AccountID, Config.OperatorID);
                        // The saved password is the server's clientpwd, not the typed text. The
                        // next LoginReady sends it to the page, and the password check in this
                        // method then reuses it unchanged. AutoLogin is stored as 1 or 0, while
                        // RemeberPassword is stored as a bool.
                        settingManage.UpdateSettings(new Dictionary<string, object>() {
                            { "OperatorID", Config.OperatorID },
                            { "OperatorName", Config.OperatorName },
                            { "LoginStatus", Config.LoginStatus },
                            { "RemeberPassword", CheckData.Check_Bool(data["RemeberPassword"]) },
                            { "Password", Config.ClientPWD },
                            { "AutoLogin", CheckData.Check_Bool(data["AutoLogin"]) ? 1 : 0 }
                        });
                        // Reads the item again after the update, so UserSetting reflects the
                        // values just saved.
                        Config.UserSetting = settingManage.GetSettingItem();
                        Config.SettingManage = settingManage;
                        success = true;
                    }

                    // The form may have been closed during the request, and calling BeginInvoke on
                    // a control with no handle or one that is disposed would throw.
                    if (!this.IsHandleCreated || this.IsDisposed)
                        return;

                    this.BeginInvoke(new Action(() =>
                    {
                        // The flag is checked again on the UI thread, because CancelLogin may have
                        // run after the earlier checks.
                        if (this.isCancel)
                            return;

                        if (success)
                        {
                            // Setting DialogResult on a form shown with ShowDialog closes it, and
                            // its caller receives OK.
                            this.DialogResult = DialogResult.OK;
                            return;
                        }

                        // Maps transport, parse and server codes to localized tips. Any code not
                        // listed falls through to UnknownError.
                        if (error.code == "network-error")
                        {
                            tip = LoginLang.NetworkError();
                        }
                        else if (error.code == "fatal-server-exception")
                        {
                            tip = LoginLang.ServerResponseError();
                        }
                        else if (error.code == "account-not-exist" || error.code == "operator-not-exist")
                        {
                            tip = LoginLang.AccountInvalid();
                        }
                        else if (error.code == "server-busy")
                        {
                            tip = LoginLang.ServerUnavailable();
                        }
                        else if (error.code == "expired")
                        {
                            tip = LoginLang.AccountExpired();
                        }
                        else if (error.code == "disabled")
                        {
                            tip = LoginLang.AccountDisabled();
                        }
                        else if (error.code == "password-error")
                        {
                            tip = LoginLang.PasswordError();
                            // A positive count is recorded, which also sends the next attempt to
                            // ShowVerify. From 3 on, the tip includes the count. For example,
                            // other=2 gives the plain PasswordError tip, and other=3 gives
                            // PasswordErrorCount formatted with 3.
                            if (CheckData.Check_Int(error.other) > 0)
                            {
                                errorCounts[Config.AccountID] = CheckData.Check_Int(error.other);
                                if (errorCounts[Config.AccountID] >= 3)
                                {
                                    tip = string.Format(LoginLang.PasswordErrorCount(), errorCounts[Config.AccountID]);
                                }
                            }
                        }
                        else if (error.code == "account-locked")
                        {
                            // A lock also records the count, so the next attempt for this account
                            // goes through ShowVerify. The tip itself does not change with the
                            // count.
                            if (CheckData.Check_Int(error.other) > 0)
                            {
                                errorCounts[Config.AccountID] = CheckData.Check_Int(error.other);
                            }
                            tip = LoginLang.AccountLocked();
                        }
                        else if (error.code == "ip-limit" || error.code == "mac-limit")
                        {
                            tip = LoginLang.ClientLimited();
                        }
                        else if (error.code == "version-expired")
                        {
                            tip = LoginLang.VersionExpired();
                        }
                        else if (error.code == "operator-full")
                        {
                            tip = LoginLang.OperatorFull();
                        }
                        else if (error.code == "no-permission")
                        {
                            tip = LoginLang.NoPermission();
                        }
                        else if (error.code == "online-elsewhere")
                        {
                            tip = LoginLang.OnlineElsewhere();
                        }
                        else if (error.code == "service-stopped")
                        {
                            tip = LoginLang.ServiceStopped();
                        }
                        else
                        {
                            tip = LoginLang.UnknownError();
                        }

                        // error.code keeps the raw code, so the page receives both the code and
                        // the localized tip.
                        error.tip = tip;
                        this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                    }));
                }
                catch (Exception ex)
                {
                    // An exception whose message contains "aborted" is reported as
                    // login-interrupted without checking isCancel. Other exceptions are reported
                    // as UnknownError unless the attempt was cancelled. Both cases are logged.
                    if (ex.Message.IndexOf("aborted") > -1)
                    {
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;

                        this.BeginInvoke(new Action(() =>
                        {
                            error.code = "login-interrupted";
                            error.tip = LoginLang.LoginInterrupted();
                            this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                        }));
                    }
                    else if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            if (this.isCancel)
                                return;

                            error.code = string.Empty;
                            error.tip = LoginLang.UnknownError();
                            this.ExecuteJavascript("LoginFailed(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                        }));
                    }
                    LogHelper.Log("登录异常：" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
        #endregion

        #region 取消登录
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CancelLogin()
        {
            // The running request is not stopped. The background work checks this flag and
            // discards its result when the request returns.
            this.isCancel = true;
        }
        #endregion

        #region 主动删除当前缓存
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteAccount(long accountid)
        {
            // Recursively deletes the account's folder under CacheDir on a thread-pool thread.
            // Failures are only logged, and the page is not notified or sent a new cache list.
            new Action(() =>
            {
                try
                {
                    // accountid is a long, so the folder name is only its decimal digits, with a
                    // leading minus sign if it is negative.
                    String dir = System.IO.Path.Combine(Config.CacheDir, accountid.ToString());
                    if (System.IO.Directory.Exists(dir))
                        System.IO.Directory.Delete(dir, true);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("删除登陆信息失败：" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
        #endregion
    }
}
