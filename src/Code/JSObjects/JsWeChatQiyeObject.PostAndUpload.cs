/*
 * Relays HTTP posts and file uploads requested by the embedded Chromium page to a server, then
 * reports the outcome back by running JavaScript in the configured frame. Both post overloads run
 * the request inside Invoke, so the calling thread blocks until the result is set. They then parse
 * the reply as JSON, read its success field, and queue a success callback or an error message with
 * BeginInvoke, but only while the window is alive and has a handle. File_Up_Load follows the same
 * reply handling, while File_Up_Load_Web only posts and reads no reply.
 */
using System;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows.Forms;
using WCClient.Code.Common;


namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatQiyeObject : JSObject
    {
		/// <summary>
		/// Posts to the fixed sync URL and, on success, runs the configured callback prefix with
		/// the caller's Function_Name appended; the isJS flag does not change any path here.
		/// </summary>
		public void Http_Qy_Post(JObject data, bool isJS)
        {
            HttpResult result = null;

            // Adds OperatorID to the caller's JObject before posting. If that add or the post
            // throws, the exception is swallowed, result stays null, and the page gets neither a
            // callback nor an error.
            this._window.Invoke(new Action(() =>
            {
                try
                {
                    //设置用户ID
                    data.Add("OperatorID", Config.AccountID);

                    result = this._window.Http_Qy_Post(Config.Main_Http_Syn_Url, data);
                }
                catch (Exception ex)
                {
                }
            }));

            if (result != null){
                // A reply that parses to an array or a scalar fails the as-cast and yields null,
                // which leaves success false and sends the page the fallback error text.
                JObject jsResult = JsonConvert.DeserializeObject(result.Html) as JObject;

                bool success = false;
                if (jsResult != null)
                {
                    // A missing success field gives a null token, and Convert.ToBoolean(null)
                    // returns false, so the reply counts as a failure.
                    success = Convert.ToBoolean(jsResult[Config.Main_Http_Result_Success_Name]);
                }

                // BeginInvoke on a disposed window or one without a handle would throw, so the
                // page is only notified while the window is usable.
                if (this._window != null && !this._window.IsDisposed && this._window.IsHandleCreated)
                {
                    if (success)
                    {
                        this._window.BeginInvoke(new Action(() =>
                        {
                            // The prefix and the function name are joined with no separator, so
                            // the configured prefix must already form valid script with the name.
                            _window.Chromium.Browser.GetFrame(Config.Main_Frame_Name).ExecuteJavaScript(Config.Main_JS_Http_CallBack + (data["Function_Name"].ToString()));
                        }));
                    }
                    else
                    {
                        string errorMsg = "";

                        if (jsResult != null)
                        {
                            // A null or missing error field becomes the empty string, so the check
                            // below replaces it with the generic network-error text.
                            errorMsg = jsResult[Config.Main_Http_Result_Error_Name] == null ? "" : jsResult[Config.Main_Http_Result_Error_Name].ToString();
                        }

                        if (errorMsg == "")
                        {
                            errorMsg = "网络异常";
                        }

                        this._window.BeginInvoke(new Action(() =>
                        {
                            _window.Chromium.Browser.GetFrame(Config.Main_Frame_Name).ExecuteJavaScript(Config.Main_JS_Js_Message_Name + SetMsg(errorMsg, Config.Main_JS_Message_Type_Err, Config.Main_JS_Message_Type_Err));
                        }));
                    }
                }
            }
        }
		/// <summary>
		/// Picks the target URL and callback from the request. With a non-empty Request_Url,
		/// Success_Call_Back defaults to the configured post callback and Need_Call_Back defaults
		/// to true. Otherwise the request goes to the ajax proxy URL, and the callback key must be
		/// present or ToString throws.
		/// </summary>
		public void Http_Qy_Post(JObject data)
        {
			String Success_Call_Back;
			bool Need_Call_Back;
			string url;
			if(data["Request_Url"]!=null&&data["Request_Url"].ToString()!=""){
				Success_Call_Back = (data["Success_Call_Back"] == null ? Config.Main_JS_Message_Post_Callback : data["Success_Call_Back"].ToString());
				// Example: a Need_Call_Back of "0" gives false, "2" gives true, and an absent key
				// gives true.
				Need_Call_Back = (data["Need_Call_Back"] == null ? true : (Convert.ToInt32(data["Need_Call_Back"]) != 0));
				url = data["Request_Url"].ToString();
			}else{
				Success_Call_Back = data[Config.Main_JS_Param_Success_Callback].ToString();
				// Note the different key spelling in this branch. A missing Need_Callback reaches
				// Convert.ToInt32 as null, which yields 0, so no success callback runs.
				Need_Call_Back = Convert.ToInt32(data["Need_Callback"]) != 0;
				url = Config.Main_Http_Ajax_Proxy_Url;
			}

            HttpResult result = null;

            this._window.Invoke(new Action(() =>
            {
                try
                {
                    //设置用户ID
                    data.Add("OperatorID", Config.AccountID);

                    result = this._window.Http_Qy_Post(url, data);
                }
                catch (Exception ex)
                {
                }
            }));

            if (result != null)
            {
                JObject jsResult = JsonConvert.DeserializeObject(result.Html) as JObject;

                bool success = false;
                if (jsResult != null)
                {
                    success = Convert.ToBoolean(jsResult[Config.Main_Http_Result_Success_Name]);
                }

                if (this._window != null && !this._window.IsDisposed && this._window.IsHandleCreated)
                {
                    if (success)
                    {
                        // With callbacks turned off, success is silent, but failures below still
                        // show a message.
                        if (Need_Call_Back)
                        {
                            this._window.BeginInvoke(new Action(() =>
                            {                                
                                // The whole parsed reply is serialized back to JSON text and
                                // appended directly to the callback name.
                                _window.Chromium.Browser.GetFrame(Config.Main_Frame_Name).ExecuteJavaScript((Success_Call_Back + JsonConvert.SerializeObject(jsResult)));
                            }));
                        }
                    }
                    else
                    {
                        string errorMsg = "";

                        if (jsResult != null)
                        {
                            errorMsg = jsResult[Config.Main_Http_Result_Error_Name] == null ? "" : jsResult[Config.Main_Http_Result_Error_Name].ToString();
                        }

                        if (errorMsg == "")
                        {
                            errorMsg = "网络异常";
                        }

                        this._window.BeginInvoke(new Action(() =>
                        {
                            _window.Chromium.Browser.GetFrame(Config.Main_Frame_Name).ExecuteJavaScript(Config.Main_JS_Js_Message_Name + SetMsg(errorMsg, Config.Main_JS_Message_Type_Err, Config.Main_JS_Message_Type_Err));
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Uploads a file inside the application folder through the window's upload helper. Unlike
        /// the post methods, the upload runs on the calling thread rather than inside Invoke.
        /// </summary>
        public void File_Up_Load(JObject data)
        {
            String Function_Name = (string)(data["ajax_url"]);
            String Success_Call_Back = (string)(data["Success_Call_Back_Name"]);

            String enterFrameUrl = (string)(data["enterFrameUrl"]);
            String filePath = (string)(data["file_path"]);
            // Forward slashes become backslashes, so a page path such as "img/a.png" resolves as a
            // Windows relative path.
            filePath = filePath.Replace("/", "\\");

            string basePath = System.IO.Path.GetFullPath(Application.StartupPath);
            // The trailing separator keeps a sibling folder out of the prefix test. With base
            // "C:\App\", a file under "C:\App2" no longer matches.
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }

            filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, filePath));
            // Example: with base "C:\App\", the path "..\x.txt" resolves to "C:\x.txt", fails this
            // test, and the method returns without telling the page.
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // FileInfo.Length throws if the resolved file does not exist.
            FileInfo file = new FileInfo(filePath);
            if (file.Length > Config.App_Size_Max)
            {
                // The limit is shown in megabytes. For example, an App_Size_Max of 10485760
                // displays as 10.
                MessageBox.Show(_window, "文件大小不能超过" + Config.App_Size_Max / (1024 * 1024) + "M");
                return;
            }

            JObject paramData = new JObject();
            paramData.Add("Function_Name", Function_Name);
            paramData.Add("File_Path", filePath);
            String result = (string)(_window.Http_Upload_File(enterFrameUrl, paramData, "http"));

            JObject serverData = JsonConvert.DeserializeObject(result) as JObject;

            bool success = false;
            if (serverData != null)
            {
                success = Convert.ToBoolean(serverData[Config.Main_Http_Result_Success_Name]);
            }
            if (this._window != null && !this._window.IsDisposed && this._window.IsHandleCreated)
            {
                if (success)
                {
                    this._window.BeginInvoke(new Action(() =>
                    {
                        // The raw reply text, not a reparsed copy, is appended after the two
                        // configured name parts.
                        _window.Chromium.Browser.GetFrame(Config.Main_Frame_Name).ExecuteJavaScript(Config.Main_JS_Http_File_Up_Load_CallBack + Success_Call_Back + result);
                    }));
                }
                else
                {
                    string errorMsg = "";

                    // Unlike the post methods, this checks both the parsed object and the field in
                    // one condition, with the same empty-string fallback.
                    if (serverData != null && serverData[Config.Main_Http_Result_Error_Name] != null)
                    {
                        errorMsg = serverData[Config.Main_Http_Result_Error_Name].ToString();
                    }

                    if (errorMsg == "")
                    {
                        errorMsg = "网络异常";
                    }

                    this._window.BeginInvoke(new Action(() =>
                    {
                        _window.Chromium.Browser.GetFrame(Config.Main_Frame_Name).ExecuteJavaScript(Config.Main_JS_Js_Message_Name + SetMsg(errorMsg, Config.Main_JS_Message_Type_Err, Config.Main_JS_Message_Type_Err));
                    }));
                }
            }
        }

        /// <summary>
        /// Sends a file's upload data as a form-encoded "image" field to enterFrameUrl joined with
        /// ajax_url. It uses the same startup-folder check and does no reply handling or page
        /// callback.
        /// </summary>
        public void File_Up_Load_Web(JObject data)
        {
            string Function_Name = (string)(data["ajax_url"]);

            JObject datajobj = new JObject();

            string filePath = (string)(data["file_path"]);
            string basePath = System.IO.Path.GetFullPath(Application.StartupPath);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, filePath));
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            datajobj.Add("image",(string) (_window.getUploadData(filePath)));

            // A missing enterFrameUrl token concatenates as empty, leaving only the ajax_url value
            // as the target.
            string param = (data["enterFrameUrl"])+ Function_Name;

            _window.Http_Post_By_Https(param, datajobj, "application/x-www-form-urlencoded");

        }
    }
}
