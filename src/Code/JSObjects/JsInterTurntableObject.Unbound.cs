using System;
using System.Text;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using WCClient.Forms;


namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        private void TT_Run(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Runs on a thread-pool thread so the V8 handler returns at once; exceptions
                // thrown by TT_RunBody are not caught by the catch below.
                new Action(TT_RunBody).BeginInvoke(null, null);
            }
            catch (Exception x)
            {
                LogError("[TT_Run] [JS->C#] \n" + x.ToString());
            }
        }

        private void TT_printPrize(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;



                string json = null;
                string filename = null;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // A missing "json" key makes ToString throw; that is caught and logged below, and
                // nothing is written.
                if (data == null || data["json"].ToString() == "" || data["filename"] == null)
                    return;
                json = data["json"].ToString();
                string name = data["filename"].ToString();

                SaveFileDialog sd = new SaveFileDialog();
                sd.InitialDirectory = Application.StartupPath;
                sd.FileName = name + ".txt";

                // The dialog is shown on the handler's own thread, before any background work, so
                // cancelling leaves no file and starts nothing.
                if (sd.ShowDialog() != DialogResult.OK)
                    return;

                filename = sd.FileName;



                // Formatting, writing and opening run after this method has returned, so the outer
                // catch never sees their exceptions.
                new Action(() =>
                {


                    json = Utility.InstantPrinter(json);

                    if (File.Exists(filename))
                        File.Delete(filename);

                    FileStream fs = new FileStream(filename, FileMode.Create);
                    // The text is written in the GB2312 code page, not UTF-8, so any reader of the
                    // file must use the same encoding.
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));

                    sw.Write(json);
                    sw.Flush();
                    sw.Close();
                    fs.Close();

                    Process prc = new Process();
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = filename;
                    // Shell execute opens the file with whatever program is associated with its
                    // extension, ".txt" by default.
                    psi.UseShellExecute = true;
                    psi.CreateNoWindow = true;
                    psi.WindowStyle = ProcessWindowStyle.Hidden;

                    prc.StartInfo = psi;
                    prc.Start();
                }).BeginInvoke(null, null);
            }
            catch (Exception x)
            {
                LogError("[TT_printPrize] [JS->C#] \n" + x.ToString());
            }           
        }
        private void TT_updateGrid(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;


                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                bool m = data == null;
                if (m) return;

                // An explicit string cast of a missing key gives null, which is passed on to the
                // form unchanged.
                string openid = (string)(data[@"openid"]);
                string tid = (string)(data[@"tid"]);

                // The form call runs on a thread-pool thread and the page gets no result back from
                // this handler.
                new Action(() =>
                {
                    frm.TT_updateGrid(openid, tid);
                }).BeginInvoke(null, null);
                  

            }
            catch (Exception x)
            {
                LogError("[TT_updateGrid] [JS->C#] \n" + x.ToString());
            }
        }

         private void TT_getIP(object sender, CfrV8HandlerExecuteEventArgs e)
         {
             try
             {
                 if (e.Arguments == null || e.Arguments.Length == 0)
                     return;


                 JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                 bool m = data == null;
                 if (m) return;         
                 // Every value, including "isblackip", is read as a string; absent keys reach
                 // BindIP as null.
                 string tid = (string)(data[@"tid"]);
                 string ip = (string)(data[@"ip"]);
                 string isblackip = (string)(data[@"isblackip"]);

                 new Action(() =>
                 {
                     frm.BindIP(ip, isblackip, tid);
                 }).BeginInvoke(null, null);
                 
             }
             catch (Exception x)
             {
                 LogError("[TT_getIP] [JS->C#] \n" + x.ToString());
             }
         }

        private void TT_odd_sales_promo_update(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;


                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                bool m = data == null;
                if (m) return;

                string tid = (string)(data[@"tid"]);
                string codestate = (string)(data[@"codestate"]);
                string prizecode = (string)(data[@"prizecode"]);
                string ttpid = (string)(data[@"ttpid"]);
                string id = (string)(data[@"id"]);

                new Action(() =>
                {
                    // All five values arrive as strings or null and go to the form in this order:
                    // tid, codestate, prizecode, ttpid, id.
                    frm.TT_odd_sales_promo_update(tid, codestate, prizecode, ttpid,id);
                }).BeginInvoke(null, null);
                   

            }
            catch (Exception x)
            {
                LogError("[TT_odd_sales_promo_update] [JS->C#] \n" + x.ToString());
            }
        }

        private void TT_GetPrize_User(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;


                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                bool m = data == null;


                if (m) return;

                var tid = (string)(data[@"tid"]);               
                new Action(() =>
                {
                    frm.TT_GetPrize_User(tid);
                }).BeginInvoke(null, null);
                   

            }
            catch (Exception x)
            {
                LogError("[TT_GetPrize_User] [JS->C#] \n" + x.ToString());
            }
        }
    }
}
