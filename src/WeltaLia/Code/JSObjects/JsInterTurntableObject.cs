/*
 * Sends lottery turntable requests to the server and reports each result to the embedded web page.
 * Both methods build a set of form fields, post them through UKgm39aAsDp, read the Success field
 * from the JSON reply, and then run BackService.callback on the UI thread of mydm30F23Pl. Errors
 * are logged and swallowed, so the page gets no callback when a call fails.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeltaLia.Code.Common;
using WeltaLia;

namespace WeltaLia.Code.JSObjects
{
    /// <summary>
    ///  装载1.运营系统抽奖(Turntable)接口
    /// </summary>
    public partial class JsInterTurntableObject : JSObject
    {
        /// <summary>
        /// ip校验黑名单
        /// </summary>
        public void CheckBlackIpAction(string tid, string isblackip, string ip)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("tid", tid);
                dic.Add("isblackip", isblackip);
                dic.Add("ip", ip);
                // The station ID comes from Config.OperatorID, not from the caller.
                dic.Add("StationID", Config.OperatorID.ToString());

                string js = UKgm39aAsDp("Turntable/checkblackip", dic, "");
                // If the reply is not a JSON object, data_object is null, the indexer on the next
                // line throws, and the catch block handles it.
                JObject data_object = JsonConvert.DeserializeObject(js) as JObject;
                // success is true only when Check_Bool returns false for the Success field.
                bool success = !CheckData.Check_Bool(data_object["Success"]);
                // BeginInvoke needs a live window handle, so the callback is skipped before the
                // handle exists or after disposal.
                if (mydm30F23Pl.IsHandleCreated && !mydm30F23Pl.IsDisposed)
                {
                    mydm30F23Pl.BeginInvoke(new Action(() =>
                    {
                        // The page gets "success" when success is true and "counter" otherwise.
                        string json_out = "counter";
                        if (success)
                        {
                            json_out = "success";
                        }
                        mydm30F23Pl.Chromium.ExecuteJavascript("BackService.callback('" + json_out + "')");
                    }));
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and the page receives no callback.
                LogHelper.Log("CheckBlackIpAction(Exception):" + ex.ToString());
            }
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        public void EditstateAction(string tid,string id,string codestate,string prizecode,string ttpid)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("tid", tid);
                dic.Add("id", id);
                dic.Add("codestate", codestate);
                dic.Add("prizecode", prizecode);
                // The caller's ttpid is sent under the key temporaryid.
                dic.Add("temporaryid", ttpid);
                string js = UKgm39aAsDp("Turntable/editstate", dic, "");
                JObject data_object = JsonConvert.DeserializeObject(js) as JObject;
                // The same inverted rule as in CheckBlackIpAction applies here.
                bool success = !CheckData.Check_Bool(data_object["Success"]);
                if (mydm30F23Pl.IsHandleCreated && !mydm30F23Pl.IsDisposed)
                {
                    mydm30F23Pl.BeginInvoke(new Action(() =>
                    {
                        // The page receives 'OK' on success and an empty string otherwise.
                        if (success)
                        {
                            mydm30F23Pl.Chromium.ExecuteJavascript("BackService.callback('OK')");
                        }
                        else
                        {
                            mydm30F23Pl.Chromium.ExecuteJavascript("BackService.callback('')");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("EditstateAction(Exception):" + ex.ToString());
            }
        }
    }
}
