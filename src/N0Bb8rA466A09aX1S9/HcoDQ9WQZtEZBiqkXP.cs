namespace N0Bb8rA466A09aX1S9
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class HcoDQ9WQZtEZBiqkXP
    {
        public static string AppTitle
        {
            get { return "AppTitle"; }
        }
    }
}
