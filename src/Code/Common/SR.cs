namespace WCClient.Code.Common
{
    /// <summary>
    /// 提示文字取值：原文不在源码中，按键返回键本身作为中性标记
    /// </summary>
    internal static class SR
    {
        public static string GetString(string key)
        {
            return key;
        }
    }
}
