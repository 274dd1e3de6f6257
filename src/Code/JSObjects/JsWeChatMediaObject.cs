/*
 * Holds private state for one part of a partial JSObject subclass: two JSON arrays, a flag that
 * starts false, and a list of reply-rule items.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 创建 JS与C#交互的类
    /// </summary>
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// Both JArray fields start null because they have no initializer.
        /// </summary>
        private JArray BuildSavedNotAutoAddedPersonnel;
        private JArray BuildSavedSubmittedPersonnel;
        private bool IsInitRule=false;
        private List<ReplyRuleItem> _objRuleItems;
    }
}
