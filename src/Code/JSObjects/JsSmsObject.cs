/*
 * Bridges calls from browser-side JavaScript, arriving as V8 execute events, to the class's
 * Process methods. Each handler follows the same path: it takes the first call argument as JSON
 * text, parses it into a JObject, and passes that object to its matching Process method on a
 * thread-pool thread through BeginInvoke, so the V8 callback returns without waiting for the work.
 * Calls with no arguments, or with JSON that parses to null, are dropped without a message. Parse
 * failures are written to Debugger under a message fetched from StringTable. The save handler
 * first shows a modal save dialog on the calling thread.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StringTable = ResourceLookup.StringTable;

namespace WCClient.Code.JSObjects
{
	public partial class JsSMSObject : JSObject
	{
		/// <summary>
		/// Parses the first JavaScript argument and queues ProcessRequest1 with it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest1(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			// The log prefix is fetched before the try block, so an exception from this lookup is
			// not caught here.
			string message = StringTable.Get(136058);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					// A call with no arguments does nothing and returns no value to JavaScript.
					if (e.Arguments.Length != 0)
					{
						// Malformed JSON, or valid JSON that is not an object, such as an array,
						// makes Json.NET throw, which lands in the catch below. The literal text
						// null yields a null JObject instead.
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						// BeginInvoke runs the delegate on a thread-pool thread and EndInvoke is
						// never called. An exception thrown inside ProcessRequest1 is therefore
						// not caught by this try block and is not logged here.
						new Action(delegate
						{
							ProcessRequest1(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				// The exception's full text, including the stack trace, is appended after the
				// prefix.
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same flow as HandleRequest1, dispatching to ProcessRequest2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest2(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136128);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest2(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest3(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			// Uses the same StringTable key as HandleRequest2, so log entries from both handlers
			// share one prefix.
			string message = StringTable.Get(136128);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest3(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Unlike the other handlers, asks the user for a target file before any background work
		/// starts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleSaveFile(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136198);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						// The dialog is created and shown on the thread that raised the V8 event.
						SaveFileDialog sfd = new SaveFileDialog();
						sfd.Title = Lang.SaveFileTitle;
						// The filter text is built by appending a StringTable entry to the
						// localized filter description.
						sfd.Filter = Lang.FileFilterText + StringTable.Get(37374);
						// ShowDialog blocks until the user closes the dialog. Cancel or any result
						// other than OK ends the call, and no work is queued.
						bool isShow = sfd.ShowDialog() == DialogResult.OK;
						if (!isShow)
						{
							return;
						}
						// The dialog object itself is handed to ProcessSaveFile, which reads
						// whatever it needs from it on the background thread.
						new Action(delegate
						{
							ProcessSaveFile(data, sfd);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same parse-and-queue flow, dispatching to ProcessRequest4.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest4(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136270);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest4(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same parse-and-queue flow, dispatching to ProcessRequest5.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest5(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136340);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest5(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same parse-and-queue flow, dispatching to ProcessRequest6.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest6(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136408);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest6(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same parse-and-queue flow, dispatching to ProcessRequest7.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest7(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136482);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest7(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same parse-and-queue flow, dispatching to ProcessRequest8.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest8(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136546);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							ProcessRequest8(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				Debugger.AppendLine(message + value.ToString());
			}
		}

		/// <summary>
		/// Same parse-and-queue flow, dispatching to ProcessRequest9.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleRequest9(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string message = StringTable.Get(136608);
			try
			{
				if (e.Arguments != null)
				{
					JObject data = null;
					if (e.Arguments.Length != 0)
					{
						data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
						if (data == null)
						{
							return;
						}
						new Action(delegate
						{
							// The captured data object is the only state passed to the background
							// call.
							ProcessRequest9(data);
						}).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception value)
			{
				// Only errors from argument parsing and dispatch reach this point. Errors from
				// ProcessRequest9 itself occur later, on another thread.
				Debugger.AppendLine(message + value.ToString());
			}
		}
	}
}
