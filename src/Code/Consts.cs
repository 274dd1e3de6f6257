using Newtonsoft.Json.Converters;
using System;
using S = ResourceLookup.StringTable;

namespace WCClient.Code
{
    public class Consts
    {
        /// <summary>
        /// One shared converter, so every date serialized through it uses this format.
        /// </summary>
        public static IsoDateTimeConverter DateTimeConverter = new IsoDateTimeConverter { DateTimeFormat = S.Get(56040) };

        public const String HistoryVersion = "005";
    }
}
