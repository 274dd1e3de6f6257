/*
 * Bridges voice recording and playback calls from the page's JavaScript into the host. Each
 * handler is a V8 callback that reads its first argument as a JSON string, parses it into a
 * JObject and goes on only if the record id field is non-empty. A request that passes is handed to
 * a matching Handle method through delegate BeginInvoke, so the callback returns without waiting
 * for the work. Pause, upload, and stop with an empty voice id first run StopAudioScript in the
 * frame named FrameName, on the calling thread. Errors in parsing or dispatch are logged, and
 * nothing is returned to the script.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WCClient.Code.Controllers;
using WCClient.Code.Net;
using WCClient.Code.Utils;
using WCClient.Controls;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        //录音
        //开始音频录制
        private void startRecord(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The catch covers only parsing and dispatch; an exception thrown inside
            // HandleStartRecord runs on another thread and is not seen here.
            try
            {
                // A call with no arguments does nothing and logs nothing.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    // A JSON literal such as null deserializes to null and is dropped by the next
                    // check.
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    // If the key is absent, the indexer gives null, so the ToString call below
                    // throws and the request ends in the catch block instead of returning quietly.
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    // An empty id string ends the call silently, without a log entry.
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // BeginInvoke queues the handler on a thread-pool thread. EndInvoke is never
                    // called, so the handler's outcome is not reported back here.
                    new Action(() => HandleStartRecord(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("startRecord error:" + ex.ToString());
            }
        }
        //结束音频录制
        private void stopRecord(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // Uses the same parse and dispatch steps as startRecord; only the target
                    // handler and the log prefix differ.
                    new Action(() => HandleStopRecord(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("stopRecord error:" + ex.ToString());
            }
        }
        //录音进度
        private void getAudioRecordProcess(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // Each progress query from the page queues its own handler call, so frequent
                    // polling can put several calls in flight at once.
                    new Action(() => HandleGetAudioRecordProcess(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("getAudioRecordProcess error:" + ex.ToString());
            }
        }
        //播放语音
        private void playVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // Unlike pause, upload and stop, playing does not run StopAudioScript first.
                    new Action(() => HandlePlayVoice(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("playVoice error:" + ex.ToString());
            }
        }
        //暂停播放
        private void pauseVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // The stop script runs synchronously on the V8 callback thread, so audio in
                    // the page is told to stop before HandlePauseVoice is queued.
                    _owner.Browser.Browser.GetFrame(FrameName).ExecuteJavaScriptAsync(StopAudioScript);
                    new Action(() => HandlePauseVoice(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("pauseVoice error:" + ex.ToString());
            }
        }

        //停止语音播放
        private void stopVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // An empty voice id makes the page stop its audio first; any other id goes
                    // straight to HandleStopVoice. A missing voice id key throws here, so
                    // HandleStopVoice is not reached.
                    if (obj[JsParams.VOICE_ID].ToString() == "")
                    {
                        _owner.Browser.Browser.GetFrame(FrameName).ExecuteJavaScriptAsync(StopAudioScript);
                    }
                    // HandleStopVoice is queued in both cases, after the optional page-side stop.
                    new Action(() => HandleStopVoice(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("stopVoice error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Handles the page's upload request for a recorded voice and follows the same parse and
        /// dispatch steps as the other handlers.
        /// </summary>
        private void uploadVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // Page audio is stopped before the upload is queued, just as in pauseVoice.
                    _owner.Browser.Browser.GetFrame(FrameName).ExecuteJavaScriptAsync(StopAudioScript);
                    new Action(() => HandleUploadVoice(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // The log prefix here is "upload" rather than the method name.
                LogHelper.WriteLog("upload error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Event callback from the page when a recording finishes. It passes the parsed object
        /// unchanged to HandleVoiceRecordEnd.
        /// </summary>
        private void onVoiceRecordEnd(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    new Action(() => HandleVoiceRecordEnd(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // This prefix is the same as the one in onVoicePlayEnd, so the log text alone does
                // not show which event failed.
                LogHelper.WriteLog("voice event error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Event callback from the page when playback finishes. It is checked the same way as
        /// onVoiceRecordEnd.
        /// </summary>
        private void onVoicePlayEnd(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // No stop script is run here, because this callback reports that playback has
                    // already ended.
                    new Action(() => HandleVoicePlayEnd(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("voice event error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Asks the host to translate a voice. The parsed object is passed on as is, so
        /// HandleTranslateVoice reads any other fields it needs.
        /// </summary>
        private void translateVoice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var json = e.Arguments[0].ToString();
                    var obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (null == obj)
                        return;
                    var recordJsId = obj[JsParams.RECORD_JS_ID];
                    if (string.IsNullOrEmpty(recordJsId.ToString()))
                        return;
                    // The translation result, if any, does not come back through this call, which
                    // returns before the handler runs.
                    new Action(() => HandleTranslateVoice(obj)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // This catch covers only the synchronous part, up to the BeginInvoke call.
                LogHelper.WriteLog("translateVoice error:" + ex.ToString());
            }
        }
    }
}
