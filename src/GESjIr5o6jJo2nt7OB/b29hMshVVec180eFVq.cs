namespace GESjIr5o6jJo2nt7OB
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class b29hMshVVec180eFVq
    {
        public static string IRxQkJTm12()
        {
            return "IRxQkJTm12";
        }

        public static string aBdQFly75t()
        {
            return "aBdQFly75t";
        }

        public static string fehQ9WZiae()
        {
            return "fehQ9WZiae";
        }

        public static string ha4QTMyGsS()
        {
            return "ha4QTMyGsS";
        }

        public static string mVyQQoBr9Q()
        {
            return "mVyQQoBr9Q";
        }

        public static string r8w0ud11yW()
        {
            return "r8w0ud11yW";
        }

        public static string sG9QdgSbkI()
        {
            return "sG9QdgSbkI";
        }
    }
}
