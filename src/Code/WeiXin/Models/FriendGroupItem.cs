/*
 * Pairs a group name with a list of WXUser entries, and both constructors start that list empty.
 */
using System.Collections.Generic;

namespace WCClient.Code.WeiXin.Models
{
	public class FriendGroupItem
	{
		public string GroupName;

		public List<WXUser> Items;

		public FriendGroupItem()
		{
			GroupName = string.Empty;
			Items = new List<WXUser>();
		}

		public FriendGroupItem(string gname)
		{
			GroupName = gname;
			Items = new List<WXUser>();
		}
	}
}
