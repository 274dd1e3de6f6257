// Stand-in for the interactive platform (Config.IPlatformHost) that the interactive window's page objects reach
// through frmInteractive.Inter_Token_HttpRequest: "/api/outer/service.php?svc=<api>", the api also as "_act", its
// arguments as "post_data" (url-encoded JSON). Activities are kept as "activity" rows; the platform's own pages
// create them, so a run adds them with POST /_test/add family=activity. "getActivityList" (JsInterTurntableObject.Activities.cs
// GetTurntableActivityList: num, page counted from 0) answers one page of them as
// {success: true, obj_data: "<JSON text of {total, data}>"}. Red-packet batches ("redgroup") and form batches ("batch")
// are kept the same way; "getRedGroups" (JsInterRedObject.Groups.cs) and "getBatchList" (JsInterFormObject.Start.cs),
// which hand the answer to the page as it is, get them all as {success: true, data: [...]}. The home page's token
// request (JsInterHomeObject.cs InitialEvent) names its api only in "svc" ("https://platform.example/inter/getToken";
// its act is the placeholder text "id=OPERATOR_ID&name=OPERATOR_NAME&authcode=AUTH_CODE"), so it is known by svc: it
// gets {bl: false, dt: {account_id, operator_id}} (dt is the platform account, IPAccountItem) when access_token is the
// one Tools/R.aspx hands this account (CloudRecent.cs PlatformTokenReply), else {bl: true, code: "TokenExpired"}.
// Any other api is refused as {success: false}.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handler of this file does (a number past the Op names of Routes.cs).</summary>
        public const Op Interactive = (Op)130;

        /// <summary>Registers the handler of this file (several calls register it once).</summary>
        private void AddInteractiveHandlers()
        {
            handlers.Add(Interactive, InteractiveReply);
        }

        private Reply InteractiveReply(Call c, string family)
        {
            var args = Value(c.Get("post_data") ?? "{}") as JObject ?? new JObject();
            var reply = new Reply { Style = Style.Raw };
            if (c.Get("svc") == "https://platform.example/inter/getToken")
            {
                long account = c.Long("account_id");
                reply.Data = c.Get("access_token") == "token-9IPlatformAccessToken-" + account
                    ? new JObject { ["bl"] = false, ["dt"] = new JObject { ["account_id"] = account, ["operator_id"] = c.Long("operator_id") } }
                    : new JObject { ["bl"] = true, ["code"] = "TokenExpired" };
                return reply;
            }
            if (c.Act == "getRedGroups" || c.Act == "getBatchList")
            {
                reply.Data = new JObject { ["success"] = true, ["data"] = new JArray(Rows(c.Act == "getRedGroups" ? "redgroup" : "batch")) };
                return reply;
            }
            if (c.Act != "getActivityList")
            {
                reply.Data = new JObject { ["success"] = false };
                return reply;
            }
            int num = (int?)args["num"] ?? 10, page = (int?)args["page"] ?? 0;
            var rows = Rows(family);
            var list = new JObject { ["total"] = rows.Count, ["data"] = new JArray(rows.Skip(num * page).Take(num)) };
            reply.Data = new JObject { ["success"] = true, ["obj_data"] = list.ToString(Newtonsoft.Json.Formatting.None) };
            return reply;
        }
    }
}
