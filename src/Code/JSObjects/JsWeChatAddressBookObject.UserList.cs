/*
 * Two handlers serve requests from the embedded browser: each calls the WeChat customer-service
 * HTTP endpoint with a cached access token and sends the JSON reply back to the page by running
 * JavaScript. The request runs on the calling thread. Parsing and script execution are then passed
 * to the UI thread with BeginInvoke, but only while the form's handle exists and it is not
 * disposed. LoadWUserList also replaces the shared UserList field and calls a page function named
 * by the caller. IsScriptFunctionName checks that name before any request is sent.
 */
namespace WCClient.Code.JSObjects
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using WCClient.Code.Common;
    using WCClient.Code.Models;

    /// <summary>
    /// 浏览器中不同对象
    /// </summary>
    public partial class JsWeChatAddressBookObject : Chromium.WebBrowser.JSObject
    {
        public void WeChatAddressBook(JObject data)
        {
            var tokenItem = SettingCacheManager.GetWAccessToken();
            var tokenItem1 = (tokenItem == null ? "" : tokenItem.token);
            // A missing or blank token ends the call silently, so the page gets no callback at
            // all.
            if (tokenItem1.IsNullOrEmptyOrWhiteSpace())
                return;

            JObject params1 = new JObject(); //params
            params1.Add("accesstoken", tokenItem1);

            string result = WinFormium.WeChatKfHttpRequest("POST.async", "wxopenkf.weixinAds.GetUserInfo", params1, null);
            LogHelper.Log("id=" + result);

            // The blocking request has already returned here; the UI work is skipped if the form
            // is gone.
            if (WinFormium.IsHandleCreated && !WinFormium.IsDisposed)
                WinFormium.BeginInvoke(new Action(() =>
                {
                    JObject retJO = ParseJObject(result);
                    if (!CheckData.Check_Bool(retJO["success"]))
                        return;

                    // When success is true, the same page callback runs twice: first with the
                    // error message text, then with the whole response JSON.
                    WinFormium.Chromium.ExecuteJavascript("WeChatDiJSCallBackjs(" + JsonConvert.ToString(ERCommon.GetErrorMessage()) + " );");
                    WinFormium.Chromium.ExecuteJavascript("WeChatDiJSCallBackjs(" + JsonConvert.ToString(retJO == null ? null : retJO.ToString()) + " );"); //返回其他三方
                }));
        }

        private void LoadWUserList(JObject data)
        {
            int value1 = CheckData.Check_Int(data["key1"]);
            // A key1 of 0 becomes 21, and that value is sent under key13.
            value1 = value1 == 0 ? 21 : value1;
            int value2 = CheckData.Check_Int(data["key2"]);
            string value3 = CheckData.Check_String(data["key3"]);
            string value4 = CheckData.Check_String(data["key4"]);
            string value5 = CheckData.Check_String(data["key5"]);
            string value6 = CheckData.Check_String(data["key6"]);
            string value7 = CheckData.Check_String(data["key7"]);
            string value8 = CheckData.Check_String(data["key8"]);
            string value9 = CheckData.Check_String(data["key9"]);
            string value10 = CheckData.Check_String(data["key10"]);
            string value11 = CheckData.Check_String(data["key11"]);
            string value12 = CheckData.Check_String(data["key12"]);
            string method = CheckData.Check_String(data["method"]);
            // If the caller gives no method, the script call goes to "methodName".
            if (string.IsNullOrEmpty(method))
                method = "methodName";
            if (!IsScriptFunctionName(method))
                return;

            JObject params1 = new JObject(); //params
            params1.Add("key2", value2);
            params1.Add("key13", value1);
            params1.Add("key4", value4);
            params1.Add("key3", value3);
            params1.Add("key6", value6);
            params1.Add("key7", value7);
            params1.Add("key8", value8);
            params1.Add("key5", value5);
            params1.Add("key9", value9);
            params1.Add("key10", value10);
            params1.Add("key11", value11);
            params1.Add("key12", value12);

            // A null token item stops the call before any request is made.
            var tokenItem = SettingCacheManager.GetWAccessToken(true);
            if (tokenItem == null)
                return;
            params1.Add("accesstoken", tokenItem.token);

            // Operators without the k35 permission get a narrower query, which adds their operator
            // id as openid and their group id as key14.
            if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k35))
            {
                params1.Add("openid", Config.OperatorID);
                params1.Add("key14", Config.GroupID);
            }

            string ret = WinFormium.WeChatKfHttpRequest("POST.async", "wxopenkf.request", params1, "");

            if (!WinFormium.IsHandleCreated || WinFormium.IsDisposed)
                return;

            WinFormium.BeginInvoke(new Action(() =>
            {
                JObject retJO = ParseJObject(ret);
                if (!CheckData.Check_Bool(retJO["success"]))
                    return;

                // key15 is turned to text and parsed again, so a JSON object and a JSON string
                // both end up as a JObject.
                JObject dataJO = JsonConvert.DeserializeObject<JObject>(retJO["key15"].ToString());
                if (CheckData.Check_String(dataJO["key16"]) != "")
                {
                    // The list in key16 replaces UserList and is serialized back, so the page sees
                    // it in the WUserItem shape.
                    UserList = JsonConvert.DeserializeObject<List<WUserItem>>(CheckData.Check_String(dataJO["key16"]));
                    dataJO["key16"] = JsonConvert.SerializeObject(UserList);
                }

                dataJO.Add("method", method);
                // The payload is passed as a JavaScript string literal, so the function in
                // "frame1" receives text that it must parse itself.
                WinFormium.Chromium.Browser.GetFrame("frame1").ExecuteJavascript(method + "(" + JsonConvert.ToString(dataJO == null ? null : dataJO.ToString()) + " );");
            }));
        }

        /// <summary>
        /// Accepts dotted identifier paths such as "app.load_List$". It rejects "1abc", ".x", "x."
        /// and "f(x)", so only a bare function reference is placed before the parentheses.
        /// </summary>
        private static bool IsScriptFunctionName(string name)
        {
            if (string.IsNullOrEmpty(name) || char.IsDigit(name[0]) || name[0] == '.' || name[name.Length - 1] == '.')
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '$' && c != '.')
                    return false;
            }
            return true;
        }
    }
}
