using System;
using System.Threading;
using WCClient.Code.Common;

namespace WCClient.Code
{
    /// <summary>
    /// 后台任务执行
    /// </summary>
    public static class CommonPlatform
    {
        /// <summary>
        /// 在线程池中执行任务；cts 已取消时不执行。任务中的异常记录日志
        /// </summary>
        public static void ConListExcuting(Action action, CancellationTokenSource cts)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                if (cts != null && cts.IsCancellationRequested) return;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("后台任务异常：" + ex.ToString());
                }
            });
        }
    }
}
