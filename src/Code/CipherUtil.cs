using WCClient.Code.Common;

namespace WCClient.Code
{
    /// <summary>
    /// 登录凭据摘要
    /// </summary>
    public static class CipherUtil
    {
        /// <summary>
        /// 当前登录会话(SID)的 SHA1，主页面加载完成时交给页面
        /// </summary>
        public static string CookieToSHA1()
        {
            return Encryption.SHA_1(Config.SID.ToString());
        }
    }
}
