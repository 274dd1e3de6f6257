/*
 * Runs a file upload off the UI thread and reports the outcome to the embedded browser page.
 * uq.dmk sends the request, parses the JSON reply into an UploadState, and queues
 * UploadState.ShowResult onto the host form's UI thread. ShowResult then runs a failure script, or
 * passes the server value, length and type to a frame script. up.dmi separately picks one of two
 * frame scripts by its success flag.
 */
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Forms;

namespace MiniAppBridge {
  internal partial class MiniAppJsBridge : Chromium.WebBrowser.JSObject {
    private sealed partial class up {
      internal void dmi() {
        var frame = ((WinFormium)dmh.dmf.OtBm3wPiLJk).Chromium.Browser.GetFrame(Text(19246));
        if (success) {
          frame.ExecuteJavaScript(Text(403848));
        } else {
          frame.ExecuteJavaScript(Text(403940));
        }
      }

      /// <summary>
      /// Each Text helper turns a numeric id into a script or key string through the same lookup.
      /// </summary>
      private static string Text(int id) {
        return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
      }
    }

    private sealed class uq {
      public MiniAppJsBridge dmj;
      public string filename;
      public int length;
      public string type;

      internal void dmk() {
        try {
          UploadState state = new UploadState();
          state.Request = this;
          string response = ((frmSetting)dmj.OtBm3wPiLJk).MiniHttpRequest(Text(138596), null, filename, Text(112348));
          state.success = false;
          state.jData = null;
          // Only a reply that differs from this fixed string is parsed; a matching reply leaves
          // success false and jData null.
          if (string.Compare(response, Text(27596)) != 0) {
            state.jData = JsonConvert.DeserializeObject<JObject>(response);
            // The upload counts as successful only when the reply's flag field reads as false.
            if (!CheckData.Check_Bool(state.jData[Text(27622)])) {
              state.success = true;
            }
          }
          Control form = (Control)dmj.OtBm3wPiLJk;
          // BeginInvoke needs a created, live handle; otherwise the result is dropped and no
          // script runs.
          if (form.IsHandleCreated && !form.IsDisposed) {
            form.BeginInvoke(new Action(state.ShowResult));
          }
        } catch (Exception ex) {
          LogHelper.Log(Text(404032) + ex.ToString());
        }
      }

      private static string Text(int id) {
        return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
      }
    }

    private sealed class UploadState {
      public bool success;
      public JObject jData;
      public MiniAppJsBridge.uq Request;

      internal void ShowResult() {
        BrowserCore browser = ((WinFormium)Request.dmj.OtBm3wPiLJk).Chromium;
        if (!success) {
          browser.ExecuteJavascript(Text(43056) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.sHZJRRdhtO() + Text(8526));
          return;
        }
        JObject result = new JObject();
        // jData is non-null here because success is set only after a reply was parsed.
        result.Add(Text(115048), (JToken)jData[Text(27676)].ToString());
        result.Add(Text(404088), (JToken)Request.length);
        result.Add(Text(105738), (JToken)Request.type);
        browser.Browser.GetFrame(Text(19246)).ExecuteJavaScript(Text(404098) + JsonConvert.SerializeObject(result) + Text(702));
        browser.ExecuteJavascript(Text(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.Q9uJ8VRVfl() + Text(8526));
      }

      private static string Text(int id) {
        return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
      }
    }
  }
}
