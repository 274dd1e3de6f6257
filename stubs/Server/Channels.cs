// Stand-in for the WeChat customer-service platform (Config.WXKFHost) that the settings window's WXKF rule page
// posts to (frmSetting.WXKFHttpRequest: "/wxkf/" + account + ticks + token, the act says what to do). Rules are
// kept as "wxkfrule" rows; a save is answered with {Result} beside the Std fields (JsWXKFObject.SaveAndListRules.cs and
// JsWXKFObject.AddRule.cs read "Result"), the rule list with the rows as data (JsWXKFObject.GetRuleList.cs).
// Also the WeChat data source (Config.WeChatHost) of the settings window's data-analysis page
// (frmSetting.WeChatKfHttpRequest: "/wechat/weDataSource/" + account + ticks + token, the act names the figure,
// "postdata" its arguments): the platform gathers the figures of a WeChat account (WXID) itself, so a run keeps them
// with POST /_test/add family=<figure> WXID=...; "get<figure>" answers the first kept row of that WXID, any other
// act the rows, as {IsError: false, data} (JsWeChatDataAnalysisObject.ParseResponse, which adds its own "success").
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handler of this file does (a number past the Op names of Routes.cs).</summary>
        public const Op WxkfRule = (Op)110, WeDataSource = (Op)112;

        private void AddChannelHandlers()
        {
            handlers.Add(WxkfRule, WxkfRuleReply);
            handlers.Add(DouyinKeyword, DouyinKeywordReply);
            handlers.Add(WeDataSource, WeDataSourceReply);
        }

        private Reply WxkfRuleReply(Call c, string family)
        {
            if (c.Act == "ruleList")
                return Reply.Ok(new JArray(Rows(family)));
            Reply reply = c.Act == "wxkfaddreplyrule" ? Reply.Ok(Add(family, c.DataFields(), c.OperatorId)) : Reply.Error("unknown-act");
            reply.Extra = new JObject { ["Result"] = reply.Fail ? 0 : 1 };
            return reply;
        }

        private Reply WeDataSourceReply(Call c, string family)
        {
            var args = Value(c.Get("postdata") ?? "{}") as JObject ?? new JObject();
            string act = c.Act.ToLowerInvariant();
            bool one = act.StartsWith("get") && !act.EndsWith("list");
            string figure = act.StartsWith("get") ? act.Substring(3) : act.StartsWith("find") ? act.Substring(4) : act;
            var rows = Rows(figure).Where(r => args["WXID"] == null || Same(r["WXID"], (string)args["WXID"])).ToList();
            var data = new JObject { ["IsError"] = false, ["data"] = one ? (JToken)rows.FirstOrDefault() : new JArray(rows) };
            return new Reply { Style = ServerStandIn.Style.Raw, Data = data };
        }
    }
}
