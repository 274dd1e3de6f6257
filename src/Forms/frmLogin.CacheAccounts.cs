/*
 * Drives the login window: it fills the login page with cached accounts and proxy settings, and it
 * runs the login request behind the page's login action. After the page finishes loading,
 * LoadCacheAccounts reads up to ten cached accounts on a worker thread and passes them to the
 * page's loadCache script. Login resolves the data server (fixed profile address, cached DSItem or
 * the dispatch service), posts the credentials, and copies the reply into the static Config. It
 * then reports back through init_chat or closes the form with DialogResult.OK. The settingItem
 * field, the loginCanceled flag and the per-account loginErrorCounts are shared between these
 * methods and the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Chromium.Event;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Chromium.Remote;
using WCClient.Code;
using WCClient.Code.Data;

namespace WCClient.Forms
{
    public partial class frmLogin : Net.HtmlUI.Formium
    {
        #region Event
        /// <summary>
        /// Raised by the browser when a load ends; each such event starts another LoadCacheAccounts
        /// run.
        /// </summary>
        private void Browser_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            // Delegate BeginInvoke runs LoadCacheAccounts on a thread-pool thread, so reading the
            // cached settings does not block the browser callback.
            new Action(this.LoadCacheAccounts).BeginInvoke(null, null);
        }

        /// <summary>
        /// Replaces the logo splash image that InitializeComponent sets with one chosen from the
        /// saved language setting.
        /// </summary>
        private void frmLogin_Load(object sender, EventArgs e)
        {
            // The comparisons are exact and case-sensitive, so "zh-TW" maps to Language_CN,
            // "en-US" maps to Language_EN, and any other value, including an empty one, keeps the
            // logo.
            if (string.Compare(Properties.Settings.Default.Language, "zh-TW") == 0)
            {
                this.SplashImage = Properties.Resources.Language_CN;
            }
            else if (string.Compare(Properties.Settings.Default.Language, "en-US") == 0)
            {
                this.SplashImage = Properties.Resources.Language_EN;
            }
            else
            {
                this.SplashImage = Properties.Resources.logo;
            }
        }

        /// <summary>
        /// Runs off the UI thread and builds one JSON object with an "accounts" array plus the
        /// proxy settings, then hands it to the page's loadCache function on the UI thread.
        /// </summary>
        private void LoadCacheAccounts()
        {
            try
            {
                JObject cache = new JObject();
                JArray accounts = new JArray();
                // Each cached account ID yields at most one entry, built from that account's first
                // cached operator.
                List<long> cacheAccounts = Config.GetCacheAccounts();
                int count = 0;
                foreach (long accountId in cacheAccounts)
                {
                    // The counter goes up before the limit check and before the skips below, so at
                    // most ten IDs are examined. With twelve IDs where the first two have no
                    // operators, only eight entries reach the page.
                    count++;
                    if (count > 10)
                    {
                        break;
                    }
                    // Accounts with no cached operator, or whose settings cannot be read, are
                    // skipped without an entry.
                    List<long> operators = Config.GetCacheOperators(accountId);
                    if (operators.Count <= 0)
                    {
                        continue;
                    }
                    // Writes the shared settingItem field, which Login also reads and overwrites.
                    // The value left here is whatever the last examined account produced.
                    settingItem = new SettingData(accountId, operators[0]).GetSettingItem();
                    if (settingItem == null)
                    {
                        continue;
                    }
                    JObject account = new JObject();
                    // The page receives the stored password value exactly as the settings hold it.
                    // Login later compares the value sent back against the same stored field.
                    account.Add("accountid", accountId);
                    account.Add("operatorid", operators[0]);
                    account.Add("operatorname", settingItem.OperatorName);
                    account.Add("password", settingItem.Password);
                    account.Add("loginstatus", settingItem.LoginStatus);
                    account.Add("remember", settingItem.RemeberPassword);
                    account.Add("autologin", settingItem.AutoLogin);
                    accounts.Add(account);
                }
                cache.Add("accounts", accounts);
                // Proxy settings are sent even when the accounts array is empty, so the page
                // always receives the proxy fields.
                cache.Add("useproxy", Properties.Settings.Default.UseProxy);
                cache.Add("proxyaddress", Properties.Settings.Default.ProxyAddress);
                cache.Add("proxyport", Properties.Settings.Default.ProxyPort);
                cache.Add("proxyusername", Properties.Settings.Default.ProxyUsername);
                cache.Add("proxypassword", Properties.Settings.Default.ProxyPassword);
                // ExecuteJavascript has to run on the UI thread, so the call is marshalled with
                // the form's BeginInvoke.
                this.BeginInvoke(new Action(delegate
                {
                    ExecuteJavascript("loadCache(" + JsonConvert.SerializeObject(cache, Formatting.None) + ");");
                }));
            }
            catch (Exception ex)
            {
                // On any failure the page gets no loadCache call at all; the exception is only
                // logged.
                LogHelper.Log("LoadCacheAccounts: " + ex.ToString());
            }
        }
        #endregion

        #region Api
        /// <summary>
        /// Called by the page with the login form data. The window and verify checks run
        /// synchronously; the network work runs on a thread-pool thread, and its result is
        /// marshalled back to the UI thread.
        /// </summary>
        public void Login(JObject data)
        {
            // Clears any earlier cancel so that this attempt's checkpoints see a fresh state.
            loginCanceled = false;
            Config.AccountID = CheckData.Check_Long(data["accountid"]);
            Config.OperatorID = CheckData.Check_Long(data["operatorid"]);
            Config.OperatorName = data["operatorname"].ToString().Trim();
            ErrorCodeItem error = new ErrorCodeItem();
            // Looks for an open top-level window whose title matches the main window format for
            // this account and operator. If one exists, the page shows the already-opened tip and
            // no request is made.
            int handle = WinAPI.FindWindow(null, string.Format(MainLang.WindowTitleFormat, ClientProfile.AppTitle, Config.AccountID, Config.OperatorName));
            if (handle != 0)
            {
                error.tip = string.Format(MainLang.AlreadyOpenedTip, Config.OperatorName);
                ExecuteJavascript("$('#qr_container').show();init_chat(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
                return;
            }

            // Once a failed-password or verify-code count is stored for the account, a submission
            // with verify 0 opens the verify dialog instead. The data sent back to the page
            // carries the current ServerURL.
            if (loginErrorCounts.ContainsKey(Config.AccountID) && CheckData.Check_Int(data["verify"]) == 0)
            {
                data["serverurl"] = Config.ServerURL;
                ExecuteJavascript("showVerify(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                return;
            }

            // Every outcome of this background action reaches the page through init_chat or the
            // form's DialogResult; nothing is returned to the caller.
            new Action(delegate
            {
                string ret = string.Empty;
                string tip = string.Empty;
                bool success = false;
                try
                {
                    #region Check data validity
                    // Only refreshes settingItem when an operator ID was supplied. Otherwise the
                    // value left by LoadCacheAccounts or an earlier login is used.
                    if (Config.OperatorID > 0L)
                    {
                        settingItem = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    }
                    // If the submitted password equals the stored one, for example the value
                    // LoadCacheAccounts sent to the page, it is used unchanged. Any other input is
                    // passed through Encrypt32Bit first.
                    if (settingItem != null && string.Compare(settingItem.Password, data["password"].ToString()) == 0)
                    {
                        Config.LoginPwd = settingItem.Password;
                    }
                    else
                    {
                        Config.LoginPwd = Encryption.Encrypt32Bit(data["password"].ToString());
                    }
                    Config.SetProxy();
                    #endregion

                    #region Data server
                    ret = string.Empty;
                    JObject jsonData = null;
                    string code = string.Empty;
                    string host = string.Empty;
                    string clientHost = string.Empty;
                    string updateUrl = string.Empty;
                    DSItem dsconfig = null;
                    DSData dsData = new DSData();
                    bool ssl = false;
                    // A configured ServerAddress takes priority and bypasses the dispatch lookup
                    // entirely, which leaves dsconfig null.
                    if (!string.IsNullOrEmpty(ClientProfile.ServerAddress))
                    {
                        host = ClientProfile.ServerAddress;
                        ssl = CheckData.Check_Int(ClientProfile.ServerSsl) == 1;
                    }
                    else
                    {
                        // A cached DSItem for this account is used as is; the dispatch host is
                        // queried only when none exists.
                        dsconfig = dsData.GetDSItem(Config.AccountID);
                        if (dsconfig == null)
                        {
                            string url = ClientProfile.DispatchHost + "/clientapi/dsconfig.ashx";
                            // These three account IDs are sent to the dsconfig_test endpoint
                            // instead of dsconfig.
                            if (Config.AccountID == 100000L || Config.AccountID == 100162L || Config.AccountID == 100005L)
                            {
                                url = ClientProfile.DispatchHost + "/clientapi/dsconfig_test.ashx";
                            }
                            // The name and client ID are URL-encoded, and the current tick count
                            // is appended so each request URL is unique.
                            url = string.Concat(url, "?name=", HttpUtility.UrlEncode(Config.OperatorName), "&cid=", HttpUtility.UrlEncode(Config.ClientID), "&aid=", Config.AccountID, "&t=", DateTime.Now.Ticks);
                            ret = RequestCommon.HttpGetData(url, "utf-8", (Dictionary<string, string>)null);
                            // An empty reply or the literal "0" counts as a network error; the raw
                            // reply is sent to the page as the error code.
                            if (string.IsNullOrEmpty(ret) || string.Compare("0", ret) == 0)
                            {
                                LogHelper.Log("Login: " + ret);
                                this.BeginInvoke(new Action(delegate
                                {
                                    error.code = ret;
                                    error.tip = LoginLang.NetworkError;
                                    ExecuteJavascript("$('#qr_container').show();init_chat(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
                                }));
                                return;
                            }

                            // Malformed JSON that is not an object, or a truthy "error" field,
                            // ends the attempt with the login service error tip.
                            jsonData = JsonConvert.DeserializeObject(ret) as JObject;
                            if (jsonData == null || CheckData.Check_Bool(jsonData["error"]))
                            {
                                LogHelper.Log("Login: " + ret);
                                this.BeginInvoke(new Action(delegate
                                {
                                    error.code = ret;
                                    error.tip = LoginLang.LoginServiceError;
                                    ExecuteJavascript("$('#qr_container').show();init_chat(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
                                }));
                                return;
                            }

                            // Builds the server record from the reply's data object and saves it
                            // through DSData, so the next login for this account skips the
                            // dispatch call.
                            dsconfig = new DSItem();
                            dsconfig.accountid = CheckData.Check_Int(jsonData["data"]["aid"]);
                            dsconfig.host = CheckData.Check_String(jsonData["data"]["dshost"]);
                            dsconfig.clienthost = CheckData.Check_String(jsonData["data"]["clienthost"]);
                            dsconfig.updateurl = CheckData.Check_String(jsonData["data"]["updateurl"]);
                            dsconfig.statichost = CheckData.Check_String(jsonData["data"]["statichost"]);
                            dsconfig.ssl = CheckData.Check_Int(jsonData["data"]["ssl"]);
                            new DSData().AddDSItem(dsconfig);
                        }
                    }

                    // When dsconfig is null, host and ssl come from the profile, while clientHost
                    // and updateUrl stay empty.
                    if (dsconfig != null)
                    {
                        host = dsconfig.host;
                        clientHost = dsconfig.clienthost;
                        updateUrl = dsconfig.updateurl;
                        ssl = dsconfig.ssl == 1;
                    }

                    Config.WebURL = "http" + (ssl ? "s" : "") + "://" + host + "/";
                    Config.ServerURL = "http" + (ssl ? "s" : "") + "://" + (string.IsNullOrEmpty(clientHost) ? host : clientHost) + "/";
                    // StaticHost falls back to the data server host when no static host was
                    // provided.
                    if (dsconfig != null && !string.IsNullOrEmpty(dsconfig.statichost))
                    {
                        Config.StaticHost = dsconfig.statichost;
                    }
                    else
                    {
                        Config.StaticHost = host;
                    }
                    #endregion

                    #region Login request
                    HttpHelper http = new HttpHelper();
                    http.PostMode = 2;
                    http.HandleCookies = false;
                    http.KeepAlive = true;
                    http.Timeout = 60;
                    http.AddPostKey("action", "login");
                    http.AddPostKey("uname", Config.OperatorName);
                    http.AddPostKey("upwd", Config.LoginPwd);
                    http.AddPostKey("mac", SystemInfo.GetMacAddress());
                    http.AddPostKey("cid", Config.ClientID);
                    // Version dots are stripped, so "1.2.3" is sent as "123".
                    http.AddPostKey("ver", Config.AppVersion.Replace(".", ""));
                    http.AddPostKey("code", "");
                    http.AddPostKey("status", data["loginstatus"].ToString());
                    http.AddPostKey("gzip", "1");
                    // The account ID goes in the query string and the credentials go in the form
                    // body.
                    ret = http.GetUrl(Config.ServerURL + "login.ashx?aid=" + Config.AccountID);
                    // The reply is gunzipped before parsing. A reply that parses to something
                    // other than an object leaves jsonData null and is reported as code 102,
                    // provided http.Error is not set.
                    jsonData = JsonConvert.DeserializeObject(GZipUtil.DecompressString(ret)) as JObject;
                    // Cancelling does not abort the request; the reply is discarded at this and
                    // the later checkpoints.
                    if (loginCanceled)
                    {
                        return;
                    }

                    success = false;
                    code = string.Empty;
                    tip = string.Empty;
                    // Transport errors take precedence over parsing, so they are reported as 101
                    // even when jsonData is also null.
                    if (http.Error)
                    {
                        LogHelper.Log("Login http error: " + http.ErrorMsg);
                        // The saved server record is deleted only if it is more than five minutes
                        // old, so the next attempt queries the dispatch service again.
                        // Profile-configured servers have no record to delete.
                        if (dsconfig != null && dsconfig.createtime.AddMinutes(5d) < DateTime.Now)
                        {
                            dsData.RemoveDSFile();
                        }
                        error.code = "101";
                    }
                    else if (jsonData == null)
                    {
                        error.code = "102";
                    }
                    else if (CheckData.Check_Bool(jsonData["error"]))
                    {
                        // The server's code is interpreted on the UI thread below. "msg" is kept
                        // in error.other, which codes 206 and 207 read as a failure count.
                        code = jsonData["code"].ToString();
                        error.code = code;
                        error.other = CheckData.Check_String(jsonData["msg"]);
                        LogHelper.Log("Login failed: " + code);
                        if (loginCanceled)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Last checkpoint before Config and the operator caches are written. A
                        // cancel after this point still lets the writes finish, and only the UI
                        // callback ignores the result.
                        if (loginCanceled)
                        {
                            return;
                        }

                        // Operators, groups and roles are cached first, because the role
                        // permission lookup and the avatar lookup below read from that cache.
                        List<OperatorItem> arrDummyList = JsonConvert.DeserializeObject<List<OperatorItem>>(jsonData["data"]["dummyoperators"].ToString());
                        OperatorCacheManager.AddListToCache<OperatorItem>(arrDummyList);
                        List<OperatorGroupItem> arrGroupList = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(jsonData["data"]["groups"].ToString());
                        OperatorCacheManager.AddListToCache<OperatorGroupItem>(arrGroupList);
                        List<RoleItem> arrRoleList = JsonConvert.DeserializeObject<List<RoleItem>>(jsonData["data"]["arr_roles"].ToString());
                        OperatorCacheManager.AddListToCache<RoleItem>(arrRoleList);

                        Config.UpdateURL = updateUrl;
                        // Replaces the operator ID from the form with the one the server returned,
                        // so the settings saved below are keyed by the server's value.
                        Config.OperatorID = CheckData.Check_Long(jsonData["data"]["oid"]);
                        Config.GroupID = CheckData.Check_Long(jsonData["data"]["groupid"]);
                        Config.RoleID = CheckData.Check_Long(jsonData["data"]["roleid"]);
                        // Permissions are copied only when the role is found in the cache;
                        // otherwise the Config permission values are left as they were.
                        RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("role_" + Config.RoleID, "");
                        if (role != null)
                        {
                            Config.Permission = role.permission;
                            Config.GZHPermission = role.permission1;
                            Config.XCXPermission = role.permission2;
                            Config.WBPermission = role.permission4;
                        }

                        Config.SID = CheckData.Check_Long(jsonData["data"]["sid"]);
                        Config.HistoryPWD = CheckData.Check_String(jsonData["data"]["histpwd"]);
                        Config.ClientPWD = CheckData.Check_String(jsonData["data"]["clientpwd"]);
                        Config.AccountPermission = CheckData.Check_Long(jsonData["data"]["accountpermission"]);
                        Config.LoginStatus = CheckData.Check_Int(data["loginstatus"]);
                        Config.LoginTicks = CheckData.Check_Long(jsonData["data"]["loginticks"]);
                        Config.MsgTicks = CheckData.Check_Long(jsonData["data"]["msgticks"]);
                        Config.TrackTicks = CheckData.Check_Long(jsonData["data"]["trackticks"]);
                        Config.ServerStart = new DateTime(CheckData.Check_Long(jsonData["data"]["serverstart"]));
                        Config.Avatar = OperatorCacheManager.GetCacheModel<OperatorItem>("operator_" + Config.OperatorID, "").avatar;
                        Config.CustomerVisibleFields = CheckData.Check_String(jsonData["data"]["customervisiblefields"]);
                        Config.CustomerFieldsName = CheckData.Check_String(jsonData["data"]["customerfieldsname"]);
                        Config.RobotID = CheckData.Check_String(jsonData["data"]["robotid"]);
                        Config.RobotName = CheckData.Check_String(jsonData["data"]["robotname"]);
                        Config.RobotSignature = CheckData.Check_String(jsonData["data"]["robotsignature"]);
                        Config.RobotAvatar = CheckData.Check_String(jsonData["data"]["robotavatar"]);
                        Config.MPHost = CheckData.Check_String(jsonData["data"]["mphost"]);
                        Config.WeChatHost = CheckData.Check_String(jsonData["data"]["wechathost"]);
                        Config.WeChatMode = CheckData.Check_Int(jsonData["data"]["wechatmode"]);
                        Config.TelsaRenBind = CheckData.Check_Int(jsonData["data"]["miyunbind"]) == 1;
                        Config.WeiboHost = CheckData.Check_String(jsonData["data"]["weibohost"]);
                        Config.IPlatformHost = CheckData.Check_String(jsonData["data"]["iphost"]);
                        Config.IPlatformModule = CheckData.Check_Long(jsonData["data"]["iplatformmodule"]);
                        Config.SMSHost = CheckData.Check_String(jsonData["data"]["smshost"]);
                        Config.QYHost = CheckData.Check_String(jsonData["data"]["qyhost"]);
                        Config.BCPHost = CheckData.Check_String(jsonData["data"]["bcphost"]);
                        Config.DYHost = CheckData.Check_String(jsonData["data"]["dyhost"]);
                        Config.APPKFHost = CheckData.Check_String(jsonData["data"]["appkf_host"]);
                        Config.WXKFHost = CheckData.Check_String(jsonData["data"]["wxkf_host"]);
                        Config.SensEnable = CheckData.Check_Int(jsonData["data"]["sens_enable"]);
                        Config.SensWords = CheckData.Check_String(jsonData["data"]["sens_words"]);
                        Config.SensAttEnable = CheckData.Check_Int(jsonData["data"]["sens_att_enable"]);
                        Config.SensAttWords = CheckData.Check_String(jsonData["data"]["att_words"]);
                        Config.SensAttColor = CheckData.Check_String(jsonData["data"]["sens_att_color"]);
                        Config.SensAttGroup = CheckData.Check_Int(jsonData["data"]["sens_att_group"]);
                        Config.SensAttOperator = CheckData.Check_Int(jsonData["data"]["sens_att_operator"]);
                        Config.SensAttCurrent = CheckData.Check_Int(jsonData["data"]["sens_att_current"]);
                        Config.DataAccessAppID = CheckData.Check_String(jsonData["data"]["dataaccessappid"]);
                        Config.DataAccessAppSecret = CheckData.Check_String(jsonData["data"]["dataaccessappsecret"]);
                        Config.DataAccessTokenURL = CheckData.Check_String(jsonData["data"]["dataaccesstokenurl"]);
                        Config.DataAccessCardPushURL = CheckData.Check_String(jsonData["data"]["dataaccesscardpushurl"]);
                        Config.DataAccessOrderGetURL = CheckData.Check_String(jsonData["data"]["dataaccessordergeturl"]);
                        Config.DataAccessWorkOrderPushURL = CheckData.Check_String(jsonData["data"]["dataaccessworkorderpushurl"]);
                        Config.SetChatType(CheckData.Check_String(jsonData["data"]["chattype"]), CheckData.Check_String(jsonData["data"]["chatsubtype"]), CheckData.Check_String(jsonData["data"]["chatmode"]));
                        Config.ShieldTencent = CheckData.Check_Int(jsonData["data"]["shieldtencent"]);
                        // The three invite settings are updated only when "minviteenable" is
                        // present in the reply; otherwise the earlier values remain.
                        if (jsonData["data"]["minviteenable"] != null)
                        {
                            Config.MInviteEnable = CheckData.Check_Int(jsonData["data"]["minviteenable"]);
                            Config.MIRefusedForbid = CheckData.Check_Int(jsonData["data"]["mirefusedforbid"]);
                            Config.MIRefusedDelay = CheckData.Check_Int(jsonData["data"]["mirefuseddelay"]);
                        }

                        // Saves this login's choices under the account and operator, then keeps
                        // the reloaded setting item and the SettingData instance in Config for
                        // later use.
                        SettingData settingData = new SettingData(Config.AccountID, Config.OperatorID);
                        Dictionary<string, object> settings = new Dictionary<string, object>();
                        settings.Add("operatorid", Config.OperatorID);
                        settings.Add("operatorname", Config.OperatorName);
                        settings.Add("loginstatus", Config.LoginStatus);
                        settings.Add("remember", CheckData.Check_Bool(data["remember"]));
                        // The value stored as the password is the server's clientpwd, not the
                        // value sent as upwd. This stored value is what LoadCacheAccounts later
                        // offers to the page.
                        settings.Add("password", Config.ClientPWD);
                        settings.Add("autologin", CheckData.Check_Bool(data["autologin"]));
                        settingData.UpdateSettings(settings);
                        Config.UserSetting = settingData.GetSettingItem();
                        Config.SettingManage = settingData;
                        success = true;
                    }
                    #endregion

                    #region Complete
                    // Control.BeginInvoke needs a live window handle, so a closed or disposed form
                    // ends the attempt silently.
                    if (!this.IsHandleCreated || this.IsDisposed)
                    {
                        return;
                    }

                    this.BeginInvoke(new Action(delegate
                    {
                        // A cancel that arrives while this callback is queued still wins over a
                        // successful result.
                        if (loginCanceled)
                        {
                            return;
                        }

                        if (success)
                        {
                            // Setting DialogResult closes the form when it is shown modally, which
                            // lets the caller continue with Config filled in.
                            this.DialogResult = DialogResult.OK;
                            return;
                        }

                        // Maps the local codes 101/102 and the server codes 201–213 to tips; any
                        // other code, including an empty one, gets the unknown error tip.
                        if (string.Compare(error.code, "101") == 0)
                        {
                            tip = LoginLang.NetworkError;
                        }
                        else if (string.Compare(error.code, "102") == 0)
                        {
                            tip = LoginLang.InvalidResponse;
                        }
                        else if (string.Compare(error.code, "201") == 0 || string.Compare(error.code, "202") == 0)
                        {
                            tip = LoginLang.AccountNotFound;
                        }
                        else if (string.Compare(error.code, "203") == 0)
                        {
                            tip = LoginLang.LoginServiceError;
                        }
                        else if (string.Compare(error.code, "204") == 0)
                        {
                            tip = LoginLang.AccountExpired;
                        }
                        else if (string.Compare(error.code, "205") == 0)
                        {
                            tip = LoginLang.AccountLocked;
                        }
                        else if (string.Compare(error.code, "206") == 0)
                        {
                            tip = LoginLang.PasswordError;
                            // A positive failure count from the server is recorded for the
                            // account, which makes the next submission go through the verify
                            // dialog. Counts of three or more switch to the limit tip, for example
                            // "3" formats PasswordErrorLimit with 3.
                            if (CheckData.Check_Int(error.other) > 0)
                            {
                                loginErrorCounts[Config.AccountID] = CheckData.Check_Int(error.other);
                                if (loginErrorCounts[Config.AccountID] >= 3)
                                {
                                    tip = string.Format(LoginLang.PasswordErrorLimit, loginErrorCounts[Config.AccountID]);
                                }
                            }
                        }
                        else if (string.Compare(error.code, "207") == 0)
                        {
                            // Like 206, a positive count is stored, but the tip always stays the
                            // verify-code error.
                            if (CheckData.Check_Int(error.other) > 0)
                            {
                                loginErrorCounts[Config.AccountID] = CheckData.Check_Int(error.other);
                            }
                            tip = LoginLang.VerifyCodeError;
                        }
                        else if (string.Compare(error.code, "208") == 0 || string.Compare(error.code, "209") == 0)
                        {
                            tip = LoginLang.OperatorDisabled;
                        }
                        else if (string.Compare(error.code, "210") == 0)
                        {
                            tip = LoginLang.IPRestricted;
                        }
                        else if (string.Compare(error.code, "211") == 0)
                        {
                            tip = LoginLang.MachineRestricted;
                        }
                        else if (string.Compare(error.code, "212") == 0)
                        {
                            tip = LoginLang.VersionExpired;
                        }
                        else if (string.Compare(error.code, "213") == 0)
                        {
                            tip = LoginLang.OperatorLimit;
                        }
                        else
                        {
                            tip = LoginLang.UnknownError;
                        }

                        error.tip = tip;
                        ExecuteJavascript("$('#qr_container').show();init_chat(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
                    }));
                    #endregion
                }
                catch (Exception ex)
                {
                    // Exceptions with this message reach the page as code 103 with the login
                    // exception tip. All others reach it as code 103 with the unknown error tip.
                    if (ex.Message.IndexOf("no message available") > -1)
                    {
                        // When the form is already gone, this return leaves the catch block before
                        // the log call below runs.
                        if (!this.IsHandleCreated || this.IsDisposed)
                        {
                            return;
                        }
                        this.BeginInvoke(new Action(delegate
                        {
                            error.code = "103";
                            error.tip = LoginLang.LoginException;
                            ExecuteJavascript("$('#qr_container').show();init_chat(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
                        }));
                    }
                    else if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(delegate
                        {
                            error.code = "103";
                            error.tip = LoginLang.UnknownError;
                            ExecuteJavascript("$('#qr_container').show();init_chat(" + JsonConvert.SerializeObject(error, Formatting.None) + ");");
                        }));
                    }

                    // Reached for both branches whenever the first branch did not return early.
                    LogHelper.Log("Login exception: " + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        #region Login
        /// <summary>
        /// Only sets the flag that Login checks; a request already in flight still completes.
        /// </summary>
        public void CancelLogin()
        {
            this.loginCanceled = true;
        }
        #endregion

        #region DeleteAccount
        /// <summary>
        /// Removes an account's cache directory recursively on a thread-pool thread. Failures such
        /// as a locked file are logged and not reported to the page.
        /// </summary>
        public void DeleteAccount(long accountid)
        {
            new Action(delegate
            {
                try
                {
                    // The directory name is the account ID in decimal, for example 100123 maps to
                    // CacheDir\100123.
                    string strAccountDir = Path.Combine(Config.CacheDir, accountid.ToString());
                    if (Directory.Exists(strAccountDir))
                    {
                        Directory.Delete(strAccountDir, true);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DeleteAccount: " + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
        #endregion

        #endregion

        #region Designer
        /// <summary> 
        /// 清理所有正在使用的资源。 
        /// </summary> 
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param> 
        protected override void Dispose(bool disposing)
        {
            // Releases the components container only on an explicit dispose, then lets the base
            // form release its own resources.
            if(disposing && (components != null)) 
            {  
                components.Dispose();  
            }  
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the fixed 364×452 client size, centres the form on screen, uses the logo as the
        /// default splash image and wires the Load handler that swaps it by language.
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
            this.Name = "frmlogin";
            this.SplashImage = Properties.Resources.logo;
            this.SplashImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmlogin";
            this.Load += new System.EventHandler(this.frmLogin_Load);
            this.ResumeLayout(false);
        }
        #endregion Designer
    }
}
