/*
 * Bridges calls from the embedded Chromium page's JavaScript to native keyword-reply and card
 * operations. Each handler reads a JSON object from the first call argument into a string
 * dictionary, then does the work through a delegate started with BeginInvoke, so the browser
 * callback returns before the work ends. Completion callbacks send a reply script back to the page
 * through ExecJSF and sometimes show a message through BoxShow. The three keyword handlers share
 * the DySendKeywordMsgHandler field, which each call overwrites with a fresh handler. The image
 * upload handler first runs a file dialog and size checks on the calling thread, and only then
 * uploads in the background.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient.Code.HandlerDYKeyword;
using WCClient.Code.HandlerWX;
using WCClient.Controls;
using System.Drawing;

namespace WCClient.Code.JSObjects
{
	public partial class JsDouyinObject : JSObject
	{
        #region 功能

        ///抖音：修改关键字回复
        /// <summary>
        /// 更新关键字回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateKeyWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            // The call needs at least one argument that is not null; otherwise it returns at once
            // and the page gets no reply script.
            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            // The first argument must be a JSON object whose values all deserialize as strings.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());
            #endregion

            // BeginInvoke runs the handler call on a thread-pool thread, so ExecJSF and BoxShow in
            // the callback run on that thread, not on the browser callback thread.
            new Action(() =>
            {
                var host = this;
                // A new handler replaces the shared field on every call, so two overlapping
                // keyword requests each leave their own instance in the field, and the last one
                // assigned wins.
                host.DySendKeywordMsgHandler = new SendKeywordMsgDYHandler();
                host.DySendKeywordMsgHandler.UpdateKeywordSend(dic, () =>
                {
                    // The page only gets this success reply if UpdateKeywordSend invokes the
                    // callback.
                    var script = CommonHelper.GetReplyJs(CommonHelper.REPLY_STATUS.Success);
                    ExecJSF(script);
                    BoxShow("编辑成功");
                });
            }).BeginInvoke(null, null);
        }

        ///抖音：删除关键词
        /// <summary>
        /// 删除关键词
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DelKeyWordReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion


            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());
            #endregion

            new Action(() =>
            {
                var host = this;
                // Deletion reuses the same shared field and replaces it, just as the update path
                // does.
                host.DySendKeywordMsgHandler = new SendKeywordMsgDYHandler();
                host.DySendKeywordMsgHandler.DelKeywordSend(dic, () =>
                {
                    var script = CommonHelper.GetReplyJs(CommonHelper.REPLY_STATUS.Success);
                    ExecJSF(script);
                    // The delete success box uses the same wording as the edit success box.
                    BoxShow("编辑成功");
                });
            }).BeginInvoke(null, null);
        }

        ///抖音：
        /// <summary>
        /// 初始化关键词列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void InitKeyword(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());
            #endregion

            new Action(() =>
            {
                var host = this;
                host.DySendKeywordMsgHandler = new SendKeywordMsgDYHandler();
                // Unlike update and delete, initializing the keyword list only answers the page
                // and shows no message box.
                host.DySendKeywordMsgHandler.InitKeywod(dic, () =>
                {
                    var script = CommonHelper.GetReplyJs(CommonHelper.REPLY_STATUS.Success);
                    ExecJSF(script);
                });
            }).BeginInvoke(null, null);
        }
        #endregion


        #region 卡片
        /// <summary>
        /// Loads the list of used cards and passes the script built by GetUsedCardList straight to
        /// the page.
        /// </summary>
        public void GetUsedCard(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            string method = "GetUsedCard";

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

            // If the JSON has an "appMessageType" key, its value replaces the default
            // "GetUsedCard" in method.
            var hasType = dic.ContainsKey("appMessageType");
            if (hasType)
                method = dic["appMessageType"].ToString();
            #endregion

            new Action(() =>
            {
                // The callback gets a ready-made script string, not a status, so no reply is
                // wrapped by GetReplyJs here.
                GetUsedCardList((h) =>
                {
                    var script = h;
                    ExecJSF(script);
                });
            }).BeginInvoke(null, null);
        }

        /// <summary>
        ///  获取文本和简单图文卡片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GetMsgCard(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

            #endregion

            new Action(() =>
            {
                // As with the used-card list, GetMsgReplyList builds the whole script and this
                // callback only runs it.
                GetMsgReplyList((h) =>
                {
                    var script = h;
                    ExecJSF(script);
                });
            }).BeginInvoke(null, null);
        }


        /// <summary>
        /// 初始化卡片
        /// </summary>
        public void InitCard(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());
            #endregion

            new Action(() =>
            {
                // Initialization takes the same path as GetUsedCard and so sends the page the same
                // used-card script.
                GetUsedCardList((h) =>
                {
                    var script = h;
                    ExecJSF(script);
                });
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 添加或修改文本和简单图文卡片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AddOrUpdateMsgCard(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());

            

            #endregion
            new Action(() =>
            {
                // This calls the overload of the same name that takes the dictionary and a
                // callback, not this event handler.
                AddOrUpdateMsgCard(dic, () =>
                {
                    var script = CommonHelper.GetReplyJs(CommonHelper.REPLY_STATUS.Success);
                    ExecJSF(script);
                    BoxShow("添加成功");
                });
            }).BeginInvoke(null, null);

        }

        /// <summary>
        /// 删除文本和简单图文卡片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DelMsgCard(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());
            #endregion

            new Action(() =>
            {
                // A null callback is passed, so no success script or message box follows a
                // deletion.
                DelReplyMsgCard(dic, null);
            }).BeginInvoke(null, null);
        }
        #endregion

        /// <summary>
        /// 上传卡片相关图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UploadCardImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            #region 校验

            if (e.Arguments.Length == 0)
                return;

            if (e.Arguments[0] == null)
                return;

            #endregion

            #region 分析参数

            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Arguments[0].ToString());
            #endregion

            // The dialog and the checks below run synchronously before any background work, so the
            // caller blocks until the user picks a file or cancels.
            var of = new OpenFileDialog();
            // Only .jpg and .png files appear in the dialog despite the "All Files" label.
            of.Filter = "All Files|*.jpg; *.png";
            var filename = string.Empty;

            var isPass = of.ShowDialog();
            if (isPass != DialogResult.OK)
                return;
            filename = of.FileName;

            // The bitmap is loaded only to read its size. Disposing it right after releases the
            // file before the size check and upload.
            var bmp = new Bitmap(filename);
            // Either side above 1500 pixels rejects the image, and 1500 itself passes: a 1600×900
            // image fails on width, while 1500×1500 goes through.
            var isPass2 = bmp.Height > 1500 || bmp.Width > 1500;
            bmp.Dispose();
            if (isPass2)
            {
                BoxShow("上传图片尺寸太大，已超过 width 1500px & height 1500px ，请修改后重新上传。");
                return;
            }

            var fileInfo = new FileInfo(filename);
            // The byte length is compared with Config.Pic_Size_Max, and a file exactly at the
            // limit passes.
            var isPass3 = fileInfo.Length > Config.Pic_Size_Max;
            if (isPass3)
            {
                BoxShow("已选择文件超过2M上限，请裁剪后上传。");
                return;
            }
            // Uploading happens in the background only after every check has passed.
            new Action(() =>
           {
               UploadImage(filename, (h) =>
               {
                   // The upload result h goes into the success reply, so the page receives it, and
                   // the callback returns whatever string ExecJSF yields.
                   var script = CommonHelper.GetReplyJs(CommonHelper.REPLY_STATUS.Success, h);
                   return ExecJSF<string>(script);
               });
           }).BeginInvoke(null, null);
        }
    }
}
