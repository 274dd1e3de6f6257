/*
 * Exposes named functions to page script through a Chromium JSObject: the constructor binds each
 * function name to a handler, and each handler runs when the page calls that name. Most handlers
 * check the call arguments and parse the first one from JSON, or show a file, save or recorder
 * dialog. They store what they gather, together with a reference back to this bridge, in a
 * per-call state object. They then pass an Action bound to one of that object's methods to
 * Ciry1d7nm0fkTuymrCfv. The file handlers first check size limits; on rejection they pass a string
 * built from a callback name, a message and ")" to SaX35m7n0DuVNd5Vn12g, using a value derived
 * from settingForm.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium;
using System.IO;

using System.Collections.Generic;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Forms;
using System.Runtime.CompilerServices;

namespace MiniAppBridge
{
    partial class MiniAppJsBridge : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Returns a string looked up by integer id through
        /// s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs; it supplies two function names,
        /// dialog title parts, a format string and other text used below.
        /// </summary>
        private static string Q1kpI27nRglh35XgxXdA(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        /// <summary>
        /// Holds the frmSetting given to the constructor. The size-rejection paths pass it to
        /// N3vwgT7nZMoZ4dTrXPo3 to get the first argument for SaX35m7n0DuVNd5Vn12g.
        /// </summary>
        object settingForm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MiniAppJsBridge(WCClient.Forms.frmSetting a)
        {
            settingForm = a;
            // The binding goes by handler, not by name: for example, getUserAvatar runs
            // SaveMiniAppFile and selectVideo runs RecordVoice.
            AddFunction("getMiniSelectedItems").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SelectFile);
            AddFunction("getUserAvatar").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SaveMiniAppFile);
            AddFunction("getUserSignature").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(LoadMiniParams);
            AddFunction("getCustomMiniApp").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(HandleCustomMiniApp);
            AddFunction("saveMiniSetting").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SaveMiniSetting);
            AddFunction("showSuccessMsg").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(i40m3MNUo5h);
            AddFunction("showErrorMsg").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(ShowErrorMessage);
            AddFunction("showWarnMsg").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(Hd9m3jaKxFF);
            AddFunction("selectMiniApp").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(RuPm3xtWAWw);
            AddFunction("selectImg").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SelectImage);
            AddFunction("selectPic").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(EBkm3SAvcrk);
            AddFunction("selectVideo").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(RecordVoice);
            // This function name and the one bound to z8Hm3lk7p55 come from the string lookup
            // rather than a literal.
            AddFunction((string)Q1kpI27nRglh35XgxXdA(119186)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(mkQm3vweDvb);
            AddFunction("testAnimation").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(h38m3ZKBUai);
            AddFunction((string)Q1kpI27nRglh35XgxXdA(119240)).Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(z8Hm3lk7p55);
            AddFunction("downCustomMiniApp").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(FwOm3OyPYxa);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleCustomMiniApp(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // The state object carries the bridge and the parsed JSON into dl.dlm, which runs only
            // through the Action queued at the end.
            ue dl = new ue();

            dl.dll = this;

            // A call with no arguments returns before anything is parsed or queued.
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }

            // Invalid JSON, or JSON that is not an object, throws here, before any Action is
            // queued.
            dl.obj = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

            Ciry1d7nm0fkTuymrCfv(new Action(dl.dlm), null, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveMiniAppFile(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // The dlh object collects the bridge, the appid and the dialog, so dlh.dli can read
            // the chosen path later.
            uc dlh = new uc();

            dlh.dlh = this;
            if (b.Arguments == null || b.Arguments.Length == 0) return;

            var obj = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

            // A missing appid key gives null here, and that null then becomes part of the
            // suggested file name.
            dlh.appid = (string)obj["appid"];

            dlh.saveFileDialog = new SaveFileDialog();
            lXSsbG7nw7UlomY5ZTTZ(dlh.saveFileDialog, HGpMJO7nhCkLvaT9kGqF());
            dlh.saveFileDialog.FilterIndex = 0;
            rj5YEV7n5Xjjm9l9pEyZ(dlh.saveFileDialog, true);
            ra0AFD7nPMMPY8Mhmqsc(dlh.saveFileDialog, pQQIpM7nbV5KdDF1I8I6());
            // Builds the suggested file name from a looked-up prefix, the appid and a looked-up
            // suffix.
            acCFkG7ntEw7RYys64je(dlh.saveFileDialog, EcpM5y7nEAQgM2Q16xNQ(Q1kpI27nRglh35XgxXdA(119350), dlh.appid, Q1kpI27nRglh35XgxXdA(119362)));

            // Cancelling or closing the dialog skips dlh.dli, so nothing further happens.
            bool flag = dlh.saveFileDialog.ShowDialog() != DialogResult.OK;

            if (flag)
            {
                return;
            }

            Ciry1d7nm0fkTuymrCfv(new Action(dlh.dli), null, null);
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMiniParams(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            var dlx = new uk();
            dlx.dlx = this;
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }

            // Expects a JSON array of MiniParamItem; the resulting list goes to dlx.dly.
            dlx.list = JsonConvert.DeserializeObject<List<MiniParamItem>>(b.Arguments[0].ToString());

            Ciry1d7nm0fkTuymrCfv(new Action(dlx.dly), null, null);
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveMiniSetting(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            ui dlt = new ui();

            dlt.dlt = this;

            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }

            // Parses the same list shape as LoadMiniParams but hands it to dlt.dlu instead.
            dlt.list = JsonConvert.DeserializeObject<List<MiniParamItem>>(b.Arguments[0].ToString());

            Ciry1d7nm0fkTuymrCfv(new Action(dlt.dlu), null, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowErrorMessage(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // Takes no arguments and needs no state object; it queues this bridge's own
            // NUKm3H2FQxW.
            Ciry1d7nm0fkTuymrCfv(new Action(NUKm3H2FQxW), null, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectFile(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            um dmb = new um();
            dmb.dmb = this;
            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }

            // The first argument picks both the dialog filter and the size limit; the matches are
            // ordinal and case-sensitive, so "App" is not "app".
            dmb.type = b.Arguments[0].ToString();

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Only "trial" gets the other filter; every other type, including an unknown one, uses
            // the default filter.
            if (String.Equals(dmb.type, "trial"))
            {
                lXSsbG7nw7UlomY5ZTTZ(openFileDialog, RcmpZ17nGddm0dg6Wc6Q());
            }
            else
            {
                lXSsbG7nw7UlomY5ZTTZ(openFileDialog, eC2M1V7nWI7OhJ869cjZ());
            }

            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            dmb.filename = (string)hbZ22k7nxNdV8QqCyOuu(openFileDialog);

            FileInfo file = new FileInfo(dmb.filename);
            long max = 0L;
            string message = string.Empty;

            // "app" and "avatar" are checked against Avatar_Pic_Size_Max; all other types, "trial"
            // included, are checked against App_Size_Max.
            if (String.Equals(dmb.type, "app") || String.Equals(dmb.type, "avatar"))
            {
                max = WCClient.Code.Config.Avatar_Pic_Size_Max;
                message = (string)gYpoK97nN5Uw3YcO3Kfp();
            }
            else
            {
                max = WCClient.Code.Config.App_Size_Max;
                message = (string)XhwDiR7n3NkbcEJIyCE8();
            }

            // The comparison is strict, so a file exactly at the limit is accepted. A rejection
            // reports through the OnMiniPicked callback string and does not queue dmb.dmc.
            if (file.Length > max)
            {
                SaX35m7n0DuVNd5Vn12g(N3vwgT7nZMoZ4dTrXPo3(settingForm), EcpM5y7nEAQgM2Q16xNQ("OnMiniPicked", message, ")"));
                return;
            }

            Ciry1d7nm0fkTuymrCfv(new Action(dmb.dmc), null, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectImage(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            uo dmf = new uo();
            dmf.dmf = this;

            // Unlike the other handlers, this one reads no arguments, so it works even when the
            // page passes none.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            lXSsbG7nw7UlomY5ZTTZ(openFileDialog, FvDMXY7neipr8cqZtbXe());

            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            dmf.filename = (string)hbZ22k7nxNdV8QqCyOuu(openFileDialog);

            FileInfo file = new FileInfo(dmf.filename);
            long num = file.Length;
            // The limit is 3072 bytes: a 3072-byte file passes and a 3073-byte file is rejected
            // with the OnImgPicked callback string.
            if (num > 3072L)
            {
                SaX35m7n0DuVNd5Vn12g(N3vwgT7nZMoZ4dTrXPo3(settingForm), EcpM5y7nEAQgM2Q16xNQ("OnImgPicked", lRvZZQ7nqUeUH2nEOWyB(), ")"));
                return;
            }

            // This second check runs only after the size check passes, and it uses a different
            // message on failure.
            if (!DAjlr07n2TPFBwGvLMZv(ElhSnG7np4geQeKEheZb(dmf.filename)))
            {
                SaX35m7n0DuVNd5Vn12g(N3vwgT7nZMoZ4dTrXPo3(settingForm), EcpM5y7nEAQgM2Q16xNQ("OnImgPicked", gxhy2Q7nCHIqmNTxlhTq(), ")"));
                return;
            }

            // Runs only after both checks pass, just before dmf.dmg is queued.
            I2WJrO7nlJIw2g9RpEd9(YLNoCq7nyr6TrSZhnk1Y(dWQVjd7n9f7PF6DBNUNk(N3vwgT7nZMoZ4dTrXPo3(settingForm)), Q1kpI27nRglh35XgxXdA(19246)), Q1kpI27nRglh35XgxXdA(119476));

            Ciry1d7nm0fkTuymrCfv(new Action(dmf.dmg), null, null);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecordVoice(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            uq dmj = new uq();
            dmj.dmj = this;

            if (b.Arguments == null || b.Arguments.Length == 0)
            {
                return;
            }

            dmj.type = b.Arguments[0].ToString();

            // The output path comes from Lyh1S27nULuUJqxo7awT() plus a value from
            // gMLIsB7ni3CyVyPhMHqB() formatted with a looked-up format string, ending in ".dat".
            dmj.filename = (string)B03mND7nO6LmmSDpdDuD(Lyh1S27nULuUJqxo7awT(), cqJbsD7nsH1VddiO1oGb(gMLIsB7ni3CyVyPhMHqB().ToString((string)Q1kpI27nRglh35XgxXdA(25918)), ".dat"));

            frmRecorder frmRecorder = new frmRecorder();
            frmRecorder.ConfirmTxt = (string)XY2iUH7ncm7rTVIWibP8();
            frmRecorder.OutPutFile = dmj.filename;

            // Both a non-OK result and a failed KFbl3F7nkSTyl6CIxi2a check on the output path end
            // the call, so the size check below never sees a missing file.
            if (frmRecorder.ShowDialog() != DialogResult.OK || !KFbl3F7nkSTyl6CIxi2a(dmj.filename))
            {
                return;
            }

            FileInfo file = new FileInfo(dmj.filename);
            long num = file.Length;

            // A recording over Voice_Size_Max is reported through the OnImgPicked callback string,
            // the same one SelectImage uses.
            if (num > WCClient.Code.Config.Voice_Size_Max)
            {
                SaX35m7n0DuVNd5Vn12g(N3vwgT7nZMoZ4dTrXPo3(settingForm), EcpM5y7nEAQgM2Q16xNQ("OnImgPicked", X7vrB57nFpQDyDr3rXJC(), ")"));
                return;
            }

            // The recorder's AudioLength is copied only after the size check passes, so dmj.dmk
            // always gets a length together with an accepted file.
            dmj.length = frmRecorder.AudioLength;
            Ciry1d7nm0fkTuymrCfv(new Action(dmj.dmk), null, null);
        }

    }
}
