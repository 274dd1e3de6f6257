/*
 * Lets the settings page's JavaScript list token accounts and upload a Word file for one, with
 * each request sent through the form's WeChat_Token_WbHttpRequest on a background task. The reply
 * text is compared with "error" and parsed as JSON. Then the form is checked for a live window
 * handle. Results go back through BeginInvoke, so the browser is only touched on the UI thread,
 * where a JSON object is passed to a page function in the "FIRST" frame. Upload first asks for the
 * file on the calling thread, before any background work starts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Chromium;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace SettingsBridge
{
    partial class SettingsJsBridge : JSObject
    {
        public void LoadTokenAccountList(JObject data)
        {
            // The request runs off the UI thread, so the caller returns at once and the page gets
            // its data later through file_list_data.
            Task.Factory.StartNew(() =>
            {
                string postdata;
                try
                {
                    bool success = false;
                    JObject jData = null;
                    int currPage = 0;
                    int pageSize = 0;

                    frmSetting_Instance.Chromium.Browser.GetFrame("FIRST").ExecuteJavaScript(@"getWebAPI()['WB_Url_Authentication']");
                    // currPage and pageSize are read here so they can be echoed back unchanged
                    // with the result.
                    currPage = CheckData.Check_Int(data["currPage"]);
                    pageSize = CheckData.Check_Int(data["pageSize"]);

                    // The request function's result is either the literal text "error" or a JSON
                    // body that is parsed below.
                    postdata = frmSetting_Instance.WeChat_Token_WbHttpRequest("wechat_token_accounts_list", data, "");

                    if (string.Compare("error", postdata) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(postdata) as JObject;

                        if (!CheckData.Check_Bool(jData["success"]))
                            success = true;
                    }

                    // BeginInvoke needs a live window handle, so once the form is closed the
                    // result is dropped.
                    if (!frmSetting_Instance.IsHandleCreated || frmSetting_Instance.IsDisposed)
                        return;

                    frmSetting_Instance.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            JObject ret = new JObject();
                            // A missing "msg" is sent to the page as null rather than being left
                            // out.
                            ret.Add("msg", jData["msg"] == null ? null : JToken.FromObject(jData["msg"]));
                            List<SimpleOperatorItem> ops = OperatorCacheManager.GetOperators();
                            ret.Add("operators", ops == null ? null : JToken.FromObject(ops));
                            ret.Add("operatorId", Config.OperatorID);
                            ret.Add("currPage", currPage);
                            ret.Add("pageSize", pageSize);
                            // Double division before rounding up gives the page count, e.g. total
                            // 45 with pageSize 20 gives 2.25, so 3 pages.
                            ret.Add("pageCount", (int)Math.Ceiling(CheckData.Check_Double(jData["total"]) / pageSize));
                            ret.Add("recordCount", CheckData.Check_Int(jData["total"]));

                            frmSetting_Instance.Chromium.Browser.GetFrame("FIRST").ExecuteJavaScript(@"file_list_data(" + JsonConvert.SerializeObject(ret, Formatting.None, Consts.DateTimeConverter) + ")");
                        }
                        else
                        {
                            // On failure the page shows the message string returned by this call.
                            frmSetting_Instance.Chromium.ExecuteJavascript("showMessage('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Any failure in the request or parsing is only logged, and the page gets no
                    // callback.
                    LogHelper.Log(@"wechat_token_accounts_list:" + ex.ToString());
                }
            });
        }

        public void UploadTokenAccountFile(JObject data)
        {
            // The dialog has to run on the calling UI thread, which is why it comes before the
            // task is started.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Word 97-2007 File(*.doc)|*.doc|Word 2007-2010 File(*.docx)|*.docx";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // With no backslash, pos is -1 and the whole path is kept as the name.
                int pos = ofd.FileName.LastIndexOf(@"\");
                string filename = ofd.FileName.Substring(pos + 1);

                Task.Factory.StartNew(() =>
                {
                    // The task reads these values from data later on, and method is echoed back so
                    // the page can tell which caller the reply is for.
                    string id = CheckData.Check_String(data["id"]);
                    string type = CheckData.Check_String(data["type"]);
                    string method = CheckData.Check_String(data["method"]);

                    // A name with no dot keeps shortName empty, so an empty filename is posted.
                    string shortName = string.Empty;
                    // Only the last extension is dropped from the file's own name:
                    // C:\docs\plan.v2.docx gives plan.v2.
                    if (filename.LastIndexOf('.') > -1)
                        shortName = filename.Substring(0, filename.LastIndexOf('.'));

                    JObject postdataObj = new JObject();
                    postdataObj.Add("id", id);
                    postdataObj.Add("type", type);
                    postdataObj.Add("filename", shortName);

                    // The posted object carries the name without its extension, while the full
                    // file name goes as the third argument.
                    string postdata = frmSetting_Instance.WeChat_Token_WbHttpRequest("wechat_token_account_upload_file", postdataObj, filename);

                    if (string.Compare("error", postdata) == 0)
                        return;

                    JObject jData = JsonConvert.DeserializeObject(postdata) as JObject;

                    if (!frmSetting_Instance.IsHandleCreated || frmSetting_Instance.IsDisposed)
                        return;

                    // A body that is not a JSON object arrives here as null.
                    if (jData == null)
                    {
                        frmSetting_Instance.BeginInvoke(new Action(PyXmZF8K3jr));
                        return;
                    }

                    if (CheckData.Check_Bool(jData["success"]))
                    {
                        frmSetting_Instance.BeginInvoke(new Action(UlSmZiLxfj2));
                        return;
                    }

                    // Here "msg" is read as the file value and returned together with "name" to
                    // file_upload_callback, which always receives success true.
                    string file = CheckData.Check_String(jData["msg"]);
                    string name = CheckData.Check_String(jData["name"]);

                    frmSetting_Instance.BeginInvoke(new Action(() =>
                    {
                        JObject ret = new JObject();
                        ret.Add("success", true);
                        ret.Add("method", method);
                        ret.Add("file", file);
                        ret.Add("name", name);

                        frmSetting_Instance.Chromium.Browser.GetFrame("FIRST").ExecuteJavaScript(@"file_upload_callback(" + JsonConvert.SerializeObject(ret, Formatting.None, Consts.DateTimeConverter) + ")");
                    }));
                });
            }
        }
    }
}
