using System;
using System.Collections.Generic;
using WCClient.Code.Models;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 不依附窗口的平台请求(抖音页面对象的关键词、群发、图片请求经此发往抖音平台 Config.DYHost)
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// 抖音平台请求：地址与令牌同设置窗口的 DoYinHttpRequest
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
