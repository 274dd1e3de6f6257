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
            string[] array;
            string text = "";
            // A null or empty address returns an empty string, the same result as no match.
            if (string.IsNullOrEmpty(url))
            {
                return text;
            }
            // Every entry is lower case, so lowering the address makes matching ignore case.
            url = url.ToLower();
            // The first entry found anywhere in the address wins, so google.com.hk and cn.bing.com
            // must stay ahead of google.com and bing.com.
            string[] array2 = new string[]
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
            array = array2;
            for (int i = 0; i < array.Length; i++)
            {
                string text2 = array[i];
                if (url.IndexOf(text2) > -1)
                {
                    text = text2;
                    break;
                }
            }
            return text;
        }
    }
}
