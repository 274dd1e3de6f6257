/*
 * Holds a user record as plain get/set properties, plus two read-only properties that build a
 * display label from NickName, then Alias, then a fixed fallback text. No setter validates its
 * value or touches shared state, so the properties can be filled in any order. The labels are
 * recomputed on every read, so they follow any later change to NickName, Alias or Seq.
 */
namespace WCClient.Code.WeiXin.Models
{
    public class UserItem
    {
        public string Uin
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        public string NickName
        {
            get;
            set;
        }

        public string HeadImgUrl
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public string Alias
        {
            get;
            set;
        }

        public string RemarkName
        {
            get;
            set;
        }

        public string Sex
        {
            get;
            set;
        }

        public string Signature
        {
            get;
            set;
        }

        public string City
        {
            get;
            set;
        }

        public string Province
        {
            get;
            set;
        }

        public string PYQuanPin
        {
            get;
            set;
        }

        public string RemarkPYQuanPin
        {
            get;
            set;
        }

        public string Icon
        {
            get;
            set;
        }

        public string Owner
        {
            get;
            set;
        }

        public int id
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        public long LastChatTime
        {
            get;
            set;
        }

        public string LastChatUser
        {
            get;
            set;
        }

        public string CName
        {
            get;
            set;
        }

        public long LastEditTick
        {
            get;
            set;
        }

        public long JoinTime
        {
            get;
            set;
        }

        public string Remark
        {
            get;
            set;
        }

        public int ContactCount
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the first of NickName and Alias that is neither null nor empty. If both are null
        /// or empty, it returns the fixed fallback text, so the result is never null or empty.
        /// </summary>
        public string UinUserName
        {
            get
            {
                if (!string.IsNullOrEmpty(NickName))
                {
                    return NickName;
                }

                if (!string.IsNullOrEmpty(Alias))
                {
                    return Alias;
                }

                return "未知_";
            }
        }

        /// <summary>
        /// Makes the same name choice as UinUserName, then appends an underscore and Seq. Two
        /// records with the same name therefore get different labels when their Seq values differ.
        /// </summary>
        public string UinUserNameSeq
        {
            get
            {
                string text;
                if (!string.IsNullOrEmpty(NickName))
                {
                    text = NickName;
                }
                else if (!string.IsNullOrEmpty(Alias))
                {
                    text = Alias;
                }
                else
                {
                    text = "未知_";
                }

                // Example: NickName empty, Alias "abc" and Seq 12 give "abc_12". With both names
                // empty and Seq 0, the result is the fallback text (which already ends in an
                // underscore) plus "_0".
                return text + "_" + Seq.ToString();
            }
        }

        public string Tags
        {
            get;
            set;
        }

        public int UserTag
        {
            get;
            set;
        }

        public int PhoneTag
        {
            get;
            set;
        }

        public string LastOperatorID
        {
            get;
            set;
        }

        public string LastDepartmentID
        {
            get;
            set;
        }

        public int WeiXinTag
        {
            get;
            set;
        }

        /// <summary>
        /// UinUserNameSeq reads this on every get. A new object has 0 here until it is set.
        /// </summary>
        public long Seq
        {
            get;
            set;
        }

        public int delflag
        {
            get;
            set;
        }
    }
}
