namespace WCClient.Code.Models
{
    /// <summary>
    /// 云任务（会话缓存 CloudTask 的模型，按 id 存取）
    /// </summary>
    public class DummyCloudTaskItem
    {
        public long id { get; set; }
        public string ConfigModel { get; set; }
    }
}
