/*
 * Keeps a local SQLite store of canned replies and their reply types, each scoped by an owner id,
 * and offers counts, newest-tick lookups, list reads and two bulk writers. Every method checks the
 * inherited connection string first, then opens its own short-lived connection and wraps it in an
 * SQLiteHelper built on a fresh command. All methods share one static reader/writer lock: the read
 * methods may run together, while the two writers exclude readers and each other within the
 * process. Errors are logged rather than thrown, so callers get a default result (0, null, false
 * or an unfilled count object) instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data
{
	public class ReplyData : BaseData
	{
		/// <summary>
		/// Passes the reply schema and the database file name to BaseData, which supplies the
		/// _ConnectionString that every method here checks before touching the database.
		/// </summary>
		public ReplyData() : base(LocalSchema.Reply, "reply.db")
		{
		}
		/// <summary>
		/// Static, so the lock is shared by every ReplyData instance; reads take the read side and
		/// both writers take the write side, which serialises writes against all reads.
		/// </summary>
		private static ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();

		/// <summary>
		/// Returns the largest ticks value among reply types for the owner, or 0 when the
		/// connection string is empty or the query throws; the raw scalar is normalised through
		/// CheckData.Check_Long.
		/// </summary>
		public long GetTypeMaxTicks(long ownerid = 0)
		{
			long maxTicks = 0;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return maxTicks;
			}
			try
			{
				m_rwLock.EnterReadLock();
				string sQLString = "select max(ticks) from replytype where ownerid=" + ownerid;
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						try
						{
							// If ExecuteScalar throws, maxTicks keeps its starting 0, so a failure
							// cannot be told apart from a stored value of 0.
							maxTicks = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
			return maxTicks;
		}

		/// <summary>
		/// Counts reply-type rows for the owner, deleted-flagged rows included since there is no
		/// isdel filter; yields 0 on an empty connection string or any error.
		/// </summary>
		public long GetTypeCount(long ownerid = 0)
		{
			long count = 0;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return count;
			}
			try
			{
				m_rwLock.EnterReadLock();
				string sQLString = "select count(*) from replytype where ownerid=" + ownerid;
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						try
						{
							count = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
			return count;
		}

		/// <summary>
		/// Same as GetTypeMaxTicks but against the reply table, giving the newest stored reply tick
		/// for the owner.
		/// </summary>
		public long GetMaxTicks(long ownerid = 0)
		{
			long maxTicks = 0;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return maxTicks;
			}
			try
			{
				m_rwLock.EnterReadLock();
				string sQLString = "select max(ticks) from reply where ownerid=" + ownerid;
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						try
						{
							maxTicks = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
			return maxTicks;
		}

		/// <summary>
		/// Counts reply rows for the owner regardless of isdel, so it can be larger than the number
		/// of items GetReplyItemList returns.
		/// </summary>
		public long GetCount(long ownerid = 0)
		{
			long count = 0;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return count;
			}
			try
			{
				m_rwLock.EnterReadLock();
				string sQLString = "select count(*) from reply where ownerid=" + ownerid;
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						try
						{
							count = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
			return count;
		}

		/// <summary>
		/// Gathers the four figures of GetCount, GetMaxTicks, GetTypeCount and GetTypeMaxTicks
		/// under a single read lock and one connection, so they come from the same moment rather
		/// than four separately locked reads.
		/// </summary>
		public ReplyCountItem GetReplyCount(long ownerid = 0)
		{
			ReplyCountItem replyCountItem = new ReplyCountItem();
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return replyCountItem;
			}
			try
			{
				m_rwLock.EnterReadLock();
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						// The four queries run in sequence inside one try; if, for example, the
						// third one throws, count and maxticks are already filled while typecount
						// and maxtypeticks keep whatever the new ReplyCountItem held.
						try
						{
							string sQLString = "select count(*) from reply where ownerid=" + ownerid;
							replyCountItem.count = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
							sQLString = "select max(ticks) from reply where ownerid=" + ownerid;
							replyCountItem.maxticks = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
							sQLString = "select count(*) from replytype where ownerid=" + ownerid;
							replyCountItem.typecount = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
							sQLString = "select max(ticks) from replytype where ownerid=" + ownerid;
							replyCountItem.maxtypeticks = CheckData.Check_Long(sQLiteHelper.ExecuteScalar(sQLString));
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
			return replyCountItem;
		}

		/// <summary>
		/// 取得指定消息列表
		/// 这里取得的是本地数据
		/// </summary>
		public List<ReplyItem> GetReplyItemList(long ownerid)
		{
			// Stays null when the connection string is empty or the query fails, so callers must
			// handle null as well as an empty list.
			List<ReplyItem> list = null;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return list;
			}
			try
			{
				m_rwLock.EnterReadLock();
				// Only rows with isdel=0 are returned, sorted by seq ascending and then id
				// descending; rows with seq 1 and ids 5 and 7 plus a row with seq 0 and id 3 come
				// back as 3, 7, 5.
				string sQLString = "select * from reply where isdel=0 and ownerid=" + ownerid + " order by seq asc, id desc";
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						try
						{
							DataTable dataTabel = sQLiteHelper.Select(sQLString);
							list = ConvertHelper<ReplyItem>.DataTableToList(dataTabel);
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
				// Returning inside try still runs the finally, so the read lock is released after
				// the list reference is taken.
				return list;
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
				return list;
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Returns all reply types for the owner, with no isdel filter, or null on an empty
		/// connection string or failure.
		/// </summary>
		public List<ReplyTypeItem> GetReplyTypeItemList(long ownerid)
		{
			List<ReplyTypeItem> list = null;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return list;
			}
			try
			{
				m_rwLock.EnterReadLock();
				// Sorting by pid first groups the types that share a pid together, each group
				// ordered by seq and then by descending id.
				string sQLString = "select * from replytype where ownerid=" + ownerid + " order by pid asc, seq asc, id desc";
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						try
						{
							DataTable dataTabel = sQLiteHelper.Select(sQLString);
							list = ConvertHelper<ReplyTypeItem>.DataTableToList(dataTabel);
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
						}
						sQLiteConnection.Close();
					}
				}
				return list;
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
				return list;
			}
			finally
			{
				m_rwLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Upserts the given types and items into the local tables in one transaction under the
		/// write lock, returning true only when the commit succeeds; rows not in the lists are left
		/// alone.
		/// </summary>
		public bool UpdateLocalData(List<ReplyTypeItem> types, List<ReplyItem> items)
		{
			bool result = false;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return result;
			}
			try
			{
				m_rwLock.EnterWriteLock();
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						// The whole batch, types and items together, is committed or rolled back
						// as a unit, so a failure part-way leaves no partial update behind.
						sQLiteHelper.BeginTransaction();
						try
						{
							string sQLString = "";
							Dictionary<string, object> paramsDict = new Dictionary<string, object>();
							// A null or empty list is skipped; with both lists null or empty the
							// method still commits an empty transaction and returns true.
							if (types != null && types.Count > 0)
							{
								// REPLACE removes any existing row that clashes on a unique key
								// before inserting, so a type that comes back with a known id
								// overwrites the stored one.
								sQLString = "replace into replytype([id], [name],[remark],[pid],[seq],[ownerid],[newid],[ticks],[isdel]) values(@id, @name, @remark, @pid, @seq, @ownerid, @newid, @ticks, @isdel)";
								foreach (ReplyTypeItem type in types)
								{
									// One dictionary is reused for every row, so it is emptied
									// first to avoid duplicate-key errors from Add.
									paramsDict.Clear();
									paramsDict.Add("id", type.id);
									paramsDict.Add("name", type.name);
									paramsDict.Add("remark", type.remark);
									paramsDict.Add("pid", type.pid);
									paramsDict.Add("seq", type.seq);
									paramsDict.Add("ownerid", type.ownerid);
									paramsDict.Add("newid", type.newid);
									paramsDict.Add("ticks", type.ticks);
									paramsDict.Add("isdel", type.isdel);
									// The helper was built on this same command, so its parameter
									// collection is cleared before each row to keep earlier
									// bindings from carrying over.
									sQLiteCommand.Parameters.Clear();
									sQLiteHelper.Execute(sQLString, paramsDict);
								}
							}
							if (items != null && items.Count > 0)
							{
								// Because REPLACE re-inserts the row, buttons falls back to the
								// stored value when the item carries none.
								sQLString = "replace into reply([id], [typeid],[title],[content],[shortcut],[ownerid],[seq],[keywords],[contenttype],[contenttitle],[contentlink],[coverimage],[summary],[ticks],[isdel],[buttons]) values(@id, @typeid, @title, @content, @shortcut, @ownerid, @seq, @keywords, @contenttype, @contenttitle, @contentlink, @coverimage, @summary, @ticks, @isdel, coalesce(@buttons, (select buttons from reply where id=@id)))";
								foreach (ReplyItem item in items)
								{
									paramsDict.Clear();
									paramsDict.Add("id", item.id);
									paramsDict.Add("typeid", item.typeid);
									paramsDict.Add("title", item.title);
									paramsDict.Add("content", item.content);
									paramsDict.Add("shortcut", item.shortcut);
									paramsDict.Add("ownerid", item.ownerid);
									paramsDict.Add("seq", item.seq);
									paramsDict.Add("keywords", item.keywords);
									paramsDict.Add("contenttype", item.contenttype);
									paramsDict.Add("contenttitle", item.contenttitle);
									paramsDict.Add("contentlink", item.contentlink);
									paramsDict.Add("coverimage", item.coverimage);
									paramsDict.Add("summary", item.summary);
									paramsDict.Add("ticks", item.ticks);
									paramsDict.Add("isdel", item.isdel);
									paramsDict.Add("buttons", item.buttons);
									sQLiteCommand.Parameters.Clear();
									sQLiteHelper.Execute(sQLString, paramsDict);
								}
							}
							// Reached only when every REPLACE succeeded; any exception jumps to
							// the rollback and leaves result false.
							sQLiteHelper.Commit();
							result = true;
						}
						catch (Exception ex)
						{
							LogHelper.Log("database query error:" + ex.ToString());
							sQLiteHelper.Rollback();
						}
						sQLiteConnection.Close();
					}
				}
				return result;
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database query error:" + ex2.ToString());
				return result;
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Applies a full server snapshot: for each part flagged with 1 it deletes all of that
		/// owner's rows and writes the supplied list, all in one transaction under the write lock.
		/// </summary>
		public bool SaveData(ReplyContent content, long ownerid)
		{
			bool result = false;
			if (string.IsNullOrEmpty(_ConnectionString))
			{
				LogHelper.Log("database connection is empty");
				return result;
			}
			try
			{
				m_rwLock.EnterWriteLock();
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(_ConnectionString))
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand())
					{
						sQLiteConnection.Open();
						sQLiteCommand.Connection = sQLiteConnection;
						SQLiteHelper sQLiteHelper = new SQLiteHelper(sQLiteCommand);
						sQLiteHelper.BeginTransaction();
						try
						{
							string sQLString = string.Empty;
							Dictionary<string, object> dictionary = new Dictionary<string, object>();
							// Only the value 1 triggers the rewrite; any other value leaves the
							// replytype table untouched.
							if (content.ReplyTypeUpdate == 1)
							{
								// The delete runs even when the new list is null or empty, so a
								// flag of 1 with no types clears the owner's reply types entirely.
								sQLString = "delete from replytype where ownerid=" + ownerid;
								sQLiteHelper.Execute(sQLString);
								if (content.ReplyTypeList != null && content.ReplyTypeList.Count > 0)
								{
									// Rows are written with each item's own ownerid rather than
									// the ownerid argument, so they fall inside the deleted scope
									// only when the two agree.
									sQLString = "replace into replytype([id], [name],[remark],[pid],[seq],[ownerid],[newid],[ticks],[isdel]) values(@id, @name, @remark, @pid, @seq, @ownerid, @newid, @ticks, @isdel)";
									foreach (ReplyTypeItem replyTypeItem in content.ReplyTypeList)
									{
										dictionary.Clear();
										dictionary.Add("id", replyTypeItem.id);
										dictionary.Add("name", replyTypeItem.name);
										dictionary.Add("remark", replyTypeItem.remark);
										dictionary.Add("pid", replyTypeItem.pid);
										dictionary.Add("seq", replyTypeItem.seq);
										dictionary.Add("ownerid", replyTypeItem.ownerid);
										dictionary.Add("newid", replyTypeItem.newid);
										dictionary.Add("ticks", replyTypeItem.ticks);
										dictionary.Add("isdel", replyTypeItem.isdel);
										sQLiteCommand.Parameters.Clear();
										sQLiteHelper.Execute(sQLString, dictionary);
									}
								}
							}
							// Handled independently of the type flag, so a snapshot can rewrite
							// replies, types, both or neither.
							if (content.ReplyUpdate == 1)
							{
								// Deleting and reinserting inside the same transaction means a
								// failure on any row rolls back the delete too, restoring the
								// owner's previous replies.
								sQLString = "delete from reply where ownerid=" + ownerid;
								sQLiteHelper.Execute(sQLString);
								if (content.ReplyItemList != null && content.ReplyItemList.Count > 0)
								{
									// This path writes the buttons column as given.
									sQLString = "replace into reply([id], [typeid],[title],[content],[shortcut],[ownerid],[seq],[keywords],[contenttype],[contenttitle],[contentlink],[coverimage],[summary],[ticks],[isdel],[buttons]) values(@id, @typeid, @title, @content, @shortcut, @ownerid, @seq, @keywords, @contenttype, @contenttitle, @contentlink, @coverimage, @summary, @ticks, @isdel, @buttons)";
									foreach (ReplyItem replyItem in content.ReplyItemList)
									{
										dictionary.Clear();
										dictionary.Add("id", replyItem.id);
										dictionary.Add("typeid", replyItem.typeid);
										dictionary.Add("title", replyItem.title);
										dictionary.Add("content", replyItem.content);
										dictionary.Add("shortcut", replyItem.shortcut);
										dictionary.Add("ownerid", replyItem.ownerid);
										dictionary.Add("seq", replyItem.seq);
										dictionary.Add("keywords", replyItem.keywords);
										dictionary.Add("contenttype", replyItem.contenttype);
										dictionary.Add("contenttitle", replyItem.contenttitle);
										dictionary.Add("contentlink", replyItem.contentlink);
										dictionary.Add("coverimage", replyItem.coverimage);
										dictionary.Add("summary", replyItem.summary);
										dictionary.Add("ticks", replyItem.ticks);
										dictionary.Add("isdel", replyItem.isdel);
										dictionary.Add("buttons", replyItem.buttons);
										sQLiteCommand.Parameters.Clear();
										sQLiteHelper.Execute(sQLString, dictionary);
									}
								}
							}
							// If content itself is null, the first flag check throws inside this
							// try, so the empty transaction is rolled back and false is returned.
							sQLiteHelper.Commit();
							result = true;
						}
						catch (Exception ex)
						{
							LogHelper.Log("database update error:" + ex.ToString());
							sQLiteHelper.Rollback();
						}
						sQLiteConnection.Close();
					}
				}
				return result;
			}
			catch (Exception ex2)
			{
				LogHelper.Log("database update error:" + ex2.ToString());
				return result;
			}
			finally
			{
				m_rwLock.ExitWriteLock();
			}
		}
	}
}
