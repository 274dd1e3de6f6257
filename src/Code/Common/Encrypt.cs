using System;
using System.Globalization;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 访客ID时间部分的解码
    /// </summary>
    public static class Encrypt
    {
        /// <summary>
        /// 把访客ID开头的 18 位时间文本（yyyyMMddHHmmssffff）还原为时间；格式不符时抛出 FormatException
        /// </summary>
        public static DateTime TraDecrypt(string text)
        {
            return DateTime.ParseExact(text, "yyyyMMddHHmmssffff", CultureInfo.InvariantCulture);
        }
    }
}
