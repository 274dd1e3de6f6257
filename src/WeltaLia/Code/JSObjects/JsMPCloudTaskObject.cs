/*
 * Handlers for V8 calls from the embedded Chromium page that open native WinForms windows. All but
 * OpenTaskWindow first require a first argument that parses as a single JSON object. Each then
 * builds and shows its form inside a delegate passed to an Invoke call. Forms are linked back
 * either through Notice.ExecuteJavaScript, as a constructor argument or event handler, or by
 * attaching this object's OnFormExecute to their CfrV8HandlerExec event. Every handler catches its
 * own exceptions and logs them through Loger.Error instead of letting them reach the caller.
 */
using System;
using Chromium;
using System.Windows.Forms;
using WeltaLia.Code;
using Chromium.Remote;
using Chromium.WebBrowser;
using WeltaLia.Forms;
using WeltaLia.Code.MPClientAPI;
using Newtonsoft.Json.Linq;
using Chromium.Remote.Event;
using Newtonsoft.Json;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsMPCloudTaskObject : JSObject
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this handler, so it always runs as its own method
        /// and stack frame; the same attribute is on every handler here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowDevice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call from the page with a null or empty argument array ends the handler
                // silently, with nothing shown.
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                // The first argument's text must be JSON for one object. The literal null yields
                // null and returns below, while malformed text or an array throws into the catch,
                // so no window opens in either case.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    // The form is handed Notice.ExecuteJavaScript as a delegate, which is its
                    // route for sending results back to the page.
                    frmDevice frm = new frmDevice(Notice.ExecuteJavaScript);
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                // The handler returns normally after logging, so a failure shows no window and
                // raises nothing further.
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowVideoSecurity(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    frmVideoSecurity frm = new frmVideoSecurity();
                    // Attaching OnFormExecute forwards the form's CfrV8HandlerExec events to this
                    // object, the same link used by the VR panorama, senior settings, auto
                    // exhibition and material library windows.
                    frm.CfrV8HandlerExec += OnFormExecute;
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowGlobalBeauty(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    frmGlobalBeauty frm = new frmGlobalBeauty(Notice.ExecuteJavaScript);
                    // Each geometry field is turned into text before conversion, so a number and a
                    // numeric string from the page look the same to the To helpers; for example,
                    // 120 and "120" both arrive as "120".
                    frm.Top = ToTop(data["top"].ToString());
                    frm.Left = ToLeft(data["left"].ToString()); ;
                    frm.Width = ToWidth(data["width"].ToString()); ;
                    frm.Height = ToHeight(data["height"].ToString()); ;
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowAutoExhibition(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                // If the title key is missing, data["title"] is null and ToString throws into the
                // catch. A JSON null or empty title gives an empty string and returns quietly. In
                // every case no window opens.
                if (string.IsNullOrEmpty(data["title"].ToString()))
                    return;
                Invoke(new Action(() =>
                {
                    frmAutoExhibition frmAutoExhibition = new frmAutoExhibition(data["title"].ToString());
                    frmAutoExhibition.Show();
                    frmAutoExhibition.CfrV8HandlerExec += OnFormExecute;
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenTaskWindow(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // No arguments are checked here, so any call, with or without data, runs
                // ShowTaskWindow through Invoke.
                Invoke(new Action(ShowTaskWindow));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowColorMixing(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                // The same title gate as the auto exhibition handler applies: a missing key throws
                // into the catch, and an empty value returns before anything is built.
                if (string.IsNullOrEmpty(data["title"].ToString()))
                    return;
                Invoke(new Action(() =>
                {
                    FaceColormixingForm frm = new FaceColormixingForm();
                    frm.Top = ToTop(data["top"].ToString());
                    frm.Left = ToLeft(data["left"].ToString());
                    frm.Width = ToWidth(data["width"].ToString());
                    frm.Height = ToHeight(data["height"].ToString());
                    // The Notice subscription has to come before ShowDialog, because ShowDialog
                    // blocks until the modal form closes and anything attached afterwards would
                    // miss the whole session.
                    frm.Notice += Notice.ExecuteJavaScript;
                    frm.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowShareMaterial(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                // Like the other handlers, this dialog is built and shown inside Invoke.
                DialogResult result = DialogResult.None;
                Invoke(new Action(() =>
                {
                frmMPShareMaterial frmmp = new frmMPShareMaterial();
                frmmp.Title = data["title"].ToString();
                // Convert.ToInt32 uses the token's IConvertible value, so 2 and "2" both give 2. A
                // missing key gives a null token, and Convert.ToInt32(null) returns 0; the same
                // applies to platform below.
                frmmp.Type = Convert.ToInt32(data["type"]);
                frmmp.Platform = Convert.ToInt32(data["platform"]);
                // ShowDialog blocks until the dialog closes, and its result is written to the
                // captured local. The check below reads that local, so it only sees the real
                // result if Invoke has run the delegate before returning.
                result = frmmp.ShowDialog();
                }));
                // Only an OK close goes on to the material library. Cancelling or closing the
                // dialog any other way ends the handler here.
                if (result != DialogResult.OK)
                    return;
                // The library window is skipped when ownerForm has no window handle yet or has
                // been disposed, because Invoke on such a form cannot run the delegate.
                if (!ownerForm.IsHandleCreated || ownerForm.IsDisposed)
                    return;
                ownerForm.Invoke(new Action(() =>
                {
                    frmMPMaterialLibrary frm = new frmMPMaterialLibrary();
                    frm.CfrV8HandlerExec += OnFormExecute;
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowVRPanorama(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    frmVRPanorama frm = new frmVRPanorama();
                    frm.CfrV8HandlerExec += OnFormExecute;
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowSeniorSet(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    frmMPSeniorSet frm = new frmMPSeniorSet();
                    frm.CfrV8HandlerExec += OnFormExecute;
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowDouyinPanel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    frmDouyinPanel frm = new frmDouyinPanel();
                    // The page-notifying callback is attached to Closed, so it fires when the
                    // panel closes, not when it is shown.
                    frm.Closed += Notice.ExecuteJavaScript;
                    frm.Show();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowShippingGoods(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null)
                    return;
                if (e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                Invoke(new Action(() =>
                {
                    frmShippingGoods frm = new frmShippingGoods();
                    // ShowDialog keeps the delegate inside Invoke waiting until the shipping form
                    // closes, unlike the handlers that call Show and return at once.
                    frm.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Loger.Error(ex.ToString());
            }
        }
    }
}
