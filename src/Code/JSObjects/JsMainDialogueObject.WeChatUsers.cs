/*
 * Exposes methods that script in the embedded browser can call through this JSObject. Sending,
 * chat-closing and file actions are forwarded to the main form, and user, friend and group lists
 * come from SettingCacheManager. Downloads run in the background and may only write under
 * Config.ProgramMMPath; log and quit reports go through UploadPano. Only DownloadFile leaves the
 * calling thread, and the other methods return only after their forwarded call finishes.
 */
using Chromium.Remote;
using WCClient.Code.Common;
using WCClient.Code.LanguageEx;
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Forms;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 设置聊天状态
        /// </summary>
        /// <param name="number"></param>
        /// <param name="value"></param>
        public void ChatWindowOpened(string number, bool value)
        {
            var user = SettingCacheManager.GetUserInfo(number);
            // An unknown number is ignored, so nothing is flagged or closed.
            if (user != null)
            {
                user.Chatting = value;

                // Only opening a window closes the main form's chat for that session; a false
                // value just clears the Chatting flag.
                if (value && user.ChatUser != null)
                {
                    if (user.ChatUser is WXUser)
                    {
                        var model = user.ChatUser as WXUser;
                        if (model != null)
                        {
                            frmMain.Instance.CloseChat(model.SessionID);
                        }
                    }
                }
            }
        }

        public void SendMessage(JObject json)
        {
            frmMain.Instance.Send(json);
        }

        public object GetUserArray()
        {

            return SettingCacheManager.GetUser();
        }

        public object GetFriendArray()
        {
            var t = SettingCacheManager.GetFriend();
            return t;
        }

        public void SendFile(string path)
        {
            frmMain.Instance.SendFile(path);
        }

        public object GetGroup()
        {
            var t = SettingCacheManager.GetGroup();
            return t;
        }

        public void SendImage(string path)
        {
            frmMain.Instance.SendImage(path);
        }
        /// <summary>
        /// 获取房间列表
        /// </summary>
        /// <returns></returns>
        public object GetRoomArray()
        {
            return string.Empty;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="savepath"></param>
        public void DownloadFile(string url, string savepath)
        {
            // BeginInvoke runs the body on a pool thread so the browser call returns at once;
            // nothing calls EndInvoke, so every exception must be caught and logged inside.
            new Action(delegate
            {
                try
                {
                    // The root is normalised to exactly one trailing separator so the prefix test
                    // respects folder boundaries: with root C:\MM\, C:\MM\a.jpg passes but
                    // C:\MMX\a.jpg fails, and GetFullPath resolves C:\MM\..\x.jpg to C:\x.jpg,
                    // which fails too.
                    var root = Path.GetFullPath(Config.ProgramMMPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!Path.GetFullPath(savepath).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        LogHelper.Log("DownloadFile: path not allowed " + savepath);
                        return;
                    }

                    // URLs already on the download server or relative /uploadfile/ paths are used
                    // as given; any other source is wrapped in a downloadfile.aspx request
                    // carrying the encoded source, the save file's name and the account, SID and
                    // operator IDs.
                    if (!url.StartsWith(Config.DownloadURL, StringComparison.OrdinalIgnoreCase) && !url.StartsWith("/uploadfile/", StringComparison.OrdinalIgnoreCase))
                    {
                        var filename = Path.GetFileName(savepath);
                        url = Config.DownloadURL + "/downloadfile.aspx?url=" + HttpUtility.UrlEncode(url) + "&file=" + HttpUtility.UrlEncode(filename) + "&accountid=" + Config.AccountID.ToString() + "&sid=" + Config.SID.ToString() + "&operid=" + Config.OperatorID.ToString();
                    }

                    // The save path comes first and the URL second in this call.
                    DownLoadFile.DownloadFile(savepath, url);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DownloadFile:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 微信相关目录
        /// </summary>
        /// <returns></returns>
        public object GetWeChatAppPath()
        {
            return Code.Config.ProgramMMPath;
        }

        #region DIYUser日志上传

        /// <summary>
        /// 用户主动上传日志 此方式外呼专用
        /// </summary>
        public void UpLoadDIYMMLog()
        {
            try
            {
                // The tip is shown only if the upload call returns without throwing; otherwise the
                // exception is just logged.
                UploadPano.Instance().UploadMouleUserTrackLog(true);

                //弹窗 给客服提示 
                frmMsgTips.Instance().ShowTips("上传成功");
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpLoadDIYMMLog" + ex.ToString());
            }
        }

        /// <summary>
        /// 上传手动关闭微信
        /// </summary>
        /// <param name="arr">0账号 1:selronix 2:diyuser</param>
        public void Unnormal_QuitWeChatReport(object[] arr)
        {
            try
            {
                // A null or empty array returns silently; only the first element is read, and a
                // null first element throws inside the try and is merely logged.
                if (arr == null || arr.Length == 0)
                {
                    return;
                }

                //0账号 1:selronix 2:diyuser
                string senderType = arr[0].ToString();

                UploadPano.Instance().Unnormal_QuitWeChatReport(senderType);
            }
            catch (Exception ex)
            {
                LogHelper.Log("QuitWeChatReport ex:" + ex.ToString());
            }
        }

        #endregion
    }
}
