namespace WCClient.Code.Models
{
    /// <summary>
    /// 设置参数（按参数名与语言读取/保存设置）
    /// </summary>
    public class SettingParam
    {
        public string paramname { get; set; }
        public string lng { get; set; }
        public string paramvalue { get; set; }
        public long operatorid { get; set; }
    }
}
