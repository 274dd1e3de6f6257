// Stand-in for the server side of the personal-WeChat link (src/Code/WeiXin): the link's settings that WeiXinApp.Start
// asks for at the main window's start (Config.ServerURL + its hidden path + account id, act Token 89706), answered for an
// operator the accounts file marks "wxbound" with the link's own server address pointed at this server; and the
// account registration the QR login (WeiXinLogin) posts once the phone confirmed (WeiXinApp.ServerURL +
// "/app/webwx/api/login"), kept as a "weixinaccount" row whose id is answered. The client reads the settings answer by
// hidden-string keys: the keys below are the neutral tokens ("s" + id) its lookups give.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handlers of this file do (numbers past the Op names of Routes.cs).</summary>
        public const Op WeiXinStart = (Op)160, WeiXinAccountLogin = (Op)161;

        private const string KeyFailed = "s27622", KeyData = "s27676", KeyMessage = "s27640";
        private const string KeyLinkOperator = "s89730", KeyMaxOnlines = "s89772", KeyLinkCount = "s89796", KeyLinkServer = "s18840", KeyLinkSession = "s59176";

        private void AddWeiXinLinkHandlers()
        {
            handlers.Add(WeiXinStart, WeiXinStartReply);
            handlers.Add(WeiXinAccountLogin, WeiXinAccountReply);
        }

        /// <summary>The link's settings for the operator who asks (_operatorid); refused unless that operator is bound.</summary>
        private Reply WeiXinStartReply(Call c, string family)
        {
            var entry = Accounts.Entries.FirstOrDefault(e => e.OperatorId == c.OperatorId);
            if (entry == null || !entry.WeiXinBound)
                return new Reply { Data = new JObject { [KeyFailed] = true, [KeyMessage] = "not-bound" }, Style = Style.Raw };
            var link = Add(family, c.DataFields(), c.OperatorId);
            return new Reply
            {
                Style = Style.Raw,
                Data = new JObject
                {
                    [KeyFailed] = false,
                    [KeyData] = new JObject
                    {
                        [KeyLinkOperator] = entry.OperatorId.ToString(), ["site_id"] = entry.AccountId.ToString(),
                        [KeyLinkServer] = "http://" + c.Host, [KeyLinkSession] = link["id"].ToString(),
                        [KeyMaxOnlines] = 1, [KeyLinkCount] = Rows("weixinaccount").Count(r => r["operatorId"]?.ToString() == entry.OperatorId.ToString())
                    }
                }
            };
        }

        /// <summary>A WeChat account signed in by QR code: kept, answered "succ" with its id.</summary>
        private Reply WeiXinAccountReply(Call c, string family)
        {
            var row = Add(family, c.DataFields(), c.OperatorId);
            return new Reply { Style = Style.Raw, Data = new JObject { ["result"] = "succ", ["id"] = row["id"], ["apiHost"] = "http://" + c.Host } };
        }
    }
}
