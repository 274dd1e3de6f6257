/*
 * Reads and saves the auto-reply settings exchanged through TM8mhXXHygQ. ReadSettings builds a
 * list of twenty named parameters, fetches their values and keeps the returned list in the field
 * zCwmhNG0ucY. It then turns that list into one JObject with two extra entries added, and posts an
 * xl state object to TM8mhXXHygQ with BeginInvoke. UpdateSettingsTask.Run sends a single JObject
 * through UpdateSettings and posts an xk state object that carries only the outcome. Both methods
 * log any exception, and nothing is posted when one occurs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Chromium.Remote;
using WCClient.Code.Models;
using WCClient.Core;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自动回复设置接口
    /// </summary>
    public partial class JsAutoReplyObject : JSObject
    {
        /// <summary>
        /// 读取设置
        /// </summary>
        void ReadSettings()
        {
            try
            {
                // The state object is created before any work and holds a reference back to this
                // object, so whatever is posted at the end can reach it.
                xl state = new xl();
                state.drx = this;

                // The list ends up with twenty entries, and the same list is passed again to
                // ParamsToJObject below, where it is paired with the values the call returns.
                List<SettingParam> ReplyParams = new List<SettingParam>();//筛选参数列表

                #region 组装请求参数

                //公众帐号
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.WCType.ToString(),
                    lng = EnumLng.none.ToString()
                });

                //原始-转移客服失败自动回复开启状态
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.OpenTransferToOffLineFailAutoReply.ToString(),
                    lng = EnumLng.none.ToString()
                });

                //原始-转移客服失败自动回复内容
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.TransferToOffLineFailAutoReplyMsg.ToString(),
                    lng = EnumLng.none.ToString()
                });

                //原始-超时自动回复开启状态
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.OpenTimeoutAutoReply.ToString(),
                    lng = EnumLng.none.ToString()
                });

                //原始-超时时间
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.TimeoutAutoReplyTime.ToString(),
                    lng = EnumLng.none.ToString()
                });

                //原始-超时结束会话
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.IsOpenAutoFinishTimeoutSession.ToString(),
                    lng = EnumLng.none.ToString()
                });

                //原始-超时结束会话时间间隔
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.AutoFinishTimeoutSessionTimeInterval.ToString(),
                    lng = EnumLng.none.ToString()
                });

                // The next ten parameters are sent under literal names from AutoReplyParam08 to
                // AutoReplyParam17 instead of ParamName members, and none of them sets operatorid.
                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam08",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam09",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam10",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam11",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam12",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam13",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam14",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam15",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam16",
                    lng = EnumLng.none.ToString()
                });

                ReplyParams.Add(new SettingParam
                {
                    paramname = "AutoReplyParam17",
                    lng = EnumLng.none.ToString()
                });

                //客服编号
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.OperatorID.ToString(),
                    operatorid = Config.OperatorID,
                    lng = EnumLng.none.ToString()
                });

                //原始-客服超时自动回复
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.OperatorNoResponseValue.ToString(),
                    operatorid = Config.OperatorID,
                    lng = EnumLng.none.ToString()
                });
                // This is the third of the three entries that carry Config.OperatorID; they are
                // the only entries in the list that set operatorid.
                ReplyParams.Add(new SettingParam
                {
                    paramname = ParamName.OperatorNoResponseData.ToString(),
                    operatorid = Config.OperatorID,
                    lng = EnumLng.none.ToString()
                });

                #endregion

                // The call returns a string that is checked and parsed below. A null or empty
                // result skips parsing but still leads to an unsuccessful post.
                string ActionResult = TM8mhXXHygQ.GetAutoReplySettings(ReplyParams, 1);//获取配置参数

                // These defaults mean any path that skips parsing posts success false with no
                // data.
                state.success = false;
                JObject jsonData = null;
                state.data = null;

                if (!string.IsNullOrEmpty(ActionResult))
                {
                    // If the text is not a JSON object, the cast yields null and the indexing that
                    // follows throws; the catch logs it and nothing is posted.
                    jsonData = JsonConvert.DeserializeObject(ActionResult) as JObject;

                    if (!CheckData.Check_Bool(jsonData["Success"]))
                    {
                        #region 原始参数转换为对象

                        // Data.SettingList is turned back into JSON text and read as a
                        // List<SettingParam>. If Data is missing, indexing null throws and the
                        // catch handles it.
                        zCwmhNG0ucY = JsonConvert.DeserializeObject<List<SettingParam>>(jsonData["Data"]["SettingList"].ToString());
                        #endregion

                        // Deserializing the JSON literal null gives a null list. In that case
                        // success stays false and data stays null.
                        if (zCwmhNG0ucY != null)
                        {
                            // Each requested parameter is matched with its returned value to build
                            // the key-value object.
                            state.data = TM8mhXXHygQ.ParamsToJObject(ReplyParams, zCwmhNG0ucY);//键值对转换为Jobject
                            // JObject.Add throws if the key already exists, so an ExtraSetting key
                            // coming from ParamsToJObject would end in the catch.
                            state.data.Add("ExtraSetting1", jsonData["Data"]["ExtraSetting1"]);
                            state.data.Add("ExtraSetting2", jsonData["Data"]["ExtraSetting2"]);
                            // Success is set only after data is fully built, so a post with
                            // success true always carries data.
                            state.success = true;
                        }
                    }
                }

                // BeginInvoke throws on a control that has no handle or has been disposed, so in
                // those cases the result is dropped instead of posted.
                if (TM8mhXXHygQ.IsHandleCreated && !TM8mhXXHygQ.IsDisposed)
                {
                    // Posting returns at once; the state is handled later on the control's thread,
                    // after this method has finished.
                    TM8mhXXHygQ.BeginInvoke(new Action(state.dry));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ReadSettings出错：" + ex.ToString());
            }
        }

        private sealed partial class UpdateSettingsTask
        {
            /// <summary>
            /// This is the settings object to save. It must be set before Run, because it is sent
            /// as the only element of the list.
            /// </summary>
            public JObject data;
            /// <summary>
            /// This supplies TM8mhXXHygQ. If it is not set before Run, the first access throws and
            /// the exception is only logged.
            /// </summary>
            public JsAutoReplyObject owner;

            /// <summary>
            /// 更新设置
            /// </summary>
            internal void Run()
            {
                try
                {
                    // Unlike the read path, this state carries no data back, only the success flag
                    // set below.
                    xk state = new xk();
                    state.drv = this;

                    List<object> settings = new List<object>();//设置参数列表
                    settings.Add(data);

                    // The call returns a string; a null or empty reply posts with success false.
                    string ActionResult = owner.TM8mhXXHygQ.UpdateSettings(settings, 1);

                    // Success starts false, so any reply that does not pass the check below is
                    // reported as a failure.
                    state.success = false;
                    JObject jsonData = null;

                    if (!string.IsNullOrEmpty(ActionResult))
                    {
                        // A reply that is not a JSON object makes jsonData null, so the check
                        // below throws and the catch logs it.
                        jsonData = JsonConvert.DeserializeObject(ActionResult) as JObject;

                        if (!CheckData.Check_Bool(jsonData["Success"]))
                        {
                            state.success = true;
                        }
                    }

                    // The same guard as in ReadSettings: with no live handle the outcome is
                    // dropped.
                    if (owner.TM8mhXXHygQ.IsHandleCreated && !owner.TM8mhXXHygQ.IsDisposed)
                    {
                        owner.TM8mhXXHygQ.BeginInvoke(new Action(state.drw));
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the call, the parsing or the post is only logged, and the
                    // UI gets no result.
                    LogHelper.Log("UpdateSettings出错：" + ex.ToString());
                }
            }
        }
    }
}
