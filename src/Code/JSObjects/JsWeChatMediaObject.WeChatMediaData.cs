/*
 * Gives the page three media requests, and each one runs on a new thread. Each fetches an MP
 * access token from SettingCacheManager, sends it with page fields to a route through
 * MainForm.WeChat_Token_HttpRequest, and parses the reply. It then queues one of three
 * parameterless callbacks on the UI thread for null, success or failure, and passes no reply data
 * to them. A missing token or a reply equal to the cgi_token route string ends the thread with no
 * callback, so the page hears nothing.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 网页请求微信获取(0.0.3.6ql)微信数据包
        /// </summary>
        /// <param name="data"></param>
        public void Get_WeChat_Media(JObject data)
        {
            // The thread is not marked background, so it keeps the process alive until the HTTP
            // call returns; the caller returns at once.
            new Thread(() =>
            {
                #region 开启线程发送
                string n_result = CheckData.Check_String(data["n_result"]);
                string token = CheckData.Check_String(data["token"]);
                TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
                // A null token item ends the thread silently; no Null or Failed callback is
                // queued.
                if (tokenItem == null)
                {
                    return;
                }

                JObject Query_data = new JObject();
                Query_data.Add("cgi_token", CheckData.Check_String(tokenItem.token));//cgi_token
                Query_data.Add("token", token);
                // Only token and n_result are forwarded from the page; any other fields in data
                // are ignored.
                Query_data.Add("n_result", n_result);

                string str_data = this.MainForm.WeChat_Token_HttpRequest("ChromeKey/WeChat_Media/X_news_list", Query_data, "");
                #endregion
                #region 检查微信数据并返回网页

                //判断微信发送数据完整性
                if (string.Compare(str_data, "ChromeKey/WeChat_Media/cgi_token") == 0)
                {
                    // A reply equal to this exact route string is dropped without telling the
                    // page.
                    return;
                }

                // The as cast yields null for any reply that does not parse to a JSON object, such
                // as an array, which then takes the Null branch.
                JObject result = JsonConvert.DeserializeObject(str_data) as JObject;
                // BeginInvoke needs a live window handle; if the form has no handle yet or is
                // disposed, the outcome is discarded.
                if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                {
                    if (result == null)
                    {
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_Null));
                    }
                    else if (Convert.ToBoolean(result["success"]))
                    {
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_Success));
                    }
                    else
                    {
                        // This branch runs when success is false or missing: a missing field
                        // passes null to Convert.ToBoolean, which gives false, so a reply like
                        // {"code":1} ends here.
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_Failed));
                    }
                }

                #endregion
            }).Start();
        }

        /// <summary>
        /// 网页请求微信获取(0.0.3.6ql)微信数据包
        /// </summary>
        /// <param name="data"></param>
        public void Get_WeChat_Media_0(JObject data)
        {
            new Thread(() =>
            {
                #region 开启线程发送
                TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
                if (tokenItem == null)
                {
                    return;
                }

                // Unlike the other two methods, this one forwards the page's own object whole and
                // adds cgi_token to it in place; JObject.Add requires that data has no cgi_token
                // property yet.
                data.Add("cgi_token", CheckData.Check_String(tokenItem.token));//cgi_token

                string str_data = this.MainForm.WeChat_Token_HttpRequest("ChromeKey/WeChat_Media/X_logicMsg", data, "");
                #endregion
                #region 检查微信数据并返回网页

                //判断微信发送数据完整性
                if (string.Compare(str_data, "ChromeKey/WeChat_Media/cgi_token") == 0)
                {
                    return;
                }

                JObject result = JsonConvert.DeserializeObject(str_data) as JObject;
                if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                {
                    if (result == null)
                    {
                        // The sentinel, parse and dispatch steps match Get_WeChat_Media, but use
                        // the _0 callbacks.
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_0_Null));
                    }
                    else if (Convert.ToBoolean(result["success"]))
                    {
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_0_Success));
                    }
                    else
                    {
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_0_Failed));
                    }
                }

                #endregion
            }).Start();
        }

        /// <summary>
        /// 网页请求微信获取(0.0.3.6ql)微信数据包
        /// </summary>
        /// <param name="data"></param>
        public void Get_WeChat_Media_1(JObject data)
        {
            new Thread(() =>
            {
                #region 开启线程发送
                string token = CheckData.Check_String(data["token"]);
                string keyword = CheckData.Check_String(data["keyword"]);
                JObject Query_data = new JObject();
                TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
                if (tokenItem == null)
                {
                    return;
                }

                Query_data.Add("cgi_token", CheckData.Check_String(tokenItem.token));//cgi_token
                Query_data.Add("token", token);
                // Only token and keyword go to the X_trending_songs route.
                Query_data.Add("keyword", keyword);

                string str_data = this.MainForm.WeChat_Token_HttpRequest("ChromeKey/WeChat_Media/X_trending_songs", Query_data, "");
                #endregion
                #region 检查微信数据并返回网页

                //判断微信发送数据完整性
                if (string.Compare(str_data, "ChromeKey/WeChat_Media/cgi_token") == 0)
                {
                    return;
                }

                JObject result = JsonConvert.DeserializeObject(str_data) as JObject;
                if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                {
                    if (result == null)
                    {
                        // The _1 callbacks cover the same three outcomes for this route.
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_1_Null));
                    }
                    else if (Convert.ToBoolean(result["success"]))
                    {
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_1_Success));
                    }
                    else
                    {
                        this.MainForm.BeginInvoke(new Action(this.Send_Media_1_Failed));
                    }
                }

                #endregion
            }).Start();
        }
    }
}
