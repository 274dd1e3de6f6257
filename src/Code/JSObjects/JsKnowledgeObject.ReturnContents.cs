/*
 * Reports the outcome of loading knowledge content back to the embedded browser page by running
 * one of three script calls built from `Messages` texts.
 */
using System.Web;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Code.Common;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    //对应js对象
    public partial class JsKnowledgeObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Failure always takes the failed-load branch, whatever `data` holds; on success only a
        /// null `data` selects the empty message, so any non-null object counts as loaded.
        /// </summary>
        private void return_contents(bool success, KnowledgeContent data)
        {
            if (success)
            {
                this.formium.Chromium.Browser.GetFrame("").ExecuteJavaScript("");
                if (data == null)
                {
                    this.formium.Chromium.ExecuteJavascript("" + Messages.KnowledgeEmpty() + "");
                }
                else
                {
                    this.formium.Chromium.ExecuteJavascript("" + Messages.KnowledgeLoaded() + "");
                }
            }
            else
            {
                this.formium.Chromium.ExecuteJavascript("" + Messages.KnowledgeLoadFailed() + "");
            }
        }
    }
}
