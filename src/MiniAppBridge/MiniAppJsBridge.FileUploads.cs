/*
 * Three page-callable methods each run a blocking request on a new thread, then post the outcome
 * to OtBm3wPiLJk's UI thread with BeginInvoke and answer the page by executing script in its
 * Chromium browser. EatOvLDsdj hands its raw arguments to Resources.请求 and picks a script by the
 * returned flag. The other two send filename through MiniHttpRequest on the control cast to
 * frmSetting and parse the reply as JSON. Worker exceptions are logged and the page gets no reply.
 */
using Chromium.WebBrowser;
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;
using System;
using System.Runtime.CompilerServices;
using System.Threading;


namespace MiniAppBridge
{
    partial class MiniAppJsBridge : JSObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EatOvLDsdj(string funcName, object[] args)
        {
            // A new thread is created for every call; none is pooled or joined, so overlapping
            // calls run concurrently.
            new Thread(() =>
            {
                try
                {
                    // args needs at least three entries, each turned into a string with every
                    // double quote removed, so "\"abc\"" arrives as abc; fewer or null entries
                    // throw and land in the catch below.
                    var ret = Resources.请求(args[0].ToString().Replace("\"", ""), null, args[1].ToString().Replace("\"", ""), args[2].ToString().Replace("\"", ""));
                    // BeginInvoke needs a live handle, so the result is dropped silently if the
                    // window is not yet created or already disposed.
                    if (!OtBm3wPiLJk.IsHandleCreated || OtBm3wPiLJk.IsDisposed)
                        return;
                    OtBm3wPiLJk.BeginInvoke(new Action(() =>
                    {
                        // Item1 of the returned tuple chooses the script; each branch embeds text
                        // from a different LN8K0GDVoautjanoaK method between the same closing
                        // suffix.
                        if (ret.Item1)
                        {
                            OtBm3wPiLJk.Chromium.ExecuteJavascript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI() + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526));
                            return;
                        }
                        OtBm3wPiLJk.Chromium.ExecuteJavascript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(43056) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526));
                    }));
                }
                catch (Exception ex)
                {
                    // Only the exception text is written; nothing is sent back to the page.
                    LogHelper.Log(ex.ToString());
                }
            }).Start();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EatOvLDsdj2(string type, string filename, string funcName, string postData)
        {
            new Thread(() =>
            {
                try
                {
                    // Despite its name, url holds the response body.
                    var url = ((frmSetting)OtBm3wPiLJk).MiniHttpRequest(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(137582), null, filename, s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(112348));
                    JObject json = null;
                    bool success = false;
                    // Compare returns 0 only on an exact match, so any other reply is parsed; text
                    // that is not JSON makes DeserializeObject throw into the catch.
                    bool isjson = string.Compare(url, s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27596)) != 0;
                    if (isjson)
                        json = JsonConvert.DeserializeObject<JObject>(url);
                    // success is set only when Check_Bool returns false for that field.
                    if (isjson && !CheckData.Check_Bool(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27622)]))
                        success = true;
                    else
                        success = false;
                    if (!OtBm3wPiLJk.IsHandleCreated || OtBm3wPiLJk.IsDisposed)
                        return;
                    OtBm3wPiLJk.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // This lambda runs on the UI thread, outside the worker's try block.
                            // The field's value is itself JSON text and is parsed a second time;
                            // JObject.Add throws if the added key already exists.
                            json = JsonConvert.DeserializeObject<JObject>(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27676)].ToString());
                            json.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(105738), type);
                            // type only selects the script prefix; both branches target the same
                            // named frame.
                            if (type == s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(403622))
                                OtBm3wPiLJk.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(403648) + JsonConvert.SerializeObject(json) + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(702));
                            else
                                OtBm3wPiLJk.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19246)).ExecuteJavaScript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(403706) + JsonConvert.SerializeObject(json) + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(702));
                            return;
                        }
                        // EatOvLDsdj3 uses the same sHZJRRdhtO text on its failure path.
                        OtBm3wPiLJk.Chromium.ExecuteJavascript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(43056) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.sHZJRRdhtO() + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(8526));
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(403566) + ex.ToString());
                }
            }).Start();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EatOvLDsdj3(string type, string filename, string funcName, string postData)
        {
            new Thread(() =>
            {
                try
                {
                    // Same flow as EatOvLDsdj2 with a different request string; type and postData
                    // are not read here.
                    var url = ((frmSetting)OtBm3wPiLJk).MiniHttpRequest(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(403756), null, filename, s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(112348));
                    bool success = false;
                    JObject json = null;
                    bool isjson = string.Compare(url, s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27596)) != 0;
                    if (isjson)
                        json = JsonConvert.DeserializeObject<JObject>(url);
                    if (isjson && !CheckData.Check_Bool(json[s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(27622)]))
                        success = true;
                    else
                        success = false;
                    if (!OtBm3wPiLJk.IsHandleCreated || OtBm3wPiLJk.IsDisposed)
                        return;
                    OtBm3wPiLJk.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // JsonConvert.ToString wraps the serialized JSON as a quoted, escaped
                            // string literal, so funcName receives text, not an object: {"a":1}
                            // becomes "{\"a\":1}".
                            OtBm3wPiLJk.Chromium.Browser.GetFrame(null).ExecuteJavaScript("javascript:" + funcName + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(json)) + ",\"");
                            return;
                        }
                        // The failure path runs through the control's ExecuteJavascript rather
                        // than GetFrame(null).
                        OtBm3wPiLJk.Chromium.ExecuteJavascript("javascript:" + funcName + "(" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.sHZJRRdhtO() + ",\"");
                    }));
                }
                catch (Exception ex)
                {
                    // The log prefix differs from EatOvLDsdj2's, so the two sources can be told
                    // apart.
                    LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(403794) + ex.ToString());
                }
            }).Start();
        }
    }
}
