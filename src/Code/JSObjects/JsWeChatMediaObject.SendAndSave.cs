/*
 * Adapts calls from page JavaScript, which arrive as V8 handler events, to this object's media
 * operations for sending, previewing and saving pictures, files and videos. Every handler follows
 * the same path. If at least one argument was passed, it turns the first argument into text,
 * parses that text as a JSON object and hands the object to a method taking a JObject. With no
 * arguments it does nothing and sets no return value. Most handlers forward to an overload of the
 * same name, while the save handlers choose among write-back methods.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Remote.Event;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {

        //发送图片
        private void SendPic(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Arguments can be null or empty when the script calls with nothing. Both cases are
            // skipped quietly instead of being parsed.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // Only the first argument is used. Its ToString text must be a JSON object, or
                // DeserializeObject throws inside the handler.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // The argument type differs, so this resolves to the JObject overload rather than
                // calling the handler again.
                this.SendPic(data);
            }
        }

        //发送文件(动态图片[gif])
        private void SendFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                this.SendFile(data);
            }
        }

        //发送文件
        private void SendFiles(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                this.SendFiles(data);
            }
        }

        //获取图片地址
        private void GetImgPath(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                this.GetImgPath(data);
            }
        }
        //预览图片
        private void PreviewImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                this.PreviewImage(data);
            }
        }
        //预览视频
        private void PreviewVideo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // The whole parsed object is passed on unchanged, so the overload decides which
                // fields it reads.
                this.PreviewVideo(data);
            }
        }

        //另存为图片
        private void SaveAs(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                this.SaveAs(data);
            }
        }

        //保存文件
        private void OnSaveFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            if (e.Arguments != null && e.Arguments.Length > 0)
            {

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // The key must exist and hold a value that converts to bool, or the explicit
                // JToken cast throws before either branch runs.
                Boolean isWriteBackFile = (Boolean)data["isWriteBackFile"];
                // True goes to WriteBackFile. False goes to OnWriteBackFile, the same method
                // OnSaveAs uses.
                if (isWriteBackFile)
                {
                    this.WriteBackFile(data);
                }
                else
                {
                    this.OnWriteBackFile(data);
                }


            }

        }

        //另存为
        private void OnSaveAs(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // No flag is read here, so this always takes the OnWriteBackFile path.
                this.OnWriteBackFile(data);

            }



        }

        //另存为[文件、视频、动图...]
        private void OnSaveAsFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // Unlike OnSaveAs, this goes to SaveAsFile.
                this.SaveAsFile(data);

            }



        }

        private void ShowGIFImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // The handler and target names differ: this payload goes to PreviewGifImage.
                this.PreviewGifImage(data);

            }

        }



    }
}
