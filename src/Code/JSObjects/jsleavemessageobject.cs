/*
 * Exposes a set of named functions to script running in a Chromium page and routes each call back
 * into the leave-message form's logic. The constructor registers every handler by a name fetched
 * through KZbs6kru9H9sODbVy2Qq. Most handlers follow the same path: read the first script argument
 * as JSON, copy its fields into a small helper object that holds a reference back to this
 * instance, and pass that helper's method to Global.Tuo.TransInvoker. Exceptions are written to
 * LogHelper instead of being returned to the page. The class also keeps a per-instance cache of
 * message items keyed by id, and it builds the URL used to fetch message data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 与网页交互的对象
    /// </summary>
    public partial class JsLeaveMessageObject : Chromium.WebBrowser.JSObject 
    {
        /// <summary>
        /// Every function name, JSON key, URL piece and log prefix in this class is looked up here
        /// by integer id through s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs.
        /// </summary>
        private static string KZbs6kru9H9sODbVy2Qq(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        /// <summary>
        /// 网页显示属性
        /// </summary>
        /// <param name="frm"></param>
        internal JsLeaveMessageObject(frmLeaveMessage frm)
        {
            // The cache stays null until AddMessageItems first receives a non-null list. Paging
            // starts at index 0 with a page size of 20, and both end times start at
            // DateTime.MinValue.
            this.messageItems = null;
            pageIndex = 0;
            dbEndTime = DateTime.MinValue;
            serverEndTime = DateTime.MinValue;
            pageSize = 20;
            // YgAvDvruCY7M67KCCvS2 runs on this instance before the form is stored and before any
            // function is registered.
            YgAvDvruCY7M67KCCvS2(this);
            this.qO6mY7yYdnX = frm;
            // Each AddFunction call publishes one function to page script, and its Execute handler
            // receives that call's arguments in e.Arguments. Sixteen functions are registered
            // here.
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(13428)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.T4YmYymWaRs);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(134238)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.fb5mYeXvJhU);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(126804)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.TTimY85ZNKU);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(160674)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.FymmY24AiRj);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(160696)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.N6tmYiw3M3t);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(126828)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.aNumYFVB1BL);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(120462)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.DRMmY4fnW01);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(120488)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.tenmYLFFeXQ);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(120514)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.meImYdN8Dgt);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(114866)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.OpenReturnUrl);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(32504)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.HandleJsonAction);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(160714)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.hJ8mYRf3pVP);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(112412)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.HandleJsonAction2);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(160742)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.QggmYtIQnHP);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(160770)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.SendPicture);
            this.AddFunction(KZbs6kru9H9sODbVy2Qq(160792)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.SendReply);
        }

        /// <summary>
        /// Maps each item id to the most recently added item with that id.
        /// </summary>
        Dictionary<long, LeaveMessageItem> messageItems;

        /// <summary>
        /// 根据id获取对话
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        LeaveMessageItem GetMessageItem(long id)
        {
            // Returns null when the id is not positive, the cache has not been created, or the id
            // is unknown, so callers must check for null.
            if (id > 0 && this.messageItems != null && this.messageItems.ContainsKey(id))
            {
                return this.messageItems[id];
            }

            return null;
        }

        int pageIndex;

        DateTime dbEndTime;

        DateTime serverEndTime;

        int pageSize;

        /// <summary>
        /// 加入数据
        /// </summary>
        /// <param name="datas"></param>
        void AddMessageItems(List<LeaveMessageItem> datas)
        {
            // A null list is ignored and does not create the cache.
            if (datas == null) return;
            if (this.messageItems == null)
                this.messageItems = new Dictionary<long, LeaveMessageItem>();

            foreach (LeaveMessageItem item in datas)
            {
                // If an id repeats, the later item replaces the earlier one, within a batch or
                // across batches. For example, adding ids 5, 7, 5 leaves two entries, and id 5
                // holds the third item.
                if (this.messageItems.ContainsKey(item.id))
                {
                    this.messageItems[item.id] = item;
                }
                else
                {
                    this.messageItems.Add(item.id, item);
                }
            }
        }

        /// <summary>
        /// 列表是否改变
        /// </summary>
        /// <param name="messageID"></param>
        /// <param name="isRead"></param>
        void UpdateReadState(long messageID, int isRead)
        {
            // Ids that are not positive or not in the cache are skipped without any error.
            if (messageID <= 0 || this.messageItems == null || !this.messageItems.ContainsKey(messageID))
            {
                return;
            }

            // Passes the cached item and the isRead flag to HlTiZprupVScZad9KdRe.
            HlTiZprupVScZad9KdRe(this.messageItems[messageID], isRead);
        }

        void SendReply(Object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing.
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    avr a = new avr();

                    a.fns = this;
                    // The first argument is parsed as JSON text. A missing key reads as a null
                    // token, and Convert turns null into 0, so an absent id becomes 0 and an
                    // absent send mode becomes 0.
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null)
                    {
                        a.id = Convert.ToInt64(json[KZbs6kru9H9sODbVy2Qq(160916)]);
                        a.content = (string)json[KZbs6kru9H9sODbVy2Qq(8346)];
                        a.sendmode = Convert.ToInt32(json[KZbs6kru9H9sODbVy2Qq(160938)]);
                        // The reply is not sent here. The avr instance, which now holds the id,
                        // content and send mode, has its fnt method passed to
                        // Global.Tuo.TransInvoker.
                        Global.Tuo.TransInvoker(new Action(a.fnt));
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse and conversion errors are logged and not rethrown, so the script call
                // simply returns.
                LogHelper.WriteLog(KZbs6kru9H9sODbVy2Qq(160958) + ex.ToString());
            }
        }

        void SendPicture(Object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The helper is created before the arguments are checked. It is only used if a
                // file is chosen.
                avt fz = new avt();

                fz.fnw = this;
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    OpenFileDialog ofd;

                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null)
                    {
                        fz.id = Convert.ToInt64(json[KZbs6kru9H9sODbVy2Qq(160916)]);
                        fz.sendmode = Convert.ToInt32(json[KZbs6kru9H9sODbVy2Qq(160938)]);

                        ofd = new OpenFileDialog();
                        // HF9V5RruYS0ovo7yK1Cg configures the dialog with the value from
                        // LO050bruDVTCo2WraDva() before it is shown.
                        HF9V5RruYS0ovo7yK1Cg(ofd, LO050bruDVTCo2WraDva());
                        // Cancelling the dialog or selecting nothing ends the call with no message
                        // to the user. Only FileName, the first selection, is used.
                        if (ofd.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }
                        if (ofd.FileNames.Length == 0)
                        {
                            return;
                        }
                        fz.filename = ofd.FileName;
                    }
                    else
                    {
                        return;
                    }

                    // FileInfo.Length is in bytes. A file even one byte over
                    // Config.Send_Pic_Size_Max is rejected.
                    fz.fi = new System.IO.FileInfo(fz.filename);
                    if (fz.fi.Length > Config.Send_Pic_Size_Max)
                    {
                        // Shows a notice through A8v7EtrufHJGARDxYmY8 on the form's
                        // QY9IWlrundJrGqsG0ugE value. The notice text is joined from three parts,
                        // including KDLpBtruXZx7Rp8TxZmY(). Nothing is queued after it.
                        A8v7EtrufHJGARDxYmY8(QY9IWlrundJrGqsG0ugE(this.qO6mY7yYdnX), JKp9i4ruvREVmlaAk5V6(KZbs6kru9H9sODbVy2Qq(161020), KDLpBtruXZx7Rp8TxZmY(), KZbs6kru9H9sODbVy2Qq(8526)));
                        return;
                    }
                    Global.Tuo.TransInvoker(new Action(fz.fnx));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(KZbs6kru9H9sODbVy2Qq(161082) + ex.ToString());
            }
        }

        void HandleJsonAction(Object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    avd fendui = new avd();

                    fendui.fmq = this;
                    // The whole JSON object is handed to avd without being examined. JSON text
                    // that parses to null stops the call.
                    fendui.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (fendui.data == null)
                    {
                        return;
                    }
                    Global.Tuo.TransInvoker(new Action(fendui.fmr));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(KZbs6kru9H9sODbVy2Qq(161214) + ex.ToString());
            }
        }

        void HandleJsonAction2(Object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    avv fendui2 = new avv();

                    fendui2.foa = this;
                    // Same flow as HandleJsonAction, but the parsed object goes to avv and its fob
                    // method is queued.
                    fendui2.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (fendui2.data == null)
                    {
                        return;
                    }
                    Global.Tuo.TransInvoker(new Action(fendui2.fob));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(KZbs6kru9H9sODbVy2Qq(161148) + ex.ToString());
            }
        }

        string GetLeaveMessageData(Dictionary<string, string> dic)
        {
            // Appending DateTime.Now.Ticks makes each request URL different. The dic parameters
            // are passed unchanged to RequestCommon.HttpGetData, together with a fixed second
            // argument.
            string url = Config.ServerURL + KZbs6kru9H9sODbVy2Qq(160816) + Config.AccountID.ToString() + KZbs6kru9H9sODbVy2Qq(10802) + DateTime.Now.Ticks.ToString();
            return RequestCommon.HttpGetData(url, KZbs6kru9H9sODbVy2Qq(160898), dic);
        }

        void OpenReturnUrl(Object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Unlike the other handlers, the try block sits inside the argument check, so a call
            // with no arguments returns without logging.
            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                try
                {
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (json != null)
                    {
                        int sendMode = Convert.ToInt32(json[KZbs6kru9H9sODbVy2Qq(14830)]);
                        string returnUrl = (string)json[KZbs6kru9H9sODbVy2Qq(115048)];
                        string type = (string)json[KZbs6kru9H9sODbVy2Qq(360)];

                        // Only when returnUrl matches neither fixed string under
                        // KDJXB4ru6US6sorMh8u4 (case ignored) is it treated as a path to extend.
                        // Otherwise it is opened as received.
                        if (!KDJXB4ru6US6sorMh8u4(returnUrl, KZbs6kru9H9sODbVy2Qq(26590), StringComparison.OrdinalIgnoreCase) && !KDJXB4ru6US6sorMh8u4(returnUrl, KZbs6kru9H9sODbVy2Qq(10814), StringComparison.OrdinalIgnoreCase))
                        {
                            // The server URL wraps the received value and adds the type, account
                            // id, SID and operator id as further pieces.
                            returnUrl = Config.ServerURL + KZbs6kru9H9sODbVy2Qq(26610) + returnUrl + KZbs6kru9H9sODbVy2Qq(26664) + type + KZbs6kru9H9sODbVy2Qq(26676) + Config.AccountID.ToString() +
                                               KZbs6kru9H9sODbVy2Qq(26702) + Config.SID.ToString() + KZbs6kru9H9sODbVy2Qq(18046) + Config.OperatorID.ToString();
                        }
                        // The final URL, either as received or as built above, is passed to
                        // vAFmfmrm7tDU1qCFN9xe.
                        vAFmfmrm7tDU1qCFN9xe(returnUrl);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged with their own prefix, so failures from this function can
                    // be told apart in the log.
                    LogHelper.WriteLog(KZbs6kru9H9sODbVy2Qq(161280) + ex.ToString());
                }
            }
        }
    }
}
