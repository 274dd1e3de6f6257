using System;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 转码完成事件参数
    /// </summary>
    public class EncodeFinishedEventArgs : EventArgs
    {
        public EncodedVA EncodedVAInfo { get; set; }
    }
}
