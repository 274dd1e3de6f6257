using System;

namespace WCClient.Code
{
    /// <summary>
    /// 同步失败事件参数：Error 为错误代码或错误信息
    /// </summary>
    public class SynchDataErrorEventArgs : EventArgs
    {
        public string Error;
    }
}
