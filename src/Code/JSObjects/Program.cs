/*
 * Receives calls from JavaScript through Chromium V8 execute handlers, twelve of which the
 * constructor attaches. Most handlers parse their first argument as a JSON object. They store it,
 * with a back-reference to this instance, in a nested request object. That object's method is then
 * handed as an Action, with two null arguments, to one shared dispatch call. OnOpenPage,
 * OnDecodedText and OnDecodedValue act inline instead, and OnVisitorId reads its argument as a
 * plain string rather than JSON. Calls with no arguments are ignored. Most handlers catch
 * exceptions and pass the text, with a looked-up prefix, to one shared routine.
 */
using System;
using System.Runtime.CompilerServices;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
	public partial class JsMarketingObject : JSObject
	{
		/// <summary>
		/// Every string constant in this class is fetched through this helper by a numeric id,
		/// which it forwards unchanged to the lookup call.
		/// </summary>
		private static string laPTeYrTYjL8L2Xw3f9p(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
		/// <summary>
		/// Starts as a looked-up default in the constructor. GetAccountText may overwrite it, and
		/// after that the overwritten value stays for the life of the instance.
		/// </summary>
		private string accountText;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal JsMarketingObject(frmMarketing frmMarketing)
		{
			SrOmNJrTDvw2MnsrFjga();
			// The default text is set right after the first setup call and before this instance is
			// handed to the second one.
			this.accountText = (string)laPTeYrTYjL8L2Xw3f9p(132830);
			x88BJ4rTBOxF6fNdv5pO(this);
			// The stored form is needed later in OnMarketingRequest's catch block, so it must be
			// set before any handler can run.
			this.Q5Qm6EAk3SV = frmMarketing;
			// Each of these twelve lines pairs a string, looked up by id, with one handler method;
			// the resulting object is passed on together with the handler delegate.
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(132874)), new CfrV8HandlerExecuteEventHandler(Kr8mJPv9sRI));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(9312)), new CfrV8HandlerExecuteEventHandler(bPymJuLcDFF));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(132896)), new CfrV8HandlerExecuteEventHandler(udImJrkSoRy));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(126804)), new CfrV8HandlerExecuteEventHandler(OnVisitorId));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(132914)), new CfrV8HandlerExecuteEventHandler(OnEvaluate));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(114866)), new CfrV8HandlerExecuteEventHandler(OnOpenPage));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(32504)), new CfrV8HandlerExecuteEventHandler(OnDataRequest));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(120462)), new CfrV8HandlerExecuteEventHandler(OnDecodedValue));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(120488)), new CfrV8HandlerExecuteEventHandler(OnDecodedText));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(132942)), new CfrV8HandlerExecuteEventHandler(OnMarketingRequest));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(126828)), new CfrV8HandlerExecuteEventHandler(OnVisitorRequest));
			Kb4iV9rTQoHae0cI7poj(YtNYROrTjq6OKn59FBi0(this, laPTeYrTYjL8L2Xw3f9p(112348)), new CfrV8HandlerExecuteEventHandler(uMOmJgLjLB0));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAccountText()
		{
			// Only these two account ids swap in the alternate text; every other account returns
			// whatever the field already holds.
			if (Config.AccountID == 104586L || Config.AccountID == 105899L)
			{
				this.accountText = (string)laPTeYrTYjL8L2Xw3f9p(132966);
			}
			return this.accountText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMarketingRequest(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					JsMarketingObject.acw request = new JsMarketingObject.acw();
					request.eck = this;
					// DeserializeObject returns null for input such as the JSON literal null, so
					// the check below stops before any dispatch. Malformed JSON throws instead and
					// lands in the catch block.
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data == null)
					{
						return;
					}
					// The request object carries both the parsed data and this instance, so its
					// method has all it needs when the dispatcher calls it.
					pq9Yr9rTnUR8UC13iLCE(new Action(request.ecl), null, null);
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133020), ex.ToString()));
				// Only this handler does more than log on failure: it also passes a value taken
				// from the stored form together with a message built from two looked-up pieces and
				// one computed value.
				R02CWiro814hnCSgJaEd(XVCOP6rTfefk3TAZqa93(this.Q5Qm6EAk3SV), FcPMCorTz615IWYp55aE(laPTeYrTYjL8L2Xw3f9p(133082), ri6lC6rT6I5PuqxJXFqr(), laPTeYrTYjL8L2Xw3f9p(8526)));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnVisitorRequest(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					JsMarketingObject.acy request = new JsMarketingObject.acy();
					request.eco = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data == null)
					{
						return;
					}
					// The visitor id is read from the parsed object under the same key that
					// OnEvaluate uses, so both handlers expect the same field name.
					request.visitorid = (string)fbjrHProrwpCfYam7kEU(FAS655ro7qcoTtP6L9PC(request.data, laPTeYrTYjL8L2Xw3f9p(8602)));
					pq9Yr9rTnUR8UC13iLCE(new Action(request.ecp), null, null);
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133138), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDecodedText(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					// The argument goes through the same text transform that OnEvaluate applies to
					// its remark field.
					string text = (string)AZJs7broTP1iqMeDA2u4(e.Arguments[0].ToString());
					bhwQMUroMRf9xlJrIAkw(sr5cuoroosC4tr8YbYI6(), text);
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133208), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDecodedValue(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					string text = (string)AZJs7broTP1iqMeDA2u4(e.Arguments[0].ToString());
					// This is the same emptiness-style guard OnOpenPage uses on its url, so a
					// value that fails it is dropped without any action.
					if (!jA0EW8roVfHlPnOswhVT(text))
					{
						kfw6vUroa7m8e1LX1V1b(text);
					}
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133272), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDataRequest(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					JsMarketingObject.ada request = new JsMarketingObject.ada();
					request.ecs = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data == null)
					{
						return;
					}
					pq9Yr9rTnUR8UC13iLCE(new Action(request.ect), null, null);
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133336), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOpenPage(object o, CfrV8HandlerExecuteEventArgs e)
		{
			if (e.Arguments == null || e.Arguments.Length == 0)
			{
				return;
			}
			// Unlike the other JSON handlers, this parse sits outside the try block, so a
			// malformed argument is not caught here.
			JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			if (data == null)
			{
				return;
			}
			string url = (string)fbjrHProrwpCfYam7kEU(FAS655ro7qcoTtP6L9PC(data, laPTeYrTYjL8L2Xw3f9p(115048)));
			string extra = (string)fbjrHProrwpCfYam7kEU(FAS655ro7qcoTtP6L9PC(data, laPTeYrTYjL8L2Xw3f9p(360)));
			int type = h3OEy0roLP6ar4Unq4am(FAS655ro7qcoTtP6L9PC(data, laPTeYrTYjL8L2Xw3f9p(14830)));
			// With no url there is nothing to open, so the handler returns before building
			// anything.
			if (jA0EW8roVfHlPnOswhVT(url))
			{
				return;
			}
			try
			{
				// A url that matches either of the two looked-up strings, ignoring case, is used
				// as given. Any other url is treated as relative and expanded below.
				if (!N5npFnroRXKPo2IG1YeF(url, laPTeYrTYjL8L2Xw3f9p(26590), StringComparison.OrdinalIgnoreCase) && !N5npFnroRXKPo2IG1YeF(url, laPTeYrTYjL8L2Xw3f9p(10814), StringComparison.OrdinalIgnoreCase))
				{
					// The expanded url joins a base value, the given url, the extra value, and the
					// account, session and operator ids, with looked-up separators between them in
					// that fixed order.
					url = (string)J5JAuYro1CohxnX9lJSm(new string[]
					{
						(string)pugYF1roSLpSwJsid43a(),
						(string)laPTeYrTYjL8L2Xw3f9p(26610),
						url,
						(string)laPTeYrTYjL8L2Xw3f9p(26664),
						extra,
						(string)laPTeYrTYjL8L2Xw3f9p(26676),
						Config.AccountID.ToString(),
						(string)laPTeYrTYjL8L2Xw3f9p(26702),
						Config.SID.ToString(),
						(string)laPTeYrTYjL8L2Xw3f9p(18046),
						Config.OperatorID.ToString()
					});
				}
				// Both a url used as given and an expanded url end up in the same call that
				// OnDecodedValue uses.
				kfw6vUroa7m8e1LX1V1b(url);
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133396), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnEvaluate(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					JsMarketingObject.acj evaluation = new JsMarketingObject.acj();
					evaluation.ebn = this;
					evaluation.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (evaluation.data == null)
					{
						return;
					}
					// Four fields are read from one object, each with its own converter. The
					// remark also goes through the text transform used by OnDecodedText before the
					// evaluation object is dispatched.
					evaluation.visitorid = (string)fbjrHProrwpCfYam7kEU(FAS655ro7qcoTtP6L9PC(evaluation.data, laPTeYrTYjL8L2Xw3f9p(8602)));
					evaluation.sessionid = f4wFEBroI4RWIbwH7d5A(FAS655ro7qcoTtP6L9PC(evaluation.data, laPTeYrTYjL8L2Xw3f9p(8668)));
					evaluation.evaluateid = h3OEy0roLP6ar4Unq4am(FAS655ro7qcoTtP6L9PC(evaluation.data, laPTeYrTYjL8L2Xw3f9p(14500)));
					evaluation.evaluateremark = (string)AZJs7broTP1iqMeDA2u4(fbjrHProrwpCfYam7kEU(FAS655ro7qcoTtP6L9PC(evaluation.data, laPTeYrTYjL8L2Xw3f9p(14554))));
					pq9Yr9rTnUR8UC13iLCE(new Action(evaluation.ebo), null, null);
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133454), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnVisitorId(object o, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length > 0)
				{
					JsMarketingObject.acl visitor = new JsMarketingObject.acl();
					visitor.ebr = this;
					// The raw first argument is converted directly, with no JSON parse, and an id
					// that fails the guard below is never dispatched.
					visitor.visitorid = (string)fbjrHProrwpCfYam7kEU(e.Arguments[0]);
					if (jA0EW8roVfHlPnOswhVT(visitor.visitorid))
					{
						return;
					}
					pq9Yr9rTnUR8UC13iLCE(new Action(visitor.ebs), null, null);
				}
			}
			catch (Exception ex)
			{
				cw6xfnrTvH8Hi1DKd37m(iGYBvjrTXNIfNPqlYHH5(laPTeYrTYjL8L2Xw3f9p(133520), ex.ToString()));
			}
		}
	}
}
