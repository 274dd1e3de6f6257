namespace WCClient.Code
{
    /// <summary>
    /// 语言文字：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class Language
    {
        public static readonly string LANG_UI_GettingInformationFailed = "LANG_UI_GettingInformationFailed";

        internal class Lng
        {
            public static readonly Lng Instance = new Lng();

            public string MenuLng_CN
            {
                get { return "MenuLng_CN"; }
            }

            public string MenuLng_EN
            {
                get { return "MenuLng_EN"; }
            }

            public string MenuLng_TW
            {
                get { return "MenuLng_TW"; }
            }
        }
    }
}
