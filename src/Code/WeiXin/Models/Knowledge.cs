/*
 * Holds one question-and-answer entry as settable properties: type, keywords, sort position,
 * creation and last-edit details, a delflag integer, and three numeric span values, each paired
 * with an alternative answer.
 */
using System;

namespace WCClient.Code.WeiXin.Models
{
	public class Knowledge
	{
		public long id { get; set; }

		public string question { get; set; }

		public string answer { get; set; }

		public long typeid { get; set; }

		public string keywords { get; set; }

		public int seq { get; set; }

		public DateTime createtime { get; set; }

		public long lasteditticks { get; set; }

		public int delflag { get; set; }

		public int lasteditor { get; set; }

		public DateTime lastedittime { get; set; }

		public int span1 { get; set; }

		public string answer1 { get; set; }

		public int span2 { get; set; }

		public string answer2 { get; set; }

		public int span3 { get; set; }

		public string answer3 { get; set; }
	}
}
