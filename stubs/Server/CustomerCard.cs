// Stand-in for the server command that collects a WeChat contact's customer data: the main window's
// RequestCustomerData (Forms/frmMain_CustomerInfo.cs) posts the contact's fields (seq, openid, column, value, province,
// city, name, sex, sessionid, source, and tagact/tagid with a tag action) to ServerURL
// "?opt=wxcmd&project=mixwx&code=mixwx2.visitors.trytocollectuserinfo". Each contact has one "customercard" row (the
// same openid and seq, and where the seq is 0, as the WeChat stand-in's contacts have, the same name): the first post
// adds it with the row's id as its customid (text, as the client's CRM cache keys it), a later one updates it; the
// posted column is set to the value in the row. The answer is the row, as data.visitor, in the envelope where a true
// "success" means refused (RequestCustomerData reads it so). Another command is refused.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handler of this file does (a number past the Op names of Routes.cs).</summary>
        public const Op CustomerCard = (Op)140;

        private void AddCustomerCardHandlers()
        {
            handlers.Add(CustomerCard, CustomerCardReply);
        }

        private Reply CustomerCardReply(Call c, string family)
        {
            Reply reply;
            if (c.Query.TryGetValue("code", out string code) && code == "mixwx2.visitors.trytocollectuserinfo")
            {
                JObject visitor;
                lock (sync)
                {
                    JObject card = ContactCard(family, c);
                    if (card == null)
                    {
                        long id = (long)Add(family, c.DataFields(), c.OperatorId)["id"];
                        card = RowsOf(family).First(r => (long)r["id"] == id);
                        card["customid"] = id.ToString();
                    }
                    else
                    {
                        // an empty value is not posted: it clears the column
                        card.Remove("value");
                        foreach (var f in c.DataFields())
                            card[f.Key] = Value(f.Value);
                        card["ticks"] = NextTicks();
                    }
                    string column = (string)card["column"];
                    if (!string.IsNullOrEmpty(column))
                        card[column] = card["value"] ?? "";
                    visitor = (JObject)card.DeepClone();
                }
                reply = Reply.Ok(new JObject { ["visitor"] = visitor });
            }
            else
                reply = Reply.Error("unknown-command");
            reply.Style = Style.Flag;
            return reply;
        }

        /// <summary>The kept card of the contact a post names: the same openid (the account) and seq, and where the seq
        /// is 0 (none in the contact's head image address), the same name.</summary>
        private JObject ContactCard(string family, Call c)
        {
            var posted = c.DataFields().ToDictionary(f => f.Key, f => Value(f.Value));
            bool Matches(JObject r, string k) => JToken.DeepEquals(r[k], posted.TryGetValue(k, out var v) ? v : null);
            bool noSeq = !posted.TryGetValue("seq", out var seq) || seq.ToString() == "0";
            return RowsOf(family).FirstOrDefault(r => Matches(r, "openid") && Matches(r, "seq") && (!noSeq || Matches(r, "name")));
        }
    }
}
