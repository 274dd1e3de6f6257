using System.Text.RegularExpressions;
using WCClient.Code.Common;

namespace WCClient
{
    /// <summary>
    /// 页面传来的文字与外部浏览器
    /// </summary>
    public static class WindowsAPIHelper
    {
        /// <summary>
        /// \uXXXX 转为文字
        /// </summary>
        public static string ConvertUnicodeToStr(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", m => ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        public static void OpenBrowse(string url)
        {
            FormHelper.OpenUrl(url);
        }
    }
}
