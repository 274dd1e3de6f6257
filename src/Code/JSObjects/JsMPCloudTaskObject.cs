/*
 * Registers named functions that JavaScript in the cloud-task form's embedded Chromium browser can
 * call, and handles several of them by parsing the first argument as a JSON object. Most of these
 * handlers put the parsed object and this instance into a per-call context and start its Run
 * method on a thread-pool thread, so the V8 callback returns at once. The two edit handlers
 * instead show a modal dialog, and only on OK, with the form's handle still live, run the
 * context's Run on the form's UI thread. Exceptions raised while parsing or dispatching are
 * reported through Msg.Err, prefixed with the handler's name.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
	/// <summary>
	/// 任务
	/// </summary>
	public partial class JsMPCloudTaskObject : JSObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal JsMPCloudTaskObject(WCClient.Forms.frmCloudTask frm)
		{
			// Kept so the edit handlers can check the form's state and marshal work onto its UI
			// thread with Invoke.
			this.frmcloudtask = frm;
			// The first string is the name the page calls. Where it comes from nameof, renaming
			// the method also renames the JavaScript-visible function.
			base.AddFunction(nameof(encode)).Execute += new CfrV8HandlerExecuteEventHandler(this.encode);
			base.AddFunction("getUserMsg").Execute += new CfrV8HandlerExecuteEventHandler(this.getUserMsg);
			base.AddFunction("getTaskCounts").Execute += new CfrV8HandlerExecuteEventHandler(this.getTaskCounts);
			base.AddFunction("getMPInfo").Execute += new CfrV8HandlerExecuteEventHandler(this.getMPInfo);
			base.AddFunction("getMPFormat").Execute += new CfrV8HandlerExecuteEventHandler(this.getMPFormat);
			base.AddFunction("getDBCount").Execute += new CfrV8HandlerExecuteEventHandler(this.getDBCount);
			base.AddFunction("getDBFields").Execute += new CfrV8HandlerExecuteEventHandler(this.getDBFields);
			base.AddFunction("getMembers").Execute += new CfrV8HandlerExecuteEventHandler(this.getMembers);
			base.AddFunction("getMPList").Execute += new CfrV8HandlerExecuteEventHandler(this.getMPList);
			base.AddFunction(nameof(addTask)).Execute += new CfrV8HandlerExecuteEventHandler(this.addTask);
			base.AddFunction(nameof(getTaskList)).Execute += new CfrV8HandlerExecuteEventHandler(this.getTaskList);
			base.AddFunction("delTask").Execute += new CfrV8HandlerExecuteEventHandler(this.delTask);
			base.AddFunction("getTaskInfo").Execute += new CfrV8HandlerExecuteEventHandler(this.getTaskInfo);
			base.AddFunction("getMassImageText").Execute += new CfrV8HandlerExecuteEventHandler(this.getMassImageText);
			base.AddFunction("preview").Execute += new CfrV8HandlerExecuteEventHandler(this.preview);
			base.AddFunction(nameof(saveTask)).Execute += new CfrV8HandlerExecuteEventHandler(this.saveTask);
			base.AddFunction(nameof(sendTask)).Execute += new CfrV8HandlerExecuteEventHandler(this.sendTask);
			base.AddFunction(nameof(reload)).Execute += new CfrV8HandlerExecuteEventHandler(this.reload);
			base.AddFunction(nameof(editMPTemplate)).Execute += new CfrV8HandlerExecuteEventHandler(this.editMPTemplate);
			base.AddFunction("editTask").Execute += new CfrV8HandlerExecuteEventHandler(this.editTask);
		}

		/// <summary>
		/// Does nothing when called with no arguments. Msg.Err here covers only parsing and
		/// dispatch. Because BeginInvoke is given no callback and EndInvoke is never called,
		/// exceptions thrown inside Run are not seen by this catch.
		/// </summary>
		private void sendTask(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					SendTaskContext context = new SendTaskContext();
					context.owner = this;
					// Malformed JSON throws and lands in the catch. Text such as the literal null
					// yields a null JObject, which ends the call silently.
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					// Fire-and-forget: the handler returns before Run starts, and Run executes on
					// a pool thread, not the form's UI thread.
					new Action(context.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(sendTask) + ex.ToString());
			}
		}

		/// <summary>
		/// Same dispatch pattern as sendTask, using the save context.
		/// </summary>
		private void saveTask(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					SaveTaskContext context = new SaveTaskContext();
					context.owner = this;
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					new Action(context.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(saveTask) + ex.ToString());
			}
		}

		/// <summary>
		/// Unlike the other handlers, this one does not store the parsed object on the context.
		/// Only its itemid reaches the dialog.
		/// </summary>
		private void editTask(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					EditTaskContext context = new EditTaskContext();
					context.owner = this;
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data == null)
					{
						return;
					}
					context.frm = new frmMassLabel();
					// A missing itemid key gives null, which Convert.ToInt32 turns into 0. A JSON
					// value of "12" or 12 both give 12.
					context.frm.ID = Convert.ToInt32(data["itemid"]);
					// The dialog is modal and blocks this handler until it closes. Any result
					// other than OK returns without running the context.
					if (context.frm.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					// The form may have closed while the dialog was open, and Invoke on a disposed
					// control or one without a handle throws, so this is checked first.
					if (!this.frmcloudtask.IsHandleCreated || this.frmcloudtask.IsDisposed)
					{
						return;
					}
					// Invoke is synchronous: the handler waits until Run has finished on the
					// form's UI thread.
					this.frmcloudtask.Invoke(new Action(context.Run));
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(editTask) + ex.ToString());
			}
		}

		/// <summary>
		/// Mirrors editTask but keeps the parsed object on the context alongside the template
		/// dialog.
		/// </summary>
		private void editMPTemplate(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					EditMPTemplateContext context = new EditMPTemplateContext();
					context.owner = this;
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					context.frmmp = new frmMPTemplate();
					context.frmmp.ID = Convert.ToInt32(context.data["itemid"]);
					if (context.frmmp.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					if (!this.frmcloudtask.IsHandleCreated || this.frmcloudtask.IsDisposed)
					{
						return;
					}
					this.frmcloudtask.Invoke(new Action(context.Run));
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(editMPTemplate) + ex.ToString());
			}
		}

		/// <summary>
		/// Same background dispatch pattern as sendTask, using the preview context.
		/// </summary>
		private void preview(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					PreviewContext context = new PreviewContext();
					context.owner = this;
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					new Action(context.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(preview) + ex.ToString());
			}
		}

		/// <summary>
		/// Same background dispatch pattern, using the mass image-text context.
		/// </summary>
		private void getMassImageText(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					GetMassImageTextContext context = new GetMassImageTextContext();
					context.owner = this;
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					new Action(context.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(getMassImageText) + ex.ToString());
			}
		}

		/// <summary>
		/// Same background dispatch pattern, using the task-info context.
		/// </summary>
		private void getTaskInfo(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					GetTaskInfoContext context = new GetTaskInfoContext();
					context.owner = this;
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					new Action(context.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(getTaskInfo) + ex.ToString());
			}
		}

		/// <summary>
		/// Same background dispatch pattern, using the delete context. The page gets no result from
		/// this call itself.
		/// </summary>
		private void delTask(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					DelTaskContext context = new DelTaskContext();
					context.owner = this;
					context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (context.data == null)
					{
						return;
					}
					new Action(context.Run).BeginInvoke(null, null);
				}
			}
			catch (Exception ex)
			{
				Msg.Err(nameof(delTask) + ex.ToString());
			}
		}
	}
}
