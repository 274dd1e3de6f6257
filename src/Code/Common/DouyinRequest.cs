using System.Collections.Generic;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 抖音关键词回复与群发的请求(Config.Do() 取得)：每项以方法名为动作发往抖音平台，返回平台应答原文
    /// </summary>
    public class DouyinRequest
    {
        /// <summary>群发记录</summary>
        public string GetDySendMasLogList(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("GetDySendMasLogList", dic);
        }

        /// <summary>群发明细</summary>
        public string GetDyMasDetails(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("GetDyMasDetails", dic);
        }

        /// <summary>删除群发记录</summary>
        public string DelDymaslog(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("DelDymaslog", dic);
        }

        /// <summary>取消群发</summary>
        public string CancelDySendMasLog(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("CancelDySendMasLog", dic);
        }

        /// <summary>新建群发</summary>
        public string AddDyMasLog(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("AddDyMasLog", dic);
        }

        /// <summary>回复关键词(分页)</summary>
        public string DouyinKeyWordReply(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("DouyinKeyWordReply", dic);
        }

        /// <summary>所有回复关键词</summary>
        public string DouyinKeyAllWordReply(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("DouyinKeyAllWordReply", dic);
        }

        /// <summary>新建回复关键词</summary>
        public string DouyinAddWordReply(Dictionary<string, string> dic)
        {
            return HttpUtil.DoYinHttpRequest("DouyinAddWordReply", dic);
        }
    }
}
