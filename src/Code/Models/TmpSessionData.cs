/*
 * Bundles a session object with its message and track lists as one mutable container. The
 * properties store and return the references they are given, so a change made through an assigned
 * list is seen by every holder of that list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace WCClient.Code.Models
{
	public class TmpSessionData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private HSessionItem _session;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<TmpMessageItem> _msgs;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<TmpTrackItem> _tracks;

		public HSessionItem session
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _session;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_session = value;
			}
		}

		/// <summary>
		/// Both lists start as null, so a caller must assign a list before adding to msgs or
		/// tracks.
		/// </summary>
		public List<TmpMessageItem> msgs
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _msgs;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_msgs = value;
			}
		}

		public List<TmpTrackItem> tracks
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _tracks;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_tracks = value;
			}
		}
	}
}
