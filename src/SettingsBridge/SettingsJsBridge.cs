/*
 * Exposes a set of named callbacks to script running in a Chromium page through a JSObject
 * subclass. The constructor binds twenty names, each looked up by numeric id through
 * KC2O00r50kktTDjSvA4p, to instance handlers. Each handler shown here reads the first script
 * argument as JSON into a per-call state object, together with a reference back to this bridge. It
 * then passes a System.Action bound to that state to FkCDrdr52vFqY95jq7lA. An exception anywhere
 * in a handler is caught and its text passed, with a per-handler string, to LpKeoAr59QKnINWN0QOR,
 * so no handler rethrows into the browser callback.
 */
namespace SettingsBridge {
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Chromium;
    using Chromium.Remote;
    using Chromium.Remote.Event;
    using ICSharpCode.SharpZipLib.Zip;
    using System.IO;
    using WCClient.Code.Models;
    using NPOI.Util;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Converters;

    internal partial class SettingsJsBridge : Chromium.WebBrowser.JSObject {
        /// <summary>
        /// Forwards the numeric id unchanged to I39m704EPVs and returns its string; every name and
        /// message text in this class comes through here.
        /// </summary>
        private static string KC2O00r50kktTDjSvA4p(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        
        
        /// <summary>
        /// Holds the frmSetting passed to the constructor, typed as object; HandleImageSelect reads
        /// from it through M6n2fhr5kZ2OUDRMjJ2E when a chosen file is over the size limit.
        /// </summary>
        private object settingForm;

        /// <summary>
        /// One of four untyped slots that the constructor sets to null before any handler is
        /// registered.
        /// </summary>
        private object jsonData1;

        private object jsonData2;

        private object jsonData3;
        
        private object jsonData4;

        /// <summary>
        /// Starts as null; nothing in this class assigns it.
        /// </summary>
        private System.Collections.Generic.List<WCClient.Code.Models.ReplyRuleItem> replyRules = null;

        /// <summary>
        /// Stores the form and clears the four JSON slots first, then attaches the handlers. Each
        /// registration pairs NcAfg7r5eFCFqrOa0mVf, given this object and a name from the string
        /// table, with S13SB4r5qHv05UOYvuJF, which takes a CfrV8HandlerExecuteEventHandler. The ids
        /// differ per line, so each handler is reached under its own name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingsJsBridge(WCClient.Forms.frmSetting settingForm) {

            this.settingForm = settingForm;

            this.jsonData4 = null;
            this.jsonData3 = null;
            this.jsonData2 = null;
            this.jsonData1 = null;

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(136868)), new CfrV8HandlerExecuteEventHandler(this.vhXmZdEBESj));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(136880)), new CfrV8HandlerExecuteEventHandler(this.kyYmZLoue78));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(152898)), new CfrV8HandlerExecuteEventHandler(this.eKEmZTc1laN));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(152930)), new CfrV8HandlerExecuteEventHandler(this.lKFmZNododB));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(152960)), new CfrV8HandlerExecuteEventHandler(this.IFsmZXWRQvS));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(152994)), new CfrV8HandlerExecuteEventHandler(this.oNsmZKSiJHh));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153014)), new CfrV8HandlerExecuteEventHandler(this.GDkmZnHTWnO));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153040)), new CfrV8HandlerExecuteEventHandler(this.AiymZ5WgNyv));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153066)), new CfrV8HandlerExecuteEventHandler(this.AtJmZbohhxx));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153100)), new CfrV8HandlerExecuteEventHandler(this.HandleJsCall1));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153126)), new CfrV8HandlerExecuteEventHandler(this.jJvmZDGjcaT));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153168)), new CfrV8HandlerExecuteEventHandler(this.UaxmZVjcywh));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153200)), new CfrV8HandlerExecuteEventHandler(this.sa2mZGhEc6U));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153234)), new CfrV8HandlerExecuteEventHandler(this.HandleJsCall6));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153276)), new CfrV8HandlerExecuteEventHandler(this.HandleJsCall5));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153310)), new CfrV8HandlerExecuteEventHandler(this.HandleJsCall4));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153344)), new CfrV8HandlerExecuteEventHandler(this.HandleJsCall3));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153374)), new CfrV8HandlerExecuteEventHandler(this.HandleImageSelect));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(153396)), new CfrV8HandlerExecuteEventHandler(this.HandleJsCall2));

            S13SB4r5qHv05UOYvuJF(NcAfg7r5eFCFqrOa0mVf(this, KC2O00r50kktTDjSvA4p(112348)), new CfrV8HandlerExecuteEventHandler(this.CH5mZ4Le9LL));
        }

        /// <summary>
        /// Bails out silently when the argument array is null or empty. Otherwise it parses element
        /// 0 as a JSON object and hands state.fbx to FkCDrdr52vFqY95jq7lA with two null arguments.
        /// For example, an argument of {"a":1} yields a JObject with one property and the action is
        /// passed on. An argument of the JSON text null deserializes to null, so nothing is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleJsCall1(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                // A fresh state object per call means the deferred action reads this call's data,
                // never data from an earlier or later call.
                var state = new SettingsJsBridge.apt();

                state.fbw = this;
                // A null first element makes ToString throw, and non-object JSON such as [1] or
                // malformed text throws during parsing; both land in the catch below.
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    FkCDrdr52vFqY95jq7lA(new System.Action(state.fbx), null, null);
                }
            }

            } catch (System.Exception ex) {

                // The message id differs in each handler, so the caught text can be told apart by
                // which handler failed.
                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(153428), ex.ToString()));
            }
        }

        /// <summary>
        /// Same flow as HandleJsCall1, with apw as the state type and state.fcb as the action
        /// passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleJsCall2(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                var state = new SettingsJsBridge.apw();

                state.fca = this;
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    FkCDrdr52vFqY95jq7lA(new System.Action(state.fcb), null, null);
                }
            }

            } catch (System.Exception ex) {

                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(153496), ex.ToString()));
            }
        }

        /// <summary>
        /// Parses the argument like the other handlers, then tests one value taken from it under
        /// the key with id 9410. Only when i3oKkLr5UrhGhLcsu7k9 reports false for that value does
        /// it show a file dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleImageSelect(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                var state = new SettingsJsBridge.apy();

                state.fce = this;
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    if (!i3oKkLr5UrhGhLcsu7k9(gnraKnr5lLkXAvdM6hHe(zi8u0mr5ygjw1do3sy2H(state.data, KC2O00r50kktTDjSvA4p(9410))))) {

                        // The dialog and the chosen path are kept on the state object, not in
                        // locals, so state.fcf can read them after this method returns.
                        state.ofd = new OpenFileDialog();
                        // The value from J9NoKSr5i3eskjnuJPYS is applied to the dialog before it
                        // is shown.
                        RnnXELr5sHkARbHK8FPJ(state.ofd, J9NoKSr5i3eskjnuJPYS());
                        // Cancelling or closing the dialog without OK ends the handler with no
                        // message and no action.
                        if (tZRj2Xr5OGYEl4cKtwp2(state.ofd) == DialogResult.OK) {
                            state.filename = (string)Ets2jor5ceYaoGN9gZTL(state.ofd);
                            FileInfo fileInfo = new FileInfo(state.filename);
                            // The test is strictly greater than, so a value exactly equal to
                            // Config.Pic_Size_Max is accepted and goes on to state.fcf.
                            if (RSLxBCr5Kgo6lm1gqI3n(fileInfo) > WCClient.Code.Config.Pic_Size_Max) {

                                // For an oversized file, a message joined from three parts is
                                // passed along with a value read from the settings form, and the
                                // chosen file is not handed on.
                                eRmWitr5Yocn5Stj5IOp(M6n2fhr5kZ2OUDRMjJ2E(this.settingForm), wBAh30r5D9hgBbdJT9VM(KC2O00r50kktTDjSvA4p(43056), v2hlrYr5FDc3Y0PQQ3JY(), KC2O00r50kktTDjSvA4p(8526)));
                            }
                            else {

                                // Reached only for an accepted file, with state.filename already
                                // set.
                                FkCDrdr52vFqY95jq7lA(new System.Action(state.fcf), null, null);
                            }
                        }
                    }
                }
            }

            } catch (System.Exception ex) {

                // Exceptions here include any from showing the dialog or from building FileInfo on
                // the chosen path.
                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(145792), ex.ToString()));
            }
        }

        /// <summary>
        /// Same flow as HandleJsCall1, with aos as the state type and state.ezu as the action
        /// passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleJsCall3(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                var state = new SettingsJsBridge.aos();

                state.ezt = this;
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    FkCDrdr52vFqY95jq7lA(new System.Action(state.ezu), null, null);
                }
            }

            } catch (System.Exception ex) {

                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(153570), ex.ToString()));
            }
        }

        /// <summary>
        /// Same flow as HandleJsCall1, with aot as the state type and state.ezw as the action
        /// passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleJsCall4(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                var state = new SettingsJsBridge.aot();

                state.ezv = this;
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    FkCDrdr52vFqY95jq7lA(new System.Action(state.ezw), null, null);
                }
            }

            } catch (System.Exception ex) {

                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(153642), ex.ToString()));
            }
        }

        /// <summary>
        /// Same flow as HandleJsCall1, with aou as the state type and state.ezz as the action
        /// passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleJsCall5(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                var state = new SettingsJsBridge.aou();

                state.ezy = this;
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    FkCDrdr52vFqY95jq7lA(new System.Action(state.ezz), null, null);
                }
            }

            } catch (System.Exception ex) {

                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(153718), ex.ToString()));
            }
        }

        /// <summary>
        /// Same flow as HandleJsCall1, with aov as the state type and state.fac as the action
        /// passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleJsCall6(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e) {

            try {

            if (PJUdhmr5pBtE4urDk3B5(e) != null && ((System.Array)(PJUdhmr5pBtE4urDk3B5(e))).Length > 0) {

                // As in the other handlers, only the first element of the argument array is read;
                // any further arguments from script are ignored.
                var state = new SettingsJsBridge.aov();

                state.fab = this;
                state.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(((object[])(PJUdhmr5pBtE4urDk3B5(e)))[0].ToString());

                if (state.data != null) {

                    FkCDrdr52vFqY95jq7lA(new System.Action(state.fac), null, null);
                }
            }

            } catch (System.Exception ex) {

                LpKeoAr59QKnINWN0QOR(LDHOcZr5C5wVE2xr2Q87(KC2O00r50kktTDjSvA4p(153794), ex.ToString()));
            }
        }

    }
}
