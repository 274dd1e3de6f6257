/*
 * Reports bulk-send submission status to the embedded browser page, and fetches one page of
 * bulk-send progress for a message. ShowMassSubmitStatus maps a reply's ret_code to one of three
 * localized texts and passes it to setMassApiStatus. LoadMassProgress turns a 1-based page index
 * into an offset, adds the cached MP access token and calls the progress endpoint. It then hands
 * each failure to its own handler, or builds a list, total and page object for setTableData in a
 * named iframe. Work after the request reaches the form through BeginInvoke, so it runs on the
 * thread that owns the form.
 */
using Chromium.WebBrowser;
using Chromium;
using System;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using Chromium.Event;
using Newtonsoft.Json.Linq;
using WCClient.Code.Factory;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
   public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 显示群发提交状态
        /// </summary>
        /// <param name="jobj">返回内容</param>
        private void ShowMassSubmitStatus(JObject jobj)
        {
            if (CheckData.Check_String(jobj["ret_code"]) == "preview")
            {
                mainForm.Chromium.ExecuteJavascript(string.Concat("setMassApiStatus('", LanguageTexts.MassPreviewStarted(), "')"));
                return;
            }
            if (CheckData.Check_String(jobj["ret_code"]) == "mass")
            {
                mainForm.Chromium.ExecuteJavascript(string.Concat("setMassApiStatus('", LanguageTexts.MassSendStarted(), "')"));
                return;
            }
            // Any ret_code other than "preview" or "mass", including a missing one, gets the
            // failure text.
            mainForm.Chromium.ExecuteJavascript(string.Concat("setMassApiStatus('", LanguageTexts.MassSubmitFailed(), "')"));
        }

        /// <summary>
        /// 加载群发进度
        /// </summary>
        /// <param name="data">查询条件</param>
        private void LoadMassProgress(JObject data)
        {
            string msgid = CheckData.Check_String(data["msgid"]);
            int pageIndex = CheckData.Check_Int(data["pageIndex"]);
            int pageCount = CheckData.Check_Int(data["pageCount"]);
            string type = CheckData.Check_String(data["type"]);
            JObject pdata = new JObject();
            // begin is a zero-based item offset: pageIndex 3 with pageCount 20 gives 40.
            pdata.Add("begin", (pageIndex - 1) * pageCount);
            pdata.Add("count", pageCount);
            pdata.Add("msgid", msgid);
            pdata.Add("type", type);
            TokenItem tokenmodel = SettingCacheManager.GetMPAccessToken(true);
            // Without a token nothing is requested, and the page gets no update.
            if (tokenmodel == null)
            {
                return;
            }
            pdata.Add("token", CheckData.Check_String(tokenmodel.token));
            string result = mainForm.WeChat_Token_HttpRequest(EnumClassID.MassProgressWeChatURL, pdata, "");
            // An empty response ends silently, with no failure handler called.
            if (string.Compare("", result) == 0)
            {
                return;
            }
            JObject res;
            try
            {
                res = JsonConvert.DeserializeObject(result) as JObject;
            }
            catch (JsonException)
            {
                // Unparseable JSON is treated like a null reply and reported as a failed request
                // below.
                res = null;
            }
            // Checked before any BeginInvoke, which throws once the form has no handle or is
            // disposed.
            if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
            {
                return;
            }
            if (res == null)
            {
                mainForm.BeginInvoke(new Action(ShowMassProgressRequestFailed));
                return;
            }
            if (Convert.ToBoolean(res["is_error"]))
            {
                // Only token_invalid resets the cached token; other error codes leave it in place.
                if (res["ret_code"].ToString() == "token_invalid")
                {
                    SettingCacheManager.ResetMPAccessToken();
                    mainForm.BeginInvoke(new Action(ShowMassProgressTokenInvalid));
                }
                else if (res["ret_code"].ToString() == "no_permission")
                {
                    mainForm.BeginInvoke(new Action(ShowMassProgressNoPermission));
                }
                else
                {
                    mainForm.BeginInvoke(new Action(ShowMassProgressError));
                }
                return;
            }
            // The data field holds JSON text that is parsed a second time; a result that is not an
            // object is reported as empty.
            JObject progress = JsonConvert.DeserializeObject(CheckData.Check_String(res["data"])) as JObject;
            if (progress == null)
            {
                mainForm.BeginInvoke(new Action(ShowMassProgressEmpty));
                return;
            }
            JObject massobj = new JObject();
            int total = CheckData.Check_Int(progress["total_count"]);
            // Rounds up, so 45 items at 20 per page give 3 pages.
            int pageTotal = (int)Math.Ceiling((double)total / (double)pageCount);
            massobj.Add("list", progress["list"]);
            massobj.Add("total", total);
            massobj.Add("pageTotal", pageTotal);
            massobj.Add("pageIndex", pageIndex);
            mainForm.BeginInvoke(new Action(delegate
            {
                // The JSON is JavaScript-string-encoded so quotes or line breaks cannot end the
                // single-quoted argument early.
                mainForm.Chromium.Browser.GetFrame("massapidialogiframe_bizMassProgress").ExecuteJavaScript("setTableData('" + HttpUtility.JavaScriptStringEncode(massobj.ToString()) + "')");
            }));
        }
    }
}
