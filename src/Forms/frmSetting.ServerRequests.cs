using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using StringResource = StringResources;

namespace WCClient.Forms
{
    public partial class frmSetting : Net.HtmlUI.WinFormium
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string UpdateSettings(List<object> parms, long groupid = 1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            var jarr = Newtonsoft.Json.JsonConvert.SerializeObject(
                parms,
                Newtonsoft.Json.Formatting.None
                );
            param.Add(StringResource.Get(38040), groupid.ToString());
            param.Add(StringResource.Get(10614), HttpUtility.UrlEncode(jarr));

            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43522),
                    param
                );
        }

        /// <summary>
        /// 获取分配的账号
        /// </summary>
        /// <returns>账号列表</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAllotOperatorList()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43554),
                    null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SettingParam GetParam(SettingParam param)
        {
            var settingParams = new List<SettingParam>();
            settingParams.Add(param);
            var settingsJson = this.GetSettings(settingParams, 1);
            if (string.Compare(StringResource.Get(27406), settingsJson) == 0)
            {
                return null;
            }
            JObject json = JsonConvert.DeserializeObject(settingsJson) as JObject;
            if ((bool)json[StringResource.Get(27432)])
            {
                return null;
            }

            List<SettingParam> settings = JsonConvert.DeserializeObject<List<SettingParam>>(json[StringResource.Get(27486)].ToString());
            if (settings == null)
            {
                return null;
            }
            return settings.Find(item => item.paramname == param.paramname);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public JObject ParamsToJObject(List<SettingParam> pnames, List<SettingParam> pvalues)
        {
            var json = new JObject();
            foreach (var item in pnames)
            {
                SettingParam settingParam = null;
                settingParam = pvalues?.Find(ii => ii.paramname == item.paramname);
                json[item.paramname] = settingParam != null ? settingParam.paramvalue : "";
            }
            return json;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public JObject DouYinParamsToJObject(List<MiniParamItem> pnames, List<MiniParamItem> pvalues)
        {
            var json = new JObject();
            foreach (var item in pnames)
            {
                MiniParamItem settingParam = null;
                settingParam = pvalues?.Find(ii => ii.paramname == item.paramname);
                json[item.paramname] = settingParam != null ? settingParam.paramvalue : "";
            }
            return json;
        }
        /// <summary>
        /// 米云绑定微信
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string BindTelsaRen(JObject obj)
        {
            Dictionary<string, string> param = null;
            var url = WCClient.Code.Config.ServerURL + StringResource.Get(38058) + WCClient.Code.Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(10614), HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43592),
                    param
                );
        }
        /// <summary>
        /// 米云取消绑定微信
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string CancelBindTelsaRen(JObject obj)
        {
            Dictionary<string, string> param = null;
            var url = WCClient.Code.Config.ServerURL + StringResource.Get(38058) + WCClient.Code.Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(10614), HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            return RequestCommon.HttpGetData(url, StringResource.Get(43614), param);
        }
        /// <summary>
        /// 加载米云绑定情况
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadTelsaRenBind()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43648),
                    null);
        }
        /// <summary>
        /// 米云绑定UC
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string TelsaRenBindAdd(JObject obj)
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            Dictionary<string, string> param = null;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(10614), HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43678),
                    param
                );
        }
        /// <summary>
        /// 米云绑定取消
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string TelsaRenBindCancel(JObject obj)
        {
            Dictionary<string, string> param = null;
            var url = WCClient.Code.Config.ServerURL + StringResource.Get(38058) + WCClient.Code.Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(10614), HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43706),
                    param
                );
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadAppList()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43740),
                    null);
        }
        /// <summary>
        /// 删除应用
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string DelApp(string appkey)
        {
            Dictionary<string, string> param = null;
            string url = null;

            param = new Dictionary<string, string>();

            param.Add(StringResource.Get(43758), appkey);
            url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43774),
                    param
                );
        }

        /// <summary>
        /// 添加APP
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string AddApp(string appname, string appurl)
        {
            Dictionary<string, string> param = null;
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(43790), appname);
            param.Add(StringResource.Get(43808), appurl);
            return RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43824),
                    param
                );
        }

        /// <summary>
        /// 编辑APP
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string EditApp(string appkey, string appname, string appurl)
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            Dictionary<string, string> param = null;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(43758), appkey);
            param.Add(StringResource.Get(43790), appname);
            param.Add(StringResource.Get(43808), appurl);

            return RequestCommon.HttpGetData(
                        url,
                        StringResource.Get(43840),
                        param
                    );
        }
        /// <summary>
        /// 加载公众号绑定情况
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadMPBind()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43862),
                    null);
        }
        /// <summary>
        /// 加载公众号列表
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadMPs()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43886),
                    null);
        }
        /// <summary>
        /// 加载绑定情况
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadAllBind()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43902),
                    null);
        }
        /// <summary>
        /// 加载网吧绑定情况
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadWBBind()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43922),
                    null);
        }
        /// <summary>
        /// 加载黑名单
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadBlackList()
        {
            var url = Config.ServerURL + StringResource.Get(38058) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    StringResource.Get(43946),
                    null);
        }
        /// <summary>
        /// 微信HTTP请求
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> param = null;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(10614), (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            var url = Config.ServerURL + StringResource.Get(10628) + Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    act,
                    param,
                    file
                );
        }
        //-微信公众号请求
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            var tokenObj = WCClient.Code.SettingCacheManager.GetMPAccessToken(true);
            if (tokenObj == null)
            {
                return "";
            }
            Dictionary<string, string> param = null;
            param = new Dictionary<string, string>();
            param.Add(StringResource.Get(10614), (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            var url = StringResource.Get(10716) + WCClient.Code.Config.MPHost + StringResource.Get(10734) + WCClient.Code.Config.AccountID + StringResource.Get(10704) + DateTime.Now.Ticks + StringResource.Get(10890) + tokenObj.token;
            return WCClient.Code.RequestCommon.HttpGetData(
                    url,
                    act,
                    param,
                    file
                );
        }
    }
}
