namespace s30DKUxc3TiQUNiwbXv
{
    /// <summary>
    /// 隐藏字符串表的替身：按编号返回中性标记("s"+编号)，不含原文，也不解码
    /// </summary>
    internal static class Agm0O2xlrXeyA4AtOK4
    {
        public static string I39m704EPVs(int id)
        {
            return "s" + id;
        }
    }
}
