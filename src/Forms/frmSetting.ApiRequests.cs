/*
 * Wraps the settings form's server calls: each request method builds a URL from the account's
 * server address and id plus a tick-based query value, then hands an action name, optional form
 * fields and an optional file to RequestCommon.HttpGetData and returns its raw response string
 * unparsed. JSON payloads travel as one compact "data" field. GetParam reads a single setting back
 * through GetSettings, and the two ParamsToJObject helpers flatten name/value lists into a JObject
 * for sending. No state is kept between calls; Config is read afresh each time, so a changed
 * account or server takes effect on the next request.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.Formula;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmSetting : WinFormium
    {

        public string GetAllotOperatorList()
        {
            
            // The "_" value is the current tick count, so every call produces a different URL and
            // a cached response cannot be reused for a later request.
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "GetAllotOperatorList");
            return str;
        }

        /// <summary>
        /// Returns null when the reply lacks "resultcode", when the account is reported as a main
        /// account, or when no returned entry matches param.paramname; only a non-main account can
        /// yield a value.
        /// </summary>
        public SettingParam GetParam(SettingParam param)
        {
            bool ismain = true;
            JObject obj = null;
            List<SettingParam> list = new List<SettingParam>();
            list.Add(param);
            // GetSettings is given a one-item list, so the reply's "data" array is expected to
            // describe just this parameter, though the lookup below still matches by name.
            string data = GetSettings(list, 1);
            // A plain substring test decides whether the reply is JSON worth parsing; any other
            // text leaves obj null and the method returns null.
            if (data.IndexOf("resultcode") != -1)
            {
                obj = JsonConvert.DeserializeObject(data) as JObject;
                // The flag is compared as text, so only the exact string "true" counts as a main
                // account; "True" or 1 would not.
                ismain = obj.Properties().FirstOrDefault(t => t.Name == "ismainaccount").Value.ToString() == "true";
            }
            List<SettingParam> objlist = null;
            if (obj != null && !ismain)
            {
                // The "data" token is re-serialized and parsed again into typed SettingParam
                // objects so List.Find can match by paramname.
                objlist = JsonConvert.DeserializeObject<List<SettingParam>>(obj["data"].ToString());
            }
            // The null-conditional keeps a main-account or unparsed reply from throwing here and
            // turns it into a null result.
            SettingParam result = objlist?.Find(t => t.paramname == param.paramname);

            return result;
        }

        /// <summary>
        /// The output has one key per entry in pnames, in that order, filled from the first pvalues
        /// entry with the same name or "" if none. Example: pnames [a, b] with pvalues [a=1, c=9]
        /// gives {"a":"1","b":""}; c is dropped because only pnames decides the keys.
        /// </summary>
        public JObject ParamsToJObject(List<SettingParam> pnames, List<SettingParam> pvalues)
        {
            JObject obj = new JObject();
            SettingParam val = null;
            foreach (var item in pnames)
            {
                // A null pvalues list is allowed and gives every key an empty string.
                val = pvalues == null ? null : pvalues.Find(cnt => cnt.paramname == item.paramname);
                // A name repeated in pnames writes the same key twice with the same value, so the
                // object still holds it once.
                obj[item.paramname] = val != null ? val.paramvalue : "";
            }
            return obj;
        }
        /// <summary>
        /// Same mapping as ParamsToJObject, for DouYinParamItem lists: keys come from pnames and
        /// missing values become "".
        /// </summary>
        public JObject DouYinParamsToJObject(List<DouYinParamItem> pnames, List<DouYinParamItem> pvalues)
        {
            JObject obj = new JObject();
            DouYinParamItem val = null;
            foreach (var item in pnames)
            {
                val = pvalues == null ? null : pvalues.Find(cnt => cnt.paramname == item.paramname);
                obj[item.paramname] = val != null ? val.paramvalue : "";
            }
            return obj;
        }

        public string BindTelsaRen(JObject obj)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            // Formatting.None sends the object as a single compact line inside the "data" form
            // field.
            requestdata.Add("data", obj.ToString(Newtonsoft.Json.Formatting.None));
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            // The second argument is the action name that tells the endpoint which operation to
            // run; the URL itself is the same for every method here.
            string str = RequestCommon.HttpGetData(posturl, "BindTelsaRen", requestdata);
            return str;
        }

        public string CancelBindTelsaRen(JObject obj)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("data", obj.ToString(Newtonsoft.Json.Formatting.None));
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, "CancelBindTelsaRen", requestdata);
            return str;
        }

        public string LoadTelsaRenBind()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadTelsaRenBind");
            return str;
        }

        public string TelsaRenBindAdd(JObject obj)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("data", obj.ToString(Newtonsoft.Json.Formatting.None));
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, "TelsaRenBindAdd", requestdata);
            return str;
        }

        public string TelsaRenBindCancel(JObject obj)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("data", obj.ToString(Newtonsoft.Json.Formatting.None));
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, "TelsaRenBindCancel", requestdata);
            return str;
        }

        public string LoadAppList()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadAppList");
            return str;
        }

        /// <summary>
        /// Only the app key is sent, so the server identifies the app to remove by that key alone.
        /// </summary>
        public string DelApp(string appkey)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("appkey", appkey);
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, "DelApp", requestdata);
            return str;
        }

        public string AddApp(string appname, string appurl)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("appname", appname);
            requestdata.Add("appurl", appurl);
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, "AddApp", requestdata);
            return str;
        }

        /// <summary>
        /// Same fields as AddApp plus appkey, which picks the existing app to update.
        /// </summary>
        public string EditApp(string appkey, string appname, string appurl)
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("appname", appname);
            requestdata.Add("appurl", appurl);
            requestdata.Add("appkey", appkey);
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, "EditApp", requestdata);
            return str;
        }

        public string LoadMPBind()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadMPBind");
            return str;
        }

        public string LoadMPs()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadMPs");
            return str;
        }

        public string LoadAllBind()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadAllBind");
            return str;
        }

        public string LoadWBBind()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadWBBind");
            return str;
        }


        public string LoadBlackList()
        {
            string geturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(geturl, "LoadBlackList");
            return str;
        }

        /// <summary>
        /// Generic form of the calls above: the caller supplies the action name, an optional JSON
        /// payload and an optional file path.
        /// </summary>
        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();

            // A null obj still adds the "data" key, with a null value, rather than leaving it out.
            requestdata.Add("data", obj == null ? null : obj.ToString(Newtonsoft.Json.Formatting.None));
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, act, requestdata, file);
            return str;
        }


        /// <summary>
        /// Unlike the other requests, this goes to Config.MPHost over plain http and carries the
        /// cached access token in the query string.
        /// </summary>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // If no token is available the method returns "" at once and sends nothing, so callers
            // cannot tell this case apart from an empty server reply.
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);

            if (token == null)
                return "";

            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("data", obj == null ? null : obj.ToString(Newtonsoft.Json.Formatting.None));
            // The token's JSON is URL-encoded before being appended as TokenIndex, since raw
            // braces, quotes and colons are not valid in a query value.
            string posturl = "http://" + Config.MPHost + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString() + "&TokenIndex=" + WeChatUtils.ToUrlEncode(token.ToJson().ToString());
            string str = RequestCommon.HttpGetData(posturl, act, requestdata, file);
            return str;
        }

        /// <summary>
        /// Builds and sends exactly the same request as WeChatHttpRequest; only the method name
        /// differs.
        /// </summary>
        public string WeChatProgramHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> requestdata = new Dictionary<string, string>();
            requestdata.Add("data", obj == null ? null : obj.ToString(Newtonsoft.Json.Formatting.None));
            string posturl = Config.ServerURL + "/" + Config.AccountID.ToString() + "/error.api?_=" + DateTime.Now.Ticks.ToString();
            string str = RequestCommon.HttpGetData(posturl, act, requestdata, file);
            return str;
        }

    }
}
