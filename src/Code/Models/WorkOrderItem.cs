/*
 * Holds one work order's data as a plain set of properties; the constructor is its only behaviour,
 * stamping the creation time and its tick count from one clock reading.
 */
using System;

namespace WCClient.Code.Models
{
	public class WorkOrderItem
	{
		public WorkOrderItem()
		{
			createtime = DateTime.Now;
			// Ticks is taken from createtime rather than from a second DateTime.Now call, so both
			// values match exactly on a new item.
			ticks = createtime.Ticks;
		}

		public DateTime createtime
		{
			get;
			set;
		}

		public long id
		{
			get;
			set;
		}

		public int state
		{
			get;
			set;
		}

		public int typeid
		{
			get;
			set;
		}

		public int creator
		{
			get;
			set;
		}

		public int allotoperatorid
		{
			get;
			set;
		}

		public int groupid
		{
			get;
			set;
		}

		public string cc
		{
			get;
			set;
		}

		public int channel
		{
			get;
			set;
		}

		/// <summary>
		/// Stays DateTime.MinValue until assigned, because the constructor sets only createtime and
		/// ticks.
		/// </summary>
		public DateTime deadline
		{
			get;
			set;
		}

		public DateTime handletime
		{
			get;
			set;
		}

		public int handler
		{
			get;
			set;
		}

		public string replys
		{
			get;
			set;
		}

		public int level
		{
			get;
			set;
		}

		public string content
		{
			get;
			set;
		}

		public int contenttype
		{
			get;
			set;
		}

		public int isdel
		{
			get;
			set;
		}

		/// <summary>
		/// Not linked to createtime; setting createtime later leaves this at the construction-time
		/// value.
		/// </summary>
		public long ticks
		{
			get;
			set;
		}

		public string visitorid
		{
			get;
			set;
		}

		public long sessionid
		{
			get;
			set;
		}

		public string title
		{
			get;
			set;
		}

		public int hide
		{
			get;
			set;
		}

		public string attachment
		{
			get;
			set;
		}
	}
}
