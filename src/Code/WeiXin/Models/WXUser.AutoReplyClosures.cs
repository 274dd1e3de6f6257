/*
 * Moderates a group chat for one incoming message. It checks that the group is enabled in the
 * defender config and works out who sent the message. Admin removal commands come first, then the
 * whitelist and blacklist, then keyword hits that lead to removal through
 * ChatService.DelRoomMember. Keyword hit counts are kept in crq._defenderKeywords, which persists
 * between calls.
 */
using System;
using System.Text.RegularExpressions;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin.Models
{
	public partial class WXUser
	{
		private sealed partial class jc
		{
			/// <summary>
			/// Each failed check returns early, and each call removes at most one member.
			/// </summary>
			internal void crr()
			{
				if (crq.GroupMembers.Count == 0)
				{
					return;
				}
				var groups = Config.DefenderGroups.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				// An entry only matches if it is exactly the own Uin, then the separator string,
				// then crq.ShowName.
				if (groups.Length == 0 || Array.IndexOf(groups, context.me.Uin + GetString(646) + crq.ShowName) == -1)
				{
					return;
				}
				var text = string.Empty;
				var senderName = string.Empty;
				// For Kind 1 messages, the pattern's first group gives the sender, and the matched
				// text is stripped from the content. Any other kind is treated as sent by the own
				// account.
				if (msg.Kind == 1)
				{
					var match = Regex.Match(msg.Content, GetString(21962), RegexOptions.IgnoreCase);
					if (match.Success)
					{
						senderName = match.Groups[1].Value;
						text = Regex.Replace(msg.Content, GetString(21962), "", RegexOptions.IgnoreCase);
						text = text.Replace(GetString(22040), GetString(22046));
					}
				}
				else
				{
					text = msg.Content;
					senderName = context.me.UserName;
				}
				if (string.IsNullOrEmpty(senderName))
				{
					return;
				}
				var isSelf = string.Compare(context.me.UserName, senderName) == 0;
				var member = crq.GetGroupMember(senderName);
				if (member == null)
				{
					return;
				}
				var contact = context.GetContactInAll(senderName) as WXUser;
				var targetName = string.Empty;
				var isAdmin = false;
				var admins = Config.DefenderAdmins.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				if (admins.Length != 0)
				{
					// A member counts as an admin if either their group nickname or their contact
					// nickname is listed. The whitelist and blacklist checks below use the same
					// rule.
					isAdmin = Array.IndexOf(admins, member.NickName) > -1 || (contact != null && Array.IndexOf(admins, contact.NickName) > -1);
				}
				var chatService = (ChatService)GlobalService.GetService(crq.Owner);
				if (isAdmin || isSelf)
				{
					// Admins and the own account are never filtered. Their only effect is a
					// command: the prefix followed by a target nickname, with whitespace trimmed.
					if (!text.StartsWith(GetString(388966)))
					{
						return;
					}
					targetName = text.Replace(GetString(388966), "").Trim();
					var target = crq.GetGroupMemberByNickName(targetName);
					if (target != null)
					{
						chatService.DelRoomMember(target.UserName, room);
					}
					return;
				}
				if (isSelf)
				{
					return;
				}
				var whiteList = Config.DefenderWhiteList.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				if (whiteList.Length != 0 && (Array.IndexOf(whiteList, member.NickName) > -1 || (contact != null && Array.IndexOf(whiteList, contact.NickName) > -1)))
				{
					return;
				}
				var blackList = Config.DefenderBlackList.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				if (blackList.Length != 0 && (Array.IndexOf(blackList, member.NickName) > -1 || (contact != null && Array.IndexOf(blackList, contact.NickName) > -1)))
				{
					// The member is looked up by group nickname first. If that fails, it tries the
					// contact nickname, but only when that name differs.
					var blackMember = crq.GetGroupMemberByNickName(member.NickName);
					if (blackMember == null && contact != null && string.Compare(member.NickName, contact.NickName) != 0)
					{
						blackMember = crq.GetGroupMemberByNickName(contact.NickName);
					}
					if (blackMember != null)
					{
						chatService.DelRoomMember(blackMember.UserName, room);
					}
					return;
				}
				if (string.IsNullOrEmpty(text))
				{
					return;
				}
				var keywords = Config.DefenderKeywords.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				if (keywords.Length == 0)
				{
					return;
				}
				foreach (var keyword in keywords)
				{
					// The key joins the member's UserName with the keyword, so each member has a
					// separate counter for each keyword.
					var key = member.UserName + keyword;
					if (text.IndexOf(keyword) <= -1)
					{
						continue;
					}
					DefenderKeyword defender;
					if (crq._defenderKeywords.ContainsKey(key))
					{
						defender = crq._defenderKeywords[key];
					}
					else
					{
						defender = new DefenderKeyword();
						defender.lasttime = DateTime.Now;
						defender.count = 0;
						crq._defenderKeywords.Add(key, defender);
					}
					defender.count++;
					// Example: with a span of 10 and a limit of 3 times, the third hit within 10
					// minutes of lasttime removes the member. A hit after the window resets the
					// count to 0, and that hit is not counted. A span of 0 or less counts hits
					// with no time limit.
					if (Config.DefenderKeywordsSpan > 0)
					{
						if (defender.lasttime.AddMinutes(Config.DefenderKeywordsSpan) > DateTime.Now)
						{
							if (defender.count >= Config.DefenderKeywordsTimes)
							{
								chatService.DelRoomMember(member.UserName, room);
								// The counter is dropped after a removal, so a member who rejoins
								// starts from zero.
								crq._defenderKeywords.Remove(key);
								return;
							}
						}
						else
						{
							defender.count = 0;
							defender.lasttime = DateTime.Now;
						}
					}
					else if (defender.count >= Config.DefenderKeywordsTimes)
					{
						chatService.DelRoomMember(member.UserName, room);
						crq._defenderKeywords.Remove(key);
						return;
					}
				}
			}

			private static string GetString(int id)
			{
				return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
			}
		}

		private sealed partial class jd
		{
			public WXUser crs;

			public WXMsg msg;

			public ChatContext context;
		}
	}
}
