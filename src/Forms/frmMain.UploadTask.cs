/*
 * Uploads a list of local files to the server for one chat session, one file after another on the
 * calling thread, then schedules a completion callback on the form's UI thread. Each file is
 * posted with form fields and a URL built from the server address, account id and current tick
 * count. Images may be converted to JPEG, compressed and thumbnailed first, and other files over 3
 * MB are sent in chunks. A failed response stops the loop, and UploadState records whether any
 * file succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
	public partial class frmMain: Formium
    {
		/// <summary>
		/// All four fields must be assigned before Run is called, since Run reads them without
		/// checks.
		/// </summary>
		private sealed class UploadTask
		{
			internal frmMain form;
			internal string[] uploads;
			internal SessionItem session;
			internal string visitorid;

			internal void Run()
			{
				try
				{
					UploadState state = new UploadState();
					state.success = false;
					foreach (string upload in uploads)
					{
						string filename = upload;
						bool isimage = CheckData.IsImage(Path.GetExtension(filename).ToLower());
						FileInfo fi = new FileInfo(filename);
						Dictionary<string, string> data = new Dictionary<string, string>();
						// A new generated value is added for each file, so no two requests share
						// it.
						data.Add(GetString(25484), StringHelper.GetGuidLongString());
						data.Add(GetString(8668), session.sessionid.ToString());
						data.Add(GetString(8602), visitorid);
						data.Add(GetString(14830), session.accessway.ToString());
						// Appending DateTime.Now.Ticks makes each request URL differ from the
						// last.
						string url = string.Concat(new string[]
						{
							Config.ServerURL,
							GetString(114236),
							Config.AccountID.ToString(),
							GetString(10802),
							DateTime.Now.Ticks.ToString()
						});
						string result = string.Empty;
						if (isimage)
						{
							if (fi.Extension.EndsWith(GetString(89436), StringComparison.OrdinalIgnoreCase))
							{
								string jpgFile = Path.Combine(Config.CacheImageDir, fi.Name.ToLower().Replace(GetString(89436), "") + GetString(19632));
								if (!CImageLibrary.SaveBmpToJpg(filename, jpgFile))
								{
									// A failed conversion returns at once, so later files are
									// skipped and OnFinished is never scheduled.
									return;
								}
								filename = jpgFile;
								fi = new FileInfo(filename);
								// Only converted files are checked against Send_Pic_Size_Max; an
								// oversized one triggers the notice and ends the whole run.
								if (fi.Length > Config.Send_Pic_Size_Max)
								{
									if (form.IsHandleCreated && !form.IsDisposed)
									{
										form.BeginInvoke(new Action(NotifyFileTooLarge));
									}
									return;
								}
							}
							// The size is read before compression, so the check below uses the
							// image's original dimensions.
							Size size = CImageLibrary.GetImageSize(filename);
							if (fi.Length > Config.Pic_Normal_Size_Max)
							{
								string compressedFile = Path.Combine(Config.CacheImageDir, GetString(383316) + Path.GetFileNameWithoutExtension(filename) + GetString(19632));
								CImageLibrary.Compress(filename, compressedFile, 50L);
								filename = compressedFile;
							}
							// For access way 10, a 2000x900 image passes the 1500 limit on width
							// and is thumbnailed within 800 by 1024.
							if (session.accessway == 10 && (size.Width > 1500 || size.Height > 1500))
							{
								string thumbFile = Path.Combine(Config.CacheImageDir, GetString(383328) + Path.GetFileNameWithoutExtension(filename) + GetString(19632));
								CImageLibrary.GetThumbnail(filename, thumbFile, 800, 1024);
								filename = thumbFile;
							}
							result = RequestCommon.HttpGetData(url, GetString(383344), filename, data);
						}
						else if (fi.Length > 3145728L)
						{
							// 3145728 bytes is 3 MB, so larger non-image files use the chunked
							// send.
							result = RequestCommon.HttpChunkSendFile(url, GetString(383366), filename, data);
						}
						else
						{
							result = RequestCommon.HttpGetData(url, GetString(383396), filename, data);
						}

						// A response equal to this string counts as failure; otherwise a false
						// flag in the parsed JSON marks success and moves on to the next file.
						if (string.Compare(GetString(27596), result) != 0)
						{
							JObject json = JsonConvert.DeserializeObject(result) as JObject;
							if (!CheckData.Check_Bool(json[GetString(27622)]))
							{
								state.success = true;
								continue;
							}
						}
						break;
					}
					// BeginInvoke needs a live window handle, so the callback is skipped once the
					// form is closed.
					if (form.IsHandleCreated && !form.IsDisposed)
					{
						form.BeginInvoke(new Action(state.OnFinished));
					}
				}
				catch (Exception ex)
				{
					// Any exception is logged and swallowed, and no completion callback runs.
					LogHelper.Log(GetString(383416) + ex.ToString());
				}
			}

			internal void NotifyFileTooLarge()
			{
				form.ExecuteJavascript(string.Concat(GetString(21340), (string)dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.NB2hQnQZ0I(), GetString(8526)));
			}

			private static string GetString(int id)
			{
				return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
			}
		}

		private sealed class UploadState
		{
			/// <summary>
			/// Set to true after the first successful file and never reset.
			/// </summary>
			internal bool success;

			internal void OnFinished()
			{
			}
		}
	}
}
