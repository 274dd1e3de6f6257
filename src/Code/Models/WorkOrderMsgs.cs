/*
 * Plain data holders for work-order messaging: one message row, one order's detail with its
 * messages, a batch of order sources with a flat message list, a status update paired with a
 * message, per-category counts, and staff user entries. None carries logic; constructors only set
 * starting values, and every list starts empty rather than null so items can be added at once.
 */
using System;
using System.Collections.Generic;

/*
 * 【temp工单信息】
FIELD_1 INTEGER PRIMARY KEY AUTOINCREMENT
FIELD_2 工单id
FIELD_3 创建时间
FIELD_4 消息id
FIELD_5 发送者编码
FIELD_6 接收者编码
FIELD_7 内容（消息）类型
FIELD_8 回复类型，0是文本，1是图片，2是视频，3是文件
FIELD_9 加密类型，0是明文消息，1是系统加密消息（电脑端消息有），2是微信云接口的密文
FIELD_10 加密类型是1时，存放的是聊天记录的正文
FIELD_11 附件字符串，请参见微信云接口文档
FIELD_12 用作排序的ticks/年月日时分秒 201421291010

 * 【表工单消息作用】
1.等待接单，对方未接受之前，存消息，稍后消息发到对方那里
2.消息回复正常，对方回复的消息存到这里
3.对方接受后，这里的数据将被上面的2所取代，感觉很多余，为什么不干脆合并呢？
4.其实客户端和对方的答复分开，可谓是帮助后台记录对话内容吧，因为有些客户端根本瘦什么都不存的
5.与temp_workorders是一对多的关系

*/

namespace WCClient.Code.Models
{
    //工单消息条目
    public class WorkOrderMessageItem
    {




        //field4
        public long id { get; set; }

        //field2
        public long orderid { get; set; }

        /// <summary>
        /// Matches FIELD_3, the creation time, in the table layout above.
        /// </summary>
        public DateTime createtime { get; set; }

        //field5
        public string sender { get; set; }

        //field6
        public string receiver { get; set; }

        //field7
        public int msgtype { get; set; }

        //field8
        public int replytype { get; set; }

        //field9
        public int contenttype { get; set; }

        //field10
        public string content { get; set; }

        //field11
        public string other { get; set; }

        //field12
        public long ticks { get; set; }
    }





    //工单消息+某工单的详情数据+工单的条目数据
    public class WorkOrderDetail
    {
        public long id;               //工单编号
        public WorkOrderSourceItem Source;  //查看工单返回的源文件数据
        public List<WorkOrderMessageItem> MsgList;//消息列表
        
        public WorkOrderDetail()
        {
            // Source stays null until the detail data is filled in, so readers should check it
            // before use.
            Source = null;
            id = 0;
            MsgList = new List<WorkOrderMessageItem>();
        }
    }




    //批量获取工单详情数据
    public class BatchWorkOrderDetails
    {

        public List<WorkOrderSourceItem> SourceList; //工单源ID列表
        /// <summary>
        /// Messages for all orders share this one list; each item's orderid is what ties it back to
        /// an entry in SourceList.
        /// </summary>
        public List<WorkOrderMessageItem> MsgList;    //消息全列表

        public BatchWorkOrderDetails()
        {
            SourceList = new List<WorkOrderSourceItem>();
            MsgList = new List<WorkOrderMessageItem>();
        }
    }




    /*状态更新的工单+其它的消息*/
    public class WorkOrderUpdateMsg
    {
        public WorkOrderItem update;

        public WorkOrderMessageItem msg; //其它消息

        public WorkOrderUpdateMsg()
        {
            // Either part may stay null, so a consumer has to check which one was filled before
            // reading it.
            update = null;
            msg = null;
        }
    }





    //工单的统计
    public class WorkOrderCount
    {
        public int waitme { get; set; }

        public int ccme { get; set; }

        public int waitallot { get; set; }

        public int waitreply { get; set; }

        public int processing { get; set; }

        /// <summary>
        /// ccme is not assigned here but still starts at 0, the int default.
        /// </summary>
        public WorkOrderCount()
        {
            waitme = 0;
            waitallot = 0;
            waitreply = 0;
            processing = 0;
        }
    }




    /*工单的员工数据*/
    public class WUserItem {
    
        public string uin { get; set;}

        public string nickname { get; set;}

        public string remarkname { get; set;}

        public int status { get; set;}

        /// <summary>
        /// Strings start null, not empty, so a user with no name set reads as null.
        /// </summary>
        public WUserItem()
        {
            uin = null;
            nickname = null;
            remarkname = null;
            status = 0;
        }

    }
}
