// Stand-in for the web server WCClient talks to: the answers of the work-order desk (order actions and comments
// posted to "?action=msghub"), of the leave-message view (its notes), of the CRM window (customers the page adds,
// edits and deletes, and the customer sync) and of the SCRM clue export, whose shapes the generic handlers don't
// give. The paths and acts that lead here are in Routes.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>What the handlers of this file do (numbers past the Op names of Routes.cs).</summary>
        public const Op OrderAction = (Op)100, LeaveNotes = (Op)101, CrmSync = (Op)102, CrmCustom = (Op)103, ClueList = (Op)104, ScrmUser = (Op)105;

        private void AddWorkOrderCrmHandlers()
        {
            handlers.Add(OrderAction, OrderActionReply);
            handlers.Add(LeaveNotes, LeaveNotesReply);
            handlers.Add(CrmSync, (c, f) => Reply.Ok(new JObject { ["CustomList"] = new JArray(Select("custom", c)), ["CustomTagList"] = new JArray() }));
            handlers.Add(CrmCustom, CrmCustomReply);
            handlers.Add(ClueList, ClueListReply);
            handlers.Add(ScrmUser, ScrmUserReply);
        }

        /// <summary>An action (the act) on a kept work order (orderid), or a comment on it (content): refused as
        /// {success: true, status} when no such order is kept; else the order, stamped with the act, and the comment,
        /// kept as a "workordermsg" row, answered as {success: false, updatemsg: {update, msg}}
        /// (JsWorkOrderDialogueObject.Requests.cs GetData/PostData).</summary>
        private Reply OrderActionReply(Call c, string family)
        {
            JObject order;
            lock (sync)
            {
                order = RowsOf("workorder").FirstOrDefault(r => Same(r["id"], c.Get("orderid")));
                if (order != null)
                {
                    if (c.Get("content") == null)
                        order["act"] = c.Act;
                    order["ticks"] = NextTicks();
                    order = (JObject)order.DeepClone();
                }
            }
            if (order == null)
                return new Reply { Style = ServerStandIn.Style.Raw, Data = new JObject { ["success"] = true, ["status"] = "not-exist" } };
            JObject msg = c.Get("content") == null ? null : Add("workordermsg", c.DataFields(), c.OperatorId);
            return new Reply
            {
                Style = ServerStandIn.Style.Raw,
                Data = new JObject { ["success"] = false, ["updatemsg"] = new JObject { ["update"] = order, ["msg"] = msg } }
            };
        }

        /// <summary>The notes of one leave message: the replies sent to it (family "send", senderid), in the shape
        /// JsLeaveMessageObject.RecordItem.cs LoadRecordItem reads. Its post key and answer keys are hidden-string tokens
        /// (Consts.POST_LEAVEMESSAGE_ID, PARAM_RESULT, PARAM_RECORDLIST): the tokens are what goes out.</summary>
        private Reply LeaveNotesReply(Call c, string family)
        {
            string id = c.Get("POST_LEAVEMESSAGE_ID");
            var notes = Rows("send").Where(r => Same(r["senderid"], id)).Select(r => new JObject
            {
                ["id"] = r["id"], ["messageid"] = r["senderid"], ["notes"] = r["content"] ?? "",
                ["operatorid"] = r["operatorid"] ?? 0, ["createtime"] = r["createtime"], ["ticks"] = r["ticks"]
            });
            return new Reply
            {
                Style = ServerStandIn.Style.Raw,
                Data = new JObject { ["PARAM_RESULT"] = false, ["PARAM_RECORDLIST"] = new JArray(notes) }
            };
        }

        /// <summary>The SCRM page's clue calls (JsSCrmObject.Submit.cs), posted with act "post" to
        /// "/?app=crm&amp;controller=user" and read as {success: false meaning done, msg, count}: a post with "pageindex"
        /// lists the kept clues (family "root", of the "operatorid" it names, if any); any other keeps the posted clue
        /// and answers it. A "post" call without app=crm is kept as the generic handler keeps it.</summary>
        private Reply ScrmUserReply(Call c, string family)
        {
            family = FindRoute(c.PathKey).Family;
            if (!string.Equals(c.Get("app"), "crm", StringComparison.OrdinalIgnoreCase))
                return handlers[Op.Add](c, family);
            JObject data;
            if (c.Get("pageindex") != null)
            {
                string owner = c.Get("operatorid");
                var clues = Rows(family).Where(r => owner == null || Same(r["operatorid"], owner)).ToList();
                data = new JObject { ["success"] = false, ["msg"] = new JArray(clues), ["count"] = clues.Count };
            }
            else
                data = new JObject { ["success"] = false, ["msg"] = Add(family, c.DataFields(), c.OperatorId) };
            return new Reply { Style = ServerStandIn.Style.Raw, Data = data };
        }

        /// <summary>The clues the SCRM page saved (family "root", posted to "/?app=crm&amp;controller=user"), as
        /// JsSCrmObject.Export.cs ExportClues reads them: {isSuccess: false, listMember, memCount}; an "owner" in the post
        /// lists only the clues of that operatorid.</summary>
        private Reply ClueListReply(Call c, string family)
        {
            string owner = c.Get("owner");
            var clues = Rows(family).Where(r => owner == null || Same(r["operatorid"], owner)).ToList();
            return new Reply
            {
                Style = ServerStandIn.Style.Raw,
                Data = new JObject { ["isSuccess"] = false, ["listMember"] = new JArray(clues), ["memCount"] = clues.Count }
            };
        }

        /// <summary>A customer the CRM page adds, edits or deletes (act add.../edit.../del...) through
        /// $app.WeChatHttpRequest(act, data), "data" being the customer as JSON: kept in family "custom" by customid,
        /// owned by the poster, a delete marking it isdel = 1, so that the next CRM sync brings the change.</summary>
        private Reply CrmCustomReply(Call c, string family)
        {
            var data = Value(c.Get("data") ?? "") as JObject;
            if (data == null)
                return Reply.Error("no-data");
            string act = c.Act.ToLowerInvariant();
            lock (sync)
            {
                var rows = RowsOf("custom");
                var row = rows.FirstOrDefault(r => Same(r["customid"], (string)data["customid"]));
                if (act.StartsWith("add"))
                {
                    if (row != null)
                        return Reply.Error("custom-exists");
                    long id = ++lastId;
                    rows.Add(row = new JObject { ["id"] = id, ["customid"] = "c" + id, ["owner"] = c.OperatorId, ["isdel"] = 0, ["createtime"] = DateTime.Now });
                }
                else if (row == null)
                    return Reply.Error("not-exist");
                foreach (var p in data.Properties())
                    row[p.Name] = p.Value.DeepClone();
                if (act.StartsWith("del"))
                    row["isdel"] = 1;
                row["updatetime"] = DateTime.Now;
                row["ticks"] = NextTicks();
                return Reply.Ok(row.DeepClone());
            }
        }
    }
}
