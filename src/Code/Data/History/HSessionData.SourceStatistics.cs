/*
 * Builds per-source statistics rows and a keyword list from a SQLite database, each method running
 * its own connection under the shared m_lock read lock. GetSourceStatistics first runs one query
 * to get the distinct source values. For each source it then runs a series of scalar queries, all
 * given the same begin/end parameter dictionary and the same optional caller-supplied where
 * fragment, and fills a StatisticsItem, deriving averages and percentage strings from the counts.
 * GetKeyWordList runs one fixed query and maps the resulting table straight to
 * StatisticsKeyWordItem objects. Both methods log failures and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Runtime.CompilerServices;
using s30DKUxc3TiQUNiwbXv;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.Data.History
{
    /// <summary>
    /// 历史对话数据访问层
    /// </summary>
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// 获取来源统计
        /// </summary>
        /// <param name="begin">开始时间</param>
        /// <param name="end">结束时间</param>
        /// <param name="where">查询条件</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticsItem> GetSourceStatistics(DateTime begin, DateTime end, string where, string statustype)
        {
            // Stays null unless the first query returns at least one row, so callers get null for
            // a missing connection string, no data or any exception, and a list (possibly empty)
            // only on success.
            List<StatisticsItem> all = null;

            // Without a connection string nothing is queried; the message is logged and null is
            // returned before the lock is taken.
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(284242));
                return all;
            }

            try
            {
                // The read lock is held for the whole run, including every per-source query, and
                // is released only in the outer finally.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper sqlHelper = new SQLiteHelper(cmd);
                        try
                        {
                            // This one dictionary is passed to every query below, so each
                            // statement is bound to the same begin and end values under the same
                            // two parameter names.
                            Dictionary<string, object> dictPara = new Dictionary<string, object>();
                            dictPara.Add(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(13980), begin);
                            dictPara.Add(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(13994), end);
                            string commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(284332);
                            // The where fragment is inserted only when non-empty, placed between
                            // two fixed strings; the same pattern is repeated for every per-source
                            // query so all counts share the same filter.
                            commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                            commandText += Agm0O2xlrXeyA4AtOK4.I39m704EPVs(284600);

                            // This first query yields one row per source; the per-source figures
                            // come from the separate scalar queries in the loop.
                            DataTable resultDt = sqlHelper.Select(commandText, dictPara);
                            if (resultDt == null || resultDt.Rows.Count == 0)
                            {
                                return all;
                            }
                            // The list is created only after at least one source row exists, which
                            // is what separates an empty result (null) from a result whose sources
                            // were all skipped (empty list).
                            all = new List<StatisticsItem>();
                            int sourceInt = 0;
                            foreach (DataRow dr in resultDt.Rows)
                            {
                                // The source column is normalised to an int and then written back
                                // as text, so it is both the model's source key and the number
                                // appended to each per-source query.
                                sourceInt = CheckData.Check_Int(dr[Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186216)]);
                                StatisticsItem model = new StatisticsItem();
                                model.source = sourceInt.ToString();
                                // Each per-source query is a fixed prefix followed directly by the
                                // source number, so the prefix must end where a numeric value is
                                // expected.
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(284678) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                model.visitorcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                // A source with no visitors is dropped entirely: no further
                                // queries run for it and it is not added to the list, which also
                                // keeps the divisions below away from a zero visitor count.
                                if (model.visitorcount == 0)
                                {
                                    continue;
                                }
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(284928) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                model.visitcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(285146) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                // This count is read as an untyped scalar and passed through
                                // Check_Int rather than through the generic ExecuteScalar<int>
                                // used for the other counts.
                                model.pagecount = CheckData.Check_Int(sqlHelper.ExecuteScalar(commandText, dictPara));
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(285390) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);

                                model.ipcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                // Pages per visitor is rounded up, for example 7 pages over 3
                                // visitors gives 2.33 and then 3; with no pages the field keeps
                                // whatever value the model starts with.
                                if (model.pagecount > 0 && model.visitorcount > 0)
                                {
                                    model.avgpagecount = Math.Ceiling((double)model.pagecount / model.visitorcount);
                                }
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(285628) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                model.jumpcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                if (model.jumpcount > 0 && model.visitcount > 0)
                                {
                                    // The rate is jumpcount over visitcount (not visitorcount)
                                    // times 100, for example 3 of 12 gives 25, then formatted with
                                    // the fixed format string and suffix; it is set only when both
                                    // counts are positive.
                                    model.jumprate = (CheckData.Check_Double(model.jumpcount) / CheckData.Check_Double(model.visitcount) * 100).ToString(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(187734)) + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(84616);
                                }
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(285884) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                model.customcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                if (model.customcount > 0 && model.visitorcount > 0)
                                {
                                    // Same pattern as the jump rate but divided by visitorcount,
                                    // for example 4 custom over 16 visitors gives 25 before
                                    // formatting.
                                    model.customrate = (CheckData.Check_Double(model.customcount) / CheckData.Check_Double(model.visitorcount) * 100).ToString(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(187734)) + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(84616);
                                }
                                commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(286172) + sourceInt.ToString();
                                commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                model.chatcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                if (model.chatcount > 0 && model.visitorcount > 0)
                                {
                                    // chatcount must be computed here, before the score block
                                    // below, because that block divides by it.
                                    model.chatrate = (CheckData.Check_Double(model.chatcount) / CheckData.Check_Double(model.visitorcount) * 100).ToString(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(187734)) + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(84616);
                                }
                                // The four rating counts are fetched only when statustype is
                                // empty, equals one fixed value, or contains a specific substring;
                                // otherwise they are left unassigned by this method.
                                if ((statustype == "" || statustype == Agm0O2xlrXeyA4AtOK4.I39m704EPVs(17908)) || statustype.IndexOf(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(155050)) > -1)
                                {
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(286428) + sourceInt.ToString();
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.invalidcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(286684) + sourceInt.ToString();
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.generalcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(286940) + sourceInt.ToString();
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.goodcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287196) + sourceInt.ToString();
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.bestcount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                }
                                // The same statustype test, with a different substring, gates the
                                // two message counts.
                                if ((statustype == "" || statustype == Agm0O2xlrXeyA4AtOK4.I39m704EPVs(17908)) || statustype.IndexOf(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(188078)) > -1)
                                {
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287452) + sourceInt.ToString();
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.vcount = CheckData.Check_Int(sqlHelper.ExecuteScalar(commandText, dictPara));
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287676) + sourceInt.ToString();
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.ocount = CheckData.Check_Int(sqlHelper.ExecuteScalar(commandText, dictPara));
                                    // msgcount is just the sum of the two counts read through
                                    // Check_Int, for example 5 and 8 give 13.
                                    model.msgcount = model.vcount + model.ocount;
                                }
                                if ((statustype == "" || statustype == Agm0O2xlrXeyA4AtOK4.I39m704EPVs(17908)) || statustype.IndexOf(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(52192)) > -1)
                                {
                                    // Unlike the other per-source queries, this one appends a
                                    // fixed suffix after the source number, and the three score
                                    // queries below reuse the same prefix with different suffixes.
                                    commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287900) + sourceInt.ToString() + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288120);
                                    commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                    model.scorecount = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                    // The breakdown and rate are computed only when some scores
                                    // exist and chatcount is positive, which also rules out
                                    // dividing by zero.
                                    if (model.scorecount > 0 && model.chatcount > 0)
                                    {
                                        commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287900) + sourceInt.ToString() + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288176);
                                        commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                        model.scoregood = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                        commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287900) + sourceInt.ToString() + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288216);
                                        commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                        model.scoregeneral = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                        commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(287900) + sourceInt.ToString() + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288256);
                                        commandText += string.IsNullOrEmpty(where) ? "" : Agm0O2xlrXeyA4AtOK4.I39m704EPVs(186862) + where + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(20094);
                                        model.scorebad = sqlHelper.ExecuteScalar<int>(commandText, dictPara);
                                        // The score rate sums the three breakdown counts and
                                        // divides by chatcount, for example 2+1+1 over 8 chats
                                        // gives 50 before formatting; it uses the breakdown sum,
                                        // not scorecount.
                                        model.scorerate = (CheckData.Check_Double(model.scoregood + model.scoregeneral + model.scorebad) / CheckData.Check_Double(model.chatcount) * 100).ToString(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(187734)) + Agm0O2xlrXeyA4AtOK4.I39m704EPVs(84616);
                                    }
                                }
                                // Only sources that passed the visitor check reach the list, in
                                // the order the first query returned them.
                                all.Add(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure during the per-source queries discards the partly filled
                            // list, so callers never see partial statistics.
                            all = null;
                            LogHelper.Log(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288296) + ex.ToString());
                        }
                        // Early returns inside the try skip this call, and the enclosing using
                        // blocks still dispose the connection and command.
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as opening the connection, and
                // leaves the result null.
                LogHelper.Log(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288296) + ex.ToString());
            }
            finally
            {
                // Runs on every path after the try, including the early returns, so the read lock
                // is released whenever the method leaves the try block.
                m_lock.ExitReadLock();
            }
            // Null unless the loop completed without error.
            return all;
        }

        /// <summary>
        /// 获取关键词统计列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StatisticsKeyWordItem> GetKeyWordList()
        {
            // Follows the same null-on-failure rule as GetSourceStatistics: null for a missing
            // connection string, an empty result or an exception.
            List<StatisticsKeyWordItem> statisticsKeyWordList = null;

            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288366));
                return statisticsKeyWordList;
            }

            try
            {
                // Uses the same shared read lock as the statistics query, released in the finally
                // below.
                m_lock.EnterReadLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        SQLiteHelper sqlHelper = new SQLiteHelper(cmd);
                        try
                        {
                            // The command is two fixed strings joined together and takes no
                            // parameters, so the result does not depend on any caller input.
                            string commandText = Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288446);
                            commandText += Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288622);

                            // Uses the Select overload without a parameter dictionary, matching
                            // the parameterless command.
                            DataTable resultDt = sqlHelper.Select(commandText);
                            if (resultDt == null || resultDt.Rows.Count == 0)
                            {
                                return statisticsKeyWordList;
                            }
                            // Rows are mapped to StatisticsKeyWordItem objects by ConvertHelper,
                            // so the query's columns are what populate the item fields.
                            statisticsKeyWordList = ConvertHelper<StatisticsKeyWordItem>.DataTableToList(resultDt);
                        }
                        catch (Exception ex)
                        {
                            // A failure during the query or the conversion discards any partial
                            // list.
                            statisticsKeyWordList = null;
                            LogHelper.Log(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288718) + ex.ToString());
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Agm0O2xlrXeyA4AtOK4.I39m704EPVs(288718) + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }
            // Null or a non-empty list; an empty table has already returned null above.
            return statisticsKeyWordList;
        }
    }
}
