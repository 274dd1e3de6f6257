// Stand-in for the WeChat customer-service platform (Config.WXKFHost) that the settings window's WXKF rule page
// posts to (frmSetting.WXKFHttpRequest: "/wxkf/" + account + ticks + token, the act says what to do). Rules are
// kept as "wxkfrule" rows; a save is answered with {Result} beside the Std fields (JsWXKFObject.6.cs and
// JsWXKFObject.____.cs read "Result"), the rule list with the rows as data (JsWXKFObject.____.2.cs).
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handler of this file does (a number past the Op names of Routes.cs).</summary>
        public const Op WxkfRule = (Op)110;

        private void AddChannelHandlers()
        {
            handlers.Add(WxkfRule, WxkfRuleReply);
            handlers.Add(DouyinKeyword, DouyinKeywordReply);
        }

        private Reply WxkfRuleReply(Call c, string family)
        {
            if (c.Act == "ruleList")
                return Reply.Ok(new JArray(Rows(family)));
            Reply reply = c.Act == "wxkfaddreplyrule" ? Reply.Ok(Add(family, c.DataFields(), c.OperatorId)) : Reply.Error("unknown-act");
            reply.Extra = new JObject { ["Result"] = reply.Fail ? 0 : 1 };
            return reply;
        }
    }
}
