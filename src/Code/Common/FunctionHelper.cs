namespace WCClient.Code.Common
{
    /// <summary>
    /// 加密字符串查找的替身：按密文返回中性标记（"d"+密文的散列），不含原文，也不解密
    /// </summary>
    public static class FunctionHelper
    {
        public static string DeEncryptionString(string text, string key)
        {
            uint hash = 2166136261u;
            foreach (char c in text ?? string.Empty)
            {
                hash = (hash ^ c) * 16777619u;
            }
            return "d" + hash.ToString("x8");
        }
    }
}
