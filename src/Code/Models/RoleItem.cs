namespace WCClient.Code.Models
{
    /// <summary>
    /// 角色及其权限位
    /// </summary>
    public class RoleItem
    {
        public long roleid { get; set; }
        public string Name { get; set; }
        public long permission { get; set; }
        public long permission1 { get; set; }
        public long permission2 { get; set; }
        public long permission4 { get; set; }
        public string plist { get; set; }
        public string gzhplist { get; set; }
        public string xcxplist { get; set; }
        public string Setting { get; set; }
        public string GroupRange { get; set; }
    }
}
