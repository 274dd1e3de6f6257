/*
 * Exposes role management to the page in the settings form's Chromium browser. Script calls
 * registered in the constructor queue background tasks that send HTTP requests to the server and
 * parse the JSON reply. Each task updates the cached roleList and then posts a result object to
 * the form's UI thread, where Show runs JavaScript in the page. Handlers return at once after
 * queuing, so the script call itself gets no value back. roleList is filled only by LoadRoleList,
 * so until getRoleList has succeeded, role lookups find nothing and the cache helpers do nothing.
 */
using WCClient.Code.Common;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using WCClient.Code.Models;
using Chromium.Remote;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// A JSObject bound to one settings form; the form is used both to check whether results can
    /// still be delivered and to reach the browser that receives them.
    /// </summary>
    public class JsOperatorRoleObject : JSObject
    {
        /// <summary>
        /// Roles from the last successful list load, or null before one. It is replaced on each
        /// successful load, changed by the task classes on thread-pool threads, and read on the UI
        /// thread when results are shown.
        /// </summary>
        private List<RoleItem> roleList;
        /// <summary>
        /// Results are posted to this form's UI thread with BeginInvoke, and their JavaScript runs
        /// through its Chromium control.
        /// </summary>
        private WCClient.Forms.frmSetting settingForm;

        /// <summary>
        /// 构造函数
        /// </summary>
        internal JsOperatorRoleObject(WCClient.Forms.frmSetting frm)
            : base()
        {
            // 初始化角色列表
            roleList = null;
            this.settingForm = frm;
            // 添加获取角色列表的方法
            this.AddFunction("getRoleList").Execute += GetRoleList_Execute;
            // Script names and handlers pair as written: getPermissionItemList runs
            // AddRole_Execute, saveRole runs UpdateRole_Execute, deleteRole runs
            // DeleteRole_Execute and getRoleById runs SavePermission_Execute. The page must call
            // these names to reach each handler.
            this.AddFunction("getPermissionItemList").Execute += AddRole_Execute;
            this.AddFunction("saveRole").Execute += UpdateRole_Execute;
            this.AddFunction("deleteRole").Execute += DeleteRole_Execute;
            this.AddFunction("getRoleById").Execute += SavePermission_Execute;
        }

        /// <summary>
        /// Reads a role id and three permission list strings from arguments 0 to 3 and finds the
        /// cached role. It converts each list to a number with PermissionHelper, then queues the
        /// save. If the role isn't cached, for example before getRoleList has loaded or for an
        /// unknown id, nothing is sent and the page gets no message.
        /// </summary>
        private void SavePermission_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 1)//执行参数不为空
                {
                    // 声明变量
                    SavePermissionTask task = new SavePermissionTask();
                    task.owner = this;
                    task.id = CheckData.Check_Long((e.Arguments[0].StringValue));
                    task.plist = e.Arguments[1].StringValue;
                    task.gzhplist = e.Arguments[2].StringValue;
                    task.xcxplist = e.Arguments[3].StringValue;
                    // Returns the cached instance itself, so a successful save later changes the
                    // object held in roleList.
                    task.role = GetRoleById(task.id);

                    if (task.role == null)
                        return;
                    // Conversion runs on the V8 callback thread, so an exception here is caught
                    // and logged below and no task starts.
                    task.permission = PermissionHelper.GetOperatorPermission(task.plist);
                    task.gzhpermission = PermissionHelper.GetGZHPermission(task.gzhplist);
                    task.xcxpermission = PermissionHelper.GetXCXPermission(task.xcxplist);
                    // Delegate BeginInvoke runs Run on a thread-pool thread. EndInvoke is never
                    // called, so Run must handle its own exceptions, which each task does with
                    // try/catch.
                    new Action(task.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log("saveRoleInfo:" + exception.ToString());
            }

            return;
        }

        /// <summary>
        /// Parses the text of the first argument as a JSON object of role fields before queuing
        /// AddRoleTask. Unlike SavePermission_Execute, no try/catch surrounds this parse.
        /// </summary>
        private void AddRole_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)//执行参数不为空
            {
                // 声明变量
                AddRoleTask task = new AddRoleTask();
                task.owner = this;
                task.result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                new Action(task.Run).BeginInvoke(null, null);
            }

            return;
        }

        /// <summary>
        /// Converts the first argument to a long with CheckData.Check_Long and queues
        /// DeleteRoleTask. The id is not looked up in the cache, so the request goes out even if
        /// the role was never loaded.
        /// </summary>
        private void DeleteRole_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)//执行参数不为空
            {
                // 声明变量
                DeleteRoleTask task = new DeleteRoleTask();
                task.owner = this;
                task.id = CheckData.Check_Long((e.Arguments[0].ToString()));
                new Action(task.Run).BeginInvoke(null, null);
            }
            return;
        }

        /// <summary>
        /// Parses the first argument as a JSON object of role fields and queues UpdateRoleTask. On
        /// success that task replaces the cached role that has the same roleid.
        /// </summary>
        private void UpdateRole_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)//执行参数不为空
            {
                // 声明变量
                UpdateRoleTask task = new UpdateRoleTask();
                task.owner = this;
                task.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                new Action(task.Run).BeginInvoke(null, null);
            }

            return;
        }

        /// <summary>
        /// The list arrives later, through thisController.setRoleList or through a warning box.
        /// </summary>
        private void GetRoleList_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(LoadRoleList).BeginInvoke(null, null);
        }

        /// <summary>
        /// Runs on a thread-pool thread. It GETs the account's roles, replaces roleList with the
        /// data array and fills each role's three list strings, then posts RoleListResult.Show to
        /// the UI thread. The ncpp value is the current tick count, so the URL changes on every
        /// call.
        /// </summary>
        private void LoadRoleList()
        {
            try
            {
                // 设置请求url
                RoleListResult reply = new RoleListResult();
                reply.owner = this;
                string url = Config.ServerURL + "/app/wx/szzx/json_selectRoles.do?aid=" + Config.AccountID.ToString() + "&ncpp=" + DateTime.Now.Ticks.ToString();
                // 调用API接口获得数据
                string responseText = RequestCommon.HttpGetData(url, "GET", null);
                // Stays false for an empty body or when isError is true; in both cases Show puts
                // up the warning box.
                reply.success = false;

                // 解析json数据
                JObject jObject = null;
                // An empty body skips parsing. A body that isn't a JSON object leaves jObject
                // null, so the indexer below throws and the catch logs it; the page then gets
                // neither a list nor a warning.
                if (string.Compare("", responseText) != 0)
                {
                    jObject = JsonConvert.DeserializeObject(responseText) as JObject;
                    // 判断是否配置失败
                    bool isError = CheckData.Check_Bool(jObject["isError"]);

                    // 判断配置成功
                    if (!isError)
                    {
                        reply.success = true;
                        // The cache is replaced even when data parses to null; Show then passes
                        // null to setRoleList.
                        roleList = JsonConvert.DeserializeObject<List<RoleItem>>(jObject["data"].ToString());

                        if (roleList != null)
                        {
                            foreach (RoleItem item in roleList)
                            {
                                // permission, permission1 and permission2 all go through the same
                                // GetOperatorPermissionString converter, into plist, gzhplist and
                                // xcxplist. These strings travel to the page with each role.
                                item.plist = PermissionHelper.GetOperatorPermissionString(item.permission);
                                item.gzhplist = PermissionHelper.GetOperatorPermissionString(item.permission1);
                                item.xcxplist = PermissionHelper.GetOperatorPermissionString(item.permission2);
                            }
                        }
                    }
                }
                // Control.BeginInvoke throws on a form whose handle isn't created, so a closed or
                // unopened form makes the result be dropped.
                if (this.settingForm.IsHandleCreated && !this.settingForm.IsDisposed)
                    this.settingForm.BeginInvoke(new Action(reply.Show));
            }
            catch (Exception exception)
            {
                LogHelper.Log("getRoleList_Execute:" + exception.ToString());
            }
            return;
        }

        /// <summary>
        /// 通过角色Id获取角色信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private RoleItem GetRoleById(long id)
        {
            RoleItem item = null;
            if (roleList != null)
            {
                foreach (RoleItem role in roleList)
                {
                    if (role.roleid == id)
                    {
                        item = role;
                        break;
                    }
                }

            }
            return item;
        }

        /// <summary>
        /// 删除角色信息
        /// </summary>
        /// <param name="id"></param>
        private void deleteRoleCache(long id)
        {
            if (roleList != null)
            {
                int i = roleList.Count - 1;
                while (i >= 0)
                {
                    if (roleList[i].roleid == id)
                    {
                        roleList.RemoveAt(i);
                    }
                    i--;
                }

            }
            return;
        }

        /// <summary>
        /// No roleid check is made, so adding the same role twice keeps two entries.
        /// </summary>
        private void addRoleCache(RoleItem role)
        {
            // 角色列表为空时不保存
            if (roleList == null)
            {
                return;
            }

            // 保存角色数据
            roleList.Add(role);
        }

        /// <summary>
        /// Replaces every entry with a matching roleid by the given object. If nothing matches,
        /// nothing is added, so an update to an uncached role leaves the cache unchanged.
        /// </summary>
        private void updateRoleCache(RoleItem role)
        {
            if (roleList != null)
            {
                for (int i = 0; i < roleList.Count; i++)
                {
                    if (roleList[i].roleid == role.roleid)
                    {
                        // 保存角色数据
                        roleList[i] = role;
                    }
                }
            }
        }

        /// <summary>
        /// Carries the page's role JSON to a worker thread and posts it. On success it rebuilds a
        /// RoleItem from that same JSON to update the cache.
        /// </summary>
        private sealed class UpdateRoleTask
        {
            public JObject data;
            public JsOperatorRoleObject owner;

            public void Run()
            {
                try
                {
                    UpdateRoleResult reply = new UpdateRoleResult();
                    reply.task = this;
                    //声明提交post请求数据
                    Dictionary<string, string> postDate = new Dictionary<string, string>();
                    // Each property is posted as its string form and written back into data as a
                    // string in the same pass. Afterwards data holds only string values: a string
                    // value becomes its raw text, and nested objects or arrays become JSON text.
                    IEnumerable<JProperty> allProperties = data.Properties();
                    foreach (JProperty pair in allProperties)
                    {
                        postDate.Add(pair.Name, pair.Value.ToString());
                        data[pair.Name] = pair.Value.ToString();
                    }

                    //设置请求url
                    string url = Config.ServerURL + "/app/wx/szzx/json_selectRoles.do?aid=" + Config.AccountID.ToString() + "&ncpp=" + DateTime.Now.Ticks.ToString();
                    // 调用API接口获得数据
                    string responseText = RequestCommon.HttpGetData(url, "POST", postDate);
                    reply.success = false;
                    JObject jObject = null;
                    reply.error = string.Empty;

                    if (string.Compare("", responseText) != 0)
                    {
                        jObject = JsonConvert.DeserializeObject(responseText) as JObject;
                        // 判断是否配置失败
                        bool isError = CheckData.Check_Bool(jObject["isError"]);

                        // 判断配置成功
                        if (!isError)
                        {
                            reply.success = true;
                            // Json.NET converts string values such as "12" into numeric RoleItem
                            // fields, so the stringified data still fills roleid for
                            // updateRoleCache.
                            RoleItem role = JsonConvert.DeserializeObject<RoleItem>(data.ToString());
                            owner.updateRoleCache(role);
                        }
                        else
                        {
                            reply.error = CheckData.Check_String(jObject["error"]);
                        }
                    }
                    if (owner.settingForm.IsHandleCreated && !owner.settingForm.IsDisposed)
                        owner.settingForm.BeginInvoke(new Action(reply.Show));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("updateRoleInfo:" + exception.ToString());
                }
            }
        }

        private sealed class UpdateRoleResult
        {
            public bool success;
            public string error;
            public UpdateRoleTask task;

            public void Show()
            {
                if (success)
                {
                    // Sends task.data, the stringified input, to updateRole rather than the server
                    // reply. It then calls show404 with an aid value from KshArHIhaI and records
                    // an update in the action log.
                    task.owner.settingForm.Chromium.Browser.GetFrame("app").ExecuteJavaScript("thisController.updateRole(" + JsonConvert.SerializeObject(task.data, Newtonsoft.Json.Formatting.None) + ");");
                    task.owner.settingForm.Chromium.ExecuteJavascript("thisController.show404('/app/wx/account/user/edit.do?aid=" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI() + "');");
                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_jssz, EnumActionSub.update, "修改角色成功", "");
                }
                else
                {
                    // JsonConvert.ToString quotes and escapes the text as a JavaScript string
                    // literal. An empty error falls back to the text from HoM6G6wN0S.
                    task.owner.settingForm.Chromium.ExecuteJavascript("MessageBox.show(\"warning\"," + JsonConvert.ToString(string.IsNullOrEmpty(error) ? LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() : error) + ");");
                }
            }
        }

        /// <summary>
        /// Reads owner.roleList when Show runs on the UI thread, so it sends whatever the cache
        /// holds at that moment.
        /// </summary>
        private sealed class RoleListResult
        {
            public bool success;
            public JsOperatorRoleObject owner;

            public void Show()
            {
                if (success)
                {
                    // Serializes the whole cached list, including the plist, gzhplist and xcxplist
                    // strings filled in by LoadRoleList.
                    owner.settingForm.Chromium.Browser.GetFrame("app").ExecuteJavaScript("thisController.setRoleList(" + JsonConvert.SerializeObject(owner.roleList, Newtonsoft.Json.Formatting.None) + ");");
                }
                else
                {
                    owner.settingForm.Chromium.ExecuteJavascript("MessageBox.show(\"warning\",\"" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + "\");");
                }
            }
        }

        /// <summary>
        /// Keeps both forms of each permission list. The numbers are posted; the strings are copied
        /// onto the cached role after success, so the page gets back the same text it sent.
        /// </summary>
        private sealed class SavePermissionTask
        {
            public long id;
            public long permission;
            public long gzhpermission;
            public long xcxpermission;
            public WCClient.Code.Models.RoleItem role;
            public string plist;
            public string gzhplist;
            public string xcxplist;
            public JsOperatorRoleObject owner;

            public void Run()
            {
                try
                {
                    SavePermissionResult reply = new SavePermissionResult();
                    reply.task = this;

                    //声明提交post请求数据
                    Dictionary<string, string> postDate = new Dictionary<string, string>();
                    // Only the role id and the three numbers are posted, under the keys plist,
                    // gzhplist and xcxplist.
                    postDate.Add("roleid", id.ToString());
                    postDate.Add("plist", permission.ToString());
                    postDate.Add("gzhplist", gzhpermission.ToString());
                    postDate.Add("xcxplist", xcxpermission.ToString());
                    //设置请求url
                    string url = Config.ServerURL + "/app/wx/szzx/json_selectRoles.do?aid=" + Config.AccountID.ToString() + "&ncpp=" + DateTime.Now.Ticks.ToString();
                    // 调用API接口获得数据
                    string responseText = RequestCommon.HttpGetData(url, "POST", postDate);
                    reply.success = false;

                    // 解析json数据
                    JObject jObject = null;
                    reply.error = string.Empty;
                    if (string.Compare("", responseText) != 0)
                    {
                        jObject = JsonConvert.DeserializeObject(responseText) as JObject;
                        // 判断是否配置失败
                        bool isError = CheckData.Check_Bool(jObject["isError"]);

                        // 判断配置成功
                        if (!isError)
                        {
                            reply.success = true;
                            // Changes the cached RoleItem in place from this worker thread. Since
                            // GetRoleById returned the cached object, roleList shows the change
                            // without calling updateRoleCache.
                            role.plist = plist;
                            role.gzhplist = gzhplist;
                            role.xcxplist = xcxplist;
                        }
                        else
                        {
                            reply.error = CheckData.Check_String(jObject["error"]);
                        }
                    }
                    if (owner.settingForm.IsHandleCreated && !owner.settingForm.IsDisposed)
                        owner.settingForm.BeginInvoke(new Action(reply.Show));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("saveRoleInfo:" + exception.ToString());
                }
                return;
            }
        }

        /// <summary>
        /// Converts a save outcome into page calls on the UI thread. Success refreshes the role in
        /// the page; failure shows a warning chosen from the server's error code.
        /// </summary>
        private sealed class SavePermissionResult
        {
            public bool success;
            public string error;
            public SavePermissionTask task;

            public void Show()
            {
                string message;
                if (success)
                {
                    // Sends the cached role object with its updated strings to updateRole.
                    task.owner.settingForm.Chromium.Browser.GetFrame("app").ExecuteJavaScript("thisController.updateRole(" + JsonConvert.SerializeObject(task.role, Newtonsoft.Json.Formatting.None) + ");");
                    task.owner.settingForm.Chromium.ExecuteJavascript("thisController.show404('/app/wx/account/user/edit.do?aid=" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI() + "');");
                    // The role id is passed as the log's last argument, where the update path
                    // passes an empty string.
                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_jssz, EnumActionSub.update, "修改角色成功", task.id.ToString());
                }
                else
                {
                    // Starts from the text of HoM6G6wN0S and swaps it for CUMJJdbimo when error is
                    // "1001", or for TTGJMBQpdy when it is "1000003". Any other code, including an
                    // empty one, keeps the default.
                    message = LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                    if (string.Compare(error, "1001") == 0)
                    {
                        message = LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.CUMJJdbimo();
                    }
                    else if (string.Compare(error, "1000003") == 0)
                    {
                        message = LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy();
                    }
                    task.owner.settingForm.Chromium.ExecuteJavascript("MessageBox.show(\"warning\",\"" + message + "\");");
                }
            }

        }

        /// <summary>
        /// Posts only the role id. The cache changes only after the server reports success.
        /// </summary>
        private sealed class DeleteRoleTask
        {
            public long id;
            public JsOperatorRoleObject owner;

            public void Run()
            {
                try
                {
                    DeleteRoleResult reply = new DeleteRoleResult();
                    reply.task = this;
                    //声明提交post请求数据
                    Dictionary<string, string> postDate = new Dictionary<string, string>();
                    postDate.Add("roleid", id.ToString());
                    //设置请求url
                    string url = Config.ServerURL + "/app/wx/szzx/json_selectRoles.do?aid=" + Config.AccountID.ToString() + "&ncpp=" + DateTime.Now.Ticks.ToString();
                    // 调用API接口获得数据
                    string responseText = RequestCommon.HttpGetData(url, "POST", postDate);
                    reply.success = false;
                    // 解析json数据
                    JObject jObject = null;
                    reply.error = string.Empty;
                    if (string.Compare("", responseText) != 0)
                    {
                        jObject = JsonConvert.DeserializeObject(responseText) as JObject;
                        bool isError = CheckData.Check_Bool(jObject["isError"]);
                        if (!isError)
                        {
                            reply.success = true;
                            // Removes every cached entry with this id, so a later getRoleById call
                            // from the page no longer finds it.
                            owner.deleteRoleCache(id);
                        }
                        else
                        {
                            reply.error = CheckData.Check_String(jObject["error"]);
                        }
                    }
                    if (this.owner.settingForm.IsHandleCreated && !this.owner.settingForm.IsDisposed)
                        this.owner.settingForm.BeginInvoke(new Action(reply.Show));
                }
                catch (Exception exception)
                {
                    LogHelper.Log("updateRole:" + exception.ToString());
                }

                return;
            }
        }

        /// <summary>
        /// Converts a delete outcome into page calls on the UI thread.
        /// </summary>
        private sealed class DeleteRoleResult
        {
            public bool success;
            public string error;
            public DeleteRoleTask task;

            public void Show()
            {
                if (success)
                {
                    // Gives the page only the numeric id to remove; show404 takes its aid from
                    // aYQJLogsEj.
                    task.owner.settingForm.Chromium.Browser.GetFrame("app").ExecuteJavaScript("thisController.deleteRole(" + task.id.ToString() + ");");
                    task.owner.settingForm.Chromium.ExecuteJavascript("thisController.show404('/app/wx/account/user/edit.do?aid=" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + "');");
                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_jssz, EnumActionSub.add, "新增角色成功", "");
                }
                else
                {
                    // Only error "1000003" gets the text of TTGJMBQpdy. Every other failure,
                    // including an empty response, gets HoM6G6wN0S.
                    task.owner.settingForm.Chromium.ExecuteJavascript("MessageBox.show(\"warning\",\"" + ((string.Compare(error, "1000003") == 0)
                        ? LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy()
                        : LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S()) + "\");");
                }
            }
        }

        /// <summary>
        /// Converts an add outcome into page calls. It keeps the whole parsed reply in jData so
        /// Show can forward the server's data object.
        /// </summary>
        private sealed class AddRoleResult
        {
            public bool success;
            public Newtonsoft.Json.Linq.JObject jData;
            public string error;
            public AddRoleTask task;

            public void Show()
            {
                if (success)
                {
                    // Forwards the reply's data object, not the page's input, so the page gets the
                    // server's version of the new role.
                    task.owner.settingForm.Chromium.Browser.GetFrame("app").ExecuteJavaScript("thisController.addRole(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ");");
                    task.owner.settingForm.Chromium.ExecuteJavascript("thisController.show404('/app/wx/account/user/edit.do?aid=" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.sp26HBaKm5() + "');");
                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_jssz, EnumActionSub.add, "新增角色成功", "");
                }
                else
                {
                    // Like UpdateRoleResult, it escapes the error with JsonConvert.ToString and
                    // falls back to HoM6G6wN0S's text when the error is empty.
                    task.owner.settingForm.Chromium.ExecuteJavascript("MessageBox.show(\"warning\"," + JsonConvert.ToString(string.IsNullOrEmpty(error) ? LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() : error) + ");");
                }
            }
        }

        /// <summary>
        /// Posts the new role's fields and, on success, adds the server's returned role to the
        /// cache.
        /// </summary>
        private sealed class AddRoleTask
        {
            public Newtonsoft.Json.Linq.JObject result;
            public JsOperatorRoleObject owner;

            public void Run()
            {
                try
                {
                    AddRoleResult reply = new AddRoleResult();
                    reply.task = this;
                    //声明提交post请求数据
                    Dictionary<string, string> postDate = new Dictionary<string, string>();
                    // Values are posted as strings, but result itself is left unchanged, because
                    // the page and the cache both use the reply's data instead.
                    IEnumerable<Newtonsoft.Json.Linq.JProperty> allProperties = result.Properties();
                    foreach (JProperty pair in allProperties)
                    {
                        postDate.Add(pair.Name, pair.Value.ToString());
                    }

                    //设置请求url
                    string url = Config.ServerURL + "/app/wx/szzx/json_selectRoles.do?aid=" + Config.AccountID.ToString() + "&ncpp=" + DateTime.Now.Ticks.ToString();
                    // 调用API接口获得数据
                    string responseText = RequestCommon.HttpGetData(url, "POST", postDate);
                    reply.success = false;
                    reply.jData = null;
                    reply.error = string.Empty;

                    if (string.Compare("", responseText) != 0)
                    {
                        // jData stays null when the body isn't a JSON object. The isError lookup
                        // then throws into the catch, and nothing is shown.
                        reply.jData = JsonConvert.DeserializeObject(responseText) as JObject;
                        // 判断是否配置失败
                        bool isError = CheckData.Check_Bool(reply.jData["isError"]);

                        // 判断配置成功
                        if (!isError)
                        {
                            reply.success = true;
                            // addRoleCache drops this role when no list has been loaded yet.
                            owner.addRoleCache(JsonConvert.DeserializeObject<RoleItem>(reply.jData["data"].ToString()));
                        }
                        else
                        {
                            reply.error = CheckData.Check_String(reply.jData["error"]);
                        }
                    }
                    if (owner.settingForm.IsHandleCreated && !owner.settingForm.IsDisposed)
                        owner.settingForm.BeginInvoke(new Action(reply.Show));


                }
                catch (Exception exception)
                {
                    LogHelper.Log("addRoleInfo:" + exception.ToString());
                }

            }
        }

    }
}
