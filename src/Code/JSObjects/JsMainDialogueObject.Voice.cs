using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject
    {
      
        /// <summary>
        /// 长按录制语音
        /// </summary>
        [JsMetodHandlerName("VALongpressRecord")]
        private void LongpressRecord(JObject data)
        {
        }
    }
}
