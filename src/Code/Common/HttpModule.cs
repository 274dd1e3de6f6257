using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 简单的HTTP表单提交
    /// </summary>
    public class HttpModule
    {
        /// <summary>
        /// 超时时间(毫秒)
        /// </summary>
        public int Timeout = 10000;

        /// <summary>
        /// 以表单编码(application/x-www-form-urlencoded)POST提交，返回响应文本(UTF-8)；请求失败时抛出异常
        /// </summary>
        public string SendPostRequest(string url, Dictionary<string, string> formData)
        {
            StringBuilder sb = new StringBuilder();
            if (formData != null)
            {
                foreach (KeyValuePair<string, string> kvp in formData)
                {
                    if (sb.Length > 0) sb.Append("&");
                    sb.Append(HttpUtility.UrlEncode(kvp.Key) + "=" + HttpUtility.UrlEncode(kvp.Value ?? string.Empty));
                }
            }
            byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = Timeout;
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;
            using (Stream rs = request.GetRequestStream())
            {
                rs.Write(data, 0, data.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
