/*
 * Handles JavaScript calls from the embedded Chromium page for voice playback, recording, image
 * download and voice-file upload. Most handlers read their first argument as a JSON string, parse
 * it into a JObject and return quietly if arguments are missing or the parse yields null; most
 * also require a non-empty "callback" value. Slow work, or work that must report back, runs
 * through Action.BeginInvoke on a thread-pool thread and ends with
 * WeChatMediaUtils.ExecJsEventCallback naming that callback. Calls into page script go through the
 * main form's BeginInvoke or straight to the main frame. Exceptions raised on the calling thread
 * are written to the console rather than passed to the page.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Net;
using Chromium;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Plays the sound at the JSON "url" and then fires the page callback. Playback runs off
        /// the calling thread, so the handler returns to script at once.
        /// </summary>
        void CefPlayVoice_Start(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                // If the "callback" key is absent, JObject.GetValue returns null, so ToString
                // throws and the catch below logs it. An empty string returns silently.
                if (string.IsNullOrEmpty(data.GetValue("callback").ToString()))
                {
                    return;
                }

                new Action(() =>
                {
                    // PlaySound reports success as a bool. False leads to the error notification
                    // below, but the callback on the following lines still runs either way.
                    bool result = WeChatMediaUtils.PlaySound(data.GetValue("url").ToString());
                    if (!result)
                    {
                        // The work is on a thread-pool thread here, so the "JsPlaySoundError" call
                        // is queued onto the main form's UI thread.
                        Program.mainForm.BeginInvoke(new Action(() => { this.Invoke("JsPlaySoundError"); }));
                    }

                    WeChatMediaUtils.ExecJsEventCallback(this, data.GetValue("callback").ToString());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefPlayVoice_Start error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Stops playback and then fires the callback, both on a thread-pool thread. Unlike the
        /// start handler, it reads no url.
        /// </summary>
        void CefPlayVoice_Stop(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data.GetValue("callback").ToString()))
                {
                    return;
                }

                new Action(() =>
                {
                    WeChatMediaUtils.STOP_SOUND();

                    WeChatMediaUtils.ExecJsEventCallback(this, data.GetValue("callback").ToString());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefPlayVoice_Stop error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Asks for recording to start by invoking "JsStartRecord". The parsed data only has to be
        /// a non-null object. No callback is checked or sent.
        /// </summary>
        void CefStartRecord(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }

                new Action(() =>
                {
                    // The thread-pool hop followed by BeginInvoke means the handler returns before
                    // the UI thread makes the call.
                    Program.mainForm.BeginInvoke(new Action(() => { this.Invoke("JsStartRecord"); }));
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefStartRecord error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs JsStopRecord() in the main frame directly on the calling thread, and only then
        /// queues the callback on a thread-pool thread. The stop script is therefore issued before
        /// the callback is sent.
        /// </summary>
        void CefStopRecord(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data.GetValue("callback").ToString()))
                {
                    return;
                }

                mainForm.Chromium.Browser.GetFrame(Config.MainFormId).ExecuteJavascript("JsStopRecord()");

                new Action(() =>
                {
                    WeChatMediaUtils.ExecJsEventCallback(this, data.GetValue("callback").ToString());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefStopRecord error: " + ex.ToString());
            }
        }

        /// <summary>
        /// This handler and the two after it have the same shape. Each validates the JSON and its
        /// non-empty callback, then only relays that callback through ExecJsEventCallback on a
        /// thread-pool thread. They differ only in the name in their console message.
        /// </summary>
        void CefVoiceCallback(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data.GetValue("callback").ToString()))
                {
                    return;
                }

                new Action(() =>
                {
                    WeChatMediaUtils.ExecJsEventCallback(this, data.GetValue("callback").ToString());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefVoiceCallback error: " + ex.ToString());
            }
        }

        void CefRecordCallback(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data.GetValue("callback").ToString()))
                {
                    return;
                }

                new Action(() =>
                {
                    WeChatMediaUtils.ExecJsEventCallback(this, data.GetValue("callback").ToString());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefRecordCallback error: " + ex.ToString());
            }
        }

        void CefMediaCallback(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data.GetValue("callback").ToString()))
                {
                    return;
                }

                new Action(() =>
                {
                    WeChatMediaUtils.ExecJsEventCallback(this, data.GetValue("callback").ToString());
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefMediaCallback error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Downloads an image into a file the user picks. The URL must be absolute, with an http or
        /// https scheme. Any other scheme, or a string that is not an absolute URI, returns before
        /// a dialog appears. Cancelling the dialog also returns without sending a request.
        /// </summary>
        void CefDownloadImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                string datastr = e.Arguments[0].ToString();
                JObject data = JsonConvert.DeserializeObject<JObject>(datastr);
                if (data == null)
                {
                    return;
                }
                Uri imageUri;
                if (!Uri.TryCreate(data.GetValue("url").ToString(), UriKind.Absolute, out imageUri)
                    || (imageUri.Scheme != Uri.UriSchemeHttp && imageUri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }

                //保存对话框
                SaveFileDialog saveImageDialog = new SaveFileDialog();

                saveImageDialog.InitialDirectory = Environment.CurrentDirectory;
                saveImageDialog.FilterIndex = 0;
                // RestoreDirectory makes the dialog put the process's current directory back after
                // it closes, because browsing in the dialog can change it.
                saveImageDialog.RestoreDirectory = true;
                // Path.GetRandomFileName supplies a random 8.3-style default name. The file is
                // written to whatever path the user confirms.
                saveImageDialog.FileName = Path.GetRandomFileName();
                saveImageDialog.Title = "下载图片";
                if (!saveImageDialog.ShowDialog().Equals(DialogResult.OK))
                {
                    return;
                }
                // The response body is copied in 512-byte chunks until Read returns 0. For
                // example, a 1200-byte body read as 512, 512 and 176 bytes ends up whole in the
                // file, and the fourth read returns 0 and stops the loop.
                HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create(imageUri);
                Stream s = wReq.GetResponse().GetResponseStream();
                byte[] tbyte = new byte[512];
                int i = s.Read(tbyte, 0, tbyte.Length);
                // File.Create replaces any existing file at that path.
                FileStream fs = File.Create(saveImageDialog.FileName);
                while (i > 0)
                {
                    fs.Write(tbyte, 0, i);
                    i = s.Read(tbyte, 0, tbyte.Length);
                }
                fs.Close();
                s.Close();

                // OnImageDownloaded is queued only when the main form still has a live window
                // handle, because BeginInvoke on a control without one throws.
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                {
                    return;
                }
                mainForm.BeginInvoke(new Action(OnImageDownloaded));
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefDownloadImage error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Lets the user pick a file and hands it to the page as a voice upload. It reads no JSON
        /// argument. Files larger than Config.Voice_Size_Max bytes are rejected, and a file exactly
        /// at the limit passes.
        /// </summary>
        void CefUploadFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string path;
                var openFile = new OpenFileDialog();
                openFile.InitialDirectory = Environment.CurrentDirectory;
                if (!openFile.ShowDialog().Equals(DialogResult.OK))
                {
                    return;
                }
                path = openFile.FileName;
                var filein = new FileInfo(path);
                if (filein.Length > Config.Voice_Size_Max)
                {
                    // For an oversized file, UploadVoiceTooLarge receives the current wechatid,
                    // escaped as a JavaScript string literal, and nothing else is sent.
                    mainForm.Chromium.ExecuteJavascript("UploadVoiceTooLarge('" + HttpUtility.JavaScriptStringEncode(WeChatUploadAccountHelper.wechatid) + "')");
                    return;
                }
                // UploadVoice receives the path twice: escaped for a JavaScript string literal,
                // and as Base64 of its UTF-8 bytes. Base64 uses only letters, digits, '+', '/' and
                // '=', so it needs no escaping inside the single quotes. The third argument is the
                // file name without its folder.
                string encodedPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(path));
                mainForm.Chromium.Browser.GetFrame(Config.MainFormId).ExecuteJavascript("UploadVoice('" + HttpUtility.JavaScriptStringEncode(path) + "','" + encodedPath + "','" + HttpUtility.JavaScriptStringEncode(openFile.SafeFileName) + "')");
            }
            catch (Exception ex)
            {
                Console.WriteLine("CefUploadFile error: " + ex.ToString());
            }
        }
    }
}
