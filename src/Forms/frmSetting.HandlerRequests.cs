/*
 * Wraps calls to the account's server handlers and converts setting lists into JSON for the
 * settings form. Nearly every request method builds a URL from Config.ServerURL, a handler path,
 * Config.AccountID and the current tick count. It then passes an action name, and sometimes a
 * dictionary of form values, to RequestCommon.HttpGetData and returns the raw response string
 * unchanged. JObject payloads always travel as compact JSON under the single key "paramvalue".
 * WeChat_Token_HttpRequest differs: it targets Config.MPHost with a cached access token, and it
 * sends nothing when no token is cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code;

namespace WCClient.Forms
{
    public partial class frmSetting : WinFormium
    {
        /// <summary>
        /// 获取可以设置的信息
        /// </summary>
        public string GetAllotOperatorList()
        {
            // The t value is DateTime.Now.Ticks, so each call yields a new query string; the
            // operation is named by the second argument, "GetAllotOperatorList", not by the URL.
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/AllotLeadsHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "GetAllotOperatorList");
        }

        /// <summary>
        /// Reads one setting fresh through GetSettings and returns the server's entry whose
        /// paramname equals param.paramname, or null when ret is non-zero, values is empty or no
        /// entry matches.
        /// </summary>
        public SettingParam GetParam(SettingParam param)
        {
            List<SettingParam> pnames = new List<SettingParam>();
            pnames.Add(param);
            string json = GetSettings(pnames);//不使用缓存
            JObject obj = null;
            // Only a ret of 0 counts as success; if the text read for ret is not an integer,
            // int.Parse throws, so a malformed response raises an exception rather than returning
            // null.
            bool hasitem = int.Parse(ReadJsonValues(json, "ret")) == 0;
            List<SettingParam> list;
            bool hasvalues = false;
            if (hasitem)
            {
                obj = JsonConvert.DeserializeObject(json) as JObject;
                hasvalues = false == IsNullOrEmptyJToken(obj["values"]);
            }
            // Makes hasvalues true only when ret was 0, which also guarantees obj was parsed
            // before values is read below.
            hasvalues = true == hasitem && hasvalues;
            if (hasvalues)
            {
                // The values token is turned back into text and deserialized as a list; with
                // duplicate names, Find returns the first match.
                list = JsonConvert.DeserializeObject<List<SettingParam>>(obj["values"].ToString());
                if (list != null)
                    return list.Find(delegate(SettingParam item) { return item.paramname == param.paramname; });
            }
            return null;

        }
        /// <summary>
        /// Produces one JSON property per entry in pnames, taking the value from the first pvalues
        /// entry with the same paramname, or "" when there is none or pvalues is null. For example,
        /// pnames [a, b] and pvalues [a="1"] give {"a":"1","b":""}. A repeated name in pnames just
        /// rewrites the same key. Entries that appear only in pvalues are dropped.
        /// </summary>
        public JObject ParamsToJObject(List<SettingParam> pnames, List<SettingParam> pvalues)
        {
            JObject obj = new JObject();
            SettingParam value = null;
            foreach (var item in pnames)
            {
                value = pvalues == null ? null : pvalues.Find(delegate(SettingParam p) { return p.paramname == item.paramname; });
                obj[item.paramname] = value != null ? value.paramvalue : "";
            }
            return obj;
        }
        /// <summary>
        /// Same matching as ParamsToJObject, applied to DouYinParamItem lists: missing values
        /// become "", and names found only in pvalues are ignored.
        /// </summary>
        public JObject DouYinParamsToJObject(List<DouYinParamItem> pnames, List<DouYinParamItem> pvalues)
        {
            JObject obj = new JObject();
            DouYinParamItem value = null;
            foreach (var item in pnames)
            {
                value = pvalues == null ? null : pvalues.Find(delegate(DouYinParamItem p) { return p.paramname == item.paramname; });
                obj[item.paramname] = value != null ? value.paramvalue : "";
            }
            return obj;
        }

        /// <summary>
        /// 米云中的公众号多开与云控
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string BindTelsaRen(JObject obj)
        {
            Dictionary<string, string> paramvalues = null;
            // BindTelsaRen and CancelBindTelsaRen post the same payload shape to
            // SettingHandler.ashx and differ only in the action name.
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/SettingHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            // The whole JObject is serialized with Formatting.None into one form value; obj must
            // not be null here, because ToString is called on it directly.
            paramvalues.Add("paramvalue", obj.ToString(Formatting.None));
            return RequestCommon.HttpGetData(url, "BindTelsaRenMPMulti", paramvalues);//加载米云中的公众号多开与云控
        }

        /// <summary>
        /// 取消米云中的公众号多开与云控
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string CancelBindTelsaRen(JObject obj)
        {
            Dictionary<string, string> paramvalues = null;
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/SettingHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("paramvalue", obj.ToString(Formatting.None));
            return RequestCommon.HttpGetData(url, "CancelBindTelsaRenMPMulti", paramvalues);//取消米云中的公众号多开与云控
        }

        /// <summary>
        /// Sends no form values, only the action name, to WBManageHandler.ashx.
        /// </summary>
        public string LoadTelsaRenBind()
        {
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadTelsaRenBind");//加载米云绑定列表
        }

        /// <summary>
        /// Adds a binding by sending the caller's JObject as compact JSON under "paramvalue"; the
        /// action name is what distinguishes it from TelsaRenBindCancel.
        /// </summary>
        public string TelsaRenBindAdd(JObject obj)
        {
            Dictionary<string, string> paramvalues = null;
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("paramvalue", obj.ToString(Formatting.None));
            return RequestCommon.HttpGetData(url, "TelsaRenBindAdd", paramvalues);//微商管理添加绑定米云
        }

        /// <summary>
        /// Same request shape as TelsaRenBindAdd, with the action "TelsaRenBindCancel".
        /// </summary>
        public string TelsaRenBindCancel(JObject obj)
        {
            Dictionary<string, string> paramvalues = null;
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("paramvalue", obj.ToString(Formatting.None));
            return RequestCommon.HttpGetData(url, "TelsaRenBindCancel", paramvalues);//微商管理取消绑定账号
        }
        /// <summary>
        /// Returns the handler's response text as is; parsing is left to the caller.
        /// </summary>
        public string LoadAppList()
        {
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadAppList");//微端管理获取应用列表
        }

        /// <summary>
        /// The app to remove is identified only by appkey.
        /// </summary>
        public string DelApp(string appkey)
        {
            Dictionary<string, string> paramvalues = null;
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("appkey", appkey);
            return RequestCommon.HttpGetData(url, "DelApp", paramvalues);//微商管理删除应用
        }

        /// <summary>
        /// 增加应用
        /// </summary>
        public string AddApp(string appname, string appurl)
        {
            Dictionary<string, string> paramvalues = null;
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            // A new app carries no appkey, only its name and URL.
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("appname", appname);
            paramvalues.Add("appurl", appurl);
            return RequestCommon.HttpGetData(url, "AddApp", paramvalues);//微商管理添加应用
        }

        /// <summary>
        /// 编辑应用
        /// </summary>
        public string EditApp(string appkey, string appname,string appurl)
        {
            Dictionary<string, string> paramvalues = null;
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            // Editing sends appkey together with the replacement name and URL.
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("appkey", appkey);
            paramvalues.Add("appname", appname);
            paramvalues.Add("appurl", appurl);
            return RequestCommon.HttpGetData(url, "EditApp", paramvalues);//微商管理编辑应用
        }
        /// <summary>
        /// The loaders from here to LoadBlackList share one pattern: WBManageHandler.ashx, no form
        /// values, and an action name matching the method name.
        /// </summary>
        public string LoadMPBind()
        {
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadMPBind");//微商管理 微信公众平台绑定
        }
        /// <summary>
        /// 微商管理加载账号
        /// </summary>
        public string LoadMPs()
        {
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadMPs");//微商管理总加载组
        }
        /// <summary>
        /// 微商管理加载账号
        /// </summary>
        public string LoadAllBind()
        {
            // The action sent is "LoadAllBind"; LoadMPs, above it, sends "LoadMPs", despite their
            // shared summary.
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadAllBind");//微商管理加载绑定的账号
        }
        /// <summary>
        /// 微商管理分档绑定账号
        /// </summary>
        public string LoadWBBind()
        {
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadWBBind");//微商管理加载档案绑定
        }

        /// <summary>
        /// 微商加载黑名单列表
        /// </summary>
        public string LoadBlackList()
        {
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WBManageHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            return RequestCommon.HttpGetData(url, "LoadBlackList");//微商管理加载黑名单
        }
        /// <summary>
        /// 获取微信HTTP请求结果，除了公众平台
        /// </summary>
        /// <param name="act">请求的动作</param>
        /// <param name="obj">传递的参数</param>
        public string WeChatHttpRequest(string act, JObject obj,string file="")
        {
            Dictionary<string, string> paramvalues = null;
            // Handles every WeChat action except the public-platform token calls, which go through
            // WeChat_Token_HttpRequest.
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WeChatHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            // A null obj still adds the "paramvalue" key, with a null value. The optional file
            // argument, "" by default, is passed straight through to HttpGetData.
            paramvalues.Add("paramvalue", obj == null ? null : obj.ToString(Formatting.None));
            return RequestCommon.HttpGetData(url, act, paramvalues, file);//请求微信
        }

        /// <summary>
        /// 获取微信HTTP请求结果，只有公众平台
        /// </summary>
        /// <param name="act">请求的动作</param>
        /// <param name="obj">传递的参数</param>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // The access token comes from SettingCacheManager. When it returns null, this method
            // makes no request and returns an empty string.
            TokenItem access_token = SettingCacheManager.GetMPAccessToken();
            Dictionary<string, string> paramvalues = null;
            string url;
            string result;
            bool hascache = (access_token != null);
            if (hascache)
            {
                paramvalues = new Dictionary<string, string>();
                paramvalues.Add("paramvalue", obj == null ? null : obj.ToString(Formatting.None));
                url = string.Format("{0}{1}?accountid={2}&t={3}&access_token={4}", "https://", Config.MPHost, Config.AccountID, DateTime.Now.Ticks, access_token.access_token);
                result = RequestCommon.HttpGetData(url, act, paramvalues, file);//请求微信
            }
            else
            {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// 获取微信HTTP请求结果，小程序平台
        /// </summary>
        public string WeChatProgramHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> paramvalues = null;
            // Same request shape as WeChatHttpRequest, sent to WeChatProgramHandler.ashx; a null
            // obj likewise sends a null "paramvalue".
            string url = string.Format("{0}{1}?accountid={2}&t={3}", Config.ServerURL, "Handlers/WeChatProgramHandler.ashx", Config.AccountID, DateTime.Now.Ticks);
            paramvalues = new Dictionary<string, string>();
            paramvalues.Add("paramvalue", obj == null ? null : obj.ToString(Formatting.None));
            return RequestCommon.HttpGetData(url, act, paramvalues, file);//请求微信
        }
    }

}
