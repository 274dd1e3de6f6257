/*
 * Pulls one value out of a URL for each of three Baidu-related lookups. Each method decodes a
 * regex pattern and a group name with FunctionHelper.DeEncryptionString under the key "_OData",
 * matches the pattern case-insensitively against the URL, and returns the group's text. The
 * methods share no state. On a null or empty URL, no match, or a thrown exception, each returns an
 * empty string, and an exception is first reported through Dialog.Error.
 */
using System;
using System.Text.RegularExpressions;
namespace WCClient.Code.Common
{
    public static partial class CheckData
    {
        /// <summary>
        /// 取得BaiDuCookieXST
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetBaiDuXST(string url)
        {
            // The empty default is what callers get unless a match succeeds.
            string BaiDuCookieXST = string.Empty;

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // The pattern is decoded and compiled anew on every call; if the decoded text
                    // is not a valid pattern, the Regex constructor throws and the catch below
                    // handles it.
                    Regex regex = new Regex(FunctionHelper.DeEncryptionString(("_h9X8#$%^"),("_OData")), RegexOptions.IgnoreCase);
                    Match match = regex.Match(url);
                    if (match.Success)
                    {
                        // The group is looked up by a decoded name; if the pattern has no group of
                        // that name, the indexer returns a failed group whose Value is empty.
                        BaiDuCookieXST = match.Groups[FunctionHelper.DeEncryptionString(("_h9X8#$%^&)@!!$#)$)%(@!#$%)$%(^%(@!#$%$#%)@!#%#$$<mark/>"),("_OData"))].Value;
                    }
                }
                catch (Exception ex)
                {
                    // The decoded message is joined with the full exception text, and the method
                    // then returns the empty default.
                    Dialog.Error(FunctionHelper.DeEncryptionString(("_h9%$#&)*\"h9#$!!&^ _h9XST_ _h9%$#&)*_ _h9)^%&*(@_h9$%_,,,,%$@,_h9__%(^&%__<mark/>"),("_OData")) + ex.ToString());
                }
            }
            return BaiDuCookieXST;
        }

        /// <summary>
        /// 取得BaiDuCookieEq
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetBaiDuEqid(string url)
        {
            string BaiDuCookieEq = string.Empty;

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // Follows the same steps as GetBaiDuXST; only the encoded pattern differs.
                    Regex regex = new Regex((FunctionHelper.DeEncryptionString(("_h9)(*&&^$#)(&*&#_h3HY2aE_h3)(*&&^$#~eqid=2_h9$%(^&%$#%<mark/>"),("_OData"))), RegexOptions.IgnoreCase);
                    Match match = regex.Match(url);
                    if (match.Success)
                    {
                        // Uses the same encoded group name as the other two methods.
                        BaiDuCookieEq = match.Groups[FunctionHelper.DeEncryptionString(("_h9X8#$%^&)@!!$#)$)%(@!#$%)$%(^%(@!#$%$#%)@!#%#$$<mark/>"),("_OData"))].Value;
                    }
                }
                catch (Exception ex)
                {

                    Dialog.Error((FunctionHelper.DeEncryptionString(("_h9%$#&)*\"_h9QQ/100000_h9ID_h9#$!!&^ _h9eqid_h9)^%&*(@/_h9NO__h9 _h9%$@,_h9__%(^&%__<mark/>"),("_OData"))) + ex.ToString());

                }
            }
            return BaiDuCookieEq;
        }


        /// <summary>
        /// 取得BaiDuCookieXST,BaiDuCookieEq
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetBaiDuXSTOrEqid(string url)
        {
            string BaiDuCookieXST = string.Empty;

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // Uses a third encoded pattern, but the result still comes back through the
                    // XST-named variable.
                    Regex regex = new Regex((FunctionHelper.DeEncryptionString(("_h9)(*&&^$#)(&*&#_h3NL4aE_h3)(*&&^$#~XST=_h9$%(^&%$#%<mark/>"),("_OData"))), RegexOptions.IgnoreCase);
                    Match match = regex.Match(url);
                    if (match.Success)
                    {
                        BaiDuCookieXST = match.Groups[FunctionHelper.DeEncryptionString(("_h9X8#$%^&)@!!$#)$)%(@!#$%)$%(^%(@!#$%$#%)@!#%#$$<mark/>"),("_OData"))].Value;
                    }
                }
                catch (Exception ex)
                {

                    Dialog.Error((FunctionHelper.DeEncryptionString(("_h9%$#&)*\"_h9QQ/100000_h9ID_h9#$!!&^ _h9NLXST_eqid_h9)^%&*(@/_h9NO__h9 _h9%$@,_h9__%(^&%__<mark/>"),("_OData"))) + ex.ToString());
                }
            }
            return BaiDuCookieXST;
        }

    }
}
