namespace n9FZwOeu7L4jkYcQ39x
{
    /// <summary>
    /// 隐藏字符串表的替身：按编号返回中性标记("s"+编号)，不含原文，也不解码
    /// </summary>
    internal static class zAZnaUe5xyDP8RUNLHu
    {
        public static string Mp4RidGITrB(int id)
        {
            return "s" + id;
        }
    }
}
