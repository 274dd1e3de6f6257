/*
 * Exposes an InitTask function to browser script that builds a cloud task address from its first
 * argument and the configured account, then opens that address in a browser. A fixed API path or
 * the raw argument is completed with account query parameters, wrapped as the outer url parameter,
 * and possibly replaced by a client-supplied address. Any exception is logged rather than passed
 * back to the script.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using System;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public class JsCloudTaskObject : JSObject
    {
        private frmCloudTask cloudTaskForm;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal JsCloudTaskObject(frmCloudTask frm)
        {
            cloudTaskForm = frm;
            // Registering in the constructor means the handler runs each time page script calls
            // InitTask.
            this.AddFunction("InitTask").Execute += OnInitTask;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnInitTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string Url = string.Empty;
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    Url = e.Arguments[0].ToString();
                    Url = System.Web.HttpUtility.UrlDecode(Url);
                }
                // Only the exact aliases "honour" and "home" map to fixed API paths; other values,
                // including an empty string, pass through unchanged.
                bool IsHonour = (string.Compare(Url, "honour") == 0);
                if (IsHonour)
                {
                    Url = "api/appGetHonourTitle";
                }
                else
                {
                    bool IsHome = (string.Compare(Url, "home") == 0);
                    if (IsHome)
                    {
                        Url = "api/appHome";
                    }
                }
                // The account name is encoded on its own; the whole path and query is then encoded as one value
                // of the outer "url" parameter.
                Url += "?a=1&AccountID=" + Config.AccountID + "&AccountName=" + System.Web.HttpUtility.UrlEncode(Config.OperatorName) + "&source=client";
                string openUrl = "http://cloud.example/task?url=" + System.Web.HttpUtility.UrlEncode(Url);
                if (string.Compare(ClientInfo.Version, "4.0.1.3") != 0)
                {
                    openUrl = ClientInfo.GetCloudTaskUrl();
                }
                if (!string.IsNullOrEmpty(openUrl))
                {
                    CheckData.OpenBrowser(openUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("cloudTask-OnInitTask:" + ex.ToString());
            }
        }
    }
}
