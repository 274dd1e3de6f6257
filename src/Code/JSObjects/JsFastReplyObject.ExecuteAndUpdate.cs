/*
 * Both methods send a GET request to the server's reply endpoint, passing an action name and
 * header values, then read a JSON reply whose "success" flag decides the outcome. On success they
 * update the object's local dictionary data before touching the UI. The network and parsing work
 * runs on the calling thread, while browser updates are queued onto the host form's thread with
 * BeginInvoke. Any exception is logged and the UI is not notified.
 */
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsFastReplyObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 执行快捷回复
        /// </summary>
        public void ExcuteFastReply(int id, Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                bool success = false;
                string error = string.Empty;
                // Appending DateTime.Now.Ticks makes each request URL differ from the last one.
                string paramUrl = Config.ServerURL + "|80|" + "/Resources/ApiController/Reply/" + "?accountid=" + Config.AccountID + "&time=" + System.DateTime.Now.Ticks;
                var headerData = new System.Collections.Generic.Dictionary<string, string>();
                headerData.Add("id", id.ToString());
                string result = RequestCommon.HttpGetData(paramUrl, "fast_reply", headerData);
                // An empty response skips parsing and leaves success false with an empty error, so
                // the UI later shows the unknown-error message.
                if (string.Compare("", result) != 0)
                {
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                    if (Code.Common.CheckData.Check_Bool(json["success"]))
                    {
                        success = true;
                        this.UpdateDicDataByAction(id);
                    }
                    else
                    {
                        error = Code.Common.CheckData.Check_String(json["error"]);
                    }
                }
                // BeginInvoke needs a created, undisposed handle; otherwise the UI step is
                // skipped. The lambda captures success, error and data and runs asynchronously on
                // the form's thread.
                if (this.hostForm.IsHandleCreated && !this.hostForm.IsDisposed)
                {
                    this.hostForm.BeginInvoke(new System.Action(() =>
                    {
                        if (success)
                        {
                            // The original data object is passed back, serialized without
                            // formatting, to jsObj.ReplyDataModified inside the "frmReply" frame.
                            this.hostForm.Chromium.Browser.GetFrame("frmReply").ExecuteJavaScript("jsObj.ReplyDataModified(" + Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ");");
                            this.hostForm.Chromium.ExecuteJavascript("POINTERClient.log('" + MessageText.SaveSucceeded() + "', 3);");
                            // Common reply data is synchronized only after a confirmed success.
                            SynchCommonData.SynchReply();
                        }
                        else
                        {
                            string message = MessageText.SaveFailed();
                            // A non-empty server error yields SaveFailed; an empty one yields
                            // UnknownError. The server's error text itself is never shown.
                            if (string.Compare(error, "") == 0)
                            {
                                message = MessageText.UnknownError();
                            }
                            this.hostForm.Chromium.ExecuteJavascript("POINTERClient.log('" + message + "', 3);");
                        }
                    }));
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the request, parsing or the JSON indexers end here.
                Code.Common.LogHelper.Log("[ExcuteFastReply]" + ex.ToString());
            }
        }

        /// <summary>
        /// 快捷回复界面数据变动
        /// </summary>
        public void UpdateFastReply(int id, Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                bool success = false;
                string paramUrl = Config.ServerURL + "|80|" + "/Resources/ApiController/Reply/" + "?accountid=" + Config.AccountID + "&time=" + System.DateTime.Now.Ticks;
                var headerData = new System.Collections.Generic.Dictionary<string, string>();
                // The record id and type are read from data; a missing "type" makes ToString
                // throw, which is logged below.
                long iid = Code.Common.CheckData.Check_Long(data["id"]);
                string iType = data["type"].ToString();
                headerData.Add("type", iType);
                headerData.Add("id", iid.ToString());
                string result = Code.RequestCommon.HttpGetData(paramUrl, "update_fast_reply", headerData);
                if (string.Compare("", result) != 0)
                {
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                    if (Code.Common.CheckData.Check_Bool(json["success"]))
                    {
                        success = true;
                        this.UpdateDicDataByType(iid, iType);
                    }
                }
                if (this.hostForm.IsHandleCreated && !this.hostForm.IsDisposed)
                {
                    // The outcome and the original data are handed to OnFastReplyUpdated on the UI
                    // thread.
                    this.hostForm.BeginInvoke(new System.Action(() => this.OnFastReplyUpdated(success, data)));
                }
            }
            catch (System.Exception ex)
            {
                Code.Common.LogHelper.Log("[UpdateFastReply]" + ex.ToString());
            }
        }
    }
}
