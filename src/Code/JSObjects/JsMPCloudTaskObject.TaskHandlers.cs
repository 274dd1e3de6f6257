/*
 * Implements JavaScript-callable handlers for a Chromium-hosted page that manages cloud message
 * tasks: a file picker records the chosen paths in a shared set, and add_task accepts only paths
 * from that set that are still within the size limit. The task and account handlers first read the
 * cached MP access token. When none is cached, they send the page back to the task list or login
 * view and stop. Server calls go through WeChat_Token_HttpRequest with the token added to a
 * JObject. Results either return to JavaScript as a string or appear in message boxes shown
 * asynchronously, while mpcloudTask calls are marshalled through UIInvoke.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using WCClient.Code.Helpers;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsMPCloudTaskObject : JSObject
    {
        /// <summary>
        /// Holds the full paths picked through select_file, compared case-insensitively. Handlers
        /// may run on different threads, so every read and write takes a lock on the set itself.
        /// </summary>
        private readonly HashSet<string> selectedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Normalizes the path with GetFullPath before the lookup, so "C:\a\..\b.png" matches a
        /// stored "C:\b.png". A null or malformed path throws inside the try and yields false, so
        /// it counts as not selected.
        /// </summary>
        private bool IsSelectedFile(string path)
        {
            try
            {
                string full = Path.GetFullPath(path);
                lock (selectedFiles)
                {
                    return selectedFiles.Contains(full);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes a JSON object from the first argument, shows a file dialog and, on OK, returns
        /// that object with size, url, name and filename added. No return value is set if the
        /// argument is missing, the JSON is null, the dialog is cancelled or the file is too large.
        /// Exceptions are logged rather than passed to the page.
        /// </summary>
        private void select_file(object sender, CfrV8HandlerExecuteEventArgs e)
        {


            try
            {

                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jobj != null)
                    {

                        OpenFileDialog ofd = new OpenFileDialog();
                        if (ofd.ShowDialog() == DialogResult.OK)
                        {

                            string filename = ofd.FileName;


                            FileInfo fi = new FileInfo(filename);
                            // Files over Config.Pic_Size_Max are rejected before being recorded.
                            // The warning runs through BeginInvoke so the handler returns without
                            // waiting for the box to close.
                            if (fi.Length > Config.Pic_Size_Max)
                            {

                                new Action(() =>
                                {
                                    Config.Common_MsgBox(null
                                    , TR.Value("err_wx_pic_too_big"),
                                    TR.Value("notice"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }).BeginInvoke(null, null);
                                return;

                            }
                            // Recording the normalized path here is what lets add_task accept this
                            // file later.
                            lock (selectedFiles)
                            {
                                selectedFiles.Add(Path.GetFullPath(filename));
                            }
                            jobj["size"] = fi.Length;
                            // url carries the full local path, which the page sends back to
                            // add_task under the same key.
                            jobj["url"] = filename;


                            jobj["name"] = fi.Name;
                            jobj["filename"] = fi.Name;
                            e.SetReturnValue(CfrV8Value.CreateString(jobj.ToString()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.Error("JsMPCloudTaskObject.select_file:" + ex.ToString());
            }

        }

        /// <summary>
        /// Ignores its arguments and forwards to mpcloudTask on the UI thread. The next three
        /// handlers follow the same pattern.
        /// </summary>
        private void bind_mp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            WC_WebView_Main.Instance.UIInvoke(() =>
            {
                WC_WebView_Main.Instance.mpcloudTask.bind_mp();
            });
        }

        private void back_mptask_list(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            WC_WebView_Main.Instance.UIInvoke(() =>
            {
                WC_WebView_Main.Instance.mpcloudTask.backtasklist();
            });
        }


        private void get_msg_types(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            WC_WebView_Main.Instance.UIInvoke(() =>
            {
                WC_WebView_Main.Instance.mpcloudTask.get_msg_type();
            });

        }


        private void add_task_ready(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            WC_WebView_Main.Instance.UIInvoke(() =>
            {
                WC_WebView_Main.Instance.mpcloudTask.AddTask_Ready();
            });


        }


        /// <summary>
        /// With no cached token, the page is returned to the task list and nothing is sent.
        /// </summary>
        private void add_task(object sender, CfrV8HandlerExecuteEventArgs e)
        {


            TokenItem Token = SettingCacheManager.GetMPAccessToken();
            if (Token == null)
            {
                WC_WebView_Main.Instance.UIInvoke(() =>
                {
                    WC_WebView_Main.Instance.mpcloudTask.backtasklist();
                });
                return;
            }


            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jobj != null)
                {

                    int MsgType = Convert.ToInt32(jobj["msgtype"]);
                    string filepath = jobj["url"].ToString();
                    // Only a path that went through select_file is accepted; any other path makes
                    // the handler return silently, with no message.
                    if (!IsSelectedFile(filepath))
                    {
                        return;
                    }

                    FileInfo fi = new FileInfo(filepath);
                    // The size is checked again because the file may have grown since it was
                    // selected.
                    if (fi.Length > Config.Pic_Size_Max)
                    {

                        new Action(() =>
                        {
                            Config.Common_MsgBox(null
                            , TR.Value("err_wx_pic_too_big"),
                            TR.Value("notice"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }).BeginInvoke(null, null);
                        return;

                    }

                    JObject TaskParams = new JObject();
                    TaskParams["FilePath"] = filepath;

                    // targetWxid, text and mediaid must all be present: a missing key makes the
                    // indexer return null and ToString throw.
                    TaskParams["targetWxid"] = jobj["targetWxid"].ToString();
                    TaskParams["Msg_Text"] = jobj["text"].ToString();
                    TaskParams["Msg_MediaId"] = jobj["mediaid"].ToString();

                    TaskParams["access_token"] = Token.access_token;

                    string rs = WC_WebView_Main.Instance.WeChat_Token_HttpRequest("userapi/task_add", TaskParams);

                    // After the request, the page is reset to the add-task view.
                    WC_WebView_Main.Instance.UIInvoke(() =>
                    {
                        WC_WebView_Main.Instance.mpcloudTask.AddTask_Ready();
                    });

                }

            }



        }

        /// <summary>
        /// Sends an optional id and type to task_handle. The outcome depends on the response code:
        /// 0 with a new token navigates the page, 10002 reports a queue start failure, and anything
        /// else shows the server's msg.
        /// </summary>
        private void handle_task(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            TokenItem Token = SettingCacheManager.GetMPAccessToken();
            if (Token == null)
            {
                WC_WebView_Main.Instance.UIInvoke(() =>
                {
                    WC_WebView_Main.Instance.mpcloudTask.backtasklist();
                });
                return;
            }

            JObject TaskParams = new JObject();
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jobj != null)
                {

                    if ((jobj as JObject).ContainsKey("id"))
                    {
                        TaskParams["id"] = jobj["id"].ToString();
                    }

                    if ((jobj as JObject).ContainsKey("type"))
                    {
                        // type is stored as an int, so the check further down compares its
                        // ToString form, for example 1 becomes "1".
                        int rs = Convert.ToInt32(jobj["type"]);
                        TaskParams["type"] = rs;
                    }

                }
            }
            TaskParams["access_token"] = Token.access_token;
            string rsData = WC_WebView_Main.Instance.WeChat_Token_HttpRequest("userapi/task_handle", TaskParams);
            JObject RS = JsonConvert.DeserializeObject<JObject>(rsData);
            // Convert.ToInt32 turns a missing code into 0, so a response without code takes the
            // success branch.
            if (Convert.ToInt32(RS["code"]) == 0)
            {
                if (RS["data"] != null)
                {
                    if ((RS["data"] as JObject).ContainsKey("access_token"))
                    {
                        string access_token = RS["data"]["access_token"].ToString();
                        // For type 1 the new token is only placed in the taskAdd URL and is not
                        // saved. Other types save it and open taskList.
                        if (TaskParams["type"] != null && TaskParams["type"].ToString() == "1")
                        {
                            // 紧急发送时，web端自动跳转
                            string url = "http:" + Config.MPCloud_Server + "/?access_token=" + access_token + "&passport=" + Token.passport + "#taskAdd";
                            WC_WebView_Main.Instance.OpenUrl2(url, false, false);
                        }
                        else
                        {

                            // Saving replaces the cached token, so later GetMPAccessToken calls in
                            // every handler use the refreshed one.
                            SettingCacheManager.SaveMPAccessToken(Config.UserName, Config.UserHash, Config.MPCloud_Server, access_token);
                            string url = "http:" + Config.MPCloud_Server + "/?access_token=" + access_token + "&passport=" + Token.passport + "#taskList";
                            // 刷新了源access_token后要跳转
                            WC_WebView_Main.Instance.OpenUrl2(url, false, false);

                        }
                    }
                }
            }
            else if (Convert.ToInt32(RS["code"]) == 10002)
            {

                // When the response has a url, the message becomes HTML with a manual-start link
                // plus anchors calling the page's msgReset and msgDie. Without a url, the server's
                // msg replaces the text entirely.
                string lsMsg = "启动队列失败";
                if (RS["url"] != null)
                {
                    lsMsg += ",<a href='" + RS["url"] + "' target='_blank'>手动启动</a>";
                    lsMsg += " <a href='#' onclick='msgReset()'>状态刷新</a>";
                    lsMsg += " <a href='#' onclick='msgDie()'>忽略</a>";


                }
                else
                {
                    lsMsg = RS["msg"].ToString();
                }
                new Action(() =>
                {
                    Config.Common_MsgBox(null, lsMsg,
                    TR.Value("notice"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }).BeginInvoke(null, null);

            }
            else
            {
                new Action(() =>
                {
                    Config.Common_MsgBox(null, RS["msg"].ToString(),
                    TR.Value("notice"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }).BeginInvoke(null, null);
            }
            // The 200 ms pause and the return to the task list happen after every outcome,
            // including errors.
            Thread.Sleep(200);
            WC_WebView_Main.Instance.UIInvoke(() =>
            {
                WC_WebView_Main.Instance.mpcloudTask.backtasklist();
            });
        }



        /// <summary>
        /// Unlike the task handlers, a missing token sends the page to the login view. The raw
        /// response string is returned to JavaScript unparsed.
        /// </summary>
        private void get_info(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            TokenItem Token = SettingCacheManager.GetMPAccessToken();
            if (Token == null)
            {
                WC_WebView_Main.Instance.UIInvoke(() =>
                {
                    WC_WebView_Main.Instance.mpcloudTask.backlogin();
                });
                return;

            }

            JObject TaskParams = new JObject();
            TaskParams["access_token"] = Token.access_token;
            e.SetReturnValue(CfrV8Value.CreateString(WC_WebView_Main.Instance.WeChat_Token_HttpRequest("userapi/info_get", TaskParams)));

        }

        /// <summary>
        /// Copies mp_domain, mp_appid and mp_appsecret when an argument is given. Without an
        /// argument, only the token is posted.
        /// </summary>
        private void post_mpdomain(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            TokenItem Token = SettingCacheManager.GetMPAccessToken();
            if (Token == null)
            {
                WC_WebView_Main.Instance.UIInvoke(() =>
                {
                    WC_WebView_Main.Instance.mpcloudTask.backlogin();
                });
                return;

            }

            JObject PostParmas = new JObject();
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jobj != null)
                {

                    PostParmas["mp_domain"] = jobj["mp_domain"].ToString();
                    PostParmas["mp_appid"] = jobj["mp_appid"].ToString();
                    PostParmas["mp_appsecret"] = jobj["mp_appsecret"].ToString();


                }

            }

            PostParmas["access_token"] = Token.access_token;
            string rsData = WC_WebView_Main.Instance.WeChat_Token_HttpRequest("userapi/info_post", PostParmas);
            JObject RS = JsonConvert.DeserializeObject<JObject>(rsData);
            // Either way the server's msg is shown; only the icon differs, information for code 0
            // and error otherwise.
            if (Convert.ToInt32(RS["code"]) == 0)
            {
                new Action(() =>
                {
                    Config.Common_MsgBox(null, RS["msg"].ToString(),
                    TR.Value("notice"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }).BeginInvoke(null, null);
            }
            else
            {
                new Action(() =>
                {
                    Config.Common_MsgBox(null, RS["msg"].ToString(),
                    TR.Value("notice"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }).BeginInvoke(null, null);
            }

        }
    }
}
