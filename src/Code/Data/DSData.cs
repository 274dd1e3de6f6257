using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using WCClient.Code.Common;

namespace WCClient.Code.Data
{
    /// <summary>
    /// 调度信息的本地缓存：每个账号一项，存于缓存目录下的文件中
    /// </summary>
    public class DSData
    {
        private static readonly object fileLock = new object();

        private string DSFile
        {
            get
            {
                return Path.Combine(Config.AllCacheDir, "ds.json");
            }
        }

        private Dictionary<long, DSItem> Load()
        {
            if (!File.Exists(DSFile))
            {
                return new Dictionary<long, DSItem>();
            }
            return JsonConvert.DeserializeObject<Dictionary<long, DSItem>>(File.ReadAllText(DSFile)) ?? new Dictionary<long, DSItem>();
        }

        /// <summary>
        /// 取账号的调度信息，没有缓存时返回null
        /// </summary>
        public DSItem GetDSItem(long accountid)
        {
            try
            {
                lock (fileLock)
                {
                    DSItem item;
                    return Load().TryGetValue(accountid, out item) ? item : null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetDSItem失败" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 缓存账号的调度信息，缓存时间记为当前时间
        /// </summary>
        public void AddDSItem(DSItem item)
        {
            try
            {
                lock (fileLock)
                {
                    Dictionary<long, DSItem> items = Load();
                    item.createtime = DateTime.Now;
                    items[item.accountid] = item;
                    Directory.CreateDirectory(Config.AllCacheDir);
                    File.WriteAllText(DSFile, JsonConvert.SerializeObject(items));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddDSItem失败" + ex.ToString());
            }
        }

        /// <summary>
        /// 删除缓存文件，下次登录重新向调度服务取
        /// </summary>
        public void RemoveDSFile()
        {
            try
            {
                lock (fileLock)
                {
                    if (File.Exists(DSFile))
                    {
                        File.Delete(DSFile);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("RemoveDSFile失败" + ex.ToString());
            }
        }
    }
}
