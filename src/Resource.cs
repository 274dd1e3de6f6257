namespace WCClient
{
    /// <summary>
    /// 隐藏文字取值类的替身：按编号的文字成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class Resource
    {
        public static readonly string cstr83 = "cstr83";
        public static readonly string cstr84 = "cstr84";
        public static readonly string cstr86 = "cstr86";
        public static readonly string cstr88 = "cstr88";
        public static readonly string cstr93 = "cstr93";
        public static readonly string cstr106 = "cstr106";
        public static readonly string cstr112 = "cstr112";
        public static readonly string cstr121 = "cstr121";
        public static readonly string cstr129 = "cstr129";
        public static readonly string cstr130 = "cstr130";
        public static readonly string cstr131 = "cstr131";
        public static readonly string cstr145 = "cstr145";
        public static readonly string cstr203 = "cstr203";
        public static readonly string cstr258 = "cstr258";
        public static readonly string cstr265 = "cstr265";
    }
}
