/*
 * Handles calls from the embedded HTML page: it opens or highlights a visitor's chat, passes
 * customer-info edits back to page script, opens attachment downloads, and lets the operator pick
 * images or files to send to a visitor. Chat actions first look up the cached session keyed by
 * visitor id joined with the current operator id. If no session is cached, the page is told to
 * close its layers and start a direct chat. Page updates and uploads are started through
 * Action.BeginInvoke, so the calling method returns before they run. The send methods check the
 * whole selection before any upload starts, so one bad file cancels the batch.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Http;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin.DAO;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 指定相应的访问客户,启动会话窗口
        /// </summary>
        /// <param name="visitorid">访客ID</param>
        public void DirectChat(string visitorid)
        {
            try
            {
                // The cache key joins visitor and operator ids with an underscore; for example,
                // visitor "v1" and operator 7 give "v1_7".
                var session = SessionCacheManager.GetCacheModel<SessionItem>(visitorid + "_" + Config.OperatorID, "");
                if (session == null)
                {
                    // With no cached session, all layer dialogs are closed and the page starts a
                    // new direct chat with the visitor id quoted in single quotes.
                    wb.ExecuteJavaScript("layer.closeAll();melnevex.direct.chat('" + visitorid + "');");
                }
                else
                {
                    // With a session, the notify call is scheduled in the background and
                    // DirectChat returns at once.
                    new Action(() => { ChangeSelectedVisitor(session); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex) { WriterTraceLog("DirectChat", ex.ToString()); }
        }

        private void ChangeSelectedVisitor(SessionItem session)
        {
            new Action(() =>
            {
                wb.ExecuteJavaScript("melnevex.direct.notify('" + session.visitorid + "');");
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 保存KYD定制信息
        /// </summary>
        public void SaveCustomInfo(JObject data)
        {
            try
            {
                // A null payload does nothing.
                if (data == null) return;
                string visitorid = (string)data["visitorid"];
                // A missing "kind" token converts to 0 through Convert.ToInt32.
                int kind = Convert.ToInt32(data["kind"]);
                string column = (string)data["column"];
                string value = (string)data["value"];
                string tagact = string.Empty;
                long tagid = 0;
                // tagid is read only when tagact is present; a missing tagid then converts to 0.
                if (data["tagact"] != null)
                {
                    tagact = (string)data["tagact"];
                    tagid = Convert.ToInt64(data["tagid"]);
                }
                new Action(() =>
                {
                    // The kind picks which page function gets the visitor id; pelmelor_custom and
                    // any kind not listed both end in notify.
                    if (kind == (int)EnumSelectedKind.pelmelor_custom)
                    {
                        wb.ExecuteJavaScript("melnevex.direct.notify('" + visitorid + "');");
                    }
                    else if (kind == (int)EnumSelectedKind.pc_shake)
                    {
                        wb.ExecuteJavaScript("melnevex.direct.shake('" + visitorid + "');");
                    }
                    else if (kind == (int)EnumSelectedKind.tele_callin)
                    {
                        wb.ExecuteJavaScript("melnevex.direct.tele('" + visitorid + "','telecallin')");
                    }
                    else if (kind == (int)EnumSelectedKind.tele_callout)
                    {
                        wb.ExecuteJavaScript("melnevex.direct.tele('" + visitorid + "','telecallout')");
                    }
                    else if (kind == (int)EnumSelectedKind.telephone)
                    {
                        // value is JSON-serialized so it reaches the script as a quoted, escaped
                        // string literal; a null value becomes the literal null.
                        wb.ExecuteJavaScript("melnevex.direct.telephone('" + visitorid + "',"+ JsonConvert.SerializeObject(value) + ")");
                    }
                    else
                    {
                        wb.ExecuteJavaScript("melnevex.direct.notify('" + visitorid + "');");
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) { WriterTraceLog("SaveCustomInfo", ex.ToString()); }
        }

        /// <summary>
        /// 保存微信用户
        /// </summary>
        /// <param name="data"></param>
        public void SaveWeChatCustomInfo(JObject data)
        {
            string key = "";
            string[] arry = null;
            string visitorid="";
            string unionid = "";
            ChatContext chat = null;
            try
            {
                if (data == null) return;
                // A payload without "visitorid" throws here, and the catch below logs it.
                key = data["visitorid"].ToString();
                // The key has the form "visitorid|unionid"; a key with no '|' makes arry[1] throw,
                // and that is logged.
                arry = key.Split('|');
                visitorid = arry[0];
                unionid = arry[1];
                // The page is notified only when both the chat context and a WXUser contact for
                // the unionid exist; otherwise the method returns silently.
                chat = (ChatContext)ChatCommonProvider.getInstance().GetChatContext(visitorid);
                if (chat == null) return;
                WXUser wx = chat.GetContact(unionid) as WXUser;
                if (wx == null) return;

                string column = (string)data["column"];
                string value = (string)data["value"];

                string tagact = string.Empty;
                long tagid = 0;
                if (data["tagact"] != null)
                {
                    tagact = (string)data["tagact"];
                    tagid = Convert.ToInt64(data["tagid"]);
                }

                new Action(() =>
                {
                    // Only the visitor id part of the key goes to melnevex.wx.notify.
                    wb.ExecuteJavaScript("melnevex.wx.notify('" + visitorid + "');");
                }).BeginInvoke(null, null);
            }
            catch (Exception ex) { WriterTraceLog("SaveWeChatCustomInfo", ex.ToString()); }
        }

        /// <summary>
        /// 下载附件
        /// </summary>
        public void Download(string url, string name, int accessway)
        {
            try
            {
                // Absolute http or https URLs open directly. Any other value is routed through the
                // proxy page with url and name escaped and the account, session and operator ids
                // appended. For example, "files/a.doc" becomes url=files%2Fa.doc.
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    url = PELMELORRoot.GLOBAL_DOMAIN + "/proxyweb.aspx?act=direction&url=" + Uri.EscapeDataString(url) + "&name=" + Uri.EscapeDataString(name) + "&AccountID=" + Config.AccountID + "&SID=" + Config.SID + "&OperatorID=" + Config.OperatorID;
                }

                // A null url fails at StartsWith above, and that error is logged rather than
                // thrown.
                ProcessHelper.Run(url);
            }
            catch (Exception ex) { WriterTraceLog("Download", ex.ToString()); }
        }

        /// <summary>
        /// 发送图片
        /// </summary>
        /// <param name="visitorid"></param>
        public void SendImage(string visitorid)
        {
            //采用同步的方式检验数据
            var session = SessionCacheManager.GetCacheModel<SessionItem>(visitorid + "_" + Config.OperatorID, "");
            // This check is the same as in DirectChat: with no session, the page opens a new chat
            // and nothing is sent.
            if (session == null)
            {
                wb.ExecuteJavaScript("layer.closeAll();melnevex.direct.chat('" + visitorid + "');");
                return;
            }
            else if (session.accessway == (int)EnumAccessway.WEB && (session.isauthoriz == 0 || session.isauthoriz == 1))
            {
                return;
            }

            OpenFileDialog imageDialog = new OpenFileDialog();
            imageDialog.Filter = "支持格式|*.jpg;*.png;*.gif";
            imageDialog.Multiselect = true;

            // ShowDialog blocks until the operator closes the dialog.
            if (imageDialog.ShowDialog() == DialogResult.OK
                && imageDialog.FileNames.Length > 0)
            {
                string[] files = imageDialog.FileNames;
                // 提醒客户最多只能上传5张图片
                if (files.Length > 5)
                {
                    // Choosing more than five files shows an alert and sends nothing.
                    this.wb.ExecuteJavaScript("layer.alert('您最多只能选择5张宽度大于200/高度大于100的非GIF图片', {icon: 5});");
                    return;
                }
                for (int i = 0; i < files.Length; i++)
                {
                    string filename = files[i];
                    FileInfo file = new FileInfo(filename);
                    // Any one file over Send_Pic_Size_Max cancels the whole batch before
                    // uploading. The alert shows the limit in KB; for example, 2097152 bytes shows
                    // 2048k.
                    if (file.Length > Config.Send_Pic_Size_Max)
                    {
                        //告知客户，图片文件太大
                        this.wb.ExecuteJavaScript("layer.alert('您的图片太大了,最大只能发送" + (float)Config.Send_Pic_Size_Max / 1024 + "k的图片', {icon: 5});");
                        return;
                    }
                }
                // Uploads run one after another in the background, with a loading message shown
                // before each; true marks each file as an image.
                new Action(() =>
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        this.wb.ExecuteJavaScript("layer.msg('发送图片中...', {icon: 16,shade: [0.3, '#000'],time: 0,shadeClose: false});");
                        UploadFile(files[i], visitorid, true);
                    }
                }).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// 发送附件
        /// </summary>
        /// <param name="visitorid"></param>
        public void SendFile(string visitorid)
        {
            //采用同步的方式检验数据
            string filename = string.Empty;
            // filename and isimage are captured by the upload lambda below, which reassigns them
            // for each file.
            bool isimage = false;
            FileInfo fi = null;
            var session = SessionCacheManager.GetCacheModel<SessionItem>(visitorid + "_" + Config.OperatorID, "");
            if (session == null)
            {
                wb.ExecuteJavaScript("layer.closeAll();melnevex.direct.chat('" + visitorid + "');");
                return;
            }
            else if (session.accessway == (int)EnumAccessway.WEB && (session.isauthoriz == 0 || session.isauthoriz == 1))
            {
                return;
            }

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "支持格式|*.doc;*.docx;*.xls;*.xlsx;*.pdf;*.jpg;*.jpeg;*.png;*.gif;*.mp4";
            fileDialog.Multiselect = true;
            // Cancelling the dialog or selecting nothing ends the method.
            if (fileDialog.ShowDialog() != DialogResult.OK || fileDialog.FileNames.Length == 0) return;

            string[] files = fileDialog.FileNames;
            if (files.Length > 5)
            {
                this.wb.ExecuteJavaScript("layer.alert('您最多只能选择5张宽度大于200/高度大于100的非GIF图片', {icon: 5});");
                return;
            }

            for (int i = 0; i < files.Length; i++)
            {
                filename = files[i];
                isimage = (Path.GetExtension(filename).ToLower().IsContains(".jpg|.jpeg|.png|.gif"));
                fi = new FileInfo(filename);

                // Checks run in order: the image limit, then the MP4 limit, then Doc_Size_Max,
                // which applies to every file. So an image or video must pass both its own limit
                // and the document limit.
                if (isimage && fi.Length > Config.Send_Pic_Size_Max)
                { this.wb.ExecuteJavaScript("layer.alert('您的图片太大了,最大只能发送" + (float)Config.Send_Pic_Size_Max / 1024 + "k', {icon: 5});"); return; }

                if (Path.GetExtension(filename).ToLower().IsContains(".mp4") && fi.Length > Config.MP4_Size_Max)
                { this.wb.ExecuteJavaScript("layer.alert('您的视频太大了,最大只能发送" + (float)Config.MP4_Size_Max / 1024 / 1024 + "M', {icon: 5});"); return; }

                if (fi.Length > Config.Doc_Size_Max)
                { this.wb.ExecuteJavaScript("layer.alert('您的文件太大了,最大只能发送" + (float)Config.Doc_Size_Max / 1024 / 1024 + "M', {icon: 5});"); return; }
            }

            new Action(() =>
            {
                for (int i = 0; i < files.Length; i++)
                {
                    filename = files[i];
                    // isimage is worked out again for each file because the values left from the
                    // check loop belong to its last file.
                    isimage = (Path.GetExtension(filename).ToLower().IsContains(".jpg|.jpeg|.png|.gif"));
                    this.wb.ExecuteJavaScript("layer.msg('发送中...', {icon: 16,shade: [0.3, '#000'],time: 0,shadeClose: false});");
                    // UploadFile gets each path with its own image flag, in selection order.
                    UploadFile(filename, visitorid, isimage);
                }
            }).BeginInvoke(null, null);
        }
    }
}
