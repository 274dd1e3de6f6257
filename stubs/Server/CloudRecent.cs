// Stand-in for the web server WCClient talks to: the recent-chat list (frmRecentChat.RecentChatHttpRequest,
// Config.ServerURL + "app/recentChat.do", asked by JsRecentChatOperationObject.Queries.cs RecentChatListState), the
// platforms' access tokens (SettingCacheManager.GetMPAccessToken and the nine getters beside it, Config.ServerURL +
// "Tools/R.aspx?k=<account>", the act naming the kind) and the cloud tasks
// the cloud-task window adds and deletes (JsMPCloudTaskObject.Tasks.cs, through frmCloudTask.WeChat_Token_HttpRequest)
// and lists (SynchCommonData.GetCloudTask: the "task" rows of /clent_sync/getcloudtask.ashx). The paths and acts that
// lead here are in Routes.cs.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handlers of this file do (numbers past the Op names of Routes.cs).</summary>
        public const Op RecentChatList = (Op)120, PlatformToken = (Op)121, CloudTaskAdd = (Op)122, CloudTaskRemove = (Op)123;

        /// <summary>Registers this file's handlers (by the indexer, so a second call is harmless).</summary>
        private void AddCloudRecentHandlers()
        {
            handlers.Add(RecentChatList, RecentChatListReply);
            handlers.Add(PlatformToken, PlatformTokenReply);
            handlers.Add(CloudTaskAdd, CloudTaskAddReply);
            handlers.Add(CloudTaskRemove, CloudTaskRemoveReply);
        }

        /// <summary>The token of the kind the act names for the account k, as every getter reads it: {errcode: 0, items:
        /// {token, expires_in (milliseconds)}}; an account this server doesn't know gets {errcode, errmsg} and no token.</summary>
        private Reply PlatformTokenReply(Call c, string family)
        {
            long account = c.Long("k");
            var data = Accounts.HasAccount(account)
                ? new JObject { ["errcode"] = 0, ["items"] = new JObject { ["token"] = "token-" + c.Act + "-" + account, ["expires_in"] = 7200000 } }
                : new JObject { ["errcode"] = 40001, ["errmsg"] = "account-not-exist" };
            return new Reply { Style = ServerStandIn.Style.Raw, Data = data };
        }

        /// <summary>The client's hidden-string token for a text id, as it goes out (the key names of the list are hidden).</summary>
        private static string Token(int id) => "s" + id;

        /// <summary>One page (page index s131940 from 1, page size s37488) of the kept recent chats, newest first,
        /// answered as {s8476: true, s27676: {s65190: total, s69438: rows}} (RecentChatListResult.ShowResult).</summary>
        private Reply RecentChatListReply(Call c, string family)
        {
            int page = Math.Max(1, (int)c.Long(Token(131940)));
            int size = (int)c.Long(Token(37488));
            if (size <= 0)
                size = 20;
            var rows = Rows(family).OrderByDescending(r => (long)r["ticks"]).ToList();
            var list = new JObject { [Token(65190)] = rows.Count, [Token(69438)] = new JArray(rows.Skip((page - 1) * size).Take(size)) };
            return new Reply { Style = ServerStandIn.Style.Raw, Data = new JObject { [Token(8476)] = true, [Token(27676)] = list } };
        }

        /// <summary>A task the page adds ("data" = the task as JSON): kept as a "task" row whose ConfigModel is that
        /// JSON as text (DummyCloudTaskItem reads it as a string), with its appid/openid.</summary>
        private Reply CloudTaskAddReply(Call c, string family)
        {
            var data = Value(c.Get("data") ?? "") as JObject;
            if (data == null)
                return Reply.Error("no-data");
            lock (sync)
            {
                var row = new JObject
                {
                    ["id"] = ++lastId, ["appid"] = data["appid"], ["openid"] = data["openid"], ["operatorid"] = c.OperatorId,
                    ["ConfigModel"] = data.ToString(Formatting.None), ["createtime"] = DateTime.Now, ["ticks"] = NextTicks()
                };
                RowsOf(family).Add(row);
                return Reply.Ok(row.DeepClone());
            }
        }

        /// <summary>The task whose id the page posts in "data" is deleted; an unknown id is refused.</summary>
        private Reply CloudTaskRemoveReply(Call c, string family)
        {
            var data = Value(c.Get("data") ?? "") as JObject;
            lock (sync)
            {
                var row = RowsOf(family).FirstOrDefault(r => data != null && Same(r["id"], (string)data["id"]));
                if (row == null)
                    return Reply.Error("not-exist");
                RowsOf(family).Remove(row);
                return Reply.Ok(row);
            }
        }
    }
}
