/*
 * Drives the login window, which hosts its page in an embedded Chromium view. When the page
 * finishes loading, the cached accounts and the proxy settings are read on a background thread and
 * handed to the page script. Login works out the account's server from a configured default host,
 * a cached DS entry or a fresh DS query, then posts the credentials, fills the static Config from
 * the reply and saves the operator's settings. Network work runs on thread-pool threads, and every
 * page update from them goes back to the UI thread through the form's BeginInvoke. The
 * loginCanceled flag and the settingItem field are shared by these methods and threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    /// <summary>
    /// 登陆窗口类。
    /// </summary>
    public partial class frmLogin : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 登陆窗口加载完成事件。
        /// </summary>
        void chromium_LoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            // Runs on a thread-pool thread so that reading the cache does not block the UI. It
            // starts only after the browser reports load end, so the script call that
            // LoadAccountList makes at its end reaches a loaded page.
            new Action(LoadAccountList).BeginInvoke(null, null);
        }

        /// <summary>
        /// 登录窗口加载的事件处理代码。
        /// </summary>
        void frmLogin_Load(object sender, EventArgs e)
        {
            // string.Compare with a null Language returns a negative value, so a missing setting
            // falls through to the default LoginForm image, the same one InitializeComponent sets.
            if (string.Compare(Settings.Default.Language, "<18632>") == 0)
            {
                SplashImage = Resources.LoginForm1;
            }
            else if (string.Compare(Settings.Default.Language, "<18644>") == 0)
            {
                SplashImage = Resources.LoginForm2;
            }
            else
            {
                SplashImage = Resources.LoginForm;
            }
        }

        /// <summary>
        /// 加载本地缓存的账号列表并显示在登录页面。
        /// </summary>
        void LoadAccountList()
        {
            // Any failure while reading the cache is logged and swallowed, and the page then never
            // gets its account list.
            try
            {
                // The object built here is serialized as a single argument to the page's
                // LoadAccountList script function. It has a "list" array and five proxy fields.
                JObject cache = new JObject();
                JArray operaitors = new JArray();
                List<long> accounts = Config.GetCacheAccounts();
                int count = 0;

                // The counter goes up before the limit check, so at most 10 cached accounts are
                // looked at. With 12 cached accounts, the 11th pass breaks out. Accounts that have
                // no operator or no setting item still use up one of the 10 places.
                foreach (var tid in accounts)
                {
                    count++;
                    if (count > 10) break;

                    // Only the first cached operator of each account is offered to the page.
                    List<long> operators = Config.GetCacheOperators(tid);
                    if (operators.Count > 0)
                    {
                        // This writes the shared settingItem field. After the loop it holds the
                        // last item read, and Login falls back on that value when the submitted
                        // operator id is not positive.
                        settingItem = (new SettingData(tid, operators[0])).GetSettingItem();
                        if (settingItem != null)
                        {
                            JObject op = new JObject();
                            op.Add("accountid", tid);
                            op.Add("operatorid", operators[0]);
                            op.Add("operatorname", settingItem.OperatorName);
                            // The stored password goes to the page as "pwd". Login compares the
                            // submitted pwd with the stored one, so a password the page sends back
                            // unchanged is not run through Encrypt32Bit a second time.
                            op.Add("pwd", settingItem.Password);
                            op.Add("status", settingItem.LoginStatus);
                            op.Add("remeberpassword", settingItem.RemeberPassword);
                            op.Add("autologin", settingItem.AutoLogin);
                            operaitors.Add(op);
                        }
                    }
                }
                cache.Add("list", operaitors);

                cache.Add("proxyEnable", Settings.Default.UseProxy);
                cache.Add("proxyAddress", Settings.Default.ProxyAddress);
                cache.Add("proxyPort", Settings.Default.ProxyPort);
                cache.Add("proxyUsername", Settings.Default.ProxyUsername);
                cache.Add("proxyPassword", Settings.Default.ProxyPassword);

                // ExecuteJavascript is posted to the UI thread because this method runs on a
                // thread-pool thread.
                BeginInvoke(new Action(() =>
                {
                    ExecuteJavascript("LoadAccountList(" + JsonConvert.SerializeObject(cache, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("<18834>" + ex.ToString());
            }
        }

        /// <summary>
        /// Container for designer components. Dispose releases it when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only when called from Dispose, not from a finalizer.
            // The base Formium is then disposed in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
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
            this.SplashImage = global::WCClient.Properties.Resources.LoginForm;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.SplashImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Text = "frmLogin";
            this.Load += new System.EventHandler(this.frmLogin_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// 登陆的服务的外部实现。登陆的处理事件
        /// </summary>
        /// <param name="data">登录页面提交的账号数据</param>
        public void Login(JObject data)
        {
            // Resets the flag for each attempt, so a cancel from an earlier attempt does not stop
            // this one.
            loginCanceled = false;

            // The Config identity fields are set before the duplicate-window check because the
            // expected main window title is formatted from AccountID and OperatorName.
            Config.AccountID = CheckData.Check_Long(data["accountid"]);
            Config.OperatorID = CheckData.Check_Long(data["operatorid"]);
            Config.OperatorName = data["operatorname"].ToString().Trim();

            ErrorCodeItem error = new ErrorCodeItem();

            // If a top-level window with this account's main title already exists, the page shows
            // the repeat-login tip and no request is made. This runs on the calling thread, not
            // through BeginInvoke.
            int hwnd = WinAPI.FindWindow(null, string.Format(LoginText.MainTitleFormat()
                , AppInfo.AppTitle, Config.AccountID, Config.OperatorName));
            if (hwnd != 0)
            {
                error.tip = string.Format(LoginText.RepeatLoginTip(), Config.OperatorName);
                ExecuteJavascript("ShowErrorTip(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                return;
            }

            // All network and Config work below runs on a thread-pool thread. The shared error
            // object is filled in later by the UI-thread callbacks.
            new Action(() =>
            {
                try
                {
                    // When the operator id is 0 or negative, settingItem keeps whatever value
                    // LoadAccountList or an earlier Login left in it.
                    if (Config.OperatorID > 0)
                    {
                        settingItem = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    }

                    // If the submitted pwd equals the cached password, it is used as it is. Any
                    // other value is treated as new input and passed through Encrypt32Bit.
                    if (settingItem != null && string.Compare(settingItem.Password, data["pwd"].ToString()) == 0)
                    {
                        Config.LoginPwd = settingItem.Password;
                    }
                    else
                    {
                        Config.LoginPwd = Encryption.Encrypt32Bit(data["pwd"].ToString());
                    }
                    // The proxy is applied before either HTTP request in this method is made.
                    Config.SetProxy();

                    string ret = string.Empty;
                    JObject result = null;
                    string msg = string.Empty;
                    string host = string.Empty;
                    string clientHost = string.Empty;
                    string updateUrl = string.Empty;
                    DSItem ds = null;
                    DSData dsData = new DSData();
                    bool ssl = false;

                    // A configured default host skips the DS lookup completely. ds then stays
                    // null, so clientHost and updateUrl stay empty and StaticHost falls back to
                    // host.
                    if (!string.IsNullOrEmpty(AppInfo.GetDefaultHost()))
                    {
                        host = AppInfo.GetDefaultHost();
                        ssl = CheckData.Check_Int(AppInfo.GetDefaultSSL()) == 1;
                    }
                    else
                    {
                        // A cached DS entry for the account avoids a network round trip. Only when
                        // none exists is the DS server queried and its answer cached.
                        ds = dsData.GetDSItem(Config.AccountID);
                        if (ds == null)
                        {
                            string url = AppInfo.GetDSServerURL() + "<373418>";
                            // These three account ids use a different request path on the DS
                            // server.
                            if (Config.AccountID == 100000L || Config.AccountID == 100162L || Config.AccountID == 100005L)
                            {
                                url = AppInfo.GetDSServerURL() + "<373464>";
                            }
                            // The operator name and client id are URL-encoded. Appending the
                            // current tick count makes each request URL different.
                            url = url + "<373504>" + HttpUtility.UrlEncode(Config.OperatorName)
                                + "<373528>" + HttpUtility.UrlEncode(Config.ClientID)
                                + "<26400>" + Config.AccountID
                                + "<10704>" + DateTime.Now.Ticks;

                            ret = RequestCommon.HttpGetData(url, "<373552>", (Dictionary<string, string>)null);
                            // An empty reply, or one equal to this literal, is reported as a
                            // network error, and the login stops before any login request.
                            if (string.IsNullOrEmpty(ret) || string.Compare("<27320>", ret) == 0)
                            {
                                LogHelper.Log("<373570>" + ret);
                                BeginInvoke(new Action(() =>
                                {
                                    error.code = ret;
                                    error.tip = ErrorTips.NetworkError();
                                    ExecuteJavascript("ShowErrorTip(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                                }));
                                return;
                            }

                            result = JsonConvert.DeserializeObject(ret) as JObject;
                            // A reply that does not parse to an object, or whose error flag is
                            // true, is reported as a server error instead.
                            if (result == null || CheckData.Check_Bool(result["<27346>"]))
                            {
                                LogHelper.Log("<373570>" + ret);
                                BeginInvoke(new Action(() =>
                                {
                                    error.code = ret;
                                    error.tip = ErrorTips.ServerError();
                                    ExecuteJavascript("ShowErrorTip(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                                }));
                                return;
                            }

                            JToken dsInfo = result["<27400>"];
                            // The new DSItem is stored through AddDSItem so that later logins for
                            // this account read it from the cache.
                            ds = new DSItem();
                            ds.accountid = CheckData.Check_Int(dsInfo["<35748>"]);
                            ds.host = CheckData.Check_String(dsInfo["<192000>"]);
                            ds.clienthost = CheckData.Check_String(dsInfo["<218778>"]);
                            ds.updateurl = CheckData.Check_String(dsInfo["<218756>"]);
                            ds.statichost = CheckData.Check_String(dsInfo["<218802>"]);
                            ds.ssl = CheckData.Check_Int(dsInfo["<373612>"]);
                            new DSData().AddDSItem(ds);
                        }
                    }

                    // ds is non-null either from the cache or from the fresh query, and its hosts
                    // then override the empty defaults.
                    if (ds != null)
                    {
                        host = ds.host;
                        clientHost = ds.clienthost;
                        updateUrl = ds.updateurl;
                        ssl = ds.ssl == 1;
                    }

                    // When ssl is true, an extra literal follows the first one in both URLs.
                    // ServerURL uses clientHost when it is set and otherwise host, so the two URLs
                    // differ only when a client host exists.
                    Config.WebURL = "<161440>" + (ssl ? "<372752>" : "") + "<373622>" + host + "<79674>";
                    Config.ServerURL = "<161440>" + (ssl ? "<372752>" : "") + "<373622>"
                        + (string.IsNullOrEmpty(clientHost) ? host : clientHost) + "<79674>";
                    Config.StaticHost = (ds != null && !string.IsNullOrEmpty(ds.statichost)) ? ds.statichost : host;

                    // The login request sends these keys, including the operator name, the
                    // password value prepared above, the MAC address, the client id, the app
                    // version with one substring removed and the status chosen on the page.
                    HttpHelper http = new HttpHelper();
                    http.PostMode = 2;
                    http.HandleCookies = false;
                    http.KeepAlive = true;
                    http.Timeout = 60;
                    http.AddPostKey("<2170>", "<169392>");
                    http.AddPostKey("<115396>", Config.OperatorName);
                    http.AddPostKey("<373632>", Config.LoginPwd);
                    http.AddPostKey("<37404>", SystemInfo.GetMacAddress());
                    http.AddPostKey("<373652>", Config.ClientID);
                    http.AddPostKey("<373672>", Config.AppVersion.Replace("<19508>", ""));
                    http.AddPostKey("<37346>", "");
                    http.AddPostKey("<24604>", data["status"].ToString());
                    http.AddPostKey("<63938>", "<3008>");

                    // The account id is appended to the login path on the server URL.
                    string loginUrl = Config.ServerURL + "<373690>" + Config.AccountID;
                    ret = http.GetUrl(loginUrl);
                    // The reply is GZip-decompressed before it is parsed. A result that does not
                    // parse to an object leaves result null, which selects the data-error branch
                    // below.
                    result = JsonConvert.DeserializeObject(GZipUtil.DecompressString(ret)) as JObject;

                    // After a cancel, the thread returns here without touching Config and without
                    // showing anything on the page.
                    if (loginCanceled) return;

                    bool success = false;
                    msg = string.Empty;
                    string tip = string.Empty;

                    // A transport failure removes the DS cache file only when the entry is more
                    // than five minutes old. An entry six minutes old is removed so the next login
                    // queries the DS server again, while a three-minute-old entry is kept.
                    if (http.Error)
                    {
                        LogHelper.Log("<373758>" + http.ErrorMsg);
                        if (ds != null && ds.createtime.AddMinutes(5d) < DateTime.Now)
                        {
                            dsData.RemoveDSFile();
                        }
                        error.code = "<373804>";
                    }
                    else if (result == null)
                    {
                        error.code = "<373828>";
                    }
                    else if (CheckData.Check_Bool(result["<27346>"]))
                    {
                        // msg is non-empty only in this branch, where it equals error.code. That
                        // is why the msg comparison in the tip mapping below matches the same
                        // server code.
                        msg = result["<27364>"].ToString();
                        error.code = msg;
                        LogHelper.Log("<373852>" + msg);
                        if (loginCanceled) return;
                    }
                    else
                    {
                        if (loginCanceled) return;

                        JToken info = result["<27400>"];

                        // Operators, groups and roles go into the cache first, because the role
                        // permissions and the avatar below are read back from that cache.
                        List<OperatorItem> dummyOperators = JsonConvert.DeserializeObject<List<OperatorItem>>(info["<39018>"].ToString());
                        OperatorCacheManager.AddListToCache<OperatorItem>(dummyOperators);
                        List<OperatorGroupItem> groups = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(info["<22064>"].ToString());
                        OperatorCacheManager.AddListToCache<OperatorGroupItem>(groups);
                        List<RoleItem> roles = JsonConvert.DeserializeObject<List<RoleItem>>(info["<182364>"].ToString());
                        OperatorCacheManager.AddListToCache<RoleItem>(roles);

                        Config.UpdateURL = updateUrl;
                        // OperatorID is replaced with the server's value, so it can differ from
                        // the operatorid the page submitted.
                        Config.OperatorID = CheckData.Check_Long(info["<35770>"]);
                        Config.GroupID = CheckData.Check_Long(info["<37954>"]);
                        Config.RoleID = CheckData.Check_Long(info["<373894>"]);

                        // Permissions are copied only when a role with this id is in the cache. If
                        // it is not, the earlier Config permission values stay.
                        RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("<11936>" + Config.RoleID, "");
                        if (role != null)
                        {
                            Config.Permission = role.permission;
                            Config.GZHPermission = role.permission1;
                            Config.XCXPermission = role.permission2;
                            Config.WBPermission = role.permission4;
                        }

                        Config.SID = CheckData.Check_Long(info["<58724>"]);
                        Config.HistoryPWD = CheckData.Check_String(info["<373910>"]);
                        Config.ClientPWD = CheckData.Check_String(info["<373922>"]);
                        Config.AccountPermission = CheckData.Check_Long(info["<373944>"]);
                        Config.LoginStatus = CheckData.Check_Int(data["status"]);
                        Config.LoginTicks = CheckData.Check_Long(info["<373982>"]);
                        Config.MsgTicks = CheckData.Check_Long(info["<374006>"]);
                        Config.TrackTicks = CheckData.Check_Long(info["<374026>"]);
                        Config.ServerStart = new DateTime(CheckData.Check_Long(info["<374050>"]));
                        Config.Avatar = OperatorCacheManager.GetCacheModel<OperatorItem>("<22430>" + Config.OperatorID, "").avatar;
                        Config.CustomerVisibleFields = CheckData.Check_String(info["<119812>"]);
                        Config.CustomerFieldsName = CheckData.Check_String(info["<119858>"]);
                        Config.RobotID = CheckData.Check_String(info["<39058>"]);
                        Config.RobotName = CheckData.Check_String(info["<39076>"]);
                        Config.RobotSignature = CheckData.Check_String(info["<39098>"]);
                        Config.RobotAvatar = CheckData.Check_String(info["<187056>"]);
                        Config.MPHost = CheckData.Check_String(info["<198358>"]);
                        Config.WeChatHost = CheckData.Check_String(info["<374076>"]);
                        Config.WeChatMode = CheckData.Check_Int(info["<374100>"]);
                        Config.TelsaRenBind = CheckData.Check_Int(info["<374124>"]) == 1;
                        Config.WeiboHost = CheckData.Check_String(info["<374146>"]);
                        Config.IPlatformHost = CheckData.Check_String(info["<374168>"]);
                        Config.IPlatformModule = CheckData.Check_Long(info["<374198>"]);
                        Config.SMSHost = CheckData.Check_String(info["<374232>"]);
                        Config.QYHost = CheckData.Check_String(info["<374250>"]);
                        Config.BCPHost = CheckData.Check_String(info["<374266>"]);
                        Config.DYHost = CheckData.Check_String(info["<374284>"]);
                        Config.APPKFHost = CheckData.Check_String(info["<374300>"]);
                        Config.SensEnable = CheckData.Check_Int(info["<374322>"]);
                        Config.SensWords = CheckData.Check_String(info["<374346>"]);
                        Config.SensAttEnable = CheckData.Check_Int(info["<374368>"]);
                        Config.SensAttWords = CheckData.Check_String(info["<374398>"]);
                        Config.SensAttColor = CheckData.Check_String(info["<374426>"]);
                        Config.SensAttGroup = CheckData.Check_Int(info["<374454>"]);
                        Config.SensAttOperator = CheckData.Check_Int(info["<374482>"]);
                        Config.SensAttCurrent = CheckData.Check_Int(info["<374516>"]);
                        Config.DataAccessAppID = CheckData.Check_String(info["<198412>"]);
                        Config.DataAccessAppSecret = CheckData.Check_String(info["<198446>"]);
                        Config.DataAccessTokenURL = CheckData.Check_String(info["<198488>"]);
                        Config.DataAccessCardPushURL = CheckData.Check_String(info["<198528>"]);
                        Config.DataAccessOrderGetURL = CheckData.Check_String(info["<198574>"]);
                        Config.DataAccessWorkOrderPushURL = CheckData.Check_String(info["<198620>"]);
                        Config.SetChatType(CheckData.Check_String(info["<123420>"]), CheckData.Check_String(info["<123448>"]), CheckData.Check_String(info["<123476>"]));
                        Config.ShieldTencent = CheckData.Check_Int(info["<374548>"]);

                        // The three invite settings are written only when the reply contains the
                        // first key. Otherwise they keep their earlier values.
                        if (info["<156122>"] != null)
                        {
                            Config.MInviteEnable = CheckData.Check_Int(info["<156122>"]);
                            Config.MIRefusedForbid = CheckData.Check_Int(info["<156152>"]);
                            Config.MIRefusedDelay = CheckData.Check_Int(info["<156186>"]);
                        }

                        // The settings are saved for the server-confirmed operator id. The pwd
                        // stored here is ClientPWD from the reply, not the submitted password, and
                        // it is what LoadAccountList offers the next time.
                        SettingData settingData = new SettingData(Config.AccountID, Config.OperatorID);
                        Dictionary<string, object> settings = new Dictionary<string, object>();
                        settings.Add("operatorid", Config.OperatorID);
                        settings.Add("operatorname", Config.OperatorName);
                        settings.Add("status", Config.LoginStatus);
                        settings.Add("remeberpassword", CheckData.Check_Bool(data["remeberpassword"]));
                        settings.Add("pwd", Config.ClientPWD);
                        settings.Add("autologin", CheckData.Check_Bool(data["autologin"]));
                        settingData.UpdateSettings(settings);

                        // The saved item is read back so that Config.UserSetting matches what was
                        // just stored.
                        Config.UserSetting = settingData.GetSettingItem();
                        Config.SettingManage = settingData;
                        success = true;
                    }

                    // Results are posted only while the form still has a handle and is not
                    // disposed. After a successful login, Config has already been filled even if
                    // the form is gone.
                    if (IsHandleCreated && !IsDisposed)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            // A cancel that arrives while this callback waits in the queue still
                            // stops both the close and the error tip.
                            if (loginCanceled) return;

                            if (success)
                            {
                                // Setting DialogResult closes the form when it is shown modally
                                // and returns OK to its caller.
                                DialogResult = DialogResult.OK;
                                return;
                            }

                            // Known error codes map to their own tips, and any other code gets the
                            // unknown-error tip. The mapping runs on the UI thread just before the
                            // tip is shown.
                            if (string.Compare(error.code, "<373804>") == 0)
                                tip = ErrorTips.NetworkError();
                            else if (string.Compare(error.code, "<373828>") == 0)
                                tip = ErrorTips.DataError();
                            else if (string.Compare(error.code, "<374670>") == 0 || string.Compare(error.code, "<374696>") == 0)
                                tip = ErrorTips.LoginError1();
                            else if (string.Compare(error.code, "<148402>") == 0)
                                tip = ErrorTips.ServerError();
                            else if (string.Compare(error.code, "<23468>") == 0)
                                tip = ErrorTips.LoginError2();
                            else if (string.Compare(error.code, "<374728>") == 0)
                                tip = ErrorTips.LoginError3();
                            else if (string.Compare(msg, "<374760>") == 0)
                                tip = ErrorTips.LoginError4();
                            else if (string.Compare(error.code, "<374792>") == 0)
                                tip = ErrorTips.LoginError5();
                            else if (string.Compare(error.code, "<374834>") == 0 || string.Compare(error.code, "<374868>") == 0)
                                tip = ErrorTips.LoginError6();
                            else if (string.Compare(error.code, "<374908>") == 0)
                                tip = ErrorTips.LoginError7();
                            else if (string.Compare(error.code, "<374952>") == 0)
                                tip = ErrorTips.LoginError8();
                            else if (string.Compare(error.code, "<374988>") == 0)
                                tip = ErrorTips.LoginError9();
                            else
                                tip = ErrorTips.UnknownError();

                            error.tip = tip;
                            ExecuteJavascript("ShowErrorTip(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions whose message contains this marker produce the login exception
                    // message on the page. Every other exception shows the unknown-error tip.
                    if (ex.Message.IndexOf("<374578>") > -1)
                    {
                        // The marker branch checks only the handle state, not loginCanceled, so
                        // this tip appears even after a cancel.
                        if (!IsHandleCreated || IsDisposed) return;
                        BeginInvoke(new Action(() =>
                        {
                            error.code = "<374632>";
                            error.tip = ErrorTips.LoginException();
                            ExecuteJavascript("ShowErrorTip(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                        }));
                    }
                    else if (IsHandleCreated && !IsDisposed)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            if (loginCanceled) return;
                            error.tip = ErrorTips.UnknownError();
                            ExecuteJavascript("ShowErrorTip(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                        }));
                    }
                    // The exception is logged in both branches, even when the form is gone and no
                    // tip is posted.
                    LogHelper.Log("<374598>" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Only sets the flag. A request already in flight completes, and its result is dropped at
        /// the next loginCanceled check.
        /// </summary>
        public void CancelLogin()
        {
            loginCanceled = true;
        }

        /// <summary>
        /// Deletes the account's cache folder recursively on a thread-pool thread. A missing folder
        /// does nothing, and an IO failure is only logged.
        /// </summary>
        public void DeleteAccount(long accountid)
        {
            new Action(() =>
            {
                try
                {
                    string accountdir = Path.Combine(Config.CacheDir, accountid.ToString());
                    if (Directory.Exists(accountdir))
                    {
                        Directory.Delete(accountdir, true);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("<375018>" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }

    public partial class frmLogin
    {
        /// <summary>
        /// Written by CancelLogin and Login and read on the worker thread and in the UI callbacks.
        /// </summary>
        bool loginCanceled = false;

        /// <summary>
        /// Shared between LoadAccountList and Login. It may hold the last account loaded rather
        /// than the one being logged in.
        /// </summary>
        SettingItem settingItem;
    }
}
