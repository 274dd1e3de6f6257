/*
 * Handlers called from page JavaScript through V8 execute events, which share one pattern: return
 * at once when there is no argument, parse the first argument's text as a JSON object, then start
 * a delegate on a thread-pool thread with BeginInvoke so the V8 callback does not wait.
 * ParseComments is a plain helper that turns a comment JSON array into a list with pinned comments
 * first, each group newest first. UploadImage lets the user pick a picture in a modal dialog and
 * reports rejected files with a page alert through gCOmqM7ZSS7.Browser. ResetFlag only clears the
 * instance field BQhmqONjQlp.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Management;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        //解析MP4视频地址
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseMp4Url(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject obj;
            string url = null;
            // Only the first argument is read; extra arguments are ignored, and a call with none
            // does nothing.
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // The argument's text must be a JSON object, or DeserializeObject throws inside the V8
            // callback.
            obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            // Both "mp4url" and "data" must be present: an absent key makes the indexer return
            // null, and the ToString call then throws.
            url = obj["mp4url"].ToString();
            string data = obj["data"].ToString();

            // BeginInvoke queues the delegate on the thread pool, so the JavaScript caller gets no
            // return value from this handler.
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleVideoInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jobj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // Same first-argument contract as ParseMp4Url; the "no arguments" case returns before
            // anything is queued.
            jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Returns null for null or empty input. On any exception it logs and returns list2 as it
        /// stood, which holds only the pinned comments collected so far, possibly none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<VideoComment> ParseComments(string commentJson)
        {
            List<VideoComment> list = null;
            List<VideoComment> list2 = new List<VideoComment>();
            try
            {
                if (string.IsNullOrEmpty(commentJson))
                {
                    return list;
                }
                list = JsonConvert.DeserializeObject<List<VideoComment>>(commentJson);
                // The time is captured once, so every comment and reply passes the same reference
                // time to GB8mQ8j06W2 when commenttime is set.
                DateTime now = DateTime.Now;
                List<int> list3 = new List<int>();
                // Example: A(top, 5), B(3), C(9), D(top, 8) gives list3 = [0, 3] and list2 = [A,
                // D].
                for (int i = 0; i < list.Count; i++)
                {
                    VideoComment videoComment = list[i];
                    videoComment.commenttime = GB8mQ8j06W2(videoComment.create_time, now);
                    if (videoComment.replys != null)
                    {
                        foreach (VideoComment videoComment2 in videoComment.replys)
                        {
                            videoComment2.commenttime = GB8mQ8j06W2(videoComment2.create_time, now);
                        }
                        // Replies stay nested under their parent and are sorted newest first; they
                        // are never checked for top.
                        videoComment.replys = (from x in videoComment.replys
                                               orderby x.create_time descending
                                               select x).ToList<VideoComment>();
                    }
                    if (videoComment.top)
                    {
                        list3.Add(i);
                        list2.Add(videoComment);
                    }
                }
                // Indices are removed from the highest down so the lower stored indices stay
                // valid; in the example 3 then 0 go, leaving [B, C].
                for (int j = list3.Count - 1; j >= 0; j--)
                {
                    list.RemoveAt(list3[j]);
                }
                if (list.Count > 0)
                {
                    // In the example this gives [C, B], the pinned group becomes [D, A], and the
                    // AddRange below returns [D, A, C, B].
                    list = (from x in list
                            orderby x.create_time descending
                            select x).ToList<VideoComment>();
                }
                if (list2 != null && list2.Count > 0)
                {
                    list2 = (from x in list2
                             orderby x.create_time descending
                             select x).ToList<VideoComment>();
                }
                // Unpinned comments are appended after the pinned block, so pinned ones always
                // lead the result.
                list2.AddRange(list);
            }
            catch (Exception ex)
            {
                LogHelper.Log("解析评论失败" + ex.ToString());
            }
            return list2;
        }

        //获取视频信息
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetVideoDetail(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jobj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject obj;
            string method;
            string filename;
            OpenFileDialog openfile;
            FileInfo fileInfo;
            System.Drawing.Image image;
            bool isShowInput;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            method = "default";
            // Only the key's presence is tested; its text becomes method, otherwise method stays
            // "default".
            isShowInput = obj["isShowInput"] != null;
            if (isShowInput)
            {
                method = obj["isShowInput"].ToString();
            }
            openfile = new OpenFileDialog();
            openfile.Filter = Config.Pic_Filter;
            // The dialog is modal. Cancelling or closing it returns with no alert.
            if (openfile.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            filename = openfile.FileName;
            fileInfo = new FileInfo(filename);
            // Bitmap decodes the whole file, so a file that is not an image throws here.
            image = new Bitmap(filename);
            // Dimensions are checked before byte size. A 1600x900 picture is refused whatever its
            // length, while exactly 1500x1500 passes.
            if (image.Width > 1500 || image.Height > 1500)
            {
                // The tip text is placed inside a single-quoted JavaScript string, so it must
                // contain no single quote or line break for the alert to run.
                gCOmqM7ZSS7.Browser.ExecuteJavascript("alert('" + Config.Pic_Size_Tip + "')");
                return;
            }
            if (fileInfo.Length > Config.Send_Pic_Size_Max)
            {
                // Send_Pic_Size_Max is compared with the file length in bytes; a length equal to
                // the limit is accepted.
                gCOmqM7ZSS7.Browser.ExecuteJavascript("alert('" + Config.Pic_Length_Tip + "')");
                return;
            }
            // Only a file within both limits gets here. The unused local method is captured by the
            // delegate.
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall1(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject obj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // Same contract as the handlers above: the first argument must be JSON object text,
            // and the work runs on the thread pool.
            obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall2(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject obj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // Parsing happens on the calling thread before queuing, so malformed JSON throws to
            // the caller rather than in the background.
            obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall3(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject obj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // The parsed object is captured by the queued delegate.
            obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall4(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jobj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // A call with no arguments returns before any work is queued.
            jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall5(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject obj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // Only argument index 0 is used.
            obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall6(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jobj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // JSON errors surface synchronously, before the background work starts.
            jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleScriptCall7(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jobj;
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // The result is void, so the page cannot wait for this work to finish.
            jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(delegate
            {

            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetFlag(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Arguments are never examined, so any call clears the field, even one with no
            // arguments.
            BQhmqONjQlp = false;
        }
    }
}
