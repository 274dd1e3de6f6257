/*
 * Loads one history chat session's details for the page. It reads the stored session by id and
 * merges it with question fields from the incoming JSON into a request parameter set, then fetches
 * the chat history from the server. When the reply flags success and carries a vip entry, the
 * visitor record is cached through CRMCacheManager. The outcome is passed through X4ymxGffoUP's
 * BeginInvoke to the script callback getCallBack. Any exception is logged, and no callback is
 * sent.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Chromium.Remote;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsHistoryObject : JSObject
    {
        private void LoadChatDetail(long sessionid, JObject data)
        {
            #region 组装详细数据
            try
            {
                Dictionary<string, string> parameter = null;
                CustomItem visitor = null;

                string column = string.Empty;
                string value = string.Empty;
                string extra = string.Empty;
                long timeStamp = 0;
                bool success = false;

                HSessionData model = new HSessionData();
                HSessionItem item = model.GetHSessionItem(sessionid);
                // An unknown session id ends the method silently, so the page never gets a
                // getCallBack for it.
                if (item == null)
                {
                    return;
                }

                // Maps item.accessway to the userlevel sent to the server: 3→1, 4→2, 5→3, 6→5,
                // 7→6, and any other value leaves 0. For example, accessway 6 sends userlevel "5".
                int level = 0;
                switch (item.accessway)
                {
                    case 3:
                        level = 1;
                        break;
                    case 4:
                        level = 2;
                        break;
                    case 5:
                        level = 3;
                        break;
                    case 6:
                        level = 5;
                        break;
                    case 7:
                        level = 6;
                        break;
                }

                column = CheckData.Check_String(data["extentQuestion"]);
                // The question is decoded here so the callback's Q carries plain text, and it is
                // encoded again when added to the request parameters.
                value = HttpUtility.UrlDecode(CheckData.Check_String(data["question"]));
                // ntime is read only when KEY_EXTRA exists, and both are sent only when the extra
                // text is non-empty, so an empty KEY_EXTRA sends neither.
                if (data["KEY_EXTRA"] != null)
                {
                    extra = CheckData.Check_String(data["KEY_EXTRA"]);
                    timeStamp = CheckData.Check_Long(data["ntime"]);
                }

                // Dictionary.Add throws on a duplicate key, so each key must stay unique;
                // visitorid is deliberately sent under two different keys.
                parameter = new Dictionary<string, string>();
                parameter.Add("visitorid", item.visitorid);
                parameter.Add("KEY_VISITOR", item.visitorid);
                parameter.Add("KEY_VISITOR_NAME", item.visitorname);
                parameter.Add("extentQuestion", column);
                parameter.Add("question", HttpUtility.UrlEncode(value));
                parameter.Add("appid", item.appid);
                parameter.Add("openid", item.openid);
                parameter.Add("appname", item.appname);
                parameter.Add("province", item.province);
                parameter.Add("city", item.city);
                parameter.Add("name", item.nickname);
                parameter.Add("sex", item.sex.ToString());
                if (!string.IsNullOrEmpty(extra))
                {
                    parameter.Add("KEY_EXTRA", extra);
                    parameter.Add("ntime", timeStamp.ToString());
                }
                parameter.Add("userlevel", level.ToString());

                // 获取聊天记录
                string getChatRecordURL = Config.ServerURL + WCConstDefine.GetChatHistoryURL + Config.AccountID + "&timestamp=" +
                    DateTime.Now.Ticks;
                // The Ticks value appended to the URL changes on every call, so each request URL
                // differs.
                string getResult = RequestCommon.HttpGetData(getChatRecordURL, "120000", parameter);
                success = false;
                JObject result = null;
                visitor = null;
                // A reply equal to WCConstDefine.ActionResult skips parsing and leaves success
                // false and visitor null.
                if (string.Compare(WCConstDefine.ActionResult, getResult) != 0)
                {
                    result = JsonConvert.DeserializeObject(getResult) as JObject;
                    // A true KEY_RESULT_FLAG is treated as success, and a missing flag counts as
                    // false.
                    if (CheckData.Check_Bool(result["KEY_RESULT_FLAG"]))
                    {
                        success = true;
                        if (result[WCConstDefine.JsonContent]["vip"] != null)
                        {
                            // data now holds the vip object; column and value were already taken
                            // from the caller's data above.
                            data = JsonConvert.DeserializeObject<JObject>(result[WCConstDefine.JsonContent]["vip"].ToString());
                            if (data != null)
                            {
                                visitor = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomItem>(data["KEY_VISITOR_DATA"].ToString());
                                if (visitor != null)
                                {
                                    CRMCacheManager.AddCacheModel(visitor);
                                }
                            }
                        }
                    }
                }

                // Without a created handle, or once disposed, BeginInvoke cannot be used, so the
                // method ends without a callback.
                if (!X4ymxGffoUP.IsHandleCreated || X4ymxGffoUP.IsDisposed)
                {
                    return;
                }
                X4ymxGffoUP.BeginInvoke(new System.Action(() =>
                {
                    // The anonymous object's property names become the JSON keys the script reads;
                    // visitor is serialized as null when no vip data was found.
                    _CallJS("getCallBack", JsonStringSerializer.Serialize(new
                    {
                        success = success,
                        ExtQ = column,
                        visitor = visitor,
                        Q = value,
                        sessionid = sessionid,
                    }));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("历史记录详细查看出错：" + "\r\n" + ex.ToString());
            }
            #endregion
        }
    }
}
