/*
 * Handlers that a page's JavaScript calls through Chromium V8 to upload a file, share material,
 * edit a template or start a background task. Each takes a JSON object as its first argument,
 * checks it, may show a Windows Forms dialog, and then hands the rest of the work to a method on a
 * state object: directly on another thread, or through a helper given XKgmUTnCUO6. The Notify
 * methods send results back to the page by running EventManager.notify scripts. GetString supplies
 * the JSON keys and log prefixes by numeric id.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        private void UploadFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing and returns no value to the script.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var d = new zu();
                    d.dwn = this;
                    // Malformed JSON, or JSON that is not an object, throws here and goes to the
                    // catch below. A literal null comes back as null and is handled on the next
                    // line.
                    d.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                        return;
                    // A non-empty value under key id 9410 is required. All four handlers read this
                    // same key.
                    if (string.IsNullOrEmpty(CheckData.Check_String(d.data[GetString(9410)])))
                        return;
                    d.ofd = new OpenFileDialog();
                    // OpenFileDialog throws ArgumentException on a badly formed filter string, and
                    // the catch below logs it.
                    d.ofd.Filter = (string)HaKOnyr8lXEb5CrVx1X4();
                    // If the user cancels, the method returns without telling the page.
                    if (d.ofd.ShowDialog() != DialogResult.OK)
                        return;
                    d.type = CheckData.Check_String(d.data[GetString(105738)]);
                    d.filename = d.ofd.FileName;
                    var file = new System.IO.FileInfo(d.filename);
                    // The type chooses the limit: when this check on the type and a fixed string
                    // passes, KF_Size_Max applies; otherwise App_Size_Max does.
                    if (B65rrJr8UZ5w7oHTrP9n(d.type, GetString(121272)))
                    {
                        // The comparison is a strict greater-than. For example, with a limit of
                        // 100 a value of 100 goes on, while 101 is rejected.
                        if (JY6Fb1r8iLpRoMywqUgf(file) > Config.KF_Size_Max)
                        {
                            ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('clk.tpl.search',", ytMifur8sZq0KVD0XZMT(), ");"));
                            // A rejected file is reported to the page through the 'clk.tpl.search'
                            // event and never reaches d.dwo.
                            return;
                        }
                    }
                    else if (JY6Fb1r8iLpRoMywqUgf(file) > Config.App_Size_Max)
                    {
                        ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('clk.tpl.search',", FXdF2sr8OhE1vBgrNwxo(), ");"));
                        return;
                    }
                    // BeginInvoke is called with no callback and no EndInvoke, so this handler
                    // returns at once and the catch below does not see errors raised inside d.dwo.
                    new Action(d.dwo).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here. It is logged with its full stack trace and nothing is
                // rethrown into the V8 call.
                LogHelper.Log(GetString(127722) + ex.ToString());
            }
        }

        private void ShareMaterial(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var d = new zw();
                    d.dwr = this;
                    d.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                        return;
                    d.frmmp = new frmMPShareMaterial();
                    // The form gets the required string key and two integer keys (9424, 9448)
                    // before it is shown.
                    iZxDc6r8cfaxHp1PoHKY(d.frmmp, CheckData.Check_String(d.data[GetString(9410)]));
                    RBEkNSr8KP3qY1ujGLgV(d.frmmp, CheckData.Check_Int(d.data[GetString(9424)]));
                    WBXpv9r8k2rPridJIEmm(d.frmmp, CheckData.Check_Int(d.data[GetString(9448)]));
                    if (upXwfcr8FfK0HPVBqSsh(d.frmmp) != DialogResult.OK)
                        return;
                    // The work goes ahead only when the first check on XKgmUTnCUO6 passes and the
                    // second does not.
                    if (!QiRn1Er8DpHJmvoKrcfG(XKgmUTnCUO6) || ySvWPRr8Y34MkNxd6cAj(XKgmUTnCUO6))
                        return;
                    // Unlike UploadFile, this handler passes the work to a helper together with
                    // XKgmUTnCUO6 instead of starting a thread itself.
                    AAedhmr8BIfHTeg6HPnU(XKgmUTnCUO6, new Action(d.dws));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(127764) + ex.ToString());
            }
        }

        private void EditTemplate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var d = new zx();
                    d.dwt = this;
                    d.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                        return;
                    d.frmmp = new frmMPTemplate();
                    // This is the same flow as ShareMaterial, but the form gets only the one
                    // string value.
                    s9Yim0r8jdRXegMX0y1Z(d.frmmp, CheckData.Check_String(d.data[GetString(9410)]));
                    if (upXwfcr8FfK0HPVBqSsh(d.frmmp) != DialogResult.OK)
                        return;
                    if (!QiRn1Er8DpHJmvoKrcfG(XKgmUTnCUO6) || ySvWPRr8Y34MkNxd6cAj(XKgmUTnCUO6))
                        return;
                    AAedhmr8BIfHTeg6HPnU(XKgmUTnCUO6, new Action(d.dwu));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(127818) + ex.ToString());
            }
        }

        private void StartBackgroundTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var d = new zy();
                    d.dwv = this;
                    d.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                        return;
                    // The key check is the same as in UploadFile, but no dialog or size check
                    // comes before the background start.
                    if (string.IsNullOrEmpty(CheckData.Check_String(d.data[GetString(9410)])))
                        return;
                    new Action(d.dww).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(127872) + ex.ToString());
            }
        }

        /// <summary>
        /// The payload string is spliced straight into the script, so it must already be a valid
        /// JavaScript expression.
        /// </summary>
        private void NotifySearch()
        {
            ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('clk.tpl.search',", Yd80Xor8QGJ3PmNB32hZ(), ");"));
        }
        private void NotifyImport()
        {
            ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('clk.tpl.search',", wJq9N2r84doup06t8qtI(), ");"));
        }
        /// <summary>
        /// This produces the same script as NotifySearch and NotifyTemplateAssign.
        /// </summary>
        private void NotifyTemplateSearch()
        {
            ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('clk.tpl.search',", Yd80Xor8QGJ3PmNB32hZ(), ");"));
        }

        private void NotifyTemplateAssign()
        {
            ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('clk.tpl.search',", Yd80Xor8QGJ3PmNB32hZ(), ");"));
        }

        /// <summary>
        /// This is the only notifier here that uses an event other than 'clk.tpl.search'.
        /// </summary>
        private void NotifyBatchImport()
        {
            ((WinFormium)XKgmUTnCUO6).Chromium.ExecuteJavascript(string.Concat("EventManager.notify('tpl.ruletext.batchimport',", p10Dx0r8nBCDKhdgQAae(), ");"));
        }

        internal static string GetString(int id)
        {
            // The cast lets a null result through as null, but a non-string result would throw
            // InvalidCastException.
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
