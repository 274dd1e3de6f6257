using System;

namespace WCClient.Code
{
    /// <summary>
    /// 同步成功事件参数：data 为本次同步的数据(DummySynchData)
    /// </summary>
    public class SynchDataSuccessEventArgs : EventArgs
    {
        public object data;
        /// <summary>
        /// 同步进度(0-100)
        /// </summary>
        public int percent;
    }
}
