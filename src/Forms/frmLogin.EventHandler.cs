/*
 * Logs an operator in on a background thread and reports the outcome to the login page.
 * LoginRequest finds the server host in this order: the configured host, then a cached dispatch
 * entry for the account, then a dispatch-service query whose answer it caches. It then posts the
 * credentials. On success it fills the static Config from the response, saves the operator's
 * settings and sets DialogResult.OK. Any failure becomes an error code plus a localized tip,
 * passed to the page's login_return script. The loginCanceled flag is checked at several points so
 * a cancelled attempt reports nothing, and all UI work is marshalled with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Data;

namespace WCClient.Forms
{
    partial class frmLogin
    {
        /// <summary>
        /// Runs when the browser finishes loading a page and returns at once; LoadCacheAccounts
        /// runs on a thread-pool thread and posts its result back to the UI thread itself.
        /// </summary>
        void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            // Fire-and-forget: EndInvoke is never called, so LoadCacheAccounts catches and logs
            // its own exceptions.
            new MethodInvoker(LoadCacheAccounts).BeginInvoke(null, null);
        }

        /// <summary>
        /// 向服务器提交登录并加载账户配置
        /// </summary>
        /// <param name="data"></param>
        /// <param name="error"></param>
        private void LoginRequest(JObject data, ErrorCodeItem error)
        {
            // Runs on the worker thread started by Login, so every UI or script call below goes
            // through BeginInvoke. data is the page's login form object (oppwd, loginstatus,
            // remeberpassword, autologin).
            try
            {
                // Re-reads the saved settings of the chosen operator, so the comparison below uses
                // this operator's stored password and not whatever LoadCacheAccounts last left in
                // cacheSetting.
                if (Config.OperatorID > 0L)
                {
                    this.cacheSetting = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                }
                // LoadCacheAccounts hands the stored password to the page as oppwd. If the page
                // sends that exact value back, it is used unchanged. Any other input counts as
                // newly typed and is passed through Encrypt32Bit first.
                if (this.cacheSetting != null && string.Compare(this.cacheSetting.Password, data["oppwd"].ToString()) == 0)
                {
                    Config.LoginPwd = this.cacheSetting.Password;
                }
                else
                {
                    Config.LoginPwd = Encryption.Encrypt32Bit(data["oppwd"].ToString());
                }
                // The proxy must be applied before the dispatch and login requests below.
                Config.SetProxy();

                string responseValue = string.Empty;
                JObject resvalue = null;
                string code = string.Empty;
                string host = string.Empty;
                string clienthost = string.Empty;
                string updateurl = string.Empty;
                DSItem item = null;
                DSData dsdata = new DSData();
                bool ssl = false;
                bool success = false;

                // A non-empty configured server host wins. item then stays null, so clienthost and
                // updateurl stay empty and the URLs below fall back to host.
                if (!string.IsNullOrEmpty(Config.GetServerHost()))
                {
                    host = Config.GetServerHost();
                    ssl = CheckData.Check_Int(Config.GetServerSSL()) == 1;
                }
                else
                {
                    // A cached dispatch entry for this account skips the network lookup; only a
                    // missing entry triggers the dispatch query.
                    item = dsdata.GetDSItem(Config.AccountID);
                    if (item == null)
                    {
                        string url = Config.GetDispatchURL() + "getserver?";
                        // These three account IDs use the getserver_vip endpoint instead of
                        // getserver.
                        if (Config.AccountID == 100000L || Config.AccountID == 100162L || Config.AccountID == 100005L)
                        {
                            url = Config.GetDispatchURL() + "getserver_vip?";
                        }
                        // The DateTime.Now.Ticks timestamp makes every dispatch URL differ from
                        // the one before.
                        url = string.Concat(url, "opname=", HttpUtility.UrlEncode(Config.OperatorName), "&clientid=", HttpUtility.UrlEncode(Config.ClientID), "&accountid=", Config.AccountID, "&timestamp=", DateTime.Now.Ticks);
                        responseValue = RequestCommon.HttpGetData(url, "application/json", null);

                        // An empty body or the literal text "null" is reported as a network error.
                        // error.code carries the raw body, which may be empty.
                        if (string.IsNullOrEmpty(responseValue) || string.Compare("null", responseValue) == 0)
                        {
                            LogHelper.Log("[Login] 获取服务器地址失败 " + responseValue);
                            this.BeginInvoke(new MethodInvoker(delegate
                            {
                                error.code = responseValue;
                                error.tip = Properties.Resources.StringNetworkError;
                                this.ExecuteJavascript("login_return(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                            }));
                            return;
                        }

                        // A body that parses to something other than a JSON object, or one with
                        // Err_Result set, is reported as a server error. Malformed JSON throws
                        // instead and lands in the catch block.
                        resvalue = JsonConvert.DeserializeObject(responseValue) as JObject;
                        if (resvalue == null || CheckData.Check_Bool(resvalue["Err_Result"]))
                        {
                            LogHelper.Log("[Login] 获取服务器地址失败 " + responseValue);
                            this.BeginInvoke(new MethodInvoker(delegate
                            {
                                error.code = responseValue;
                                error.tip = Properties.Resources.StringServerError;
                                this.ExecuteJavascript("login_return(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                            }));
                            return;
                        }

                        // Copies the server's data block into a new DSItem and stores it, so later
                        // logins for this account skip the dispatch query. Each field goes through
                        // a CheckData helper.
                        JToken server = resvalue["data"];
                        item = new DSItem();
                        item.accountid = CheckData.Check_Int(server["accountid"]);
                        item.host = CheckData.Check_String(server["host"]);
                        item.clienthost = CheckData.Check_String(server["clienthost"]);
                        item.updateurl = CheckData.Check_String(server["updateurl"]);
                        item.statichost = CheckData.Check_String(server["statichost"]);
                        item.ssl = CheckData.Check_Int(server["ssl"]);
                        new DSData().AddDSItem(item);
                    }
                }

                // A cached or freshly fetched entry supplies host, clienthost, updateurl and the
                // SSL flag.
                if (item != null)
                {
                    host = item.host;
                    clienthost = item.clienthost;
                    updateurl = item.updateurl;
                    ssl = item.ssl == 1;
                }

                Config.WebURL = string.Concat("http", ssl ? "s" : "", "://", host, "/");
                Config.ServerURL = string.Concat("http", ssl ? "s" : "", "://", string.IsNullOrEmpty(clienthost) ? host : clienthost, "/");
                Config.StaticHost = (item != null && !string.IsNullOrEmpty(item.statichost)) ? item.statichost : host;

                HttpHelper http = new HttpHelper();
                http.PostMode = 2;
                http.HandleCookies = false;
                http.KeepAlive = true;
                http.Timeout = 60;
                http.AddPostKey("action", "login");
                http.AddPostKey("username", Config.OperatorName);
                http.AddPostKey("password", Config.LoginPwd);
                http.AddPostKey("mac", SystemInfo.GetMacAddress());
                http.AddPostKey("clientid", Config.ClientID);
                // Dots are stripped from the version, so "3.2.1" is sent as "321".
                http.AddPostKey("version", Config.AppVersion.Replace(".", ""));
                http.AddPostKey("code", "");
                http.AddPostKey("status", data["loginstatus"].ToString());
                http.AddPostKey("platform", "pc");
                // The login endpoint sits under ServerURL and takes the account ID as the opid
                // query value.
                string loginUrl = string.Concat(Config.ServerURL, "worker/login.jsp?opid=", Config.AccountID);
                responseValue = http.GetUrl(loginUrl);
                // The body is gzip-decompressed and parsed before http.Error is checked, so a
                // parse failure at this point goes to the catch block.
                resvalue = JsonConvert.DeserializeObject(GZipUtil.DecompressString(responseValue)) as JObject;

                // If CancelLogin was called while the request was in flight, the method returns
                // without telling the page anything.
                if (this.loginCanceled)
                {
                    return;
                }

                // 90001 and 90002 are codes set in this method and mapped to tips in the UI
                // callback below; server-side codes come from Err_Code.
                if (http.Error)
                {
                    LogHelper.Log("[Login] 网络请求错误 " + http.ErrorMsg);
                    // A dispatch entry whose createtime is more than five minutes old is deleted
                    // after a network failure, so the next attempt queries dispatch again.
                    // Example: created at 10:00 and failing at 10:06 means it is removed; failing
                    // at 10:03 means it is kept.
                    if (item != null && item.createtime.AddMinutes(5d) < DateTime.Now)
                    {
                        dsdata.RemoveDSFile();
                    }
                    error.code = "90001";
                }
                else if (resvalue == null)
                {
                    error.code = "90002";
                }
                else if (CheckData.Check_Bool(resvalue["Err_Result"]))
                {
                    // Err_Msg is kept in error.other because codes 10006 and 10007 read it as a
                    // retry count.
                    code = resvalue["Err_Code"].ToString();
                    error.code = code;
                    error.other = CheckData.Check_String(resvalue["Err_Msg"]);
                    LogHelper.Log("[Login] 登录失败 " + code);
                    if (this.loginCanceled)
                    {
                        return;
                    }
                }
                else
                {
                    if (this.loginCanceled)
                    {
                        return;
                    }

                    // Operators, groups and roles go into the cache first, because the role
                    // permissions and the avatar below are read from it by the keys "role_"+RoleID
                    // and "operator_"+OperatorID.
                    JToken info = resvalue["data"];

                    List<OperatorItem> dummyoperators = JsonConvert.DeserializeObject<List<OperatorItem>>(info["dummyoperators"].ToString());
                    OperatorCacheManager.AddListToCache<OperatorItem>(dummyoperators);
                    List<OperatorGroupItem> groups = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(info["operatorgroups"].ToString());
                    OperatorCacheManager.AddListToCache<OperatorGroupItem>(groups);
                    List<RoleItem> roles = JsonConvert.DeserializeObject<List<RoleItem>>(info["roles"].ToString());
                    OperatorCacheManager.AddListToCache<RoleItem>(roles);

                    Config.UpdateURL = updateurl;
                    Config.OperatorID = CheckData.Check_Long(info["operator"]);
                    Config.GroupID = CheckData.Check_Long(info["groupid"]);
                    Config.RoleID = CheckData.Check_Long(info["roleid"]);

                    // If the role is not found, the permission fields keep their previous values.
                    RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("role_" + Config.RoleID, "");
                    if (role != null)
                    {
                        Config.Permission = role.permission;
                        Config.GZHPermission = role.permission1;
                        Config.XCXPermission = role.permission2;
                        Config.WBPermission = role.permission4;
                    }

                    Config.SID = CheckData.Check_Long(info["sid"]);
                    Config.HistoryPWD = CheckData.Check_String(info["historypwd"]);
                    Config.ClientPWD = CheckData.Check_String(info["clientpwd"]);
                    Config.AccountPermission = CheckData.Check_Long(info["accountpermission"]);
                    Config.LoginStatus = CheckData.Check_Int(data["loginstatus"]);
                    Config.LoginTicks = CheckData.Check_Long(info["loginticks"]);
                    Config.MsgTicks = CheckData.Check_Long(info["msgticks"]);
                    Config.TrackTicks = CheckData.Check_Long(info["trackticks"]);
                    Config.ServerStart = new DateTime(CheckData.Check_Long(info["serverstart"]));
                    Config.Avatar = OperatorCacheManager.GetCacheModel<OperatorItem>("operator_" + Config.OperatorID, "").avatar;
                    Config.CustomerVisibleFields = CheckData.Check_String(info["customervisiblefields"]);
                    Config.CustomerFieldsName = CheckData.Check_String(info["customerfieldsname"]);
                    Config.RobotID = CheckData.Check_String(info["robotid"]);
                    Config.RobotName = CheckData.Check_String(info["robotname"]);
                    Config.RobotSignature = CheckData.Check_String(info["robotsignature"]);
                    Config.RobotAvatar = CheckData.Check_String(info["robotavatar"]);
                    Config.MPHost = CheckData.Check_String(info["mphost"]);
                    Config.WeChatHost = CheckData.Check_String(info["wechathost"]);
                    Config.WeChatMode = CheckData.Check_Int(info["wechatmode"]);
                    Config.TelsaRenBind = CheckData.Check_Int(info["miyunbind"]) == 1;
                    Config.WeiboHost = CheckData.Check_String(info["weibohost"]);
                    Config.IPlatformHost = CheckData.Check_String(info["iplatformhost"]);
                    Config.IPlatformModule = CheckData.Check_Long(info["iplatformmodule"]);
                    Config.SMSHost = CheckData.Check_String(info["smshost"]);
                    Config.QYHost = CheckData.Check_String(info["qyhost"]);
                    Config.BCPHost = CheckData.Check_String(info["bcphost"]);
                    Config.DYHost = CheckData.Check_String(info["dyhost"]);
                    Config.APPKFHost = CheckData.Check_String(info["appkfhost"]);
                    Config.WXKFHost = CheckData.Check_String(info["wxkfhost"]);
                    Config.SensEnable = CheckData.Check_Int(info["sensenable"]);
                    Config.SensWords = CheckData.Check_String(info["senswords"]);
                    Config.SensAttEnable = CheckData.Check_Int(info["sensattenable"]);
                    Config.SensAttWords = CheckData.Check_String(info["sensattwords"]);
                    Config.SensAttColor = CheckData.Check_String(info["sensattcolor"]);
                    Config.SensAttGroup = CheckData.Check_Int(info["sensattgroup"]);
                    Config.SensAttOperator = CheckData.Check_Int(info["sensattoperator"]);
                    Config.SensAttCurrent = CheckData.Check_Int(info["sensattcurrent"]);
                    Config.DataAccessAppID = CheckData.Check_String(info["dataaccessappid"]);
                    Config.DataAccessAppSecret = CheckData.Check_String(info["dataaccessappsecret"]);
                    Config.DataAccessTokenURL = CheckData.Check_String(info["dataaccesstokenurl"]);
                    Config.DataAccessCardPushURL = CheckData.Check_String(info["dataaccesscardpushurl"]);
                    Config.DataAccessOrderGetURL = CheckData.Check_String(info["dataaccessordergeturl"]);
                    Config.DataAccessWorkOrderPushURL = CheckData.Check_String(info["dataaccessworkorderpushurl"]);
                    Config.SetChatType(CheckData.Check_String(info["chattype1"]), CheckData.Check_String(info["chattype2"]), CheckData.Check_String(info["chattype3"]));
                    Config.ShieldTencent = CheckData.Check_Int(info["shieldtencent"]);
                    // The three invite settings are overwritten only when the server sends
                    // minviteenable; otherwise they keep their previous values.
                    if (info["minviteenable"] != null)
                    {
                        Config.MInviteEnable = CheckData.Check_Int(info["minviteenable"]);
                        Config.MIRefusedForbid = CheckData.Check_Int(info["mirefusedforbid"]);
                        Config.MIRefusedDelay = CheckData.Check_Int(info["mirefuseddelay"]);
                    }

                    // Saves the login choices for this account and operator. The saved oppwd is
                    // the server's clientpwd, which is what a later login compares against at the
                    // top of this method. The settings are then re-read into Config.UserSetting.
                    SettingData settings = new SettingData(Config.AccountID, Config.OperatorID);
                    Dictionary<string, object> values = new Dictionary<string, object>();
                    values.Add("operatorid", Config.OperatorID);
                    values.Add("opname", Config.OperatorName);
                    values.Add("loginstatus", Config.LoginStatus);
                    values.Add("remeberpassword", CheckData.Check_Bool(data["remeberpassword"]));
                    values.Add("oppwd", Config.ClientPWD);
                    values.Add("autologin", CheckData.Check_Bool(data["autologin"]));
                    settings.UpdateSettings(values);
                    Config.UserSetting = settings.GetSettingItem();
                    Config.SettingManage = settings;
                    success = true;
                }

                // The form may have been closed while the request ran. BeginInvoke needs a live
                // window handle, so the method stops here.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // loginCanceled is checked again because it can be set between the check above and
                // the moment this delegate runs on the UI thread.
                this.BeginInvoke(new MethodInvoker(delegate
                {
                    if (this.loginCanceled)
                    {
                        return;
                    }
                    if (success)
                    {
                        // Setting DialogResult ends ShowDialog when the form is shown modally; no
                        // script call is made on success.
                        this.DialogResult = DialogResult.OK;
                        return;
                    }

                    string tip;
                    // Local codes 90001/90002 and server codes 10001–10013 each map to a resource
                    // string; any other code, including an empty one, gets StringLoginFailed.
                    if (string.Compare(error.code, "90001") == 0)
                    {
                        tip = Properties.Resources.StringNetworkError;
                    }
                    else if (string.Compare(error.code, "90002") == 0)
                    {
                        tip = Properties.Resources.StringNoResponse;
                    }
                    else if (string.Compare(error.code, "10001") == 0 || string.Compare(error.code, "10002") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip1;
                    }
                    else if (string.Compare(error.code, "10003") == 0)
                    {
                        tip = Properties.Resources.StringServerError;
                    }
                    else if (string.Compare(error.code, "10004") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip2;
                    }
                    else if (string.Compare(error.code, "10005") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip3;
                    }
                    else if (string.Compare(error.code, "10006") == 0)
                    {
                        // For 10006 a positive numeric Err_Msg is stored as the account's retry
                        // count. Example: Err_Msg "3" sets loginRetryCounts[AccountID] = 3. From
                        // then on, Login sends requests for this account to auto_login while
                        // checkcode is 0.
                        if (CheckData.Check_Int(error.other) > 0)
                        {
                            this.loginRetryCounts[Config.AccountID] = CheckData.Check_Int(error.other);
                        }
                        tip = Properties.Resources.StringLoginTip4;
                    }
                    else if (string.Compare(error.code, "10007") == 0)
                    {
                        // Same retry-count handling as 10006, with a different tip.
                        if (CheckData.Check_Int(error.other) > 0)
                        {
                            this.loginRetryCounts[Config.AccountID] = CheckData.Check_Int(error.other);
                        }
                        tip = Properties.Resources.StringLoginTip5;
                    }
                    else if (string.Compare(error.code, "10008") == 0 || string.Compare(error.code, "10009") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip6;
                    }
                    else if (string.Compare(error.code, "10010") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip7;
                    }
                    else if (string.Compare(error.code, "10011") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip8;
                    }
                    else if (string.Compare(error.code, "10012") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip9;
                    }
                    else if (string.Compare(error.code, "10013") == 0)
                    {
                        tip = Properties.Resources.StringLoginTip10;
                    }
                    else
                    {
                        tip = Properties.Resources.StringLoginFailed;
                    }

                    error.tip = tip;
                    this.ExecuteJavascript("login_return(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                }));
            }
            catch (System.Exception ex)
            {
                // A timeout is recognized only by the case-sensitive substring "timeout" in the
                // message and gets code 90003. Unlike the branch below, this one does not check
                // loginCanceled.
                if (ex.Message.IndexOf("timeout") > -1)
                {
                    if (!this.IsHandleCreated || this.IsDisposed)
                    {
                        return;
                    }
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        error.code = "90003";
                        error.tip = Properties.Resources.StringLoginTimeout;
                        this.ExecuteJavascript("login_return(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                    }));
                }
                else if (this.IsHandleCreated && !this.IsDisposed)
                {
                    // For any other exception, error.code keeps whatever was set earlier (possibly
                    // nothing) and the page gets the generic failure tip.
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        if (this.loginCanceled)
                        {
                            return;
                        }
                        error.tip = Properties.Resources.StringLoginFailed;
                        this.ExecuteJavascript("login_return(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                    }));
                }
                // The exception is logged even when the form is gone and nothing was posted.
                LogHelper.Log("[Login] 登录异常 " + ex.ToString());
            }
        }

    }
}
