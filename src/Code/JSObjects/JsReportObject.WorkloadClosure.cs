/*
 * Builds a workload report for the time range held in gqd and pushes it to the page as JSON.
 * Operator and group filters are turned into a name condition for the workload query. Each
 * returned row is matched back to a cached operator by name, then enriched with session counts
 * and, for some status types, transfer-out data. Totals accumulate in one summary item whose rates
 * are worked out after the loop. The result goes to the page through refreshReport on the main
 * form's thread.
 */
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
	public partial class JsReportObject : JSObject
	{
		private sealed partial class bkg
		{
			/// <summary>
			/// Returns nothing: results reach the page only through refreshReport, and any failure
			/// is logged instead of rethrown.
			/// </summary>
			internal void gqe()
			{
				try
				{
					// An empty or 全部 status type is replaced by the saved statistics setting of
					// the current account and operator, and it stays unchanged when no setting
					// exists. The field itself is overwritten, so the check before the transfer
					// lookup and the "type" output both see the replaced value.
					string fstatustype = this.statustype;
					if (fstatustype == "" || fstatustype == "全部")
					{
						SettingItem setting = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
						if (setting != null)
						{
							this.statustype = setting.statisticstate;
						}
					}
					JObject jObject = new JObject();
					HOperatorLogData hOperatorLogData = new HOperatorLogData();
					string fcondition = string.Empty;
					// The same cached operator list resolves filter ids to names here and later
					// maps workload rows back to operator ids and groups.
					List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
					List<string> list = new List<string>();
					// firstchatoid is a comma-separated list of operator ids, and empty entries
					// are dropped, so "3,,7" gives 3 and 7. An id with no cached operator adds no
					// term.
					if (!string.IsNullOrEmpty(this.firstchatoid))
					{
						string[] array = this.firstchatoid.Split(new char[]
						{
							','
						}, StringSplitOptions.RemoveEmptyEntries);
						string[] array2 = array;
						for (int i = 0; i < array2.Length; i++)
						{
							string oid = array2[i];
							SimpleOperatorItem simpleOperatorItem = operators.FirstOrDefault((SimpleOperatorItem t) => t.operatorid == oid);
							if (simpleOperatorItem != null)
							{
								// Single quotes are doubled so a name such as O'Neil is written as
								// 'O''Neil' inside the literal.
								list.Add("operator.operatorname = '" + (simpleOperatorItem.operatorname ?? string.Empty).Replace("'", "''") + "'");
							}
						}
					}
					// Each group id expands to every cached operator in that group. An operator
					// listed by id and by group yields two identical OR terms.
					if (!string.IsNullOrEmpty(this.firstchatgid))
					{
						string[] array3 = this.firstchatgid.Split(new char[]
						{
							','
						}, StringSplitOptions.RemoveEmptyEntries);
						string[] array4 = array3;
						for (int i = 0; i < array4.Length; i++)
						{
							string gid = array4[i];
							List<SimpleOperatorItem> list2 = operators.FindAll((SimpleOperatorItem t) => t.groupid == gid);
							foreach (SimpleOperatorItem current in list2)
							{
								list.Add("operator.operatorname = '" + (current.operatorname ?? string.Empty).Replace("'", "''") + "'");
							}
						}
					}
					// Two names give "(operator.operatorname = 'a' or operator.operatorname =
					// 'b')". With no terms, fcondition stays empty and no name filter is passed.
					if (list.Count > 0)
					{
						fcondition = "(" + string.Join(" or ", list.ToArray()) + ")";
					}
					// list3 stays null when the query returns no rows, so "staffs" is sent as null
					// while "summary" is still sent with its default values.
					List<StatisticsServiceItem> list3 = null;
					StatisticsServiceItem statisticsServiceItem = new StatisticsServiceItem();
					List<StatisticsWorkloadItem> statistics = hOperatorLogData.GetWorkloadStatisticsList(this.gqd.starttime, this.gqd.endtime, fcondition);
					if (statistics != null && statistics.Count > 0)
					{
						list3 = new List<StatisticsServiceItem>();
						JArray jArray = new JArray();
						JArray jArray2 = new JArray();
						JArray jArray3 = new JArray();
						JArray jArray4 = new JArray();
						JArray jArray5 = new JArray();
						StatisticsServiceItem statisticsServiceItem2 = null;
						HSessionData hsessionData = new HSessionData();
						HMessageData hmessageData = new HMessageData();
						for (int j = 0; j < statistics.Count; j++)
						{
							statisticsServiceItem2 = new StatisticsServiceItem();
							// Only the first 20 rows feed the chart arrays, but every row is still
							// processed for the staff list and the summary.
							if (j < 20)
							{
								jArray.Add(statistics[j].operatorname);
								jArray2.Add(Convert.ToInt32(statistics[j].onlinespan));
								jArray3.Add(Convert.ToInt32(statistics[j].busyspan));
								jArray4.Add(Convert.ToInt32(statistics[j].hidespan));
								jArray5.Add(Convert.ToInt32(statistics[j].leavespan));
							}
							statisticsServiceItem2.operatorname = statistics[j].operatorname;
							statisticsServiceItem2.onlinespan = statistics[j].onlinespan;
							statisticsServiceItem2.busyspan = statistics[j].busyspan;
							statisticsServiceItem2.hidespan = statistics[j].hidespan;
							statisticsServiceItem2.leavespan = statistics[j].leavespan;
							statisticsServiceItem2.busyrate = statistics[j].busyrate;
							// A row's total is the sum of its four spans, for example 100 + 20 + 5
							// + 10 = 135.
							statisticsServiceItem2.sumspan = statistics[j].onlinespan + statistics[j].busyspan + statistics[j].leavespan + statistics[j].hidespan;
							statisticsServiceItem.onlinespan += statistics[j].onlinespan;
							statisticsServiceItem.busyspan += statistics[j].busyspan;
							statisticsServiceItem.hidespan += statistics[j].hidespan;
							statisticsServiceItem.leavespan += statistics[j].leavespan;
							statisticsServiceItem.sumspan += statistics[j].sumspan;
							// Rows are matched to operators by name. A row whose name has no
							// cached operator is left out of list3, yet its spans are already in
							// the summary and possibly in the chart arrays.
							SimpleOperatorItem operatorItem = operators.FirstOrDefault((SimpleOperatorItem t) => t.operatorname == statistics[j].operatorname);
							if (operatorItem != null)
							{
								string s = string.Empty;
								// accountmode picks the column that limits the session query: 1
								// uses operator id, 2 uses group id and 3 uses operator name. Any
								// other value leaves s empty, so no per-operator clause is added.
								if (this.gqd.accountmode == 1)
								{
									s = " and h.s_operatorid = '" + operatorItem.operatorid.ToString().Replace("'", "''") + "'";
								}
								else if (this.gqd.accountmode == 2)
								{
									s = " and h.s_groupid = '" + operatorItem.groupid.ToString().Replace("'", "''") + "' ";
								}
								else if (this.gqd.accountmode == 3)
								{
									s = " and h.s_operatorname = '" + (operatorItem.operatorname ?? string.Empty).Replace("'", "''") + "'";
								}
								statisticsServiceItem2.operatorid = operatorItem.operatorid;
								// Session counts and per-row rates are copied from this result.
								// Only the counts are added to the summary, because the summary
								// rates are recomputed after the loop.
								StatisticsServiceItem statisticsServiceItem3 = (StatisticsServiceItem)hsessionData.GetServicedItem(this.gqd.starttime, this.gqd.endtime, s, this.statustype);
								if (statisticsServiceItem3 != null)
								{
									statisticsServiceItem2.firstchat = statisticsServiceItem3.firstchat;
									statisticsServiceItem2.travelchat = statisticsServiceItem3.travelchat;
									statisticsServiceItem2.chatroom = statisticsServiceItem3.chatroom;
									statisticsServiceItem2.servicedsession = statisticsServiceItem3.servicedsession;
									statisticsServiceItem2.transfersession = statisticsServiceItem3.transfersession;
									statisticsServiceItem2.nothandlesession = statisticsServiceItem3.nothandlesession;
									statisticsServiceItem2.herffirstsession = statisticsServiceItem3.herffirstsession;
									statisticsServiceItem2.operatorfirstsession = statisticsServiceItem3.operatorfirstsession;
									statisticsServiceItem2.queueleavesession = statisticsServiceItem3.queueleavesession;
									statisticsServiceItem2.sessionnotchat = statisticsServiceItem3.sessionnotchat;
									statisticsServiceItem2.firstfivesession = statisticsServiceItem3.firstfivesession;
									statisticsServiceItem2.firstthirtysession = statisticsServiceItem3.firstthirtysession;
									statisticsServiceItem2.firstgreatthirtysession = statisticsServiceItem3.firstgreatthirtysession;
									statisticsServiceItem2.firstgreatsixtysession = statisticsServiceItem3.firstgreatsixtysession;
									statisticsServiceItem2.firstgreattwohundredsession = statisticsServiceItem3.firstgreattwohundredsession;
									statisticsServiceItem2.firstgreatthirtyrate = statisticsServiceItem3.firstgreatthirtyrate;
									statisticsServiceItem2.firstgreatsixtyrate = statisticsServiceItem3.firstgreatsixtyrate;
									statisticsServiceItem2.firstgreattwohundredrate = statisticsServiceItem3.firstgreattwohundredrate;
									statisticsServiceItem2.servicedsessionrate = statisticsServiceItem3.servicedsessionrate;
									statisticsServiceItem.firstchat += statisticsServiceItem3.firstchat;
									statisticsServiceItem.travelchat += statisticsServiceItem3.travelchat;
									statisticsServiceItem.chatroom += statisticsServiceItem3.chatroom;
									statisticsServiceItem.servicedsession += statisticsServiceItem3.servicedsession;
									statisticsServiceItem.transfersession += statisticsServiceItem3.transfersession;
									statisticsServiceItem.nothandlesession += statisticsServiceItem3.nothandlesession;
									statisticsServiceItem.herffirstsession += statisticsServiceItem3.herffirstsession;
									statisticsServiceItem.operatorfirstsession += statisticsServiceItem3.operatorfirstsession;
									statisticsServiceItem.queueleavesession += statisticsServiceItem3.queueleavesession;
									statisticsServiceItem.sessionnotchat += statisticsServiceItem3.sessionnotchat;
									statisticsServiceItem.firstfivesession += statisticsServiceItem3.firstfivesession;
									statisticsServiceItem.firstthirtysession += statisticsServiceItem3.firstthirtysession;
									statisticsServiceItem.firstgreatthirtysession += statisticsServiceItem3.firstgreatthirtysession;
									statisticsServiceItem.firstgreatsixtysession += statisticsServiceItem3.firstgreatsixtysession;
									statisticsServiceItem.firstgreattwohundredsession += statisticsServiceItem3.firstgreattwohundredsession;
								}
								// Transfer-out data is fetched only when the status type is empty,
								// 全部, or contains 转出.
								if ((this.statustype == "全部" || this.statustype == "") || this.statustype.IndexOf("转出") > -1)
								{
									StatisticsTransferItem statisticsTransferItem = (StatisticsTransferItem)hmessageData.GetTransferSessionData(this.gqd.starttime, this.gqd.endtime, operatorItem.operatorid);
									if (statisticsTransferItem != null)
									{
										statisticsServiceItem2.transferoutsession = statisticsTransferItem.transferoutsession;
										statisticsServiceItem2.transferoutrate = statisticsTransferItem.transferoutrate;
										statisticsServiceItem.transferoutsession += statisticsTransferItem.transferoutsession;
										statisticsServiceItem.transferoutrate += statisticsTransferItem.transferoutrate;
									}
								}
								list3.Add(statisticsServiceItem2);
							}
						}
						// busyrate is the share of time not spent online. For example, online 300,
						// busy 60, hidden 20 and leave 20 give 100 / 400 = 25.00%. A zero total
						// leaves busyrate unset.
						double num2 = statisticsServiceItem.onlinespan + statisticsServiceItem.busyspan + statisticsServiceItem.hidespan + statisticsServiceItem.leavespan;
						double num3 = statisticsServiceItem.busyspan + statisticsServiceItem.hidespan + statisticsServiceItem.leavespan;
						if (num2 > 0.0)
						{
							statisticsServiceItem.busyrate = ((double)num3 / num2 * 100.0).ToString("0.00") + "%";
						}
						// Each threshold rate divides by serviced sessions, so 3 of 40 gives
						// 7.50%. The checks keep the division away from zero and leave the rate
						// unset when the count is zero.
						if (statisticsServiceItem.firstgreatthirtysession > 0 && statisticsServiceItem.servicedsession > 0)
						{
							statisticsServiceItem.firstgreatthirtyrate = ((double)statisticsServiceItem.firstgreatthirtysession / (double)statisticsServiceItem.servicedsession * 100.0).ToString("0.00") + "%";
						}
						if (statisticsServiceItem.firstgreatsixtysession > 0 && statisticsServiceItem.servicedsession > 0)
						{
							statisticsServiceItem.firstgreatsixtyrate = ((double)statisticsServiceItem.firstgreatsixtysession / (double)statisticsServiceItem.servicedsession * 100.0).ToString("0.00") + "%";
						}
						if (statisticsServiceItem.firstgreattwohundredsession > 0 && statisticsServiceItem.servicedsession > 0)
						{
							statisticsServiceItem.firstgreattwohundredrate = ((double)statisticsServiceItem.firstgreattwohundredsession / (double)statisticsServiceItem.servicedsession * 100.0).ToString("0.00") + "%";
						}
						if (statisticsServiceItem.servicedsession > 0)
						{
							// The serviced rate counts first chats, travel chats and transfers
							// against serviced sessions, so (20 + 5 + 5) / 40 gives 75.00%.
							statisticsServiceItem.servicedsessionrate = ((double)(statisticsServiceItem.firstchat + statisticsServiceItem.travelchat + statisticsServiceItem.transfersession) / (double)statisticsServiceItem.servicedsession * 100.0).ToString("0.00") + "%";
						}
						// The chart arrays are added only when rows exist, so an empty result
						// carries no chart keys at all.
						jObject.Add("operators", jArray);
						jObject.Add("onlinespan", jArray2);
						jObject.Add("busyspan", jArray3);
						jObject.Add("hidespan", jArray4);
						jObject.Add("leavespan", jArray5);
					}
					jObject.Add("type", this.statustype);
					jObject.Add("staffs", (list3 == null) ? null : list3.Serialize());
					jObject.Add("summary", statisticsServiceItem.Serialize());
					// Invoke runs the callback on the main form's UI thread and waits for it to
					// finish. When the form is missing or disposed, the report is dropped without
					// notice.
					if (this.gqd.mainform != null && !this.gqd.mainform.IsDisposed)
					{
						this.gqd.mainform.Invoke(new Action(delegate
						{
							this.gqd.ExecuteJavaScriptResponse("refreshReport", jObject);
						}));
					}
				}
				catch (Exception ex)
				{
					// The page gets no response on failure and only the log records the exception.
					LogHelper.Error("JsReportObject.GetStatistics:" + ex.ToString());
				}
			}
		}
	}
}
