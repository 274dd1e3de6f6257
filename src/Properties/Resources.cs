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

        internal static string CreateWOSaveError
        {
            get { return "CreateWOSaveError"; }
        }

        internal static string CreateWorkOrderClickError
        {
            get { return "CreateWorkOrderClickError"; }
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

        internal static string MainTitleFormat
        {
            get { return "MainTitleFormat"; }
        }

        internal static string MenuExit
        {
            get { return "MenuExit"; }
        }

        internal static string MenuShowMain
        {
            get { return "MenuShowMain"; }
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
    }
}
