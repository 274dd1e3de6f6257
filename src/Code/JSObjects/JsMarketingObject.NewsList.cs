/*
 * Lets script in the embedded Chromium page ask for a paged news list and start a new news item,
 * with both requests running on the current marketing form's UI thread. SearchNewsList reads
 * paging and keyword values from the JSON argument and fetches the list from the API. It then
 * parses the reply and either calls a failure handler on the control or sends a JSON page summary
 * back into the page. NewsItemCreate builds script from a caller-supplied value and
 * frmmp.MediaContent. Both methods do nothing when no marketing form is current.
 */
using System;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml;

namespace WCClient.Code.JSObjects
{
    public partial class JsMarketingObject:JSObject
    {
        public void SearchNewsList(JObject data)
        {
            // Without a current form there is nothing to marshal onto, so the request is dropped
            // silently.
            if (frmMarketing.Current == null)
                return;
            frmMarketing.Current.BeginInvoke(new Action(() =>
            {
                ((Net.HtmlUI.WinFormium)inControl).Chromium.ExecuteJavascript("412640".ToString());
                int pagesize = CheckData.Check_Int((data["37488".ToString()])), pageindex = CheckData.Check_Int((data["161854".ToString()]));
                string k = CheckData.Check_String(data["67150".ToString()]);
                // Operator ID, account ID, keyword, page size and page index are passed to the
                // format string in that order.
                string url = string.Format(string.Concat(GetApiUrl(), "412696".ToString()), Config.OperatorID, Config.AccountID, k, pagesize, pageindex);
                string content = ((frmMarketing)inControl).Get(url);
                // An empty reply ends the call without telling the page anything.
                if (string.Compare("", content) == 0)
                    return;
                JObject jobj = JsonConvert.DeserializeObject(content) as JObject;
                // This is checked after the fetch because the control may have closed while the
                // request ran.
                if (!((Control)inControl).IsHandleCreated || ((Control)inControl).IsDisposed)
                    return;
                if (jobj == null)
                {
                    ((Control)inControl).BeginInvoke(new Action(OnNewsListLoadFailed));
                    return;
                }
                // A nonzero value under this key is treated as a request failure.
                if (Convert.ToInt32(jobj["3110".ToString()]) != 0)
                {
                    ((Control)inControl).BeginInvoke(new Action(OnNewsListRequestFailed));
                    return;
                }
                // The list payload is a JSON string nested inside the reply, so it is parsed a
                // second time; if it is not an array, nothing is reported.
                JArray obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(jobj["49732".ToString()]["69438".ToString()])) as JArray;
                if (obj_data == null)
                    return;
                ((Control)inControl).BeginInvoke(new Action(() =>
                {
                    int total = CheckData.Check_Int(jobj["49732".ToString()]["412870".ToString()]);
                    // The count rounds up so that a partial last page still counts: a total of 45
                    // with a page size of 20 gives ceil(2.25) = 3.
                    int pagecount = (int)Math.Ceiling((double)total / (double)pagesize);
                    JObject result = new JObject();
                    result.Add("49732".ToString(), obj_data == null ? null : JToken.FromObject(obj_data));
                    result.Add("12722".ToString(), pageindex);
                    result.Add("12778".ToString(), pagecount);
                    result.Add("12800".ToString(), total);
                    ((Net.HtmlUI.WinFormium)inControl).Chromium.ExecuteJavascript(String.Concat("412894".ToString(), JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter), "702".ToString()));
                }));
            }));
        }
        /// <summary>
        /// 新建图文
        /// </summary>
        /// <param name="data"></param>
        public void NewsItemCreate(JObject data)
        {
            if (frmMarketing.Current == null)
                return;
            
            frmMarketing.Current.BeginInvoke(new Action(() =>
            {
                ((Net.HtmlUI.WinFormium)inControl).Chromium.ExecuteJavascript(String.Concat(CheckData.Check_String(data["113378".ToString()]), "390762".ToString(), frmmp.MediaContent, "702".ToString()));
            }));
        
        }
    }
}
