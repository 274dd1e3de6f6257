/*
 * Handlers the embedded browser's JavaScript can call, each receiving its input as the first V8
 * argument. Most follow one path: build a task object with owner set to this instance, parse and
 * check the argument, optionally ask the user for a file through a modal dialog, copy the results
 * into the task, then start task.Run through a delegate's BeginInvoke so the handler returns
 * without waiting. Failures in the synchronous part are written to the log, and rejected input
 * simply returns. The numbered command handlers take no input and only start the matching
 * RunCommand method the same way.
 */
using System;

using Chromium.WebBrowser;
using System.IO;
using System.Windows.Forms;
using WCClient.Properties;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Chromium.Remote.Event;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
		/// <summary>
		/// Takes an image reference from the page, resolves it through Config, asks the user where
		/// to save it, and leaves the saving to SavePictureTask on a background call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SavePictureExecute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			// The catch covers only the synchronous steps; exceptions raised later inside task.Run
			// happen after this method has returned and never reach it.
			try
			{
				SavePictureTask task = new SavePictureTask()
				{
					owner = this
				};
				// A call with no arguments makes this index throw, which ends up in the catch
				// below and is logged.
				task.url = b.Arguments[0].ToString();
				if (string.IsNullOrEmpty(task.url))
				{
					return;
				}
				// The resolved address replaces the raw argument, so Run sees only the result of
				// Config.Url_ProductPageImage.
				task.url = Config.Url_ProductPageImage(task.url);
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = "";
				saveFileDialog.Title = Resources.SavePicture;
				// Closing or cancelling the dialog returns here, so no task is started.
				bool flag = saveFileDialog.ShowDialog() != DialogResult.OK;
				if (flag)
				{
					return;
				}
				// FilterIndex is 1-based in WinForms; the chosen index and path are handed to the
				// task.
				task.index = saveFileDialog.FilterIndex;
				task.savefile = saveFileDialog.FileName;
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Lets the user pick an icon file and starts SelectIconTask only after the size and
		/// extension checks pass; rejections are reported to the page by running script in the host
		/// browser.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SelectIconExecute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				SelectIconTask task = new SelectIconTask()
				{
					owner = this
				};
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = Resources.IconFilter;
				bool flag = openFileDialog.ShowDialog() != DialogResult.OK;
				if (flag)
				{
					return;
				}
				task.filename = openFileDialog.FileName;
				FileInfo fileInfo = new FileInfo(task.filename);
				// The limit is 3072 bytes: a 3072-byte file passes, a 3073-byte file is rejected.
				bool flag2 = fileInfo.Length > 3072L;
				if (flag2)
				{
					hostForm.Browser.ExecuteJavascript(String.Concat("", Resources.IconTooLarge, ""));
					return;
				}
				// The extension check runs after the size check, so an oversized file of any type
				// gets the size message, not the type message.
				bool flag3 = !PictureHelper.IsPicture(Path.GetExtension(task.filename));
				if (flag3)
				{
					hostForm.Browser.ExecuteJavascript(String.Concat("", Resources.InvalidPictureType, ""));
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Same pattern as the icon picker, but the page must first supply a JSON object containing
		/// the required key, and the size limit comes from Config.Style_Pic_Size_Max.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SelectStylePictureExecute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				SelectStylePictureTask task = new SelectStylePictureTask()
				{
					owner = this
				};
				// Malformed JSON, or JSON that is not an object, throws here and is logged; a JSON
				// null yields null and is caught by the next check.
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				// The key is checked before the dialog opens, so a bad request never shows a
				// dialog.
				if (task.data == null || task.data[""] == null)
				{
					return;
				}
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = Resources.PictureFilter;
				bool flag = openFileDialog.ShowDialog() != DialogResult.OK;
				if (flag)
				{
					return;
				}
				task.filename = openFileDialog.FileName;
				task.fi = new FileInfo(task.filename);
				// FileInfo.Length throws if the chosen file was removed after the dialog closed;
				// that exception is logged by the catch.
				bool flag2 = task.fi.Length > Config.Style_Pic_Size_Max;
				if (flag2)
				{
					hostForm.Browser.ExecuteJavascript(String.Concat("", Resources.PictureTooLarge, ""));
					return;
				}
				// This value is read only after every check has passed, right before the task
				// starts.
				task.act = task.data[""].ToString();
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Runs SaveSetting synchronously on the calling thread, unlike the other handlers, so
		/// SaveSetting's own exceptions are caught and logged here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveSettingExecute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = data == null;
				if (flag)
				{
					return;
				}
				// Missing keys end the call quietly without saving anything.
				if (data[""] == null || data[""] == null)
				{
					return;
				}
				SaveSetting(data[""].ToString(), data[""].ToString());
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Accepts any JSON object and passes it unchanged to DataCall1Task; checking its contents
		/// is left to the task.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DataCall1Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				DataCall1Task task = new DataCall1Task()
				{
					owner = this
				};
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = task.data == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Expects a JSON array instead of an object; an object here fails the conversion and is
		/// logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParamListCallExecute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				ParamListCallTask task = new ParamListCallTask()
				{
					owner = this
				};
				task.paramlist = JsonConvert.DeserializeObject<JArray>(b.Arguments[0].ToString());
				bool flag = task.paramlist == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Takes no argument and has no try block, so nothing in this handler is logged; any error
		/// can only occur inside RunCommand1 on the background call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command1Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand1)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command2Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand2)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command3Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand3)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command4Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand4)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command5Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand5)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command6Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand6)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command7Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand7)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command8Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand8)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command9Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand9)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command10Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand10)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command11Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand11)).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Command12Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			(new Action(this.RunCommand12)).BeginInvoke(null, null);
		}

		/// <summary>
		/// Same shape as DataCall1Execute, handing the parsed object to DataCall2Task.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DataCall2Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				DataCall2Task task = new DataCall2Task()
				{
					owner = this
				};
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = task.data == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Same shape as DataCall1Execute, with DataCall3Task as the receiver.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DataCall3Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				DataCall3Task task = new DataCall3Task()
				{
					owner = this
				};
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = task.data == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Same shape as DataCall1Execute, with DataCall4Task as the receiver.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DataCall4Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				DataCall4Task task = new DataCall4Task()
				{
					owner = this
				};
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = task.data == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Same shape as DataCall1Execute, with DataCall5Task as the receiver.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DataCall5Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				DataCall5Task task = new DataCall5Task()
				{
					owner = this
				};
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = task.data == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}

		/// <summary>
		/// Same shape as DataCall1Execute, with DataCall6Task as the receiver; a JSON null argument
		/// returns without starting a task.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DataCall6Execute(object a, CfrV8HandlerExecuteEventArgs b)
		{
			try
			{
				DataCall6Task task = new DataCall6Task()
				{
					owner = this
				};
				task.data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				bool flag = task.data == null;
				if (flag)
				{
					return;
				}
				(new Action(task.Run)).BeginInvoke(null, null);
			}
			catch (Exception exception)
			{
				LogHelper.WriteLog(String.Concat("", exception.ToString()));
			}
		}
	}
}
