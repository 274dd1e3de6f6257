namespace WCClient.Code
{
    /// <summary>
    /// 设置缓存(码表)的类别，与 SettingCacheManager.KEY_SETTING 组成查询条件
    /// </summary>
    public enum SETTING_CACHE_TYPE
    {
        WECHAT_TALK_SUPPLIER
    }
}
