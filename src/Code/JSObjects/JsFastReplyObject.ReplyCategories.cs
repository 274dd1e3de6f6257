/*
 * Handles JavaScript calls from the embedded Chromium page for quick-reply categories, reply
 * content and reply files. Each handler reads its first argument as a JSON object and returns
 * early when required keys are missing. It then does the work on a thread-pool thread through
 * Action.BeginInvoke, so the calling thread does not wait for the result. Results go back to the
 * page by filling a JavaScript call template and evaluating it in Browser, echoing the request's
 * "callback" value as f. Most handlers rely on G1ZmxQEA8Wl for the actual work.
 */
using System;
using System.Linq;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsFastReplyObject:JSObject
    {

        #region 快捷回复窗口管理

        private void NewReplyCategory(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Without G1ZmxQEA8Wl nothing can be saved, so a message built from GetText strings is
            // passed to the helper calls instead, and the arguments are never read.
            if (G1ZmxQEA8Wl == null)
            {
                T044JfrPD8VUvIGVOtxr(OvYqGZrPKTt31bEC0yHv(frm), VVxprIrPFaRNOvwy3pVs(GetText(43056), GV4knPrPkLGDSw4pohY2(), GetText(8526)));
                return;
            }

            JObject data= JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            
            if(data==null || data["kind"]==null)
                return;

            var kind = CheckData.Check_Int(data["kind"]);

            // The dialog is configured through helper calls and shown on the calling thread. Only
            // the chosen path is handed to the background work.
            SaveFileDialog file = new SaveFileDialog();
            lYKguerPBbJdxgOtBL8O(file, QILR3LrPYkPC56xZjnoI());
            Blns6DrPQ2n84gFaLNT3(file, string.Concat(Nc9mXIrPjrYZEwgT1CyJ(), GetText(37374)));

            if (file.ShowDialog() == DialogResult.OK)
            {
                var filename = file.FileName;
                // Any extension is replaced with ".qr". For example, "C:\r\list.txt" becomes
                // "C:\r\list" and then "C:\r\list.qr", while "C:\r\list" becomes "C:\r\list.qr".
                if (filename.LastIndexOf('.') > 0)
                    filename = filename.Substring(0, filename.LastIndexOf('.'));

                filename += ".qr";

                // The save runs in the background and nothing is reported back to the page, so the
                // handler returns as soon as the work is scheduled.
                new Action(()=>
                {

                    //保存到数据库中
                    G1ZmxQEA8Wl.NewReplyCategory(filename, kind);

                }).BeginInvoke(null, null);
                
            }
        }

        #endregion



        #region 快捷回复的类型


        private void ReplyContentCategoryAdd(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["title"] == null)
                    return;


                // The lambda captures data, so the "callback" value is still available when the
                // result arrives on the pool thread.
                new Action(()=>
                {
                    //增加类型
                       var cat=  G1ZmxQEA8Wl.ReplyContentCategory_Add(Convert.ToString(data["title"]));

                       string call = @"JsObj.CallBack_ReplyContentCategoryAdd({id:{#id},f:{#f}});";

                       // Placeholders are filled by plain text replacement, and the callback text
                       // is inserted unquoted. With id 5 and callback "cb1", the page evaluates
                       // JsObj.CallBack_ReplyContentCategoryAdd({id:5,f:cb1});.
                       call = call.Replace("{#id}", cat.Id.ToString()).Replace("{#f}", Convert.ToString(data["callback"]));

                       this.EvaluateJavascript(this.Browser, call, null, "");



                }).BeginInvoke(null, null);

                
            }
            catch (Exception ex)
            {
                // This catch covers only parsing and scheduling. Exceptions thrown inside the
                // background action occur on another thread and never reach it.
                LogHelper.Log("JsFastReplyObject.ReplyContentCategoryAdd:" + ex.ToString());

            }
        }

        private void ReplyContentCategoryRemove(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Unlike the other handlers, this one checks the argument array before indexing
                // element 0.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["id"] == null)
                    return;

                var id = CheckData.Check_Int(data["id"]);

                new Action(() =>
                {
                    bool bRes = false;

                    //删除类型
                    bRes=  G1ZmxQEA8Wl.ReplyContentCategory_Remove(id);

                    // Despite its name, the {#id} placeholder receives the removal result from
                    // bRes, not the id.
                    string call = @"JsObj.replyHelper.CallBack_ReplyContentRemove({bres:{#id},f:{#f}});";

                    call = call.Replace("{#id}", bRes.ToString()).Replace("{#f}", Convert.ToString(data["callback"]));

                    this.EvaluateJavascript(this.Browser, call, null, "");

                }).BeginInvoke(null, null);

            }
            catch (Exception ex)
            {
                LogHelper.Log("JsFastReplyObject.ReplyContentCategoryRemove:" + ex.ToString());


            }
        }



        #endregion


        #region 快捷回复
         
        private void ReplyContentGet(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["id"] == null)
                    return;

                var id = CheckData.Check_Int(data["id"]);
                
                new Action(() =>
                {

                    var obj= G1ZmxQEA8Wl.ReplyContent_Get(id);

                    string call = @"JsObj.replyHelper.CallBack_ReplyContentGet({json:{#json},f:{#f}});";

                    // The object returned by ReplyContent_Get is serialized with ToJSON and
                    // inserted directly as the json value of the call.
                    call = call.Replace("{#json}", obj.ToJSON()).Replace("{#f}", Convert.ToString(data["callback"]));

                    this.EvaluateJavascript(this.Browser, call, null, "");

                }).BeginInvoke(null, null);


            }
            catch (Exception ex)
            {
                LogHelper.Log("JsFastReplyObject.ReplyContentGet:" + ex.ToString());


            }
        }

        #endregion

        #region 快速回复文件处理

 
        /// <summary>
        /// The file dialog is shown on the calling thread. The background action only reports the
        /// selection back to the page and does no other work.
        /// </summary>
        private void ChooseFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            

            OpenFileDialog file = new OpenFileDialog();
            // Only "kind" is required. "isource" and "imode" are passed to Check_Int whether or
            // not they are present.
            if (data == null || data["kind"] == null)
                return;


            lYKguerPBbJdxgOtBL8O(file, QILR3LrPYkPC56xZjnoI());

            if (file.ShowDialog() != DialogResult.OK)
                return;

              
            
            // The anonymous object is serialized with JsonConvert, so the page receives filename,
            // kind, isource and imode as one JSON object.
            var obj = new
            {
                filename=file.FileName,
               kind= CheckData.Check_Int(data["kind"]),
               isource= CheckData.Check_Int(data["isource"]),
               imode=CheckData.Check_Int(data["imode"])
            };



            new Action(() =>
            {

                string call = @"JsObj.replyHelper.CallBack_ChooseFile({json:{#json},f:{#f}});";

                call = call.Replace("{#json}", JsonConvert.SerializeObject(obj)).Replace("{#f}", Convert.ToString(data["callback"]));

                this.EvaluateJavascript(this.Browser, call, null, "");


            }).BeginInvoke(null, null);
            
        }


        private void ReplyContentTitleCheck(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // Two keys, named by GetText lookups, must both be present before the "id" value
                // is read.
                if (data == null || data[GetText(8364)] == null || data[GetText(8346)] == null)
                    return;

                var id = CheckData.Check_Long(data["id"]);
                // An id of 0 ends the handler, so no callback reaches the page for it.
                if (id == 0)
                    return;


                new Action(() =>
                {
                 

                    string call = @"JsObj.replyHelper.CallBack_ReplyContentTitleCheck({bres:{#bres},f:{#f}});";

                    // The result of ReplyContent_TitleCheck is converted with ToString and placed
                    // in the bres slot of the call.
                    call = call.Replace("{#bres}", G1ZmxQEA8Wl.ReplyContent_TitleCheck(id).ToString()).Replace("{#f}", Convert.ToString(data["callback"]));

                    this.EvaluateJavascript(this.Browser, call, null, "");


                }).BeginInvoke(null, null);


            }
            catch (Exception ex)
            {
                LogHelper.Log("JsFastReplyObject.ReplyContentTitleCheck:" + ex.ToString());


            }



        }


        #endregion


        private void ReplyDataPost(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // This handler and the parsed JSON are stored in a new arv instance, whose fgc
                // method then runs on a pool thread. Only null data is rejected here.
                var c = new arv();
                c.fgb = this;
                c.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (c.data == null)
                    return;

                new Action(c.fgc).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(156232) + ex.ToString());
            }
        }

        private void ReplyItemPost(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var c = new arz();
                c.fgj = this;
                c.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // Three keys, all named by GetText lookups, must be present before the work is
                // scheduled.
                if (c.data == null || c.data[GetText(156352)] == null || c.data[GetText(8364)] == null || c.data[GetText(8346)] == null)
                    return;

                new Action(c.fgk).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(156368) + ex.ToString());
            }
        }

        private void ReplyIndexSelect(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            var c = new asd();
            c.fgr = this;
            // The index defaults to 1 when no argument is passed. Otherwise the first argument is
            // converted by BqJ3BOrPXMoTT7t7wb6T.
            c.index = 1;
            if (e.Arguments != null && e.Arguments.Length != 0)
                c.index = BqJ3BOrPXMoTT7t7wb6T(e.Arguments[0]);

            // No try/catch surrounds this handler, unlike the other post handlers.
            new Action(c.fgs).BeginInvoke(null, null);
        }

        private static string GetText(int id)
        {
            // Text is looked up by numeric id through a static call, and the result is cast to
            // string. This lookup supplies the message parts, dialog settings, JSON key names and
            // log prefixes used above.
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }


    }
}
