/*
 * Builds per-keyword session statistics for a date range from the sessiondata table in the SQLite
 * database named by _ConnectionString. A first grouped query picks up to 30 non-empty keywords.
 * For each keyword, a series of scalar sum and count queries then fills one StatisticsItem, and
 * the rates are computed in code from those totals. Every query reuses one parameter dictionary
 * holding @begin, @end and the current @keyword, and each gets the same caller-supplied where text
 * appended. statustype decides which of the session, message and score query groups run, and all
 * work happens under a read lock on m_lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WCClient.Code.Common;
using WCClient.Code.Models;
namespace WCClient.Code.Data.History
{
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// 高级统计--关键字统计图
        /// </summary>
        public List<StatisticsItem> GetKeyWordStatisticsList(DateTime begin, DateTime end, string where, string statustype)
        {
            // Stays null for a missing connection string, an empty first query, a zero-visitor
            // keyword or any exception inside the inner try. Callers see null rather than an empty
            // list in all these cases.
            List<StatisticsItem> reval = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("数据库连接字符串不能为空");
                return reval;
            }
            try
            {
                // The read lock covers opening the connection and every query. The finally below
                // releases it on every exit, including the returns made from inside the using
                // blocks.
                m_lock.EnterReadLock();
                using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(_ConnectionString))
                {
                    using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        // One helper, bound to this command and its open connection, runs all
                        // queries of this call, both the first and the per-keyword ones.
                        System.Data.SQLite.SQLiteHelper sqliteHelper = new System.Data.SQLite.SQLiteHelper(cmd);
                        try
                        {
                            // @begin and @end are set once here. @keyword is added on the first
                            // row and overwritten on each later one, so every per-keyword query
                            // sees the current keyword with the same date range.
                            Dictionary<string, object> ht = new Dictionary<string, object>();
                            ht.Add("@begin", begin);
                            ht.Add("@end", end);
                            string sql = "";
                            //visitor 独立访客就是session数
                            //visitcount 总访问量 session针对vid的总和
                            //pagecount 浏览量
                            //ipcount 独立IP数 ip去重
                            //评价内容：scorecount,scoregood,scoregeneral,scorebad,scorerate=(scoregood+scoregeneral+scorebad)/chatcount
                            //generalcount=sessionscore='general' goodcount=sessionscore='good' bestcount=sessionscore='best'

                            sql = @"select KeyWord,Sum(visitor) as visitor,visitorcount,messagecount,pagecount,avgpagecount,jumpcount,jumprate,customcount,customrate,chatcount,chatrate,invalidcount from sessiondata
                                    where logindate>=@begin and logindate<=@end 
                                    group by KeyWord having KeyWord!=''";
                            // This text lands after the HAVING clause, so the where filter must be
                            // valid there. The order by visitorcount desc is appended only
                            // together with a filter.
                            sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                            // Caps the keyword list at 30 rows, starting at offset 0.
                            sql += " limit 0,30";

                            // Only the KeyWord column of these rows is read below; every total is
                            // queried again per keyword.
                            System.Data.DataTable dt = sqliteHelper.Select(sql, ht);
                            // No keywords in range yields null, not an empty list.
                            if (dt == null || dt.Rows.Count == 0)
                            {
                                return reval;
                            }
                            reval = new List<StatisticsItem>();
                            string keyword = string.Empty;
                            foreach (System.Data.DataRow dr in dt.Rows)
                            {
                                keyword = dr["KeyWord"].ToString();
                                // The value set on the shared dictionary here is the @keyword read
                                // by each following query of this iteration.
                                ht["@keyword"] = keyword;

                                StatisticsItem item = new StatisticsItem();
                                item.searchkey = keyword;

                                //一、访问者数   visitorcount
                                sql = @"select sum(visitor) from sessiondata where  
                                            logindate>=@begin and logindate<=@end and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                // This sum of visitor is the denominator for avgpagecount,
                                // customrate and chatrate below.
                                item.visitorcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                // A zero visitor total for any keyword ends the whole call with
                                // null, dropping items already built for earlier keywords. The
                                // finally still releases the lock.
                                if (item.visitorcount == 0)
                                {
                                    return null;
                                }

                                //三、sql语句1 session   网站会话    visitcount
                                sql = @"select sum(visitcount) from sessiondata where  
                                            logindate>=@begin and logindate<=@end and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                item.visitcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                //四、sql语句4 session   网站浏览量    pagecount
                                sql = @"select sum(pagecount) from sessiondata where logindate >= @begin and logindate <= @end  and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                // pagecount goes through CheckData.Check_Int on the untyped
                                // scalar, instead of the generic ExecuteScalar<int> used for most
                                // other totals.
                                item.pagecount = CheckData.Check_Int(sqliteHelper.ExecuteScalar(sql, ht));

                                //五、sql语句5 session   IP地址    数量ipcount
                                sql = @"select count(distinct ip) from sessiondata where logindate >= @begin and logindate <= @end  and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                // Counts distinct ip values rather than summing a column.
                                item.ipcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                //六、平均浏览量
                                if (item.pagecount > 0 && item.visitorcount > 0)
                                {
                                    // Rounded up to a whole page: 7 pages over 2 visitors gives
                                    // 3.5, stored as 4.
                                    item.avgpagecount = Math.Ceiling((double)item.pagecount / item.visitorcount);
                                }

                                //九、跳出率
                                sql = @"select sum(jumpcount) from sessiondata 
                                        where logindate >= @begin and logindate <= @end  and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                item.jumpcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                // The jump rate divides by visitcount rather than visitorcount.
                                // Both counts must be positive, otherwise jumprate is left unset
                                // here.
                                if (item.jumpcount > 0 && item.visitcount > 0)
                                {
                                    // N2 formats with two decimals in the current culture: 3 jumps
                                    // over 8 visits gives 37.5, written as "37.50%".
                                    item.jumprate = (CheckData.Check_Double(item.jumpcount) / CheckData.Check_Double(item.visitcount) * 100).ToString("N2") + "%";
                                }

                                //十、主动邀请次数    customcount
                                sql = @"select sum(customcount) from sessiondata 
                                        where logindate >= @begin and logindate <= @end  and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                item.customcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                //访客数要大于0  客服操作要>0
                                if (item.customcount > 0 && item.visitorcount > 0)
                                {
                                    // Invitations against visitors: 5 over 40 gives "12.50%". Left
                                    // unset when either count is zero.
                                    item.customrate = (CheckData.Check_Double(item.customcount) / CheckData.Check_Double(item.visitorcount) * 100).ToString("N2") + "%";
                                }

                                //十一、sql语句11 session   进线次数    chatcount
                                sql = @"select sum(chatcount) from sessiondata where logindate >= @begin and logindate <= @end  and KeyWord = @keyword";
                                sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                item.chatcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                if (item.chatcount > 0 && item.visitorcount > 0)
                                {
                                    // Uses the same visitor denominator, so 12 chats over 40
                                    // visitors gives "30.00%".
                                    item.chatrate = (CheckData.Check_Double(item.chatcount) / CheckData.Check_Double(item.visitorcount) * 100).ToString("N2") + "%";
                                }


                                // An empty statustype or "全部" runs all three optional groups.
                                // Otherwise each group runs when its tag (session, msg or score)
                                // appears anywhere in statustype. A null statustype fails this
                                // IndexOf call, which the inner catch turns into a null result.
                                if (statustype == "" || statustype == "全部" || statustype.IndexOf("session") > -1)
                                {

                                    //十九、sql语句19 session   无效会话    invalidcount
                                    sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionstatustype like '%z%' and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    // Invalid sessions are visitor sums over rows whose
                                    // sessionstatustype contains the letter z anywhere.
                                    item.invalidcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                    //二十、sql语句20 session   一  般    generalcount
                                    sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionscore = 'general' and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    // Each of these three rating totals is a visitor sum over rows
                                    // with one exact sessionscore value.
                                    item.generalcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                    //二十一、sql语句21 session   满  意    goodcount
                                    sql = @"select sum(visitor) from sessiondata where  logindate >= @begin and logindate <= @end 
                                        and sessionscore = 'good' and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    item.goodcount = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                    //二十一、sql语句22 session   非常满意    bestcount
                                    sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionscore = 'best' and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    item.bestcount = sqliteHelper.ExecuteScalar<int>(sql, ht);
                                }


                                // Message totals run only for an empty or "全部" statustype, or one
                                // containing msg. Otherwise vcount, ocount and msgcount are left
                                // unset here.
                                if (statustype == "" || statustype == "全部" || statustype.IndexOf("msg") > -1)
                                {
                                    //十四、22、留言总数   message
                                    sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionstatustype in('v','o') and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    // vcount sums visitor over status v or o, while ocount below
                                    // sums visitcount over status o only.
                                    item.vcount = CheckData.Check_Int(sqliteHelper.ExecuteScalar(sql, ht));

                                    sql = @"select sum(visitcount) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionstatustype in('o') and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    item.ocount = CheckData.Check_Int(sqliteHelper.ExecuteScalar(sql, ht));
                                    // Rows with status o feed both queries, so msgcount counts
                                    // them once through visitor and again through visitcount.
                                    item.msgcount = item.vcount + item.ocount;
                                }



                                if (statustype == "" || statustype == "全部" || statustype.IndexOf("score") > -1)
                                {
                                    //二十三、24、25、26、评价总数   scorecount
                                    sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionscore != '' and KeyWord = @keyword";
                                    sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                    // Any non-empty sessionscore counts toward scorecount,
                                    // including values other than good, general and bad.
                                    item.scorecount = sqliteHelper.ExecuteScalar<int>(sql, ht);


                                    // The breakdown and rate need both a rated total and some
                                    // chats. chatcount comes from the unconditional query above,
                                    // so this check keeps the division below off zero.
                                    if (item.scorecount > 0 && item.chatcount > 0)
                                    {
                                        sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionscore = 'good' and KeyWord = @keyword";
                                        sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                        item.scoregood = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                        sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionscore = 'general' and KeyWord = @keyword";
                                        sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                        item.scoregeneral = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                        sql = @"select sum(visitor) from sessiondata where logindate >= @begin and logindate <= @end 
                                        and sessionscore = 'bad' and KeyWord = @keyword";
                                        sql += string.IsNullOrEmpty(where) ? "" : " and " + where + " order by visitorcount desc";
                                        item.scorebad = sqliteHelper.ExecuteScalar<int>(sql, ht);

                                        // The rate is rated sessions over chats: good 3, general 1
                                        // and bad 1 against 10 chats gives 5/10*100, written as
                                        // "50.00%".
                                        item.scorerate = (CheckData.Check_Double(item.scoregood + item.scoregeneral + item.scorebad) / CheckData.Check_Double(item.chatcount) * 100).ToString("N2") + "%";
                                    }
                                }

                                // Only reached when visitorcount was non-zero, so every item in
                                // the list has at least one visitor.
                                reval.Add(item);
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any failure in the queries or row handling discards the partial list
                            // and returns null after logging.
                            reval = null;
                            LogHelper.Log("KeyWordStatisticsList,发生异常,异常信息如下nn" + ex.ToString());
                        }
                        // Skipped on the early returns above, where disposing the connection at
                        // the end of its using block still closes it.
                        conn.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as opening the connection; reval is
                // then returned as it stands.
                LogHelper.Log("KeyWordStatisticsList,发生异常,异常信息如下nn" + ex.ToString());
            }
            finally
            {
                // Paired with the EnterReadLock call at the top of the try.
                m_lock.ExitReadLock();
            }
            // Either null or a list of up to 30 items, in the order the first query returned its
            // keywords.
            return reval;
        }
    }
}
