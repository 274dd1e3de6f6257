/*
 * Exposes a settings form's native actions to page script: the constructor keeps the form and
 * binds 63 script-callable names, function01 to function63, each to one handler method of this
 * partial class. The handler shown here reacts to a JSON request from the page. It opens a file
 * picker, checks the chosen file's size against a limit picked by type, and hands the upload to a
 * background thread. Results and errors go back to the page by running script in the form's
 * browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code.Models;
using WCClient.Forms;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
	public partial class JsWeChatProgramObject : JSObject
	{
		protected string[] mediatype = new string[] { "mediaType1", "mediaType2", "mediaType3" };

		protected JArray qrcodegroup = new JArray();

		List<ReplyRuleItem> _DBMessage = null;

		JArray _DBMessageData;
		bool _NeedInitDBData = true;

		/// <summary>
		/// Registration happens once here, so a name is callable from the page only if it was added
		/// in this constructor.
		/// </summary>
		internal JsWeChatProgramObject(frmSetting frm)
		{
			// The form is stored first because handlers reach its browser through this field to
			// push messages back to the page.
			aG4mTuub3dx = frm;

			AddFunction("function01").Execute += I7imTTtl0QK;
			AddFunction("function02").Execute += QKUmTK1mq0r;
			AddFunction("function03").Execute += U0emTnOE8H2;
			AddFunction("function04").Execute += EwomTbyHq6v;
			AddFunction("function05").Execute += gFdmTDMwj5T;
			AddFunction("function06").Execute += U63mTVlZvVD;
			AddFunction("function07").Execute += VUgmNLLv7Dk;
			AddFunction("function08").Execute += MRMmTG1Fh3U;
			AddFunction("function09").Execute += htgmTfprWmJ;
			AddFunction("function10").Execute += BQJmTwMBxiR;
			AddFunction("function11").Execute += Y10mTBmUK9I;
			AddFunction("function12").Execute += RV0mTOJ3htG;
			AddFunction("function13").Execute += K8WmTHvSR59;
			AddFunction("function14").Execute += f6hmTlFjRJh;
			AddFunction("function15").Execute += wt3mTY5aPQp;
			AddFunction("function16").Execute += m8lmTxoC5qv;
			AddFunction("function17").Execute += EbTmTvrM2UW;
			AddFunction("function18").Execute += h26mTZwmCIQ;
			AddFunction("function19").Execute += lETmTjPHsh3;
			AddFunction("function20").Execute += NxjmTdMnCRZ;
			AddFunction("function21").Execute += WgxmTLFh8VV;
			AddFunction("function22").Execute += rDTmT6RTmp5;
			AddFunction("function23").Execute += qKvmTMVntd2;
			AddFunction("function24").Execute += JAMmTS2AlQ8;
			AddFunction("function25").Execute += vDMmTABHkWk;
			AddFunction("function26").Execute += BOimTJaLPA4;
			AddFunction("function27").Execute += XTimTU76oxs;
			AddFunction("function28").Execute += A9lmThwCm3n;
			AddFunction("function29").Execute += MfAmN2YENPh;
			AddFunction("function30").Execute += NLSmNi09Kld;
			AddFunction("function31").Execute += dsEmNd5uAng;
			AddFunction("function32").Execute += WUqmNFFOBx6;
			AddFunction("function33").Execute += Y0UmN4cvh8d;
			AddFunction("function34").Execute += MGEmT3XiuhT;
			AddFunction("function35").Execute += iEomTqBsK2L;
			AddFunction("function36").Execute += hSsmTQGi00A;
			AddFunction("function37").Execute += RdlmT0i80kH;
			AddFunction("function38").Execute += GWOmTkVbTct;
			AddFunction("function39").Execute += NpemTEx8jcU;
			AddFunction("function40").Execute += u6CmT9R64ja;
			AddFunction("function41").Execute += y5WmToBi2He;
			AddFunction("function42").Execute += GRMmNzflvQb;
			AddFunction("function43").Execute += YLfmNcDxhHn;
			AddFunction("function44").Execute += frHmNauvrUo;
			AddFunction("function45").Execute += j3BmNsZJNxs;
			AddFunction("function46").Execute += vtmmNg1cilF;
			AddFunction("function47").Execute += NkomNpXaVjW;
			AddFunction("function48").Execute += u2jmNICm1GQ;
			AddFunction("function49").Execute += bK9mNPArXYn;
			AddFunction("function50").Execute += p1ZmNrrZcp5;
			AddFunction("function51").Execute += zXVmNuS5rsv;
			AddFunction("function52").Execute += JVrmN16beFj;
			AddFunction("function53").Execute += sxlmN7ML77K;
			AddFunction("function54").Execute += VWcmNCd5Wji;
			AddFunction("function55").Execute += PNYmNWQ1uV7;
			AddFunction("function56").Execute += AswmNyCSSEQ;
			AddFunction("function57").Execute += bvNmNt86Doi;
			AddFunction("function58").Execute += a5jmNeaGbcP;
			AddFunction("function59").Execute += lFGmNR3Rf91;
			AddFunction("function60").Execute += w6PmTXSg49W;
			AddFunction("function61").Execute += oiemTN1XoXE;
			AddFunction("function62").Execute += gZTmN8If82B;
			AddFunction("function63").Execute += SelectUploadFile;
		}

		/// <summary>
		/// Expects the first argument to be a JSON object carrying flagKey and typeKey.
		/// </summary>
		private void SelectUploadFile(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				// With no arguments the call returns quietly and no dialog appears.
				if (e.Arguments == null || e.Arguments.Length == 0)
				{
					return;
				}

				// Invalid JSON throws here and ends up in the catch below, so the page gets no
				// reply.
				JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
				if (data == null)
				{
					return;
				}
				// A true flagKey skips the dialog entirely. A missing key makes the indexer return
				// null, and the ToString call then throws into the catch.
				if (Convert.ToBoolean(data["flagKey"].ToString()))
				{
					return;
				}

				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = Config.Upload_File_Filter;
				// Cancelling the dialog ends the call with nothing uploaded.
				if (ofd.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				string filename = ofd.FileName;
				FileInfo file = new FileInfo(filename);
				// Only typeA, typeB, typeC and typeD are size-checked. Any other type goes
				// straight to upload whatever its size.
				string type = data["typeKey"].ToString();
				if (type == "typeA")
				{
					// For example, a file one byte over KF_Size_Max shows the limit text in the
					// page and is not uploaded.
					if (file.Length > Config.KF_Size_Max)
					{
						aG4mTuub3dx.Chromium.ExecuteJavascript("messagePrefix" + Config.KF_Size_Max_Text + "messageSuffix");
						return;
					}
				}
				else if (type == "typeB" || type == "typeC" || type == "typeD")
				{
					// typeB, typeC and typeD all share the poster limit.
					if (file.Length > Config.Poster_Size_Max)
					{
						aG4mTuub3dx.Chromium.ExecuteJavascript("messagePrefix" + Config.Poster_Size_Max_Text + "messageSuffix");
						return;
					}
				}

				// The upload runs through the delegate's BeginInvoke, so this script call returns
				// at once. Exceptions thrown inside the upload do not reach the catch below.
				Action upload = () => UploadSelectedFile(data, ofd, filename);
				upload.BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so the calling script sees neither an exception
				// nor a return value.
				LogHelper.WriteLog("errorMessage" + ex.ToString());
			}
		}
	}
}
