/*
 * Serves a hosted Chromium page that calls into the main form: it reads stored image records,
 * opens pages in a tab, and queries or edits public-account auto-reply settings. Image rows come
 * from SQLite through DBHelper and go back to the page as a JSON string. The auto-reply calls get
 * a token from SettingCacheManager and call the WeChat API on a new background thread. They then
 * pass results back to the UI thread with BeginInvoke, after first checking that the form handle
 * still exists. Rule removal edits the rule list in place and notifies the page through
 * ExecuteJavascript.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeChatModel;
using WCClient.Code.WeChatProtocol.Enums;
using WCClient.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using System.Drawing;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {

        /// <summary>
        /// 获取媒体列表
        /// </summary>
        /// <returns></returns>
        public string GetImageFilePath()
        {
            string result = "";
            // The account id is bound through the @h parameter, so only rows for the current
            // WeChatId come back.
            string sqlstr = "select MesLocalID,CreateTime,Status,ModifyStatus,ThumPath,ThumPath480,ThumPath720,ThumPath1080,ImgPath,Buffer from Image where WeChat=@h";//编写sql语句
            System.Data.SQLite.SQLiteParameter h = new System.Data.SQLite.SQLiteParameter("@h", System.Data.DbType.String);
            h.Value = myForm.WeChatId;
            System.Data.DataSet ds = DBHelper.Select(sqlstr, null, h);//执行查询，返回结果集
            // With zero rows the loop is skipped and the method returns the JSON text "[]".
            int rc = ds.Tables[0].Rows.Count;//获取记录的数量
            List<ImageModel> datalist = new List<ImageModel>();
            for (int i = 0; i < rc; i++)
            {
                // Convert.ToInt32, ToInt64 and ToByte throw InvalidCastException if their column
                // holds DBNull, so those four columns must be filled in every row.
                ImageModel model = new ImageModel()
                {
                    MesLocalID = Convert.ToInt32(ds.Tables[0].Rows[i]["MesLocalID"]),
                    CreateTime = Convert.ToInt64(ds.Tables[0].Rows[i]["CreateTime"]),
                    Status = Convert.ToByte(ds.Tables[0].Rows[i]["Status"]),
                    ModifyStatus = Convert.ToByte(ds.Tables[0].Rows[i]["ModifyStatus"]),
                    ThumPath = CheckData.Check_String(ds.Tables[0].Rows[i]["ThumPath"]),
                    ThumPath480 = CheckData.Check_String(ds.Tables[0].Rows[i]["ThumPath480"]),
                    ThumPath720 = CheckData.Check_String(ds.Tables[0].Rows[i]["ThumPath720"]),
                    ThumPath1080 = CheckData.Check_String(ds.Tables[0].Rows[i]["ThumPath1080"]),
                    ImgPath = CheckData.Check_String(ds.Tables[0].Rows[i]["ImgPath"])
                };
                // byte转为String字符串
                byte[] b1 = ds.Tables[0].Rows[i]["Buffer"] as byte[];
                // A DBNull Buffer fails the "as byte[]" cast and becomes an empty string.
                // Otherwise the bytes are decoded with the platform default encoding, so the text
                // depends on the runtime and machine.
                string resstr = b1 == null ? "" : System.Text.Encoding.Default.GetString(b1);//把ascii转成文本
                model.Buffer = resstr;
                // Buffer and ImageMessage are both filled from the same decoded text.
                model.ImageMessage = CheckData.Check_String(resstr);
                datalist.Add(model);
            }
            result = JsonConvert.SerializeObject(datalist);
            // Every escaped backslash pair in the serialized text is doubled. For example, a path
            // C:\img, which the serializer writes as C:\\img, is returned as C:\\\\img.
            result = result.Replace(@"\\", @"\\\\");
            return result;
        }



        /// <summary>
        /// 在tab打开新页面
        /// </summary>
        /// <param name="path"></param>
        public void OpenUrl(string path)
        {
            // Invoke runs the lambda on the UI thread and blocks the caller until it finishes. The
            // single event argument is passed as null.
            myForm.Invoke(new ReceiveMessageEvent((eventargs) =>
            {
                myForm.ShowStatus(string.Format("正在打开网页：{0}", path));
                // For example, "\list" opens "requestUrl.html\list" and "a=1" opens
                // "requestUrl.html?a=1". An empty path makes Substring throw
                // ArgumentOutOfRangeException, and a null path throws NullReferenceException.
                if (path.Substring(0, 1) == @"\")
                {
                    myForm.JsCore.OpenUrl("requestUrl.html" + path);
                }
                else
                {
                    myForm.JsCore.OpenUrl("requestUrl.html?" + path);
                }
            }), null);
        }

        /// <summary>
        /// 获取公众号账号管理列表
        /// </summary>
        public void GetMPActionData()
        {
            // The object is created on the calling thread but only filled in inside the worker
            // thread.
            JObject data = new JObject();
            new Thread(() =>
            {
                // 获取access_token
                TokenItem access_token = SettingCacheManager.GetMPAccessToken(true);
                // With no token, or with an empty response below, the thread ends quietly and
                // nothing changes in the UI.
                if (access_token == null)
                {
                    return;
                }
                // 添加字段
                data.Add("access_token", CheckData.Check_String(access_token.token));
                string strGetUserRequest = myForm.WeChat_Token_HttpRequest("https://api.weixin.qq.com/cgi-bin/get_current_autoreply_info", data, "");
                if (string.Compare("", strGetUserRequest) == 0)
                {
                    return;
                }
                JObject getuserjobj = null;
                try
                {
                    // Malformed JSON is caught here. A valid array or scalar fails the "as
                    // JObject" cast. Both cases leave null and lead to the failure display.
                    getuserjobj = JsonConvert.DeserializeObject(strGetUserRequest) as JObject;
                }
                catch (JsonException)
                {
                    getuserjobj = null;
                }
                // BeginInvoke throws InvalidOperationException on a form that has no handle or has
                // been disposed, so this check must come before any marshalling.
                if (!myForm.IsHandleCreated || myForm.IsDisposed)
                {
                    return;
                }
                if (getuserjobj == null)
                {
                    myForm.BeginInvoke(new Action(ShowMPActionDataFailed));
                    return;
                }
                // If the key is missing, the indexer gives null and Convert.ToBoolean(null)
                // returns false, so the response counts as "closed".
                if (Convert.ToBoolean(getuserjobj["is_autoreply_open"]) == true)
                {
                    myForm.BeginInvoke(new Action(ShowAutoReplyOpened));
                    return;
                }
                // 关闭的情况下显示关闭的按钮
                myForm.BeginInvoke(new Action(ShowAutoReplyClosed));
            }).Start();
        }

        /// <summary>
        /// 刷新公众号自动回复状态
        /// </summary>
        public void RefreshAutoReplyState()
        {
            // Same request and flow as GetMPActionData, but the three outcomes go to the
            // ShowAutoReplyState callbacks instead.
            JObject data = new JObject();
            new Thread(() =>
            {
                // 获取access_token
                TokenItem access_token = SettingCacheManager.GetMPAccessToken(true);
                if (access_token == null)
                {
                    return;
                }
                // 添加字段
                data.Add("access_token", CheckData.Check_String(access_token.token));
                string strGetUserRequest = myForm.WeChat_Token_HttpRequest("https://api.weixin.qq.com/cgi-bin/get_current_autoreply_info", data, "");
                if (string.Compare("", strGetUserRequest) == 0)
                {
                    return;
                }
                JObject getuserjobj = null;
                try
                {
                    getuserjobj = JsonConvert.DeserializeObject(strGetUserRequest) as JObject;
                }
                catch (JsonException)
                {
                    getuserjobj = null;
                }
                if (!myForm.IsHandleCreated || myForm.IsDisposed)
                {
                    return;
                }
                if (getuserjobj == null)
                {
                    myForm.BeginInvoke(new Action(ShowAutoReplyStateFailed));
                    return;
                }
                if (Convert.ToBoolean(getuserjobj["is_autoreply_open"]) == true)
                {
                    myForm.BeginInvoke(new Action(ShowAutoReplyStateOpened));
                    return;
                }
                myForm.BeginInvoke(new Action(ShowAutoReplyStateClosed));
            }).Start();
        }

        /// <summary>
        /// 移除关键词回复
        /// </summary>
        /// <param name="json"></param>
        public void DeleteReplyRule(string json)
        {
            // A null list means there is nothing to remove and the page is not notified.
            if (myForm.ReplyRuleItemData != null)
            {
                foreach (ReplyRuleItem model in myForm.ReplyRuleItemData)
                {
                    ReplyRuleItem Item = model;
                    // The id is parsed again for each item. Non-numeric text throws
                    // FormatException at the first comparison, while an empty list parses nothing.
                    if (Item.id == Convert.ToInt64(json))
                    {
                        // Only the first matching rule is removed. The break below exits right
                        // after Remove, so enumeration does not continue over the changed
                        // collection.
                        myForm.ReplyRuleItemData.Remove(Item);
                        // Tells the page with code 702, the removed id and an empty string.
                        myForm.JsCore.JsBrowser.ExecuteJavascript(string.Format("weChatAction.SetData(702,{0},'{1}');", Item.id, ""));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 增加或修改自定义回复规则
        /// </summary>
        /// <param name="path"></param>
        public void AddReplyRule(string path)
        {
            // 获取access_token
            TokenItem access_token = SettingCacheManager.GetMPAccessToken();
            // Unlike the other token calls, this one passes no argument. Without a token the page
            // gets code 110 with an empty object and no request is sent.
            if (access_token == null)
            {
                myForm.Invoke(new ReceiveMessageEvent((eventargs) =>
                {
                    myForm.JsCore.JsBrowser.ExecuteJavascript("weChatAction.SetData(110,{});");
                }), null);
                return;
            }
            JObject data = new JObject();
            // 添加字段
            data.Add("access_token", CheckData.Check_String(access_token.token));

            // The try only covers code running on this worker thread. Exceptions inside the
            // BeginInvoke lambda occur later on the UI thread and are not caught here.
            new Thread(() =>
            {
                try
                {
                    string strGetUserRequest = myForm.WeChatHttpRequest("https://api.weixin.qq.com/cgi-bin/get_current_selfmenu_info", data, "");
                    if (string.Compare("", strGetUserRequest) == 0)
                    {
                        return;
                    }
                    // No JsonException handler wraps this call, so malformed JSON goes to the
                    // outer catch. It is only logged and no failure tip is shown.
                    JObject getuserjobj = JsonConvert.DeserializeObject(strGetUserRequest) as JObject;
                    if (!myForm.IsHandleCreated || myForm.IsDisposed)
                    {
                        return;
                    }
                    if (getuserjobj == null)
                    {
                        myForm.BeginInvoke(new Action(ShowReplyRuleRequestFailed));
                        return;
                    }
                    myForm.BeginInvoke(new Action(() =>
                    {
                        // When auto-reply is reported open, only the failure tip is shown and no
                        // rule data is applied.
                        if (CheckData.Check_Bool(getuserjobj["is_autoreply_open"]))
                        {
                            myForm.Chromium.ExecuteJavascript("weChatAction.ShowError('" + TipsHelper.GetFailedTip() + "');");
                            return;
                        }
                        // A response without "data" makes getuserjobj["data"] null, and ToString
                        // then throws on the UI thread, outside the try.
                        ReplyRuleItem item = JsonConvert.DeserializeObject<ReplyRuleItem>(getuserjobj["data"].ToString());
                        // Only replytype 2 removes the matching id. It works on this object's own
                        // ReplyRuleItemData, not on the form's list, and removes the first match
                        // only.
                        if (item != null && item.replytype == 2)
                        {
                            for (int i = 0; i < ReplyRuleItemData.Count; i++)
                            {
                                if (ReplyRuleItemData[i].id == item.id)
                                {
                                    ReplyRuleItemData.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                        myForm.Chromium.ExecuteJavascript("weChatAction.ShowSuccess('" + TipsHelper.GetSuccessTip() + "');");
                        // The raw "data" JSON is spliced in as the argument of replyRule.SetData
                        // inside the frame named replyFrame.
                        myForm.Chromium.Browser.GetFrame("replyFrame").ExecuteJavaScript("replyRule.SetData(" + getuserjobj["data"].ToString() + ");");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("回复规则请求异常：" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 移除自定义菜单栏
        /// </summary>
        /// <param name="json"></param>
        public void DeleteMenupop(string json)
        {
        }

    }
}
