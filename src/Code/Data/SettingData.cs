using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data
{
    /// <summary>
    /// 客服的本地参数设置：保存在缓存目录 &lt;账号ID&gt;/&lt;客服ID&gt;/setting.json 中，键为 SettingItem 的字段名
    /// </summary>
    public class SettingData
    {
        private static readonly object lockObj = new object();
        private string _file;

        public SettingData(long accountid, long operatorid)
        {
            string dir = Path.Combine(Config.CacheDir, accountid.ToString() + "/" + operatorid.ToString() + "/");
            _file = Path.Combine(dir, "setting.json");
        }

        /// <summary>
        /// 读取设置，尚未保存过设置时返回null
        /// </summary>
        public SettingItem GetSettingItem()
        {
            try
            {
                JObject obj = Load();
                if (obj == null)
                {
                    return null;
                }
                return obj.ToObject<SettingItem>();
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetSettingItem error:" + ex.ToString());
                return null;
            }
        }

        public void UpdateSetting(string name, object value)
        {
            UpdateSettings(new Dictionary<string, object>() { { name, value } });
        }

        public void UpdateSettings(Dictionary<string, object> dicData)
        {
            if (dicData == null || dicData.Count == 0) return;
            lock (lockObj)
            {
                JObject obj = Load() ?? new JObject();
                foreach (KeyValuePair<string, object> de in dicData)
                {
                    obj[de.Key] = de.Value == null ? JValue.CreateNull() : JToken.FromObject(de.Value);
                }
                string dir = Path.GetDirectoryName(_file);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(_file, obj.ToString(Formatting.None));
            }
        }

        private JObject Load()
        {
            lock (lockObj)
            {
                if (!File.Exists(_file))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject(File.ReadAllText(_file)) as JObject;
            }
        }
    }
}
