/*
 * Payload classes for a data sync outcome: one carries the returned object, the other an error
 * text.
 */
namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 同步数据成功事件参数
    /// </summary>
    public class TelsaRenSynchDataSuccessEventArgs
    {
        public object data;
        public TelsaRenSynchDataSuccessEventArgs()
        {

        }
    }
    /// <summary>
    /// 同步错误事件参数
    /// </summary>
    public class TelsaRenSynchDataErrorEventArgs
    {
        public string Error;
        public TelsaRenSynchDataErrorEventArgs()
        {
            // Starts empty, not null, until an error is set.
            Error = "";
        }
    }
}
