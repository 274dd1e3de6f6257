/*
 * Maps a URL to the first listed search engine domain it contains, or an empty string when the URL
 * is null, empty or matches none.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using System.Management;

namespace WCClient.Code.Common
{
    //判断一些常用设置的类
    public static partial class CheckData
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSearchEngine(string url)
        {
            string[] domains;
            string searchEngine = "";
            if (string.IsNullOrEmpty(url))
            {
                return searchEngine;
            }
            // Lowercasing makes the match case-insensitive, since every listed domain is
            // lowercase.
            url = url.ToLower();
            domains = new string[]
            {
                "baidu.com",
                "soso.com",
                "sogou.com",
                "google.com.hk",
                "google.cn",
                "google.com",
                "search.yahoo.com",
                "cn.bing.com",
                "bing.com",
                "youdao.com",
                "search.msn.com.cn",
                "www.iask.com"
            };
            for (int i = 0; i < domains.Length; i++)
            {
                string domain = domains[i];
                // The domain may appear anywhere in the URL, including its path or query.
                if (url.IndexOf(domain) > -1)
                {
                    searchEngine = domain;
                    break;
                }
            }
            return searchEngine;
        }
    }
}
