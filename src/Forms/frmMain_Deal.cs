using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Net.HtmlUI;
using Chromium;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 自定义方法

        /// <summary>
        /// 打开指定会话
        /// </summary>
        /// <param name="visitorid"></param>
        private void OpenSession(string visitorid)
        {
            bool success = false;
            // This overwrites the shared session field. Later methods that reuse this.session,
            // such as the four-argument SetSessionTag, then see this visitor.
            this.session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");
            if (this.session == null) return;

            success = true;

            (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("OpenSession(" + JsonConvert.SerializeObject(this.session, Newtonsoft.Json.Formatting.None) + ");");
        }

        /// <summary>
        /// 获取指定会话分配历史记录
        /// </summary>
        /// <param name="visitorid"></param>
        private string GetSessionForwardHistory(string visitorid)
        {
            bool success = false;
            session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");
            if (session == null) return "";

            success = true;


            // The Ticks value makes each URL unique, so a cached response to an earlier GET is not
            // reused.
            string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=3&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("visitorid", session.visitorid.ToString());
            data.Add("sessionid", session.sessionid.ToString());

            // The second argument is the numeric account id modulo 20. For example, 1045 % 20
            // gives "5". Convert.ToInt64 throws if AccountID is not numeric.
            string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);

            // A response that parses to an array or a scalar becomes null through the as-cast.
            // Text that is not JSON at all throws instead.
            JObject json = JsonConvert.DeserializeObject(result) as JObject;
            // Callers must handle two empty outcomes: "" when no session is cached, and null when
            // the server reply is not a result.
            if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0)) return null;

            return Convert.ToString(json["result"]);
        }

        /// <summary>
        /// 移入黑名单
        /// </summary>
        /// <param name="visitorid"></param>
        private void VisitorMoveToBlacklist(string visitorid)
        {
            bool success = false;

            session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");
            if (session == null) return;

            Dictionary<string, string> data = new Dictionary<string, string>();
            // Any exception from the request or the parsing is logged here and not rethrown.
            try
            {
                data.Add("visitorid", session.visitorid.ToString());
                data.Add("sessionid", session.sessionid.ToString());
                data.Add("codeid", session.codeid);
                data.Add("acceptid", session.acceptid);

                string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=4&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

                string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);

                JObject json = JsonConvert.DeserializeObject(result) as JObject;

                if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0))
                {
                    // A rejected reply also clears the shared session, so the next caller reloads
                    // it from the cache.
                    session = null;
                    return;
                }

                success = !CheckData.Check_Bool(json["code"]);

            }
            catch (Exception ex)
            {
                WCClient.Code.Logger.Log.Error("[移入黑名单]\r\n参数如下:\r\ndata:" + data + "\r\n错误信息:\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// 设置会话标签
        /// </summary>
        /// <param name="visitor_id"></param>
        /// <param name="session_id"></param>
        /// <param name="tag_id"></param>
        private void SetSessionTag(string visitor_id, string session_id, string tag_id)
        {
            bool success = false;

            // The cached session is only checked for existence. The request uses the ids passed
            // in, not the ones from the cache.
            session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitor_id + ":current", "");
            if (session == null) return;

            Dictionary<string, string> data = new Dictionary<string, string>();

            string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=5&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

            data.Add("visitorid", visitor_id);
            data.Add("sessionid", session_id);
            data.Add("tagid", tag_id);

            string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);

            JObject json = JsonConvert.DeserializeObject(result) as JObject;

            if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0))
            {
                success = false;
                return;
            }

            success = !CheckData.Check_Bool(json["code"]);
        }

        /// <summary>
        /// 设置会话标记
        /// </summary>
        /// <param name="visitorid"></param>
        private void SetSessionTag(string visitorid, string sessionid, string taginfo, string tagact)
        {
            bool success = false;
            // The current session is kept if its sessionid matches. Otherwise it is reloaded from
            // the cache by visitor.
            if (this.session == null || this.session.sessionid.ToString() != sessionid)
            {
                this.session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");

                if (this.session == null) return;
            }

            // When IsAllowDispatchMessage is false, no request is sent and the method ends
            // quietly.
            if (IsAllowDispatchMessage())
            {
                string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=9&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("visitorid", this.session.visitorid.ToString());
                data.Add("sessionid", this.session.sessionid.ToString());
                data.Add("taginfo", taginfo);
                data.Add("tagact", tagact);



                string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);

                JObject json = JsonConvert.DeserializeObject(result) as JObject;

                if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0)) return;

                success = !CheckData.Check_Bool(json["code"]);
            }
        }

        /// <summary>
        /// 清除访客标记
        /// </summary>
        /// <param name="visitorid"></param>
        private void CleanVisitorTag(string visitorid)
        {
            bool success = false;
            this.session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");

            if (this.session == null) return;

            success = true;

            (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("CleanVisitorTag(" + JsonConvert.SerializeObject(visitorid) + ");");
        }

        public void OpenHistorySessionDetailWindow()
        {
        }

        /// <summary>
        /// USER 查看访客信息
        /// </summary>
        /// <param name="visitorid"></param>
        private void ViewVisitorDetailInfo(string visitorid)
        {
            bool success = false;

            this.session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");
            if (this.session == null) return;

            // The shared session has already been replaced even when this check ends the method.
            if (!IsAllowDispatchMessage()) return;

            string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=6&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("visitorid", visitorid.ToString());
            data.Add("sessionid", this.session.sessionid.ToString());
            // isstore is always sent as "0" from here.
            data.Add("isstore", "0");

            string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);

            JObject json = JsonConvert.DeserializeObject(result) as JObject;
            if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0))
            {
                success = false;
                return;
            }

            success = true;

            (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("VistorModal(" + JsonConvert.SerializeObject(CheckData.Check_String(json["result"])) + ");");
        }

        /// <summary>
        /// 查看访客正在访问资料
        /// </summary>
        /// <param name="visitorid"></param>
        private void ViewDocLogs(string visitorid)
        {
            bool success = false;

            this.session = SessionCacheManager.GetCacheModel<SessionItem>("w:" + visitorid + ":current", "");
            // A sessionid of 0 counts as no session, so no request is made.
            if (this.session == null || this.session.sessionid == 0) return;

            if (!IsAllowDispatchMessage()) return;

            string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=2&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("visitorid", this.session.visitorid.ToString());
            data.Add("sessionid", this.session.sessionid.ToString());
            data.Add("siteid", this.session.siteid);

            string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);

            JObject json = JsonConvert.DeserializeObject(result) as JObject;
            // The result text is placed into the script verbatim, so it must already be a valid
            // JavaScript expression. ViewVisitorDetailInfo passes its result as a quoted string
            // instead.
            if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0))
            {
                success = false;
                return;
            }

            //访客正在访问资料
            success = true;
            (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("ViewDocLogs(" + Convert.ToString(json["result"]) + ");");
        }

        /// <summary>
        /// 申请会话/从当前会话保存
        /// </summary>
        private void SaveSessionCache()
        {
            // With no current session, an empty SessionItem is created and its default values are
            // what get sent.
            if (this.session == null)
            {
                this.session = new SessionItem();
            }

            //如果加载发送信息的面板
            if (IsAllowDispatchMessage())
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("visitorid", this.session.visitorid.ToString());
                data.Add("sessionid", this.session.sessionid.ToString());
                // If building any one of these three fields throws, only that field is dropped and
                // the request is still sent.
                try { data.Add("chatbeginid", this.session.beginchatid.ToString()); }
                catch { }
                try { data.Add("chatendid", this.session.endchatid.ToString()); }
                catch { }
                try { data.Add("columnid", this.session.columnid.ToString()); }
                catch { }



                // The visitor's contact fields are sent only when baseinfo exists.
                if (this.session.baseinfo != null)
                {
                    data.Add("visitoremail", this.session.baseinfo.email);
                    data.Add("visitornickname", this.session.baseinfo.name);
                    data.Add("visitorqq", this.session.baseinfo.qq);
                    data.Add("visitortel", this.session.baseinfo.telephone);
                    data.Add("visitoraddress", this.session.baseinfo.address);
                }
                // createtime can be null; when present it is sent in
                // Config.DefaultLongDatetimeFormat.
                if (this.session.createtime != null)
                    data.Add("visitorfirsttalktime", ((DateTime)(this.session.createtime)).ToString(Config.DefaultLongDatetimeFormat));
                data.Add("vip", session.viplv.ToString());
                data.Add("userauthority", Config.user_purview_format);
                data.Add("cookieid", this.session.cookieid.ToString());
                data.Add("acceptid", this.session.acceptid);
                data.Add("tagact", this.tagact);
                data.Add("tagid", this.tagid.ToString());
                string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=8&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

                string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);


                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0))
                {
                    return;
                }

                if (this.IsDisposed == false && this.IsHandleCreated == true)
                {
                    // BeginInvoke runs the handling on the UI thread. If the form is disposed or
                    // has no handle yet, nothing on screen changes, although the server has
                    // already answered.
                    this.BeginInvoke((new Action(() =>
                {
                    if (CheckData.Check_Bool(json["code"]) == true)
                    {
                        // Ordinal, case-sensitive match: only the exact text "1" counts, so "true"
                        // or " 1" do not.
                        bool isagentapply = (string.Compare(Convert.ToString(json["isagentapply"]), "1") == 0);
                        if (isagentapply == false)
                        {
                            // The cache entry is updated before the in-memory copy, so later cache
                            // reads see status 2 even if this instance is replaced.
                            Code.SessionCacheManager.UpdateSessionDataJsonField(this.session.visitorid.ToString(), "acceptstatus",
                               2);
                            this.session.acceptstatus = 2;
                            this.session.acceptstatustext = "已接入";

                            // Switching WAITACCEPT to NORMAL before serialising means the page
                            // gets NORMAL. The return stops the fallback below from opening the
                            // session a second time.
                            if (this.session.cachetype == Code.Models.CacheType.WAITACCEPT)
                            {
                                this.session.cachetype = Code.Models.CacheType.NORMAL;
                                (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("OpenSession(" + JsonConvert.SerializeObject(this.session, Newtonsoft.Json.Formatting.None) + ");");

                                (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("WaitAcceptContinueTask('" + this.session.visitorid + "', '" + this.session.sessionid + "', '" + (string.Compare(Convert.ToString(json["issendaccept"]), "1") == 0) + "');");

                                return;
                            }
                        }
                    }
                    //没有被成功申请接入的访客 打开新页面

                    (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("OpenSession(" + JsonConvert.SerializeObject(this.session, Newtonsoft.Json.Formatting.None) + ");");

                    (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("WaitAcceptContinueTask('" + this.session.visitorid + "', '" + this.session.sessionid + "', '" + (string.Compare(Convert.ToString(json["issendaccept"]), "1") == 0) + "');");
                })));
                }
            }
            else
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("visitorid", this.session.visitorid.ToString());
                data.Add("sessionid", this.session.sessionid.ToString());
                try { data.Add("chatbeginid", this.session.beginchatid.ToString()); }
                catch { }
                try { data.Add("chatendid", this.session.endchatid.ToString()); }
                catch { }

                if (this.session.baseinfo != null)
                {
                    data.Add("visitoremail", this.session.baseinfo.email);
                    data.Add("visitornickname", this.session.baseinfo.name);
                    data.Add("visitorqq", this.session.baseinfo.qq);
                    data.Add("visitortel", this.session.baseinfo.telephone);
                    data.Add("visitoraddress", this.session.baseinfo.address);
                }
                if (this.session.createtime != null)
                    data.Add("visitorfirsttalktime", ((DateTime)(this.session.createtime)).ToString(Config.DefaultLongDatetimeFormat));
                data.Add("vip", this.session.viplv.ToString());
                data.Add("userauthority", Config.user_purview_format);
                data.Add("cookieid", this.session.cookieid.ToString());

                // Unlike gettype=8, this request carries no columnid, acceptid, tagact or tagid.
                string url = Config.ServerURL + "/Server/Old/server.aspx?gettype=10&accountid=" + Config.AccountID + "&nocache=" + DateTime.Now.Ticks;

                string result = RequestCommon.HttpGetData(url, (Convert.ToInt64(Config.AccountID) % 20).ToString(), data);


                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                if (json == null || (string.Compare(Convert.ToString(json["type"]), "result", true) != 0))
                {
                    return;
                }

                // This branch has no BeginInvoke, so the page script runs on whichever thread
                // called SaveSessionCache.
                if (CheckData.Check_Bool(json["code"]) == true)
                {
                    bool isagentapply = (string.Compare(Convert.ToString(json["isagentapply"]), "1") == 0);
                    if (isagentapply == false)
                    {
                        Code.SessionCacheManager.UpdateSessionDataJsonField(this.session.visitorid.ToString(), "acceptstatus", 2);
                        this.session.acceptstatus = 2;
                        this.session.acceptstatustext = "已接入";

                        if (this.session.cachetype == Code.Models.CacheType.WAITACCEPT)
                        {
                            this.session.cachetype = Code.Models.CacheType.NORMAL;
                            (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("OpenSession(" + JsonConvert.SerializeObject(this.session, Newtonsoft.Json.Formatting.None) + ");");

                            (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("WaitAcceptContinueTask('" + this.session.visitorid + "', '" + this.session.sessionid + "', '" + (string.Compare(Convert.ToString(json["issendaccept"]), "1") == 0) + "');");

                            return;
                        }
                    }
                }
                //没有被成功申请接入的访客 打开新页面

                (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("OpenSession(" + JsonConvert.SerializeObject(this.session, Newtonsoft.Json.Formatting.None) + ");");

                (this.Chromium.Browser.GetFrame("mainframe")).ExecuteJavaScript("WaitAcceptContinueTask('" + this.session.visitorid + "', '" + this.session.sessionid + "', '" + (string.Compare(Convert.ToString(json["issendaccept"]), "1") == 0) + "');");
            }
        }

        #endregion
    }
}
