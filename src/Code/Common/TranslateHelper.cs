using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 消息翻译：请求外部翻译服务(地址为个人设置 TranslateURL)
    /// </summary>
    public class TranslateHelper
    {
        /// <summary>
        /// 翻译文本，未设置服务地址、请求失败或服务返回错误时返回空串(调用方保留原文)
        /// </summary>
        /// <param name="text">原文</param>
        /// <param name="from">原文语言，auto 为自动识别</param>
        /// <param name="to">译文语言</param>
        public static string Translate(string text, string from, string to)
        {
            try
            {
                if (string.IsNullOrEmpty(text) || Config.UserSetting == null || string.IsNullOrEmpty(Config.UserSetting.TranslateURL))
                {
                    return string.Empty;
                }
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("q", HttpUtility.UrlEncode(text));
                param.Add("from", from);
                param.Add("to", to);
                string ret = RequestCommon.HttpGetData(Config.UserSetting.TranslateURL, "translate", param);
                JObject json = JsonConvert.DeserializeObject(ret) as JObject;
                if (json == null || CheckData.Check_Bool(json["error"]) || json["data"] == null || json["data"].Type != JTokenType.Object)
                {
                    return string.Empty;
                }
                return CheckData.Check_String(json["data"]["dst"]);
            }
            catch (Exception ex)
            {
                LogHelper.Log("翻译出错:" + ex.ToString());
                return string.Empty;
            }
        }
    }
}
