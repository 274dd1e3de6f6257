/*
 * Holds one message record as a plain mutable object: each private field sits behind a public
 * get/set property that stores and returns the value unchanged, with no validation, conversion or
 * change notification. The one derived member, clientmsgid, reads msgid instead of a field of its
 * own. TmpSessionData keeps instances in its msgs list next to a session and its track items. No
 * call order is required, and any property can be set at any time.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace WCClient.Code.Models
{
	/// <summary>
	/// No constructor or initializer sets anything, so a new instance starts with every string
	/// null, every number zero and createtime at default(DateTime); callers must fill in what they
	/// need.
	/// </summary>
	public class TmpMessageItem
	{
		/// <summary>
		/// Each backing field is marked DebuggerBrowsable Never, so debugger windows show only the
		/// public properties rather than every value twice.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _msgid;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _sessionid;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _content;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _msgtype;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _contenttype;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime _createtime;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _other;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _sender;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _sendername;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _receiver;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _receivername;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _isdel;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _ticks;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _logtype;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _appdata;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _visitorid;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _interrupt;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _clientdata;

		public string msgid
		{
			// Every accessor here is marked NoInlining, so the JIT keeps each get and set as a
			// real method call; the behaviour is still a plain field read or write.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _msgid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_msgid = value;
			}
		}

		/// <summary>
		/// There is no field and no setter: the getter calls msgid, so it always returns the same
		/// string as msgid, including null before msgid is set. The only way to change it is to
		/// assign msgid.
		/// </summary>
		public string clientmsgid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return msgid;
			}
		}

		public long sessionid
		{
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

		public string content
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _content;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_content = value;
			}
		}

		public int msgtype
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _msgtype;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_msgtype = value;
			}
		}

		public int contenttype
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _contenttype;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_contenttype = value;
			}
		}

		/// <summary>
		/// Until it is assigned this is DateTime.MinValue with Kind Unspecified; the setter keeps
		/// whatever Kind the caller passes in.
		/// </summary>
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

		public string other
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _other;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_other = value;
			}
		}

		public string sender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _sender;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_sender = value;
			}
		}

		public string sendername
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _sendername;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_sendername = value;
			}
		}

		public string receiver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _receiver;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_receiver = value;
			}
		}

		public string receivername
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _receivername;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_receivername = value;
			}
		}

		/// <summary>
		/// This is stored as an int rather than a bool, so values other than 0 and 1 are kept as
		/// given and no range is enforced.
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
		/// This is stored separately from createtime; nothing in this class derives one from the
		/// other or keeps them in step, so a caller that changes one must update the other itself.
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

		public int logtype
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _logtype;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_logtype = value;
			}
		}

		public string appdata
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _appdata;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_appdata = value;
			}
		}

		public string visitorid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _visitorid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_visitorid = value;
			}
		}

		public int interrupt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _interrupt;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_interrupt = value;
			}
		}

		public string clientdata
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _clientdata;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_clientdata = value;
			}
		}
	}
}
