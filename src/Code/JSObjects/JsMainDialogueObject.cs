/*
 * Handles calls from JavaScript in the embedded Chromium page (V8 handler events) and incoming
 * contact messages, and turns them into work on the WinForms UI thread. Each handler reads its
 * first parameter as a JSON object and checks that a key is present and non-empty. It then pulls
 * out string fields and hands them to a UI method through GlobalUtils.InvokeUI. Saving an image
 * either decodes a data URL or reads a bitmap from the clipboard, then writes it to a path. Every
 * method catches its own exceptions and logs them as a numeric code, a comma and the exception
 * text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using WCClient.Code;
using System.Drawing;
using WCClient.Resources.Res;
using System.Runtime.CompilerServices;
using Chromium.WebBrowser;
using Chromium;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using Chromium.Remote;

namespace WCClient.Code.JSObjects
{
  public partial class JsMainDialogueObject : JSObject
  {
    //
    // Summary:
    //     联系人消息
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnContactMessage(MessageItem msg, bool ismore = false)
    {
      try
      {
        // Only member-type messages go on; a null message or any other type is dropped without
        // logging.
        if (msg == null || msg.Type != MessageType.Member)
          return;
        // AppendContactMessage runs through InvokeUI so it executes on the UI thread; ismore is
        // captured and passed on unchanged.
        GlobalUtils.InvokeUI((Action) (() => this.AppendContactMessage(msg, ismore)), (Action) null);
      }
      catch (Exception ex)
      {
        // The log line is the code, a comma, then the full exception text, for example
        // 163806,System.NullReferenceException: followed by the stack.
        this.Log(string.Format("{0},{1}", (object) 163806, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFileUploadRequest(object sender, CfrV8HandlerExecuteEventArgs e)
    {
      try
      {
        // JavaScript must pass at least one argument; its string form is parsed as JSON.
        if (e.Parameters == null || e.Parameters.Length == 0)
          return;
        JObject data = JsonConvert.DeserializeObject<JObject>(e.Parameters[0].ToString());
        // A missing or empty id ends the request before any dialog is shown.
        if (data == null || data["id"] == null || IcsStringHelper.IsNullOrEmpty(data["id"].ToString()))
          return;
        // The indexer returns null for an absent key, so a payload without sl or tl throws on
        // ToString here and ends in the log below.
        string sl = data["sl"].ToString();
        string tl = data["tl"].ToString();
        string txt = data["id"].ToString();
        // Only the id reaches the upload dialog; it is copied to txt so the lambda captures a
        // plain string.
        GlobalUtils.InvokeUI((Action) (() => this.FileUploadDialog(txt)), (Action) null);
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 163888, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveClipboardImage(string url, string savepath)
    {
      try
      {
        // The whole body runs on the UI thread because WinForms clipboard access needs an STA
        // thread.
        GlobalUtils.InvokeUI((Action) (() =>
        {
          IDataObject dataObject = Clipboard.GetDataObject();
          Image image = (Image) null;
          // A url containing the <DataURL> marker is decoded directly; otherwise the clipboard
          // bitmap is used if one is present.
          if (url.Contains("<DataURL>"))
          {
            image = ADODBStreamHelper.DataURLToImage(url);
          }
          else if (dataObject.GetDataPresent(DataFormats.Bitmap))
            image = (Image) dataObject.GetData(DataFormats.Bitmap);
          image.Save(savepath);
        }), (Action) null);
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 163962, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveImageOnUI(string url, string savepath)
    {
      try
      {
        // Wraps SaveImage so that it starts on the UI thread.
        GlobalUtils.InvokeUI((Action) (() => this.SaveImage(url, savepath)), (Action) null);
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 163962, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveImage(string url, string savepath)
    {
      try
      {
        Image img = (Image) null;
        // Data URLs are decoded and written on the calling thread, with no clipboard access.
        if (url.Contains("<DataURL>"))
        {
          img = ADODBStreamHelper.DataURLToImage(url);
          ImageEncoder.EncoderSaveImage(img, savepath);
        }
        else
        {
          // Only the clipboard path is moved to the UI thread, for the same STA reason as in
          // SaveClipboardImage.
          GlobalUtils.InvokeUI((Action) (() =>
          {
            IDataObject dataObject1 = Clipboard.GetDataObject();
            Image image = (Image) null;
            if (url.Contains("<DataURL>"))
            {
              image = ADODBStreamHelper.DataURLToImage(url);
            }
            else if (dataObject1.GetDataPresent(DataFormats.Bitmap))
              image = (Image) dataObject1.GetData(DataFormats.Bitmap);
            // Written through ImageEncoder.EncoderSaveImage rather than Image.Save, which
            // SaveClipboardImage uses.
            ImageEncoder.EncoderSaveImage(image, savepath);
          }), (Action) null);
        }
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 164026, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnOpenContact(object sender, CfrV8HandlerExecuteEventArgs e)
    {
      try
      {
        if (e.Parameters == null || e.Parameters.Length == 0)
          return;
        JObject jobject = JsonConvert.DeserializeObject<JObject>(e.Parameters[0].ToString());
        if (jobject == null)
          return;
        // The explicit string cast gives null when uin is absent, so the empty check also covers a
        // missing key.
        string uin = (string) jobject["uin"];
        if (IcsStringHelper.IsNullOrEmpty(uin))
          return;
        // username is not checked and may be null when passed on.
        string username = (string) jobject["username"];
        GlobalUtils.InvokeUI((Action) (() => this.OpenContactDialogue(uin, username)), (Action) null);
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 164108, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnTicketReceived(object sender, CfrV8HandlerExecuteEventArgs e)
    {
      try
      {
        if (e.Parameters == null || e.Parameters.Length == 0)
          return;
        JObject jobject = JsonConvert.DeserializeObject<JObject>(e.Parameters[0].ToString());
        if (jobject == null)
          return;
        string uin = (string) jobject["uin"];
        if (IcsStringHelper.IsNullOrEmpty(uin))
          return;
        string username = (string) jobject["username"];
        string msgid = (string) jobject["msgid"];
        string ticket = (string) jobject["ticket"];
        // Shows a fixed tip on the main form, called from the handler's thread and not through
        // InvokeUI.
        GlobalUtils.ShowTip(this.mainForm, "Ticket updated");
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 164272, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFriendVerify(object sender, CfrV8HandlerExecuteEventArgs e)
    {
      try
      {
        if (e.Parameters == null || e.Parameters.Length == 0)
          return;
        JObject jobject = JsonConvert.DeserializeObject<JObject>(e.Parameters[0].ToString());
        if (jobject == null)
          return;
        string uin = (string) jobject["uin"];
        if (IcsStringHelper.IsNullOrEmpty(uin))
          return;
        string username = (string) jobject["username"];
        string ticket = (string) jobject["ticket"];
        string encryptname = (string) jobject["encryptname"];
        string alias = (string) jobject["alias"];
        // All five strings go to ShowFriendVerify; only uin is checked, so the others may be null.
        GlobalUtils.InvokeUI((Action) (() => this.ShowFriendVerify(uin, username, ticket, encryptname, alias)), (Action) null);
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 164272, (object) ex.ToString()));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFriendVerifyMessage(object sender, CfrV8HandlerExecuteEventArgs e)
    {
      try
      {
        if (e.Parameters == null || e.Parameters.Length == 0)
          return;
        JObject jobject = JsonConvert.DeserializeObject<JObject>(e.Parameters[0].ToString());
        if (jobject == null)
          return;
        string uin = (string) jobject["uin"];
        if (IcsStringHelper.IsNullOrEmpty(uin))
          return;
        string username = (string) jobject["username"];
        string msgid = (string) jobject["msgid"];
        string ticket = (string) jobject["ticket"];
        string encryptname = (string) jobject["encryptname"];
        string alias = (string) jobject["alias"];
        // Adds msgid to the friend-verify fields and passes them in the order uin, username,
        // msgid, ticket, encryptname, alias.
        GlobalUtils.InvokeUI((Action) (() => this.ShowFriendVerifyMessage(uin, username, msgid, ticket, encryptname, alias)), (Action) null);
      }
      catch (Exception ex)
      {
        this.Log(string.Format("{0},{1}", (object) 164396, (object) ex.ToString()));
      }
    }
  }
}
