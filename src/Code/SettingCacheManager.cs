/*
 * Keeps an in-memory DataSet cache of dictionary items, access tokens, user tags and favorites,
 * plus a map of per-application settings that has its own lock. A single ReaderWriterLockSlim
 * guards the cached DSSettingCache: GetCacheList loads it lazily under an upgradeable read lock,
 * GetCacheModel only reads it, and the add, remove, reload and clear methods take the write lock.
 * Each generic method that touches a table picks it by typeof(T).Name, so only the model names
 * listed in its switch reach a table. The token getters read one Tokens row per kind number. When
 * refresh is allowed and that token is missing or near expiry, they fetch a new one from the
 * configured server and store it back through AddCacheModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.DS;
using WCClient.Code.Models;

namespace WCClient.Code
{
    /// <summary>
    /// All members are static, so the cache, its lock and the settings map are shared by the whole
    /// process.
    /// </summary>
    public class SettingCacheManager
    {
        /// <summary>微信客服(开源版)的令牌设置</summary>
        public static WXKFSettingItem WXKFSetting = new WXKFSettingItem();

        /// <summary>
        /// Holds settings per application name, created on first request and kept for the life of
        /// the process. It is touched only inside a lock on the dictionary itself, separate from
        /// rwLock.
        /// </summary>
        private static readonly Dictionary<string, SelfBuildAppSetting> selfBuildAppSettings = new Dictionary<string, SelfBuildAppSetting>();

        /// <summary>按应用名取自建应用的设置，没有时新建</summary>
        public static SelfBuildAppSetting GetASelfBuildAppCustomizeSetting(string appname)
        {
            // Locking the dictionary makes the lookup and the insert one step. Two threads asking
            // for the same new name get the same entry, instead of the second Add throwing on a
            // duplicate key.
            lock (selfBuildAppSettings)
            {
                SelfBuildAppSetting setting;
                // A null appname makes Dictionary throw ArgumentNullException. Keys compare with
                // the default ordinal comparer, so "App" and "app" get separate settings.
                if (!selfBuildAppSettings.TryGetValue(appname, out setting))
                {
                    setting = new SelfBuildAppSetting();
                    selfBuildAppSettings.Add(appname, setting);
                }
                return setting;
            }
        }

        /// <summary>
        /// 码表按类别查询的条件前缀(KEY_SETTING + 类别值)
        /// </summary>
        public const string KEY_SETTING = "kind=";

        /// <summary>
        /// Null until the first load. Once set, nothing here puts it back to null, so after Clear
        /// the cache counts as loaded and GetCacheList does not load it again.
        /// </summary>
        private static DSSettingCache dsSettingCache;
        /// <summary>
        /// Guards dsSettingCache and is made with the parameterless constructor, so recursive entry
        /// is not allowed. A thread holding the write lock must not call another method here that
        /// enters the lock again. The token getters therefore call GetCacheModel and then
        /// AddCacheModel one after the other, never nested.
        /// </summary>
        private static ReaderWriterLockSlim rwLock;
        /// <summary>
        /// Runs once before the class is first used, so rwLock exists before any method can enter
        /// it.
        /// </summary>
        static SettingCacheManager()
        {
            dsSettingCache=null;
            rwLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public static void Clear()
        {
            try
            {
                // Holding the write lock keeps readers from seeing a half-emptied DataSet.
                rwLock.EnterWriteLock();
                // Before the first load there is nothing to clear. The field stays null, so the
                // next GetCacheList still loads from the data source.
                if (dsSettingCache != null)
                {
                    // DataSet.Clear removes the rows of all its tables but keeps the object, so
                    // dsSettingCache ends up non-null and empty. GetCacheList then returns empty
                    // lists until AddCacheModel adds rows or ReloadCahce refills the dictionary
                    // table.
                    dsSettingCache.Clear();
                    dsSettingCache.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("更新缓存（清除所有缓存数据时）：" + ex.ToString());
            }
            finally
            {
                rwLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// 第一次加载缓存
        /// </summary>
        private static void ReloadCache()
        {
            // Callers already hold the write lock. The early return keeps a second load from
            // replacing a cache that another path has already built.
            if (dsSettingCache != null)
                return;

            // The field is set before the data source is read. If GetDictionaryItemTable throws,
            // the exception goes to the caller, and an empty but non-null cache remains that later
            // calls treat as loaded.
            dsSettingCache = new DSSettingCache();
            // Only the Dictionary table is filled at load time. Tokens, UserTag and SelfFavorite
            // start empty and get rows only through AddCacheModel.
            DataTable dtSpace = new Data.DictionaryData().GetDictionaryItemTable();
            if (dtSpace != null && dtSpace.Rows.Count > 0)
            {
                // Merge copies the fetched rows into the typed table. A null or empty result
                // leaves the table empty.
                dsSettingCache.Dictionary.Merge(dtSpace);
            }
            // Marks the loaded rows as unchanged, so HasChanges later reports only edits made
            // after the load.
            dsSettingCache.AcceptChanges();
        }

        /// <summary>
        /// 获取配置字典数据
        /// </summary>
        public static List<T> GetCacheList<T>(string where = null, string orderby = "")
            where T : new()
        {
            // This list is returned empty when the cache cannot be loaded, when the type has no
            // case, when its table is empty, or when an exception is logged.
            List<T> list = new List<T>();
            // Upgradeable mode lets this thread check the field and then move up to the write lock
            // without letting go. Only one thread can hold upgradeable mode at a time, so
            // concurrent GetCacheList calls run one after another, while GetCacheModel readers can
            // still run beside one of them.
            rwLock.EnterUpgradeableReadLock();
            try
            {
                if (dsSettingCache == null)//第一次加载
                {
                    // Moving up to the write lock waits until current readers have left.
                    rwLock.EnterWriteLock();
                    try
                    {
                        // Checked again once the write lock is held, so the load runs only if the
                        // field is still null at that point.
                        if (dsSettingCache == null)
                        {
                            ReloadCache();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("更新缓存（加载缓存数据）：" + ex.ToString());
                    }
                    finally
                    {
                        rwLock.ExitWriteLock();
                    }
                    // Still null only if creating DSSettingCache itself failed. ReloadCache sets
                    // the field before reading any data, so other failures leave it non-null.
                    if (dsSettingCache == null)
                        return list;
                }

                // Dispatch uses the simple type name, so a class named DictionaryItem or
                // SelfFavoriteItem in any namespace matches. TokenItem and UserTag fall to default
                // and get an empty list here.
                switch (typeof(T).Name)
                {
                    case ("DictionaryItem"):
                        // Example: GetCacheList<DictionaryItem>(KEY_SETTING + "3") filters
                        // Dictionary with "kind=3", and ConvertHelper turns the matching rows into
                        // DictionaryItem objects. When the table is empty, the method returns
                        // before Select runs.
                        if (dsSettingCache.Dictionary == null || dsSettingCache.Dictionary.Rows.Count == 0)
                            return list;
                        else
                            list = WCClient.Code.Common.ConvertHelper<T>.RowsToList(dsSettingCache.Dictionary.Select(where, orderby));
                        break;
                    case ("SelfFavoriteItem"):
                        // ReloadCache never fills SelfFavorite, so this case returns rows only
                        // after AddCacheModel has stored favorites.
                        if (dsSettingCache.SelfFavorite == null || dsSettingCache.SelfFavorite.Rows.Count == 0)
                            return list;
                        else
                            list = WCClient.Code.Common.ConvertHelper<T>.RowsToList(dsSettingCache.SelfFavorite.Select(where, orderby));
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // A filter or sort string that DataTable.Select cannot parse ends up here. It is
                // logged, and the caller gets the list as it stood.
                LogHelper.Log("更新缓存（加载缓存数据）：" + ex.ToString());
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
            return list;
        }

        /// <summary>
        /// 重新加载缓存
        /// </summary>
        public static void ReloadCahce<T>()
        {
            // Refills a table while holding the write lock, so readers never see it between the
            // clear and the merge.
            try
            {
                rwLock.EnterWriteLock();
                // Does nothing before the first load. In that case the lazy load in GetCacheList
                // or AddCacheModel fills the cache instead.
                if (dsSettingCache == null)
                    return;

                // Only DictionaryItem has a reload path; any other type leaves the cache
                // unchanged.
                switch (typeof(T).Name)
                {
                    case ("DictionaryItem"):
                        if (dsSettingCache.Dictionary.Count > 0)
                        {
                            // Old rows are dropped first, so entries removed at the source do not
                            // linger. A fetch that returns no rows therefore leaves the table
                            // empty.
                            dsSettingCache.Dictionary.Clear();
                        }
                        DataTable dtDictionary = new Data.DictionaryData().GetDictionaryItemTable();
                        if (dtDictionary != null && dtDictionary.Rows.Count > 0)
                        {
                            dsSettingCache.Dictionary.Merge(dtDictionary);
                        }
                        break;
                    default:
                        break;
                }
                // Commits the cleared and merged rows as unchanged, the same state the first load
                // leaves.
                if (dsSettingCache.HasChanges())
                    dsSettingCache.AcceptChanges();
            }
            catch (Exception ex)
            {
                // If the fetch throws after the table was cleared, the error is logged and the
                // table stays empty until another reload succeeds.
                LogHelper.Log("更新缓存（加载缓存数据）：" + ex.ToString());
            }
            finally
            {
                rwLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// 根据条件返回缓存中的一个对象
        /// </summary>
        public static T GetCacheModel<T>(string where = null, string orderby = "") where T : new()
        {
            // default(T) is returned when the cache is not loaded, the type has no case, its table
            // is empty, or an exception is logged.
            T t = default(T);
            // A plain read lock, so many readers can run together. This method never loads the
            // cache, so before the first load it always returns default(T).
            rwLock.EnterReadLock();
            try
            {
                if (dsSettingCache == null)
                {
                    return t;
                }

                // Covers four tables, more than GetCacheList does; any other type name returns
                // default(T).
                switch (typeof(T).Name)
                {
                    case ("DictionaryItem"):
                        if (dsSettingCache.Dictionary == null || dsSettingCache.Dictionary.Rows.Count == 0)
                            return t;
                        else
                            t = WCClient.Code.Common.CheckData.RowsToModel<T>(dsSettingCache.Dictionary.Select(where, orderby));
                        break;
                    case ("TokenItem"):
                        // AddCacheModel keeps one Tokens row per kind by updating the row found by
                        // kind. A filter such as " kind=4" therefore hands RowsToModel at most the
                        // one row for that kind.
                        if (dsSettingCache.Tokens == null || dsSettingCache.Tokens.Rows.Count == 0)
                            return t;
                        else
                            t = WCClient.Code.Common.CheckData.RowsToModel<T>(dsSettingCache.Tokens.Select(where, orderby));
                        break;
                    case ("UserTag"):
                        if (dsSettingCache.UserTag == null || dsSettingCache.UserTag.Rows.Count == 0)
                            return t;
                        else
                            t = WCClient.Code.Common.CheckData.RowsToModel<T>(dsSettingCache.UserTag.Select(where, orderby));
                        break;
                    case ("SelfFavoriteItem"):
                        if (dsSettingCache.SelfFavorite == null || dsSettingCache.SelfFavorite.Rows.Count == 0)
                            return t;
                        else
                            t = WCClient.Code.Common.CheckData.RowsToModel<T>(dsSettingCache.SelfFavorite.Select(where, orderby));
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // An exception from Select or RowsToModel leaves t unassigned, so default(T) is
                // returned after logging.
                LogHelper.Log("更新缓存（加载缓存数据）：" + ex.ToString());
            }
            finally
            {
                rwLock.ExitReadLock();
            }
            return t;
        }

        /// <summary>
        /// 新增缓存数据
        /// </summary>
        public static bool AddCacheModel<T>(T item) where T : new()
        {
            // A null item is rejected before any lock is taken.
            if (item == null)
                return false;

            rwLock.EnterWriteLock();
            try
            {
                // Adding is allowed before the first read. The cache is built here while this
                // thread already holds the write lock, and ReloadCache takes no lock of its own.
                if (dsSettingCache == null)
                {
                    ReloadCache();
                }

                // Each case looks up an existing row by the model's key (dictid, kind, appid or
                // id). It then either overwrites that row's fields or imports a new row, so
                // repeated adds with the same key update instead of duplicating.
                switch (typeof(T).Name)
                {
                    case ("DictionaryItem"):
                        // A null from ChangeType skips the item, and the method still goes on to
                        // return true.
                        DictionaryItem model1 = WCClient.Code.Common.CheckData.ChangeType<DictionaryItem>(item);
                        if (model1 != null)
                        {
                            // ImportRow copies the row that ModelToRow returns into the Dictionary
                            // table.
                            DataRow row = dsSettingCache.Dictionary.FindBydictid(model1.dictid);
                            if (row != null)
                                WCClient.Code.Common.CheckData.ModifyModel<T>(row, item);
                            else
                                dsSettingCache.Dictionary.ImportRow(WCClient.Code.Common.CheckData.ModelToRow<T>(item));
                        }
                        break;
                    case ("TokenItem"):
                        TokenItem model2 = WCClient.Code.Common.CheckData.ChangeType<TokenItem>(item);
                        if (model2 != null)
                        {
                            // Looking up by kind lets each token getter replace its earlier token
                            // in place. The kinds used in this file, 0 to 9, each keep at most one
                            // row.
                            DataRow row = dsSettingCache.Tokens.FindBykind(model2.kind);
                            if (row != null)
                                WCClient.Code.Common.CheckData.ModifyModel<T>(row, item);
                            else
                                dsSettingCache.Tokens.ImportRow(WCClient.Code.Common.CheckData.ModelToRow<T>(item));
                        }
                        break;
                    case ("UserTag"):
                        UserTag model4 = WCClient.Code.Common.CheckData.ChangeType<UserTag>(item);
                        if (model4 != null)
                        {
                            // User tags are matched by appid, so a second add for the same appid
                            // overwrites the first.
                            DataRow row = dsSettingCache.UserTag.FindByappid(model4.appid);
                            if (row != null)
                                WCClient.Code.Common.CheckData.ModifyModel<T>(row, item);
                            else
                                dsSettingCache.UserTag.ImportRow(WCClient.Code.Common.CheckData.ModelToRow<T>(item));
                        }
                        break;
                    case ("SelfFavoriteItem"):
                        SelfFavoriteItem model3 = WCClient.Code.Common.CheckData.ChangeType<SelfFavoriteItem>(item);
                        if (model3 != null)
                        {
                            // Favorites are matched by id.
                            DataRow row = dsSettingCache.SelfFavorite.FindByid(model3.id);
                            if (row != null)
                                WCClient.Code.Common.CheckData.ModifyModel<T>(row, item);
                            else
                                dsSettingCache.SelfFavorite.ImportRow(WCClient.Code.Common.CheckData.ModelToRow<T>(item));
                        }
                        break;
                    // An unknown type name changes nothing, and true is still returned.
                    default:
                        break;
                }
                // Commits the insert or update, so these rows read as unchanged like the loaded
                // ones.
                if (dsSettingCache.HasChanges())
                    dsSettingCache.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddCacheModel：" + ex.ToString());
                // Any exception, for example from a conversion, is logged and reported as false.
                // The finally block still releases the write lock.
                return false;
            }
            finally
            {
                rwLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// 批量添加到缓存
        /// </summary>
        /// <param name="list"></param>
        public static void AddListToCache<T>(List<T> list)
            where T : new()
        {
            // A null or empty list does nothing.
            if (list == null || list.Count == 0)
                return;
            foreach (var item in list)
            {
                // Each item takes and releases the write lock on its own. Readers can run between
                // items, a failure on one item does not stop the rest, and the bool results are
                // discarded.
                AddCacheModel<T>(item);
            }
        }

        /// <summary>
        /// 删除存储缓存数据
        /// </summary>
        public static bool RemoveCacheModel<T>(string where = null)
            where T : new()
        {
            // Removal never loads the cache; before the first load it returns false.
            rwLock.EnterWriteLock();
            try
            {
                if (dsSettingCache == null)
                {
                    return false;
                }

                // Only Tokens and SelfFavorite support removal. Other type names fall through and
                // return true without deleting anything.
                switch (typeof(T).Name)
                {
                    case ("TokenItem"):
                        // Example: the filter " kind=1" selects the row stored by GetWAccessToken.
                        // With no match the method returns false, which is what the Reset methods
                        // pass on.
                        DataRow[] tokenRows = dsSettingCache.Tokens.Select(where);
                        if (tokenRows == null || tokenRows.Length == 0)
                            return false;
                        // Delete only marks the rows; the AcceptChanges below removes them from
                        // the table.
                        for (int i = 0; i < tokenRows.Length; i++)
                            tokenRows[i].Delete();
                        break;
                    case ("SelfFavoriteItem"):
                        DataRow[] favRows = dsSettingCache.SelfFavorite.Select(where);
                        if (favRows == null || favRows.Length == 0)
                            return false;
                        for (int i = 0; i < favRows.Length; i++)
                            favRows[i].Delete();
                        break;
                    default:
                        break;
                }
                if (dsSettingCache.HasChanges())
                    dsSettingCache.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("RemoveCacheModel：" + ex.ToString());
                return false;
            }
            finally
            {
                rwLock.ExitWriteLock();
            }

        }

        
        /// <summary>
        /// 公众平台AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetMPAccessToken(bool refresh = true)
        {
            // Stays null if nothing is cached and the fetch fails. Otherwise it holds the cached
            // token, which is returned unless a fetch replaces it or the final check finds it
            // expired.
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // A null here also covers a cache that is not loaded yet, because GetCacheModel
                // does not load it. The first successful fetch then stores its token through
                // AddCacheModel, which builds the cache.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=0");
                // With no cached token, whether to fetch depends only on refresh. With refresh
                // false, a cached token is returned as it is, even when past its expiry.
                bool needRefresh = refresh;
                if (model != null)
                {
                    // expires_in is added as milliseconds. Example: createtime 10:00:00 and
                    // expires_in 7200000 give an expiry of 12:00:00, so from 11:40:00 the token is
                    // due and a fetch is tried.
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新

                    // The current tick count in fn makes each request URL different.
                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    // The second argument is the one value that changes the request between token
                    // getters; the reply comes back as a string.
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9MPAccessToken", null);
                    // A reply of exactly "0" skips parsing, leaving model as the cached token or
                    // null.
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        // A reply that is not valid JSON throws, and JSON that is not an object
                        // leaves jsonResult null, so the indexer below throws. Either way the
                        // catch logs it and returns the cached token, if there is one.
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        // A value that Check_Bool reads as true marks an error reply; only
                        // otherwise is the items object parsed.
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            // The fetched token replaces the cached one in model, even if storing
                            // it in the cache fails below.
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            // kind is set so that AddCacheModel replaces the kind 0 row.
                            // createtime is the local time now and is the base for the next expiry
                            // check.
                            model.kind = 0;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            // The bool result is ignored, so the caller gets the new token either
                            // way.
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            // After an error reply, model still holds the cached token, which the
                            // check below may still return.
                            WCClient.Code.Common.LogHelper.Log("获取MPAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    // This check uses the full lifetime with no 20-minute margin. A cached token
                    // whose refresh failed is still returned while it has time left, and null once
                    // it has expired. In the example, a failed fetch at 11:50 returns the cached
                    // token; at 12:01 it returns null.
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // model is returned as it stood when the exception was thrown.
                WCClient.Code.Common.LogHelper.Log("GetMPAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Deletes the cached kind 0 token, so the next GetMPAccessToken call with refresh true
        /// fetches a new one. Returns false when no such row exists, when the cache was never
        /// loaded, or when removal throws.
        /// </summary>
        public static bool ResetMPAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=0");
        }


        /// <summary>
        /// 获取每个应用独立的Accesstoken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetWAccessToken(bool refresh = true)
        {
            TokenItem model = null;

            try
            {
                #region 从缓存中获取
                // Same flow as GetMPAccessToken, working on the Tokens row with kind 1.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=1");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    // Only this argument, the kind set below and the log text differ from the
                    // other token getters; the URL is built the same way.
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9WAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            model.kind = 1;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取Accesstoken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    // After a failed or skipped fetch, a cached kind 1 token is still returned
                    // while its full lifetime has not passed.
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("获取Accesstoken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 1 row; the result means the same as in ResetMPAccessToken.
        /// </summary>
        public static bool ResetWAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=1");
        }

        /// <summary>
        /// 获取微博AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetWeiboAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same cache-then-fetch flow for the kind 2 row. With refresh false, a cached
                // token comes back without any expiry check.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=2");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9WeiboAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            // Setting kind 2 here makes AddCacheModel overwrite the existing kind
                            // 2 row, if there is one.
                            model.kind = 2;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取WeiboAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetWeiboAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 2 row, forcing a fetch on the next call that allows refresh.
        /// </summary>
        public static bool ResetWeiboAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=2");
        }


        /// <summary>
        /// 获取IPlatform AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetIPlatformAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 3 row; a cached token inside its last 20 minutes triggers
                // a fetch when refresh is true.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=3");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();

                    string responseXml = RequestCommon.HttpGetData(requestPath, "9IPlatformAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            // The kind 3 row is replaced in place, and createtime restarts the
                            // expiry clock.
                            model.kind = 3;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取WeiboAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetIPlatformAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 3 row; false if it was not cached.
        /// </summary>
        public static bool ResetIPlatformAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=3");
        }

        /// <summary>
        /// 获取SMS AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetSMSAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 4 row. A missing row and an unloaded cache both lead to a
                // fetch when refresh is true.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=4");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9SMSAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            model.kind = 4;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取SMSAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    // A kind 4 token past createtime plus expires_in is dropped, so the caller
                    // gets null instead of an expired token.
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetSMSAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 4 row so the next call fetches again.
        /// </summary>
        public static bool ResetSMSAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=4");
        }

        /// <summary>
        /// 获取企业号AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetQYAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 5 row; the reply must not be "0" and must parse as an
                // object whose errcode does not read as true.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=5");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();

                    string responseXml = RequestCommon.HttpGetData(requestPath, "9QYAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            // kind 5 and the local time now are stamped before caching, which
                            // overrides any kind or createtime values from the reply.
                            model.kind = 5;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取QYAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetQYAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 5 row; false when none was cached.
        /// </summary>
        public static bool ResetQYAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=5");
        }

        /// <summary>
        /// 获取DY AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetDYAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 6 row, keyed in the cache by its kind number.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=6");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9DYAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            model.kind = 6;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取DYAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    // After a failed fetch, the cached kind 6 token is returned only while it is
                    // still within its lifetime.
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetDYAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 6 row so a later call fetches a new token.
        /// </summary>
        public static bool ResetDYAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=6");
        }

        /// <summary>
        /// 获取AppKF AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetAPPKFAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 7 row; the 20-minute margin applies only to deciding
                // whether to fetch.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=7");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9AppKFAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            // Setting kind 7 makes the cache update replace the earlier kind 7 row
                            // instead of adding a second one.
                            model.kind = 7;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取AppKFAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetAPPKFAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 7 row; false when it was not cached or the cache is not loaded.
        /// </summary>
        public static bool ResetAPPKFAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=7");
        }

        /// <summary>
        /// 获取BCP AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetBCPAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 8 row, read under the shared read lock before any fetch.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=8");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9BCPAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            model.kind = 8;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取BCPAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    // Drops a kind 8 token whose full lifetime has passed, whether it was cached
                    // or just fetched.
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetBCPAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 8 row so the next call with refresh true fetches.
        /// </summary>
        public static bool ResetBCPAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=8");
        }

        /// <summary>
        /// 获取WXKF AccessToken
        /// </summary>
        /// <param name="refresh">是否允许从服务器刷新</param>
        public static TokenItem GetWXKFAccessToken(bool refresh = true)
        {
            TokenItem model = null;
            try
            {
                #region 从缓存中获取
                // Same flow for the kind 9 row, the highest kind used in this class.
                model = SettingCacheManager.GetCacheModel<TokenItem>(" kind=9");
                bool needRefresh = refresh;
                if (model != null)
                {
                    DateTime expiretime = model.createtime.AddMilliseconds(model.expires_in);
                    needRefresh = refresh && expiretime.AddMinutes(-20) < DateTime.Now;
                }
                #endregion

                if (needRefresh)
                {
                    #region 从云平台更新数据

                    string requestPath = Config.ServerURL + "Tools/R.aspx?k=" + Config.AccountID.ToString() + "&fn=" + DateTime.Now.Ticks.ToString();
                    string responseXml = RequestCommon.HttpGetData(requestPath, "9WXKFAccessToken", null);
                    if (string.Compare(responseXml, "0") != 0)
                    {
                        JObject jsonResult = JsonConvert.DeserializeObject(responseXml) as JObject;
                        bool isInvalidResult = WCClient.Code.Common.CheckData.Check_Bool(jsonResult["errcode"]);
                        if (!isInvalidResult)
                        {
                            model = JsonConvert.DeserializeObject<TokenItem>(jsonResult["items"].ToString());

                            #region 解析json数据
                            // kind 9 ties the fetched token to the row that GetWXKFAccessToken
                            // reads.
                            model.kind = 9;
                            model.createtime = DateTime.Now;
                            #endregion

                            #region 存储缓存
                            SettingCacheManager.AddCacheModel<WCClient.Code.Models.TokenItem>(model);
                            #endregion
                        }
                        else
                        {
                            WCClient.Code.Common.LogHelper.Log("获取WXKFAccessToken错误:" + WCClient.Code.Common.CheckData.Check_String(jsonResult["errmsg"]));
                        }
                    }
                    // A kind 9 token past createtime plus expires_in yields null rather than being
                    // returned.
                    if (model != null && model.createtime.AddMilliseconds(model.expires_in) < DateTime.Now)
                    {
                        model = null;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("GetWXKFAccessToken错误:" + ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Removes the kind 9 row, forcing the next GetWXKFAccessToken call with refresh true to
        /// fetch a new token.
        /// </summary>
        public static bool ResetWXKFAccessToken()
        {
            return SettingCacheManager.RemoveCacheModel<TokenItem>(" kind=9");
        }
    }
}
