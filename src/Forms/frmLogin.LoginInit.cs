/*
 * Runs the login window. When the embedded page finishes loading, a background task gathers up to
 * ten cached accounts and the proxy settings into one JSON object and passes it to page script.
 * Login first looks for an open window titled with the same account and operator. It then resolves
 * the server host from application info, a cached DSItem or a lookup request, posts the
 * credentials, and on success fills the static Config before closing the dialog with OK. Failures
 * become error codes mapped to tips and sent back to the page on the UI thread, while CancelLogin
 * sets a flag that makes a late response be dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Web;
using System.Windows.Forms;
using Chromium.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using P = WCClient.Properties;
using ErrorTips = sBQHnXKSIRSJgDrdhK.dPbrJNHw8oggVHnSdp;


namespace WCClient.Forms
{
    public partial class frmLogin : Formium
    {
        #region 全局

        private IContainer components = null;

        /// <summary>
        /// 是否已取消登录
        /// </summary>
        private bool isLoginCancelled;

        /// <summary>
        /// 缓存的用户设置
        /// </summary>
        private SettingItem settingItem;

        #endregion

        #region 控件事件

        /// <summary>
        /// 页面加载完成事件
        /// </summary>
        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            // LoginInit runs on a thread-pool thread through the delegate's BeginInvoke, so
            // reading the cached settings does not hold up the load-end callback; LoginInit itself
            // marshals its script call back to the UI thread.
            new Action(LoginInit).BeginInvoke(null, null);
        }

        /// <summary>
        /// 窗口载入事件
        /// </summary>
        private void frmLogin_Load(object sender, EventArgs e)
        {
            // Two specific language values each get their own splash image; any other value falls
            // back to the same image InitializeComponent sets as the default.
            if (string.Compare(P.Settings.Default.Language, GetStringById(16598)) == 0)
            {
                this.SplashImage = P.Resources.GYW4Fr4Oet();
            }
            else if (string.Compare(P.Settings.Default.Language, GetStringById(16610)) == 0)
            {
                this.SplashImage = P.Resources.HdL49O9uWp();
            }
            else
            {
                this.SplashImage = P.Resources.TDn4JGyGxA();
            }
        }

        #endregion

        #region 页面方法

        /// <summary>
        /// 载入缓存的账号及代理设置
        /// </summary>
        private void LoginInit()
        {
            try
            {
                // The page receives a single object: an array of cached accounts plus five
                // top-level proxy settings.
                JObject cache = new JObject();
                JArray accounts = new JArray();
                List<long> accountIds = Config.GetCacheAccounts();
                // count is raised before the check, so the eleventh id triggers the break and at
                // most ten ids are examined; ids with no cached operator or no setting item still
                // use up one of those ten places.
                int count = 0;
                foreach (long accountId in accountIds)
                {
                    count++;
                    if (count > 10)
                        break;
                    // Only the first cached operator of each account is listed.
                    List<long> operatorIds = Config.GetCacheOperators(accountId);
                    if (operatorIds.Count > 0)
                    {
                        // The settingItem field is overwritten on every pass, so after the loop it
                        // holds the result of the last lookup made, which may be null; Login falls
                        // back to this field when Config.OperatorID is not positive.
                        settingItem = new SettingData(accountId, operatorIds[0]).GetSettingItem();
                        if (settingItem != null)
                        {
                            JObject item = new JObject();
                            item.Add(GetStringById(3890), accountId);
                            item.Add(GetStringById(3940), operatorIds[0]);
                            item.Add(GetStringById(3912), settingItem.OperatorName);
                            item.Add(GetStringById(16678), settingItem.Password);
                            item.Add(GetStringById(16698), settingItem.LoginStatus);
                            item.Add(GetStringById(16724), settingItem.RemeberPassword);
                            item.Add(GetStringById(16758), settingItem.AutoLogin);
                            accounts.Add(item);
                        }
                    }
                }
                // Accounts that yielded no setting item are simply absent from the array, which is
                // empty when nothing is cached.
                cache.Add(GetStringById(16780), accounts);
                cache.Add(GetStringById(3994), P.Settings.Default.UseProxy);
                cache.Add(GetStringById(4014), P.Settings.Default.ProxyAddress);
                cache.Add(GetStringById(4042), P.Settings.Default.ProxyPort);
                cache.Add(GetStringById(4064), P.Settings.Default.ProxyUsername);
                cache.Add(GetStringById(4094), P.Settings.Default.ProxyPassword);
                // ExecuteJavascript is queued through the form's BeginInvoke so it runs on the UI
                // thread rather than on this background thread.
                this.BeginInvoke(new Action(
                () =>
                {
                    // The JSON is written without indentation and placed between a fixed prefix
                    // and the same closing string used by every script call in this form.
                    this.ExecuteJavascript(GetStringById(358142) + JsonConvert.SerializeObject(cache, Formatting.None) + GetStringById(500));
                }
                ));
            }
            catch (Exception ex)
            {
                // Any failure while reading the cache is only logged, and the page then receives
                // no account data at all.
                LogHelper.Log(GetStringById(16800) + ex.ToString()); //加入错误日志
            }
        }

        /// <summary>
        /// 登录请求
        /// </summary>
        public void Login(JObject data)
        {
            // The flag is cleared first, so a cancel from an earlier attempt cannot drop the
            // result of this one.
            isLoginCancelled = false;
            // The ids and the operator name are copied into Config before the window check,
            // because the window title is built from them.
            Config.AccountID = CheckData.Check_Long(data[GetStringById(3890)]);
            Config.OperatorID = CheckData.Check_Long(data[GetStringById(3940)]);
            Config.OperatorName = data[GetStringById(3912)].ToString();
            ErrorCodeItem error = new ErrorCodeItem();

            //已登录判断
            int hwnd = WinAPI.FindWindow(null, string.Format(global::ProfileHost.SystemInfo.RBlYCeaigt(), global::AppInfo.AppInfo.AppTitle, Config.AccountID, Config.OperatorName));
            // FindWindow returns 0 when no top-level window has exactly this title; a non-zero
            // handle means a window for this account and operator is already open, so the page
            // gets a tip naming the operator and no request is sent.
            if (hwnd != 0)
            {
                error.tip = string.Format(global::ProfileHost.SystemInfo.XEqYiI0HHy(), Config.OperatorName);
                this.ExecuteJavascript(GetStringById(16618) + JsonConvert.SerializeObject(error, Formatting.None) + GetStringById(500));
                return;
            }

            #region 请求响应

            // Everything below runs on a thread-pool thread; each page update inside is queued
            // with this.BeginInvoke, and the error object captured here is filled in by those
            // queued actions.
            new Action(() =>
            {
                try
                {
                    string ret;
                    string msg;
                    string tip;
                    bool success;

                    // With a positive operator id the setting is reloaded for this exact account
                    // and operator; otherwise whatever LoginInit left in the field is used.
                    if (Config.OperatorID > 0)
                        settingItem = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    // If the page sends back exactly the stored password string, it is reused
                    // unchanged, so a remembered value is not encoded a second time; any other
                    // text goes through Encrypt32Bit. For example, a remembered entry sends the
                    // stored string, while a newly typed password sends its encoded form.
                    if (settingItem != null && string.Compare(settingItem.Password, data[GetStringById(16678)].ToString()) == 0)
                        Config.LoginPwd = settingItem.Password;
                    else
                        Config.LoginPwd = Encryption.Encrypt32Bit(data[GetStringById(16678)].ToString());
                    // The proxy is applied before the host lookup and the login post, so both
                    // requests use it.
                    Config.SetProxy();

                    ret = string.Empty;
                    JObject jt = null;
                    msg = string.Empty;
                    string host = string.Empty;
                    string clientHost = string.Empty;
                    string updateUrl = string.Empty;
                    DSItem dsi = null;
                    DSData dsd = new DSData();
                    bool ssl = false;

                    //当前连接信息
                    if (!string.IsNullOrEmpty(global::AppInfo.AppInfo.Ai0Ktct9Et()))
                    {
                        // A host supplied by application info takes priority; dsi then stays null,
                        // so the DS cache and lookup are skipped and clientHost and updateUrl
                        // remain empty.
                        host = global::AppInfo.AppInfo.Ai0Ktct9Et();
                        ssl = CheckData.Check_Int(global::AppInfo.AppInfo.XSbKNswspn()) == 1;
                    }
                    else
                    {
                        // Otherwise the host comes from the per-account DSItem cache, and only a
                        // cache miss triggers the lookup request below.
                        dsi = (DSItem)dsd.GetDSItem(Config.AccountID);
                        if (dsi == null)
                        {
                            string url = global::AppInfo.AppInfo.p5gKDJJqOc() + GetStringById(358188);
                            // These three account ids use a different lookup path appended to the
                            // same base address.
                            if (Config.AccountID == 100000L || Config.AccountID == 100162L || Config.AccountID == 100005L)
                            {
                                url = global::AppInfo.AppInfo.p5gKDJJqOc() + GetStringById(358234);
                            }
                            // The query carries the URL-encoded operator name and client id, the
                            // account id and the current tick count, which makes each lookup URL
                            // distinct.
                            url = url + GetStringById(358274) + HttpUtility.UrlEncode(Config.OperatorName) + GetStringById(358298) + HttpUtility.UrlEncode(Config.ClientID) + GetStringById(24302) + Config.AccountID + GetStringById(10246) + DateTime.Now.Ticks;
                            ret = RequestCommon.HttpGetData(url, GetStringById(358322), null);
                            // An empty response, or one equal to a fixed resource string, counts
                            // as a failed lookup; the raw response becomes the error code and the
                            // background task ends.
                            if (string.IsNullOrEmpty(ret) || string.Compare(GetStringById(25222), ret) == 0)
                            {
                                LogHelper.Log(GetStringById(358340) + ret);
                                this.BeginInvoke(new Action(
                                () =>
                                {
                                    error.code = ret;
                                    error.tip = ErrorTips.upyjD2MJH7();
                                    this.ExecuteJavascript(GetStringById(16618) + JsonConvert.SerializeObject(error, Formatting.None) + GetStringById(500));
                                }
                                ));
                                return;
                            }
                            // The `as` cast turns any JSON that is not an object into null; a body
                            // that is not valid JSON throws and is handled by the outer catch. A
                            // true value in the status field is also treated as a failure.
                            jt = JsonConvert.DeserializeObject(ret) as JObject;
                            if (jt == null || CheckData.Check_Bool(jt[GetStringById(25248)]))
                            {
                                LogHelper.Log(GetStringById(358340) + ret);
                                this.BeginInvoke(new Action(
                                () =>
                                {
                                    error.code = ret;
                                    error.tip = ErrorTips.kOgjtcXuU4();
                                    this.ExecuteJavascript(GetStringById(16618) + JsonConvert.SerializeObject(error, Formatting.None) + GetStringById(500));
                                }
                                ));
                                return;
                            }
                            // The new item is filled from the nested data object and saved with
                            // AddDSItem, so the next login for this account finds it in the cache;
                            // ssl is stored as an int, and only 1 enables the secure scheme.
                            dsi = new DSItem();//新建一个链接
                            dsi.accountid = CheckData.Check_Int(jt[GetStringById(25302)][GetStringById(33942)]);
                            dsi.host = CheckData.Check_String(jt[GetStringById(25302)][GetStringById(178394)]);
                            dsi.clienthost = CheckData.Check_String(jt[GetStringById(25302)][GetStringById(206202)]);
                            dsi.updateurl = CheckData.Check_String(jt[GetStringById(25302)][GetStringById(206180)]);
                            dsi.statichost = CheckData.Check_String(jt[GetStringById(25302)][GetStringById(206226)]);
                            dsi.ssl = CheckData.Check_Int(jt[GetStringById(25302)][GetStringById(358382)]);
                            new DSData().AddDSItem(dsi);
                        }
                    }
                    // dsi is non-null here whether it came from the cache or from a fresh lookup,
                    // and its values replace the defaults.
                    if (dsi != null)
                    {
                        host = dsi.host;
                        clientHost = dsi.clienthost;
                        updateUrl = dsi.updateurl;
                        ssl = dsi.ssl == 1;
                    }
                    // Both URLs share the scheme prefix and the optional ssl part. ServerURL uses
                    // clientHost when it is non-empty and host otherwise, so with host "a" and an
                    // empty clientHost both URLs point at "a". StaticHost falls back to host in
                    // the same way.
                    Config.WebURL = GetStringById(149944) + (ssl ? GetStringById(357492) : "") + GetStringById(358392) + host + GetStringById(75454);
                    Config.ServerURL = GetStringById(149944) + (ssl ? GetStringById(357492) : "") + GetStringById(358392) + (string.IsNullOrEmpty(clientHost) ? host : clientHost) + GetStringById(75454);
                    Config.StaticHost = (dsi != null && !string.IsNullOrEmpty(dsi.statichost)) ? dsi.statichost : host;

                    //登录
                    HttpHelper http = new HttpHelper();
                    http.PostMode = 2;
                    http.HandleCookies = false;
                    http.KeepAlive = true;
                    http.Timeout = 60;
                    // The client id is posted under two keys, two fields are sent empty, and the
                    // login status comes straight from the page data.
                    http.AddPostKey(GetStringById(1952), GetStringById(157498));
                    http.AddPostKey(GetStringById(150650), Config.OperatorName);
                    http.AddPostKey(GetStringById(358402), Config.LoginPwd);
                    http.AddPostKey(GetStringById(84370), Config.ClientID);
                    http.AddPostKey(GetStringById(358422), Config.ClientID);
                    http.AddPostKey(GetStringById(358442), "");
                    http.AddPostKey(GetStringById(233748), "");
                    http.AddPostKey(GetStringById(22488), data[GetStringById(16698)].ToString());
                    http.AddPostKey(GetStringById(60566), GetStringById(2790));
                    // The account id is appended to the login endpoint on ServerURL.
                    string apiUrl = Config.ServerURL + GetStringById(358460) + Config.AccountID;
                    ret = http.GetUrl(apiUrl);
                    // The body is decompressed with GZipUtil before parsing. The cancel check
                    // comes after the response, so a cancelled attempt leaves Config and the saved
                    // settings untouched.
                    jt = JsonConvert.DeserializeObject(GZipUtil.DecompressString(ret)) as JObject;
                    if (isLoginCancelled)
                        return;

                    success = false;
                    msg = string.Empty;
                    tip = string.Empty;
                    // The checks run in order: transport error, a body that is not a JSON object,
                    // the server's status flag, and otherwise success. Each failure records a code
                    // that the tip mapping below recognises.
                    if (http.Error)
                    {
                        LogHelper.Log(GetStringById(358528) + http.ErrorMsg);
                        // A failed post removes the DS file only when the item was created more
                        // than five minutes ago. An item made three minutes earlier is kept, one
                        // made six minutes earlier is removed; when dsi is null nothing is
                        // removed.
                        if (dsi != null && dsi.createtime.AddMinutes(5d) < DateTime.Now)
                        {
                            dsd.RemoveDSFile();
                        }
                        error.code = GetStringById(358574);
                    }
                    else if (jt == null)
                    {
                        error.code = GetStringById(358598);
                    }
                    else if (CheckData.Check_Bool(jt[GetStringById(25248)]))
                    {
                        // The server message becomes the error code and is also kept in msg, which
                        // one branch of the tip mapping compares instead of the code.
                        msg = jt[GetStringById(25266)].ToString();
                        error.code = msg;
                        LogHelper.Log(GetStringById(358622) + msg);
                        if (isLoginCancelled)
                            return;
                    }
                    else
                    {
                        if (isLoginCancelled)
                            return;

                        JToken jd = jt[GetStringById(25302)];

                        #region 用户权限配置

                        // Operators, groups and roles are cached before the role id is read,
                        // because the role lookup below reads from that cache using a prefix plus
                        // the id. If no role is found, the permission fields keep their earlier
                        // values.
                        List<OperatorItem> dummyOperators = JsonConvert.DeserializeObject<List<OperatorItem>>(jd[GetStringById(36492)].ToString());
                        OperatorCacheManager.AddListToCache<OperatorItem>(dummyOperators);
                        List<OperatorGroupItem> groups = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(jd[GetStringById(19868)].ToString());
                        OperatorCacheManager.AddListToCache<OperatorGroupItem>(groups);
                        //角色配置
                        List<RoleItem> rls = JsonConvert.DeserializeObject<List<RoleItem>>(jd[GetStringById(169818)].ToString());
                        OperatorCacheManager.AddListToCache<RoleItem>(rls);
                        Config.UpdateURL = updateUrl;
                        // The operator id is replaced by the server's value, which may differ from
                        // the one the page sent, for example 0.
                        Config.OperatorID = CheckData.Check_Long(jd[GetStringById(33964)]);
                        Config.GroupID = CheckData.Check_Long(jd[GetStringById(40684)]);
                        Config.RoleID = CheckData.Check_Long(jd[GetStringById(358664)]);
                        RoleItem rli = OperatorCacheManager.GetCacheModel<RoleItem>(GetStringById(11478) + Config.RoleID, "");
                        if (rli != null)
                        {
                            Config.Permission = rli.permission;
                            //公众号权限配置
                            Config.GZHPermission = rli.permission1;
                            //小程序权限配置
                            Config.XCXPermission = rli.permission2;
                            //微博权限配置
                            Config.WBPermission = rli.permission4;
                        }

                        #endregion

                        Config.SID = CheckData.Check_Long(jd[GetStringById(55660)]);
                        Config.HistoryPWD = CheckData.Check_String(jd[GetStringById(358680)]);
                        Config.ClientPWD = CheckData.Check_String(jd[GetStringById(358692)]);
                        Config.AccountPermission = CheckData.Check_Long(jd[GetStringById(358714)]);
                        // The login status is taken from the page data, not from the response.
                        Config.LoginStatus = CheckData.Check_Int(data[GetStringById(16698)]);
                        Config.LoginTicks = CheckData.Check_Long(jd[GetStringById(358752)]);
                        Config.MsgTicks = CheckData.Check_Long(jd[GetStringById(358776)]);
                        Config.TrackTicks = CheckData.Check_Long(jd[GetStringById(358796)]);
                        // The server start time is built from a tick count, so a missing or zero
                        // value gives DateTime.MinValue.
                        Config.ServerStart = new DateTime(CheckData.Check_Long(jd[GetStringById(358820)]));
                        // The avatar is read from the operator list cached above, keyed by a
                        // prefix plus the operator id returned by the server.
                        Config.Avatar = OperatorCacheManager.GetCacheModel<OperatorItem>(GetStringById(20234) + Config.OperatorID, "").avatar;
                        Config.CustomerVisibleFields = CheckData.Check_String(jd[GetStringById(143160)]);
                        Config.CustomerFieldsName = CheckData.Check_String(jd[GetStringById(143206)]);
                        Config.RobotID = CheckData.Check_String(jd[GetStringById(36532)]);
                        Config.RobotName = CheckData.Check_String(jd[GetStringById(36550)]);
                        Config.RobotSignature = CheckData.Check_String(jd[GetStringById(36572)]);
                        Config.RobotAvatar = CheckData.Check_String(jd[GetStringById(173910)]);
                        Config.MPHost = CheckData.Check_String(jd[GetStringById(184510)]);
                        Config.WeChatHost = CheckData.Check_String(jd[GetStringById(358846)]);
                        Config.WeChatMode = CheckData.Check_Int(jd[GetStringById(358870)]);
                        // The flag is true only when the value is exactly 1.
                        Config.TelsaRenBind = CheckData.Check_Int(jd[GetStringById(358894)]) == 1;
                        Config.WeiboHost = CheckData.Check_String(jd[GetStringById(358916)]);
                        Config.IPlatformHost = CheckData.Check_String(jd[GetStringById(358938)]);
                        Config.IPlatformModule = CheckData.Check_Long(jd[GetStringById(358968)]);
                        Config.SMSHost = CheckData.Check_String(jd[GetStringById(359002)]);
                        Config.QYHost = CheckData.Check_String(jd[GetStringById(359020)]);
                        Config.BCPHost = CheckData.Check_String(jd[GetStringById(359036)]);
                        Config.DYHost = CheckData.Check_String(jd[GetStringById(359054)]);
                        Config.APPKFHost = CheckData.Check_String(jd[GetStringById(359070)]);

                        #region 获取敏感词等级

                        Config.SensEnable = CheckData.Check_Int(jd[GetStringById(359092)]);
                        Config.SensWords = CheckData.Check_String(jd[GetStringById(359116)]);
                        Config.SensAttEnable = CheckData.Check_Int(jd[GetStringById(359138)]);
                        //敏感词
                        Config.SensAttWords = CheckData.Check_String(jd[GetStringById(359168)]);
                        //敏感词颜色
                        Config.SensAttColor = CheckData.Check_String(jd[GetStringById(359196)]);
                        //敏感词等级
                        Config.SensAttGroup = CheckData.Check_Int(jd[GetStringById(359224)]);
                        Config.SensAttOperator = CheckData.Check_Int(jd[GetStringById(359252)]);
                        //当前等级
                        Config.SensAttCurrent = CheckData.Check_Int(jd[GetStringById(359286)]);

                        #endregion

                        Config.DataAccessAppID = CheckData.Check_String(jd[GetStringById(184564)]);
                        Config.DataAccessAppSecret = CheckData.Check_String(jd[GetStringById(184598)]);
                        Config.DataAccessTokenURL = CheckData.Check_String(jd[GetStringById(184640)]);
                        Config.DataAccessCardPushURL = CheckData.Check_String(jd[GetStringById(184680)]);
                        Config.DataAccessOrderGetURL = CheckData.Check_String(jd[GetStringById(184726)]);
                        Config.DataAccessWorkOrderPushURL = CheckData.Check_String(jd[GetStringById(184772)]);
                        Config.SetChatType(CheckData.Check_String(jd[GetStringById(113642)]), CheckData.Check_String(jd[GetStringById(113670)]), CheckData.Check_String(jd[GetStringById(113698)]));
                        Config.ShieldTencent = CheckData.Check_Int(jd[GetStringById(359318)]);
                        // The three invite settings are updated only when the first key is
                        // present; otherwise Config keeps its previous values.
                        if (jd[GetStringById(145188)] != null)
                        {
                            Config.MInviteEnable = CheckData.Check_Int(jd[GetStringById(145188)]);
                            Config.MIRefusedForbid = CheckData.Check_Int(jd[GetStringById(145218)]);
                            Config.MIRefusedDelay = CheckData.Check_Int(jd[GetStringById(145252)]);
                        }

                        //保存用户设置
                        SettingData sd = new SettingData(Config.AccountID, Config.OperatorID);
                        // The saved settings hold the server's ClientPWD under the same key
                        // LoginInit reads as the password. That value is what the page later sends
                        // back and what the comparison at the start of the task matches against.
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add(GetStringById(3940), Config.OperatorID);
                        dic.Add(GetStringById(3912), Config.OperatorName);
                        dic.Add(GetStringById(16698), Config.LoginStatus);
                        dic.Add(GetStringById(16724), CheckData.Check_Bool(data[GetStringById(16724)]));
                        dic.Add(GetStringById(16678), Config.ClientPWD);
                        dic.Add(GetStringById(16758), CheckData.Check_Bool(data[GetStringById(16758)]));
                        sd.UpdateSettings(dic);
                        // The settings are read back after the update so that Config holds what
                        // was actually stored, together with the SettingData used to manage it.
                        Config.UserSetting = sd.GetSettingItem();
                        Config.SettingManage = sd;
                        success = true;
                    }

                    //跳转
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        // Control.BeginInvoke needs a live handle, so a form that is closing or
                        // already disposed receives nothing. Cancellation is checked again on the
                        // UI thread, and on success DialogResult OK closes the modal dialog.
                        this.BeginInvoke(new Action(
                        () =>
                        {
                            if (isLoginCancelled)
                                return;
                            if (success)
                            {
                                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                                return;
                            }
                            // The codes are matched in order and the first match wins; one branch
                            // compares the server message instead of the code, and any unmatched
                            // code gets the generic tip. A transport error, for example, carries
                            // the code set in the http.Error branch and gets the first tip.
                            if (string.Compare(error.code, GetStringById(358574)) == 0)
                                tip = ErrorTips.upyjD2MJH7();
                            else if (string.Compare(error.code, GetStringById(358598)) == 0)
                                tip = ErrorTips.H3mjAlaSkX();
                            else if (string.Compare(error.code, GetStringById(359440)) == 0 || string.Compare(error.code, GetStringById(359466)) == 0)
                                tip = ErrorTips.M5tjwmMBDI();
                            else if (string.Compare(error.code, GetStringById(137680)) == 0)
                                tip = ErrorTips.kOgjtcXuU4();
                            else if (string.Compare(error.code, GetStringById(21402)) == 0)
                                tip = ErrorTips.WWejN7qNka();
                            else if (string.Compare(error.code, GetStringById(359498)) == 0)
                                tip = ErrorTips.WvvjGD8iye();
                            else if (string.Compare(msg, GetStringById(359530)) == 0)
                                tip = ErrorTips.Dudjzwbh4v();
                            else if (string.Compare(error.code, GetStringById(359562)) == 0)
                                tip = ErrorTips.dA7j14D4ja();
                            else if (string.Compare(error.code, GetStringById(359604)) == 0 || string.Compare(error.code, GetStringById(359638)) == 0)
                                tip = ErrorTips.NtOm4hRsDL();
                            else if (string.Compare(error.code, GetStringById(359678)) == 0)
                                tip = ErrorTips.buVj0Fwd0u();
                            else if (string.Compare(error.code, GetStringById(359722)) == 0)
                                tip = ErrorTips.diSjrEgeCi();
                            else
                                tip = ErrorTips.DkdmeLo8vM();
                            error.tip = tip;
                            this.ExecuteJavascript(GetStringById(16618) + JsonConvert.SerializeObject(error, Formatting.None) + GetStringById(500));
                        }
                        ));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions whose message contains a specific resource string get their own
                    // code and tip even after a cancel. Other exceptions get the generic tip
                    // unless the attempt was cancelled, and every exception is logged.
                    if (ex.Message.IndexOf(GetStringById(359348)) > -1)
                    {
                        if (!this.IsHandleCreated || this.IsDisposed)
                            return;
                        this.BeginInvoke(new Action(
                        () =>
                        {
                            error.code = GetStringById(359402);
                            error.tip = ErrorTips.QKXjh1UCfQ();
                            this.ExecuteJavascript(GetStringById(16618) + JsonConvert.SerializeObject(error, Formatting.None) + GetStringById(500));
                        }
                        ));
                    }
                    else if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(
                        () =>
                        {
                            if (isLoginCancelled)
                                return;
                            error.tip = ErrorTips.DkdmeLo8vM();
                            this.ExecuteJavascript(GetStringById(16618) + JsonConvert.SerializeObject(error, Formatting.None) + GetStringById(500));
                        }
                        ));
                    }
                    LogHelper.Log(GetStringById(359368) + ex.ToString()); //加入错误日志
                }
            }).BeginInvoke(null, null);

            #endregion
        }

        /// <summary>
        /// 取消登录请求
        /// </summary>
        public void CancelLogin()
        {
            // Only the flag is set; the request already in flight keeps running, and its result is
            // dropped at the next check.
            isLoginCancelled = true;
        }

        /// <summary>
        /// 删除账号缓存
        /// </summary>
        public void DeleteAccount(long accountid)
        {
            // Only this account's folder is deleted, recursively and in the background. A missing
            // folder is skipped, and errors are only logged.
            new Action(
            () =>
            {
                try
                {
                    string cacheDir = Path.Combine(Config.CacheDir, accountid.ToString());
                    if (Directory.Exists(cacheDir))
                    {
                        Directory.Delete(cacheDir, true);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetStringById(359758) + ex.ToString()); //加入错误日志
                }
            }
            ).BeginInvoke(null, null);
        }

        /// <summary>
        /// 获取资源字符串
        /// </summary>
        private static string GetStringById(int id)
        {
            // Every key, prefix, script wrapper and log message in this form is resolved by id
            // through StringTable.
            return (string)StringResources.StringTable.uh64Pyi0bfp(id);
        }

        #endregion

        #region 方法重写

        /// <summary>
        /// The component container is released only on an explicit dispose and only when it exists,
        /// and the base form always disposes afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region 窗口初始化

        /// <summary>
        /// 初始化窗口
        /// </summary>
        private void InitializeComponent()
        {
            #region 窗口设置
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(364, 452);
            this.Location = new Point(0, 0);
            this.Name = GetStringById(16658);
            this.SplashImage = P.Resources.TDn4JGyGxA();
            this.SplashImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = GetStringById(16658);
            this.Load += new System.EventHandler(this.frmLogin_Load);
            this.ResumeLayout(false);
            #endregion
        }

        #endregion
    }
}
