/*
 * Handles adding and removing group members on behalf of the embedded Chromium page. Each method
 * turns a JSON object's key/value pairs into request parameters and calls a server API with the
 * current account ID. It then reads the `success` and `error` fields of the reply. The outcome is
 * marshalled onto the host form's UI thread with `BeginInvoke`, where script calls update the
 * group view frame and show a tip or an alert.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.View;
using WCClient.Code.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Dao;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 群聊相关操作
    /// </summary>
    public partial class JsGroupChatObject : JSObject
    {

        /// <summary>
        /// 添加群聊成员
        /// </summary>
        /// <param name="id">群ID</param>
        /// <param name="json">键值对Json格式（Json对象）</param>
        public void AddUserToGroup(string id, string json)
        {
            // Each top-level property becomes one parameter; a nested object or array value is
            // passed as its JSON text via `ToString`.
            Dictionary<string, string> param = new Dictionary<string, string>();
            foreach (var jpr in JObject.Parse(json).Properties())
            {
                param.Add(jpr.Name, jpr.Value.ToString());
            }

            // The `t` value is the current tick count, so the request URL differs on every call.
            string apiUrl = Config.ServerURL + "/Server/Api/AddUserFriend?id=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();

            String reData = RequestCommon.HttpGetData(apiUrl, "application/json", param);
            // An empty reply leaves `success` false and `error` empty, which ends in the generic
            // failure alert.
            bool success = false;
            JObject dataObj = null;
            string error = string.Empty;
            if (!String.IsNullOrEmpty(reData))
            {
                dataObj = JsonConvert.DeserializeObject(reData) as JObject;
                if (CheckData.Check_Bool(dataObj["success"]))
                {
                    success = true;
                }
                else
                {
                    error = CheckData.Check_String(dataObj["error"]);
                }
            }

            long numericId;
            // A numeric id is passed to script as a bare number and anything else as a quoted JSON
            // string: "42" becomes 42, while "g7" stays quoted as "g7".
            string idLiteral = long.TryParse(id, out numericId) ? numericId.ToString() : JsonConvert.SerializeObject(id);

            // No feedback is shown if the form has no handle or is disposed, since `BeginInvoke`
            // needs a live handle. The server call has already been made either way.
            if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
            {
                HostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The member update runs in the group view frame, while the tip goes
                        // through the browser control's own `ExecuteJavascript`.
                        HostForm.Chromium.Browser
                         .GetFrame(ViewModule.ViewIndex)
                         .ExecuteJavaScript("GroupChat.AddNewGroupMember(" + idLiteral + ");");
                        HostForm.Chromium
                            .ExecuteJavascript("system.Tip(\"" + Language.AddGroupMemberSuccess() + "\");");
                    }
                    else
                    {
                        // Only the exact error text "exist" selects the already-a-member message;
                        // any other or empty error gives the generic failure.
                        HostForm.Chromium
                            .ExecuteJavascript("system.Alert(\"" + (string.Compare(error, "exist") == 0 ? Language.GroupMemberExists() : Language.OperationFailed()) + "\");");
                    }
                }));
            }
        }
        #region <====删除群聊成员>
        /// <summary>
        /// 删除群聊成员
        /// </summary>
        /// <param name="json">键值对Json格式（Json对象）</param>
        public void RemoveUserFromGroup(string json)
        {
            // This runs before the try block, so malformed input is thrown to the caller rather
            // than logged.
            JObject result = JObject.Parse(json);
            try
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                foreach (var jpr in result.Properties())
                {
                    param.Add(jpr.Name, jpr.Value.ToString());
                }
                var reData = RequestCommon.HttpGetData(Config.ServerURL + "/Server/Api/RemoveGroupUser?id=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString(), "application/json", param);
                bool success = false;
                string error = string.Empty;
                JObject dataObj = null;
                if (string.Compare("", reData) != 0)
                {
                    dataObj = JsonConvert.DeserializeObject(reData) as JObject;
                    if (CheckData.Check_Bool(dataObj["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(dataObj["error"]);
                    }
                }
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                {
                    HostForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The whole request object, not just an id, is serialized back to the
                            // page in compact form.
                            HostForm.Chromium.Browser
                            .GetFrame(ViewModule.ViewIndex)
                            .ExecuteJavaScript("GroupChat.RemoveGroupMember(" + JsonConvert.SerializeObject(result, Formatting.None) + ");");
                            HostForm.Chromium.ExecuteJavascript("system.Tip(\"" + Language.RemoveGroupMemberSuccess() + "\");");
                        }
                        else
                        {
                            // The server's error text is shown when present, otherwise the generic
                            // failure. Serializing it quotes and escapes it for the script.
                            HostForm.Chromium.ExecuteJavascript("system.Alert(" + JsonConvert.SerializeObject(string.IsNullOrEmpty(error) ? Language.OperationFailed() : error) + ");");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // This catches exceptions from building the request, the call and reply parsing.
                // Exceptions inside the dispatched UI action run later and fall outside this try.
                LogHelper.Log("RemoveUserFromGroup Error:" + ex.ToString());
            }
        }
        #endregion <群聊成员删除>
    }
}
