/*
 * Connects the embedded Chromium page to the server for three rule libraries: auto replies,
 * GlassEngineering and FarmFestival. Each library has a load, a save and a delete method. Each one
 * builds a parameter dictionary, sends it with RequestCommon.HttpGetData to an Auto_AutoReply
 * endpoint and reads a JSON reply whose flag field decides success. Results go back to the page as
 * scripts queued on the host form's UI thread with BeginInvoke, and only while the form has a
 * handle and is not disposed. Text from the server is put into those scripts through
 * ToJsStringLiteral, and each public method catches every exception and only logs it, so a failure
 * leaves the page with no callback.
 */
using System;
using System.Collections.Generic;
using System.Media;
using WCClient.Code;
using WCClient.Code.Common;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
   public partial class JsAutoReplyObject : JSObject
    {
        /// <summary>
        /// Turns a .NET string into a single-quoted JavaScript string literal using Json.NET
        /// escaping, so quotes, backslashes and line breaks in the data cannot end the literal
        /// early; for example a'b followed by a newline becomes 'a\'b\n', with both the quote and
        /// the newline escaped.
        /// </summary>
        private static string ToJsStringLiteral(string value)
        {
            return JsonConvert.ToString(value, '\'');
        }

        /// <summary>
        /// Fetches one auto-reply rule set by id and hands it to the page's AutoReply.LoadData.
        /// hassearch chooses the script: when true, LoadData also gets a found flag and the id as a
        /// quoted string; when false, the page's nwbox dialog is closed and izNull is called after
        /// loading.
        /// </summary>
        public void AutoReply_LoadFirstData(int id,bool hassearch) //加载规则库
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();
                dicSendData.Add("id", id.ToString());

                string url = string.Empty;

                // The Ticks value gives each request a distinct URL. This load identifies the
                // operator with Config.AccountID, while the save and delete requests below use
                // Config.OperatorID.
                url = Config.ServerURL + "/Auto_AutoReply/AutoReply_GetData" + "?OperatorID=" + Config.AccountID + "&timestamp=" +DateTime.Now.Ticks;

              var json =  RequestCommon.HttpGetData(url, "cachemode", dicSendData);
              // A body of exactly false means no data and is checked before parsing; without this
              // check DeserializeObject would return a boolean value, the as JObject cast would
              // give null and obj["flag"] would throw into the catch.
              if (string.Compare(json, "false") == 0) {

                  //没有匹配
                  if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                      // BeginInvoke queues the script onto the UI thread and returns at once, so
                      // this method does not wait for the page to run it.
                      this.HostForm.BeginInvoke(new Action(delegate {
                          // With a search active the page gets false plus the id, e.g. id 42
                          // yields LoadData(message, false,'42'); an int's text holds only digits
                          // and a minus sign, so it fits inside the quotes as it is.
                          if(hassearch)
                              this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"AutoReply.LoadData(""不存在已保存的会话!"", false,'"+id.ToString()+@"'); ");
                          else
                              this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"AutoReply.LoadData(""不存在已保存的会话!""); $.nwbox.close();izNull(); "); //加载数据为null时

                      }));


                  }
              }
              else {

                  // Any reply that is valid JSON but not an object, such as an array or a number,
                  // makes obj null, and the next line then throws into the catch, so the page gets
                  // no callback.
                  JObject obj = JsonConvert.DeserializeObject(json) as JObject;

                  // A flag that Check_Bool reads as false takes the no-match branch below, with
                  // the same message as a bare false body.
                  if (CheckData.Check_Bool(obj["flag"])) //查询数据成功标志
                  {
                      // The data field goes to the page as one escaped string literal; its content
                      // is not parsed here.
                      string str = CheckData.Check_String(obj["data"]);

                      //存在加载成功
                      if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                          this.HostForm.BeginInvoke(new Action(delegate {

                              // On success the page gets the data string, true and the quoted id;
                              // without a search it also closes the nwbox dialog and calls izNull.
                              if(hassearch)
                              this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"AutoReply.LoadData(" + ToJsStringLiteral(str) + @"  ,true,'"+id.ToString()+@"'); ");
                              else
                              this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"AutoReply.LoadData(" + ToJsStringLiteral(str) + @");         $.nwbox.close();izNull(); "); 
                      }));
                      }
                  
                  
                  }
                  else {

                      //没有匹配
                      if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                          this.HostForm.BeginInvoke(new Action(delegate {

                              // In this branch the search case passes only the message, without
                              // the false flag and id used when the body was a bare false.
                              if (hassearch)
                                  this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"AutoReply.LoadData(""不存在已保存的会话!""); "); //加载数据为null时
                              else
						  this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"AutoReply.LoadData(""不存在已保存的会话!"");$.nwbox.close();izNull(); "); //加载数据为null时

                      }));

                      }
              }
              }

            
             
            }
            catch (Exception ex)
            {
              // Exceptions from the request, the parsing or the script building all end here, and
              // the page is not told.
              LogHelper.Log("AutoReply_LoadFirstData-"+ex.ToString());
            }
        }



        /// <summary>
        /// Saves an auto-reply rule from the page's data object. The server's flag chooses between
        /// AutoReply.SaveSuccess with the returned data and AutoReply.SaveFault followed by an
        /// izShow prompt.
        /// </summary>
        public void AutoReply_ChangeMsg(Newtonsoft.Json.Linq.JObject data) //修改或保存
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();
         
              
                // A missing key makes data[...] null and ToString throws, which the catch logs;
                // for a string value ToString gives its raw text without JSON quotes.
                dicSendData.Add("MsgGroupID", (data["MsgGroupID"]).ToString());
                dicSendData.Add("AutoType", (data["AutoType"]).ToString());
                // The keyword is URL-encoded before it goes into the dictionary, e.g. a space
                // becomes + and each Chinese character becomes %XX escapes of its UTF-8 bytes.
                dicSendData.Add("MsgKeyword", System.Web.HttpUtility.UrlEncode((data["MsgKeyword"]).ToString()));
                

                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/AutoReply_Saveinfo" + "?OperatorID=" + Config.OperatorID + "&timestamp=" + DateTime.Now.Ticks;

                // No bare-false check is made here, so any reply that is not a JSON object leaves
                // objresult null and throws into the catch.
                var result=RequestCommon.HttpGetData(url, "cachemode", dicSendData);

                JObject objresult = JsonConvert.DeserializeObject(result) as JObject;

                bool success = (CheckData.Check_Bool(objresult["flag"]));

                string str = string.Empty;

                if (success) {

                    str = CheckData.Check_String(objresult["data"]);


                        if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                        {
                            this.HostForm.BeginInvoke(new Action(delegate
                            {
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                                @"    AutoReply.SaveSuccess(" + ToJsStringLiteral(str) + @");  
                                           ");


                            }));


                        }
                    
                }
                else if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                    this.HostForm.BeginInvoke(new Action(delegate
                    {
                        this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                        @" AutoReply.SaveFault();  izShow('有乱码,请检查内容');
                                   ");


                    }));
                
                
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("AutoReply_ChangeMsg-" + ex.ToString());
            }
        }

        /// <summary>
        /// Deletes an auto-reply rule named by MsgGroupID and AutoType. On success it closes the
        /// nwbox dialog and calls AutoReply.DeleteSuccess with the AutoType text; a false flag
        /// sends nothing to the page.
        /// </summary>
        public void AutoReply_DeleteReply(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();


                dicSendData.Add("MsgGroupID", (data["MsgGroupID"]).ToString());
                // The two fields together name the row to delete; unlike the keyword in the save,
                // neither is URL-encoded.
                dicSendData.Add("AutoType", (data["AutoType"]).ToString());
             

                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/AutoReply_Delete" + "?OperatorID=" + Config.OperatorID + "&timestamp=" + DateTime.Now.Ticks;

                var result = RequestCommon.HttpGetData(url, "cachemode", dicSendData);

                JObject objresult = JsonConvert.DeserializeObject(result) as JObject;

                bool success = (CheckData.Check_Bool(objresult["flag"]));

                if (success)
                {

                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                    {
                        this.HostForm.BeginInvoke(new Action(delegate
                        {
                            // AutoType comes from the caller's data, not from the server reply,
                            // and is escaped like server text because it is put into the script.
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                            @"    $.nwbox.close();AutoReply.DeleteSuccess(" + ToJsStringLiteral((data["AutoType"]).ToString()) + @");  
                                   ");


                        }));
                    }

                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("AutoReply_DeleteReply-" + ex.ToString());
            }
        }





        //玻璃工程
        public void GlassEngineering_LoadFirstData(int id,bool hassearch) //加载规则库
        {
            // Loads a GlassEngineering rule set by id in the same steps as the auto-reply load,
            // against GlassEngineering_GetData and the page's GlassEngineering.LoadData.
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();
                dicSendData.Add("id", id.ToString());

                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/GlassEngineering_GetData" + "?OperatorID=" + Config.AccountID + "&timestamp=" +DateTime.Now.Ticks;

                var json =  RequestCommon.HttpGetData(url, "cachemode", dicSendData);
                if (string.Compare(json, "false") == 0) {
                

                    //没有匹配
                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                        this.HostForm.BeginInvoke(new Action(delegate {
                            // Here the found flag is passed as the quoted string 'false', not as
                            // the boolean false used by the auto-reply load.
                            if(hassearch)
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"GlassEngineering.LoadData(""不存在已保存的会话!"",'false' ,'"+id.ToString()+@"'); "); //加载数据为null时
                            else
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"GlassEngineering.LoadData(""不存在已保存的会话!""); $.nwbox.close();izNull(); "); //加载数据为null时

                        }));


                    }
                }
                else {

                    JObject obj = JsonConvert.DeserializeObject(json) as JObject;

                    if (CheckData.Check_Bool(obj["flag"])) //查询数据成功标志
                    {
                        string str = CheckData.Check_String(obj["data"]);

                        //存在加载成功
                        if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {

                            this.HostForm.BeginInvoke(new Action(delegate {
                                // Without a search this load still passes false and the id, this
                                // time unquoted, e.g. id 7 yields LoadData(data,false ,7 ) before
                                // the dialog closes.
                                if(hassearch)
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"GlassEngineering.LoadData(" + ToJsStringLiteral(str) + @"  ,true,'"+id.ToString()+@"'); ");
                                else
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"GlassEngineering.LoadData(" + ToJsStringLiteral(str) + @",false  ,"+id.ToString()+@" );        $.nwbox.close();izNull();
                                ");
                            }));
                        }


                    }
                    else {

                        //没有匹配
                        if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                            this.HostForm.BeginInvoke(new Action(delegate {
                                // In this no-match branch both cases pass 'false' but no id.
                                if(hassearch)
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"GlassEngineering.LoadData(""不存在已保存的会话!"",'false'); "); //加载数据为null时
                            else
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"GlassEngineering.LoadData(""不存在已保存的会话!"",'false');  $.nwbox.close();izNull(); "); //加载数据为null时

                            }));

                        }
                    }
                }





            }
            catch (Exception ex)
            {
                LogHelper.Log("GlassEngineering_LoadFirstData-" + ex.ToString());
            }
        }



        /// <summary>
        /// Saves a GlassEngineering rule named by ID, with the keyword URL-encoded as in the
        /// auto-reply save.
        /// </summary>
        public void GlassEngineering_ChangeMsg(Newtonsoft.Json.Linq.JObject data) //修改或保存
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();


                dicSendData.Add("ID", (data["ID"]).ToString());
                dicSendData.Add("MsgKeyword", System.Web.HttpUtility.UrlEncode((data["MsgKeyword"]).ToString()));


                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/GlassEngineering_Saveinfo" + "?OperatorID=" + Config.OperatorID + "&timestamp=" + DateTime.Now.Ticks;

                var result = RequestCommon.HttpGetData(url, "cachemode", dicSendData);

                JObject objresult = JsonConvert.DeserializeObject(result) as JObject;

                bool success = (CheckData.Check_Bool(objresult["flag"]));

                string str = string.Empty;

                if (success)
                {

                    // JObject lookups are case-sensitive, so the returned value is taken only from
                    // a key spelled Data with a capital D.
                    str = CheckData.Check_String(objresult["Data"]);


                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                    {
                        this.HostForm.BeginInvoke(new Action(delegate
                        {
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                            @"    GlassEngineering.SaveSuccess(" + ToJsStringLiteral(str) + @");  
                                       ");


                        }));


                    }

                }
                else if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                {
                    this.HostForm.BeginInvoke(new Action(delegate
                    {
                        this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                        @" GlassEngineering.SaveFault();   izShow('有乱码,请检查内容');
                                   ");


                    }));


                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("GlassEngineering_ChangeMsg-" + ex.ToString());
            }
        }

        /// <summary>
        /// Deletes a GlassEngineering rule by ID; unlike the auto-reply delete, DeleteSuccess gets
        /// no argument.
        /// </summary>
        public void GlassEngineering_DeleteReply(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();


                dicSendData.Add("ID", (data["ID"]).ToString());


                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/GlassEngineering_Delete" + "?OperatorID=" + Config.OperatorID + "&timestamp=" + DateTime.Now.Ticks;

                // The reply must be a JSON object carrying flag; no result data is read from it.
                var result = RequestCommon.HttpGetData(url, "cachemode", dicSendData);

                JObject objresult = JsonConvert.DeserializeObject(result) as JObject;

                bool success = (CheckData.Check_Bool(objresult["flag"]));

                if (success)
                {

                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                    {
                        this.HostForm.BeginInvoke(new Action(delegate
                        {
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                            @"    $.nwbox.close();GlassEngineering.DeleteSuccess();  
                                   ");


                        }));
                    }

                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("GlassEngineering_DeleteReply-" + ex.ToString());
            }
        }


        /// <summary>
        /// Loads a FarmFestival rule set in the same steps as the auto-reply load: a bare false and
        /// a false flag both report that no saved session exists, and hassearch chooses between
        /// passing the found flag with the quoted id or closing the dialog.
        /// </summary>
        public void FarmFestival_LoadFirstData(int id,bool hassearch) //加载规则库
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();
                dicSendData.Add("id", id.ToString());

                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/FarmFestival_GetData" + "?OperatorID=" + Config.AccountID + "&timestamp=" +DateTime.Now.Ticks;

                var json =  RequestCommon.HttpGetData(url, "cachemode", dicSendData);
                if (string.Compare(json, "false") == 0) {

                    //没有匹配
                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                        this.HostForm.BeginInvoke(new Action(delegate {
                            if(hassearch)
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"FarmFestival.LoadData(""不存在已保存的会话!"",false,'"+id.ToString()+@"') "); //加载数据为null时
                            else
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"FarmFestival.LoadData(""不存在已保存的会话!""); $.nwbox.close();izNull();"); //加载数据为null时

                        }));


                    }
                }
                else {

                    JObject obj = JsonConvert.DeserializeObject(json) as JObject;

                    if (CheckData.Check_Bool(obj["flag"])) //查询数据成功标志
                    {
                        string str = CheckData.Check_String(obj["data"]);

                        //存在加载成功
                        if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                            this.HostForm.BeginInvoke(new Action(delegate {
                                if(hassearch)
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"FarmFestival.LoadData(" + ToJsStringLiteral(str) + @"  ,true,'"+id.ToString()+@"'); ");
                            else
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"FarmFestival.LoadData(" + ToJsStringLiteral(str) + @"); $.nwbox.close();izNull(); ");
                            }));
                        }


                    }
                    else {

                        //没有匹配
                        if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed) {
                            this.HostForm.BeginInvoke(new Action(delegate {
                                // With a search active this no-match call passes only the message,
                                // as in the auto-reply load.
                                if(hassearch)
                                this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"FarmFestival.LoadData(""不存在已保存的会话!""); "); //加载数据为null时
                            else
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(@"FarmFestival.LoadData(""不存在已保存的会话!""); $.nwbox.close();izNull();"); //加载数据为null时

                            }));

                        }
                    }
                }



            }
            catch (Exception ex)
            {
                LogHelper.Log("FarmFestival_LoadFirstData-" + ex.ToString());
            }
        }



        /// <summary>
        /// Saves a FarmFestival rule by ID; like the GlassEngineering save, it reads the returned
        /// value from the key Data.
        /// </summary>
        public void FarmFestival_ChangeMsg(Newtonsoft.Json.Linq.JObject data) //修改或保存
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();


                dicSendData.Add("ID", (data["ID"]).ToString());
                dicSendData.Add("MsgKeyword", System.Web.HttpUtility.UrlEncode((data["MsgKeyword"]).ToString()));


                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/FarmFestival_Saveinfo" + "?OperatorID=" + Config.OperatorID + "&timestamp=" + DateTime.Now.Ticks;

                var result = RequestCommon.HttpGetData(url, "cachemode", dicSendData);

                JObject objresult = JsonConvert.DeserializeObject(result) as JObject;

                bool success = (CheckData.Check_Bool(objresult["flag"]));

                string str = string.Empty;

                if (success)
                {

                    str = CheckData.Check_String(objresult["Data"]);


                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                    {
                        this.HostForm.BeginInvoke(new Action(delegate
                        {
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                            @"    FarmFestival.SaveSuccess(" + ToJsStringLiteral(str) + @");  
                                       ");


                        }));


                    }

                }
                else if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                {
                    this.HostForm.BeginInvoke(new Action(delegate
                    {
                        this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                        @" FarmFestival.SaveFault(); izShow('有乱码,请检查内容'); 
                                   ");


                    }));


                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("FarmFestival_ChangeMsg-" + ex.ToString());
            }
        }

        /// <summary>
        /// Deletes a FarmFestival rule by ID; a false flag or a failed request leaves the page
        /// without any callback.
        /// </summary>
        public void FarmFestival_DeleteReply(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                Dictionary<string, string> dicSendData = new Dictionary<string, string>();


                dicSendData.Add("ID", (data["ID"]).ToString());

                string url = string.Empty;

                url = Config.ServerURL + "/Auto_AutoReply/FarmFestival_Delete" + "?OperatorID=" + Config.OperatorID + "&timestamp=" + DateTime.Now.Ticks;

                var result = RequestCommon.HttpGetData(url, "cachemode", dicSendData);

                JObject objresult = JsonConvert.DeserializeObject(result) as JObject;

                bool success = (CheckData.Check_Bool(objresult["flag"]));

                if (success)
                {

                    if (this.HostForm.IsHandleCreated && !this.HostForm.IsDisposed)
                    {
                        this.HostForm.BeginInvoke(new Action(delegate
                        {
                            this.HostForm.Chromium.Browser.MainFrame.ExecuteJavaScript(
                            @"    $.nwbox.close();FarmFestival.DeleteSuccess();  
                                   ");


                        }));
                    }

                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("FarmFestival_DeleteReply-" + ex.ToString());
            }
        }
    }
}
