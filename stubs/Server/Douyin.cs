// Stand-in for the Douyin platform (Config.DYHost) that the settings window's Douyin page posts to
// (HttpUtil.DoYinHttpRequest: "/index.php?" + account + ticks + token, the act is the DouyinRequest method's name).
// Keyword replies are kept as "dykeyword" rows; the page gets the answer text as it is (JsDouyinObject.MassAndKeyWordReply.cs splices it
// into its callback), so the Std envelope is used.
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handler of this file does (a number past the Op names of Routes.cs).</summary>
        public const Op DouyinKeyword = (Op)111;

        private Reply DouyinKeywordReply(Call c, string family)
        {
            switch (c.Act)
            {
                case "DouyinAddWordReply":
                    return Reply.Ok(Add(family, c.DataFields(), c.OperatorId));
                case "DouyinKeyWordReply":
                case "DouyinKeyAllWordReply":
                    return Reply.Ok(new JArray(Rows(family)));
            }
            return Reply.Error("unknown-act");
        }
    }
}
