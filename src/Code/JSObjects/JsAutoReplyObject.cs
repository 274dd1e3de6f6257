/*
 * Exposes auto-reply management to the page as JavaScript functions and answers each call with a
 * message back to the page. Every handler except createReply parses its first argument as a JSON
 * object, reads the record key "issid" and wraps the database work through ModelBll in a delegate
 * passed to StartFunction. Results go back through SendToHtml under a channel name, or through
 * ShowMessage and LogHelper. The two read handlers share the paramList field, and startAutoReply
 * copies a stored record into a RuningData object that it passes to
 * AutoReplyHelper.StartAutoReply.
 */
using System;
using Chromium.WebBrowser;
using System.Collections.Generic;
using Chromium;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code.Common;
using Chromium.Remote;
using WCClient.Forms;
using WCClient.Code.Models;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsAutoReplyObject : JSObject
    {
        /// <summary>
        /// Last result of pubGet, overwritten by both getReplyById and getReplyForEdit; only its
        /// first element is ever sent to the page.
        /// </summary>
        List<SettingParam> paramList = null;
        /// <summary>
        /// Binds nine page-visible function names to handlers; the names do not always match the
        /// handler, for example "PublicAutoReply" calls delReplySilently and "GetPublicReply" calls
        /// getReplyById.
        /// </summary>
        internal JsAutoReplyObject(frmSetting frm)
        {
            frm_Setting = frm;

            AddFunction("CreateAutoReply").Execute += createReply;
            AddFunction("StartAutoReply").Execute += startAutoReply;
            AddFunction("StopAutoReply").Execute += stopAutoReply;
            AddFunction("SaveAutoReply").Execute += saveReply;
            AddFunction("GetAutoReply").Execute += getReplyForEdit;
            AddFunction("GetPublicReply").Execute += getReplyById;
            AddFunction("DelAllAutoReply").Execute += delAllAutoReply;
            AddFunction("PublicAutoReply").Execute += delReplySilently;
            AddFunction("DelAutoReply").Execute += delAutoReply;
        }

        private void delAutoReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The first argument is turned into a string and parsed as JSON; an empty argument
                // array or non-JSON text throws, and the catch below logs it.
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                // Convert.ToInt32 turns a missing "issid" (null token) into 0, so the next check
                // also rejects missing keys; values outside the int range throw OverflowException.
                long id = Convert.ToInt32(data["issid"]);
                // An id of 0 returns without any reply to the page.
                if (id == default(int))
                {
                    return;
                }
                // Exceptions thrown inside this delegate reach the catch below only if
                // StartFunction runs it before returning.
                StartFunction(() =>
                {
                    ModelBll help = new ModelBll();
                    // A row count above zero counts as success; zero or less is reported to the
                    // page as a failed delete on the "DelAutoReply" channel.
                    if (help.Del(id) > 0)
                    {
                        SendToHtml("DelAutoReply", new { state = 1, message = "" });
                    }
                    else
                    {
                        SendToHtml("DelAutoReply", new { state = 0, message = "删除失败" });
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("删除失败" + ex.ToString());
            }
        }

        /// <summary>
        /// Deletes by id like delAutoReply but sends nothing back to the page and ignores the
        /// result of Del.
        /// </summary>
        private void delReplySilently(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }

                // Unlike delAutoReply, only a missing key is rejected here, so an explicit "issid"
                // of 0 is still passed to Del.
                if (data["issid"] == null)
                {
                    return;
                }
                long id = Convert.ToInt32(data["issid"]);

                StartFunction(() =>
                {
                    ModelBll help = new ModelBll();
                    help.Del(id);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("删除指定数据失败" + ex.ToString());
            }
        }


        /// <summary>
        /// The parsed payload is only checked for being non-null; none of its values are read.
        /// </summary>
        private void delAllAutoReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                StartFunction(() =>
                {
                    ModelBll help = new ModelBll();
                    help.DelAll();
                    // Success is reported on the "DelAutoReply" channel without checking anything
                    // returned by DelAll.
                    SendToHtml("DelAutoReply", new { state = 1, message = "" });
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("删除所有自动回复数据失败" + ex.ToString());
            }
        }


        /// <summary>
        /// Loads one record and sends its first match to the page on the "CreateAutoReply" channel,
        /// the same channel used by getReplyForEdit and saveReply.
        /// </summary>
        private void getReplyById(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                long id = Convert.ToInt32(data["issid"]);
                // A missing or zero id ends the call silently, so the page gets no reply in that
                // case.
                if (id == default(int))
                {
                    return;
                }
                StartFunction(() =>
                {
                    ModelBll helpe = new ModelBll();
                    SearchParam param = new SearchParam();
                    param.id = id;
                    paramList = helpe.pubGet(param);//获取指定帐号的自动回复数据
                    // Count is read without a null check; getReplyForEdit below checks for null
                    // first.
                    if (paramList.Count > 0)
                    {
                        SendToHtml("CreateAutoReply", new { state = 1, message = "", data = paramList[0] });
                    }
                    else
                    {
                        SendToHtml("CreateAutoReply", new { state = 0, message = "未获取该条数据" });
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("创建自动回复数据失败" + ex.ToString());
            }
        }

        //创建自动回复
        private void getReplyForEdit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                // Only a missing key is rejected; an id of 0 is still looked up, unlike
                // getReplyById.
                if (data["issid"] == null)
                {
                    return;
                }
                long id = Convert.ToInt32(data["issid"]);
                StartFunction(() =>
                {
                    ModelBll helpe = new ModelBll();
                    SearchParam param = new SearchParam();
                    param.id = id;
                    paramList = helpe.pubGet(param);//获取指定帐号的自动回复数据
                    // A null or empty result is reported as "not found" with state 0 before
                    // paramList[0] is touched.
                    if (paramList == null || paramList.Count == 0)
                    {
                        SendToHtml("CreateAutoReply", new { state = 0, message = "未获取该条数据" });
                        return;
                    }
                    SendToHtml("CreateAutoReply", new { state = 1, message = "", data = paramList[0] });
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("创建自动回复数据失败" + ex.ToString());
            }
        }


        //点击创建回复，转跳到自动回复创建界面
        private void createReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Takes no arguments; the whole reply is left to sendLoginRequired.
            StartFunction(sendLoginRequired);
        }

        //保存自动回复
        void saveReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }

                // Each field is read from the payload inside the delegate, so a missing numeric
                // key makes its (int) cast throw there, while a missing string key read with
                // (string) just gives null.
                StartFunction(() =>
                {
                    SettingParam newParam = new SettingParam();

                    newParam.id = Convert.ToInt32(data["issid"]);
                    newParam.account_name = (string)data["account_name"];
                    newParam.script = (string)data["script"];
                    newParam.script_is_use = (int)data["script_is_use"];
                    newParam.xgt = (int)data["xgt"];
                    newParam.is_allReply = (int)data["is_allReply"];
                    // Optional groups are read only when their flag is 1; otherwise those fields
                    // keep whatever SettingParam starts with.
                    if (newParam.is_allReply == 1)
                    {
                        // NumberStyles.Float accepts a sign, decimal point and exponent but no
                        // thousands separators, and uses the current culture, so "1.5e1" parses to
                        // 15.
                        newParam.allreply_interval = double.Parse(data["allreply_interval"].ToString(), System.Globalization.NumberStyles.Float);
                        newParam.allreply_content = data["allreply_content"].ToString();
                    }

                    newParam.is_writeFile = (int)data["is_writeFile"];
                    if (newParam.is_writeFile == 1)
                    {
                        newParam.writeFile_sourcePath = data["writeFile_sourcePath"].ToString();
                        newParam.writeFile_sendWxidType = data["writeFile_sendWxidType"].ToString();
                        newParam.writeFile_sendWxid = data["writeFile_sendWxid"].ToString();
                    }

                    // The price-condition fields are read whenever writeFile_priceCondition is 1,
                    // whether or not is_writeFile was set.
                    newParam.writeFile_priceCondition = (int)data["writeFile_priceCondition"];
                    if (newParam.writeFile_priceCondition == 1)
                    {
                        newParam.low_priceSource = data["low_priceSource"].ToString();
                        newParam.low_priceArea = data["low_priceArea"].ToString();
                        newParam.low_priceValue = double.Parse(data["low_priceValue"].ToString(), System.Globalization.NumberStyles.Float); ;
                        newParam.low_price_writeFilePath = data["low_price_writeFilePath"].ToString();
                    }

                    newParam.type = (int)data["type"];
                    newParam.noquan = (int)data["noquan"];
                    newParam.iscopy = (int)data["iscopy"];
                    if (newParam.iscopy == 1)
                    {
                        newParam.copywxid = data["copywxid"].ToString();
                    }

                    newParam.memo = (string)data["memo"];

                    ModelBll help = new ModelBll();
                    long count = 0;


                    count = help.Save(newParam); // 保存指定数据
                    // A Save result of 0 is treated as failure; any other value, including
                    // negatives, counts as saved.
                    if (count == default(long))
                    {
                        SendToHtml("CreateAutoReply", new { state = 0, message = "保存失败" });
                        return;
                    }
                    else
                    {
                        // New (id 0) and updated records get the same success reply.
                        if (newParam.id == 0)//自动回复id为0代表是新数据
                        {
                            SendToHtml("CreateAutoReply", new { state = 1, message = "" });
                        }
                        else
                        {
                            SendToHtml("CreateAutoReply", new { state = 1, message = "" });

                        }
                    }

                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存自动回复数据失败" + ex.ToString());
            }

        }

        //开启自动回复
        void startAutoReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }

                StartFunction(() =>
                {
                    // The id is parsed inside the delegate, so a bad "issid" throws there rather
                    // than before StartFunction.
                    long id = Convert.ToInt32(data["issid"]);
                    ModelBll helpe = new ModelBll();
                    SearchParam param = new SearchParam();
                    param.id = id;
                    List<SettingParam> list = helpe.pubGet(param);//获取指定帐号的自动回复数据
                    // The record must exist before the run flag is written; if none is found the
                    // user sees a message box and the page gets no reply.
                    if (list.Count > 0)
                    {
                        ModelBll help = new ModelBll();
                        // UpdateRun is called with 1 to mark the record as running; a result of -1
                        // or 0 is treated as failure and AutoReplyHelper is not started.
                        int _update = help.UpdateRun(id, 1);
                        if (_update == -1 || _update == 0)
                        {
                            ShowMessage("保存状态失败");
                        }
                        else
                        {
                            LogHelper.Log("开启脚本");
                            // Every setting of the stored record is copied field by field, so a
                            // field added to SettingParam is not passed on unless it is also
                            // copied here.
                            RuningData runingData = new RuningData();
                            runingData.issid = id;
                            runingData.accountName = list[0].account_name;
                            runingData.script = list[0].script;
                            runingData.script_is_use = list[0].script_is_use;
                            runingData.xgt = list[0].xgt;
                            runingData.is_allReply = list[0].is_allReply;
                            runingData.allreply_interval = list[0].allreply_interval;
                            runingData.allreply_content = list[0].allreply_content;
                            runingData.is_writeFile = list[0].is_writeFile;
                            runingData.writeFile_sourcePath = list[0].writeFile_sourcePath;
                            runingData.writeFile_sendWxidType = list[0].writeFile_sendWxidType;
                            runingData.writeFile_sendWxid = list[0].writeFile_sendWxid;
                            runingData.writeFile_priceCondition = list[0].writeFile_priceCondition;
                            runingData.low_priceSource = list[0].low_priceSource;
                            runingData.low_priceArea = list[0].low_priceArea;
                            runingData.low_priceValue = list[0].low_priceValue;
                            runingData.low_price_writeFilePath = list[0].low_price_writeFilePath;
                            runingData.type = list[0].type;
                            runingData.noquan = list[0].noquan;
                            runingData.iscopy = list[0].iscopy;
                            runingData.copywxid = list[0].copywxid;
                            runingData.memo = list[0].memo;

                            AutoReplyHelper.StartAutoReply(runingData);//根据账户id开启自动回复
                            LogHelper.Log("开启");
                        }
                    }
                    else
                    {
                        ShowMessage("开启脚本失败，请联系管理员");
                    }
                });

            }
            catch (Exception ex)
            {
                LogHelper.Log("开启自动回复失败，请检查数据格式是否正常模板是否正确" + ex.ToString());
            }
        }

        //停止脚本
        void stopAutoReply(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // This is the only handler that checks for an empty argument list before indexing
                // it.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }

                // The state comes from the page and is written as given, so this handler can store
                // any run state, not only a stopped one; a missing "state" throws here, before
                // StartFunction.
                int state = (int)data["state"];

                StartFunction(() =>
                {
                    long id = Convert.ToInt32(data["issid"]);
                    ModelBll help = new ModelBll();
                    // Only the stored flag changes here; AutoReplyHelper is not called.
                    int _update = help.UpdateRun(id, state);
                    if (_update == -1 || _update == 0)
                    {
                        // Replies go out on the "StartScript" channel, with -1 or 0 from UpdateRun
                        // reported as a failed save.
                        SendToHtml("StartScript", new { state = 0, message = "保存状态失败" });
                    }
                    else
                    {
                        SendToHtml("StartScript", new { state = 1, message = "" });

                        LogHelper.Log("停止");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("停止会话失败" + ex.ToString());
            }
        }
    }
}
