using System;
using System.Drawing;
using System.IO;

namespace WCClient.Properties
{
    /// <summary>
    /// 程序资源。资源文件(Resources.resx)及其中的图片不在源码中：图片、图标为空白占位(1x1)，
    /// 文字资源返回其名称作为标记(不含原文)
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// 资源管理器(程序集中没有嵌入的资源时 GetString/GetObject 返回 null)
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("WCClient.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// 空白图片占位
        /// </summary>
        private static Bitmap BlankBitmap()
        {
            return new Bitmap(1, 1);
        }

        /// <summary>
        /// 空白图标占位：1x1、32位色的 ICO 数据
        /// </summary>
        private static Icon BlankIcon()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // ICONDIR
                bw.Write((short)0);
                bw.Write((short)1);
                bw.Write((short)1);
                // ICONDIRENTRY
                bw.Write((byte)1);
                bw.Write((byte)1);
                bw.Write((byte)0);
                bw.Write((byte)0);
                bw.Write((short)1);
                bw.Write((short)32);
                bw.Write(48);
                bw.Write(22);
                // BITMAPINFOHEADER
                bw.Write(40);
                bw.Write(1);
                bw.Write(2);
                bw.Write((short)1);
                bw.Write((short)32);
                bw.Write(0);
                bw.Write(0);
                bw.Write(0);
                bw.Write(0);
                bw.Write(0);
                bw.Write(0);
                // 像素(BGRA)与掩码
                bw.Write(0);
                bw.Write(0);
                bw.Flush();
                ms.Position = 0;
                return new Icon(ms);
            }
        }

        internal static Bitmap logo
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap DefaultHead
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap DefaultImage
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap LoadingImage
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap SplashDefault
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap SplashChinese
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap SplashEnglish
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap kyd
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap kyd_zhcn
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap kyd_zhtw
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap setting
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap min
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap max
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap close
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap toggle_on
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap toggle_off
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap busy
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap hide
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap leave
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap online
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap Language_CN
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap Language_EN
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap LoginForm
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap LoginForm1
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap LoginForm2
        {
            get { return BlankBitmap(); }
        }

        internal static Icon AppIcon
        {
            get { return BlankIcon(); }
        }

        internal static Icon app_icon
        {
            get { return BlankIcon(); }
        }

        internal static Icon icon
        {
            get { return BlankIcon(); }
        }

        internal static Icon Meeting128
        {
            get { return BlankIcon(); }
        }

        internal static Icon StatusOnline
        {
            get { return BlankIcon(); }
        }

        internal static Icon StatusBusy
        {
            get { return BlankIcon(); }
        }

        internal static Icon StatusHide
        {
            get { return BlankIcon(); }
        }

        internal static Icon StatusLeave
        {
            get { return BlankIcon(); }
        }

        internal static Icon StatusOffline
        {
            get { return BlankIcon(); }
        }

        internal static Icon IconOnline
        {
            get { return BlankIcon(); }
        }

        internal static Icon IconBusy
        {
            get { return BlankIcon(); }
        }

        internal static Icon IconHide
        {
            get { return BlankIcon(); }
        }

        internal static Icon IconLeave
        {
            get { return BlankIcon(); }
        }

        internal static Icon IconOffline
        {
            get { return BlankIcon(); }
        }

        internal static string AppName
        {
            get { return "AppName"; }
        }

        internal static string ChatOfflineTip
        {
            get { return "ChatOfflineTip"; }
        }

        internal static string CreateOperatorGroup
        {
            get { return "CreateOperatorGroup"; }
        }

        internal static string CreateOperatorGroupFailed
        {
            get { return "CreateOperatorGroupFailed"; }
        }

        internal static string DeleteOperatorGroup
        {
            get { return "DeleteOperatorGroup"; }
        }

        internal static string DeleteOperatorGroupFailed
        {
            get { return "DeleteOperatorGroupFailed"; }
        }

        internal static string ErrorGetSvrData
        {
            get { return "ErrorGetSvrData"; }
        }

        internal static string HideWindow
        {
            get { return "HideWindow"; }
        }

        internal static string MenuBusy
        {
            get { return "MenuBusy"; }
        }

        internal static string MenuHide
        {
            get { return "MenuHide"; }
        }

        internal static string MenuLeave
        {
            get { return "MenuLeave"; }
        }

        internal static string MenuOffline
        {
            get { return "MenuOffline"; }
        }

        internal static string MenuOnline
        {
            get { return "MenuOnline"; }
        }

        internal static string NetworkErrorTip
        {
            get { return "NetworkErrorTip"; }
        }

        internal static string NoticeFormat
        {
            get { return "NoticeFormat"; }
        }

        internal static string OperationFailedTip
        {
            get { return "OperationFailedTip"; }
        }

        internal static string OperatorGroupSheetName
        {
            get { return "OperatorGroupSheetName"; }
        }

        internal static string PictureFilter
        {
            get { return "PictureFilter"; }
        }

        internal static string ReplyRuleDeleteRepeatTip
        {
            get { return "ReplyRuleDeleteRepeatTip"; }
        }

        internal static string ReplyRuleDeleteTip
        {
            get { return "ReplyRuleDeleteTip"; }
        }

        internal static string ReplyRuleRepeatTip
        {
            get { return "ReplyRuleRepeatTip"; }
        }

        internal static string ReplyRuleSaveTip
        {
            get { return "ReplyRuleSaveTip"; }
        }

        internal static string SendImageCountExceeded
        {
            get { return "SendImageCountExceeded"; }
        }

        internal static string SendImageSizeExceeded
        {
            get { return "SendImageSizeExceeded"; }
        }

        internal static string ShowWindow
        {
            get { return "ShowWindow"; }
        }

        internal static string StringAccountLoggedIn
        {
            get { return "StringAccountLoggedIn"; }
        }

        internal static string StringLoginFailed
        {
            get { return "StringLoginFailed"; }
        }

        internal static string StringLoginTimeout
        {
            get { return "StringLoginTimeout"; }
        }

        internal static string StringLoginTip1
        {
            get { return "StringLoginTip1"; }
        }

        internal static string StringLoginTip2
        {
            get { return "StringLoginTip2"; }
        }

        internal static string StringLoginTip3
        {
            get { return "StringLoginTip3"; }
        }

        internal static string StringLoginTip4
        {
            get { return "StringLoginTip4"; }
        }

        internal static string StringLoginTip5
        {
            get { return "StringLoginTip5"; }
        }

        internal static string StringLoginTip6
        {
            get { return "StringLoginTip6"; }
        }

        internal static string StringLoginTip7
        {
            get { return "StringLoginTip7"; }
        }

        internal static string StringLoginTip8
        {
            get { return "StringLoginTip8"; }
        }

        internal static string StringLoginTip9
        {
            get { return "StringLoginTip9"; }
        }

        internal static string StringLoginTip10
        {
            get { return "StringLoginTip10"; }
        }

        internal static string StringNetworkError
        {
            get { return "StringNetworkError"; }
        }

        internal static string StringNoResponse
        {
            get { return "StringNoResponse"; }
        }

        internal static string StringServerError
        {
            get { return "StringServerError"; }
        }

        internal static string StringWindowTitleFormat
        {
            get { return "StringWindowTitleFormat"; }
        }

        internal static string SwitchOff
        {
            get { return "SwitchOff"; }
        }

        internal static string SwitchOn
        {
            get { return "SwitchOn"; }
        }

        internal static string TitleFormat
        {
            get { return "TitleFormat"; }
        }

        internal static string TrayTextFormat
        {
            get { return "TrayTextFormat"; }
        }

        internal static string UpdateOperatorGroup
        {
            get { return "UpdateOperatorGroup"; }
        }

        internal static string UpdateOperatorGroupFailed
        {
            get { return "UpdateOperatorGroupFailed"; }
        }

        internal static string stringManualVisitSynch
        {
            get { return "stringManualVisitSynch"; }
        }

        internal static string CreateWOSaveError
        {
            get { return "CreateWOSaveError"; }
        }

        internal static string CreateWorkOrderClickError
        {
            get { return "CreateWorkOrderClickError"; }
        }

        internal static string CrmExportFileName
        {
            get { return "CrmExportFileName"; }
        }

        internal static string CrmExportNoPermission
        {
            get { return "CrmExportNoPermission"; }
        }

        internal static string CrmExportProgress
        {
            get { return "CrmExportProgress"; }
        }

        internal static string DownLoadFail
        {
            get { return "DownLoadFail"; }
        }

        internal static string Downloading
        {
            get { return "Downloading"; }
        }

        internal static string DsnTimeFmt
        {
            get { return "DsnTimeFmt"; }
        }

        internal static string DsnTimeFmt4
        {
            get { return "DsnTimeFmt4"; }
        }

        internal static string Error
        {
            get { return "Error"; }
        }

        internal static string ExcelFileFilter
        {
            get { return "ExcelFileFilter"; }
        }

        internal static string Exception_Application_SynchError
        {
            get { return "Exception_Application_SynchError"; }
        }

        internal static string Exception_CreatorName_Empty
        {
            get { return "Exception_CreatorName_Empty"; }
        }

        internal static string Exception_Database_Corrupted
        {
            get { return "Exception_Database_Corrupted"; }
        }

        internal static string Exception_Database_Flash
        {
            get { return "Exception_Database_Flash"; }
        }

        internal static string Exception_Database_Locked
        {
            get { return "Exception_Database_Locked"; }
        }

        internal static string Exception_Database_VersionsNoMatch
        {
            get { return "Exception_Database_VersionsNoMatch"; }
        }

        internal static string Exception_File_Broken
        {
            get { return "Exception_File_Broken"; }
        }

        internal static string Exception_File_NotExist
        {
            get { return "Exception_File_NotExist"; }
        }

        internal static string Exception_User_Empty
        {
            get { return "Exception_User_Empty"; }
        }

        internal static string ExportFailed
        {
            get { return "ExportFailed"; }
        }

        internal static string ExportProgressFormat
        {
            get { return "ExportProgressFormat"; }
        }

        internal static string ExportSucceeded
        {
            get { return "ExportSucceeded"; }
        }

        internal static string FrmChatRecord_InitializeComponent_formAddWorkOrder
        {
            get { return "FrmChatRecord_InitializeComponent_formAddWorkOrder"; }
        }

        internal static string FtmAddWorkOrder_funck_getfileFilter
        {
            get { return "FtmAddWorkOrder_funck_getfileFilter"; }
        }

        internal static string FtmAddWorkOrder_funck_getfilePicTooLarge
        {
            get { return "FtmAddWorkOrder_funck_getfilePicTooLarge"; }
        }

        internal static string GetBonusFailed
        {
            get { return "GetBonusFailed"; }
        }

        internal static string IDS_RESETING_SUCCESS
        {
            get { return "IDS_RESETING_SUCCESS"; }
        }

        internal static string IDS_SAVE_SUCCESS
        {
            get { return "IDS_SAVE_SUCCESS"; }
        }

        internal static string IDS_SOUND_FILE_FILTER
        {
            get { return "IDS_SOUND_FILE_FILTER"; }
        }

        internal static string IMGTag
        {
            get { return "IMGTag"; }
        }

        internal static string IconFilter
        {
            get { return "IconFilter"; }
        }

        internal static string IconTooLarge
        {
            get { return "IconTooLarge"; }
        }

        internal static string InvalidPictureType
        {
            get { return "InvalidPictureType"; }
        }

        internal static string LoadData
        {
            get { return "LoadData"; }
        }

        internal static string LoadingDate
        {
            get { return "LoadingDate"; }
        }

        internal static string MainTitleFormat
        {
            get { return "MainTitleFormat"; }
        }

        internal static string MenuAbout
        {
            get { return "MenuAbout"; }
        }

        internal static string MenuExit
        {
            get { return "MenuExit"; }
        }

        internal static string MenuSetting
        {
            get { return "MenuSetting"; }
        }

        internal static string MenuShowMain
        {
            get { return "MenuShowMain"; }
        }

        internal static string MenuStatus
        {
            get { return "MenuStatus"; }
        }

        internal static string Message
        {
            get { return "Message"; }
        }

        internal static string MsgType1
        {
            get { return "MsgType1"; }
        }

        internal static string MsgType2
        {
            get { return "MsgType2"; }
        }

        internal static string MsgType3
        {
            get { return "MsgType3"; }
        }

        internal static string MsgType4
        {
            get { return "MsgType4"; }
        }

        internal static string MsgType5
        {
            get { return "MsgType5"; }
        }

        internal static string MsgType6
        {
            get { return "MsgType6"; }
        }

        internal static string MsgType7
        {
            get { return "MsgType7"; }
        }

        internal static string MsgType8
        {
            get { return "MsgType8"; }
        }

        internal static string MsgType11
        {
            get { return "MsgType11"; }
        }

        internal static string MsgType13
        {
            get { return "MsgType13"; }
        }

        internal static string MsgType14
        {
            get { return "MsgType14"; }
        }

        internal static string MsgType16
        {
            get { return "MsgType16"; }
        }

        internal static string NotifyTitleFormat
        {
            get { return "NotifyTitleFormat"; }
        }

        internal static string OperationFailed
        {
            get { return "OperationFailed"; }
        }

        internal static string OperationSucceeded
        {
            get { return "OperationSucceeded"; }
        }

        internal static string PictureTooLarge
        {
            get { return "PictureTooLarge"; }
        }

        internal static string RequestOpenIdFailed
        {
            get { return "RequestOpenIdFailed"; }
        }

        internal static string RotateImageFail
        {
            get { return "RotateImageFail"; }
        }

        internal static string SaveImage
        {
            get { return "SaveImage"; }
        }

        internal static string SaveImageFail
        {
            get { return "SaveImageFail"; }
        }

        internal static string SavePicture
        {
            get { return "SavePicture"; }
        }

        internal static string ServiceTip
        {
            get { return "ServiceTip"; }
        }

        internal static string UploadPicError
        {
            get { return "UploadPicError"; }
        }

        internal static string ViewerFail
        {
            get { return "ViewerFail"; }
        }

        internal static string ViewerTip
        {
            get { return "ViewerTip"; }
        }

        internal static Bitmap voice
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap phone
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap remind
        {
            get { return BlankBitmap(); }
        }

        internal static Bitmap wechat
        {
            get { return BlankBitmap(); }
        }

        internal static Icon sess_chat
        {
            get { return BlankIcon(); }
        }

        internal static Icon sess_chat_new
        {
            get { return BlankIcon(); }
        }

        internal static string wx_user_ticket
        {
            get { return "wx_user_ticket"; }
        }

        internal static string wx_uin
        {
            get { return "wx_uin"; }
        }

        internal static string BaseResponse
        {
            get { return "BaseResponse"; }
        }

        internal static string fun
        {
            get { return "fun"; }
        }

        internal static string Ret
        {
            get { return "Ret"; }
        }

        internal static string RetSuccess
        {
            get { return "RetSuccess"; }
        }

        internal static string lang
        {
            get { return "lang"; }
        }

        internal static string Protocol_Local_Sound
        {
            get { return "Protocol_Local_Sound"; }
        }

        internal static string statusnotify_pass_ticket
        {
            get { return "statusnotify_pass_ticket"; }
        }

        internal static string pass_ticket
        {
            get { return "pass_ticket"; }
        }

        internal static string _pass_ticket
        {
            get { return "_pass_ticket"; }
        }

        internal static string _pass_ticket_invite
        {
            get { return "_pass_ticket_invite"; }
        }

        internal static string _pass_ticket_modtopic
        {
            get { return "_pass_ticket_modtopic"; }
        }

        internal static string logout_uin
        {
            get { return "logout_uin"; }
        }

        internal static string logout_skey
        {
            get { return "logout_skey"; }
        }

        internal static string logout_sid
        {
            get { return "logout_sid"; }
        }

        internal static string frmMain_chatlist_sessionkey
        {
            get { return "frmMain_chatlist_sessionkey"; }
        }

        internal static string SContainer_19246
        {
            get { return "SContainer_19246"; }
        }

        internal static string SContainer_20094
        {
            get { return "SContainer_20094"; }
        }

        internal static string SContainer_27596
        {
            get { return "SContainer_27596"; }
        }

        internal static string SContainer_27622
        {
            get { return "SContainer_27622"; }
        }

        internal static string SContainer_27676
        {
            get { return "SContainer_27676"; }
        }

        internal static string SContainer_173044
        {
            get { return "SContainer_173044"; }
        }

        internal static string SContainer_173062
        {
            get { return "SContainer_173062"; }
        }

        internal static string SContainer_173086
        {
            get { return "SContainer_173086"; }
        }

        internal static string SContainer_441052
        {
            get { return "SContainer_441052"; }
        }
    }
}
