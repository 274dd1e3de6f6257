/*
 * Handles calls from page JavaScript that start a scan login, open a picker, image or chat, begin
 * a call, read the mute state, set the window title or pick a voice file. Most handlers follow one
 * pattern: parse the first argument as a JSON object, sometimes require a non-empty "isForm"
 * field, then hand the object's JSON text to a Webwindow method on a background delegate call. Any
 * exception raised before that hand-off is caught and logged, so the page gets no error back.
 * SetTitle and SelectVoiceFile act directly instead, through SetWindowTitle and by running script
 * in the browser.
 */
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatQiyeObject : JSObject
    {
        /// <summary>
        /// Forwards a scan-login request to Webwindow.OnWechatScanLoginForAI as re-serialized JSON
        /// text, not the raw argument string.
        /// </summary>
        private void ScanLogin(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no arguments the call does nothing and logs nothing.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // DeserializeObject returns null for the JSON literal null, so that argument
                    // is dropped here rather than forwarded.
                    if (data == null)
                    {
                        return;
                    }
                    // A missing "isForm" key gives a null token, so ToString throws and the catch
                    // logs it. A JSON null value gives an empty string, so the call returns
                    // quietly. A value of false becomes "False", which is not empty, so the
                    // request still goes through.
                    if (string.IsNullOrEmpty(data["isForm"].ToString()))
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OnWechatScanLoginForAI(data.ToString());
                    };
                    // BeginInvoke runs the action on a pool thread so this handler returns at
                    // once, and exceptions thrown inside the action never reach this catch.
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行ScanLogin出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Passes the parsed object to Webwindow.GetMute asynchronously, with no "isForm" check, so
        /// any non-null JSON object is forwarded.
        /// </summary>
        private void GetMute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.GetMute(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行获取是否静音出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Same gate as ScanLogin (non-null object with a non-empty "isForm"), but it routes to
        /// OnWechatScanLoginForUnitWechat.
        /// </summary>
        private void ScanLoginForUnitWechat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data["isForm"].ToString()))
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OnWechatScanLoginForUnitWechat(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行ScanLoginForUnitWechat出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Forwards any non-null JSON object to Webwindow.OpenSelect on a background call, without
        /// checking "isForm".
        /// </summary>
        void OpenSelect(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OpenSelect(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行OpenSelect出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs synchronously, unlike the other handlers, and sets the title only when the argument
        /// decodes to a non-empty string.
        /// </summary>
        void SetTitle(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument must be a JSON string literal: "\"Inbox\"" decodes to Inbox. A
                    // number decodes to a long, so the cast throws and the catch logs it. The
                    // literal null casts to null and is skipped by the check below.
                    string title = (string)JsonConvert.DeserializeObject(e.Arguments[0].ToString());
                    if (!string.IsNullOrEmpty(title))
                    {
                        SetWindowTitle(title);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行SetTitle出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Despite the handler name, the object goes to Webwindow.OnWechatScanLoginForForm after
        /// the same "isForm" gate as ScanLogin.
        /// </summary>
        private void ScanGetWalkerToken(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data["isForm"].ToString()))
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OnWechatScanLoginForForm(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行ScanGetWalkerToken出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Forwards any non-null JSON object to Webwindow.OpenImage on a background call.
        /// </summary>
        void OpenImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OpenImage(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行OpenImage出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Requires a non-empty "isForm" before handing the object to Webwindow.OpenCommonChat.
        /// </summary>
        void OpenCommonChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data["isForm"].ToString()))
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OpenCommonChat(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行OpenCommonChat出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Requires a non-empty "isForm" before handing the object to Webwindow.AVCall.
        /// </summary>
        void AVCall(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data["isForm"].ToString()))
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.AVCall(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行AVCall出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Calls OnCreateFrequentContacts, and its log text uses that name rather than StartChat.
        /// </summary>
        private void StartChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var self = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data["isForm"].ToString()))
                    {
                        return;
                    }
                    Action action = () =>
                    {
                        self.Webwindow.OnCreateFrequentContacts(data.ToString());
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行CreateFrequentContacts出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Shows a file dialog, rejects files over the configured size, then sends the path, Base64
        /// content and file name to the page as script. Cancelling the dialog ends the call without
        /// any script.
        /// </summary>
        private void SelectVoiceFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // Config.Voice_Filter limits which files the dialog lists.
                openFileDialog.Filter = Config.Voice_Filter;
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                var filePath = openFileDialog.FileName;
                var info = new FileInfo(filePath);
                // The limit is exclusive: a file whose length in bytes equals
                // Config.Voice_Size_Max is accepted, and one byte more shows the size message
                // instead.
                if (info.Length > Config.Voice_Size_Max)
                {
                    Webwindow.Browser.ExecuteJavascript("" + Config.Voice_Size_Max_Text + "");
                    return;
                }
                // The whole file is read into memory, and Base64 grows it by about a third: 3,000
                // bytes become 4,000 characters in the script string.
                var content = Convert.ToBase64String(FileHelper.Instance.ReadBytes(filePath));
                // The script is built by concatenating the full path, the Base64 content and
                // SafeFileName (the name without its directory), in that order, with fixed text
                // between them.
                Webwindow.Browser.Browser.GetFrame("").ExecuteJavascript(string.Concat(new string[] { "", filePath, "", content, "", openFileDialog.SafeFileName, "" }));
            }
            catch (Exception ex)
            {
                LogHelper.Error("执行SelectVoiceFile出错：" + ex.ToString());
            }
        }
    }
}
