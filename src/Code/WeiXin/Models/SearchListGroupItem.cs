/*
 * Carries only a group name, which ToString returns unchanged; the parameterless constructor
 * leaves it empty.
 */
namespace WCClient.Code.WeiXin.Models
{
	public class SearchListGroupItem
	{
		public string GroupName;

		public SearchListGroupItem()
		{
			GroupName = string.Empty;
		}

		public SearchListGroupItem(string gname)
		{
			GroupName = gname;
		}

		public override string ToString()
		{
			return GroupName;
		}
	}
}
