using System;
using WCClient.Code.Common;

namespace WCClient.Code.Models
{
    public class MessageItem
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }

        /// <summary>
        /// 消息编号
        /// </summary>
        public string msgid { get; set; }

        /// <summary>
        /// 客户端消息编号
        /// </summary>
        public string clientmsgid { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public int msgtype { get; set; }

        /// <summary>
        /// 内容类型
        /// </summary>
        public int contenttype { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public long ticks { get; set; }

        /// <summary>
        /// 会话编号
        /// </summary>
        public long sessionid { get; set; }

        /// <summary>
        /// 备用
        /// </summary>
        public string other { get; set; }

        /// <summary>
        /// 程序信息
        /// </summary>
        public string appdata { get; set; }

        /// <summary>
        /// 发送方
        /// </summary>
        public string sender { get; set; }

        /// <summary>
        /// 发送方名称
        /// </summary>
        public string sendername { get; set; }

        /// <summary>
        /// 发送方昵称（备注）
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 接收方
        /// </summary>
        public string receiver { get; set; }

        /// <summary>
        /// 接收方名称
        /// </summary>
        public string receivername { get; set; }

        /// <summary>
        /// 消息属性
        /// </summary>
        public int temp { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string avatar { get; set; }

        public int read { get; set; }

        /// <summary>
        /// 访客编号
        /// </summary>
        public string visitorid { get; set; }

        /// <summary>
        /// 客户端数据
        /// </summary>
        public string clientdata { get; set; }

        /// <summary>
        /// 翻译
        /// </summary>
        public string translate { get; set; }

        /// <summary>
        /// 插话
        /// </summary>
        public int interrupt { get; set; }

        public string userId { get; set; }
        public long maxTicks { get; set; }
        public string operatorName { get; set; }
        public string operatorID { get; set; }
        public int status { get; set; }
        public string srcContent { get; set; }
        public string realContent { get; set; }
        public int isQA { get; set; }
        public string sessionSrcData { get; set; }
        public int isAnswer { get; set; }

        /// <summary>
        /// Every new message, including one built by Newtonsoft.Json during deserialization, gets a
        /// fresh id and the current time. Fields absent from the input keep these values.
        /// </summary>
        public MessageItem()
        {
            createtime = DateTime.Now;
            // Local-time ticks of 100 ns, so one second is 10,000,000. DateTime.Now is read again
            // here, so ticks can differ slightly from createtime.
            ticks = DateTime.Now.Ticks;
            msgid = StringHelper.GetGuidLongString();
            // The client id starts equal to msgid. The two differ only after one of them is
            // reassigned.
            clientmsgid = msgid;
        }
    }
}
