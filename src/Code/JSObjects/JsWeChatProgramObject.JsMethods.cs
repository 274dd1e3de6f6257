/*
 * Bridges JavaScript calls from the embedded Chromium page to the WinForms order-export and
 * group-room controls. Most handlers read a JSON object from the first argument, drop the call if
 * it is null or lacks a required wxid, then run the control call through UIAction.Invoke. The two
 * save handlers first ask for a target file on the calling thread, then start a background task
 * that sets the page's progress bar to 0 and then to 100 through Eval. It passes this object to
 * SaveOrderToFileEx by ref.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
	// WeChatDDTJSProgram对象
	public partial class JsWeChatProgramObject : JSObject {

		// GetExportOrder 方法
		private void GetExportOrderJSMethod(object sender, CfrV8HandlerExecuteEventArgs e) {
			try {
				// Calls with no arguments are ignored. Any exception from parsing or from queuing
				// the UI call is logged instead of going back to the page.
				if (e.Arguments != null && e.Arguments.Length > 0) {
					JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (messageObject == null) {
						return;
					}
					// The values are read inside the delegate, so a missing key fails there, on
					// the UI side, not in this try block.
					UIAction.Invoke(delegate() {
						int number = messageObject["number"].ValToInt();
						int pageIndex = messageObject["pageIndex"].ValToInt();
						int pageSize = messageObject["pageSize"].ValToInt();
						string order = messageObject["order"].ValToString();
						UserControl8 user = new UserControl8();
						user.GetExportOrderEx(number, pageIndex, pageSize, order);
					});
				}
			}
			catch (Exception ex) {
				LogHelper.Error("GetExportOrderJSMethod error:" + ex.ToString());
			}
		}

		// GetExportOrderByWxID 方法 
		private void GetExportOrderByWxIDJSMethod(object sender, CfrV8HandlerExecuteEventArgs e) {
			try {
				if (e.Arguments != null && e.Arguments.Length > 0) {
					JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (messageObject == null) {
						return;
					}
					// An empty or missing wxid ends the call with no UI work and no log entry.
					if (string.IsNullOrEmpty(messageObject["wxid"].ValToString())) {
						return;
					}
					UIAction.Invoke(delegate() {
						int pageIndex = messageObject["pageIndex"].ValToInt();
						int pageSize = messageObject["pageSize"].ValToInt();
						bool isAllOrder = messageObject["isAllOrder"].ValToBoolean();
						// The wxid is passed as the last argument of GetExportOrderByWxIDEx.
						string order = messageObject["wxid"].ValToString();
						UserControl8 user = new UserControl8();
						user.GetExportOrderByWxIDEx(pageIndex, pageSize, isAllOrder, order);
					});
				}
			}
			catch (Exception ex) {
				LogHelper.Error("GetExportOrderByWxIDJSMethod error:" + ex.ToString());
			}
		}

        private void BeginJsAutoConvert(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Clears the sYumTsxD7sE field and ignores the arguments.
            sYumTsxD7sE = false;
        }

		// SaveToFileByWxID 方法
		private void SaveToFileByWxIDJSMethod(object sender, CfrV8HandlerExecuteEventArgs e) {
			try {
				if (e.Arguments != null && e.Arguments.Length > 0) {
					JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (messageObject == null) {
						return;
					}
					if (string.IsNullOrEmpty(messageObject["wxid"].ValToString())) {
						return;
					}
					// The dialog is shown on the thread that called the handler. If it is
					// cancelled, nothing is exported.
					SaveFileDialog sfd = new SaveFileDialog();
					sfd.InitialDirectory = Application.StartupPath;
					sfd.FileName = "orders.xls";
					if (sfd.ShowDialog() == DialogResult.OK) {
						int number = messageObject["number"].ValToInt();
						int pageSize = messageObject["pageSize"].ValToInt();
						int count = messageObject["count"].ValToInt();
						// The page count is rounded up so a partial last page still counts. For
						// example, count 45 with pageSize 20 gives 45/20.0 = 2.25, which becomes 3
						// pages.
						int totalpage = (int)Math.Ceiling((count / (double)pageSize));
						// The page's ShowExportProgress function gets the progress text for page 1
						// of totalpage before the export starts.
						ownerForm.WebBrowser.Browser.GetFrame("main").ExecuteJavaScript("ShowExportProgress('" + string.Format(ExportProgressFormat, 1, totalpage) + "')", null, 0);
						// The path is copied into a local before the closure, so the background
						// task does not touch the dialog.
						string fileName = sfd.FileName;
						UIAction.Invoke(delegate() {
							// The delegate queued to the UI side only starts a task, so the long
							// export does not block it.
							Task.StartNew(delegate() {
								this.Eval("ProcessPercent(0)");
								UserControl8 user = new UserControl8();
								JsWeChatProgramObject programObject = this;
								// A local copy of this is passed because SaveOrderToFileEx takes
								// the object by ref. The false flag is the one that differs from
								// SaveToFileJSMethod.
								user.SaveOrderToFileEx(number, pageSize, totalpage, fileName, false, ref programObject);
								// This one-second pause comes before the page is told the export
								// reached 100.
								Thread.Sleep(1000);
								this.Eval("ProcessPercent(100)");
							});
						});
					}
				}
			}
			catch (Exception ex) {
				LogHelper.Error("SaveToFileByWxIDJSMethod error:" + ex.ToString());
			}
		}

		// SetRoomName方法
		private void SetRoomNameJSMethod(object sender, CfrV8HandlerExecuteEventArgs e) {
			try {
				if (e.Arguments != null && e.Arguments.Length > 0) {
					JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (messageObject == null) {
						return;
					}
					if (string.IsNullOrEmpty(messageObject["wxid"].ValToString())) {
						return;
					}
					UIAction.Invoke(delegate() {
						string wxid = messageObject["wxid"].ValToString();
						string name = messageObject["name"].ValToString();
						UserControl3 user = new UserControl3();
						user.SetRoomNameEx(wxid, name);
					});
				}
			}
			catch (Exception ex) {
				LogHelper.Error("SetRoomNameJSMethod error:" + ex.ToString());
			}
		}

		// DelQuitRoom方法
		private void DelQuitRoomJSMethod(object sender, CfrV8HandlerExecuteEventArgs e) {
			try {
				if (e.Arguments != null && e.Arguments.Length > 0) {
					JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (messageObject == null) {
						return;
					}
					if (string.IsNullOrEmpty(messageObject["wxid"].ValToString())) {
						return;
					}
					UIAction.Invoke(delegate() {
						string wxid = messageObject["wxid"].ValToString();
						UserControl3 user = new UserControl3();
						user.DelQuitRoomEx(wxid);
					});
				}
			}
			catch (Exception ex) {
				LogHelper.Error("DelQuitRoomJSMethod error:" + ex.ToString());
			}
		}

        // AboutInfo 方法
        private void AboutInfoJSMethod(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (messageObject == null)
                    {
                        return;
                    }
                    UIAction.Invoke(delegate()
                    {
                        string numbers = messageObject["numbers"].ValToString();
                        string starting = messageObject["starting"].ValToString();
                        UserControl3 user = new UserControl3();
                        user.AboutInfoEx(numbers, starting);
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("AboutInfo error:" + ex.ToString());
            }
        }

		// SaveToFile 方法
		private void SaveToFileJSMethod(object sender, CfrV8HandlerExecuteEventArgs e) {
			// This handler has no try/catch or argument-count check, unlike the others, so errors
			// here reach the caller.
			JObject messageObject = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			if (messageObject == null) {
				return;
			}
			string times = messageObject["times"].ValToString();
			string startTime = string.Empty;
			string endTime = string.Empty;
			// A "start;end" value is used as the two dates exactly as given, and parts past the
			// second are ignored. A value with no separator is a day offset. For example, "-7"
			// makes the start seven days before today and the end today. If times is empty, both
			// dates stay empty.
			if (!string.IsNullOrEmpty(times)) {
				if (times.Contains(";")) {
					string[] ssss = times.Split(';');
					if (ssss.Length > 1) {
						string thetime = times.Split(';')[0];
						string addTime = times.Split(';')[1];
						startTime = thetime;
						endTime = addTime;
					}
				}
				else {
					startTime = DateTime.Now.AddDays(times.ValToInt()).ToString("yyyy-MM-dd");
					endTime = DateTime.Now.ToString("yyyy-MM-dd");
				}
			}
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.InitialDirectory = Application.StartupPath;
			// The default name has the form "orders_2024-01-01_2024-01-08.xls". With no times it
			// becomes "orders__.xls".
			sfd.FileName = "orders_" + startTime + "_" + endTime + ".xls";
			if (sfd.ShowDialog() == DialogResult.OK) {
				string fileName = sfd.FileName;
				UIAction.Invoke(delegate() {
					Task.StartNew(delegate() {
						this.Eval("ProcessPercent(0)");
						// Here the count and page size are read inside the background task, not
						// before the dialog.
						int number = messageObject["number"].ValToInt();
						int count = messageObject["count"].ValToInt();
						// Pages are counted as count divided by number, rounded up. For example,
						// 101 and 50 give 3.
						int totalpage = (int)Math.Ceiling((count / (double)number));
						UserControl8 user = new UserControl8();
						JsWeChatProgramObject programObject = this;
						// Count goes first and number second here, the reverse of the wxid
						// handler's number and pageSize. The true flag marks this export path.
						user.SaveOrderToFileEx(count, number, totalpage, fileName, true, ref programObject);
						Thread.Sleep(1000);
						this.Eval("ProcessPercent(100)");
					});
				});
			}
		}
	}
}
