/*
 * Handles visitor-related requests for the chat form. Each handler looks up the visitor's cached
 * session by a key built from a prefix, the visitor id and a suffix. If no session is cached, it
 * runs a script in the chat frame to remove that visitor. If a session is found, the handler
 * passes the work to a delegate started with BeginInvoke, so the caller returns at once. Download
 * opens a file link in the system's default handler. SendImage checks the selected images before
 * starting a background upload.
 */
namespace WCClient.Forms
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Windows.Forms;
    using WCClient.Code;
    using WCClient.Code.Models;
    using WCClient.Code.WeiXin.Models;
    using WCClient.Code.WeiXin.Services;

    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region Customer Request

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefuseChat(string visitorid)
        {
            try
            {
                // The key is the prefix, the id and the suffix joined in that order. InviteChat,
                // DirectChat and SendImage build the same key, so they all read the same cached
                // session.
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(WCCache.Session_KeyName + visitorid + WCCache.Session_KeySuffix, "");
                if (session == null)
                {
                    // A missing session means the visitor is no longer tracked, so the page
                    // removes that visitor instead of leaving a dead entry.
                    this.Chromium.Browser.GetFrame(ChatFrameName).ExecuteJavascript(RemoveVisitorScript + visitorid + ScriptEnd);
                    return;
                }
                // The refusal is only handled when chatstatus is 2. For any other value the method
                // does nothing.
                if (session.chatstatus == 2)
                {
                    // BeginInvoke runs OnChatRefused on a pool thread. The surrounding try only
                    // covers the lookup and the scheduling, not the work in that handler.
                    new Action(() => this.OnChatRefused(session)).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                Logger.Info("处理拒绝转接消息时发生异常:" + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InviteChat(string visitorid)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(WCCache.Session_KeyName + visitorid + WCCache.Session_KeySuffix, "");
                if (session == null)
                {
                    this.Chromium.Browser.GetFrame(ChatFrameName).ExecuteJavascript(RemoveVisitorScript + visitorid + ScriptEnd);
                    return;
                }
                // InviteChat does not check chatstatus, unlike RefuseChat. Any cached session is
                // handed to OnChatInvited.
                new Action(() => this.OnChatInvited(session)).BeginInvoke(null, null);
            }
            catch (Exception exception)
            {
                Logger.Info("处理求助邀请消息时发生异常:" + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DirectChat(string visitorid)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(WCCache.Session_KeyName + visitorid + WCCache.Session_KeySuffix, "");
                if (session == null)
                {
                    this.Chromium.Browser.GetFrame(ChatFrameName).ExecuteJavascript(RemoveVisitorScript + visitorid + ScriptEnd);
                    return;
                }
                new Action(() => this.OnDirectChat(session)).BeginInvoke(null, null);
            }
            catch (Exception exception)
            {
                Logger.Info("处理求助消息时发生异常:" + exception.ToString());
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DirectDealVisitor(SessionItem session)
        {
            // DealVisitor runs asynchronously, so this method returns before the visitor is
            // processed.
            new Action(() => this.DealVisitor(session)).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Download(string url, string name, int accessway)
        {
            try
            {
                // Only links that do not start with either web scheme prefix are sent through the
                // server. The prefix check ignores case.
                bool flag = !url.StartsWith(HttpHelper.HTTPHeader, StringComparison.OrdinalIgnoreCase)
                    && !url.StartsWith(HttpHelper.HTTPSHeader, StringComparison.OrdinalIgnoreCase);
                if (flag)
                {
                    // The link and the file name are escaped with EscapeDataString, which also
                    // encodes slashes. For example, files/a.png becomes files%2Fa.png in the query
                    // string. Account, session and operator values are appended without escaping.
                    url = string.Concat(new object[] { Config.ServerURL, "?url=", Uri.EscapeDataString(url), "&urlfilename=", Uri.EscapeDataString(name), "&AccountID=", Config.AccountID, "&SID=", Config.SID, "&OperatorID=", Config.OperatorID });
                }
                Uri uri;
                // After rewriting, the link must be absolute and use http or https. Otherwise it
                // is logged and not opened, so Process.Start never receives a local path or
                // another scheme.
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    Logger.Info("下载地址无效:" + url);
                    return;
                }
                Process.Start(uri.AbsoluteUri);
            }
            catch (Exception exception)
            {
                Logger.Info("下载文件时发生异常:" + exception.ToString());
            }
        }

        #region Customer Request

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendImage(string visitorid)
        {
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(WCCache.Session_KeyName + visitorid + WCCache.Session_KeySuffix, "");
            if (session == null)
            {
                this.Chromium.Browser.GetFrame(ChatFrameName).ExecuteJavascript(RemoveVisitorScript + visitorid + ScriptEnd);
                return;
            }
            // For example, a session with chatstatus 0 and chatstatusnew 1 returns here silently,
            // and no dialog opens.
            if (session.chatstatus == 0 && (session.chatstatusnew == 0 || session.chatstatusnew == 1))
            {
                return;
            }
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = Properties.Resources.PictureFilter;
            openFileDialog1.Multiselect = true;
            if (openFileDialog1.ShowDialog() != DialogResult.OK || openFileDialog1.FileNames.Length == 0)
            {
                return;
            }
            string[] uploads = openFileDialog1.FileNames;
            // More than five files triggers an alert, and nothing is sent.
            if (uploads.Length > 5)
            {
                this.ExecuteJavascript(AlertScript + Properties.Resources.SendImageCountExceeded + ScriptEnd);
                return;
            }
            for (int i = 0; i < uploads.Length; i++)
            {
                string file = uploads[i];
                // If any one file is over the size limit, the whole batch is rejected, even when
                // the other files fit.
                if (new FileInfo(file).Length > Config.Send_Pic_Size_Max)
                {
                    this.ExecuteJavascript(AlertScript + Properties.Resources.SendImageSizeExceeded + ScriptEnd);
                    return;
                }
            }
            // The validated array is captured by the delegate, and UploadImages receives all of
            // those files in one call.
            new Action(() => this.UploadImages(session, uploads)).BeginInvoke(null, null);
        }

        #endregion
    }
}
