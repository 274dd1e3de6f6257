/*
 * Feeds the HTML page hosted in the main window. It loads the start page, pushes details of the
 * currently selected contact to the page's setData script, and prunes timed-out sessions from the
 * session cache, then tells the page's chat list which entries changed. Both data methods read the
 * selected id and its kind from AppGlobal and look data up in caches. They hand the final script
 * call to the UI thread with Invoke, and they catch and log exceptions instead of rethrowing them.
 */
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Controls;
using Microsoft.VisualBasic;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WCClient.Forms
{
	public partial class frmMain : Formium
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadMainPage()
		{
			// The address puts the application's startup folder between two table strings, so it
			// points inside the application's own folder.
			LoadUrl(string.Concat(LookupString(18936), Application.StartupPath, LookupString(7868)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SendSelectedContactDetails()
		{
			try
			{
                // The object starts with the selected id and its kind as an integer. Each branch
                // below adds its own detail and hands the object to setData, and a branch that
                // returns early sends nothing.
                JObject data = new JObject();
				data[(LookupString(26346))] = AppGlobal.CurrentSelected;
				data[(LookupString(26380))] = (int)AppGlobal.CurrentSelectedKind;
                
				if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.colleague)
				{
					OperatorItem item = OperatorCacheManager.GetCacheModel<OperatorItem>(string.Concat(LookupString(20234), WCClient.Code.AppGlobal.CurrentSelected), "");
					data[(LookupString(26406))] = ((item != null) ? JToken.FromObject(item) : null);

					// Invoke needs a live window handle, so nothing is sent while the form has no
					// handle yet or has been disposed.
					if (!IsHandleCreated || IsDisposed)
					{
						return;
					}
					Invoke((Action)delegate
					{
						this.CallJSRunMethod("setData", data);
					});
                }
				else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser)
				{
					WXUser wXUser = (WXUser)ChatManager.GetUser(AppGlobal.CurrentSelected);
					data[(LookupString(26406))] = ((wXUser != null) ? JToken.FromObject(wXUser) : null);
					Invoke((Action)delegate
					{
						this.CallJSRunMethod("setData", data);
					});
				}
				else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
				{
					// A friend selection holds a context key and a user name joined by '|'. If
					// either part is missing or not found, the detail goes out as null.
					string[] array = AppGlobal.CurrentSelected.Split('|');
					WXUser wXUser2 = null;
					if (array.Length > 1)
					{
						ChatContext chatContext = ChatManager.GetChatContext(array[0]);
						if (chatContext != null)
						{
							wXUser2 = (chatContext.GetFriend(array[1]) as WXUser);
						}
					}
					data[(LookupString(26406))] = ((wXUser2 != null) ? JToken.FromObject(wXUser2) : null);
					Invoke((Action)delegate
					{
						this.CallJSRunMethod("setData", data);
					});
				}
				else if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wchat)
				{
					string[] array2 = AppGlobal.CurrentSelected.Split('|');
					string key = array2[0];
					string userName = array2[1];
					ChatContext chatContext2 = ChatManager.GetChatContext(key);
					if (chatContext2 == null)
					{
                        return;
					}
					WXUser wXUser3 = chatContext2.GetFriend(userName) as WXUser;
					if (wXUser3 == null)
					{
						return;
					}
					data[(LookupString(26406))] = JToken.FromObject(wXUser3);
					data[(LookupString(26438))] = JToken.FromObject(chatContext2.me);
					List<WXMsg> list = wXUser3.GetMsgFromAll();
					ChatService chatService = ChatManager.GetService(key);
					if (chatService == null) return;
					List<WXMsg> list2 = new List<WXMsg>();
					if (list != null && list.Count > 0)
					{
						int num = 0;
						foreach (WXMsg wXMsg in list)
						{
                            // Messages with status 1 that are not yet flagged are marked in memory
                            // and counted. A count above zero leads to one call below that records
                            // the flag through the chat service for this account and contact.
                            if (wXMsg.Status == 1 && !wXMsg.IsExist)
							{
								wXMsg.IsExist = true;
								num++;
							}
							// Group messages are cloned before editing, so the cached message
							// keeps its raw content. The pattern's first capture becomes the
							// sender, the match is removed from the text, and the sender's display
							// name is looked up among the group members.
							if (wXMsg.FromUserName.StartsWith((string)LookupString(19544)) && wXUser3.GroupMembers.Count > 0)
							{
                                WXMsg obj = (WXMsg)wXMsg.Clone();
								Match match = Regex.Match(obj.content, (string)LookupString(19552), RegexOptions.IgnoreCase);
								if (match.Success)
								{
									obj.MsgSender = match.Groups[1].Value;
									obj.content = Regex.Replace(obj.content, (string)LookupString(19552), "", RegexOptions.IgnoreCase);
									obj.content = obj.content.Replace((string)LookupString(19630), (string)LookupString(19636));
								}
								if (!string.IsNullOrEmpty(obj.MsgSender))
								{
									WXUser member = (WXUser)wXUser3.GetMember(obj.MsgSender);
									if (member != null)
									{
										obj.SenderName = member.DisplayName;
									}
								}
                                list2.Add(obj);
							}
							else
							{
								list2.Add(wXMsg);
							}
						}
						if (num > 0)
						{
                            chatService.SetWXMsgExistFromids(chatContext2.me.UserName, wXUser3.UserName);
                        }
                    }
					// The list keeps the original message order, with edited clones in place of
					// group messages and the original objects otherwise.
					data[(LookupString(26472))] = JToken.FromObject(list2);
					Invoke((Action)delegate
					{
						this.CallJSRunMethod("setData", data);
					});
				}
				else
				{
					SessionItem currentsession = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat(LookupString(8102), WCClient.Code.AppGlobal.CurrentSelected, LookupString(382)), "");
					if (!IsHandleCreated || IsDisposed)
					{
						return;
					}
					// The CRM build and the work-order query (at most 50 orders for the visitor)
					// run inside the UI-thread call, before setData.
					Invoke((Action)delegate
					{
						BuildCrmData(currentsession.CrmID);
						data[(LookupString(26406))] = JToken.FromObject(currentsession);
						List<WorkOrderItem> workOrderListByVisitorID = new WorkOrderData().GetWorkOrderListByVisitorID(currentsession.visitorid, 50);
						data[(LookupString(26586))] = ((workOrderListByVisitorID != null) ? JToken.FromObject(workOrderListByVisitorID) : null);
						this.CallJSRunMethod("setData", data);
					});
                }
            }
            catch(Exception ex)
			{
				LogHelper.Log(LookupString(26484) + ex.ToString());
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupTimedOutSessions()
		{
			try
			{
				WCClient.Properties.Settings settings = WCClient.Properties.Settings.Default;
				// Cutoff in minutes: AccessTime when it is at least 15, otherwise 30. For example,
				// 10 gives 30 and 20 gives 20.
				int num = (settings.AccessTime >= 15) ? (settings.AccessTime) : (30);
				int num2 = WCClient.Code.SessionCacheManager.GetCacheCount<WCClient.Code.Models.SessionItem>("");
				// With more than 6000 cached sessions, cleanup runs with a fixed 30 minutes even
				// when automatic clearing is off. Otherwise it runs only when AutoClearSession is
				// 1.
				if (num2 > 6000)
				{
					num = 30;
				}
				else if (settings.AutoClearSession != 1)
				{
					return;
				}
				DateTime t = new DateTime(WCClient.Code.SynchData.ServerTicks);
				// Server ticks of zero give DateTime.MinValue, meaning no server time is known
				// yet, so nothing is removed.
				if (t == DateTime.MinValue)
				{
					return;
				}
				// The cutoff moment is server time minus the cutoff minutes; for example, 10:00
				// with 30 minutes gives 09:30. The returned strings identify the cleared sessions.
				List<string> value = WCClient.Code.SessionCacheManager.ClearTimeoutSessions(t.AddMinutes(-(double)num));
				if (value.Count == 0)
				{
					return;
				}
				if (!IsHandleCreated || IsDisposed)
				{
					return;
				}
				Invoke((Action)delegate
				{
					if (value.Count == 0)
					{
						return;
					}
					// The query matches the selected session by its cache key and, through an In
					// criterion, the cleared entries given as a JSON array. The resulting rows go
					// to the chat list section's checkChangeData.
					DataEXQueryWithoutCriteriaBuilder<SessionItem> value2 = new DataEXQueryWithoutCriteriaBuilder<SessionItem>().From();
					value2.AddCriteria(Criteria.EQ((string)LookupString(26196), ((string)LookupString(8102) + WCClient.Code.AppGlobal.CurrentSelected + (string)LookupString(382))));
					if (value.Count > 0)
					{
						value2.AddCriteria((string)LookupString(504));
						value2.AddCriteria(Criteria.In((string)LookupString(26834), JsonConvert.SerializeObject(value)));
					}
					JArray o = value2.ToJArray();
					CallJSSectionMethod("chatListSector", "checkChangeData", o);
				});
            }
			catch (System.Exception ex)
			{
				LogHelper.Log(LookupString(26816) + ex.ToString());
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int a)
        {
            // Returns the entry at index a in the shared string table, typed as object, so callers
            // cast or concatenate it.
            return StringResources.StringTable.GetString(a);
        }
    }
}
