namespace WCClient.Code.Data
{
    /// <summary>
    /// 本地SQLite数据库的建表SQL（各数据类读写的表和列），数据库文件不存在时按此创建
    /// </summary>
    public static class LocalSchema
    {
        /// <summary>
        /// 历史会话、历史消息、访问轨迹、坐席状态日志、同步标记
        /// </summary>
        public const string History = @"
CREATE TABLE hsession (
sessionid BIGINT PRIMARY KEY,
visitorid TEXT,
visitorname TEXT,
sessionstarttime DATETIME,
accessway INT,
leavetime DATETIME,
firstvisittime DATETIME,
lastvisittime DATETIME,
visittimes INT,
visitpages INT,
os TEXT,
resolution TEXT,
screenbitdepth TEXT,
timezone TEXT,
lng TEXT,
browser TEXT,
useragent TEXT,
ip TEXT,
iplocation TEXT,
ipexplain TEXT,
invitetimes INT,
refusetimes INT,
initiator BIGINT,
receiver BIGINT,
sitename TEXT,
pageurl TEXT,
pagetitle TEXT,
pagerefer TEXT,
searchkey TEXT,
chatpage TEXT,
chatpagetitle TEXT,
inviteoperators TEXT,
firstinviteoperator TEXT,
chatoperators TEXT,
firstchatoperator TEXT,
chatbegintype INT,
chatendtype INT,
memberid TEXT,
membername TEXT,
memberinfo TEXT,
other TEXT,
geographic TEXT,
trackcontent TEXT,
currentvisitpages INT,
chatmsgs TEXT,
scoremsgs TEXT,
scoreremark TEXT,
explainmsgs TEXT,
chaspan INT,
chatendtime DATETIME,
accesstime INT,
responsetime INT,
avgtime INT,
vcount INT,
ocount INT,
sessiontype INT,
evaluateid INT,
evaluateremark TEXT,
remark TEXT,
tags TEXT,
lastgroupid BIGINT,
chatstarttime DATETIME,
customid TEXT,
lastoperator TEXT,
robotchated INT,
isdelete INT,
stayspan INT,
visitway INT,
pageurldomain TEXT,
pagereferdomain TEXT,
chatpagedomain TEXT,
appid TEXT,
apptype INT,
appname TEXT,
openid TEXT,
sex INT,
country TEXT,
province TEXT,
city TEXT,
avatar TEXT,
nickname TEXT,
appkind INT,
scored INT,
oscored INT,
firstchatoid INT,
firstchatgid INT,
refertype INT,
chatoperatorids TEXT,
inviteoperatorids TEXT,
scene INT,
ipv6 TEXT,
winfoid TEXT,
awake INT,
xst TEXT,
createtime DATETIME,
agentid TEXT,
HPinPin TEXT,
BtSalesman TEXT,
BtGOID BIGINT,
BtOID BIGINT,
BtSource INT,
BtCallID TEXT,
BtClientFlag INT,
BtCustomerCode TEXT,
BtType INT,
BtStatus TEXT,
BtRefer TEXT,
BtLevelFlag INT,
BtCustomerLevelID INT,
BtCustomerLevel2ID INT,
BtKeyCode TEXT,
BtSearchKey TEXT,
BtStartDate TEXT,
BtEndDate TEXT,
BtAreaID TEXT,
BtHomeID TEXT,
BtFlashPlugin TEXT
);
CREATE TABLE messagelist (
msgid TEXT PRIMARY KEY,
sessionid BIGINT,
visitorid TEXT,
content TEXT,
msgtype INT,
contenttype INT,
createtime DATETIME,
sender TEXT,
sendername TEXT,
receiver TEXT,
receivername TEXT,
other TEXT,
appdata TEXT,
interrupt INT,
clientdata TEXT,
logtype INT
);
CREATE TABLE htrack (
trackid TEXT,
sessionid BIGINT,
visitorid TEXT,
createtime DATETIME,
pagerefer TEXT,
pagetitle TEXT,
pageurl TEXT,
accessway INT,
ip TEXT,
iplocation TEXT,
visitway INT,
searchkey TEXT,
searchengine TEXT,
sessiontype INT,
PRIMARY KEY (sessionid, trackid)
);
CREATE TABLE operatorlog (
operatorname TEXT,
ip TEXT,
iplocation TEXT,
acttime DATETIME,
status INT,
device INT,
[trigger] INT,
mac TEXT,
wxnickname TEXT,
qqnickname TEXT,
date TEXT,
operator TEXT,
nickname TEXT,
account TEXT,
replied INT,
number INT,
remark TEXT
);
CREATE TABLE synmark (
datamonth DATETIME PRIMARY KEY,
historynumber INT,
historyreadline INT,
historyticks BIGINT,
editlogreadline INT,
editlogticks BIGINT,
operatorlogreadline INT,
operatorlogticks BIGINT,
replylogreadline INT,
replylogticks BIGINT
);";

