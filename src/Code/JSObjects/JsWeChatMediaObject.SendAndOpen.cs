/*
 * Handles script calls from the embedded browser page that send cards, documents, media and files,
 * and answers many other page actions by running a tip script. The three send handlers parse the
 * first script argument as a JSON object, require one named field to be non-empty, then hand the
 * object to a send method on a thread pool thread so the browser callback returns at once. The two
 * open handlers first show a file dialog on the calling thread. The image one reports the choice
 * to the page by loading a built URL in a named frame; the file one passes it to a background
 * send. The remaining methods only run a script made of text fragments around a tip, and some also
 * load a fixed URL into that same frame.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using WCClient.Code.Data;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// Entry point for the page's card-send call; the document and media handlers below repeat
        /// its checks and differ only in the send method and the log text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSpecifiedCard(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing. Only the first argument is read, and any
                // extra ones are ignored.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    // DeserializeObject gives null for a JSON null literal, so that input ends
                    // here without any log entry.
                    if (data == null)
                    {
                        return;
                    }
                    // If the field is absent, the indexer yields null and ToString throws, which
                    // the catch below logs; a present but empty value just returns.
                    if (string.IsNullOrEmpty(data[GetText(9410)].ToString()))
                    {
                        return;
                    }

                    // BeginInvoke queues SendCardData on the thread pool with no callback, and the
                    // call is never awaited, so exceptions raised inside SendCardData do not reach
                    // this catch.
                    new Action(() => SendCardData(data)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Only failures while parsing or checking the argument end up in this log entry.
                LogHelper.WriteLog(GetText(182168) + ex.ToString());
            }
        }

        /// <summary>
        /// Same steps as the card handler, but valid input goes to SendDocumentData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSpecifiedDocument(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data[GetText(9410)].ToString()))
                    {
                        return;
                    }

                    new Action(() => SendDocumentData(data)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetText(182230) + ex.ToString());
            }
        }

        /// <summary>
        /// Ignores the script arguments. It asks the user for an image and reports the choice to
        /// the page, without sending anything itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenAndSendImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                OpenFileDialog OpenDialog = new OpenFileDialog();
                OpenDialog.Filter = MmFileFilter.imgfilter;
                // The dialog is modal on the calling thread; cancelling it leaves the page
                // unchanged.
                if (OpenDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string file = OpenDialog.FileName;
                FileInfo f = new FileInfo(file);
                // FileInfo.Length is in bytes. A file exactly at Config.Send_Pic_Size_Max still
                // passes; anything larger gets the too-large tip and stops.
                if (f.Length > Config.Send_Pic_Size_Max)
                {
                    jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFileTooLargeTip() + GetText(8526));
                    return;
                }

                string filename = Path.GetFileName(file);
                // The Base64 value encodes the full path string as UTF-8, not the file's contents.
                // For example, the eight-character path C:\a.png becomes 12 Base64 characters.
                string fileBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(file));
                // The URL is a prefix, then the bare file name, the encoded path and SafeFileName,
                // with the same separator fragment between each and a closing fragment at the end.
                // The values are inserted as they are, with no escaping.
                jsWin.Browser.Browser.GetFrame(GetText(19246)).LoadUrl(string.Concat(new string[] { GetText(139654), filename, GetText(9674), fileBase64, GetText(9674), OpenDialog.SafeFileName, GetText(8526) }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetText(175324) + ex.ToString());
            }
        }

        /// <summary>
        /// Same steps as the card handler, but valid input goes to SendMediaData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSpecifiedMedia(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data[GetText(9410)].ToString()))
                    {
                        return;
                    }

                    new Action(() => SendMediaData(data)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetText(182312) + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenAndSendFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(data[GetText(9410)].ToString()))
                    {
                        return;
                    }

                    // The dialog opens only after the JSON checks pass, so a request with a
                    // missing or empty field never shows it.
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = Config.File_Filter;
                    if (ofd.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    // The dialog object itself is captured for the background send, which reads
                    // the selection from it after this handler has returned.
                    new Action(() => SendSelectedFile(data, ofd)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetText(182384) + ex.ToString());
            }
        }

        /// <summary>
        /// Like most handlers below, this only runs a script built from a prefix fragment, a tip
        /// text and a closing fragment, and changes no state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSubaccountCard()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetToComeSoundOpen()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetSoundUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFromSoundOpen()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContentShow()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoReply()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        /// <summary>
        /// Uses a different prefix fragment from the unavailable-feature tips, wrapped around the
        /// settings tip.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSettingNotice()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetSettingTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BindPeopleAll()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BindPeopleRoom()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CompanyAddressList()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ArchiveSave()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryRecord()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryChatRoom()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        /// <summary>
        /// The tip script runs before the frame navigation. The frame and the URL are the same ones
        /// OpenCardPage uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSettingPage()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetSettingTip() + GetText(8526));
            jsWin.Browser.Browser.GetFrame(GetText(19246)).LoadUrl(GetText(140710));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryChatRoomUsers()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryLinkInviter()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        /// <summary>
        /// Shows the card tip, then loads the same URL as OpenSettingPage into the named frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenCardPage()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetCardTip() + GetText(8526));
            jsWin.Browser.Browser.GetFrame(GetText(19246)).LoadUrl(GetText(140710));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowCardNotice()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetCardNoticeTip() + GetText(8526));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RoomMemberStatusChanged()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        /// <summary>
        /// The URL loaded here is shared with OpenCardListPage and OpenMediaListPage; only the tip
        /// text differs among the three.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenDocumentPage()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetDocumentTip() + GetText(8526));
            jsWin.Browser.Browser.GetFrame(GetText(19246)).LoadUrl(GetText(182448));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendTrailer()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        /// <summary>
        /// Same tip as OpenCardPage but loads the other shared URL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenCardListPage()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetCardTip() + GetText(8526));
            jsWin.Browser.Browser.GetFrame(GetText(19246)).LoadUrl(GetText(182448));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeclineFriend()
        {
            jsWin.Browser.ExecuteJavascript(GetText(43056) + GetFeatureUnavailableTip() + GetText(8526));
        }

        /// <summary>
        /// Shows the media tip, then loads the same URL as the document and card list pages.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenMediaListPage()
        {
            jsWin.Browser.ExecuteJavascript(GetText(119420) + GetMediaTip() + GetText(8526));
            jsWin.Browser.Browser.GetFrame(GetText(19246)).LoadUrl(GetText(182448));
        }
    }
}
