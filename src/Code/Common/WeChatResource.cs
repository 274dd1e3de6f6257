namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：原文不在源码中，每项返回其自身名称作为中性标记(不含原文)
    /// </summary>
    internal static class WeChatResource
    {
        public static string Chromium_MainFrame_CallBack_Suffix
        {
            get { return "Chromium_MainFrame_CallBack_Suffix"; }
        }

        public static string Chromium_MainFrame_CallFontsendExternalUserIDCallBack
        {
            get { return "Chromium_MainFrame_CallFontsendExternalUserIDCallBack"; }
        }

        public static string Chromium_MainFrame_CallFrontgetFriendUserInfoDictByUserID
        {
            get { return "Chromium_MainFrame_CallFrontgetFriendUserInfoDictByUserID"; }
        }

        public static string Chromium_MainFrame_ConfiGetCorpInfoCallBack
        {
            get { return "Chromium_MainFrame_ConfiGetCorpInfoCallBack"; }
        }

        public static string Chromium_MainFrame_GetWeChatKFMaterialCallBack
        {
            get { return "Chromium_MainFrame_GetWeChatKFMaterialCallBack"; }
        }

        public static string Chromium_MainFrame_GetWeChatKFMaterialFailCallBack
        {
            get { return "Chromium_MainFrame_GetWeChatKFMaterialFailCallBack"; }
        }

        public static string Chromium_MainFrame_GetWeChatKFNoCallBack
        {
            get { return "Chromium_MainFrame_GetWeChatKFNoCallBack"; }
        }

        public static string Chromium_MainFrame_Name
        {
            get { return "Chromium_MainFrame_Name"; }
        }

        public static string Chromium_MainFrame_RefreshWXKFAccessTokenCallBack
        {
            get { return "Chromium_MainFrame_RefreshWXKFAccessTokenCallBack"; }
        }

        public static string Chromium_ShowMessage_Prefix
        {
            get { return "Chromium_ShowMessage_Prefix"; }
        }

        public static string Chromium_ShowMessage_Suffix
        {
            get { return "Chromium_ShowMessage_Suffix"; }
        }

        public static string Chromium_ShowSuccessMessage_Prefix
        {
            get { return "Chromium_ShowSuccessMessage_Prefix"; }
        }

        public static string DefaultAppName_WeChackKF
        {
            get { return "DefaultAppName_WeChackKF"; }
        }

        public static string GetWeChatKFMaterialCallbackParam_url
        {
            get { return "GetWeChatKFMaterialCallbackParam_url"; }
        }

        public static string GetWeChatKFMaterialCallbackParam_url_chatFilePath
        {
            get { return "GetWeChatKFMaterialCallbackParam_url_chatFilePath"; }
        }

        public static string GetWeChatKFMaterialCallbackParam_url_chatFilesPath
        {
            get { return "GetWeChatKFMaterialCallbackParam_url_chatFilesPath"; }
        }

        public static string PrefontsendExternalUserID_Type_Friend
        {
            get { return "PrefontsendExternalUserID_Type_Friend"; }
        }

        public static string ResetWeChatKFTokenCallbackParam_CorpAccessToken
        {
            get { return "ResetWeChatKFTokenCallbackParam_CorpAccessToken"; }
        }

        public static string ResetWeChatKFTokenCallbackParam_CorpCid
        {
            get { return "ResetWeChatKFTokenCallbackParam_CorpCid"; }
        }

        public static string ResetWeChatKFTokenCallbackParam_CorpExpires
        {
            get { return "ResetWeChatKFTokenCallbackParam_CorpExpires"; }
        }

        public static string ResetWeChatKFTokenCallbackParam_CorpSecret
        {
            get { return "ResetWeChatKFTokenCallbackParam_CorpSecret"; }
        }

        public static string ResetWeChatKFTokenCallbackParam_GetTokenInfo
        {
            get { return "ResetWeChatKFTokenCallbackParam_GetTokenInfo"; }
        }

        public static string ResetWeChatKFTokenCallbackParam_type_NotAuthorized
        {
            get { return "ResetWeChatKFTokenCallbackParam_type_NotAuthorized"; }
        }

        public static string WR_ApiModule_WXKFCodeG
        {
            get { return "WR_ApiModule_WXKFCodeG"; }
        }

        public static string WR_ApiModule_WXKFCodeG_Params_appid
        {
            get { return "WR_ApiModule_WXKFCodeG_Params_appid"; }
        }

        public static string WR_ApiModule_WXKFCodeG_Params_user_uni_id
        {
            get { return "WR_ApiModule_WXKFCodeG_Params_user_uni_id"; }
        }

        public static string WebServerJsonParams_Error
        {
            get { return "WebServerJsonParams_Error"; }
        }

        public static string WebServerJsonParams_Result
        {
            get { return "WebServerJsonParams_Result"; }
        }

        public static string WebServerJsonParams_account
        {
            get { return "WebServerJsonParams_account"; }
        }

        public static string WebServerJsonParams_data
        {
            get { return "WebServerJsonParams_data"; }
        }

        public static string WebServerJsonParams_type
        {
            get { return "WebServerJsonParams_type"; }
        }

        public static string WebServerJsonParams_type_TokenExpired
        {
            get { return "WebServerJsonParams_type_TokenExpired"; }
        }
    }
}
