/*
 * Holds the login form's shared state and its public entry points. On load it picks the splash
 * image for the configured language. LoadCacheAccounts sends the page up to ten cached accounts
 * plus the proxy settings through initlogin. Login refuses an operator whose window is already
 * open, routes accounts with a recorded retry count to auto_login, and otherwise starts
 * LoginRequest on a worker thread. CancelLogin only sets the flag that LoginRequest checks, and
 * DeleteAccount removes an account's cache directory in the background.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code;
using System.IO;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using WCClient.Code.Common;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Data;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmLogin : Formium
    {
        /// <summary>
        /// Keyed by account ID. LoginRequest writes it on codes 10006/10007, and Login checks only
        /// whether a key is present.
        /// </summary>
        private Dictionary<long, int> loginRetryCounts = new Dictionary<long, int>();
        /// <summary>
        /// Reset by Login, set by CancelLogin, and read by LoginRequest on its worker thread and in
        /// its UI callbacks.
        /// </summary>
        private bool loginCanceled;
        /// <summary>
        /// Overwritten for each account in LoadCacheAccounts and again by LoginRequest when an
        /// operator ID is known.
        /// </summary>
        private SettingItem cacheSetting;

        /// <summary>
        /// Only the exact strings "zh-CN" and "en-US" pick a localized image; anything else keeps
        /// the default set by InitializeComponent.
        /// </summary>
        private void frmLogin_Load(object sender, EventArgs e)
        {
            string language = Properties.Settings.Default.Language;
            if (string.Compare(language, "zh-CN") == 0)
            {
                this.SplashImage = Properties.Resources.SplashChinese;
            }
            else if (string.Compare(language, "en-US") == 0)
            {
                this.SplashImage = Properties.Resources.SplashEnglish;
            }
            else
            {
                this.SplashImage = Properties.Resources.SplashDefault;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Failures are only logged, and in that case the page never
        /// receives initlogin.
        /// </summary>
        private void LoadCacheAccounts()
        {
            try
            {
                //读取缓存账户
                JObject cache = new JObject();
                JArray accounts = new JArray(); //读取用户列表
                List<long> cacheaccounts = Config.GetCacheAccounts();
                int num = 0;

                foreach (long id in cacheaccounts)
                {
                    // The counter rises before the test, so the eleventh account stops the loop.
                    // Accounts skipped below still count toward the ten.
                    num++;
                    if (num > 10) break;

                    //默认使用缓存账户第一个操作员作为登陆账户
                    List<long> ops = Config.GetCacheOperators(id);
                    if (ops.Count == 0) continue;

                    // The first cached operator of each account is the one offered for login.
                    cacheSetting = new SettingData(id, ops[0]).GetSettingItem();
                    if (cacheSetting == null) continue;

                    JObject account = new JObject();
                    account.Add("opid", id);
                    account.Add("operatorid", ops[0]);
                    account.Add("opname", cacheSetting.OperatorName);
                    // The stored password goes to the page so it can come back unchanged;
                    // LoginRequest then reuses it instead of encrypting it again.
                    account.Add("oppwd", cacheSetting.Password);
                    account.Add("autologin", cacheSetting.AutoLogin);
                    account.Add("remeberpassword", cacheSetting.RemeberPassword);
                    account.Add("loginstatus", cacheSetting.LoginStatus);
                    accounts.Add(account);
                }
                cache.Add("operators", accounts);

                cache.Add("useproxy", Properties.Settings.Default.UseProxy);
                cache.Add("proxyaddress", Properties.Settings.Default.ProxyAddress);
                cache.Add("proxyport", Properties.Settings.Default.ProxyPort);
                cache.Add("proxyusername", Properties.Settings.Default.ProxyUsername);
                cache.Add("proxypassword", Properties.Settings.Default.ProxyPassword);

                // Script execution is posted to the UI thread because this method runs on a worker
                // thread.
                this.BeginInvoke(new MethodInvoker(delegate
                {
                    this.ExecuteJavascript("initlogin(" + JsonConvert.SerializeObject(cache, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("加载通讯录" + ex.ToString());
            }
        }

        /// <summary>
        /// 验证用户输入用户名和密码
        /// </summary>

        public void Login(JObject data)
        {
            // The flag is cleared for a new attempt. Config is filled before anything else because
            // LoginRequest reads the account and operator from it.
            this.loginCanceled = false;
            Config.AccountID = CheckData.Check_Long(data["opid"]);
            Config.OperatorID = CheckData.Check_Long(data["operatorid"]);
            Config.OperatorName = data["opname"].ToString().Trim();

            ErrorCodeItem error = new ErrorCodeItem();

            //尝试查找已经运行的窗口
            int hold = WinAPI.FindWindow(null, string.Format(Properties.Resources.StringWindowTitleFormat, Code.Common.AppInfo.AppTitle, Config.AccountID, Config.OperatorName));
            // A non-zero handle means a window titled with this app, account ID and operator name
            // already exists. The page then gets the already-logged-in tip with no error code.
            if (hold != 0)
            {
                error.tip = string.Format(Properties.Resources.StringAccountLoggedIn, Config.OperatorName);
                this.ExecuteJavascript("login_return(" + JsonConvert.SerializeObject(error, Formatting.None) + ")");
                return;
            }

            // For an account with a recorded retry count and a checkcode of 0, the form data plus
            // the current ServerURL go to the page's auto_login instead of a new request.
            bool flag = loginRetryCounts.ContainsKey(Config.AccountID);
            if (flag && CheckData.Check_Int(data["checkcode"]) == 0)
            {
                data["serverurl"] = Config.ServerURL;
                this.ExecuteJavascript("auto_login(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                return;
            }

            // The request runs on a thread-pool thread so the UI stays responsive; LoginRequest
            // reports back through BeginInvoke.
            new MethodInvoker(delegate
            {
                LoginRequest(data, error);
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// 取消未完成的Http请求
        /// </summary>
        public void CancelLogin()
        {
            // Only raises the flag; nothing here aborts the HTTP request. LoginRequest notices the
            // flag at its checkpoints and then stays silent.
            this.loginCanceled = true;
        }

        public void DeleteAccount(long accountid)
        {
            new MethodInvoker(delegate
            {
                try
                {
                    // Recursively deletes the account's folder under CacheDir on a worker thread.
                    // A missing folder is skipped, and errors are only logged.
                    string sqlitePath = Path.Combine(Config.CacheDir, accountid.ToString());
                    if (Directory.Exists(sqlitePath))
                    {
                        Directory.Delete(sqlitePath, true);
                    }
                }
                catch (System.Exception error)
                {
                    LogHelper.Log("[DeleteAccount] 删除账户错误 " + error.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }
}
