/*
 * Holds one track record as a plain mutable object: a long session id, an id string, a creation
 * time, three page strings, an int flag and a tick count. Each property stores and returns its
 * backing field unchanged, with no validation. TmpSessionData keeps instances in its tracks list,
 * but nothing here checks that their sessionid matches the one on the messages beside them.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace WCClient.Code.Models
{
	public class TmpTrackItem
	{
		/// <summary>
		/// The backing fields are hidden from debugger windows by DebuggerBrowsable Never; the
		/// properties show the same values.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _sessionid;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _trackid;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime _createtime;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _pagerefer;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _pagetitle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _pageurl;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _isdel;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _ticks;

		public long sessionid
		{
			// The accessors are marked NoInlining, so each get and set stays a separate method
			// call while still only reading or writing its field.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _sessionid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_sessionid = value;
			}
		}

		public string trackid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _trackid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_trackid = value;
			}
		}

		public DateTime createtime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _createtime;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_createtime = value;
			}
		}

		public string pagerefer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _pagerefer;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_pagerefer = value;
			}
		}

		public string pagetitle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _pagetitle;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_pagetitle = value;
			}
		}

		public string pageurl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _pageurl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_pageurl = value;
			}
		}

		/// <summary>
		/// This is an int rather than a bool, so any integer is stored as given and no range is
		/// checked.
		/// </summary>
		public int isdel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _isdel;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_isdel = value;
			}
		}

		/// <summary>
		/// This is set independently of createtime; nothing here derives one from the other, so
		/// both must be assigned when both are used.
		/// </summary>
		public long ticks
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ticks;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ticks = value;
			}
		}
	}
}
