using System;

namespace WCClient
{
    /// <summary>
    /// 后台任务
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// 在线程池上执行，不等待结果
        /// </summary>
        public static IAsyncResult BackgroundBeginTask(Action action, AsyncCallback callback, object state)
        {
            return action.BeginInvoke(callback, state);
        }
    }
}
