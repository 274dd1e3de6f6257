// Stand-in for the interactive platform (Config.IPlatformHost) that the interactive window's page objects reach
// through frmInteractive.Inter_Token_HttpRequest: "/api/outer/service.php?svc=<api>", the api also as "_act", its
// arguments as "post_data" (url-encoded JSON). Activities are kept as "activity" rows; the platform's own pages
// create them, so a run adds them with POST /_test/add family=activity. "getActivityList" (JsInterTurntableObject.10.cs
// GetTurntableActivityList: num, page counted from 0) answers one page of them as
// {success: true, obj_data: "<JSON text of {total, data}>"}. Red-packet batches ("redgroup") and form batches ("batch")
// are kept the same way; "getRedGroups" (JsInterRedObject.Groups.cs) and "getBatchList" (JsInterFormObject.Start.cs),
// which hand the answer to the page as it is, get them all as {success: true, data: [...]}. Any other api is refused
// as {success: false}.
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
