/*
 * Uploads each path in uploads to the server one at a time. A file whose extension matches a
 * resource string is first converted into a cached copy, and large images are shrunk before they
 * are sent. Each request carries its own form fields, and the JSON reply decides whether the loop
 * continues. At the end, completion is posted to cbp's UI thread if its handle is still live, and
 * any exception is only logged.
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

namespace WCClient.Forms
{
  public partial class frmMain : Formium
  {
    # region _ 

    private sealed class FileUploadState
    {
    }

    # endregion

    # region _ 

    private sealed partial class UploadResult
    {
      internal void OnUploadComplete()
      {
      }
    }

    # endregion

    # region _ 

    private sealed partial class BootstrapGuard
    {
      internal void RunUpload()
      {
        try
        {
          UploadResult result = new UploadResult();
          result.success = false;
          string[] array = uploads;
          for (int num = 0; num < array.Length; num++)
          {
            string text = array[num];
            FileInfo fileInfo = new FileInfo(text);
            if (fileInfo.Extension.EndsWith(GetResourceString(86016), StringComparison.OrdinalIgnoreCase))
            {
              // The destination is in Config.CacheImageDir, named from the lowercased file name
              // with the matched text removed plus another resource suffix.
              string text2 = Path.Combine(Config.CacheImageDir, fileInfo.Name.ToLower().Replace(GetResourceString(86016), "") + GetResourceString(17882));
              if (!CImageLibrary.SaveBmpToJpg(text, text2))
              {
                // If conversion fails the method returns at once, so no completion callback is
                // posted.
                return;
              }
              text = text2;
              fileInfo = new FileInfo(text);
              // The converted file is measured again, and above Config.Send_Pic_Size_Max cbp's
              // script call is posted instead of uploading.
              if (fileInfo.Length > Config.Send_Pic_Size_Max)
              {
                if (cbp.IsHandleCreated && !cbp.IsDisposed)
                {
                  cbp.BeginInvoke(new Action(cbp.InvokeClientScript));
                }
                return;
              }
            }

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add(GetResourceString(23600), StringHelper.GetGuidLongString());
            dictionary.Add(GetResourceString(8570), session.sessionid.ToString());
            dictionary.Add(GetResourceString(8504), visitorid);
            dictionary.Add(GetResourceString(14552), session.accessway.ToString());
            // Appending DateTime.Now.Ticks makes each request URL differ.
            string url = Config.ServerURL + GetResourceString(110826) + Config.AccountID + GetResourceString(10704) + DateTime.Now.Ticks;
            string result2;
            Size imageSize = CImageLibrary.GetImageSize(text);
            // More than 1500 px on either side counts as large, so 1600x900 is large.
            bool isLarge = imageSize.Width > 1500 || imageSize.Height > 1500;
            // A file up to Pic_Normal_Size_Max is sent unchanged. Above that and up to
            // Pic_Size_Max it is compressed with quality 50. Above Pic_Size_Max, or with accessway
            // 10 and a large image, an 800x1024 thumbnail is sent.
            if (fileInfo.Length > Config.Pic_Normal_Size_Max || (session.accessway == 10 && isLarge))
            {
              byte[] array2;
              if (fileInfo.Length > Config.Pic_Size_Max || (session.accessway == 10 && isLarge))
              {
                array2 = CImageLibrary.GetThumbnail(text, 800, 1024);
              }
              else
              {
                array2 = CImageLibrary.CompressToBytes(text, 50L);
              }
              result2 = RequestCommon.HttpGetData(url, GetResourceString(368924), array2, text, dictionary);
            }
            else
            {
              result2 = RequestCommon.HttpGetData(url, GetResourceString(368924), text, dictionary);
            }

            // A reply equal to this resource string is not parsed and leaves success unchanged.
            if (string.Compare(GetResourceString(25694), result2) != 0)
            {
              JObject jOBJ_RESULT = JsonConvert.DeserializeObject(result2) as JObject;
              // A true flag breaks the loop before success is set, so the remaining files are not
              // sent.
              if (CheckData.Check_Bool(jOBJ_RESULT[GetResourceString(25720)]))
              {
                break;
              }
              result.success = true;
            }
          }

          // Posting only while cbp has a handle and is not disposed keeps BeginInvoke from
          // failing.
          if (cbp.IsHandleCreated && !cbp.IsDisposed)
          {
            cbp.BeginInvoke(new Action(result.OnUploadComplete));
          }
        }
        catch (Exception ex)
        {
          LogHelper.Log(GetResourceString(24074) + ex.ToString());
        }
      }

      internal static string GetResourceString(int id)
      {
        // Looks up the id in the shared string table and casts the result to string.
        return (string)ResourceLookup.StringTable.kfkltptokUF(id);
      }
    }

    # endregion
  }
}
