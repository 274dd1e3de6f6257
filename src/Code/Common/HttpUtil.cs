using System;
using System.Collections.Generic;
using WCClient.Code.Models;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 不依附窗口的平台请求(抖音页面对象的关键词、群发、图片请求经此发往抖音平台 Config.DYHost；设置窗口的 DoYinHttpRequest 也经此)
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// 抖音平台请求(带抖音 access token)，没有token时不发送并返回空字符串
        /// </summary>
        public static string DoYinHttpRequest(string act, Dictionary<string, string> dicdata = null, string file = "")
        {
            TokenItem dYAccessToken = SettingCacheManager.GetDYAccessToken(true);
            if (dYAccessToken == null)
            {
                return "";
            }
            string api = string.Concat(new object[]
            {
                "http://",
                Config.DYHost,
                "/index.php?",
                Config.AccountID,
                "_",
                DateTime.Now.Ticks,
                "_token_",
                dYAccessToken.token
            });
            return RequestCommon.HttpGetData(api, act, dicdata, file);
        }
    }
}
