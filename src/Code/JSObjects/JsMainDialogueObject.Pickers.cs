/*
 * Handles JavaScript callbacks from the embedded Chromium page that pick something to send in a
 * dialogue: a mini program template, mini program material, a recorded voice clip, media, or a
 * micro shop item. Each handler parses its first argument as a JSON object and reads the session
 * id from it. Most handlers then look up the session in SessionCacheManager under the key
 * Session_Primative_Key + sid + Session_Primative_Suffix. Modal forms collect the user's choice,
 * and the result goes to mainForm or is sent on a background delegate. All five handlers catch
 * every exception and only write it to the debug log.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Forms;

namespace WCClient.Code.JSObjects {
    public partial class JsMainDialogueObject : JSObject {
        #region 选择小程序Start

        /// <summary>
        /// Shows frmMPTemplate for the cached session and sends the chosen title, summary and
        /// package type through mainForm.SendMiniProgram. A missing session or a cancelled dialog
        /// ends the call without sending anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectMiniProgramTemplate(object obj, CfrV8HandlerExecuteEventArgs e) {
            try {
                // A call with no arguments does nothing, and only the first argument is read.
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    //获取传入的数据
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // A JSON literal null deserializes to null, which this check handles. Text
                    // that is not a JSON object throws instead and lands in the catch.
                    if (data == null) {
                        return;
                    }
                    //获取当前SessionID
                    var sid = data[Config.CacheModel_SID].ToString();
                    EnumSelectedKind kind = (EnumSelectedKind)Convert.ToInt32(data[Config.SessionExtra_SelectedKind]);
                    // For example, sid "abc" gives the key Session_Primative_Key + "abc" +
                    // Session_Primative_Suffix.
                    var cache = SessionCacheManager.GetCacheModel<SessionItem>(Config.Session_Primative_Key + sid + Config.Session_Primative_Suffix, "");
                    if (cache == null) {
                        return;
                    }
                    var f = new frmMPTemplate();
                    f.WXID = cache.WXID;
                    f.UserName = cache.UserName;
                    // ShowDialog blocks until the form closes, and any result other than OK aborts
                    // the send.
                    if (f.ShowDialog() != DialogResult.OK) {
                        return;
                    }
                    // Title and Summary are cast to string, so they must hold strings or null.
                    // Summary is passed on as the page data.
                    var title = (string)f.Title;
                    var pageData = (string)f.Summary;
                    var packageType = f.PackageType;
                    mainForm.SendMiniProgram(pageData, packageType, cache, title);
                }
            } catch (Exception ex) {
                ThreadLogHelper.DebugInvoke(Config.DEBUG_APP + "-00000000000000000000001009.8.13.json-" + ex.ToString());
            }
        }

        #endregion 选择小程序End

        #region 选择小程序素材Start

        /// <summary>
        /// Chooses a material form from the session's paytypeinit: 3 opens frmMPMaterial, 4 opens
        /// frmWeAppMaterial, and any other value returns without showing a form. The chosen JSON,
        /// package type and title then go to SendMiniProgram.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectMiniProgramMaterial(object obj, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    //获取传入的数据
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) {
                        return;
                    }
                    //获取当前SessionID
                    var sid = data[Config.CacheModel_SID].ToString();
                    EnumSelectedKind kind = (EnumSelectedKind)Convert.ToInt32(data[Config.SessionExtra_SelectedKind]);
                    SessionItem cacheObj = null;
                    cacheObj = SessionCacheManager.GetCacheModel<SessionItem>(Config.Session_Primative_Key + sid + Config.Session_Primative_Suffix, "");
                    if (cacheObj == null) {
                        return;
                    }
                    var json = string.Empty;
                    var title = string.Empty;
                    var packageType = 0;
                    if (cacheObj.paytypeinit == 3) {
                        var f = new frmMPMaterial();
                        f.WXID = cacheObj.WXID;
                        if (f.ShowDialog() != DialogResult.OK) {
                            return;
                        }
                        json = (string)f.pdt;
                        packageType = f.PackageType;
                        title = (string)f.Title;
                        // For package type 3, pdt must parse as a JSON array, otherwise the parse
                        // throws into the catch. For example, "[{},{}]" has Count 2 and stops here
                        // with a tip, while a one-element array continues.
                        if (packageType == 3) {
                            var pdts = JsonConvert.DeserializeObject<JArray>(json.Trim());
                            if (pdts != null && pdts.Count > 1) {
                                // Invoke runs the tip on mainForm's UI thread.
                                mainForm.Invoke(new Action(ShowSingleCardLimitTip));
                                return;
                            }
                        }
                    } else if (cacheObj.paytypeinit == 4) {
                        var f = new frmWeAppMaterial();
                        f.WXID = cacheObj.WXID;
                        if (f.ShowDialog() != DialogResult.OK) {
                            return;
                        }
                        json = (string)f.Product;
                        packageType = f.PackageType;
                        title = (string)f.Title;
                    } else {
                        return;
                    }
                    // Only the paytypeinit 3 and 4 branches reach this line.
                    mainForm.SendMiniProgram(json, packageType, cacheObj, title);
                }
            } catch (Exception ex) {
                ThreadLogHelper.DebugInvoke(Config.DEBUG_APP + "-00000000000000000000001008.8.13.json-" + ex.ToString());
            }
        }

        #endregion 选择小程序素材End

        #region 录音Start

        /// <summary>
        /// Records a voice clip with frmRecorder into a file named after a new MessageItem's MsgId,
        /// then sends it one of two ways depending on the session kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRecordVoice(object obj, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    var voice = new VoiceSendContext();
                    voice.Owner = this;
                    //获取传入的数据
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) {
                        return;
                    }
                    //获取当前SessionID
                    var sid = data[Config.CacheModel_SID].ToString();
                    EnumSelectedKind kind = (EnumSelectedKind)Convert.ToInt32(data[Config.SessionExtra_SelectedKind]);
                    voice.Message = new MessageItem();
                    // The path is Voice_Path combined with MsgId + Voice_Extension, and
                    // frmRecorder writes the recording to this path.
                    voice.FileName = Path.Combine(Config.Voice_Path, voice.Message.MsgId + Config.Voice_Extension);
                    var f = new frmRecorder();
                    f.OutPutFile = voice.FileName;
                    voice.VoiceLength = 0;
                    voice.CurrentSession = null;
                    // For wchat sessions the file goes straight out through WeiXinApp. Other kinds
                    // go through the session cache and VoiceSendContext.Send.
                    bool isWX = kind == EnumSelectedKind.wchat;
                    if (isWX) {
                        // For example, sid "c1|u2" gives contextId "c1" and userId "u2". A sid
                        // without '|' makes ids[1] throw, and the catch logs it.
                        var ids = sid.Split(new char[] { '|' });
                        var contextId = ids[0];
                        var userId = ids[1];
                        var chat = (ChatContext)ChatContext.GetContext(contextId);
                        if (chat == null) {
                            return;
                        }
                        // An offline chat shows a tip before the recorder ever opens.
                        if (chat.Status == ChatStatus.offline) {
                            mainForm.ShowMessage(Config.MsgTip_Prefix + Config.Msg_WXOffline + Config.MsgTip_Suffix);
                            return;
                        }
                        var user = chat.GetContact(userId) as WXUser;
                        if (user == null) {
                            return;
                        }
                        // Both an OK result and an existing file are required, so a cancelled
                        // recording sends nothing.
                        if (f.ShowDialog() != DialogResult.OK || !File.Exists(voice.FileName)) {
                            return;
                        }
                        voice.VoiceLength = f.AudioLength;
                        // FileInfo.Length is in bytes, so Voice_Size_Max is compared as a byte
                        // count after recording.
                        if (new FileInfo(voice.FileName).Length > Config.Voice_Size_Max) {
                            mainForm.ShowMessage(Config.MsgTip_Prefix + Config.Msg_VoiceTooLarge + Config.MsgTip_WarnSuffix);
                            return;
                        }
                        ((WeiXinApp)WeiXinApp.Instance).SendFileToWXUser(voice.FileName, user, chat.me, Config.App_UserName);
                        return;
                    }
                    //获取当前客户
                    voice.CurrentSession = SessionCacheManager.GetCacheModel<SessionItem>(Config.Session_Primative_Key + sid + Config.Session_Primative_Suffix, "");
                    if (voice.CurrentSession == null) {
                        return;
                    }
                    // Sessions with BindState 0 and paytypeinit 0 or 1 return before the recorder
                    // opens. For example, BindState 0 with paytypeinit 3 continues.
                    if (voice.CurrentSession.BindState == 0 && (voice.CurrentSession.paytypeinit == 0 || voice.CurrentSession.paytypeinit == 1)) {
                        return;
                    }
                    if (f.ShowDialog() != DialogResult.OK || !File.Exists(voice.FileName)) {
                        return;
                    }
                    voice.VoiceLength = f.AudioLength;
                    if (new FileInfo(voice.FileName).Length > Config.Voice_Size_Max) {
                        mainForm.ShowMessage(Config.MsgTip_Prefix + Config.Msg_VoiceTooLarge + Config.MsgTip_WarnSuffix);
                        return;
                    }
                    // BeginInvoke runs Send on a thread-pool thread, so this handler returns
                    // without waiting. Because EndInvoke is never called, errors inside Send do
                    // not reach this catch.
                    new Action(voice.Send).BeginInvoke(null, null);
                }
            } catch (Exception ex) {
                ThreadLogHelper.DebugInvoke(Config.DEBUG_APP + "-00000000000000000000001007.8.13.json-" + ex.ToString());
            }
        }

        #endregion 录音End

        /// <summary>
        /// Hands the whole parsed argument to a MediaSelectContext and runs ShowSelector
        /// asynchronously. Unlike the other handlers, it reads no session id here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectMedia(object obj, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    var context = new MediaSelectContext();
                    context.Owner = this;
                    context.Data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (null == context.Data) {
                        return;
                    }
                    new Action(context.ShowSelector).BeginInvoke(null, null);
                }
            } catch (Exception ex) {
                ThreadLogHelper.DebugInvoke(Config.DEBUG_APP + "-00000000000000000000000934.8.9.json-" + ex.ToString());
            }
        }

        /// <summary>
        /// Passes only the session id to mainForm.SelectMicroShop, with no cache lookup or dialog
        /// in this handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectMicroShop(object obj, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    //获取传入的数据
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) {
                        return;
                    }
                    //获取当前SessionID
                    var sid = data[Config.CacheModel_SID].ToString();
                    mainForm.SelectMicroShop(sid);
                }
            } catch (Exception ex) {
                ThreadLogHelper.DebugInvoke(Config.DEBUG_APP + "-00000000000000000000001006.8.13.json-" + ex.ToString());
            }
        }

        private partial class VoiceSendContext {
            /// <summary>
            /// Carries what Send needs across the asynchronous call: the owner, session, message,
            /// file path and the length reported by frmRecorder.AudioLength. On the wchat path
            /// CurrentSession stays null and Send is not used.
            /// </summary>
            public JsMainDialogueObject Owner;
            public SessionItem CurrentSession;
            public MessageItem Message;
            public string FileName;
            public int VoiceLength;
        }

        private partial class MediaSelectContext {
            /// <summary>
            /// Holds the owner and the parsed JSON for ShowSelector, which runs off the callback
            /// thread.
            /// </summary>
            public JsMainDialogueObject Owner;
            public JObject Data;
        }
    }
}
