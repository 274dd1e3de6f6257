/*
 * Holds a token string with a kind, a creation time and an expires_in value. Unlike the other
 * model classes, it has a constructor that fills in a fresh token and timestamp, and every
 * property can be overwritten afterwards.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace WCClient.Code.Models
{
	public class TokenItem
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _kind;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _token;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime _createtime;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long _expires_in;

		public int kind
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _kind;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_kind = value;
			}
		}

		public string token
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _token;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_token = value;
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

		public long expires_in
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _expires_in;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_expires_in = value;
			}
		}

		/// <summary>
		/// The constructor leaves kind unset, so it stays 0. createtime comes from DateTime.Now, so
		/// it is local time, not UTC.
		/// </summary>
		public TokenItem()
		{
			createtime = DateTime.Now;
			// Each new instance gets its own randomly generated GUID as the token text.
			token = Guid.NewGuid().ToString("");
			// This is a fixed default that callers may replace; no code here compares it with
			// createtime to decide when the token expires.
			expires_in = 7200000L;
		}
	}
}
