namespace l8Km4UkicCvg1go4Re
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class d2b9WHSeJhjsQSIHGN
    {
        public static string R3O2hcO4J5()
        {
            return "R3O2hcO4J5";
        }

        public static string lk3TZVpybe()
        {
            return "lk3TZVpybe";
        }
    }
}
