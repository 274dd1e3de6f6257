/*
 * Eleven handlers with the same signature each take a V8 execute event from the embedded Chromium
 * browser, read the first call argument as JSON text and parse it into a JObject. When an argument
 * exists and the parse gives a non-null object, the handler stores itself and the parsed object in
 * a state object of its own nested type. It then passes an Action bound to a method of that state
 * object to qWuSIir9r0aAXaMYnfO1, so the work done with the data lives in the state types, not
 * here. Three handlers (u6CmT9R64ja, MGEmT3XiuhT, BOimTJaLPA4) also require a value looked up in
 * the data to differ from the empty string. Every exception is caught and logged with its text,
 * and the other eight handlers follow the log with a second call to RgyQ2yr98i6OeZN3CfjM.
 */
namespace WCClient.Code.JSObjects
{
	public partial class JsWeChatProgramObject : global::Chromium.WebBrowser.JSObject
	{
		/// <summary>
		/// First of the three checked handlers: after parsing, it looks up the entry under key
		/// BhikcOrCOJyYwjLrBy6b(9410), passes it through AWMj7JrCYDUUXpgrA5pi and dispatches only
		/// when the result differs from the empty string. Its catch only logs and makes no second
		/// call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void u6CmT9R64ja(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brc state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brc);
			bool isDataNull = default(bool);
			bool isValueEmpty = default(bool);
			try
			{
				// A null or empty argument array falls straight through, with no dispatch and no
				// log. The && short-circuit matters, because reading Length on null would throw,
				// and so would index 0 of an empty array.
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					// Each call gets a new state object, so the data from one call is never shared
					// with the delegate built by another call.
					state = new JsWeChatProgramObject.brc();
					state.hdv = this;
					// Only element 0 is read and any further arguments are ignored. A null element
					// makes ToString throw. Text that is not JSON, or JSON that is an array or a
					// bare value, makes the parse or the cast to JObject throw. All of these land
					// in the catch below.
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					// The JSON literal null parses to a null JObject, and that case returns
					// quietly without any log entry, unlike a parse error.
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						// For example, if the looked-up entry resolves to "", the method stops
						// here silently. Any other value, such as "abc", goes on to dispatch.
						isValueEmpty = fnhh4YrCXAJQOJVPDiS2(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(state.data, BhikcOrCOJyYwjLrBy6b(9410))), "");
						if (!isValueEmpty)
						{
							// The Action is bound to the state's hdw method, so that method
							// reaches both this handler (through hdv) and the parsed data. The two
							// extra arguments are null.
							qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hdw), null, null);
						}
					}
				}
			}
			catch (global::System.Exception exception)
			{
				// The log entry joins the message from BhikcOrCOJyYwjLrBy6b(205910) with
				// exception.ToString(), which includes the exception type, message and stack
				// trace.
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205910), exception.ToString()));
			}
		}

		/// <summary>
		/// Uses the same parse-and-dispatch flow as u6CmT9R64ja but without the empty-value check,
		/// so any non-null object reaches bre.hea.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void NpemTEx8jcU(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.bre state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.bre);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.bre();
					state.hdz = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hea), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205984), exception.ToString()));
				// After logging, this handler also calls RgyQ2yr98i6OeZN3CfjM with a value taken
				// from aG4mTuub3dx and a value built from three parts, the middle one from
				// sxMbpnr95nQwgA8tofiu(). Every unchecked handler makes this same call, word for
				// word.
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Follows NpemTEx8jcU step for step, using state type brg and dispatching to hee. Failures
		/// are logged under message id 181618.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void GWOmTkVbTct(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brg state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brg);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.brg();
					state.hed = this;
					// A parse failure here never reaches the dispatch below, because the exception
					// jumps straight to the catch.
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hee), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(181618), exception.ToString()));
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Another unconditional handler, dispatching to bri.hei and logging failures under message
		/// id 206056.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RdlmT0i80kH(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.bri state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.bri);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.bri();
					state.heh = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hei), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206056), exception.ToString()));
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Dispatches every non-null object to brk.hem. On failure it logs under id 206134 and then
		/// makes the shared second call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void hSsmTQGi00A(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brk state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brk);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.brk();
					state.hel = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						// No field of the data is checked before dispatch, so an empty object {}
						// is passed on as well.
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hem), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206134), exception.ToString()));
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Unconditional handler for state type brm: the state's hep field holds this handler and
		/// heq is the method that receives the dispatch.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void iEomTqBsK2L(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brm state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brm);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.brm();
					state.hep = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.heq), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				// Logs under id 206212 and then makes the second call that is common to the
				// unchecked handlers.
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206212), exception.ToString()));
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Second checked handler: it uses the same key, conversion and empty-string test as
		/// u6CmT9R64ja, dispatches to bro.heu, and its catch only logs, under id 206284.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void MGEmT3XiuhT(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.bro state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.bro);
			bool isDataNull = default(bool);
			bool isValueEmpty = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.bro();
					state.het = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						isValueEmpty = fnhh4YrCXAJQOJVPDiS2(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(state.data, BhikcOrCOJyYwjLrBy6b(9410))), "");
						if (!isValueEmpty)
						{
							qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.heu), null, null);
						}
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206284), exception.ToString()));
			}
		}

		/// <summary>
		/// Unconditional handler that dispatches to brq.hey, with failures logged under id 206360.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void A9lmThwCm3n(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brq state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brq);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.brq();
					state.hex = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hey), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206360), exception.ToString()));
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Unconditional handler using state type brs. hfb holds this handler and hfc receives the
		/// dispatch. Failures log under id 206442.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void XTimTU76oxs(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brs state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brs);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.brs();
					state.hfb = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hfc), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206442), exception.ToString()));
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}

		/// <summary>
		/// Third checked handler, dispatching to bru.hfg. Its catch logs under id 206284, the same
		/// id as MGEmT3XiuhT, so failures from the two handlers produce the same message text ahead
		/// of the exception.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BOimTJaLPA4(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.bru state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.bru);
			bool isDataNull = default(bool);
			bool isValueEmpty = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.bru();
					state.hff = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						// As in the other checked handlers, the comparison uses the result of
						// AWMj7JrCYDUUXpgrA5pi, not the raw entry from the data.
						isValueEmpty = fnhh4YrCXAJQOJVPDiS2(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(state.data, BhikcOrCOJyYwjLrBy6b(9410))), "");
						if (!isValueEmpty)
						{
							qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hfg), null, null);
						}
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206284), exception.ToString()));
			}
		}

		/// <summary>
		/// Last unconditional handler, dispatching to brw.hfk, with failures logged under id
		/// 206518.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void rDTmT6RTmp5(object sender, global::Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
		{
			JsWeChatProgramObject.brw state = default(global::WCClient.Code.JSObjects.JsWeChatProgramObject.brw);
			bool isDataNull = default(bool);
			try
			{
				if (w6CqfArCF4rblm98kRL7(args) != null && 0 < ((System.Array)w6CqfArCF4rblm98kRL7(args)).Length)
				{
					state = new JsWeChatProgramObject.brw();
					state.hfj = this;
					state.data = global::Newtonsoft.Json.JsonConvert.DeserializeObject<global::Newtonsoft.Json.Linq.JObject>(((object[])w6CqfArCF4rblm98kRL7(args))[0].ToString());
					isDataNull = state.data == null;
					if (!isDataNull)
					{
						qWuSIir9r0aAXaMYnfO1(new global::System.Action(state.hfk), null, null);
					}
				}
			}
			catch (global::System.Exception exception)
			{
				ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(206518), exception.ToString()));
				// Like the other unchecked handlers, it makes the second call only after the log
				// entry is written, and only from the catch.
				RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
			}
		}
	}
}
