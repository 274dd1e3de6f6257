/*
 * A single shared window hosts an HTML page for creating a work order and links page script calls
 * to the client's data, the server and the main window. CreateWorkOrder shows the window for a
 * selected chat or session and pushes escaped content into the page. When the main frame finishes
 * loading, LoadPageData gathers operator settings and cached lists on a worker thread and hands
 * them back to the page on the UI thread. The upload and save handlers read the JSON argument sent
 * by the page and run the network call on a worker thread. The result comes back to the page or
 * the main window through BeginInvoke. selectedValue, selectedKind and JWorkOrder are shared
 * between CreateWorkOrder and the save path.
 */
namespace WCClient.Forms
{
	using Chromium.Event;
	using Chromium.Remote.Event;
	using Net.HtmlUI;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using WCClient.Code;
	using WCClient.Code.Common;
	using WCClient.Code.Data;
	using WCClient.Code.Models;
	using WCClient.Code.WeiXin.Models;
	using WCClient.Code.WeiXin.Services;

	public partial class frmAddWorkOrder : Formium
	{
		/// <summary>
		/// Created on the first read of Instance and kept for the life of the process, because
		/// FormClosing hides the window instead of closing it.
		/// </summary>
		private static frmAddWorkOrder instance;

		public static frmAddWorkOrder Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new frmAddWorkOrder();
				}
				return instance;
			}
		}

		private static string GetResourceString(int id)
		{
			return (string)StringResources.StringTable.uh64Pyi0bfp(id);
		}

		private static string EscapeScriptString(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value ?? string.Empty;
			}
			StringBuilder builder = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '`' || c == '$' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
				{
					builder.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Nothing happens when selected is empty, or when the window is already visible for the
		/// same selection. Otherwise the window is shown, the selection and kind are recorded for
		/// the save path, and the escaped content is injected into the page. kind is cast directly
		/// with no range check.
		/// </summary>
		public void CreateWorkOrder(string selected, int kind, string content = null)
		{
			try
			{
				bool flag;
				if (!string.IsNullOrEmpty(selected))
				{
					flag = this.Visible && string.Compare(selected, this.selectedValue) == 0;
				}
				else
				{
					flag = true;
				}
				if (!flag)
				{
					this.Visible = true;
					this.BringToFront();
					this.selectedValue = selected;
					this.selectedKind = (EnumSelectedKind)kind;
					this.ExecuteJavascript(GetResourceString(7836) + EscapeScriptString((string)CheckData.Check_String(content)) + GetResourceString(7868));
				}
			}
			catch (Exception exception)
			{
				LogHelper.Log(GetResourceString(7878) + exception.ToString());
			}
		}

		private void UploadImageClick_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				ImageUploader uploader = new ImageUploader();
				uploader.owner = this;
				// The first script argument must be a JSON object that names the page function to
				// call after a successful upload; without it the handler returns before any dialog
				// opens.
				uploader.data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
				if ((object)uploader.data == null || uploader.data[GetResourceString(7946)] == null)
				{
					return;
				}
				uploader.successCallBack = (string)CheckData.Check_String(uploader.data[GetResourceString(7946)]);
				if (string.IsNullOrEmpty(uploader.successCallBack))
				{
					return;
				}
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = (string)ClientStateHost.DefaultsProvider.q0VBRp9WeB();
				DialogResult dialogResult = openFileDialog.ShowDialog();
				if (dialogResult != DialogResult.OK)
				{
					return;
				}
				uploader.filename = openFileDialog.FileName;
				uploader.fileInfo = new FileInfo(uploader.filename);
				// A file larger than Config.Pic_Size_Max only gets a message script, and no upload
				// starts.
				if (uploader.fileInfo.Length > Config.Pic_Size_Max)
				{
					this.ExecuteJavascript(GetResourceString(7964) + (string)ClientStateHost.DefaultsProvider.asuYI9BFdT() + GetResourceString(7868));
					return;
				}
				// Upload runs on a thread-pool thread, so the network call does not block the UI
				// thread.
				Action action = new Action(uploader.Upload);
				action.BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.Log(GetResourceString(7996) + exception.ToString());
			}
		}

		private void SaveWorkOrder_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				WorkOrderLoader loader = new WorkOrderLoader();
				loader.owner = this;
				// With no arguments the handler returns, and the previous JWorkOrder is left as it
				// was.
				if (e.Arguments == null || ((Array)e.Arguments).Length == 0)
				{
					return;
				}
				this.JWorkOrder = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
				loader.visitorid = string.Empty;
				bool isWeChat = this.selectedKind == EnumSelectedKind.wchat;
				if (isWeChat)
				{
					// For chat selections, selectedValue holds a group id and a contact id joined
					// by '|'. If there is no '|', indexing [1] throws, and the catch block logs
					// the error.
					string[] strArrays = this.selectedValue.Split(new char[] { '|' });
					string groupid = strArrays[0];
					string str = strArrays[1];
					ChatContext chatContext = GlobalContext.GetChatContext(groupid);
					if (chatContext != null)
					{
						WXUser wXUser = chatContext.GetContactInAll(str) as WXUser;
						if (wXUser != null)
						{
							// The visitor id is only set when the contact is found as a WXUser.
							// The kind value 3 is added in either case.
							loader.visitorid = string.Concat(groupid, GetResourceString(8056), wXUser.Seq);
							this.JWorkOrder.Add(GetResourceString(8062), loader.visitorid);
						}
					}
					this.JWorkOrder.Add(GetResourceString(8084), 3);
				}
				else
				{
					// Any apostrophes in selectedValue are doubled before it goes into the cache
					// key. A missing session makes sessionItem null; the next line then throws,
					// and the error is logged.
					SessionItem sessionItem = SessionCacheManager.GetCacheModel<SessionItem>(string.Concat(GetResourceString(8102), this.selectedValue.Replace("'", "''"), GetResourceString(382)), "");
					loader.visitorid = sessionItem.visitorid;
					this.JWorkOrder.Add(GetResourceString(8128), sessionItem.sessionid);
					this.JWorkOrder.Add(GetResourceString(8062), loader.visitorid);
					int accessway;
					// Remaps the session's access way to the value stored on the order: 0 and 1
					// become 0, 3 becomes 1, 4 becomes 2, 5 becomes 3, 6 becomes 5, and anything
					// else (including 2) becomes 4. So a session with access way 6 sends 5.
					switch (sessionItem.accessway)
					{
						case 0:
						case 1:
							accessway = 0;
							break;
						case 3:
							accessway = 1;
							break;
						case 4:
							accessway = 2;
							break;
						case 5:
							accessway = 3;
							break;
						case 6:
							accessway = 5;
							break;
						default:
							accessway = 4;
							break;
					}
					this.JWorkOrder.Add(GetResourceString(8084), accessway);
				}
				// The window hides before the request starts; the outcome is reported later
				// through a tip from FormRefresher.
				this.Visible = false;
				Action action = new Action(loader.LoadWorkOrder);
				action.BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.Log(GetResourceString(8150) + exception.ToString());
			}
		}

		private void CloseWindow_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			this.Visible = false;
		}

		private void frmAddWorkOrder_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Only the main frame's load triggers LoadPageData, so loads of child frames do not push
		/// the data again.
		/// </summary>
		private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
		{
			try
			{
				if (e.Frame.IsMain)
				{
					Action action = new Action(this.LoadPageData);
					action.BeginInvoke(null, null);
				}
			}
			catch (Exception exception)
			{
				LogHelper.Log(GetResourceString(8212) + exception.ToString());
			}
		}

		private void frmAddWorkOrder_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close hides the window and cancels the close, keeping the singleton alive.
			// Application exit, Windows shutdown and Task Manager closes are allowed through.
			if (this.Visible && e.CloseReason != CloseReason.ApplicationExitCall
				&& e.CloseReason != CloseReason.WindowsShutDown && e.CloseReason != CloseReason.TaskManagerClosing)
			{
				this.Visible = false;
				e.Cancel = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(586, 682);
			this.Margin = new Padding(2, 2, 2, 2);
			this.Name = GetResourceString(8292);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = GetResourceString(8292);
			this.FormClosing += new FormClosingEventHandler(this.frmAddWorkOrder_FormClosing);
			this.Load += new EventHandler(this.frmAddWorkOrder_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Runs on a worker thread. Each null list is stored as a JSON null. If the handle is gone
		/// or the form is disposed, the collected data is dropped.
		/// </summary>
		private void LoadPageData()
		{
			try
			{
				WorkOrderSubmitter submitter = new WorkOrderSubmitter();
				submitter.owner = this;
				submitter.data = new JObject();
				submitter.data.Add(GetResourceString(3940), Config.OperatorID);
				submitter.data.Add(GetResourceString(3912), Config.OperatorName);
				submitter.data.Add(GetResourceString(8326), Config.GroupID);
				submitter.data.Add(GetResourceString(8344), Config.ServerURL);
				submitter.data.Add(GetResourceString(8366), Config.UploadURL);
				submitter.data.Add(GetResourceString(8388), Config.FaceURL);
				submitter.data.Add(GetResourceString(8406), Config.AvatarURL);
				submitter.data.Add(GetResourceString(8428), Config.Avatar);
				List<DictionaryItem> cacheList = SettingCacheManager.GetCacheList<DictionaryItem>(GetResourceString(8452) + 3, "");
				submitter.data.Add(GetResourceString(8466), (cacheList == null ? null : JToken.FromObject(cacheList)));
				List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
				submitter.data.Add(GetResourceString(8498), (operators == null ? null : JToken.FromObject(operators)));
				List<OperatorGroupItem> operatorGroupItems = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
				submitter.data.Add(GetResourceString(8520), (operatorGroupItems == null ? null : JToken.FromObject(operatorGroupItems)));
				submitter.data.Add(GetResourceString(8536), (string)this.Content);
				if (this.IsHandleCreated && !this.IsDisposed)
				{
					// ExecuteJavascript is called on the UI thread through BeginInvoke.
					base.BeginInvoke(new Action(submitter.SubmitWorkOrder));
				}
			}
			catch (Exception exception)
			{
				LogHelper.Log(GetResourceString(8212) + exception.ToString());
			}
		}

		[Serializable]
		private sealed class DragEnterRelay
		{
			/// <summary>
			/// One shared instance whose drag-enter handler sets the return value to true for every
			/// event.
			/// </summary>
			public static readonly DragEnterRelay sharedInstance = new DragEnterRelay();

			internal void OnDragEnter(object sender, CfxOnDragEnterEventArgs args)
			{
				args.SetReturnValue(true);
			}
		}

		/// <summary>
		/// The UI thread fills in the per-upload state, and Upload then reads it on a worker
		/// thread.
		/// </summary>
		private sealed class ImageUploader
		{
			public frmAddWorkOrder owner;

			public JObject data;

			public string filename;

			public FileInfo fileInfo;

			public string successCallBack;

			/// <summary>
			/// Files over Config.Pic_Normal_Size_Max are compressed with the argument 50 before
			/// sending; smaller files are sent as they are. The URL ends with the current tick
			/// count, so each request address differs. On success, the server path, the full URL
			/// (UploadURL plus path), and the width and height as strings are added to data.
			/// </summary>
			internal void Upload()
			{
				try
				{
					ScriptCallback callback = new ScriptCallback();
					callback.owner = this;
					Size size = CImageLibrary.GetImageSize(this.filename);
					string str = string.Concat(new object[] { Config.ServerURL, GetResourceString(109018), Config.AccountID, GetResourceString(10246), DateTime.Now.Ticks });
					string empty = string.Empty;
					if (this.fileInfo.Length > Config.Pic_Normal_Size_Max)
					{
						byte[] numArray = (byte[])CImageLibrary.CompressToBytes(this.filename, 50L);
						empty = RequestCommon.HttpGetData(str, GetResourceString(108848), numArray, this.filename, (Dictionary<string, string>)null);
					}
					else
					{
						empty = RequestCommon.HttpGetData(str, GetResourceString(108848), this.filename, (Dictionary<string, string>)null);
					}
					callback.success = false;
					JObject jObjects = null;
					if (string.Compare(GetResourceString(25222), empty) != 0)
					{
						jObjects = JsonConvert.DeserializeObject(empty) as JObject;
						// A false value in the response's flag field is treated as success.
						if (!CheckData.Check_Bool(jObjects[GetResourceString(25248)]))
						{
							callback.success = true;
							// JObject.Add throws if the page already sent a property with this
							// name. The error is logged and the page gets no callback.
							this.data.Add(GetResourceString(357742), jObjects[GetResourceString(25302)][GetResourceString(357752)]);
							this.data.Add(GetResourceString(108102), string.Concat(Config.UploadURL, jObjects[GetResourceString(25302)][GetResourceString(357752)]));
							this.data.Add(GetResourceString(357772), size.Width.ToString());
							this.data.Add(GetResourceString(357786), size.Height.ToString());
						}
					}
					// If the form has no handle or is disposed, the page is never told the result.
					if (this.owner.IsHandleCreated && !this.owner.IsDisposed)
					{
						this.owner.BeginInvoke(new Action(callback.NotifyResult));
					}
				}
				catch (Exception exception)
				{
					LogHelper.Log(GetResourceString(7996) + exception.ToString());
				}
			}
		}

		private sealed class ScriptCallback
		{
			public ImageUploader owner;

			public bool success;

			/// <summary>
			/// Runs on the UI thread. On success, it calls the page function named in the upload
			/// request with the enlarged data as compact JSON; otherwise it injects the failure
			/// message.
			/// </summary>
			internal void NotifyResult()
			{
				if (this.success)
				{
					this.owner.owner.ExecuteJavascript(this.owner.successCallBack + GetResourceString(438) + JsonConvert.SerializeObject(this.owner.data, Formatting.None) + GetResourceString(500));
				}
				else
				{
					this.owner.owner.ExecuteJavascript(GetResourceString(7964) + (string)AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9() + GetResourceString(7868));
				}
			}
		}

		private sealed class FormRefresher
		{
			public WorkOrderLoader loader;

			public bool success;

			/// <summary>
			/// On success, it shows a tip and asks every open form whose Name matches to reload
			/// work orders for this visitor. On failure, it shows a failure tip.
			/// </summary>
			internal void RefreshWorkOrders()
			{
				if (this.success)
				{
					AppGlobal.DisplayTip((string)ProfileHost.SystemInfo.M1KMXUpKWU(), true);
					for (int i = 0; i < Application.OpenForms.Count; i++)
					{
						if (Application.OpenForms[i].Name == GetResourceString(25634))
						{
							frmMain item = Application.OpenForms[i] as frmMain;
							item.UpdateWorkOrders(this.loader.visitorid);
						}
					}
				}
				else
				{
					AppGlobal.DisplayTip((string)AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9(), false);
				}
			}
		}

		private sealed class WorkOrderLoader
		{
			public frmAddWorkOrder owner;

			public string visitorid;

			/// <summary>
			/// Flattens JWorkOrder into string parameters and sends them with the account id and a
			/// tick count in the URL. Success needs a false flag field and a non-null deserialized
			/// WorkOrderItem, which is then stored locally through WorkOrderData.
			/// </summary>
			internal void LoadWorkOrder()
			{
				try
				{
					FormRefresher refresher = new FormRefresher();
					refresher.loader = this;
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					foreach (JProperty jProperty in this.owner.JWorkOrder.Properties())
					{
						// Property names in a JObject are unique, so Add cannot meet a duplicate.
						// A number such as 3 becomes "3", and nested objects become their JSON
						// text.
						parameters.Add(jProperty.Name, jProperty.Value.ToString());
					}
					string str1 = string.Concat(new object[] { Config.ServerURL, GetResourceString(62534), Config.AccountID, GetResourceString(10246), DateTime.Now.Ticks });
					string empty = RequestCommon.HttpGetData(str1, GetResourceString(357802), parameters);
					refresher.success = false;
					JObject item = null;
					WorkOrderItem workOrderItem = null;
					if (string.Compare(GetResourceString(25222), empty) != 0)
					{
						item = JsonConvert.DeserializeObject(empty) as JObject;
						if (!CheckData.Check_Bool(item[GetResourceString(25248)]))
						{
							workOrderItem = JsonConvert.DeserializeObject<WorkOrderItem>(item[GetResourceString(25302)].ToString());
							refresher.success = workOrderItem != null;
							if (refresher.success)
							{
								WorkOrderData workOrderData = new WorkOrderData();
								workOrderData.AddWorkOrderItem(workOrderItem);
							}
						}
					}
					if (!this.owner.IsHandleCreated || this.owner.IsDisposed)
					{
						return;
					}
					this.owner.BeginInvoke(new Action(refresher.RefreshWorkOrders));
				}
				catch (Exception exception)
				{
					LogHelper.Log(GetResourceString(8150) + exception.ToString());
					if (this.owner.IsHandleCreated && !this.owner.IsDisposed)
					{
						// After an exception, a refresher with success left false is posted, so
						// the user still sees the failure tip.
						this.owner.BeginInvoke(new Action(new FormRefresher { loader = this }.RefreshWorkOrders));
					}
				}
			}
		}

		private sealed class WorkOrderSubmitter
		{
			public frmAddWorkOrder owner;

			public JObject data;

			/// <summary>
			/// Called on the UI thread from LoadPageData. It passes the collected data to the page
			/// as compact JSON.
			/// </summary>
			internal void SubmitWorkOrder()
			{
				this.owner.ExecuteJavascript(GetResourceString(357830) + JsonConvert.SerializeObject(this.data, Formatting.None) + GetResourceString(500));
			}
		}
	}
}
