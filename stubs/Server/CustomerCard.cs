// Stand-in for the server command that collects a WeChat contact's customer data: the main window's
// RequestCustomerData (Forms/frmMain_CustomerInfo.cs) posts the contact's fields (seq, openid, column, value, province,
// city, name, sex, sessionid, source, and tagact/tagid with a tag action) to ServerURL
// "?opt=wxcmd&project=mixwx&code=mixwx2.visitors.trytocollectuserinfo". Each post is kept as a "customercard" row;
// the answer is that record with the posted column set to the value, as data.visitor, in the envelope where a true
// "success" means refused (RequestCustomerData reads it so). Another command is refused.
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
                JObject visitor = Add(family, c.DataFields(), c.OperatorId);
                string column = (string)visitor["column"];
                if (!string.IsNullOrEmpty(column))
                    visitor[column] = visitor["value"];
                reply = Reply.Ok(new JObject { ["visitor"] = visitor });
            }
            else
                reply = Reply.Error("unknown-command");
            reply.Style = Style.Flag;
            return reply;
        }
    }
}
