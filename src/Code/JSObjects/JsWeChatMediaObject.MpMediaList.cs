/*
 * Fetches one page of a media list from a remote search endpoint and passes it to the embedded
 * browser page. GetMPMediaList turns the page request into an offset-based post body, adds a
 * cached access token, and sends it through the host form. It then unpacks a nested JSON reply. A
 * failed reply, a rejected token and success each end in a call marshalled onto the form's thread
 * with BeginInvoke, and a rejected token is cleared from the cache first.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Remote;
using WCClient.Code;
using WCClient.Code.Common;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        public void GetMPMediaList(JObject data)
        {
            string search = (string)CheckData.Check_String(data["search"]);
            int number = CheckData.Check_Int(data["page"]);
            int perpage = CheckData.Check_Int(data["maxpage"]);
            string baseurl = (string)CheckData.Check_String(data["baseurl"]);
            string key = (string)CheckData.Check_String(data["key"]);
            string keyWord = (string)CheckData.Check_String(data["keyWord"]);

            JObject postdata = new JObject();
            // Pages are 1-based: page 3 with maxpage 20 gives offset 40.
            postdata.Add("offset", (JToken)((number - 1) * perpage));
            postdata.Add("page_size", (JToken)perpage);
            postdata.Add("search", (JToken)search);
            postdata.Add("baseurl", (JToken)baseurl);
            postdata.Add("key", (JToken)key);
            postdata.Add("keyWord", (JToken)keyWord);

            var tokenitem = SettingCacheManager.GetMPAccessToken(true);
            // Without a token nothing is sent and the page gets no callback.
            if (tokenitem == null)
                return;

            postdata.Add("token", (JToken)(string)CheckData.Check_String(tokenitem.token));

            string strReturn = hostForm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/acct/searchfilecallback", postdata, "");
            if (string.Compare("", strReturn) == 0)
                return;

            JObject obj = JsonConvert.DeserializeObject(strReturn) as JObject;
            // A form without a handle or already disposed can't take BeginInvoke, so the reply is
            // dropped.
            if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                return;

            if (obj == null)
            {
                hostForm.BeginInvoke(new Action(OnMPMediaRequestFailed));
                return;
            }

            bool error = Convert.ToBoolean(obj["error"]);
            if (error)
            {
                if (obj["code"].ToString() == "invalid_token")
                {
                    // Cleared before the handler is queued, so the cache no longer holds the
                    // rejected token.
                    SettingCacheManager.ResetMPAccessToken();
                    hostForm.BeginInvoke(new Action(OnMPAccessTokenExpired));
                    return;
                }
                hostForm.BeginInvoke(new Action(OnMPMediaError));
                return;
            }

            // The data field is itself a JSON string, so it is parsed a second time.
            var objdata = JsonConvert.DeserializeObject((string)CheckData.Check_String(obj["data"])) as JObject;
            if (objdata == null)
                return;

            string medialist;
            try
            {
                // Re-serialised without indentation so it can be spliced into the script text;
                // unparseable content ends the call with no callback.
                medialist = JToken.Parse((string)CheckData.Check_String(objdata["hex_md5"])).ToString(Formatting.None);
            }
            catch (JsonReaderException)
            {
                return;
            }

            int total = CheckData.Check_Int(objdata["total"]);
            // Rounds up: 45 items at 20 per page gives 3 pages.
            int totalpage = (int)Math.Ceiling((double)((double)total / (double)perpage));
            hostForm.BeginInvoke(new Action(() =>
            {
                hostForm.Chromium.Browser.GetFrame("MainFrame").ExecuteJavaScript("ShowMPMedia(" + medialist + "," + totalpage.ToString() + "," + total.ToString() + "," + number.ToString() + ")");
            }));
        }
    }
}
