/*
 * Each handler here receives a call from page script through a V8 execute event, turns the first
 * argument into a small per-call context object that holds the parsed data and a back-reference to
 * this object, and then starts that context's Run through the delegate's BeginInvoke. The callback
 * returns at once without waiting for Run to finish. Most handlers parse the argument as a JSON
 * object and skip the call when parsing yields null. InitMallList and InitChannelList also require
 * a non-empty "custom" value. LoadWeiShi instead splits a '$'-separated string into a url and a
 * media part and passes the url through GetWxProxy. Failures are logged with a numeric tag; the
 * Init and Show handlers except InitMallList and InitChannelList also show a localized error card,
 * while LoadWeiShi only logs.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using WCClientBase;
using WCClientBase.Code;

namespace WCClient.Code.JSObjects
{
	public partial class JsWeChatProgramObject : JSObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInitProgramList(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				// A null event or argument array, or a call with no arguments, falls through and
				// does nothing; no error is logged.
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					// The context carries owner so that Run, executing away from this callback,
					// can reach this object's members.
					JsWeChatProgramObject.InitProgramListContext g = new JsWeChatProgramObject.InitProgramListContext();
					g.owner = this;
					// The first argument's string form must be JSON text; text that is not valid
					// JSON throws and lands in the catch below, while text that parses to nothing
					// leaves data null.
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						// Fire-and-forget: EndInvoke is never called, so an exception thrown
						// inside Run does not reach this try/catch.
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206582)InitProgramList错误:" + ex.ToString());
				// Besides logging, the user sees a message card with the localized text for the
				// "ErrorTip" key in the current language.
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInitWeiShi(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.InitWeiShiContext g = new JsWeChatProgramObject.InitWeiShiContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206650)InitWeiShi错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInitShopList(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.InitShopListContext g = new JsWeChatProgramObject.InitShopListContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206718)InitShopList错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInitMallList(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.InitMallListContext g = new JsWeChatProgramObject.InitMallListContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data == null)
					{
						return;
					}
					// If the JSON has no "custom" key the indexer yields null and ToString throws,
					// which the catch only logs; an empty "custom" value returns quietly without
					// starting Run.
					if (g.data["custom"].ToString() == "")
					{
						return;
					}
					new Action(g.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				// Unlike the handlers above, this failure is only logged and no message card is
				// shown.
				LogHelper.Error("(205008)InitMallList错误:" + ex.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLoadWeiShi(object source, CfrV8HandlerExecuteEventArgs se)
		{
			// The array is declared outside the try.
			string[] array = null;
			try
			{
				JsWeChatProgramObject.LoadWeiShiContext g = new JsWeChatProgramObject.LoadWeiShiContext();
				g.owner = this;
				// There is no argument-count guard here: a null event or an empty argument list
				// throws on indexing and ends in the catch. For example "abc$def" splits into url
				// "abc" and media "def".
				array = ((se == null) ? null : se.Arguments)[0].ToString().Split(new char[] { '$' });
				g.url = array[0].ToString();
				// An argument without a '$' yields a one-element array, so this index throws and
				// the call is only logged; any parts after the second are ignored.
				g.media = array[1].ToString();
				// An empty url returns before the proxy rewrite, so Run is never started for it.
				if (string.IsNullOrEmpty(g.url))
				{
					return;
				}
				// Run only ever sees the url as rewritten by GetWxProxy, not the value the page
				// sent.
				g.url = JsWeChatProgramObject.GetWxProxy(g.url);
				new Action(g.Run).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206780)LoadWeiShi错误:" + ex.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnInitChannelList(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.InitChannelListContext g = new JsWeChatProgramObject.InitChannelListContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data == null)
					{
						return;
					}
					// Same gate as InitMallList: a missing "custom" key throws into the catch, and
					// an empty value silently skips Run.
					if (g.data["custom"].ToString() == "")
					{
						return;
					}
					new Action(g.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				// Only logged; no card is shown for this handler.
				LogHelper.Error("(206284)InitChannelList错误:" + ex.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowDraft(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				// ShowDraft and the Show handlers after it follow the InitProgramList pattern
				// exactly; only the context type and the log tag differ.
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.ShowDraftContext g = new JsWeChatProgramObject.ShowDraftContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						// Run receives the parsed object as it is; any field checks happen there,
						// not in this callback.
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(181618)ShowDraft错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowCoupon(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.ShowCouponContext g = new JsWeChatProgramObject.ShowCouponContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						// As in every handler here, errors raised later inside Run are not caught
						// by this block.
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206854)ShowCoupon错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowCardPack(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.ShowCardPackContext g = new JsWeChatProgramObject.ShowCardPackContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						// The callback returns before Run has done anything, so the page gets no
						// result value from this call.
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206920)ShowCardPack错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowPublicInfo(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.ShowPublicInfoContext g = new JsWeChatProgramObject.ShowPublicInfoContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						// Only the null check on the parsed object guards Run; an empty JSON
						// object still starts it.
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(206992)ShowPublicInfo错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowSticker(object source, CfrV8HandlerExecuteEventArgs se)
		{
			try
			{
				if (((se == null) ? null : se.Arguments) != null && ((se == null) ? null : se.Arguments).Length != 0)
				{
					JsWeChatProgramObject.ShowStickerContext g = new JsWeChatProgramObject.ShowStickerContext();
					g.owner = this;
					g.data = JsonConvert.DeserializeObject<JObject>(((se == null) ? null : se.Arguments)[0].ToString());
					if (g.data != null)
					{
						// A new context is built for each call, so overlapping calls do not share
						// data.
						new Action(g.Run).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("(207064)ShowSticker错误:" + ex.ToString());
				this.mainForm.MessageCard.Show(Language.GetText("ErrorTip", FrmMain.GetCurrentLanguage(), "Error"));
			}
		}
	}
}
