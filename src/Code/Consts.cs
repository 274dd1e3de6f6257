/*
 * Holds shared client settings: one Json.NET date converter whose format string comes from the
 * string table, a fixed history version string, and string constants for network results, API, URL
 * and parameter names.
 */
using Newtonsoft.Json.Converters;
using System;
using S = ResourceLookup.StringTable;

namespace WCClient.Code
{
    public class Consts
    {
        /// <summary>
        /// The format is looked up once, when the class is first initialized, and the field is
        /// static and not readonly, so all users share this one converter and any reassignment
        /// affects them all.
        /// </summary>
        public static IsoDateTimeConverter DateTimeConverter = new IsoDateTimeConverter { DateTimeFormat = S.Get(56040) };

        public const String HistoryVersion = "005";

        // The texts of the constants below are not in the source: each holds its own name as a token.
        public const String Network_Success = "Network_Success";
        public const String Network_PostFailed = "Network_PostFailed";
        public const String API_SUCCESS = "API_SUCCESS";
        public const String API_UPDATEINFO = "API_UPDATEINFO";
        public const String POST_LEAVEMESSAGE_ID = "POST_LEAVEMESSAGE_ID";
        public const String LoadLeaveMessageRecordURL = "LoadLeaveMessageRecordURL";
        public const String LoadLeaveMessageRecordsListURL = "LoadLeaveMessageRecordsListURL";
        public const String PARAM_SUCCESS = "PARAM_SUCCESS";
        public const String PARAM_RESULT = "PARAM_RESULT";
        public const String PARAM_RECORDLIST = "PARAM_RECORDLIST";
        public const String PARAM_MSG = "PARAM_MSG";
        public const String QuickSendSettingPrefix = "QuickSendSettingPrefix";
    }
}
