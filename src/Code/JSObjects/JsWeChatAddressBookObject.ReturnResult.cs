/*
 * Turns a raw address-book result into a JavaScript callback: it parses the string, stops unless a
 * status flag passes, rebuilds any embedded user list through WUserItem, tags the payload with the
 * method name and runs the call in a browser frame.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using s30DKUxc3TiQUNiwbXv;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// js访问Net对象
    /// </summary>
    public partial class JsWeChatAddressBookObject : JSObject
    {
        private void ReturnAddressBookResult(string ret, string method)
        {
            JObject result = RnAmj2OeXne(ret);

            // When the flag check fails, the method returns and no JavaScript is run.
            if (!CheckData.Check_Bool(result[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8476)]))
            {
                return;
            }

            // The payload is a JSON string nested inside the result, so it is parsed a second
            // time.
            JObject c = JsonConvert.DeserializeObject<JObject>(result[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27640)].ToString());

            if (CheckData.Check_String(c[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(409630)]) != "")
            {
                // The list is stored in RThmjCZrQNJ and written back as a serialized string, so
                // only the WUserItem properties are kept.
                RThmjCZrQNJ = JsonConvert.DeserializeObject<List<WUserItem>>(CheckData.Check_String(c[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(409630)]));
                c[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(409630)] = JsonConvert.SerializeObject(RThmjCZrQNJ);
            }

            c[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(113378)] = method;

            // 调用js回调方法
            cTamjWFS83D.Chromium.Browser.GetFrame((string)Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246))
                .ExecuteJavaScript(method + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(421974) + c.ToString() + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(702));
        }
    }
}
