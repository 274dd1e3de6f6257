/*
 * Handles requests from the embedded page's "Mainframe" frame for profile, contact, login, QR-code
 * and avatar data. Each handler reads fields such as "wxid", "wx" or "src" from a JObject payload
 * and pulls data from the shared _context and its services. It sends results back by running a
 * named JavaScript function with JSON-serialized arguments. Network and disk work usually runs on
 * Task.Factory.StartNew, and many page updates are marshalled back through _form.BeginInvoke.
 * GetGQrcofe and the QR polling handler call WeiXinApp.Instance.WXLogin with the same set of
 * _context members.
 */
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainObject : Chromium.WebBrowser.JSObject
    {
        
        /// <summary>
        /// 返回Me对象
        /// </summary>
        private void GetMe()
        {
            // Serializes the profile held in _context._me.Me into a getMe call on the caller's
            // thread.
            _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("getMe(" + JsonConvert.SerializeObject(_context._me.Me) + ")");
        }

        /// <summary>
        /// 保持与WX的连接
        /// </summary>
        private void HeartCheck() {
            // Runs the heartbeat on a background task so the caller returns at once; no exception
            // handling surrounds it here.
            Task.Factory.StartNew(() => {
                WeiXinApp.Instance.WXHeartCheck(_context._me);
            });
        }
        /// <summary>
        /// 获得联系人列表
        /// </summary>
        private void GetFriends() {
            // Takes the friend list from _contact_all only, not from _contact_latest.
            List<WXUser> list = _context._contact_all.GetFriends();
            _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("getFriends(" + JsonConvert.SerializeObject(list) + ")");
        }

        private void GetGQrcofe()
        {
           
            // Starts login without waiting for it, using the same arguments as the state 5 branch
            // in GetReqrcode.
            Task.Factory.StartNew(() =>
            {
                WeiXinApp.Instance.WXLogin(_context._chatservice, _context._me
                    , _context.seq, _context.chatSets, _context._contact_all, _context._contact_latest
                    , _context.RestoreChatList);
               
            });
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        private void SendMsg(JObject data)
        {
            // The whole body runs on a background task, so the caller gets no result; the page
            // only hears back through updateMe on success.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A missing key makes the indexer return null, and the resulting exception is
                    // caught and logged below.
                    string wxid = data["wxid"].ToString();
                    string wx = data["wx"].ToString();
                    string content = data["content"].ToString();

                    // Stops silently when no chat context is registered for wxid or it is offline.
                    ChatContext conttext = GlobalContext.GetChatContext(wxid);
                    if (conttext == null || conttext.Status == ChatStatus.offline)
                        return;

                    // The local CName changes only when the rename call returns true.
                    bool ret = WeiXinApp.Instance.ModifyWXName(wxid, content);
                    if (ret)
                    {
                        conttext.me.CName = content;
                    }

                    // Sends the page callback on the form's UI thread; ret and conttext are
                    // captured by the closure.
                    _form.BeginInvoke(new Action(() =>
                    {
                        if (ret)
                            _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("updateMe("
                            + JsonConvert.SerializeObject(conttext.me.TmpUser, Formatting.None) + ")");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("发送信息失败！" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获取联系人头像
        /// </summary>
        private void GetFidAvatar(JObject data)
        {
            // The friend list is read on the caller's thread, then serialized inside the task and
            // sent through upgroup.
            List<WXUser> list = _context._contact_all.GetFriends();
            Task.Factory.StartNew(() =>
            {
                _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("upgroup("
                    + JsonConvert.SerializeObject(list, Formatting.None) + ")");
            });
        }


        /// <summary>
        /// 获取img格式base64
        /// </summary>
        private void GetReqrcode(JObject data)
        {
            Task.Factory.StartNew(() =>
            {
                int state = 0; string imgbase64 =null;
                string error = null;
                try
                {
                    // Polls the QR state for the UUID held statically on WCService, then packs the
                    // three out values as {"state","imgurl","err"} for the page.
                    var ret = WeiXinApp.Instance.WXGetQrcode(WCService.wxUUID, out state, out imgbase64, out error);
                    JObject alt = new JObject();
                    alt.Add("state", (JToken)state);
                    alt.Add("imgurl", (JToken)imgbase64);
                    alt.Add("err", (JToken)error);
                    // For state 5, WXLogin is called before callScanstate is sent to the page.
                    if (state == 5)
                    {
                        WeiXinApp.Instance.WXLogin(_context._chatservice, _context._me
                        , _context.seq, _context.chatSets, _context._contact_all, _context._contact_latest
                        , _context.RestoreChatList);
                    }
                    // Uses the form's ExecuteJavascript helper rather than addressing the
                    // Mainframe frame directly.
                    _form.ExecuteJavascript("callScanstate("
                    + JsonConvert.SerializeObject(alt, Formatting.None) + ")");

                }
                catch (Exception ex)
                {
                    LogHelper.Log("#OBJ 获取二维码失败" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 为联系人获取头像
        /// </summary>
        private void GetImgbase64(JObject data)
        {
            // src is read on the caller's thread before the task starts.
            string src = (string)data["src"];
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string path = src.Replace("wximg://", "");
                    if (path.IndexOf("?") > -1)
                        path = path.Substring(0, path.IndexOf("?"));
                    string[] parts = path.Split(new char[] { '/' });
                    string serv = parts[0];
                    string name = parts[1];
                    string ext = parts[2];
                    bool success = true;
                    // Builds the cache path in the startup folder, for example "abc.jpg"; a gif
                    // ext produces "abc_gif".
                    string file = Path.Combine(System.Windows.Forms.Application.StartupPath,
                        name + (string.Compare(ext, "gif") == 0 ? "_" : ".") + ext);
                    // Fetches only when the file is absent; on a cache hit success stays true and
                    // loadimg fires immediately.
                    if (!File.Exists(file))
                    {
                        // Looks up the chat service by the serv segment of the path.
                        ChatService service = GlobalContext.GetChatService(serv);
                        System.Drawing.Image image = service.GetContactImg(name, false);
                        success = SaveImg(image, name + "." + ext);
                    }
                    // loadimg receives both the local file and the original src, so the page can
                    // match the image to the element that asked for it.
                    _form.BeginInvoke(new Action(() =>
                    {
                        if (success)
                            _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("loadimg("
                            + JsonConvert.SerializeObject(file, Formatting.None) + ","
                            + JsonConvert.SerializeObject(src, Formatting.None) + ")");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("#OBJ 为联系人获取头像失败" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获得联系人信息
        /// </summary>
        private void GetContact(JObject data)
        {
            try
            {
                string wxid = data["wxid"].ToString();
                string wx = data["wx"].ToString();
                WCService wc = null;
                // Chooses the service from the last character of wx. An empty value or one ending
                // in '1' selects _contact_all, '2' selects _contact_latest, and anything else
                // falls back to _contact_all with a log entry.
                if (wx.Length == 0 || wx[wx.Length - 1] == '1')
                    wc = _context._contact_all;
                else if (wx[wx.Length - 1] == '2')
                    wc = _context._contact_latest;

                if (wc == null)
                {
                    wc = _context._contact_all;
                    LogHelper.Log("微信服务下标错误=" + wx);
                }
                WXUser user = wc.GetContact(wxid);
                // If the contact has no UserName yet, FilterFriends is tried; if the name is still
                // empty, the method logs and returns without a callback.
                if(string.IsNullOrEmpty(user.UserName))
                {
                    _context._chatservice.FilterFriends(wc, user);
                    if (user.UserName == "")
                    {
                        LogHelper.Log("联系人" + wxid + "尚未查询到");
                        return;
                    }
                }
                // Moves ChatStatus from 0 to 2 or from 1 to 0, persisting with SaveMessage after
                // each change; other values are left unchanged.
                if (user.ChatStatus == 0)
                {
                    user.ChatStatus = 2;
                    _context.SaveMessage();
                }
                else if (user.ChatStatus == 1)
                {
                    user.ChatStatus = 0;
                    _context.SaveMessage();
                }
                // With no RemarkName, the user is sent as is and the read-record and avatar steps
                // are skipped.
                if (user.RemarkName == null)
                {
                    _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("updateContactList(" + JsonConvert.SerializeObject(user, Formatting.None) + ")");
                    return;
                }
                // Gets or creates the chat record and marks it read.
                ChatRecord record = _context.GetContactRecord(wxid);
                if (record == null)
                    record = _context.NewContactRecord(user);
                record.hasread = true;
                // The avatar cache is a stored record keyed by UserName with type "image".
                HisMsgs hisMsgs = DBHelper.GetChatRecord(user.UserName, "image");
                string imgbase64 = "";
                if (hisMsgs == null)
                {
                    // On a cache miss, the image is fetched in the background. If LoadImg returns
                    // null, UserName is stored instead. The page is updated only when a value was
                    // produced, so a null image sends no callback.
                    Task.Factory.StartNew(() => {
                        System.Drawing.Image img = wc.GetContactImg(user.HeadImgUrl);
                        if (img != null)
                        {
                            imgbase64 = LoadImg(img);
                            if (imgbase64 == null)
                                imgbase64 = user.UserName;
                            DBHelper.SaveChatRecord(user.UserName, imgbase64, "image");
                        }
                        if (imgbase64 != "")
                        {
                            user.HeadImgMd5 = imgbase64;
                          _form.BeginInvoke(new Action(() => {
                            _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("updateContactList("
                            + JsonConvert.SerializeObject(user, Formatting.None) + ")");
                        }));
                        }
                    });
                }
                else
                {
                    // On a cache hit, the stored value becomes HeadImgMd5 and the page is updated
                    // synchronously.
                    imgbase64 = hisMsgs.msg;
                    user.HeadImgMd5 = imgbase64;
                    _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("updateContactList("
                    + JsonConvert.SerializeObject(user, Formatting.None) + ")");
                }
                // Runs on every path that gets this far, which excludes unfound contacts and those
                // without a RemarkName.
                wc.chatContext = _context;
            }
            catch (Exception ex)
            {
                LogHelper.Log("#OBJ 获得联系人信息失败" + ex.ToString());
            }
        }
        /// <summary>
        /// 获得群成员列表
        /// </summary>
        private void GetGroupMember(JObject data) {
            try
            {
                // The room id arrives in the "wxid" field.
                string roomid = data["wxid"].ToString();
                string wx = data["wx"].ToString();
                WCService wc = null;
                if (wx.Length == 0 || wx[wx.Length - 1] == '1')
                    wc = _context._contact_all;
                else if (wx[wx.Length - 1] == '2')
                    wc = _context._contact_latest;

                if (wc == null)
                {
                    wc = _context._contact_all;
                    LogHelper.Log("微信服务下标错误=" + wx);
                }
                // Uses the same service-selection rule as GetContact and sends the members
                // directly to getGroupMember.
                _form.Chromium.Browser.GetFrame("Mainframe").ExecuteJavaScript("getGroupMember(" + JsonConvert.SerializeObject(wc.GetGroupMembers(roomid), Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("#OBJ 获得群成员列表失败" + ex.ToString());
            }
        }
    }
}
