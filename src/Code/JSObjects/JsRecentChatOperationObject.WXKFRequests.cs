/*
 * Both methods let the page's JavaScript ask the user to pick a local file, upload it in the
 * background, and report the outcome to a function in the "socket" frame. The dialog runs on the
 * calling thread, the upload runs in a Task on the thread pool, and results go back through the
 * form's BeginInvoke where the form still has a live handle. Server replies are parsed as JSON
 * objects, and an empty or error reply goes to separate handlers. The JavaScript function names
 * come from the caller and are joined into the script text.
 */
using System;
using System.Threading.Tasks;
using Chromium.Remote;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Chromium;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using System.Media;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsRecentChatOperationObject : JSObject
    {
        public void WXKFHttpRequest(JObject data)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                Task.Factory.StartNew(() =>
                {
                    // The "callBack" field names the JavaScript function that receives the upload
                    // result.
                    string type = (string)Code.Common.CheckData.Check_String(data["callBack"]);
                    string res = _frm.WXKFHttpRequest((string)R.Tool_UploadFile, data, ofd.FileName);
                    // A reply equal to "success" leads to no callback at all.
                    if (string.Compare("success", res) != 0)
                    {
                        // A reply that parses to something other than a JSON object becomes null
                        // here through the "as" cast.
                        JObject jobj = JsonConvert.DeserializeObject(res) as JObject;
                        // BeginInvoke needs a live window handle, so results are dropped once the
                        // form is closed.
                        if (!_frm.IsDisposed && _frm.IsHandleCreated) //窗体是否关闭
                        {
                            if (jobj == null)
                            {
                                _frm.BeginInvoke(new Action(OnUploadFileResultEmpty));
                            }
                            else if (Convert.ToBoolean(jobj["error"]))
                            {
                                // A missing "error" key gives a null token, which converts to
                                // false.
                                _frm.BeginInvoke(new Action(OnUploadFileResultError));
                            }
                            else
                            {
                                _frm.BeginInvoke(new Action(() =>
                                {
                                    string result = (string)Code.Common.CheckData.Check_String(jobj["result"]);
                                    string fileUrl = (string)Code.Common.CheckData.Check_String(jobj["fileUrl"]);
                                    // JsonConvert.ToString with a single-quote delimiter escapes
                                    // each value into a quoted JS string literal, so callback "cb"
                                    // with result "ok" and URL "a.png" runs cb('ok', 'a.png').
                                    _frm.Chromium.Browser.GetFrame("socket").ExecuteJavaScript(type + "(" + JsonConvert.ToString(result, '\'') + ", " + JsonConvert.ToString(fileUrl, '\'') + ")");
                                }));
                            }
                        }
                    }
                });
            }
        }

        public void WXKFAPPIDHttpRequest(JObject data, string successCallBack)
        {
            string type = (string)Code.Common.CheckData.Check_String(data["type"]);
            bool isOpenFile = true;
            string filename = string.Empty;
            if (isOpenFile)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                // The "type" field picks the dialog filter, and only "meeting" limits the choice
                // to video files.
                if (type == "file")
                {
                    ofd.Filter = "|*.*";
                }
                else if (type == "meeting")
                {
                    ofd.Filter = "MP4视频|*.mp4;*.avi";
                }
                else
                {
                    ofd.Filter = "|*.*";
                }

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    filename = ofd.FileName;

                    Task.Factory.StartNew(() =>
                    {
                        string fileType = (string)Code.Common.CheckData.Check_String(data["type"]);
                        string strRes = (string)Code.Common.CheckData.Check_String(data["data"]);

                        string fileName = string.Empty;
                        // The file name goes without its last extension, so "report.v2.pdf"
                        // becomes "report.v2", and a name with no dot gives an empty string.
                        if (ofd.SafeFileName.LastIndexOf('.') > -1)
                        {
                            fileName = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));
                        }

                        JObject jobj = new JObject();
                        jobj.Add("type", fileType);
                        jobj.Add("data", strRes);
                        jobj.Add("fileName", fileName);
                        // The JSON carries the short name, while the full path from the dialog is
                        // what gets uploaded.
                        string res = _frm.WeChat_Token_WbHttpRequest((string)R.Tool_TableFile_Message_Send, jobj, filename);
                        if (string.Compare("success", res) != 0)
                        {
                            JObject result = JsonConvert.DeserializeObject(res) as JObject;
                            if (!_frm.IsDisposed && _frm.IsHandleCreated) //窗体是否关闭
                            {
                                if (result == null)
                                {
                                    _frm.BeginInvoke(new Action(OnAppUploadResultEmpty));
                                }
                                else if (Convert.ToBoolean(result["error"]))
                                {
                                    _frm.BeginInvoke(new Action(OnAppUploadResultError));
                                }
                                else
                                {
                                    // The "result" token is passed to the callback as compact
                                    // JSON, not as a quoted string.
                                    _frm.Chromium.Browser.GetFrame("socket").ExecuteJavaScript(successCallBack + "(" + JsonConvert.SerializeObject(result["result"], Formatting.None) + ")");
                                }
                            }
                        }
                    });
                }
                else if (!_frm.IsDisposed && _frm.IsHandleCreated) //窗体是否关闭
                {
                    _frm.BeginInvoke(new Action(() =>
                    {
                        // Cancelling calls the same success callback with the cancel message and
                        // an empty file name, since filename is only set after OK.
                        _frm.Chromium.Browser.GetFrame("socket").ExecuteJavaScript($"{successCallBack}('{(string)R.Message_UploadFile_Canceled}', '{filename}')");
                    }));
                }
            }
        }
    }
}
