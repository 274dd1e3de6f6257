/*
 * Bridges page script to the WeChat public platform's permanent-material features: adding
 * material, reading the material count and listing material page by page. Page-facing methods take
 * the page path and a JSON string, hand the work to WechatScheduleWork together with the shared Wt
 * and Product members, and report err_code and err_message either through SendDataToPage or as a
 * returned JObject. The list methods also read total_count from the response, work out a page
 * count and push the data into the "mainFrame" frame by running a GetMediaList script.
 * LoadMaterialPage builds the list request itself with a cached access token and sends every page
 * update through Product.BeginInvoke.
 */
using Chromium.Remote;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        #region 素材管理（永久）

        /// <summary>
        /// 永久素材-新增素材（永久性素材上传:POST(form-data) /cgi-bin/material/add_material?access_token=ACCESS_TOKEN&type=TYPE
        /// </summary>
        /// <param name="pagePath">网页路径</param>
        /// <param name="param">JSON格式参数 {"action":"","media":"","picmediaid":"","autodrop":"","imageid":"","QueueNum":"","type":"","accountname":"","IsSyncWeChat":"","cms_id":""}</param>
        [JSInvokable("WeChat_MP_Media_Material_Add")]
        public void WeChat_MP_Media_Material_Add(string pagePath, string param)
        {
            // All parsing of param happens inside WechatScheduleWork. This is the only reply in
            // the file that also passes BaseObj to SendDataToPage.
            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_Add(param, Wt, pagePath, Product);
            SendDataToPage("WeChat_MP_Media_Material_Add", wxh.err_code, wxh.err_message, pagePath, BaseObj);
        }

        /// <summary>
        /// [异步]永久素材-新增素材（永久性素材上传:POST(form-data) /cgi-bin/material/add_material?access_token=ACCESS_TOKEN&type=TYPE
        /// </summary>
        /// <param name="pagePath">网页路径</param>
        /// <param name="param">JSON格式参数 {"action":"","media":"","picmediaid":"","autodrop":"","imageid":"","QueueNum":"","type":"","accountname":"","IsSyncWeChat":"","cms_id":""}</param>
        [JSInvokable("WeChat_MP_Media_Material_Add_Async")]
        public void WeChat_MP_Media_Material_Add_Async(string pagePath, string param)
        {
            // Forwards to the overload with this object's own Product, because script callers
            // cannot supply a host window.
            WeChat_MP_Media_Material_Add_Async(pagePath, param, Product);
        }

        /// <summary>
        /// [异步]永久素材-新增素材（永久性素材上传:POST(form-data) /cgi-bin/material/add_material?access_token=ACCESS_TOKEN&type=TYPE
        /// </summary>
        /// <param name="pagePath">网页路径</param>
        /// <param name="param">JSON格式参数 {"action":"","media":"","picmediaid":"","autodrop":"","imageid":"","QueueNum":"","type":"","accountname":"","IsSyncWeChat":"","cms_id":""}</param>
        public void WeChat_MP_Media_Material_Add_Async(string pagePath, string param,  WinFormium product)
        {
            
           // Nothing is returned or sent to the page from here.
           WechatScheduleWork.WeChat_MP_Media_Material_Add_Async(param, Wt, pagePath, product);
        }
        #endregion

        #region        获取素材总数

        /// <summary>
        /// 获取素材总数(每个素材永久保存，永久素材总数为5000）
        /// GET 永久素材/cgi-bin/material/get_materialcount?access_token=ACCESS_TOKEN
        /// </summary>
        /// <param name="param">JSON格式参数 {"action":"","accountname":"","cms_id":""}</param> 
        /// <param name="pagePath">网页路径</param>
        [JSInvokable("WeChat_MP_Media_Material_GetCount")]
        public void WeChat_MP_Media_Material_GetCount(string pagePath,string param)
        {
            
            // param is handed over unparsed as the name argument.
            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_GetCount(name:param,wt:Wt,product:Product);
           
            // Unlike the add reply, no BaseObj is passed.
            SendDataToPage("WeChat_MP_Media_Material_GetCount", wxh.err_code, wxh.err_message,pagePath);
        }
        /// <summary>
        /// 同步|获取素材总数
        /// GET 永久素材/cgi-bin/material/get_materialcount?access_token=ACCESS_TOKEN
        /// </summary>
        /// <param name="name">公众号账号名称</param>
        [JSInvokable("WeChat_MP_Media_Material_GetCount_Wait")]
        public JObject WeChat_MP_Media_Material_GetCount_Wait(string name)
        {
            
            // Makes the same call as the page variant, but the result goes straight back to the
            // calling script.
            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_GetCount(name:name,wt:Wt, product: Product);
           
            // The reply carries exactly two properties, err_code and err_message, with the same
            // shape as the BatchGetMaterial_Wait reply.
            JObject obj = new JObject();
            obj.Add("err_code", JToken.FromObject(wxh.err_code));
            obj.Add("err_message", JToken.FromObject( wxh.err_message));
            return obj;
        }
        #endregion

        #region        [新增]获取素材列表
        /// <summary>
        /// [新增]获取素材列表
        /// POST 永久素材/cgi-bin/material/batchget_material?access_token=ACCESS_TOKEN
        /// </summary> 
        /// <param name="param">{ action:"", 
        ///   type:素材的类型，图片（image）、视频（video）、语音 （voice）、图文（news）。
        ///   offset:从全部素材的该偏移位置开始返回，0表示从第一个素材 返回,  
        ///   count:返回素材的数量，取值在1到20之间 }</param>
        /// <param name="pagePath">网页路径</param>
        [JSInvokable("WeChat_MP_Media_Material_BatchGetMaterial")]
        public void WeChat_MP_Media_Material_BatchGetMaterial(string pagePath, string param)
        {
            // param must be a JSON object, or the cast throws. Number and Index are cast straight
            // to int, so both must be present and numeric.
            JObject data = (JObject)JsonConvert.DeserializeObject(param);
            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_BatchGetMaterial(name:CheckData.Check_String(data[WxField.AccountName]), product: Product, Number: (int)data[WxField.WCF_Segmentation_Number], Index: (int)data[WxField.Index]);
            
            SendDataToPage("WeChat_MP_Media_Material_BatchGetMaterial", wxh.err_code, wxh.err_message, pagePath);
        }

        /// <summary>
        /// 同步|获取素材列表
        /// POST 永久素材/cgi-bin/material/batchget_material?access_token=ACCESS_TOKEN
        /// </summary> 
        /// <param name="jsonData">{ accountname:"",  Number:由多少条组成一个json字符串, Index:从全部素材的该偏移位置开始返回,  }</param>
        [JSInvokable("WeChat_MP_Media_Material_BatchGetMaterial_Wait")]
        public JObject WeChat_MP_Media_Material_BatchGetMaterial_Wait(string jsonData)
        {
            // Same request as the page variant, with the two-field result returned to the script
            // instead of pushed to the page.
            JObject data = (JObject)JsonConvert.DeserializeObject(jsonData);
            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_BatchGetMaterial(name: CheckData.Check_String(data[WxField.AccountName]), product  : Product, Number: (int)data[WxField.WCF_Segmentation_Number], Index: (int)data[WxField.Index]);
            JObject obj = new JObject();
            obj.Add("err_code", JToken.FromObject(wxh.err_code));
            obj.Add("err_message", JToken.FromObject(wxh.err_message));
            return obj;
        }


        /// <summary>
        /// [异步]获取素材列表
        /// POST 永久素材/cgi-bin/material/batchget_material?access_token=ACCESS_TOKEN
        /// </summary> 
        /// <param name="param">{ accountname:"",  Number:由多少条组成一个json字符串, Index:从全部素材的该偏移位置开始返回,  }</param>
        [JSInvokable("WeChat_MP_Media_Material_BatchGetMaterial_Async")]
        public void WeChat_MP_Media_Material_BatchGetMaterial_Async(string param)
        {
            // Runs with Cache set to true and throws the result away, so the page gets no reply
            // from this overload.
            JObject data = (JObject)JsonConvert.DeserializeObject(param);
            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_BatchGetMaterial(name: CheckData.Check_String(data[WxField.AccountName]), product: Product,Cache:true
                ,Number: (int)data[WxField.WCF_Segmentation_Number], Index: (int)data[WxField.Index]);
        }



        /// <summary>
        /// 异步|获取素材列表
        /// POST 永久素材/cgi-bin/material/batchget_material?access_token=ACCESS_TOKEN
        /// 用于缓存
        /// </summary> 
        /// <param name="param">{ accountname:"",  Number:由多少条组成一个json字符串, Index:从全部素材的该偏移位置开始返回,  }</param>
        /// <param name="browser">浏览器对象</param>
        public void WeChat_MP_Media_Material_BatchGetMaterial_Async(string param,CfxBrowser browser,ref JObject obj_data)
        {
            int number = 0;
            JObject data = (JObject)JsonConvert.DeserializeObject(param);
            // Index and Number go through Check_Int here, but the call below still casts Index
            // directly, so Index must be present and numeric.
            string w_name = (string)CheckData.Check_String(data[WxField.AccountName]);
            int pageindex = CheckData.Check_Int(data[WxField.Index]);
            number = CheckData.Check_Int(data[WxField.WCF_Segmentation_Number]);

            WxResult wxh = WechatScheduleWork.WeChat_MP_Media_Material_BatchGetMaterial(name: w_name, product: Product, Cache: true
                , Number: number, Index: (int)data[WxField.Index]);
            int totalpage = 1;
            

            // The page is updated only when err_code is "0". On any other code the method returns
            // without telling the page.
            if (wxh.err_code == "0")
            {
                int nextId = (pageindex + 1) * number;

                JObject data1 = (JObject)JsonConvert.DeserializeObject(wxh.Json);
                int total = CheckData.Check_Int(data1[WxField.TotalCount]);
              
                // Pages are rounded up. For example, total 45 with number 20 gives Ceiling(2.25) =
                // 3 pages. number must be positive for the count to mean anything.
                totalpage =(int)Math.Ceiling((double)total/(double)number);

                // The item field holds JSON text, which is parsed a second time into an object.
                JObject obj_item = (JObject)JsonConvert.DeserializeObject(CheckData.Check_String(data1[WxField.Item]));
                // The anonymous object is serialized with these exact property names and becomes
                // the single argument to GetMediaList.
                var item = new
                {
                    totalpage =totalpage,//总页数
                    total = total ,//总数
                    w_name = w_name,
                    pageindex = pageindex,
                    number=number,
                    obj_item = obj_item
                };
                // Runs synchronously on the given browser's "mainFrame" frame, not through
                // Product.BeginInvoke.
                browser.GetFrame("mainFrame").ExecuteJavaScript("GetMediaList(" + Newtonsoft.Json.JsonConvert.SerializeObject(item) + ");");
            }

           
        }

        /// <summary>
        /// 按页请求素材列表，并把结果显示到页面
        /// </summary>
        /// <param name="data">{ accountname:"", Index:页码(从1开始), Number:每页数量, type:素材类型 }</param>
        private void LoadMaterialPage(JObject data)
        {
            string accountname = (string)CheckData.Check_String(data[WxField.AccountName]);
            // number holds the page index, which starts at 1, not a count. count is the page size.
            int number = CheckData.Check_Int(data[WxField.Index]);
            int count = CheckData.Check_Int(data[WxField.WCF_Segmentation_Number]);
            string type = (string)CheckData.Check_String(data[WxField.Type]);

            JObject request = new JObject();
            // Turns the page into an offset. For example, page 3 with count 20 gives an offset of
            // 40.
            request.Add(WxField.Offset, (number - 1) * count);
            request.Add(WxField.Count, count);
            request.Add(WxField.AccountName, accountname);
            request.Add(WxField.Type, type);

            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            // Without a token the method stops and the page gets no message.
            if (token == null)
            {
                return;
            }
            request.Add(WxField.AccessToken, (string)CheckData.Check_String(token.token));

            string result = Product.WeChat_Token_HttpRequest(WxField.MaterialListUrl, request, "");
            // WeChat_Token_HttpRequest signals failure by returning the RequestFailed text, which
            // is compared exactly. The method then stops silently.
            if (string.Compare(WxField.RequestFailed, result) == 0)
            {
                return;
            }

            JObject response = JsonConvert.DeserializeObject(result) as JObject;
            // BeginInvoke needs a live window handle, so no UI work is queued once the window is
            // gone or was never created.
            if (!Product.IsHandleCreated || Product.IsDisposed)
            {
                return;
            }
            // Text that is not a JSON object gives null through "as JObject" and is shown as a
            // failed request.
            if (response == null)
            {
                Product.BeginInvoke(new Action(ShowRequestFailed));
                return;
            }
            if (Convert.ToBoolean(response[WxField.IsError]))
            {
                // On the invalid-token code, the cached token is reset so the next load fetches a
                // new one, and the user is told the token has expired. Other errors show a generic
                // error.
                if (response[WxField.ErrCode].ToString() == WxField.TokenInvalidCode)
                {
                    SettingCacheManager.ResetMPAccessToken();
                    Product.BeginInvoke(new Action(ShowTokenExpired));
                    return;
                }
                Product.BeginInvoke(new Action(ShowRequestError));
                return;
            }

            // Data is itself JSON text. If it is missing or not an object, the page shows that
            // there is no material.
            JObject obj_data = JsonConvert.DeserializeObject((string)CheckData.Check_String(response[WxField.Data])) as JObject;
            if (obj_data == null)
            {
                Product.BeginInvoke(new Action(ShowNoMaterial));
                return;
            }

            int total = CheckData.Check_Int(obj_data[WxField.TotalCount]);
            int totalpage = (int)Math.Ceiling((double)total / (double)count);
            // Item is parsed as a JToken and serialized again, which gives compact script-ready
            // JSON whether it is an array or an object.
            JToken itemToken = JsonConvert.DeserializeObject<JToken>((string)CheckData.Check_String(obj_data[WxField.Item]));
            string itemJson = JsonConvert.SerializeObject(itemToken);
            // Every value used by the script is computed before the delegate is queued, so the UI
            // thread only runs the script.
            Product.BeginInvoke(new Action(() =>
            {
                // This GetMediaList call passes four arguments: items, total pages, total, and
                // page index. The cached path passes one combined object instead.
                Product.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("GetMediaList(" + itemJson + "," + totalpage.ToString() + "," + total.ToString() + "," + number.ToString() + ");");
            }));
        }
        #endregion

    }
}
