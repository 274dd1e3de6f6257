using System;

namespace WCClient.Code.Controls
{
    /// <summary>
    /// 界面调用：页面回调中的工作交给线程池执行，回调立即返回
    /// </summary>
    public static class UIHelper
    {
        public static IAsyncResult Invoke(Action action, AsyncCallback callback, object state)
        {
            return action.BeginInvoke(callback, state);
        }
    }
}
