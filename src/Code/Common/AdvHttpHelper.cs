using System;
using System.IO;
using System.Net;
using System.Text;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 按 HttpItem 发送请求。服务器返回错误状态时 HttpResult 中为该状态与响应文本，
    /// 连接失败时 StatusCode 为 0、Html 为错误信息
    /// </summary>
    public class AdvHttpHelper
    {
        public HttpResult GetHtml(HttpItem item)
        {
            HttpResult result = new HttpResult();
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
                request.Method = string.IsNullOrEmpty(item.Method) ? "GET" : item.Method.ToUpper();
                request.Timeout = item.Timeout;
                request.ReadWriteTimeout = item.ReadWriteTimeout;
                request.AllowAutoRedirect = item.Allowautoredirect;
                request.ServicePoint.Expect100Continue = item.Expect100Continue;
                if (item.Header != null)
                {
                    foreach (string key in item.Header.AllKeys)
                    {
                        request.Headers[key] = item.Header[key];
                    }
                }
                if (!string.IsNullOrEmpty(item.Accept)) request.Accept = item.Accept;
                if (!string.IsNullOrEmpty(item.ContentType)) request.ContentType = item.ContentType;
                if (request.Method == "POST" && item.Postdata != null)
                {
                    byte[] data = (item.PostEncoding ?? Encoding.UTF8).GetBytes(item.Postdata);
                    request.ContentLength = data.Length;
                    using (Stream rs = request.GetRequestStream())
                    {
                        rs.Write(data, 0, data.Length);
                    }
                }
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex)
                {
                    response = ex.Response as HttpWebResponse;
                    if (response == null) throw;
                }
                result.StatusCode = response.StatusCode;
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), item.Encoding ?? Encoding.UTF8))
                {
                    result.Html = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                result.Html = ex.Message;
            }
            finally
            {
                if (response != null) response.Close();
            }
            return result;
        }
    }
}
