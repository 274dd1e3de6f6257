using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
	public partial class JsWorkOrderDialogueObject : JSObject
	{
		private sealed partial class bun
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void hkt()
			{
				try
				{
					SessionMsgState state = new SessionMsgState();
					state.owner = this;
					string url = string.Concat(new string[]
					{
						Config.ServerURL,
						"",
						Config.AccountID.ToString(),
						"",
						DateTime.Now.Ticks.ToString()
					});
					string text = RequestCommon.HttpGetData(url, "getsessionmsg", new Dictionary<string, string>
					{
						{
							"orderid",
							this.orderid.ToString()
						},
						{
							"typeid",
							this.typeid.ToString()
						}
					});
					state.success = false;
					JObject jobject = null;
					string message = string.Empty;
					state.updatemsg = null;
					if (string.Compare("vcode", text) != 0)
					{
						jobject = JsonConvert.DeserializeObject(text) as JObject;
						if (CheckData.Check_Bool(jobject["c"]))
						{
							message = (string)CheckData.Check_String(jobject["msg"]);
						}
						else
						{
							state.updatemsg = JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(jobject["d"].ToString());
							state.success = (state.updatemsg != null);
							if (state.success)
							{
								this.hks.HFGmL3CiVvw.AddWorkOrderItem(state.updatemsg.update);
								this.hks.vbLmLqCSSf0.UpdateToList(state.updatemsg.update);
							}
						}
					}
					bool flag = this.hks.vbLmLqCSSf0.IsHandleCreated && !this.hks.vbLmLqCSSf0.IsDisposed;
					if (flag)
					{
						this.hks.vbLmLqCSSf0.BeginInvoke(new Action(state.ReportToPage));
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log("[frmWorkOrder-JsWorkOrderDialogueObjectshow_WorkOrderSessionWindow_Callback]" + ex.ToString());
				}
			}
		}

		private sealed class SessionMsgState
		{
			public bool success;

			public WorkOrderUpdateMsg updatemsg;

			public JsWorkOrderDialogueObject.bun owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ReportToPage()
			{
				if (this.success)
				{
					this.owner.hks.vbLmLqCSSf0.Chromium.Browser.GetFrame("main").ExecuteJavaScript("" + JsonConvert.SerializeObject(this.updatemsg, Formatting.None, new JsonConverter[]
					{
						Consts.DateTimeConverter
					}) + "");
					this.owner.hks.vbLmLqCSSf0.Chromium.ExecuteJavascript("" + x7qUYZaryjMMxiefFQ.PrIuH9NwCiILjvaUay.oAUMznKMXV() + "");
				}
				else
				{
					this.owner.hks.vbLmLqCSSf0.Chromium.ExecuteJavascript("" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "");
				}
			}
		}
	}
}
