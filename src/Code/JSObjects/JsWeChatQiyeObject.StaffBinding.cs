/*
 * Three handlers take a JSON token from the embedded browser page and read the values they need
 * from its "data" object. Each reads its input on the calling thread, then starts a background
 * thread for the slow work: either rendering a QR code image, or posting the id with
 * Config.AccountID to a server path and parsing the JSON reply. Results go back to the page
 * through BeginInvoke on the HZSmSbtJwYM control, which runs a chrome.Sollavo script function in
 * either the "xui-frame-content-panel" frame or the default frame. Every such callback is preceded
 * by checks that the control has a handle and is not disposed.
 */
using System;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code.Common;


namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatQiyeObject : JSObject
    {
       

        #region 绑定员工号
        /// <summary>
        /// 绑定员工号
        /// </summary>
        public void managerMemberQrcode(object mixed)
        {
            // These casts run on the caller's thread, outside the try below, so input of the wrong
            // shape throws to the caller instead of being logged.
            JToken token = (JToken)mixed;
            JObject data = (JObject)token["data"];

            new System.Threading.Thread(delegate()
            {
                try  //主体操作与线程隔离，线程出异常不会影响主程序进程
                {
                    //创建访问该URL的二维码，让手机端扫描该二维码  绑定手机号，
                    string str = (string)CheckData.Check_String(data["QrAuthUrl"]);
                    // The id is passed back to the page along with the image, so the page can use
                    // it later to submit the binding.
                    var id = (string)CheckData.Check_String(data["id"]);  //返回的ID要传出去
                    QRCodeEncoder c = new QRCodeEncoder();
                    // Byte mode encodes the URL text as raw bytes, and scale 5 draws each QR
                    // module as a 5 by 5 pixel block.
                    c.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    c.QRCodeScale = 5;
                    c.QRCodeVersion = 0;
                    // Level M is the QR error correction level that can recover about 15 percent
                    // of damaged codewords.
                    c.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                    System.Drawing.Image d = c.Encode(str);
                    // The image becomes Base64 text so that it can be embedded in the script
                    // string below.
                    var show_url = CImageLibrary.ToBase64(d);

            // BeginInvoke needs a live window handle, so the result is dropped when the control
            // has none or has been disposed.
            if (!this.HZSmSbtJwYM.IsHandleCreated) return;
            if (this.HZSmSbtJwYM.IsDisposed) return;
            this.HZSmSbtJwYM.BeginInvoke(new Action(delegate()
            {
                
                // The id goes through JsonConvert.ToString with a single-quote delimiter, which
                // escapes it into a valid JavaScript literal; for example, O'Neil becomes
                // 'O\'Neil'.
                this.HZSmSbtJwYM.Chromium.Browser.GetFrame("xui-frame-content-panel")
                    .ExecuteJavaScript("chrome.Sollavo.wx_qy_show_manager($,'" + show_url + "'," + JsonConvert.ToString(id, '\'') + ")");
            }));
            }
            catch (Exception exp)
            {
                // A failure here is only logged, and the page gets no message.
                LogHelper.Log("managerMemberQrcode run异常:" + exp.ToString());
            }

            }

            ).Start();
        }
        #endregion
        #region 提交绑定员工号
        /// <summary>
        /// 提交绑定员工号
        /// </summary>
        public void managerMemberQrcodeToken(object mixed)
        {
            JToken token = (JToken)mixed;
            JObject data = (JObject)token["data"];
            new System.Threading.Thread(delegate()
            {
                    var id = (string)CheckData.Check_String(data["id"]);
                    JObject send = new JObject();
                    // The request body has the form {"AccessToken": Config.AccountID, "id": id}.
                    send.Add("AccessToken", (Newtonsoft.Json.Linq.JToken)Config.AccountID);
                    send.Add("id", (Newtonsoft.Json.Linq.JToken)id);
                    HttpResult http = this.HZSmSbtJwYM.Http_Qy_Post(Config.Path_QyUploadStaffBind, send);
                    // A null result ends the thread without telling the page anything.
                    if (http == null)
                    {
                        return;
                    }
                    JObject jobj = null;
                    // Because of the as JObject cast, a reply that parses to an array or a plain
                    // value gives null, just like invalid JSON. Only JsonException is caught.
                    try { jobj = JsonConvert.DeserializeObject(http.Html) as JObject; }
                    catch (JsonException exp) { LogHelper.Log("managerMemberQrcodeToken 解析异常:" + exp.ToString()); }
                    if (!this.HZSmSbtJwYM.IsHandleCreated) return;
                    if (this.HZSmSbtJwYM.IsDisposed) return;
                    if (jobj == null)
                    {
                        this.HZSmSbtJwYM.BeginInvoke(new Action(delegate()
                        {
                            this.HZSmSbtJwYM.Chromium.GetFrame().ExecuteJavaScript("chrome.Sollavo.upload_bind_tip_token($,'" + WarningDiv.GetWarningHtml("提交失败，请重试") + "')");
                        }));
                        return;
                    }
                    // A missing success field gives a null token, which Convert.ToBoolean reads as
                    // false, so that case is reported as not bound.
                    if (!Convert.ToBoolean(jobj[Config.Resp_success]))
                    {
                        this.HZSmSbtJwYM.BeginInvoke(new Action(delegate()
                        {
                            this.HZSmSbtJwYM.Chromium.GetFrame().ExecuteJavaScript("chrome.Sollavo.upload_bind_tip_token($,'" + WarningDiv.GetWarningHtml("没有绑定员工号，请先扫描二维码绑定") + "')");
                        }));
                        return;
                    }
                    // The server confirmed the binding, so UOymSAt8FmC runs on the control's
                    // thread.
                    this.HZSmSbtJwYM.BeginInvoke(new Action(this.UOymSAt8FmC));
            }).Start();
        }
        #endregion
        #region 上传员工头像
        /// <summary>
        /// 上传员工头像
        /// </summary>


        public void managerHeadImg(object mixed)
        {

            JToken token = (JToken)mixed;
            JObject data = (JObject)token["data"];

            new System.Threading.Thread(delegate()
            {
                    var id = (string)CheckData.Check_String(data["id"]);
                    JObject send = new JObject();
                    send.Add("id", (Newtonsoft.Json.Linq.JToken)id);
                    // The body has the same shape as the binding request but is posted to the
                    // avatar path.
                    send.Add("AccessToken", (Newtonsoft.Json.Linq.JToken)Config.AccountID);
                    HttpResult http = this.HZSmSbtJwYM.Http_Qy_Post(Config.Path_QyUploadStaffAvatar, send);
                    if (http == null)
                    {
                        return;
                    }
                    JObject jobj = null;
                    try { jobj = JsonConvert.DeserializeObject(http.Html) as JObject; }
                    catch (JsonException exp) { LogHelper.Log("managerHeadImg 解析异常:" + exp.ToString()); }
                    if (!this.HZSmSbtJwYM.IsHandleCreated) return;
                    if (this.HZSmSbtJwYM.IsDisposed) return;
                    if (jobj == null)
                    {
                        this.HZSmSbtJwYM.BeginInvoke(new Action(delegate()
                        {
                            this.HZSmSbtJwYM.Chromium.GetFrame().ExecuteJavaScript("chrome.Sollavo.upload_head_img_tip_token($,'" + WarningDiv.GetWarningHtml("同步失败，请重试") + "')");
                        }));
                        return;
                    }
                    // A reply that cannot be parsed and a false success field both show the same
                    // retry message.
                    bool flag = Convert.ToBoolean(((Newtonsoft.Json.Linq.JObject)jobj)[Config.Resp_success]);
                    if (!flag)
                    {
                        this.HZSmSbtJwYM.BeginInvoke(new Action(delegate()
                        {
                            this.HZSmSbtJwYM.Chromium.GetFrame().ExecuteJavaScript("chrome.Sollavo.upload_head_img_tip_token($,'" + WarningDiv.GetWarningHtml("同步失败，请重试") + "')");
                        }));
                        return;
                    }

                    // Unlike the error tips, the success callback runs in the named content frame.
                    this.HZSmSbtJwYM.BeginInvoke(new Action(delegate()
                    {
                        this.HZSmSbtJwYM.Chromium.GetFrame("xui-frame-content-panel")
                            .ExecuteJavaScript("chrome.Sollavo.upload_head_img($)");
                    }));
            }).Start();
        }
        #endregion
    }
}
