/*
 * Renders a DataTable of chat sessions as a standalone HTML page, and loads the messages for each
 * session. The page has a header row, one visible row per session and a hidden detail row under
 * it. Column order comes from titlemaps, and its keys at positions 0, 2 and 4 have fixed roles:
 * session id, peer id and session number label. Messages are read from HMessageData first and from
 * TmpData when that returns nothing; GetMessageBySessionId reads the tmpmsgs table under the
 * shared read lock. buildFormMsg turns the JSON produced by buildMsg into lines for display.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;
namespace WCClient.Code.Data.History
{
    /// <summary>
    /// 历史消息
    /// </summary>
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// Needs at least five titlemaps keys, each naming a column of dt, because keys 0, 2 and 4
        /// are indexed directly. The page links css/ and js/ by relative path, so it only renders
        /// correctly when saved beside those folders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ExportDatatableToHtml(DataTable dt, Dictionary<string, string> titlemaps, int total, int tatalpage, int page, int pagesize)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>");
            sb.Append("<html lang=\"zh-CN\">");
            sb.Append("<head>");
            sb.Append("<meta charset=\"utf-8\">");            
            sb.Append("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">");
            sb.Append("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");
            sb.Append("<title>聊天记录</title>");
            sb.Append("<link href=\"css/bootstrap.min.css\" rel=\"stylesheet\">");
            sb.Append("<link href=\"css/page.css\" rel=\"stylesheet\">");
            sb.Append("<script src=\"js/jquery.min.js\"></script>");
            sb.Append("<script src=\"js/bootstrap.min.js\"></script>");
            sb.Append("<script src=\"js/page.js\"></script>");
            // Pager arguments are injected as plain numbers. For example, 5 columns, 120 rows, 6
            // pages, page 2 and 20 per page produce createPage(5, 120, 6, 2, 20).
            sb.Append("<script type=\"text/javascript\">$(function () {$('#detailpager').createPage(" + titlemaps.Count + ", " + total + ", " + tatalpage + ", " + page + ", " + pagesize + ");});</script>");
            sb.Append("</head>");
            sb.Append("<body>");
            sb.Append("<div class=\"container\">");
            sb.Append("<div class=\"row clearfix\">");
            sb.Append("<div class=\"col-md-12 column\">");
            sb.Append("<table class=\"table table-bordered table-hover table-condensed\">");
            sb.Append("<thead>");
            sb.Append("<tr>");
            // Header cells follow the enumeration order of Values and body cells follow Keys; a
            // Dictionary enumerates both in the same order, so each heading sits over its column.
            foreach (string item in titlemaps.Values.ToList())
            {
                sb.Append("<th>");
                sb.Append(item);
                sb.Append("</th>");
            }
            sb.Append("</tr>");
            List<string> kes = null;
            kes = titlemaps.Keys.ToList();
            foreach (DataRow item in dt.Rows)
            {
                // The encoded session id appears here as data-sess and again as data-sessid on the
                // detail row below, which ties the two rows together.
                sb.Append("<tr class='tr' data-sess='"+ HttpUtility.HtmlEncode(item[kes[0]]?.ToString()) + "'>");
                for (int i = 0; i < kes.Count; i++)
                {
                    sb.Append("<td>");
                    // A DBNull cell prints as an empty string, because DBNull.ToString returns "".
                    sb.Append(HttpUtility.HtmlEncode(item[kes[i]].ToString()));
                    sb.Append("</td>");
                }
                sb.Append("</tr>");
                // The raw, unencoded id is used for the database lookups.
                var sessid = item[kes[0]].ToString();
                //查询会话消息记录
                var subMsgs = new HMessageData().GetMessageBySessionId(sessid);
                // Falls back to the second store only when the first returns null or an empty
                // list.
                if(subMsgs==null || subMsgs.Count == 0)
                {
                    subMsgs= new TmpData().GetMessageBySessionId(sessid);
                }                
                if (subMsgs.Count == 0)
                {
                    // The hidden detail row spans every column through colspan, so it lines up
                    // with the session row above it.
                    sb.Append("<tr style='display:none' class='content_tr' data-sessid='" + HttpUtility.HtmlEncode(item[kes[0]]?.ToString()) + "'><td colspan='" + titlemaps.Count + "'>无历史消息</td></tr>");
                }
                else
                {
                    sb.Append("<tr style='display:none' class='content_tr' data-sessid='" + HttpUtility.HtmlEncode(item[kes[0]]?.ToString()) + "'><td colspan='" + titlemaps.Count + "' style='padding-left:60px;padding-right:60px;'>");
                    string substr = string.Empty;
                    //对方wxid
                    string toWxId = HttpUtility.HtmlEncode(CheckData.Check_String(item[kes[2]]));                    

                    substr = "";
                    substr += "<div class=\"panel panel-primary\">";
                    substr += "<div class=\"panel-heading\">";
                    // The fifth key's column labels the panel heading.
                    substr += "<span style=\"float: left; line-height: 36px;white-space:nowrap;\">会话编号：" + HttpUtility.HtmlEncode(item[kes[4]]?.ToString()) + "  聊天记录:</span>";
                    substr += "</div>";
                    substr += "<div class=\"panel-body\">"; //main panel-body
                    foreach (TmpMessageItem msgitem in subMsgs)
                    {
                        var type = msgitem.msgtype;
                        int contenttype = msgitem.contenttype;
                        // Text and form messages are attributed to the session's peer column; the
                        // media types below use their own sender value instead.
                        if (type == (int)MessageType.MM_DATA_TEXT || type == (int)MessageType.MM_DATA_FORM)
                        {
                            substr += @"<div class=\'form-group\' data-wxid='" + toWxId + @"'><span class='msg_span' style='white-space:nowrap;'>时间：" + msgitem.createtime + @"</span>";
                            if (type == (int)MessageType.MM_DATA_TEXT)
                            {
                                substr += buildMsg(msgitem);
                            }
                            else
                            {
                                substr += buildFormMsg(msgitem);
                            }
                        }
                        else if (type == (int)MessageType.MM_DATA_WX_FRIEND ||type == (int)MessageType.MM_DATA_IMG ||type == (int)MessageType.MM_DATA_WX_MSGLINK ||type == (int)MessageType.MM_DATA_BUSINESSCARD ||type == (int)MessageType.MM_DATA_VOICEMSG ||type == (int)MessageType.MM_DATA_VIDEO ||type == (int)MessageType.MM_DATA_FILE)
                        {
                            string sendername = msgitem.sendername;//发送者昵称                            
                            // Only friend messages keep the stored sender name; images, links,
                            // cards, voice, video and files are labelled 系统.
                            if (type != (int)MessageType.MM_DATA_WX_FRIEND)
                                sendername = "系统";
                            // A logtype greater than zero right-aligns the paragraph; zero or a
                            // negative value leaves it left-aligned.
                            substr += @"<div class=\'form-group\' data-wxid='" + HttpUtility.HtmlEncode(sendername) + @"'><span class='msg_span' style='white-space:nowrap;'>时间：" + msgitem.createtime + @"</span><p class='msg_p' style='" + (msgitem.logtype>0? "text-align:right;":"") + @"'>";
                            substr = substr + buildMsg(msgitem);                            
                            substr = substr ?? "";
                        }
                        else
                        {
                            // Any other type shows the URL-decoded, HTML-encoded content unless a
                            // branch below replaces it.
                            string rawContent = HttpUtility.UrlDecode(msgitem.content);
                            string content = HttpUtility.HtmlEncode(rawContent);
                            // If JSON parsing fails, the empty catch keeps the encoded fallback,
                            // because content is only reassigned after a successful parse.
                            try
                            {
                                if (msgitem.msgtype == (int)MessageType.MM_DATA_XML_TFBANK || msgitem.msgtype == (int)MessageType.MM_DATA_WX_PUBLIC_WEBLINK)
                                {
                                    JObject o1 = JsonConvert.DeserializeObject<JObject>(rawContent);
                                    string picurl = CheckData.Check_String(o1["picurl"]);
                                    string title = HttpUtility.HtmlEncode(CheckData.Check_String(o1["title"]));
                                    Uri picuri;
                                    if (!string.IsNullOrEmpty(picurl) && Uri.TryCreate(picurl, UriKind.Absolute, out picuri) && (picuri.Scheme == Uri.UriSchemeHttp || picuri.Scheme == Uri.UriSchemeHttps))
                                    {
                                        picurl = HttpUtility.HtmlEncode(picurl);
                                    }
                                    else
                                    {
                                        picurl = string.Empty;
                                    }
                                    if (!string.IsNullOrEmpty(picurl))
                                    {
                                        if (msgitem.msgtype == (int)MessageType.MM_DATA_XML_TFBANK)
                                        {
                                            content = @"<a href='" + picurl + @"' target='_blank'>[链接：" + title + "]</a>";
                                        }
                                        else
                                        {
                                            content = @"<a href='" + picurl + @"' target='_blank'>[公众号链接：" + title + "]</a>";
                                        }

                                    }
                                    else
                                    {
                                        if (msgitem.msgtype == (int)MessageType.MM_DATA_XML_TFBANK)
                                        {
                                            content = @"[链接：" + title + "]";
                                        }
                                        else
                                        {
                                            content = @"[公众号链接：" + title + "]";
                                        }

                                    }
                                }
                                else if (msgitem.msgtype == (int)MessageType.MM_DATA_APP_CHAT)
                                {
                                    // Chat tool messages wrap the already encoded content and need
                                    // no parsing.
                                    content = @"[聊天工具消息：" + content + "]";
                                }
                                else if (msgitem.msgtype == (int)MessageType.MM_DATA_MONEY_PAY)
                                {
                                    JObject o1 = JsonConvert.DeserializeObject<JObject>(rawContent);
                                    string paytype = HttpUtility.HtmlEncode(CheckData.Check_String(o1["type"]));
                                    string title = HttpUtility.HtmlEncode(CheckData.Check_String(o1["title"]));
                                    // Payment messages are rewritten only when a type field is
                                    // present; otherwise the encoded raw JSON text is shown.
                                    if (!string.IsNullOrEmpty(paytype))
                                    {
                                        content = "最新消息：" + title + "[主动" + paytype + "]";
                                    }
                                }

                            }
                            catch (Exception) { }

                            // Each message of these types becomes one form-group div holding its
                            // time and content.
                            substr = substr + @"<div class='form-group'><span class='msg_span' style='white-space:nowrap;'>时间：" + msgitem.createtime + @"</span>" + content + @"</div>";
                        }

                    }
                    substr += "</div>"; //main end panel-body
                    substr += "</div>";
                    // The panel markup is built separately in substr and then appended once,
                    // before the detail cell and row are closed.
                    sb.Append(substr);
                    sb.Append("</td></tr>");
                }
                
            }
            sb.Append("</tbody>");
            sb.Append("</table>");
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</body>");
            sb.Append("</html>");
            // The whole page is returned as one string; nothing is written to disk here.
            var cc = sb.ToString();
            return cc;
        }

        /// <summary>
        /// Returns the session's rows from tmpmsgs, newest id first. When no connection string is
        /// set, or the query fails, it logs the problem and returns an empty list rather than null,
        /// so callers can read Count safely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TmpMessageItem> GetMessageBySessionId(string sessionid)
        {
            List<TmpMessageItem> msgitems = new List<TmpMessageItem>();
            if (string.IsNullOrEmpty(this._ConnectionString))
            {
                LogHelper.Log("找不到数据库对象");
                return msgitems;
            }
            try
            {
                // The read lock lets several readers run together while excluding writers on the
                // same m_lock; the finally block releases it on every path through the try.
                m_lock.EnterReadLock();

                String sql = "";
                // 实例化SQLiteConnection对象
                using (SQLiteConnection connection = new SQLiteConnection(this._ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        connection.Open();
                        cmd.Connection = connection;
                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        try
                        {
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            // The session id is passed as the @sessionId parameter, not spliced
                            // into the SQL text.
                            dic["sessionId"] = sessionid;

                            sql = "SELECT * FROM tmpmsgs WHERE sessionId = @sessionId ORDER BY id desc  ";
                            System.Data.DataTable dt = sh.Select(sql, dic);

                            // Maps the returned rows into TmpMessageItem objects, replacing the
                            // empty list created at the start.
                            msgitems = WCClient.Code.Common.ConvertHelper<TmpMessageItem>.DataTableToList(dt);
                        }
                        catch (Exception ex)
                        {
                            // On a query error the list stays empty and the connection is still
                            // closed below.
                            LogHelper.Log("查询会话错误：" + ex.ToString());
                        }

                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查询会话错误：" + ex.ToString());
            }
            finally
            {
                m_lock.ExitReadLock();
            }


            return msgitems;
        }

        /// <summary>
        /// 拼接处理表单消息，用于前端显示
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string buildFormMsg(TmpMessageItem msg)
        {
            // Output starts with a header, the GetValue result and a line break. Each property of
            // the JSON from buildMsg is then appended as "[BR]name：value", with name and value
            // encoded; the [BR] and [EN_BR] markers are left as literal text. For example,
            // {"a":"1","b":"2"} yields "[BR]a：1[BR]b：2". On any exception the text built so far is
            // returned.
            string tempform = "";
            try
            {
                tempform += "\r\n表单数据：";
                tempform = tempform + GetValue() + "</div>"; //生成表单提交的数据
                tempform += "\r\n\r\n";
                // JSON that is not an object, such as an array, becomes null through the cast, so
                // no property lines are added.
                JObject jo = JsonConvert.DeserializeObject(buildMsg(msg)) as JObject;
                if (jo != null)
                {
                    foreach (JProperty j in jo.Properties())
                    {
                        tempform += "[BR]" + HttpUtility.HtmlEncode(j.Name) + "：" + HttpUtility.HtmlEncode(j.Value.ToString());
                    }
                }
                tempform += "</div>";
                tempform += "[EN_BR]";
            }
            catch
            {
            }
            return tempform;
        }
    }
}
