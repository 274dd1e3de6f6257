/*
 * Exposes fast-reply functions to JavaScript running in an embedded Chromium page, binding each JS
 * name to a handler on this object in the constructor. The two handlers shown parse JSON text from
 * the first argument and validate it. They then copy the fields into a per-call context object and
 * start that object's Run on a background thread, so the JS call returns before the work finishes.
 * The private helpers edit the cached _config in memory: adding creates the container and lists on
 * demand, while removing and renaming do nothing until something has created it.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsFastReplyObject : JSObject
    {
        /// <summary>
        /// Starts as null. AddReplyType and AddReplyItem create it on demand, and the remove and
        /// update helpers return without effect while it is still null.
        /// </summary>
        private ReplyContent _config;

        internal JsFastReplyObject(frmSetting frm)
        {
            this.frm = frm;
            this._config = null;
            // Each string is the name page script calls, and several differ from the handler
            // names, for example UpdtWxFastReply maps to JsUpdateWxFastReply and SortWxFastReply
            // maps to JsSortFastReply.
            base.AddFunction("GetFastReply").Execute += new CfrV8HandlerExecuteEventHandler(this.JsGetFastReply);
            base.AddFunction("SaveFastReply").Execute += new CfrV8HandlerExecuteEventHandler(this.JsSaveFastReply);
            base.AddFunction("GetWxFastReplyConfig").Execute += new CfrV8HandlerExecuteEventHandler(this.JsGetWxFastReplyConfig);
            base.AddFunction("SaveWxFastReplyConfig").Execute += new CfrV8HandlerExecuteEventHandler(this.JsSaveWxFastReplyConfig);
            base.AddFunction("DeleteWxFastReply").Execute += new CfrV8HandlerExecuteEventHandler(this.JsDeleteWxFastReply);
            base.AddFunction("AddWxFastReply").Execute += new CfrV8HandlerExecuteEventHandler(this.JsAddWxFastReply);
            base.AddFunction("UpdtWxFastReply").Execute += new CfrV8HandlerExecuteEventHandler(this.JsUpdateWxFastReply);
            base.AddFunction("DelWxFastReplyType").Execute += new CfrV8HandlerExecuteEventHandler(this.JsDelWxFastReplyType);
            base.AddFunction("AddWxFastReplyType").Execute += new CfrV8HandlerExecuteEventHandler(this.JsAddWxFastReplyType);
            base.AddFunction("SortWxFastReply").Execute += new CfrV8HandlerExecuteEventHandler(this.JsSortFastReply);
            base.AddFunction("GetWxFastReplyByKind").Execute += new CfrV8HandlerExecuteEventHandler(this.JsGetFastReplyByKind);
        }

        /// <summary>
        /// Expects one argument holding JSON text such as {"kind":2} and copies kind into a context
        /// object whose Run does the work off the calling thread. No return value is set on evargs
        /// here.
        /// </summary>
        private void JsGetFastReplyByKind(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JsFastReplyObject.GetFastReplyByKindContext state = new JsFastReplyObject.GetFastReplyByKindContext();
                state.owner = this;
                // With no arguments the indexer throws and the catch logs it. Text that parses to
                // something other than a JSON object also throws here, while empty text yields
                // null and is handled below.
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["kind"] == null)
                {
                    // A missing kind ends the call silently, with nothing logged or returned.
                    return;
                }
                // The cast throws if kind is not numeric, and the catch logs that.
                state.kind = (int)json["kind"];
                // Delegate BeginInvoke queues Run on the thread pool and discards the
                // IAsyncResult, so exceptions thrown inside Run are not caught by this try block.
                new Action(state.Run).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("JsGetFastReply Error:", ex.ToString()));
            }
        }

        /// <summary>
        /// Reads two id/sequence pairs plus kind from the JSON argument and hands them to a context
        /// whose Run is started in the background.
        /// </summary>
        private void JsSortFastReply(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JsFastReplyObject.SortFastReplyContext state = new JsFastReplyObject.SortFastReplyContext();
                state.owner = this;
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null)
                {
                    return;
                }
                // A missing or non-numeric field makes these casts throw, and the catch logs it
                // instead of reporting anything to the page.
                state.id1 = (long)json["id1"];
                state.seq1 = (int)json["seq1"];
                state.id2 = (long)json["id2"];
                state.seq2 = (int)json["seq2"];
                // Rejects non-positive ids, a pair that names the same entry twice, and negative
                // sequence numbers. For example, id1=5, seq1=0, id2=7, seq2=3 passes, while
                // id1=id2=5 returns silently.
                if (state.id1 <= 0L || state.id2 <= 0L || state.id1 == state.id2 || state.seq1 < 0 || state.seq2 < 0)
                {
                    return;
                }
                // kind is read only after validation, so a request that fails the check above
                // never needs a kind field.
                state.kind = (int)json["kind"];
                new Action(state.Run).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("JsSortFastReply Error:", ex.ToString()));
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt never shifts an index still to be visited. Every type with
        /// the id is removed, not just the first.
        /// </summary>
        private void RemoveReplyType(long id)
        {
            if (this._config != null)
            {
                if (this._config.ReplyTypeList != null)
                {
                    int num = this._config.ReplyTypeList.Count - 1;
                    while (num >= 0)
                    {
                        if (this._config.ReplyTypeList[num].id == id)
                        {
                            this._config.ReplyTypeList.RemoveAt(num);
                        }
                        num--;
                    }
                }
            }
        }

        /// <summary>
        /// Appends without checking for an existing id, so adding two types with the same id leaves
        /// duplicates that RemoveReplyType would later clear together.
        /// </summary>
        private void AddReplyType(ReplyTypeItem thisItem)
        {
            if (this._config == null)
            {
                this._config = new ReplyContent();
            }
            if (this._config.ReplyTypeList == null)
            {
                this._config.ReplyTypeList = new List<ReplyTypeItem>();
            }
            this._config.ReplyTypeList.Add(thisItem);
        }

        /// <summary>
        /// Renames every type with the matching id, unlike UpdateReplyItem, which stops at the
        /// first match. An unknown id changes nothing.
        /// </summary>
        private void UpdateReplyTypeName(long id, string name)
        {
            if (this._config != null)
            {
                if (this._config.ReplyTypeList != null)
                {
                    int i = 0;
                    while (i < this._config.ReplyTypeList.Count)
                    {
                        if (this._config.ReplyTypeList[i].id == id)
                        {
                            this._config.ReplyTypeList[i].name = name;
                        }
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lazy creation as AddReplyType but for the item list, and leaves
        /// ReplyTypeList untouched.
        /// </summary>
        private void AddReplyItem(ReplyItem thisItem)
        {
            if (this._config == null)
            {
                this._config = new ReplyContent();
            }
            if (this._config.ReplyItemList == null)
            {
                this._config.ReplyItemList = new List<ReplyItem>();
            }
            this._config.ReplyItemList.Add(thisItem);
        }

        /// <summary>
        /// Overwrites both content and shortcut of the first item with the id and then returns.
        /// Passing null for either stores null on the item.
        /// </summary>
        private void UpdateReplyItem(long id, string value, string value2)
        {
            if (this._config != null)
            {
                if (this._config.ReplyItemList != null)
                {
                    int i = 0;
                    while (i < this._config.ReplyItemList.Count)
                    {
                        if (this._config.ReplyItemList[i].id == id)
                        {
                            this._config.ReplyItemList[i].content = value;
                            this._config.ReplyItemList[i].shortcut = value2;
                            return;
                        }
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same backward removal as RemoveReplyType to items, so all items sharing the
        /// id are removed.
        /// </summary>
        private void RemoveReplyItem(long id)
        {
            if (this._config != null)
            {
                if (this._config.ReplyItemList != null)
                {
                    int num = this._config.ReplyItemList.Count - 1;
                    while (num >= 0)
                    {
                        if (this._config.ReplyItemList[num].id == id)
                        {
                            this._config.ReplyItemList.RemoveAt(num);
                        }
                        num--;
                    }
                }
            }
        }

        /// <summary>
        /// When true, only entries whose ownerid is 0 are removed. When false, only entries whose ownerid
        /// is above 0 are removed. Negative types survive both modes.
        /// </summary>
        private void RemoveByType(bool isDelEmptyValue = false)
        {
            // Items are filtered before types, and both passes use the same ownerid test. With
            // isDelEmptyValue=false, an item owned by 3 and a type owned by 3 are both dropped,
            // while entries with ownerid 0 stay.
            if (this._config != null)
            {
                if (this._config.ReplyItemList != null)
                {
                    int num = this._config.ReplyItemList.Count - 1;
                    while (num >= 0)
                    {
                        if (isDelEmptyValue)
                        {
                            if (this._config.ReplyItemList[num].ownerid == 0L)
                            {
                                this._config.ReplyItemList.RemoveAt(num);
                            }
                        }
                        else if (this._config.ReplyItemList[num].ownerid > 0L)
                        {
                            this._config.ReplyItemList.RemoveAt(num);
                        }
                        num--;
                    }
                }
                // The type list is checked on its own, so it is still filtered when the item list
                // is null.
                if (this._config.ReplyTypeList != null)
                {
                    int i = this._config.ReplyTypeList.Count - 1;
                    while (i >= 0)
                    {
                        if (isDelEmptyValue)
                        {
                            if (this._config.ReplyTypeList[i].ownerid == 0L)
                            {
                                this._config.ReplyTypeList.RemoveAt(i);
                            }
                        }
                        else if (this._config.ReplyTypeList[i].ownerid > 0L)
                        {
                            this._config.ReplyTypeList.RemoveAt(i);
                        }
                        i--;
                    }
                }
            }
        }
    }
}
