/*
 * Exposes two script-callable methods. Each takes a JSON request from the page, sends an HTTP
 * request on a background task, and returns 0 at once. A UI-thread delegate later shows a success
 * or error tip and, on success, emits a "progress" event into MainFrame. If a failure happens
 * before that delegate is queued, it is only logged, and the page gets no reply.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 抖音JS联系对象
    /// </summary>
    public partial class JsDouyinObject : JSObject
    {
        /// <summary>
        /// When a string token's text parses as JSON, the parsed value is serialized instead, so
        /// "{\"a\":1}" becomes the object {"a":1} and "12" the number 12. Text that is not valid
        /// JSON stays a quoted string. A null token throws on the Type check.
        /// </summary>
        private static string ToJsValue(JToken token)
        {
            if (token.Type == JTokenType.String)
            {
                try
                {
                    token = JToken.Parse(token.ToString());
                }
                catch (JsonReaderException)
                {
                }
            }
            return JsonConvert.SerializeObject(token);
        }

        public int getAvatar(string info)
        {
            try
            {
                // Malformed info throws here and is caught by the outer handler. A missing key
                // fails later, inside the task.
                JObject obj = JsonConvert.DeserializeObject<JObject>(info);
                Task.Factory.StartNew(() =>
                {
                    bool success = false;
                    try
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        // A missing signatureKey throws here and skips the UI callback, so the
                        // page gets neither tip.
                        dict.Add("signatureKey", obj["signatureKey"].ToString());

                        string result = this.mainForm.DoYinHttpRequest(VyMyHomeInfo.douyinAvatar, dict, "");
                        if (!string.IsNullOrEmpty(result))
                        {
                            // obj is reassigned to the response, so the delegate reads
                            // responseText from the reply, not from the request.
                            obj = JsonConvert.DeserializeObject<JObject>(result);
                            // Success means Check_Bool reports false for imgb64. An empty result
                            // leaves success false without logging.
                            if (!CheckData.Check_Bool(obj["imgb64"]))
                            {
                                success = true;
                            }
                            else
                            {
                                LogHelper.Log("getAvatar failed: " + result);
                            }
                        }
                        // BeginInvoke needs a live window handle, so a form that is closed or has
                        // no handle yet gets no callback.
                        if (this.mainForm.IsHandleCreated && !this.mainForm.IsDisposed)
                        {
                            // Marshals the script calls onto the form's UI thread. success is read
                            // there after the task has set it.
                            this.mainForm.BeginInvoke(new Action(() =>
                            {
                                if (!success)
                                {
                                    this.mainForm.Chromium.ExecuteJavascript("showError('" + TipResources.RequestFailed() + "');");
                                    return;
                                }
                                this.mainForm.Chromium.ExecuteJavascript("showSuccess('" + TipResources.AvatarLoaded() + "');");
                                // ToJsValue runs here, inside the UI-thread delegate and outside
                                // the task's try block.
                                this.mainForm.Chromium.Browser.GetFrame("MainFrame").ExecuteJavaScript("u.getBase64.emit(\"progress\"," + ToJsValue(obj["responseText"]) + ",200);");
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("getAvatar error: " + ex.ToString());
                    }
                });
                // Returns 0 whether or not the request later succeeds. The page learns the outcome
                // only through the scripts above.
                return 0;
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.ToString());
                return 0;
            }
        }
          public int getGBKAvatar(string info)
          {
              try
              {
                  JObject jobj = JsonConvert.DeserializeObject<JObject>(info);
                  Task.Factory.StartNew(() =>
                  {
                      bool success = false;
                      try
                      {
                          Dictionary<string, string> dict = new Dictionary<string, string>();
                          // All three keys are required. Any missing one throws before the request
                          // and is only logged.
                          dict.Add("signatureKey", jobj["signatureKey"].ToString());
                          dict.Add("timestamp", jobj["timestamp"].ToString());
                          dict.Add("filePath", jobj["filePath"].ToString());

                          // Same flow as getAvatar, but against VyMyHomeInfo.updAvatar with three
                          // fields.
                          string result = this.mainForm.DoYinHttpRequest(VyMyHomeInfo.updAvatar, dict, "");
                          if (!string.IsNullOrEmpty(result))
                          {
                              JObject resultObj = JsonConvert.DeserializeObject<JObject>(result);
                              if (!CheckData.Check_Bool(resultObj["imgb64"]))
                              {
                                  success = true;
                              }
                              else
                              {
                                  LogHelper.Log("getGBKAvatar failed: " + result);
                              }
                          }
                          if (this.mainForm.IsHandleCreated && !this.mainForm.IsDisposed)
                          {
                              this.mainForm.BeginInvoke(new Action(() =>
                              {
                                  if (!success)
                                  {
                                      this.mainForm.Chromium.ExecuteJavascript("showError('" + TipResources.RequestFailed() + "');");
                                      return;
                                  }
                                  this.mainForm.Chromium.ExecuteJavascript("showSuccess('" + TipResources.AvatarUploaded() + "');");
                                  // Unlike getAvatar, the payload is the whole original request
                                  // jobj, not a field of the response.
                                  this.mainForm.Chromium.Browser.GetFrame("MainFrame").ExecuteJavaScript("u.getBase64.emit(\"progress\"," + JsonConvert.SerializeObject(jobj) + ",200);");
                              }));
                          }
                      }
                      catch (Exception ex)
                      {
                          LogHelper.Log("getGBKAvatar error: " + ex.ToString());
                      }
                  });
                  return 0;
              }
              catch (Exception ex)
              {
                  // Only the parsing of info can fail here. Errors inside the task are logged by
                  // its own catch.
                  LogHelper.Log(ex.ToString());
                  return 0;
              }
          }
    }
}
