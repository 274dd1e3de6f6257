using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using SettingParam = WCClient.Code.JSObjects.JsAutoReplyObject.SettingParam;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自动回复规则的存取（经服务器保存）
    /// </summary>
    public class ModelBll
    {
        /// <summary>
        /// 提交到服务器，成功返回 data，失败返回 null
        /// </summary>
        private JToken Post(string act, Dictionary<string, string> data)
        {
            string url = Config.ServerURL + "/robot/auto_reply?account_id=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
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
            return jRet["data"];
        }

        /// <summary>
        /// 保存规则，id 为 0 时新建；返回规则 id，失败返回 0
        /// </summary>
        public long Save(SettingParam param)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (JProperty p in JObject.FromObject(param).Properties())
            {
                // 新规则的 id 由服务器分配
                if (p.Name == "id" && param.id == 0)
                {
                    continue;
                }
                dic.Add(p.Name, p.Value.Type == JTokenType.Null ? "" : p.Value.ToString());
            }
            JToken ret = Post(param.id == 0 ? "add_auto_reply" : "update_auto_reply", dic);
            return ret == null ? 0 : CheckData.Check_Long(ret["id"]);
        }

        /// <summary>
        /// 取得规则，id 为 0 时取全部
        /// </summary>
        public List<SettingParam> pubGet(SearchParam param)
        {
            List<SettingParam> list = new List<SettingParam>();
            JToken ret = Post("get_auto_reply", new Dictionary<string, string> { { "id", param.id.ToString() } });
            if (ret == null)
            {
                return list;
            }
            foreach (SettingParam item in ret.ToObject<List<SettingParam>>())
            {
                if (param.id == 0 || item.id == param.id)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 删除规则，返回删除的条数
        /// </summary>
        public int Del(long id)
        {
            return Post("del_auto_reply", new Dictionary<string, string> { { "id", id.ToString() } }) == null ? 0 : 1;
        }

        /// <summary>
        /// 删除全部规则，返回删除的条数
        /// </summary>
        public int DelAll()
        {
            int count = 0;
            foreach (SettingParam item in pubGet(new SearchParam()))
            {
                count += Del(item.id);
            }
            return count;
        }

        /// <summary>
        /// 保存规则的运行状态（1 开启），返回更新的条数，请求失败返回 -1
        /// </summary>
        public int UpdateRun(long id, int state)
        {
            string url = Config.ServerURL + "/robot/auto_reply?account_id=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
            string ret = RequestCommon.HttpGetData(url, "update_auto_reply", new Dictionary<string, string> { { "id", id.ToString() }, { "isrun", state.ToString() } });
            if (string.Compare("-3", ret) == 0)
            {
                return -1;
            }
            JObject jRet = JsonConvert.DeserializeObject(ret) as JObject;
            if (jRet == null)
            {
                return -1;
            }
            return CheckData.Check_Bool(jRet["error"]) ? 0 : 1;
        }
    }
}
