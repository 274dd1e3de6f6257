using System;

namespace WCClient.Code.Models
{
    /// <summary>
    /// Holds the profile data saved for one visitor, keyed by appid.
    /// </summary>
    public class UserTag
    {
        /// <summary>
        /// 访客ID。
        /// </summary>
        public string appid { set; get; }

        /// <summary>
        /// 访客个人资料。
        /// </summary>
        public string list { set; get; }

        /// <summary>
        /// 保存时间。
        /// </summary>
        public DateTime cretetime { set; get; }


        public UserTag()
        {
            // The save time is set to local time when the item is constructed. The public setter
            // lets a deserializer or caller overwrite it.
            cretetime = DateTime.Now;
        }

    }
}
