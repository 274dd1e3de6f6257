/*
 * Relays calls from the embedded page's script to the mini-program server. Most methods build a
 * JObject whose first key names the operation, with the key and value equal. They add the caller's
 * parameters and post the object with Main.Instance.httpHelper.WeChatProgramClientHttpRequest to
 * an .ashx endpoint under Constant.WeChatProgramServerUrl. The raw response string then goes back
 * to the script through MarshalByRefHelper.SynchronousCallback. GetUserDataList and
 * GetOnlineUserList instead page user records into a DataTable and pass it to
 * NPOIHelper.PageSaveToXls under a timestamped .xls name. GetDataByApi posts an operator update
 * and, on success, updates the local operator whose job number matches.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Data;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// Derives from JSObject; each public method runs synchronously on the calling thread and
    /// blocks until its HTTP request returns.
    /// </summary>
    public class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// pagesize and number are strings that are parsed as integers, and number is a 1-based
        /// page index. Nothing happens unless GetUserBasicInfo(false) returns true and an MP access
        /// token is available. Either failure ends the method silently, with no dialog and no file.
        /// Parse, network, JSON and export failures all fall to the catch at the end.
        /// </summary>
        public void GetUserDataList(string pagesize, string number)
        {
            try
            {
                // Request body for switch.ashx. The server reads the operation from the sqltype
                // value, not from a key named after the operation as the other calls do.
                JObject jsonpost = new JObject();
                List<SimpleOperatorItem> operatorList = OperatorCacheManager.GetOperators();//获取系统配置的操作员
                if (Main.Instance.GetUserBasicInfo(false))
                {
                    // These column names must match the keys added to nameCol below, because
                    // nameCol supplies the header text for each column of the exported sheet.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("employeeCode", typeof(string));
                    dt.Columns.Add("employeeName", typeof(string));
                    dt.Columns.Add("mobile", typeof(string));
                    dt.Columns.Add("opcode", typeof(string));
                    dt.Columns.Add("username", typeof(string));
                    dt.Columns.Add("jobNumber", typeof(string));
                    dt.Columns.Add("operatorType", typeof(string));
                    dt.Columns.Add("wechatUserName", typeof(string));
                    dt.Columns.Add("openid", typeof(string));
                    Dictionary<string, string> nameCol = new Dictionary<string, string>();//Excel列名称
                    // The name is the local time to the second plus ".xls", for example
                    // 20240101093005.xls. Two exports started within the same second produce the
                    // same name.
                    string filename = DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";

                    // When this returns null the whole export is skipped quietly.
                    TokenItem accessTokenInfo = SettingCacheManager.GetMPAccessToken(true);
                    if (accessTokenInfo != null)
                    {
                        jsonpost.Add("pagesize", pagesize.ToString());
                        // Converts the 1-based page into a row offset. For example, page 3 at
                        // pagesize 20 gives (3 - 1) * 20 = 40. Page "0" gives -20 and a
                        // non-numeric value throws FormatException.
                        jsonpost.Add("startpage", (int.Parse(number) - 1) * int.Parse(pagesize));
                        jsonpost.Add("access-token", accessTokenInfo.token.ToString());
                        jsonpost.Add("sqltype", "shannongetuserdata");
                        string strReturn = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "switch.ashx", jsonpost);
                        // Success is detected by a plain substring search for "code":"0" written
                        // without spaces. Any other response, including one formatted with a space
                        // after the colon, ends the method without a message.
                        if (strReturn.IndexOf("\"code\":\"0\"") != -1)
                        {
                            // Reads resultdata.totalpage. If either key is missing, the indexer
                            // yields null, ToString throws, and the catch shows the error dialog.
                            int totalpage = Convert.ToInt32((JToken.Parse(strReturn) as JObject)["resultdata"]["totalpage"].ToString());
                            // The as cast gives null when list is absent or not an array, and the
                            // foreach below then throws into the catch.
                            JArray list = JToken.Parse(strReturn)["resultdata"]["list"] as JArray;
                            // i is the index of the row just added. The table starts empty, so it
                            // always equals Rows.Count - 1 inside the loop.
                            int i = 0;
                            foreach (JToken jt in list)
                            {
                                dt.Rows.Add(dt.NewRow());
                                // A key missing from the JSON yields a C# null and is replaced by
                                // "". A key present with a JSON null is a JValue, not null, so it
                                // is stored as it is.
                                dt.Rows[i]["employeeCode"] = jt["emp_code"] != null ? jt["emp_code"] : "";
                                dt.Rows[i]["employeeName"] = jt["name"] != null ? jt["name"] : "";
                                dt.Rows[i]["mobile"] = jt["telephone"] != null ? jt["telephone"] : "";
                                // saas_account feeds both opcode and username, so those two
                                // columns always hold the same value.
                                dt.Rows[i]["opcode"] = jt["saas_account"] != null ? jt["saas_account"] : "";
                                dt.Rows[i]["username"] = jt["saas_account"] != null ? jt["saas_account"] : "";
                                dt.Rows[i]["jobNumber"] = jt["jobnumber"] != null ? jt["jobnumber"] : "";
                                dt.Rows[i]["operatorType"] = jt["operator_type"] != null ? jt["operator_type"] : "";
                                dt.Rows[i]["wechatUserName"] = jt["wechatusername"] != null ? jt["wechatusername"] : "";
                                dt.Rows[i]["openid"] = jt["openid"] != null ? jt["openid"] : "";
                                i++;
                            }

                            // Dictionary.Add throws ArgumentException on a repeated key, so each
                            // column may be mapped only once.
                            nameCol.Add("opcode", "操作员编码");
                            nameCol.Add("username", "操作员");
                            nameCol.Add("employeeCode", "员工编码");
                            nameCol.Add("employeeName", "员工名称");
                            nameCol.Add("mobile", "手机号码");
                            nameCol.Add("jobNumber", "工号");
                            nameCol.Add("operatorType", "操作员类型");
                            nameCol.Add("wechatUserName", "微信昵称");
                            nameCol.Add("openid", "OpenId");

                            // The sheet gets exactly one row per element of the returned list.
                            // Only this page's rows are written, not the whole user set.
                            bool result = NPOIHelper.PageSaveToXls(filename, dt, nameCol);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception in the method ends here. The user sees the message in a dialog
                // and nothing is rethrown to the script.
                Tools.DialogTools.ShowErrorMsgDialog("获取云端用户数据异常，异常信息：" + ex.Message);
            }
        }

        /// <summary>
        /// JS调用获取在线版用户列表接口
        /// </summary>
        public void GetOnlineUserList(string pagesize, string number)
        {
            // Same page-to-Excel export as GetUserDataList, but against onlinedatahandler.ashx,
            // with no access token and with paging done partly on the client.
            try
            {
                // Per-row values copied out of the JSON before they are written into the row.
                string _openid;
                string _emp_code;
                string _username;
                string _name;
                string _telephone;
                string _jobnumber;
                string _operator_type;
                string _wechatusername;
                JObject jsonpost = new JObject();
                // If basic user info cannot be obtained, the method returns without a request, a
                // file or a message.
                if (Main.Instance.GetUserBasicInfo(false))
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("employeeCode", typeof(string));
                    dt.Columns.Add("employeeName", typeof(string));
                    dt.Columns.Add("mobile", typeof(string));
                    dt.Columns.Add("opcode", typeof(string));
                    dt.Columns.Add("username", typeof(string));
                    dt.Columns.Add("jobNumber", typeof(string));
                    dt.Columns.Add("operatorType", typeof(string));
                    dt.Columns.Add("wechatUserName", typeof(string));
                    dt.Columns.Add("openid", typeof(string));
                    Dictionary<string, string> nameCol = new Dictionary<string, string>();//Excel列名称
                    string filename = DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";
                    // The first request carries only the operation key, with no paging values. The
                    // length of its list is used to count pages.
                    jsonpost.Add("shannongetonlineuserlist", "");
                    string strReturn = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "onlinedatahandler.ashx", jsonpost);
                    if (strReturn.IndexOf("\"code\":\"0\"") != -1)
                    {
                        // The page total is the element count of the first response's list divided by
                        // pagesize, rounded up. For example, 45 users at pagesize 20 give 3 pages.
                        int totalpage = (int)Math.Ceiling((double)((JArray)JToken.Parse(strReturn)["resultdata"]["list"]).Count / int.Parse(pagesize));
                        // A page past the end stops here. With 45 users at pagesize 20 there are 3
                        // pages, so number 4 produces nothing.
                        if (int.Parse(number) <= totalpage)
                        {
                            // Removing and re-adding the operation key moves it after pagesize and
                            // startpage, because JObject serializes properties in insertion order.
                            jsonpost.Remove("shannongetonlineuserlist");
                            jsonpost.Add("pagesize", pagesize.ToString());
                            // Same offset formula as above; page 2 at pagesize 20 sends 20.
                            jsonpost.Add("startpage", (int.Parse(number) - 1) * int.Parse(pagesize));
                            jsonpost.Add("shannongetonlineuserlist", "");
                            strReturn = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "onlinedatahandler.ashx", jsonpost);
                            // The as cast yields null when the top-level JSON is not an object,
                            // and then no file is written.
                            JObject dtReturn = JToken.Parse(strReturn) as JObject;
                            if (dtReturn != null)
                            {
                                JArray list = JToken.Parse(strReturn)["resultdata"]["list"] as JArray;
                                int j = 0;
                                List<SimpleOperatorItem> operatorList = OperatorCacheManager.GetOperators();//获取系统配置的操作员
                                // Without a current user the filter and the export are both
                                // skipped.
                                if (Main.Instance.USER != null)
                                {
                                    //过滤掉店务通商户端本身
                                    for (int n = 0; n < list.Count; n++)
                                    {
                                        // Drops entries whose operatorType and jobnumber match the
                                        // current OpType and the current user's OpCode. int.Parse
                                        // throws when either key is missing or not numeric, which
                                        // sends control to the catch.
                                        if (int.Parse(list[n]["operatorType"].ToString()) == Main.Instance.OpType && int.Parse(list[n]["jobnumber"].ToString()) == Main.Instance.USER.CurUserInfo.OpCode)
                                        {
                                            list.RemoveAt(n);
                                        }
                                    }
                                    // The offset is applied again to the list returned by the
                                    // second request. For page 2 at pagesize 20, rows are taken
                                    // from index 20 onward.
                                    int startpagenum = (int.Parse(number) - 1) * int.Parse(pagesize);
                                    for (int m = startpagenum; m < list.Count; m++)
                                    {
                                        // Caps the page at pagesize rows. With startpagenum 20 and
                                        // pagesize 20, indexes 20 to 39 pass and index 40 gives 20
                                        // - 20 = 0, which fails.
                                        if (int.Parse(pagesize) - (m - startpagenum) > 0)
                                        {
                                            // Missing keys become "". Present values, including
                                            // JSON nulls, are turned into text with ToString.
                                            _openid = list[m]["openid"] != null ? (list[m]["openid"].ToString()) : "";
                                            _username = list[m]["saas_account"] != null ? list[m]["saas_account"].ToString() : "";
                                            _emp_code = list[m]["emp_code"] != null ? list[m]["emp_code"].ToString() : "";
                                            _name = list[m]["name"] != null ? list[m]["name"].ToString() : "";
                                            _telephone = list[m]["telephone"] != null ? list[m]["telephone"].ToString() : "";
                                            _jobnumber = list[m]["jobnumber"] != null ? list[m]["jobnumber"].ToString() : "";
                                            // This endpoint's key is operatorType in camel case,
                                            // unlike operator_type in the switch.ashx response.
                                            _operator_type = list[m]["operatorType"] != null ? list[m]["operatorType"].ToString() : "";
                                            _wechatusername = list[m]["wechatusername"] != null ? list[m]["wechatusername"].ToString() : "";
                                            // j counts only rows actually added, so it stays in
                                            // step with the table's row index even though m starts
                                            // at an offset.
                                            dt.Rows.Add(dt.NewRow());
                                            // As in GetUserDataList, saas_account fills both the
                                            // opcode and the username columns.
                                            dt.Rows[j]["opcode"] = _username;
                                            dt.Rows[j]["username"] = _username;
                                            dt.Rows[j]["employeeCode"] = _emp_code;
                                            dt.Rows[j]["employeeName"] = _name;
                                            dt.Rows[j]["mobile"] = _telephone;
                                            dt.Rows[j]["jobNumber"] = _jobnumber;
                                            dt.Rows[j]["operatorType"] = _operator_type;
                                            dt.Rows[j]["wechatUserName"] = _wechatusername;
                                            dt.Rows[j]["openid"] = _openid;
                                            j++;
                                        }
                                    }
                                    // Same header map as the other export, so both files share a
                                    // layout.
                                    nameCol.Add("opcode", "操作员编码");
                                    nameCol.Add("username", "操作员");
                                    nameCol.Add("employeeCode", "员工编码");
                                    nameCol.Add("employeeName", "员工名称");
                                    nameCol.Add("mobile", "手机号码");
                                    nameCol.Add("jobNumber", "工号");
                                    nameCol.Add("operatorType", "操作员类型");
                                    nameCol.Add("wechatUserName", "微信昵称");
                                    nameCol.Add("openid", "OpenId");

                                    bool result = NPOIHelper.PageSaveToXls(filename, dt, nameCol);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches every failure in the method, including int.Parse on bad paging values,
                // and reports it in a dialog instead of to the script.
                Tools.DialogTools.ShowErrorMsgDialog("获取在线版用户列表异常，异常信息：" + ex.Message);
            }
        }

        /// <summary>
        /// JS调用更新操作员
        /// </summary>
        public void GetDataByApi(Object data, IJSCallback callback)
        {
            // Each field is read with the out overload of TryGet. When that reports success, the
            // field is read again with the single-argument overload, and that second value is the
            // one kept.
            string _emp_code;
            string _telephone;
            string _username;
            string _opcode;
            string _jobnumber;
            string _operator_type;
            string _wechatusername;
            string _openid;

            if (data.TryGet("emp_code", out _emp_code))
            {
                _emp_code = data.TryGet("emp_code");
            }

            if (data.TryGet("telephone", out _telephone))
            {
                _telephone = data.TryGet("telephone");
            }

            if (data.TryGet("username", out _username))
            {
                _username = data.TryGet("username");
            }

            if (data.TryGet("opcode", out _opcode))
            {
                _opcode = data.TryGet("opcode");
            }

            if (data.TryGet("jobnumber", out _jobnumber))
            {
                _jobnumber = data.TryGet("jobnumber");
            }

            if (data.TryGet("operator_type", out _operator_type))
            {
                _operator_type = data.TryGet("operator_type");
            }

            if (data.TryGet("wechatusername", out _wechatusername))
            {
                _wechatusername = data.TryGet("wechatusername");
            }

            if (data.TryGet("openid", out _openid))
            {
                _openid = data.TryGet("openid");
            }

            // Update request for onlinedatahandler.ashx. The operation key shannonupdateonlineuser
            // is added last with an empty value.
            JObject jsonData = new JObject();
            jsonData.Add("openid", _openid);
            jsonData.Add("emp_code", _emp_code);
            jsonData.Add("telephone", _telephone);
            jsonData.Add("username", _username);
            jsonData.Add("opcode", _opcode);
            jsonData.Add("jobnumber", _jobnumber);
            // The operator type comes from Main.Instance.OpType, not from the caller's data.
            // OpType 1 is sent as "0" and any other value is sent as its own text, so 3 becomes
            // "3".
            jsonData.Add("operator_type", Main.Instance.OpType.ToString() == "1" ? "0" : Main.Instance.OpType.ToString());//操作员类型
            jsonData.Add("wechatusername", _wechatusername);
            jsonData.Add("shannonupdateonlineuser", "");

            string strReturn = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "onlinedatahandler.ashx", jsonData);
            // Success means a non-null response that does not contain the substring rescode="2".
            // Anything else shows the raw response in a dialog.
            if (strReturn != null && strReturn.IndexOf("rescode=\"2\"") == -1)
            {
                // The script gets the response before the local update runs, so it is answered
                // even when no local operator matches.
                MarshalByRefHelper.SynchronousCallback(callback, strReturn);
                // A null operator list skips the local update without any message.
                List<SimpleOperatorItem> operatorList = OperatorCacheManager.GetOperators();
                if (operatorList != null)
                {
                    for (int i = 0; i < operatorList.Count; i++)
                    {
                        // Matches by ordinal, case-sensitive string equality on jobnumber. Only
                        // the first match is used, and its employeecode replaces the emp_code that
                        // came from the caller.
                        if (operatorList[i].jobnumber == _jobnumber)
                        {
                            _emp_code = operatorList[i].employeecode;
                            // Updates the local "user_list" record for this operator, then
                            // returns, so later operators with the same job number are left
                            // untouched.
                            CommonAPI.UpdateOnlineOperatorById("user_list", _opcode, _wechatusername, _emp_code);
                            return;
                        }
                    }
                }
            }
            else
            {
                // On this path the callback is never invoked, so the script receives no response.
                Tools.DialogTools.ShowErrorMsgDialog("更新操作员失败，异常信息：" + strReturn);
            }
        }

        /// <summary>
        /// JS调用微信进销存汇总查询
        /// </summary>
        public void saleRankings(Object data, IJSCallback callback)
        {
            // month is read as an object and turned into text, while count is read as a string. If
            // str comes back null, ToString throws, and with no catch here the exception leaves
            // the method.
            string count;
            object str;
            data.TryGet("month", out str);
            data.TryGet("count", out count);

            JObject jsonPost = new JObject();
            // The server tells operations apart by this key, so its name must match what
            // statistics.ashx expects.
            jsonPost.Add("saleRankings", "saleRankings");
            jsonPost.Add("month", str.ToString());
            jsonPost.Add("count", count);

            string resultdata = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonPost);
            // The response is passed through unparsed, with no success check. Interpreting it is
            // left to the script.
            MarshalByRefHelper.SynchronousCallback(callback, resultdata);
        }

        /// <summary>
        /// JS调用微信进销存日期查询
        /// </summary>
        public void getStockData(Object data, IJSCallback callback)
        {
            // Inventory query by month and product key, using the same two-step TryGet reads as
            // GetDataByApi.
            string countV, productKeyV;
            string resuleV;
            string monthV;

            if (data.TryGet("count", out countV))
            {
                countV = data.TryGet("count");
            }

            if (data.TryGet("month", out monthV))
            {
                monthV = data.TryGet("month");
            }

            if (data.TryGet("productKey", out productKeyV))
            {
                productKeyV = data.TryGet("productKey");
            }

            // Operation key first, then count, month and productKey, in the order the properties
            // are serialized.
            JObject jsonpost = new JObject();
            jsonpost.Add("getStockData", "getStockData");
            jsonpost.Add("count", countV);
            jsonpost.Add("month", monthV);
            jsonpost.Add("productKey", productKeyV);

            resuleV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resuleV);
        }

        /// <summary>
        /// JS调用微信进销存会员查询
        /// </summary>
        public void getUserStock(Object data, IJSCallback callback)
        {
            // Member inventory query filtered by day, month and mobile, which are read with the
            // same two-step pattern.
            string dayV, mobilev;
            string monthV;
            string resultV;
            if (data.TryGet("day", out dayV))
            {
                dayV = data.TryGet("day");
            }

            if (data.TryGet("month", out monthV))
            {
                monthV = data.TryGet("month");
            }

            if (data.TryGet("mobile", out mobilev))
            {
                mobilev = data.TryGet("mobile");
            }

            JObject jsonpost = new JObject();
            jsonpost.Add("getUserStock", "getUserStock");
            jsonpost.Add("day", dayV);
            jsonpost.Add("month", monthV);
            jsonpost.Add("mobile", mobilev);

            resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用微信进销存 会员积分汇总表 查询
        /// </summary>
        public void getPoint(Object data, IJSCallback callback)
        {
            string countV, monthV;
            string resultV;
            // The caller's keys are monthV and countV, but they are posted as month and count, so
            // the names the script sends differ from the names the server gets.
            if (data.TryGet("monthV", out monthV))
            {
                monthV = data.TryGet("monthV");
            }

            if (data.TryGet("countV", out countV))
            {
                countV = data.TryGet("countV");
            }

            // Sent to statistics.ashx under the getPoint operation.
            JObject jsonpost = new JObject();
            jsonpost.Add("getPoint", "getPoint");
            jsonpost.Add("count", countV);
            jsonpost.Add("month", monthV);

            resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用获取消息列表
        /// </summary>
        public void getMsgList(Object data, IJSCallback callback)
        {
            // An out argument is always assigned by the call, so the "" initializer never survives
            // TryGet and the default comes from TryGet itself.
            string filter = "";
            if (data.TryGet("filter", out filter))
            {
                filter = data.TryGet("filter");
            }
            JObject jsonpost = new JObject();
            jsonpost.Add("getMsgList", "getMsgList");
            jsonpost.Add("filter", filter);
            // Message calls go to messagecontroller.ashx rather than the statistics endpoint.
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "messagecontroller.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用获取消息数量
        /// </summary>
        public void getNoReadNum(Object data, IJSCallback callback)
        {
            // Ignores data completely and sends only the operation key.
            JObject jsonpost = new JObject();
            jsonpost.Add("getNoReadNum", "getNoReadNum");
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "messagecontroller.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用获取消息详情
        /// </summary>
        public void getMsgDetail(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            // msgId is a long, so it is posted as a JSON number, not a string.
            long msgId = 0;
            if (data.TryGet("msgId", out msgId))
            {
                msgId = data.TryGet("msgId");
            }
            jsonpost.Add("getMsgDetail", "getMsgDetail");
            jsonpost.Add("msgId", msgId);
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "messagecontroller.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用设置消息已读
        /// </summary>
        public void readMessage(Object data, IJSCallback callback)
        {
            // Same shape as getMsgDetail, but the operation key is setMsgRead, not the method's
            // name.
            JObject jsonpost = new JObject();
            long msgId = 0;
            if (data.TryGet("msgId", out msgId))
            {
                msgId = data.TryGet("msgId");
            }
            jsonpost.Add("setMsgRead", "setMsgRead");
            jsonpost.Add("msgId", msgId);
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "messagecontroller.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用设置消息全部已读
        /// </summary>
        public void readAllMessage(Object data, IJSCallback callback)
        {
            // Takes no parameters from the caller, and the single key setAllRead names the
            // operation.
            JObject jsonpost = new JObject();
            jsonpost.Add("setAllRead", "setAllRead");
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "messagecontroller.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用获取最新版本信息
        /// </summary>
        public void getLastAppInfo(Object data, IJSCallback callback)
        {
            // Posted to AppUpdateInfoController.ashx. The operation key starts with a capital G,
            // unlike the method name.
            JObject jsonpost = new JObject();
            jsonpost.Add("GetLastAppInfo", "GetLastAppInfo");
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "AppUpdateInfoController.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用APP获取云端可更新操作员列表
        /// </summary>
        public void GetUpdateOpList(Object data, IJSCallback callback)
        {
          // pagesize is read as a string and number as an int. The offset is (number - 1) *
          // pagesize, so number 2 with pagesize "10" sends startpage 10. A non-numeric pagesize
          // throws here with no catch.
          string pagesize;
          int number;
          data.TryGet("pagesize", out pagesize);
          data.TryGet("number", out number);

          JObject jsonpost = new JObject();
          jsonpost.Add("pagesize", pagesize);
          jsonpost.Add("startpage", (number - 1) * int.Parse(pagesize));
          jsonpost.Add("app_getupdateoplist", "app_getupdateoplist");
          // The operator list comes from userbasicinfo.ashx, and pagesize is posted as text while
          // startpage is posted as a number.
          string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "userbasicinfo.ashx", jsonpost);
          MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 信用额度查询
        /// </summary>
        public void getCreditQuery(Object data, IJSCallback callback)
        {
            // memberInfo is taken as an arbitrary object and serialized with JsonConvert. The
            // server therefore receives it as a JSON string nested inside the request, not as a
            // nested object.
            object memberInfo;
            string countV;
            string dayV;
            string mobile;

            data.TryGet("memberInfo", out memberInfo);
            data.TryGet("count", out countV);
            data.TryGet("day", out dayV);
            data.TryGet("mobile", out mobile);

            // A null memberInfo serializes to the text "null".
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(memberInfo);

            JObject jsonpost = new JObject();
            jsonpost.Add("getCreditQuery", "getCreditQuery");
            jsonpost.Add("memberInfo", jsonString);
            jsonpost.Add("count", countV);
            jsonpost.Add("day", dayV);
            jsonpost.Add("mobile", mobile);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// Queries statistics.ashx under getDummySales with day, mobile and shopType, each read
        /// with a single TryGet and passed on unchanged.
        /// </summary>
        public void getDummySales(Object data, IJSCallback callback)
        {
            string day, mobile, shopType;

            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);

            JObject jsonpost = new JObject();
            jsonpost.Add("getDummySales", "getDummySales");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用销售统计表接口
        /// </summary>
        public void getSaleCount(Object data, IJSCallback callback)
        {
            // Sales summary by month and count; month is read as a string here, unlike in
            // saleRankings.
            string count, month;

            data.TryGet("month", out month);
            data.TryGet("count", out count);

            JObject jsonpost = new JObject();
            jsonpost.Add("getSaleCount", "getSaleCount");
            jsonpost.Add("month", month);
            jsonpost.Add("count", count);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }



        /// <summary>
        /// JS调用获取盘点列表
        /// </summary>
        public void getStockCheck(Object data, IJSCallback callback)
        {
            // Stock-check list query with the same day, mobile and shopType fields as
            // getDummySales, differing only in the operation key.
            string day, mobile, shopType;

            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);

            JObject jsonpost = new JObject();
            jsonpost.Add("getStockCheck", "getStockCheck");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用会员统计接口
        /// </summary>
        public void getMemberStock(Object data, IJSCallback callback)
        {
            // Member statistics with six filters, all read as strings and posted under the same
            // key names.
            string day, mobile, shopType, brand, level, storeidarea;
            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);
            data.TryGet("brand", out brand);
            data.TryGet("level", out level);
            data.TryGet("storeidarea", out storeidarea);

            JObject jsonpost = new JObject();
            jsonpost.Add("getMemberStock", "getMemberStock");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);
            jsonpost.Add("brand", brand);
            jsonpost.Add("level", level);
            jsonpost.Add("storeidarea", storeidarea);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// Ranking by day. Its four fields, day, mobile, shopType and rankingType, are shared by
        /// SelectRankSales, SelectRankSalesPartner and getPartnerQuery, so only the operation key
        /// tells them apart.
        /// </summary>
        public void saleRankingsByday(Object data, IJSCallback callback)
        {
            string day, mobile, shopType, rankingType;
            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);
            data.TryGet("rankingType", out rankingType);

            JObject jsonpost = new JObject();
            jsonpost.Add("saleRankingsByday", "saleRankingsByday");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);
            jsonpost.Add("rankingType", rankingType);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用会员统计接口（销售计划 返回关联关系）
        /// </summary>
        public void SelectRankSales(Object data, IJSCallback callback)
        {
            // Same four fields as saleRankingsByday; the server chooses the result shape from the
            // SelectRankSales key.
            string day, mobile, shopType, rankingType;
            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);
            data.TryGet("rankingType", out rankingType);

            JObject jsonpost = new JObject();
            jsonpost.Add("SelectRankSales", "SelectRankSales");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);
            jsonpost.Add("rankingType", rankingType);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用会员统计接口（销售计划 返回拍档对象）
        /// </summary>
        public void SelectRankSalesPartner(Object data, IJSCallback callback)
        {
            // Identical request to SelectRankSales apart from the operation key
            // SelectRankSalesPartner.
            string day, mobile, shopType, rankingType;
            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);
            data.TryGet("rankingType", out rankingType);

            JObject jsonpost = new JObject();
            jsonpost.Add("SelectRankSalesPartner", "SelectRankSalesPartner");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);
            jsonpost.Add("rankingType", rankingType);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// Sends the same four fields as saleRankingsByday under the getPartnerQuery key.
        /// </summary>
        public void getPartnerQuery(Object data, IJSCallback callback)
        {
            string day, mobile, shopType, rankingType;
            data.TryGet("day", out day);
            data.TryGet("mobile", out mobile);
            data.TryGet("shopType", out shopType);
            data.TryGet("rankingType", out rankingType);

            JObject jsonpost = new JObject();
            jsonpost.Add("getPartnerQuery", "getPartnerQuery");
            jsonpost.Add("day", day);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("shopType", shopType);
            jsonpost.Add("rankingType", rankingType);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// JS调用会员统计接口
        /// </summary>
        public void getMemberSales(Object data, IJSCallback callback)
        {
            // jsondata is forwarded as a string exactly as the script supplied it, with no parsing
            // on this side.
            string jsondata;
            data.TryGet("jsondata", out jsondata);

            JObject jsonpost = new JObject();
            jsonpost.Add("getMemberSales", "getMemberSales");
            jsonpost.Add("jsondata", jsondata);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 服务电话登记
        /// </summary>
        public void writeContactWork(Object data, IJSCallback callback)
        {
            // Posted to contactwork.ashx. jsondata carries the record as text and billtype goes
            // alongside it.
            JObject jsonpost = new JObject();
            string jsondata, billtype;

            data.TryGet("jsondata", out jsondata);
            data.TryGet("billtype", out billtype);

            jsonpost.Add("writeContactWork", "writeContactWork");            
            jsonpost.Add("jsondata", jsondata);
            jsonpost.Add("billtype", billtype);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "contactwork.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 获取服务电话
        /// </summary>
        public void getContactWorkInfo(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string mobileV;
            // mobile uses the two-step read, while jsondata, count and issucc are each read once,
            // below.
            if (data.TryGet("mobile", out mobileV))
            {
                mobileV = data.TryGet("mobile");
            }
            string jsondata, countV, issucc;
            data.TryGet("jsondata", out jsondata);
            data.TryGet("count", out countV);
            data.TryGet("issucc", out issucc);

            jsonpost.Add("getContactWorkInfo", "getContactWorkInfo");
            jsonpost.Add("count", countV);
            jsonpost.Add("issucc", issucc);
            jsonpost.Add("jsondata", jsondata);
            jsonpost.Add("mobile", mobileV);

            // Same contactwork.ashx endpoint as writeContactWork, told apart by the
            // getContactWorkInfo key.
            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "contactwork.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// Posts optype and brand to statistics.ashx under getMemberSalesData.
        /// </summary>
        public void getMemberSalesData(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string optype, brand;
            data.TryGet("optype", out optype);
            data.TryGet("brand", out brand);

            // An empty JSON array from the page, the exact text "[]", is replaced with two single
            // quotes. Any other brand text, including "[ ]" with a space, is sent unchanged.
            if(brand == "[]")
            {
                brand = "''";
            }

            jsonpost.Add("getMemberSalesData", "getMemberSalesData");
            jsonpost.Add("optype", optype);
            jsonpost.Add("brand", brand);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 拿到服务省市
        /// </summary>
        public void getSnAddrList(Object data, IJSCallback callback)
        {
            // Sends a parent id and mobile; the summary describes the result as service provinces
            // and cities.
            JObject jsonpost = new JObject();
            string pid, mobile;
            data.TryGet("pid", out pid);
            data.TryGet("mobile", out mobile);
           
            jsonpost.Add("getSnAddrList", "getSnAddrList");
            jsonpost.Add("pid", pid);
            jsonpost.Add("mobile", mobile);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
            
        }

        //拿到会员排行榜
        public void getMemberRanking(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string countV, mobile, monthV, province;
            data.TryGet("count", out countV);
            data.TryGet("mobile", out mobile);
            data.TryGet("month", out monthV);
            data.TryGet("province", out province);

            // The "全部" (all) choice is sent as an empty string. Any other province is sent as it
            // is.
            province = province == "全部" ? "" : province;
            jsonpost.Add("getMemberRanking", "getMemberRanking");
            jsonpost.Add("count", countV);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("month", monthV);
            jsonpost.Add("province", province);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        //获取会员统计排行榜（提成系数）
        public void getCoefficientRanking(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string countV, mobile, monthV,province;
            data.TryGet("count", out countV);
            data.TryGet("mobile", out mobile);
            data.TryGet("month", out monthV);
            data.TryGet("province", out province);
            // Same province mapping as getMemberRanking, with the same four fields under a
            // different operation key.
            province = province == "全部" ? "" : province;

            jsonpost.Add("getCoefficientRanking", "getCoefficientRanking");
            jsonpost.Add("count", countV);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("month", monthV);
            jsonpost.Add("province", province);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 获取明细月份
        /// </summary>
        public void getThatYearMonth(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string mobile, month;
            data.TryGet("mobile", out mobile);
            data.TryGet("month", out month);

            // Only mobile and month are sent.
            jsonpost.Add("getThatYearMonth", "getThatYearMonth");
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("month", month);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        //获取STYLE信息
        public void getStyleRanking(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            // top is passed as text, and any limit it sets is applied by the server, not here.
            string mobile, month, top;
            data.TryGet("mobile", out mobile);
            data.TryGet("month", out month);
            data.TryGet("top", out top);

            jsonpost.Add("getStyleRanking", "getStyleRanking");
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("month", month);
            jsonpost.Add("top", top);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 获取会员销货排行榜
        /// </summary>
        public void GetMemberRankingBySold(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string countV, mobile, monthV,province;
            data.TryGet("count", out countV);
            data.TryGet("mobile", out mobile);
            data.TryGet("month", out monthV);
            data.TryGet("province", out province);

            // Same fields and "全部" mapping as getMemberRanking, under the GetMemberRankingBySold
            // key.
            province = province == "全部" ? "" : province;
            jsonpost.Add("GetMemberRankingBySold", "GetMemberRankingBySold");
            jsonpost.Add("count", countV);
            jsonpost.Add("mobile", mobile);
            jsonpost.Add("month", monthV);
            jsonpost.Add("province", province);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 获取STYLE信息
        /// </summary>
        public void GetStyleRankingByName(Object data, IJSCallback callback)
        {
            // Unlike the other ranking calls this one sends no mobile, but adds name. Province
            // still maps "全部" to "".
            JObject jsonpost = new JObject();
            string countV, monthV, province, name;
            data.TryGet("count", out countV);
            data.TryGet("province", out province);
            data.TryGet("month", out monthV);
            data.TryGet("name", out name);

            province = province == "全部" ? "" : province;
            jsonpost.Add("GetStyleRankingByName", "GetStyleRankingByName");
            jsonpost.Add("count", countV);
            jsonpost.Add("month", monthV);
            jsonpost.Add("province", province);
            jsonpost.Add("name", name);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 积分使用登记
        /// </summary>
        public void savePointUse(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            string jsondata;
            // Forwards the point-use record as the jsondata string under the savePointUse
            // operation.
            data.TryGet("jsondata", out jsondata);

            jsonpost.Add("savePointUse", "savePointUse");
            jsonpost.Add("jsondata", jsondata);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 积分使用明细查询
        /// </summary>
        public void getPointUseInfoByDay(Object data, IJSCallback callback)
        {
            JObject jsonpost = new JObject();
            // Point-use detail query. count, day, issucc and mobile are read once each and posted
            // under the same names.
            string countV, day, issucc, mobile;
            data.TryGet("count", out countV);
            data.TryGet("day", out day);
            data.TryGet("issucc", out issucc);
            data.TryGet("mobile", out mobile);

            jsonpost.Add("getPointUseInfoByDay", "getPointUseInfoByDay");
            jsonpost.Add("count", countV);
            jsonpost.Add("day", day);
            jsonpost.Add("issucc", issucc);
            jsonpost.Add("mobile", mobile);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }

        /// <summary>
        /// 获取汇总列表
        /// </summary>
        public void getMemberAllPoint(Object data, IJSCallback callback)
        {
            // Same four fields as getPointUseInfoByDay, sent under the getMemberAllPoint key,
            // which the summary describes as the summary list.
            JObject jsonpost = new JObject();
            string countV, day, issucc, mobile;
            data.TryGet("count", out countV);
            data.TryGet("day", out day);
            data.TryGet("issucc", out issucc);
            data.TryGet("mobile", out mobile);

            jsonpost.Add("getMemberAllPoint", "getMemberAllPoint");
            jsonpost.Add("count", countV);
            jsonpost.Add("day", day);
            jsonpost.Add("issucc", issucc);
            jsonpost.Add("mobile", mobile);

            string resultV = Main.Instance.httpHelper.WeChatProgramClientHttpRequest(Constant.WeChatProgramServerUrl + "statistics/statistics.ashx", jsonpost);
            MarshalByRefHelper.SynchronousCallback(callback, resultV);
        }
    }
}
