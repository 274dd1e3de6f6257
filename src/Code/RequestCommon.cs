/*
 * Wraps the HTTP calls this client makes to its server and to a few outside endpoints, returning
 * either the raw response text or a simple pass/fail flag. The HttpGetData, HttpGet and
 * HttpChunkSendFile methods all follow one pattern: build a fresh HttpHelper, add form fields (and
 * optionally a file), call GetUrl, and map a transport error to the string "-3" or a failed
 * attachment to "-32". A finally block in each of them closes the response and aborts the request,
 * so no connection outlives the call. The Test methods probe a URL, a robot API or an API key and
 * log failures instead of throwing. VideoGetUrl reads one stream address out of a JSON reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WCClient.Code
{
    /// <summary>
    /// Stateless helper: every method is static and creates its own HttpHelper, so calls share
    /// nothing except the Config values and the process-wide TLS setting changed in TestPageURL.
    /// </summary>
    public class RequestCommon
    {
        /// <summary>
        /// Get请求数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public static string HttpGetData(string url, string act, Dictionary<string, string> dicData = null)
        {
            // Holds the raw response body, "-3" on a network error, or stays empty if GetUrl
            // returns nothing.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                // PostMode 2 and a 30-second timeout are the settings shared by all the server
                // calls in this class; the chunked upload doubles the timeout.
                hp.PostMode = 2;
                hp.Timeout = 30;
                // The operator id, session id and action name are added before the caller's
                // fields, so every server request carries them.
                hp.AddPostKey("_operatorid", Config.OperatorID.ToString());
                hp.AddPostKey("_sid", Config.SID.ToString());
                hp.AddPostKey("_act", act);

                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dicData)
                    {
                        // Null values are sent as empty strings here. The overloads that take a
                        // file pass values through unchanged.
                        hp.AddPostKey(kvp.Key, kvp.Value == null ? string.Empty : kvp.Value);
                    }
                }

                strFlag = hp.GetUrl(url);
                // A transport failure is reported as the string "-3", not as an exception. Callers
                // must therefore compare the result against "-3" before they treat it as a server
                // reply.
                if (hp.Error == true)
                {
                    strFlag = "-3";   //网络异常
                    LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                    return strFlag;
                }
            }
            finally
            {
                // Runs on every exit path, including the early "-3" return, so that the response
                // stream and the request are always released.
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// Get请求数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="uploadfile"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public static string HttpGetData(string url, string act, string uploadfile, Dictionary<string, string> dicData = null)
        {
            // Same flow as the overload above, but it can attach a file from disk. Null dictionary
            // values are not replaced with empty strings.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                hp.PostMode = 2;
                hp.Timeout = 30;
                hp.AddPostKey("_operatorid", Config.OperatorID.ToString());
                hp.AddPostKey("_sid", Config.SID.ToString());
                hp.AddPostKey("_act", act);

                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dicData)
                    {
                        hp.AddPostKey(kvp.Key, kvp.Value);
                    }
                }

                // An empty or null path sends a plain form post with no attachment.
                if (!string.IsNullOrEmpty(uploadfile))
                {
                    // If AddPostFile reports failure, the method returns "-32" before any request
                    // is sent and logs the helper's error message.
                    if (!hp.AddPostFile("lcFile", uploadfile))
                    {
                        strFlag = "-32";   //上传的文件错误
                        LogHelper.Log("打开上传的附件错误,错误代码：" + hp.ErrorMsg);
                        return strFlag;
                    }
                }

                strFlag = hp.GetUrl(url);
                if (hp.Error == true)
                {
                    strFlag = "-3";   //网络异常
                    LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                    return strFlag;
                }

            }
            finally
            {
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// 上传文件(断点上传)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="uploadfile"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public static string HttpChunkSendFile(string url, string act, string uploadfile, Dictionary<string, string> dicData = null)
        {
            // Uploads the file in 512 KB pieces, one request per piece, and returns the server's
            // ReturnStr as soon as a reply has Success true. If no reply reports success, the raw
            // body of the last reply is returned.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                hp.PostMode = 2;
                // A longer timeout and keep-alive are used because one HttpHelper sends many
                // consecutive chunk requests.
                hp.Timeout = 60;
                hp.KeepAlive = true;

                // The lower-cased MD5 of the whole file and a token generated once per call are
                // sent with every chunk. chunkPosition is the only field that changes from one
                // request to the next.
                string strMd5 = FileHelper.GetMD5Hash(uploadfile).ToLower();
                string strToken = System.Guid.NewGuid().ToString("N");
                FileInfo fi = new FileInfo(uploadfile);
                long intChunkTotalSize = fi.Length;
                JObject jRet = null;
                int intChunkPossion = 0;//文件的偏移位置
                // 512 * 1024 = 524288 bytes per chunk. This size is passed both to GetBlockCount
                // and to ReadBlock, so the block count and the slices agree.
                int intChunkSize = 512 * 1024; //片大小为512k
                // For example, if GetBlockCount returns 3, the loop sends positions 0, 1 and 2. If
                // it returns 0, no request is sent and the method returns an empty string.
                int intChunkTotalNumber = FileHelper.GetBlockCount(uploadfile, intChunkSize); //总的块数

                // The position counts blocks, not bytes. ReadBlock receives the block index
                // together with the chunk size.
                while (intChunkPossion < intChunkTotalNumber)
                {
                    hp.AddPostKey("lcFile", "");
                    // The previous chunk's response and request are released before the same
                    // helper is loaded with the next chunk's fields.
                    if (hp.WebResponse != null)
                    {
                        hp.WebResponse.Close();
                    }
                    if (hp.WebRequest != null)
                    {
                        hp.WebRequest.Abort();
                    }
                    hp.AddPostKey("_operatorid", Config.OperatorID.ToString());
                    hp.AddPostKey("_sid", Config.SID.ToString());
                    hp.AddPostKey("_act", act);

                    if (dicData != null)
                    {
                        foreach (KeyValuePair<string, string> kvp in dicData)
                        {
                            hp.AddPostKey(kvp.Key, kvp.Value);
                        }
                    }

                    hp.AddPostKey("chunkToken", strToken);
                    hp.AddPostKey("chunkMd5", strMd5);
                    // chunkTotalSize is the file length in bytes from FileInfo, while chunkSize is
                    // always the fixed 524288, even for a shorter last block.
                    hp.AddPostKey("chunkTotalSize", intChunkTotalSize.ToString());
                    hp.AddPostKey("chunkTotalNumber", intChunkTotalNumber.ToString());
                    hp.AddPostKey("chunkPosition", intChunkPossion.ToString());
                    hp.AddPostKey("chunkSize", intChunkSize.ToString());
                    // Only the current slice is read into memory for each request, so large files
                    // are never loaded whole.
                    hp.AddPostFileChunk("lcFile", fi.Name, FileHelper.ReadBlock(uploadfile, intChunkSize, intChunkPossion));

                    strFlag = hp.GetUrl(url);
                    // A network failure on any chunk stops the upload at once with "-3", and later
                    // chunks are not sent.
                    if (hp.Error == true)
                    {
                        strFlag = "-3";   //网络异常
                        LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                        return strFlag;
                    }
                    // The reply must be a JSON object. Otherwise jRet is null and the index lookup
                    // throws, and that exception leaves the method after the finally block runs.
                    jRet = JsonConvert.DeserializeObject(strFlag) as JObject;
                    // A reply with Success false does not stop the loop. The next chunk is sent,
                    // and only the final reply's body survives in strFlag.
                    if (CheckData.Check_Bool(jRet["Success"]))
                    {
                        strFlag = CheckData.Check_String(jRet["ReturnStr"]);
                        return strFlag;
                    }
                    intChunkPossion++;
                }

            }
            finally
            {
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// 获得httpgetdata
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="lcFile"></param>
        /// <param name="uploadfile"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public static string HttpGetData(string url, string act, byte[] lcFile, string uploadfile, Dictionary<string, string> dicData = null)
        {
            // Variant that attaches an in-memory byte array under the name given in uploadfile,
            // rather than reading a path from disk.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                hp.PostMode = 2;
                hp.Timeout = 30;
                hp.AddPostKey("_operatorid", Config.OperatorID.ToString());
                hp.AddPostKey("_sid", Config.SID.ToString());
                hp.AddPostKey("_act", act);

                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dicData)
                    {
                        hp.AddPostKey(kvp.Key, kvp.Value);
                    }
                }

                // A null or zero-length array sends the form without any file part.
                if (lcFile != null && lcFile.Length > 0)
                {
                    if (!hp.AddPostFile("lcFile", lcFile, uploadfile))
                    {
                        strFlag = "-32";   //上传的文件错误
                        LogHelper.Log("打开上传的附件错误,错误代码：" + hp.ErrorMsg);
                        return strFlag;
                    }
                }

                strFlag = hp.GetUrl(url);
                if (hp.Error == true)
                {
                    strFlag = "-3";   //网络异常
                    LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                    return strFlag;
                }

            }
            finally
            {
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// Get请求数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="dicData"></param>
        /// <param name="uploadfile"></param>
        /// <returns></returns>
        public static string HttpGetData(string url, string act, Dictionary<string, string> dicData, string uploadfile = "")
        {
            // Differs from the first overload only in parameter order (dictionary first, optional
            // file path last) and in passing null values through unchanged.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                hp.PostMode = 2;
                hp.Timeout = 30;
                hp.AddPostKey("_operatorid", Config.OperatorID.ToString());
                hp.AddPostKey("_sid", Config.SID.ToString());
                hp.AddPostKey("_act", act);

                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dicData)
                    {
                        hp.AddPostKey(kvp.Key, kvp.Value);
                    }
                }

                if (!string.IsNullOrEmpty(uploadfile))
                {
                    if (!hp.AddPostFile("lcFile", uploadfile))
                    {
                        strFlag = "-32";   //上传的文件错误
                        LogHelper.Log("打开上传的附件错误,错误代码：" + hp.ErrorMsg);
                        return strFlag;
                    }
                }

                strFlag = hp.GetUrl(url);
                if (hp.Error == true)
                {
                    strFlag = "-3";   //网络异常
                    LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                    return strFlag;
                }

            }
            finally
            {
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// Get请求数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="act"></param>
        /// <param name="dicData"></param>
        /// <param name="uploadfile"></param>
        /// <returns></returns>
        public static string HttpGet(string url, string act, Dictionary<string, string> dicData = null, string uploadfile = "")
        {
            // Same as HttpGetData but without the operator and session fields, so only _act and
            // the caller's data are sent.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                hp.PostMode = 2;
                hp.Timeout = 30;
                hp.AddPostKey("_act", act);

                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> kvp in dicData)
                    {
                        hp.AddPostKey(kvp.Key, kvp.Value == null ? string.Empty:kvp.Value);
                    }
                }

                if (!string.IsNullOrEmpty(uploadfile))
                {
                    if (!hp.AddPostFile("lcFile", uploadfile))
                    {
                        strFlag = "-32";   //上传的文件错误
                        LogHelper.Log("打开上传的附件错误,错误代码：" + hp.ErrorMsg);
                        return strFlag;
                    }
                }

                strFlag = hp.GetUrl(url);
                if (hp.Error == true)
                {
                    strFlag = "-3";   //网络异常
                    LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                    return strFlag;
                }

            }
            finally
            {
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// Get请求数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="dicData"></param>
        /// <returns></returns>
        public static string HttpGet(string url, Dictionary<string, string> dicData = null)
        {
            // Bare request with no standard fields. PostMode and the 30-second timeout are set
            // only when data is supplied, so a null dictionary leaves HttpHelper's own defaults in
            // effect.
            string strFlag = string.Empty;
            HttpHelper hp = new HttpHelper();
            try
            {
                if (dicData != null)
                {
                    hp.PostMode = 2;
                    hp.Timeout = 30;
                    foreach (KeyValuePair<string, string> kvp in dicData)
                    {
                        hp.AddPostKey(kvp.Key, kvp.Value == null ? string.Empty : kvp.Value);
                    }
                }

                strFlag = hp.GetUrl(url);
                if (hp.Error == true)
                {
                    strFlag = "-3";   //网络异常
                    LogHelper.Log("网络异常,错误代码：" + hp.ErrorMsg);
                    return strFlag;
                }
            }
            finally
            {
                if (hp.WebResponse != null)
                {
                    hp.WebResponse.Close();
                }
                if (hp.WebRequest != null)
                {
                    hp.WebRequest.Abort();
                }
            }
            return strFlag;
        }

        /// <summary>
        /// 检测网页地址（http  HEAD）是否可用
        /// </summary>
        /// <param name="url"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public static bool TestPageURL(string url, string prefix = null)
        {
            // Never changes. A success returns true directly, so every other path falls through to
            // false.
            bool isTestSuccess = false;
            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;
            try
            {
                // ServicePointManager.SecurityProtocol is global, so this call enables TLS 1.0–1.2
                // for every later request in the process, not just this probe.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // Strips the prefix only when the URL begins with it. If the prefix is longer than
                // the URL, Substring throws and the general catch turns that into false.
                if (!string.IsNullOrEmpty(prefix) && string.Compare(prefix, url.Substring(0, prefix.Length)) == 0)
                {
                    url = url.Substring(prefix.Length);   //去掉api前缀
                }
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.UserAgent = "WorkWeChat Gateway Setup";
                // HEAD fetches only the status line and headers. A 5000 ms limit keeps a dead
                // address from blocking the caller for long.
                httpWebRequest.Method = "HEAD";
                httpWebRequest.Timeout = 5000;
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // 200, 301 and 302 count as reachable. Any other status that GetResponse returns
                // without throwing gives false, and error statuses raise WebException, which is
                // logged.
                if (httpWebResponse.StatusCode == HttpStatusCode.OK
                    || httpWebResponse.StatusCode == HttpStatusCode.Moved
                    || httpWebResponse.StatusCode == HttpStatusCode.Redirect)
                {
                    return true;
                }

            }
            catch (WebException webEx)
            {
                LogHelper.Log("HttpWebRequest对象生成失败，错误信息为：" + webEx.Status.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.Log("HttpWebRequest对象生成失败，错误信息为：" + ex.Message);
            }
            finally
            {
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                }
            }

            return isTestSuccess;
        }

        /// <summary>
        /// 检测机器人API（http  POST）是否可用
        /// </summary>
        /// <param name="apiurl"></param>
        /// <returns></returns>
        public static bool TestRobotApiURL(string apiurl)
        {
            // Posts an empty form to the given address and treats it as a working robot API only
            // if the JSON reply contains both a "code" and a "keyinvalid" property.
            try
            {
                var http = new WCClient.Code.Common.HttpModule();
                var formData = new Dictionary<string, string>();
                var strRet = http.SendPostRequest(apiurl, formData);

                // An empty reply gives false. A non-JSON reply makes the parse throw or jsonRes
                // null, and the catch below also turns that into false.
                if (!String.IsNullOrEmpty(strRet))
                {
                    var jsonRes = JsonConvert.DeserializeObject(strRet) as JObject;
                    if (jsonRes["code"] != null && jsonRes["keyinvalid"] != null)
                    {
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("检测机器人API异常：" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Validates a key by sending one fixed test message to the remote robot service. A listed
        /// intent code in the reply means rejection, and any other code means the key is accepted.
        /// </summary>
        public static bool TestTuringRobotApiKey(string apikey)
        {
            try
            {
                // An empty or null key is rejected without a network call.
                if (String.IsNullOrEmpty(apikey))
                {
                    return false;
                }
                // The request JSON is built by string concatenation with the key and a fresh GUID
                // user id inserted raw, so characters such as a double quote in the key would
                // change the JSON that is sent.
                var requestMsg =
                        String.Concat(
                            @"{
                                    ""reqType"":0,
                                    ""perception"": {
                                    ""inputText"": {
                                    ""text"":""",
                            "g88g88g88g88g88c8c8x8x8x8x8",
                            "1234567890",
                            @"""
                                    }
                                },
                                    ""userInfo"": {
                                        ""apiKey"": """,
                        apikey,
                        @""",
                                        ""userId"": """,
                        Guid.NewGuid().ToString("N"),
                        @"""
                                    }
                                }");

                //请求
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://openapi.tuling123.com/openapi/api/v2");
                request.Method = "POST";
                request.Timeout = 5000;
                request.ContentType = "application/json";
                byte[] sendData = UTF8Encoding.UTF8.GetBytes(requestMsg);
                // ContentLength must equal the UTF-8 byte count written below. If it did not,
                // HttpWebRequest would refuse the request body.
                request.ContentLength = sendData.Length;
                using (Stream sendStream = request.GetRequestStream())
                {
                    sendStream.Write(sendData, 0, sendData.Length);
                    sendStream.Close();
                }
                // A non-success HTTP status makes GetResponse throw WebException, which the outer
                // catch logs and reports as false.
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                using (StreamReader sr = new StreamReader(stream, UTF8Encoding.UTF8))
                {
                    var strRet = sr.ReadToEnd();
                    sr.Close();
                    var jsonRes = JsonConvert.DeserializeObject(strRet) as JObject;
                    // Assumes the reply has intent.code. If it is absent, the lookup throws and
                    // the method returns false through the catch.
                    int intCode = Common.CheckData.Check_Int(jsonRes["intent"]["code"]);

                    //响应结果
                    if (intCode == 4000
                        || intCode == 4001
                        || intCode == 4002
                        || intCode == 4003
                        || intCode == 4005
                        || intCode == 4007
                        || intCode == 6000
                        || intCode == 4100
                        || intCode == 4200
                        || intCode == 4300
                        || intCode == 4400
                        || intCode == 4500
                        )
                    {
                        LogHelper.Log("检测图灵API返回错误代码：" + intCode.ToString() + "，返回内容：" + strRet);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("检测图灵API异常：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取视频解析地址
        /// </summary>
        /// <param name="item_id"></param>
        /// <returns></returns>
        public static string VideoGetUrl(string item_id)
        {
            // Stays empty unless every step below succeeds, so callers get an empty string and not
            // an exception on any failure.
            string VideoUrl = "";
            try
            {
                AdvHttpHelper http = new AdvHttpHelper();
                // The item id is appended directly to the fixed request path. Redirects are
                // disabled, so a 3xx reply fails the OK check below and yields an empty string.
                HttpItem item = new HttpItem()
                {
                    URL = "http://m4.qiyukf.com/3g/v1/apip/url-v3.p-" + item_id,
                    Method = "get",
                    Accept = "application/json",
                    ResultType = ResultType.String,
                    Allowautoredirect = false,
                    Encoding = UTF8Encoding.UTF8
                };
                HttpResult result = http.GetHtml(item);
                try
                {
                    // The null-conditional operator means a null result simply fails this check
                    // and does not throw.
                    if ((result?.StatusCode == HttpStatusCode.OK))
                    {
                        var strJson = result?.Html;
                        if (!string.IsNullOrEmpty(strJson))
                        {
                            var jsonRes = JsonConvert.DeserializeObject<JObject>(result?.Html);
                            // Walks resource[0].playlist[0]["2"][0]. Any missing level or
                            // out-of-range index throws and is caught by the inner handler,
                            // leaving the result empty.
                            VideoUrl = CheckData.Check_String(jsonRes["resource"][0]["playlist"][0]["2"][0]); //直播流
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("调用视频解析网站返回错误：" + ex.ToString());
                }
            }
            catch (Exception ex)
            {
                // The outer handler catches failures while building the helper or sending the
                // request. The inner handler catches failures while parsing the reply, and both
                // only log.
                LogHelper.Log("视频解析异常：" + ex.ToString());
            }

            return VideoUrl;
        }
    }
}
