/*
 * Connects the embedded Chromium settings page to its host form. One method takes an image, either
 * picked by the user or supplied by the page, and uploads it through the form's token request. It
 * then hands the returned file and name to a page callback chosen by type. The other method
 * returns one page of the in-memory list as JSON. Results reach the page only through BeginInvoke
 * on the form, which runs script in the "mainpage" frame.
 */
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Web;
using WCClient.Code.Common;
using WCClient.Forms;
using WCClient.Code.Models;
using System.Windows.Forms;

namespace SettingsBridge
{
    partial class SettingsJsBridge : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Uploads one image and reports it back to the page. When the page supplies a "file"
        /// value, no dialog is shown and the page's "name" is used as the path. In that case the
        /// suffix read below comes from a dialog that was never shown.
        /// </summary>
        public void Ic205DJSbI( JObject data , string type )
        {
            string file = CheckData.Check_String( data[ "file" ] ) ;
            string filename = CheckData.Check_String( data[ "name" ] ) ;

            OpenFileDialog ofd = new OpenFileDialog( ) ;

            // With no file from the page, the user must pick one. Cancelling posts ukbmlkcIKFe to
            // the form and stops before any upload.
            if( string.IsNullOrEmpty( file ) == true )
            {
                ofd.Filter = "文件|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.webp" ;

                if( ofd.ShowDialog( ) != DialogResult.OK )
                {
                    this.cqGmlQ9xE9S.BeginInvoke( new Action( ukbmlkcIKFe ) ) ;
                    return ;
                }

                filename = ofd.FileName ;
            }

            string title = CheckData.Check_String( data[ "title" ] ) ;
            string desc = CheckData.Check_String( data[ "desc" ] ) ;

            JObject jpost = new JObject( ) ;

            string ext = string.Empty ;

            // The suffix keeps its dot. For example, "photo.png" gives ".png", and a name without
            // a dot sends an empty suffix.
            if( ofd.SafeFileName.LastIndexOf( '.' ) > -1 )
                ext = ofd.SafeFileName.Substring( ofd.SafeFileName.LastIndexOf( '.' ) ) ;

            jpost.Add( "title" , title ) ;
            jpost.Add( "desc" , desc ) ;
            jpost.Add( "suffix" , ext ) ;

            string imgdata = ( ( frmSetting )this.cqGmlQ9xE9S ).WeChat_Token_WbHttpRequest( "uploadimg" , jpost , filename ) ;

            // A plain "ok" reply ends the call without parsing it and without any page callback.
            if( string.Compare( "ok" , imgdata ) == 0 )
                return ;

            JObject jret = JsonConvert.DeserializeObject( imgdata ) as JObject ;

            // Posting stops once the form has no handle or is disposed, because BeginInvoke needs
            // a live handle.
            if( this.cqGmlQ9xE9S.IsHandleCreated == false || this.cqGmlQ9xE9S.IsDisposed == true )
                return ;

            if( jret == null )
            {
                this.cqGmlQ9xE9S.BeginInvoke( new Action( ukbmlkcIKFe ) ) ;
                return ;
            }

            // A true "error" flag posts ysLml0quYGI instead of calling back the page.
            if( Convert.ToBoolean( jret[ "error" ] ) )
            {
                this.cqGmlQ9xE9S.BeginInvoke( new Action( ysLml0quYGI ) ) ;
                return ;
            }

            string imgfile = CheckData.Check_String( jret[ "file" ] ) ;
            string imgname = CheckData.Check_String( jret[ "name" ] ) ;

            // The type picks the page callback. Any type other than "news" or "imgrule" uploads
            // but gets no callback. Both values are escaped so they stay inside the single-quoted
            // script literals.
            if( type == "news" )
            {
                this.cqGmlQ9xE9S.BeginInvoke( new Action( ( ) =>
                {
                    ( this.cqGmlQ9xE9S as Net.HtmlUI.WinFormium ).Chromium.Browser.GetFrame( "mainpage" ).ExecuteJavaScript( "webView_WxNewsImg_Callback('" + HttpUtility.JavaScriptStringEncode( imgfile ) + "','" + HttpUtility.JavaScriptStringEncode( imgname ) + "');" ) ;
                } ) ) ;
            }
            else if( type == "imgrule" )
            {
                this.cqGmlQ9xE9S.BeginInvoke( new Action( ( ) =>
                {
                    ( this.cqGmlQ9xE9S as Net.HtmlUI.WinFormium ).Chromium.Browser.GetFrame( "mainpage" ).ExecuteJavaScript( "webView_WxImgRule_Callback('" + HttpUtility.JavaScriptStringEncode( imgfile ) + "','" + HttpUtility.JavaScriptStringEncode( imgname ) + "');" ) ;
                } ) ) ;
            }
        }

        /// <summary>
        /// Returns one page of SoZmlJEpwgB to the page, using page numbers that start at 1.
        /// </summary>
        public void Ov36sX88v60( Newtonsoft.Json.Linq.JObject data )
        {
            try
            {
                int page = WCClient.Code.Common.CheckData.Check_Int( data[ "page" ] ) ;
                int limit = WCClient.Code.Common.CheckData.Check_Int( data[ "limit" ] ) ;

                // A null or empty list sends no reply, so the page gets no callback.
                if ( this.SoZmlJEpwgB == null || this.SoZmlJEpwgB.Count <= 0 )
                    return ;

                Newtonsoft.Json.Linq.JObject replyobj = new Newtonsoft.Json.Linq.JObject( ) ;

                int total = this.SoZmlJEpwgB.Count ;
                // Example: 23 items with limit 10 give 3 pages. Page 3 skips 20 items and takes
                // the last 3.
                int totalpage = (int)Math.Ceiling( (double)total / limit );
                var ret = this.SoZmlJEpwgB.Skip( ( page - 1 ) * limit ).Take( limit ) ;

                replyobj.Add( "items" , Newtonsoft.Json.Linq.JToken.FromObject( ret ) ) ;
                replyobj.Add( "page" , page ) ;
                replyobj.Add( "limit" , limit ) ;
                replyobj.Add( "totalpage" , totalpage ) ;
                replyobj.Add( "total" , total ) ;

                if( this.cqGmlQ9xE9S.IsHandleCreated == false || this.cqGmlQ9xE9S.IsDisposed == true )
                    return ;

                // The whole reply is passed as one escaped JSON string, which the page callback
                // must parse.
                this.cqGmlQ9xE9S.BeginInvoke( new Action( ( ) =>
                {
                    ( this.cqGmlQ9xE9S as Net.HtmlUI.WinFormium ).Chromium.Browser.GetFrame( "mainpage" ).ExecuteJavaScript( "webView_WxRobot_Callback('" + HttpUtility.JavaScriptStringEncode( replyobj.ToString( ) ) + "');" ) ;
                } ) ) ;

            }
            catch ( Exception e)
            {
                // Any failure is only logged, and the page receives nothing.
                WCClient.Code.Common.LogHelper.Log( "获取微信规则列表异常 " + e.ToString( ) );
            }
        }
    }
}
