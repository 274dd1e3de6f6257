/*
 * Groups WXUser entries under a name with a collapsed flag, and displays as the name plus a member
 * count.
 */
using System.Collections.Generic;

namespace WCClient.Code.WeiXin.Models
{
	public class ListGroupItem
	{
		public string GroupName;

		public bool Collapsed;

		public List<WXUser> Items;

		public ListGroupItem()
		{
			GroupName = string.Empty;
			// A group made without arguments starts collapsed.
			Collapsed = true;
			Items = new List<WXUser>();
		}

		public ListGroupItem(string gname, bool collapsed)
		{
			GroupName = gname;
			Collapsed = collapsed;
			Items = new List<WXUser>();
		}

		public override string ToString()
		{
			// For example, "Friends" holding 3 users gives "Friends [ 3 ]".
			return GroupName + " [ " + Items.Count + " ]";
		}
	}
}
