/*
 * Handlers for calls made from page script through the Chromium V8 bridge, each taking one JSON
 * object string as its first argument. Most handlers parse that string, run a key check where one
 * applies, and hand an Action bound to a small locals object to qWuSIir9r0aAXaMYnfO1. The data
 * reaches that Action only through the locals object's fields. Two handlers do work directly on
 * the calling thread: one downloads a URL into a file the user picks, and one may show an
 * open-file dialog and check the file's size first. Every failure is caught and logged, and some
 * handlers also send a fixed message through RgyQ2yr98i6OeZN3CfjM.
 */
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Every text used in this file, such as log prefixes, JSON keys and message fragments, is
        /// looked up through this by an integer id that is passed through unchanged.
        /// </summary>
        private static string BhikcOrCOJyYwjLrBy6b(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void bK9mNPArXYn(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Handlers share one shape: no arguments means do nothing, and a "null" JSON argument
            // returns quietly. Text that is not a JSON object makes DeserializeObject throw, so it
            // lands in the catch below.
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The locals object carries both this instance and the parsed data, because
                    // the Action below gets no arguments of its own.
                    JsWeChatProgramObject.bqm locals = new JsWeChatProgramObject.bqm();
                    locals.hcp = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    // The two nulls are the only other arguments, so anything the Action needs
                    // must already be stored on locals.
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hcq), null, null);
                }
            }
            catch (Exception e2)
            {
                // Logs a looked-up prefix joined with the full exception text, including its stack
                // trace.
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205298), e2.ToString()));
                // After logging, the failure is also reported through RgyQ2yr98i6OeZN3CfjM with a
                // value taken from aG4mTuub3dx and a three-part string built around
                // sxMbpnr95nQwgA8tofiu's result.
                RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void vtmmNg1cilF(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Same flow as the handler above, with its own locals type and log prefix.
                    JsWeChatProgramObject.bqo locals = new JsWeChatProgramObject.bqo();
                    locals.hct = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hcu), null, null);
                }
            }
            catch (Exception e2)
            {
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205376), e2.ToString()));
                RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void j3BmNsZJNxs(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Same flow again; only the locals type and the log prefix id differ.
                    JsWeChatProgramObject.bqq locals = new JsWeChatProgramObject.bqq();
                    locals.hcx = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hcy), null, null);
                }
            }
            catch (Exception e2)
            {
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205444), e2.ToString()));
                RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frHmNauvrUo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.bqs locals = new JsWeChatProgramObject.bqs();
                    locals.hdb = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hdc), null, null);
                }
            }
            catch (Exception e2)
            {
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205518), e2.ToString()));
                // Unlike the handlers above, this one recovers by passing p7emT1B3KGj as an Action
                // to TRE6ydr9bSbSlFuN6fSQ together with aG4mTuub3dx, instead of sending the
                // three-part message.
                TRE6ydr9bSbSlFuN6fSQ(aG4mTuub3dx, new Action(p7emT1B3KGj));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void YLfmNcDxhHn(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.bqu locals = new JsWeChatProgramObject.bqu();
                    locals.hdf = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    // Looks up the value under key 9410 and stops when fnhh4YrCXAJQOJVPDiS2
                    // matches it against "", so the Action never runs for that value.
                    if (fnhh4YrCXAJQOJVPDiS2(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(locals.data, BhikcOrCOJyYwjLrBy6b(9410))), ""))
                    {
                        return;
                    }
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hdg), null, null);
                }
            }
            catch (Exception e2)
            {
                // This handler only logs on failure and reports nothing back.
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205586), e2.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void u2jmNICm1GQ(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // No locals object here: everything below runs on the calling thread,
                    // including the modal dialog and the whole download.
                    Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // The dialog is set up through four setters before it is shown: an initial
                    // value, 0, true, and a looked-up string.
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    NnAxRprCQWMFyEtxshR3(saveFileDialog, lm4LSyr9PPSbMs3HxbIk());
                    Lp8Nxhr9EgWEAKIFk1HD(saveFileDialog, 0);
                    s6ST4Vr9t84kRnN8O3gA(saveFileDialog, true);
                    uenP3Vr9mjNQEld9FVng(saveFileDialog, g6tWndr9uRGTaIDdPibS());
                    sBeCVxr9V6euIGYDVCZL(saveFileDialog, BhikcOrCOJyYwjLrBy6b(128592));
                    // Cancelling or closing the dialog ends the handler before any request is
                    // made.
                    if (v7Iq9XrC4D6b4cvaxtis(saveFileDialog) != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    string filename = (string)o8SkT1rCn95T71QJtlN0(saveFileDialog);
                    // The request address is the value under key 115048 of the argument object.
                    // The result is cast to HttpWebRequest, so a value that yields another request
                    // type throws and goes to the catch.
                    HttpWebRequest request = (HttpWebRequest)fH2qZZr9gSocW5Efj32T(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(data, BhikcOrCOJyYwjLrBy6b(115048))));
                    Stream responseStream = (Stream)VqLdOPr9WoBLd1mRuleQ(T0VveXr9GOgGIXgKh4Aa(request));
                    // The response is copied in blocks of at most 512 bytes. A 1,300-byte body
                    // read in full blocks gives writes of 512, 512 and 276 bytes, and then a read
                    // of 0 ends the loop.
                    byte[] buffer = new byte[512];
                    int size = KcmIPRr9xN2PyAUPDpjb(responseStream, buffer, 0, buffer.Length);
                    // The output file is only opened after the first read, so an empty response
                    // still produces a file.
                    System.IO.FileStream newFile = (System.IO.FileStream)x2EXsjr9Nr4X73dkLTgn(filename);
                    // Only the count returned by the last read is written, so a short final block
                    // does not write stale bytes left from the block before it.
                    while (size > 0)
                    {
                        P31hU8r93B38ipkcAwV6(newFile, buffer, 0, size);
                        size = KcmIPRr9xN2PyAUPDpjb(responseStream, buffer, 0, buffer.Length);
                    }
                    // The file is closed before the response stream. Both are closed only on this
                    // success path.
                    EFmdsSr9ALAOXMh4vS7d(newFile);
                    EFmdsSr9ALAOXMh4vS7d(responseStream);
                    // TWWmTpG1tFp is scheduled only when the first check on aG4mTuub3dx passes and
                    // the second one fails.
                    if (pbXndHr9Z2rSOAGZS9fp(aG4mTuub3dx) && !nOEdaUr90TeJQ1wninLy(aG4mTuub3dx))
                    {
                        TRE6ydr9bSbSlFuN6fSQ(aG4mTuub3dx, new Action(TWWmTpG1tFp));
                    }
                }
            }
            catch (Exception e3)
            {
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205660), e3.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GRMmNzflvQb(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.bqw locals = new JsWeChatProgramObject.bqw();
                    locals.hdj = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    // Defaults to "" so the Action sees an empty filename whenever the dialog
                    // branch below is skipped.
                    locals.filename = "";
                    // The dialog is shown only when the check on the value under key 205730
                    // returns false. When it returns true, no file is picked and no size check is
                    // made.
                    if (!fDt5ZVrCBVHjfIh5obY9(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(locals.data, BhikcOrCOJyYwjLrBy6b(205730)))))
                    {
                        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                        NnAxRprCQWMFyEtxshR3(openFileDialog, mgT6pQrCjhSHUbQi4Rb1());
                        if (v7Iq9XrC4D6b4cvaxtis(openFileDialog) != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }
                        locals.filename = (string)o8SkT1rCn95T71QJtlN0(openFileDialog);

                        // The size test reads the picked file's metadata before any work is handed
                        // off.
                        FileInfo fileinfo = new System.IO.FileInfo(locals.filename);

                        // The comparison is strictly greater, so a file exactly at
                        // Config.Pic_Size_Max is accepted. With a limit of 2,000,000, a 2,000,000
                        // file passes and a 2,000,001 file is rejected.
                        if (NCuTGFrCvMgWl31u9wWf(fileinfo) > Config.Pic_Size_Max)
                        {
                            // The rejection message uses G5Evm9r9exQyLcB0mG6E's result where the
                            // catch path uses sxMbpnr95nQwgA8tofiu's.
                            RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), G5Evm9r9exQyLcB0mG6E(), BhikcOrCOJyYwjLrBy6b(8526)));
                            return;
                        }
                    }
                    // By this point locals.filename holds either a picked file within the size
                    // limit or the empty default.
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hdk), null, null);
                }
            }
            catch (Exception e2)
            {
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205750), e2.ToString()));
                RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void y5WmToBi2He(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.bqy locals = new JsWeChatProgramObject.bqy();
                    locals.hdn = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    // Same parse-then-hand-off flow as the first handlers, with its own locals
                    // type.
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hdo), null, null);
                }
            }
            catch (Exception e2)
            {
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(205832), e2.ToString()));
                RgyQ2yr98i6OeZN3CfjM(VgjWvxrCfEKxaes3VA0O(aG4mTuub3dx), nVU0CnrCz5IT6eJIxP2D(BhikcOrCOJyYwjLrBy6b(43056), sxMbpnr95nQwgA8tofiu(), BhikcOrCOJyYwjLrBy6b(8526)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StemTm0h9q0(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatProgramObject.bra locals = new JsWeChatProgramObject.bra();
                    locals.hdr = this;
                    locals.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (locals.data == null)
                    {
                        return;
                    }
                    // This check adds a null test on the same key 9410 to the "" comparison used
                    // earlier. The null test is reached only after fnhh4YrCXAJQOJVPDiS2 has
                    // already been called with the value.
                    if (fnhh4YrCXAJQOJVPDiS2(AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(locals.data, BhikcOrCOJyYwjLrBy6b(9410))), "") || AWMj7JrCYDUUXpgrA5pi(sDfi5GrCDtuxdlvtZg4d(locals.data, BhikcOrCOJyYwjLrBy6b(9410))) == null)
                    {
                        return;
                    }
                    qWuSIir9r0aAXaMYnfO1(new Action(locals.hds), null, null);
                }
            }
            catch (Exception e2)
            {
                // This handler uses log prefix id 181824, outside the 2053xx range of the others,
                // and like its key-checking twin it only logs.
                ieQEx7r9o6vnCjvTktH8(CjOQMEr9T6oiFYDk6sEs(BhikcOrCOJyYwjLrBy6b(181824), e2.ToString()));
            }
        }
    }
}
