using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 快捷回复接口：构造函数所挂的页面方法
    /// </summary>
    public partial class JsFastReplyObject
    {
        private frmSetting frm;

        /// <summary>
        /// 按类别取快捷回复（GetWxFastReplyByKind 的后台工作）
        /// </summary>
        private sealed class GetFastReplyByKindContext
        {
            public JsFastReplyObject owner;
            public int kind;

            internal void Run()
            {
                if (owner.LoadReplies())
                {
                    // kind 1 只留个人的，kind 0 只留公共的
                    owner.RemoveByType(kind == 1);
                }
                owner.Callback("GetWxFastReplyByKind", owner._config != null, owner._config);
            }
        }

        /// <summary>
        /// 交换两条快捷回复的顺序（SortWxFastReply 的后台工作）
        /// </summary>
        private sealed class SortFastReplyContext
        {
            public JsFastReplyObject owner;
            public long id1;
            public int seq1;
            public long id2;
            public int seq2;
            public int kind;

            internal void Run()
            {
                JObject r1 = owner.Post("update_reply", new Dictionary<string, string> { { "id", id1.ToString() }, { "seq", seq1.ToString() } });
                JObject r2 = r1 == null ? null : owner.Post("update_reply", new Dictionary<string, string> { { "id", id2.ToString() }, { "seq", seq2.ToString() } });
                if (r2 != null)
                {
                    owner.SaveLocal(null, new List<ReplyItem> { r1.ToObject<ReplyItem>(), r2.ToObject<ReplyItem>() });
                }
                owner.Callback("SortWxFastReply", r2 != null, new { id1 = id1, seq1 = seq1, id2 = id2, seq2 = seq2, kind = kind });
            }
        }

        /// <summary>
        /// 向服务器提交快捷回复的增删改查，成功返回 data，失败返回 null
        /// </summary>
        private JObject Post(string act, Dictionary<string, string> data)
        {
            string url = Config.ServerURL + "/chat/fast_reply?account_id=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
            string ret = RequestCommon.HttpGetData(url, act, data);
            if (string.Compare("-3", ret) == 0)
            {
                return null;
            }
            JObject jRet = JsonConvert.DeserializeObject(ret) as JObject;
            if (jRet == null || CheckData.Check_Bool(jRet["error"]))
            {
                return null;
            }
            // 列表请求的 data 是数组，放在 rows 下返回
            return jRet["data"] as JObject ?? new JObject { ["rows"] = jRet["data"] };
        }

        /// <summary>
        /// 从服务器取全部分类与快捷回复到 _config，并写入本地库
        /// </summary>
        private bool LoadReplies()
        {
            JObject types = Post("get_reply_type", null);
            JObject items = types == null ? null : Post("get_reply", null);
            if (items == null)
            {
                return false;
            }
            this._config = new ReplyContent();
            this._config.ReplyTypeList = types["rows"].ToObject<List<ReplyTypeItem>>();
            this._config.ReplyItemList = items["rows"].ToObject<List<ReplyItem>>();
            SaveLocal(this._config.ReplyTypeList, this._config.ReplyItemList);
            return true;
        }

        /// <summary>
        /// 写入本地快捷回复库（聊天窗口读取）
        /// </summary>
        private void SaveLocal(List<ReplyTypeItem> types, List<ReplyItem> items)
        {
            new ReplyData().UpdateLocalData(types, items);
        }

        /// <summary>
        /// 把结果交给页面
        /// </summary>
        private void Callback(string func, bool success, object data)
        {
            if (frm.IsHandleCreated && !frm.IsDisposed)
            {
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        frm.Chromium.ExecuteJavascript("window.FastReply." + func + "_Callback(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        frm.Chromium.ExecuteJavascript("window.Tips.Success('" + Messages.OperationSucceeded + "');");
                        //激活常用语
                        SynchCommonData.SynchReply();
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("window.Tips.Error('" + Messages.OperationFailed() + "');");
                    }
                }));
            }
        }

        private static long OwnerOf(JObject json)
        {
            // kind 1 为个人快捷回复，归当前客服；否则为公共（ownerid 0）
            return CheckData.Check_Int(json["kind"]) == 1 ? Config.OperatorID : 0L;
        }

        //取得快捷回复
        private void JsGetFastReply(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            new Action(() =>
            {
                try
                {
                    bool success = LoadReplies();
                    Callback("GetFastReply", success, this._config);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetFastReply Error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        //保存快捷回复到本地库
        private void JsSaveFastReply(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["kind"] == null || this._config == null)
                {
                    return;
                }
                long ownerid = OwnerOf(json);
                ReplyContent content = new ReplyContent();
                content.ReplyTypeList = this._config.ReplyTypeList.FindAll(t => t.ownerid == ownerid);
                content.ReplyItemList = this._config.ReplyItemList.FindAll(t => t.ownerid == ownerid);
                content.ReplyTypeUpdate = 1;
                content.ReplyUpdate = 1;
                bool success = new ReplyData().SaveData(content, ownerid);
                Callback("SaveFastReply", success, json);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveFastReply Error:" + ex.ToString());
            }
        }

        //取得本地库的快捷回复
        private void JsGetWxFastReplyConfig(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["kind"] == null)
                {
                    return;
                }
                long ownerid = OwnerOf(json);
                ReplyData replyData = new ReplyData();
                this._config = new ReplyContent();
                this._config.ReplyTypeList = replyData.GetReplyTypeItemList(ownerid) ?? new List<ReplyTypeItem>();
                this._config.ReplyItemList = replyData.GetReplyItemList(ownerid) ?? new List<ReplyItem>();
                Callback("GetWxFastReplyConfig", true, this._config);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetWxFastReplyConfig Error:" + ex.ToString());
            }
        }

        //提交本地快捷回复到服务器
        private void JsSaveWxFastReplyConfig(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["kind"] == null || this._config == null)
                {
                    return;
                }
                long ownerid = OwnerOf(json);
                new Action(() =>
                {
                    try
                    {
                        bool success = true;
                        foreach (ReplyItem item in this._config.ReplyItemList.FindAll(t => t.ownerid == ownerid))
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("id", item.id.ToString());
                            dic.Add("title", item.title);
                            dic.Add("content", item.content);
                            dic.Add("shortcut", item.shortcut);
                            dic.Add("seq", item.seq.ToString());
                            success = success && Post("update_reply", dic) != null;
                        }
                        Callback("SaveWxFastReplyConfig", success, json);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("SaveWxFastReplyConfig Error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveWxFastReplyConfig Error:" + ex.ToString());
            }
        }

        //删除快捷回复
        private void JsDeleteWxFastReply(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["id"] == null)
                {
                    return;
                }
                long id = CheckData.Check_Long(json["id"]);
                new Action(() =>
                {
                    try
                    {
                        JObject ret = Post("del_reply", new Dictionary<string, string> { { "id", id.ToString() } });
                        if (ret != null)
                        {
                            RemoveReplyItem(id);
                            // 本地库按 isdel 隐藏已删除的快捷回复
                            ReplyItem item = ret.ToObject<ReplyItem>();
                            item.isdel = 1;
                            SaveLocal(null, new List<ReplyItem> { item });
                        }
                        Callback("DeleteWxFastReply", ret != null, json);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("DeleteWxFastReply Error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("DeleteWxFastReply Error:" + ex.ToString());
            }
        }

        //添加快捷回复
        private void JsAddWxFastReply(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["kind"] == null || string.IsNullOrEmpty(CheckData.Check_String(json["title"])))
                {
                    return;
                }
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("typeid", CheckData.Check_Long(json["typeid"]).ToString());
                dic.Add("title", CheckData.Check_String(json["title"]));
                dic.Add("content", CheckData.Check_String(json["content"]));
                dic.Add("shortcut", CheckData.Check_String(json["shortcut"]));
                dic.Add("seq", CheckData.Check_Int(json["seq"]).ToString());
                dic.Add("ownerid", OwnerOf(json).ToString());
                new Action(() =>
                {
                    try
                    {
                        JObject ret = Post("add_reply", dic);
                        ReplyItem item = ret == null ? null : ret.ToObject<ReplyItem>();
                        if (item != null)
                        {
                            AddReplyItem(item);
                            SaveLocal(null, new List<ReplyItem> { item });
                        }
                        Callback("AddWxFastReply", item != null, item);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("AddWxFastReply Error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddWxFastReply Error:" + ex.ToString());
            }
        }

        //修改快捷回复的内容与快捷键
        private void JsUpdateWxFastReply(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["id"] == null)
                {
                    return;
                }
                long id = CheckData.Check_Long(json["id"]);
                string content = CheckData.Check_String(json["content"]);
                string shortcut = CheckData.Check_String(json["shortcut"]);
                new Action(() =>
                {
                    try
                    {
                        JObject ret = Post("update_reply", new Dictionary<string, string> { { "id", id.ToString() }, { "content", content }, { "shortcut", shortcut } });
                        if (ret != null)
                        {
                            UpdateReplyItem(id, content, shortcut);
                            SaveLocal(null, new List<ReplyItem> { ret.ToObject<ReplyItem>() });
                        }
                        Callback("UpdtWxFastReply", ret != null, json);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("UpdtWxFastReply Error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdtWxFastReply Error:" + ex.ToString());
            }
        }

        //删除快捷回复分类
        private void JsDelWxFastReplyType(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["id"] == null)
                {
                    return;
                }
                long id = CheckData.Check_Long(json["id"]);
                new Action(() =>
                {
                    try
                    {
                        JObject ret = Post("del_reply_type", new Dictionary<string, string> { { "id", id.ToString() } });
                        if (ret != null)
                        {
                            RemoveReplyType(id);
                            ReplyTypeItem type = ret.ToObject<ReplyTypeItem>();
                            type.isdel = 1;
                            SaveLocal(new List<ReplyTypeItem> { type }, null);
                        }
                        Callback("DelWxFastReplyType", ret != null, json);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("DelWxFastReplyType Error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("DelWxFastReplyType Error:" + ex.ToString());
            }
        }

        //添加快捷回复分类
        private void JsAddWxFastReplyType(object obj, CfrV8HandlerExecuteEventArgs evargs)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(evargs.Arguments[0].ToString());
                if (json == null || json["kind"] == null || string.IsNullOrEmpty(CheckData.Check_String(json["name"])))
                {
                    return;
                }
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("name", CheckData.Check_String(json["name"]));
                dic.Add("pid", CheckData.Check_Long(json["pid"]).ToString());
                dic.Add("seq", CheckData.Check_Int(json["seq"]).ToString());
                dic.Add("ownerid", OwnerOf(json).ToString());
                new Action(() =>
                {
                    try
                    {
                        JObject ret = Post("add_reply_type", dic);
                        ReplyTypeItem type = ret == null ? null : ret.ToObject<ReplyTypeItem>();
                        if (type != null)
                        {
                            AddReplyType(type);
                            SaveLocal(new List<ReplyTypeItem> { type }, null);
                        }
                        Callback("AddWxFastReplyType", type != null, type);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("AddWxFastReplyType Error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddWxFastReplyType Error:" + ex.ToString());
            }
        }
    }
}
