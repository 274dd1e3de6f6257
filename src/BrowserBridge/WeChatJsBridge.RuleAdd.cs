/*
 * Sends reply-rule data through the host settings form's token HTTP request and turns the JSON
 * reply into browser script calls. Each request worker parses the response and, when the host form
 * still has a live handle, queues a result worker with BeginInvoke on that form. A response that
 * is not a JSON object queues a status method on the bridge instead. The result workers reach the
 * bridge's Host and replyRules through their Owner chain, and ProcessReplyRules may put one new
 * rule at the front of that list. AltRuleMatchState holds static one-line wrappers around casts,
 * lookups and script calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace BrowserBridge
{
  internal partial class WeChatJsBridge : Chromium.WebBrowser.JSObject
  {
    private sealed partial class AltRuleMatchState
    {
      internal static bool AlwaysTrue()
      {
        return true;
      }

      internal static bool AlwaysFalse()
      {
        return false;
      }

      /// <summary>
      /// Returns the table entry as object, so each caller must cast it to string.
      /// </summary>
      internal static object GetStringResource(int a)
      {
        return StringResources.StringTable.uh64Pyi0bfp(a);
      }

      /// <summary>
      /// A key missing from the JObject yields null, not an exception; a non-JObject argument
      /// throws InvalidCastException.
      /// </summary>
      internal static object GetJsonValue(object a, object b)
      {
        return ((JObject)a)[(string)b];
      }

      internal static bool IsTrueValue(object a)
      {
        return CheckData.Check_Bool(a);
      }

      internal static object GetChromiumBrowser(object a)
      {
        return ((Net.HtmlUI.WinFormium)a).Chromium;
      }

      internal static object GetHostContext()
      {
        return AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9();
      }

      /// <summary>
      /// string.Concat treats null parts as empty strings, so a null argument does not throw.
      /// </summary>
      internal static object ConcatStrings(object a, object b, object c)
      {
        return string.Concat((string)a, (string)b, (string)c);
      }

      internal static bool ExecuteScript(object a, object b)
      {
        // Passes on the bool result of ExecuteJavascript unchanged.
        return ((Chromium.WebBrowser.BrowserCore)a).ExecuteJavascript((string)b);
      }

      internal static int GetReplyType(object a)
      {
        return ((ReplyRuleItem)a).replytype;
      }

      internal static long GetReplyId(object a)
      {
        return ((ReplyRuleItem)a).id;
      }

      /// <summary>
      /// Throws ArgumentOutOfRangeException unless 0 &lt;= b &lt; Count.
      /// </summary>
      internal static void RemoveReplyRuleAt(object a, int b)
      {
        ((List<ReplyRuleItem>)a).RemoveAt(b);
      }

      internal static int GetReplyRuleCount(object a)
      {
        return ((List<ReplyRuleItem>)a).Count;
      }

      internal static object GetSessionContext()
      {
        return AppContextHolder.ckoHg1SnKbxCSY1XYd.yeVHGfL7kZ();
      }

      internal static object GetCoreBrowser(object a)
      {
        return ((Chromium.WebBrowser.BrowserCore)a).Browser;
      }

      /// <summary>
      /// Finds a frame by name and returns it uncast; ExecuteFrameScript runs script in such a
      /// frame.
      /// </summary>
      internal static object GetFrameByName(object a, object b)
      {
        return ((Chromium.CfxBrowser)a).GetFrame((string)b);
      }

      internal static void ExecuteFrameScript(object a, object b)
      {
        ((Chromium.CfxFrame)a).ExecuteJavaScript((string)b);
      }
    }

    private sealed class AccessTokenRequestWorker
    {
      /// <summary>
      /// data is the request body; Owner gives access to the host form and to replyRules.
      /// </summary>
      public JObject data;
      public WeChatJsBridge Owner;

      internal void RequestAccessToken()
      {
        // Any exception from the cast, the request, parsing or BeginInvoke is logged with a
        // prefix, and nothing is queued to the UI.
        try
        {
          // Host must be a frmSetting, or the cast throws and the catch block logs the error.
          var jsonRes = ((frmSetting)this.Owner.Host).WeChat_Token_WbHttpRequest((string)StringResources.StringTable.uh64Pyi0bfp(140654), this.data, "");
          // The response is processed only when it differs from this table string; when they
          // match, nothing further happens.
          bool IsResUrl = string.Compare((string)StringResources.StringTable.uh64Pyi0bfp(25222), jsonRes) != 0;
          if (IsResUrl)
          {
            var worker = new ReplyRuleWorker();
            worker.Owner = this;
            // The as-cast gives null when the JSON's top level is an array or a scalar rather than
            // an object.
            worker.JsonObject = JsonConvert.DeserializeObject(jsonRes) as JObject;
            // BeginInvoke needs a created, undisposed handle, so the form's state is checked
            // before anything is queued.
            bool IsClosed = !this.Owner.Host.IsHandleCreated || this.Owner.Host.IsDisposed;
            if (!IsClosed)
            {
              bool IsNoInfo = worker.JsonObject == null;
              if (IsNoInfo)
              {
                this.Owner.Host.BeginInvoke(new Action(this.Owner.SendClosedStatus));
              }
              else
              {
                this.Owner.Host.BeginInvoke(new Action(worker.ProcessReplyRules));
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogHelper.Log((string)StringResources.StringTable.uh64Pyi0bfp(141966) + ex.ToString());
        }
      }
    }

    private sealed class ReplyRuleWorker
    {
      public JObject JsonObject;
      public AccessTokenRequestWorker Owner;

      internal void ProcessReplyRules()
      {
        var host = this.Owner.Owner.Host;
        // When this field reads as true, only a status script runs and the rule list is left
        // unchanged.
        bool flag = CheckData.Check_Bool(this.JsonObject[(string)StringResources.StringTable.uh64Pyi0bfp(25248)]);
        if (flag)
        {
          // The value of a second field, compared with a table string, picks which context value
          // goes between the same prefix and suffix.
          bool flag2 = this.JsonObject[(string)StringResources.StringTable.uh64Pyi0bfp(25266)].ToString() == (string)StringResources.StringTable.uh64Pyi0bfp(189364);
          if (flag2)
          {
            host.Chromium.ExecuteJavascript((string)StringResources.StringTable.uh64Pyi0bfp(40136) + (string)AppContextHolder.ckoHg1SnKbxCSY1XYd.GQZHtrUmrW() + (string)StringResources.StringTable.uh64Pyi0bfp(7868));
          }
          else
          {
            host.Chromium.ExecuteJavascript((string)StringResources.StringTable.uh64Pyi0bfp(40136) + (string)AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9() + (string)StringResources.StringTable.uh64Pyi0bfp(7868));
          }
          return;
        }
        // The rule field is read twice: here it is parsed into a ReplyRuleItem, and below its raw
        // text is embedded in a frame script.
        var replyruleitem = JsonConvert.DeserializeObject<ReplyRuleItem>(this.JsonObject[(string)StringResources.StringTable.uh64Pyi0bfp(25302)].ToString());
        // Only items with replytype 2 are inserted into the list.
        bool flag3 = replyruleitem != null && replyruleitem.replytype == 2;
        if (flag3)
        {
          var replyrulelist = new List<ReplyRuleItem>();
          replyrulelist.Add(replyruleitem);
          // Builds a new list instead of changing the old one; for example, [A, B] becomes [new,
          // A, B].
          this.Owner.Owner.replyRules = replyrulelist.Concat(this.Owner.Owner.replyRules).ToList();
        }
        // Runs a script on the main browser first, then the item JSON goes to the named frame
        // between two table strings.
        host.Chromium.ExecuteJavascript((string)StringResources.StringTable.uh64Pyi0bfp(109888) + (string)AppContextHolder.ckoHg1SnKbxCSY1XYd.P0kc6gmTlK() + (string)StringResources.StringTable.uh64Pyi0bfp(7868));
        host.Chromium.Browser.GetFrame((string)StringResources.StringTable.uh64Pyi0bfp(16998)).ExecuteJavaScript((string)StringResources.StringTable.uh64Pyi0bfp(396770) + this.JsonObject[(string)StringResources.StringTable.uh64Pyi0bfp(25302)].ToString() + (string)StringResources.StringTable.uh64Pyi0bfp(500));
      }
    }

    private sealed class AccessTokenRetryWorker
    {
      public JObject data;
      public WeChatJsBridge Host;

      internal void RequestAccessTokenRetry()
      {
        try
        {
          // Uses a different request key from RequestAccessToken but handles the response the same
          // way.
          var jsonRes = ((frmSetting)this.Host.Host).WeChat_Token_WbHttpRequest((string)StringResources.StringTable.uh64Pyi0bfp(140620), this.data, "");
          bool IsResUrl = string.Compare((string)StringResources.StringTable.uh64Pyi0bfp(25222), jsonRes) != 0;
          if (IsResUrl)
          {
            var worker = new ReplyNotifyWorker();
            worker.Owner = this;
            worker.JsonData = JsonConvert.DeserializeObject(jsonRes) as JObject;
            bool IsClosed = !this.Host.Host.IsHandleCreated || this.Host.Host.IsDisposed;
            if (!IsClosed)
            {
              bool IsNoInfo = worker.JsonData == null;
              if (IsNoInfo)
              {
                // If the response does not parse to an object, SendSavedStatus is queued in place
                // of SendNotification.
                this.Host.Host.BeginInvoke(new Action(this.Host.SendSavedStatus));
              }
              else
              {
                this.Host.Host.BeginInvoke(new Action(worker.SendNotification));
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogHelper.Log((string)StringResources.StringTable.uh64Pyi0bfp(142028) + ex.ToString());
        }
      }
    }

    private sealed partial class ReplyNotifyWorker
    {
      public JObject JsonData;
      public AccessTokenRetryWorker Owner;

      internal void SendNotification()
      {
        var host = this.Owner.Host.Host;
        // The same flag field as in ProcessReplyRules picks one of two prefixed scripts, and both
        // share one suffix.
        bool flag = CheckData.Check_Bool(this.JsonData[(string)StringResources.StringTable.uh64Pyi0bfp(25248)]);
        if (flag)
        {
          host.Chromium.ExecuteJavascript((string)StringResources.StringTable.uh64Pyi0bfp(40136) + (string)OpBCus5UcPlq0T99bNBf() + (string)StringResources.StringTable.uh64Pyi0bfp(7868));
        }
        else
        {
          host.Chromium.ExecuteJavascript((string)StringResources.StringTable.uh64Pyi0bfp(109888) + (string)IRc56k5UE3XhQxlrbW2X() + (string)StringResources.StringTable.uh64Pyi0bfp(7868));
        }
      }
    }
  }
}