        /// <summary>
        /// 临时库的会话与消息（datasource为1：不在历史库中）
        /// </summary>
        public const string Tmp = @"
CREATE TABLE tmpsession (
sessionid BIGINT PRIMARY KEY,
visitorid TEXT,
sessionstarttime DATETIME,
initiator BIGINT,
receiver BIGINT,
evaluateid INT,
remark TEXT,
datasource INT DEFAULT 1
);
CREATE TABLE tmpmsgs (
msgid TEXT PRIMARY KEY,
sessionid BIGINT,
content TEXT,
msgtype INT,
contenttype INT,
createtime DATETIME,
sender TEXT,
sendername TEXT,
receiver TEXT,
receivername TEXT,
other TEXT
);";

        /// <summary>
        /// 工单
        /// </summary>
        public const string WorkOrder = @"
CREATE TABLE workorder (
id INTEGER PRIMARY KEY,
createtime DATETIME,
state INT,
typeid INT,
creator INT,
allotoperatorid INT,
allotgroupid INT,
groupid INT,
cc TEXT,
channel INT,
deadline DATETIME,
handletime DATETIME,
handler INT,
replys TEXT,
level INT,
content TEXT,
contenttype INT,
isdel INT,
ticks BIGINT,
visitorid TEXT,
sessionid BIGINT,
title TEXT,
attachment TEXT,
hide INT,
platform INT,
operator INT
);
CREATE TABLE member (
id TEXT PRIMARY KEY
);
CREATE TABLE message (
workorderid BIGINT,
reader INT,
markasread INT,
isdel INT
);";

        /// <summary>
        /// 客户、客户分组、客户标签
        /// </summary>
        public const string CRM = @"
CREATE TABLE custom (
customid TEXT PRIMARY KEY,
channel INT,
channelnote TEXT,
webid TEXT,
oaid TEXT,
oamark TEXT,
appid TEXT,
appmark TEXT,
wxid TEXT,
wxuin TEXT,
name TEXT,
age INT,
sex INT,
tel TEXT,
qq TEXT,
weixin TEXT,
weibo TEXT,
address TEXT,
email TEXT,
remark TEXT,
company TEXT,
os TEXT,
browser TEXT,
pageurl TEXT,
pagetitle TEXT,
pagerefer TEXT,
searchkey TEXT,
country TEXT,
province TEXT,
city TEXT,
createtime DATETIME,
updatetime DATETIME,
modifier INT,
owner INT,
shares TEXT,
groupid INT,
tags TEXT,
ticks BIGINT,
isdel INT,
contact TEXT,
field1 TEXT,
field2 TEXT,
field3 TEXT,
field4 TEXT,
field5 TEXT,
field6 TEXT,
field7 TEXT,
field8 TEXT,
field9 TEXT
);
CREATE TABLE customgroup (
ticks BIGINT
);
CREATE TABLE customtag (
ticks BIGINT
);";

        /// <summary>
        /// 字典（客户分组、客户标签等）
        /// </summary>
        public const string Dictionary = @"
CREATE TABLE dictionary (
dictid BIGINT PRIMARY KEY,
id TEXT,
kind INT,
name TEXT,
value TEXT,
[Desc] TEXT,
ticks BIGINT
);";

        /// <summary>
        /// 快捷回复、快捷回复分类
        /// </summary>
        public const string Reply = @"
CREATE TABLE reply (
id BIGINT PRIMARY KEY,
typeid BIGINT,
title TEXT,
content TEXT,
shortcut TEXT,
ownerid BIGINT,
seq INT,
keywords TEXT,
contenttype INT,
contenttitle TEXT,
contentlink TEXT,
coverimage TEXT,
summary TEXT,
ticks BIGINT,
isdel INT,
buttons TEXT
);
CREATE TABLE replytype (
id BIGINT PRIMARY KEY,
name TEXT,
remark TEXT,
pid BIGINT,
seq INT,
ownerid BIGINT,
newid BIGINT,
ticks BIGINT,
isdel INT
);";

        /// <summary>
        /// 会话置顶
        /// </summary>
        public const string ChatTop = @"
CREATE TABLE support_chattop (
visitorid TEXT PRIMARY KEY,
istop BIGINT,
settime DATETIME,
operatorid INT
);";

        public const string LeaveMessage = @"
CREATE TABLE leavemessage (
id INTEGER PRIMARY KEY AUTOINCREMENT,
customid TEXT,
notes TEXT,
createtime TEXT,
status INT DEFAULT 0
);";
    }
}
