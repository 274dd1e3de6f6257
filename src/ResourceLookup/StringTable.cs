namespace ResourceLookup
{
    /// <summary>
    /// 隐藏字符串表的替身：按编号返回中性标记("s"+编号)，不含原文，也不解码
    /// </summary>
    internal static class StringTable
    {
        public static string kfkltptokUF(int id)
        {
            return "s" + id;
        }

        public static string GetString(int id)
        {
            return "s" + id;
        }

        public static string Get(int id)
        {
            return "s" + id;
        }
    }
}
