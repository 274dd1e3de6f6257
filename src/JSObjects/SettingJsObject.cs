/*
 * Exposes named functions to script running in a Chromium browser and routes each call to a
 * handler on this object. The constructor registers every function and its handler. The handlers
 * shown parse the first script argument as a JSON object. Each stores that object, with a back
 * reference to this instance, in a new helper object for that one call. Each then runs the
 * helper's work method on the thread pool through Action.BeginInvoke. OnSelectPicture also runs a
 * file dialog and a size check before it hands the work off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.JsObjects
{
	internal partial class SettingJsObject : JSObject
	{
		/// <summary>
		/// Returns the string kept under a numeric id by passing the id to I39m704EPVs; every
		/// function name and error prefix in this class comes from it.
		/// </summary>
		private static string PVBs0A2TceUH1ccvY3nn(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
		/// <summary>
		/// The frmSetting given to the constructor, held as object; OnSelectPicture passes it to
		/// ruqLuE2TvMprcSJdwtrs when it reports a file that is too large.
		/// </summary>
		private object settingForm;

		private object dataA;

		private object dataB;

		private object dataC;

		private object dataD;

		private List<ReplyRuleItem> replyRules = null;

		/// <summary>
		/// Each AddFunction call registers a script function named by a looked-up id and attaches a
		/// handler to its Execute event. The same handler pattern repeats for each one.
		/// </summary>
		public SettingJsObject(frmSetting a)
		{
			AddFunction(PVBs0A2TceUH1ccvY3nn(152108)).Execute += new CfrV8HandlerExecuteEventHandler(S6sRytIry21);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152006)).Execute += new CfrV8HandlerExecuteEventHandler(O15RyJMZaK6);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152314)).Execute += new CfrV8HandlerExecuteEventHandler(OnSelectPicture);
			AddFunction(PVBs0A2TceUH1ccvY3nn(151954)).Execute += new CfrV8HandlerExecuteEventHandler(CdwRy5xx26N);
			AddFunction(PVBs0A2TceUH1ccvY3nn(151870)).Execute += new CfrV8HandlerExecuteEventHandler(pcHRysZs37U);
			AddFunction(PVBs0A2TceUH1ccvY3nn(135794)).Execute += new CfrV8HandlerExecuteEventHandler(mCRRyeYHY6H);
			AddFunction(PVBs0A2TceUH1ccvY3nn(151900)).Execute += new CfrV8HandlerExecuteEventHandler(yPORy7expRe);
			AddFunction(PVBs0A2TceUH1ccvY3nn(135782)).Execute += new CfrV8HandlerExecuteEventHandler(aapRydSoIB8);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152216)).Execute += new CfrV8HandlerExecuteEventHandler(OnRequest5);
			AddFunction(PVBs0A2TceUH1ccvY3nn(111798)).Execute += new CfrV8HandlerExecuteEventHandler(FDeRyKFti63);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152174)).Execute += new CfrV8HandlerExecuteEventHandler(OnRequest6);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152066)).Execute += new CfrV8HandlerExecuteEventHandler(AEXRyYZRJ4w);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152336)).Execute += new CfrV8HandlerExecuteEventHandler(OnRequest2);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152040)).Execute += new CfrV8HandlerExecuteEventHandler(OnRequest1);
			AddFunction(PVBs0A2TceUH1ccvY3nn(151838)).Execute += new CfrV8HandlerExecuteEventHandler(tRFRyCnLJRH);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152250)).Execute += new CfrV8HandlerExecuteEventHandler(OnRequest4);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152284)).Execute += new CfrV8HandlerExecuteEventHandler(OnRequest3);
			AddFunction(PVBs0A2TceUH1ccvY3nn(152140)).Execute += new CfrV8HandlerExecuteEventHandler(N6cRyQt050u);
			AddFunction(PVBs0A2TceUH1ccvY3nn(151934)).Execute += new CfrV8HandlerExecuteEventHandler(YN3RyitqvjI);
			AddFunction(PVBs0A2TceUH1ccvY3nn(151980)).Execute += new CfrV8HandlerExecuteEventHandler(Fc1Ry1PoGiH);
			settingForm = a;
			dataA = null;
			dataB = null;
			dataC = null;
			dataD = null;
		}

		private void OnRequest1(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				// With no arguments the call does nothing and nothing is reported.
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					any request = new any();
					request.ewi = this;
					// The argument's text must be a JSON object. Invalid text or a JSON array
					// throws and is caught below. The text "null" gives a null result, which is
					// skipped.
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data != null)
					{
						// BeginInvoke returns at once, so the script call does not wait for ewj.
						// An exception inside ewj does not reach this catch, because EndInvoke is
						// never called.
						new Action(request.ewj).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				// Reports parse and setup failures by joining a looked-up prefix with the full
				// exception text.
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(152368), ex.ToString()));
			}
		}

		private void OnRequest2(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					aoa request = new aoa();
					request.ewm = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data != null)
					{
						// Same hand-off as OnRequest1, except the helper is aoa and its work
						// method is ewn.
						new Action(request.ewn).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(152436), ex.ToString()));
			}
		}

		private void OnSelectPicture(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					aoc request = new aoc();
					request.ewq = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					// A JSON "null" argument gives no dialog.
					if (request.data == null)
					{
						return;
					}
					// Stops before the dialog when the check on the value under a looked-up key
					// returns true.
					if (lVT08o2T1eSeYu68QVxE(p5kZ0f2TQwcrKMGZNTl8(request.data[PVBs0A2TceUH1ccvY3nn(9312)])))
					{
						return;
					}
					// The dialog is stored on the helper so that ewr, running later on another
					// thread, can still reach it.
					request.ofd = new OpenFileDialog();
					z3YtSP2TKmg0Cr4hpGNr(request.ofd, F1HSv82T9LPDIxvTOEM2());
					// ShowDialog blocks this handler until the user closes the dialog. Cancelling
					// leaves everything unchanged.
					if (request.ofd.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					request.filename = request.ofd.FileName;
					FileInfo fileInfo = new FileInfo(request.filename);
					// FileInfo.Length is in bytes. For example, with a limit of 1,048,576, a
					// 1,048,577-byte file is rejected and a file of exactly 1,048,576 bytes is
					// accepted. If the file has vanished, Length throws and the catch handles it.
					if (fileInfo.Length > Config.Pic_Size_Max)
					{
						// Builds the message from two looked-up strings around
						// Fdvwpi2TL9jd5Gfa9yYc's result and shows it through the settings form. No
						// work is started.
						hTotIe2TqNft7Q85odw5(ruqLuE2TvMprcSJdwtrs(settingForm), RZLVpw2TaoohbRPkKZbC(PVBs0A2TceUH1ccvY3nn(42766), Fdvwpi2TL9jd5Gfa9yYc(), PVBs0A2TceUH1ccvY3nn(8428)));
						return;
					}
					// Only a file that passes the size check reaches ewr, with filename already
					// set.
					new Action(request.ewr).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(144732), ex.ToString()));
			}
		}

		private void OnRequest3(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					aof request = new aof();
					request.ewv = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data != null)
					{
						// Helper aof with work method eww; same validation and async hand-off as
						// the other request handlers.
						new Action(request.eww).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(152510), ex.ToString()));
			}
		}

		private void OnRequest4(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					aog request = new aog();
					request.ewx = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data != null)
					{
						// Helper aog with work method ewy; runs without waiting, like the others.
						new Action(request.ewy).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(152582), ex.ToString()));
			}
		}

		private void OnRequest5(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					aoh request = new aoh();
					request.exa = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data != null)
					{
						// Helper aoh with work method exb.
						new Action(request.exb).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(152658), ex.ToString()));
			}
		}

		private void OnRequest6(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					aoi request = new aoi();
					request.exd = this;
					request.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (request.data != null)
					{
						// Helper aoi with work method exe; its errors are reported under their own
						// looked-up prefix.
						new Action(request.exe).BeginInvoke(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				NbreT12T6s0ZnfPrUlgL(string.Concat(PVBs0A2TceUH1ccvY3nn(152734), ex.ToString()));
			}
		}
	}
}
