using System;
using System.Text;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 文本转换
    /// </summary>
    public static class VString
    {
        /// <summary>
        /// 文本(UTF-8)转 Base64
        /// </summary>
        public static string ToBase64String(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
    }
}
