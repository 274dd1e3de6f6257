namespace O3lO2q3sobUbvZp5Bo
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class KEP6yvpDIElbXrHwGB
    {
        public static string SPm9NwNiFR()
        {
            return "SPm9NwNiFR";
        }
    }
}
