namespace U2xHXJlPMTKU6RNsrd
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class YQ9nLjukkJuIpo8SxO
    {
        public static string MfLyXCQBxb()
        {
            return "MfLyXCQBxb";
        }

        public static string UcqyYoMxNQ()
        {
            return "UcqyYoMxNQ";
        }
    }
}
