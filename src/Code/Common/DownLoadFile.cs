/*
 * Downloads HTTP resources to local files, byte arrays or strings, with each public static method
 * building its own HttpWebRequest and copying the response body out of the stream. The two
 * resume-style methods append to an existing local file and request only the remainder from its
 * current length. When the server answers such a request with anything but 206, they discard the
 * old bytes instead. The image methods pick a .gif or .jpg extension from the response
 * Content-Type and skip writing when the target file already exists; two of them stage the body in
 * a .temp file and rename it at the end. The methods share no state apart from _UserAgent, which
 * only the byte-array download reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Drawing.Imaging;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 下载文件类
    /// </summary>
    public class DownLoadFile
    {
        /// <summary>
        /// User agent applied only by DownloadFile(string url); it is public and static, so
        /// changing it affects every later call of that method.
        /// </summary>
        public static string _UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 5.0; Windows NT; DigExt";


        /// <summary>
        /// 从服务器断点下载
        /// </summary>
        /// <param name="strFileName">本地文件完整路径</param>
        /// <param name="fileUrl">文件下载地址</param>
        /// <returns>文件是否下载成功</returns>
        public static bool DownloadFile(string strFileName, string fileUrl)
        {
            bool bResult;
            // Offset to resume from: 0 for a new file, otherwise the existing file's length, e.g.
            // a 3000-byte partial file gives 3000.
            long lStartPos = 0; //开始位置
            //创建一个文件流
            FileStream fs;
            // Whether to resume is decided only by the local file existing, so any existing file,
            // even a complete one, is continued from its end.
            bool bExist = System.IO.File.Exists(strFileName);
            //判断文件是否存在，存在则打开那个文件，没有则创建一个新的文件   

            if (bExist)
            {
                // OpenWrite keeps the existing bytes and starts at position 0, so the Seek
                // relative to Current lands exactly at lStartPos, e.g. 3000, and new bytes are
                // appended.
                fs = System.IO.File.OpenWrite(strFileName);
                lStartPos = fs.Length; //获取文件的大小，在上次下载开始的位置
                fs.Seek(lStartPos, SeekOrigin.Current); //移动到开始位置，以便于继续写入
            }
            else
            {
                // The file is opened before the try, so an error opening it propagates to the
                // caller instead of producing a false result.
                fs = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
                lStartPos = 0;
            }
            // Any network or I/O failure below is caught and logged, the file is closed with
            // whatever was written so far, and false is returned; the partial file stays for a
            // later resume.
            try
            {
                //获取下载文件的流
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(fileUrl);
                Stream stream;
                byte[] btContent = new byte[512];
                int intSize = 0;
                //判断是否是第一次连接
                if (lStartPos > 0) //第二次以上连接
                    webRequest.AddRange((int)lStartPos); //设置指针位置

                // On a resume the request carries a Range header starting at lStartPos
                // (bytes=3000- in the example), asking only for the remainder.
                System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
                // A resumed request answered with a status other than 206 Partial Content is taken
                // as a full body, so the earlier bytes are dropped before writing.
                if (lStartPos > 0 && webResponse.StatusCode != System.Net.HttpStatusCode.PartialContent)
                    fs.SetLength(0); //服务器未按范围返回，从头写入
                stream = webResponse.GetResponseStream();
                // The body is copied 512 bytes at a time until Read returns 0 at end of stream.
                intSize = stream.Read(btContent, 0, 512);
                while (intSize > 0)
                {
                    // Only intSize bytes are written because a read may fill the buffer partly,
                    // e.g. a 700-byte body arrives as 512 then 188.
                    fs.Write(btContent, 0, intSize);
                    intSize = stream.Read(btContent, 0, 512); //读取数据
                }

                // Closing the FileStream flushes its buffer, so the data is on disk before true is
                // returned.
                fs.Close(); stream.Close();
                bResult = true;
            }
            catch (Exception ex)
            { LogHelper.Log(ex.Message); fs.Close(); bResult = false; }

            return bResult;
        }


        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="fileUrl">下载文件的服务器地址</param>
        /// <param name="strFileName">下载文件本地保存的路径和名字:如果有路径如F:\\下载文件\\Setup.exe</param>
        /// <returns>文件是否下载成功</returns>
        public static bool SaveFile(string fileUrl, string strFileName)
        {
            // Same resume logic as DownloadFile(string, string) with the URL as the first
            // argument; failures return false without being logged.
            bool bResult;
            long lStartPos = 0; //开始位置
            //创建一个文件流
            System.IO.FileStream fs = null;
            bool bExist = System.IO.File.Exists(strFileName);
            //判断文件是否存在，存在则打开那个文件，没有则创建一个新的文件  
            if (bExist)
            {
                fs = System.IO.File.OpenWrite(strFileName);
                lStartPos = fs.Length; //获取文件的大小，在上次下载开始的位置
                // Seeking from Current at position 0 moves to the end of the existing data, where
                // the remainder will be appended.
                fs.Seek(lStartPos, SeekOrigin.Current); //移动到开始位置，以便于继续写入
            }
            else
            {
                fs = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
                lStartPos = 0;
            }
            try
            {
                //获取下载文件的流
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(fileUrl);
                Stream stream;
                //判断是否是第一次连接
                if (lStartPos > 0) //第二次以上连接
                    webRequest.AddRange((int)lStartPos); //设置指针位置
                System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
                // If the server ignores the range and sends the whole file, the existing content
                // is discarded so it is not duplicated.
                if (lStartPos > 0 && webResponse.StatusCode != System.Net.HttpStatusCode.PartialContent)
                    fs.SetLength(0); //服务器未按范围返回，从头写入
                stream = webResponse.GetResponseStream();
                int bytesRead;
                byte[] btContent = new byte[512];
                // Reads are sized to the buffer and only bytesRead bytes are written each pass, so
                // a short last chunk is handled.
                bytesRead = stream.Read(btContent, 0, btContent.Length);
                while (bytesRead > 0)
                {
                    fs.Write(btContent, 0, bytesRead);
                    bytesRead = stream.Read(btContent, 0, btContent.Length);
                }
                fs.Close(); stream.Close();
                bResult = true;
            }
            catch (Exception)
            { fs.Close(); bResult = false; }
            return bResult;
        }

        /// <summary>
        /// 下载网络文件的字节内容
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static byte[] DownloadFile(string url)
        {
            // Returns the whole body as an array sized from Content-Length, or null when that
            // length is missing or zero.
            byte[] fileContents;

            //获得网络文件
            try
            {
                // Exceptions are rethrown, so unlike the file methods this one leaves failure
                // handling to the caller.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // Ten-second timeout for obtaining the response.
                httpWebRequest.Timeout = 10 * 1000;
                httpWebRequest.KeepAlive = true;
                httpWebRequest.Method = "get";
                httpWebRequest.UserAgent = _UserAgent;
                httpWebRequest.Accept = "*/*";
                // ServicePoint is shared per host, so turning off Expect: 100-continue here also
                // affects other requests to the same host.
                httpWebRequest.ServicePoint.Expect100Continue = false;

                HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                Stream stream = webResponse.GetResponseStream();
                int bytesRead;
                int offset = 0;
                // ContentLength is -1 when the server sends no length, e.g. a chunked body, and
                // such responses return null instead of being read.
                int contentLength = (int)webResponse.ContentLength; //读入的流大小

                //如果分段下载contentLength可能为-1
                if (contentLength < 1)
                {
                    stream.Close();
                    webResponse.Close();
                    return null;
                }

                // The array is exactly the advertised size, and each Read asks only for the
                // remaining count so it never writes past the end, e.g. 1000 bytes read as 600 at
                // offset 0 then 400 at offset 600.
                fileContents = new byte[contentLength];
                //分段读取流长度
                while (contentLength > 0)
                {
                    bytesRead = stream.Read(fileContents, offset, contentLength);
                    // A Read of 0 before the count is reached ends the loop, leaving the unread
                    // tail of the array zero-filled.
                    if (bytesRead > 0)
                    {
                        offset += bytesRead;
                        contentLength -= bytesRead;
                    }
                    else
                        break;
                }
                stream.Close();
                webResponse.Close();
            }
            catch (Exception ex)
            { throw ex; }

            return fileContents;
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <param name="savepath">图片保存路径(相对路径)</param>
        /// <returns>图片保存路径(相对路径)</returns>
        public static String DownloadMPImage(String url, String savepath)
        {
            // Returns the combined path of the saved or already existing image, or an empty string
            // when a step in the try fails.
            String resultPath = string.Empty;
            FileStream fs_response = null;
            //判断文件目录是否存在，若不存在，则创建
            if (!Directory.Exists(savepath))
            {
                // The directory is created outside the try, so a failure here reaches the caller
                // instead of yielding an empty result.
                Directory.CreateDirectory(savepath);
            }
            try
            {
                // 设置参数
                String url_filename = Encryption.GetMD5(url);
                // The base name comes from Encryption.GetMD5 of the URL, so repeat calls with the
                // same URL look for the same file name.
                String ext = string.Empty;
                //判断链接中图片类型
                if (url.EndsWith("wx_fmt=jpeg"))
                {
                    // A first guess from the URL suffix: wx_fmt=jpeg gives .jpg, wx_fmt=gif gives
                    // .gif, and any other URL leaves ext empty.
                    ext = ".jpg";
                }
                else if (url.EndsWith("wx_fmt=gif"))
                {
                    ext = ".gif";
                }
                // This check runs before any request, so a match returns its path with no network
                // access; with an empty ext it looks for the name without an extension.
                if (File.Exists(Path.Combine(savepath, url_filename + ext)))
                {
                    resultPath = Path.Combine(savepath, (url_filename + ext));
                }
                else
                {
                    //请求图片并写入流中
                    String temp_save_file = Path.Combine(savepath, (url_filename + ".temp"));
                    // The body goes to the .temp file first and only gets the final name once it
                    // has been fully written.
                    fs_response = new FileStream(temp_save_file, FileMode.Create);
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    try
                    {
                        string contentType = response.ContentType; //请求返回的类型
                        // The server's type decides the final extension: empty gives .jpg,
                        // containing gif gives .gif, containing jpeg gives .jpg, anything else
                        // such as image/png gives .gif.
                        if (string.IsNullOrEmpty(contentType))
                            ext = ".jpg";
                        else if (contentType.IndexOf("gif") > -1)
                            ext = ".gif";
                        else if (contentType.IndexOf("jpeg") > -1)
                            ext = ".jpg";
                        else
                            ext = ".gif";

                        // A second existence check using the server-derived extension; on a match
                        // the temp file is closed without writing and the existing path is
                        // returned.
                        if (File.Exists(Path.Combine(savepath, (url_filename + ext))))
                        {
                            fs_response.Close();
                            resultPath = Path.Combine(savepath, (url_filename + ext));
                        }
                        else
                        {
                            //请求返回流
                            Stream s = response.GetResponseStream();
                            byte[] read = new byte[512]; //流中每一段大小
                            int length = s.Read(read, 0, read.Length);
                            while (length > 0)
                            {
                                fs_response.Write(read, 0, length);
                                length = s.Read(read, 0, read.Length);
                            }
                            // Both streams are closed before File.Move so the handle on the temp
                            // file is released and the rename can proceed.
                            fs_response.Close();
                            s.Close();
                            //生成指定的文件名
                            File.Move(temp_save_file, Path.Combine(savepath, (url_filename + ext)));
                            resultPath = Path.Combine(savepath, (url_filename + ext));
                        }
                    }
                    finally
                    {
                        // The response is closed whether the copy finished, was skipped or threw.
                        if (response != null) response.Close();
                    }
                }
            }
            catch
            {
                // Any failure in the try is swallowed without logging, and resultPath is returned
                // as it stood, usually empty.
                if (fs_response != null) fs_response.Close();
            }
            return resultPath;
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <param name="savepath">图片保存路径(相对路径)</param>
        /// <param name="name">图片命名，不带后缀</param>
        /// <returns>图片文件名</returns>
        public static String DownloadImage(String url, String savepath, String name)
        {
            // Unlike DownloadMPImage, this returns only the file name with its extension, not a
            // combined path, and an empty string after logging on failure.
            String resultPath = string.Empty;
            FileStream fs_response = null;
            //判断文件目录是否存在，若不存在，则创建
            if (!Directory.Exists(savepath))
            {
                Directory.CreateDirectory(savepath);
            }
            try
            {
                // 设置参数
                String ext = string.Empty;
                String temp_save_file = Path.Combine(savepath, (name + ".temp"));

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                //判断图片类型
                try
                {
                    String contentType = response.ContentType;
                    // Here an empty Content-Type maps to .gif, whereas DownloadMPImage maps it to
                    // .jpg.
                    if (string.IsNullOrEmpty(contentType))
                        ext = ".gif";
                    else if (contentType.IndexOf("gif") > -1)
                        ext = ".gif";
                    else if (contentType.IndexOf("jpeg") > -1)
                        ext = ".jpg";
                    else
                        ext = ".gif";

                    // An existing name plus extension counts as success, and the body is not read.
                    if (File.Exists(Path.Combine(savepath, (name + ext))))
                    {
                        resultPath = name + ext;
                    }
                    else
                    {
                        // The temp file is created only when a write is needed and is renamed to
                        // the final name after the copy completes.
                        fs_response = new FileStream(temp_save_file, FileMode.Create);
                        //请求返回流
                        Stream s = response.GetResponseStream();
                        byte[] read = new byte[512];
                        int length = s.Read(read, 0, read.Length);
                        while (length > 0)
                        {
                            fs_response.Write(read, 0, length);
                            length = s.Read(read, 0, read.Length);
                        }
                        fs_response.Close();
                        s.Close();
                        //生成指定的文件名
                        File.Move(temp_save_file, Path.Combine(savepath, (name + ext)));
                        resultPath = name + ext;
                    }
                }
                finally
                {
                    // Closes the response on every path, including when the file already existed.
                    if (response != null) response.Close();
                }
                return resultPath;
            }
            catch (Exception ex)
            {
                if (fs_response != null) fs_response.Close();
                LogHelper.Log("下载图片失败，url：" + url + "，错误信息：" + ex.ToString());
                return string.Empty;
            }
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <param name="savepath">图片保存路径(相对路径)</param>
        /// <param name="name">图片命名，不带后缀</param>
        /// <returns>图片保存路径(相对路径)</returns>
        public static String DownloadImage(String url, String savepath, String name,
            String ext = ".jpg")
        {
            String resultPath = string.Empty;
            FileStream fs_response = null;
            // Unlike the two methods above, this one does not create savepath, so the directory
            // must already exist.
            try
            {
                //请求图片并写入流中
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                try
                {
                    //判断图片类型
                    String contentType = response.ContentType;
                    // Content-Type decides the extension the same way as the three-argument
                    // overload: gif or empty gives .gif, jpeg gives .jpg, and anything else gives
                    // .gif.
                    if (string.IsNullOrEmpty(contentType))
                        ext = ".gif";
                    else if (contentType.IndexOf("gif") > -1)
                        ext = ".gif";
                    else if (contentType.IndexOf("jpeg") > -1)
                        ext = ".jpg";
                    else
                        ext = ".gif";

                    // Writes straight to the final path with no temp file; an existing file is
                    // left as is and its path returned.
                    resultPath = Path.Combine(savepath, name + ext);
                    if (!File.Exists(resultPath))
                    {
                        fs_response = new FileStream(resultPath, FileMode.Create);
                        Stream s = response.GetResponseStream();
                        byte[] read = new byte[512]; //流中每一段大小
                        int length = s.Read(read, 0, read.Length);
                        while (length > 0)
                        {
                            fs_response.Write(read, 0, length);
                            length = s.Read(read, 0, read.Length);
                        }
                        fs_response.Close();
                        // Clearing fs_response after a successful write stops the catch from
                        // deleting a complete file if a later step throws.
                        fs_response = null;
                        s.Close();
                    }
                }
                finally
                {
                    if (response != null) response.Close();
                }
            }
            catch (Exception ex)
            {
                // Only a file this call opened is closed and deleted, so a partly written image
                // does not remain; resultPath is returned even after an error.
                if (fs_response != null) { fs_response.Close(); File.Delete(resultPath); }
                LogHelper.Log("下载图片出错，url：" + url + "，错误信息：" + ex.ToString());
            }

            return resultPath;
        }


        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Boolean DownloadImage(String url, String path)
        {
            System.IO.FileStream fs_response = null;
            try
            {
                // FileMode.Create truncates an existing file at path before the request is sent,
                // so it is overwritten even when the download then fails.
                fs_response = new FileStream(path, FileMode.Create);
                //请求图片并写入流中
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                try
                {
                    Stream s = response.GetResponseStream();
                    byte[] read = new byte[512];
                    int length = s.Read(read, 0, read.Length);
                    while (length > 0)
                    {
                        fs_response.Write(read, 0, length);
                        length = s.Read(read, 0, read.Length);
                    }
                    fs_response.Close();
                    s.Close();

                }
                finally
                {
                    if (response != null) response.Close();
                }

                // True means the body was read to end of stream; the status is not checked beyond
                // GetResponse not throwing, which it does for error statuses.
                return true;

            }
            catch (Exception ex)
            {
                if (fs_response != null) fs_response.Close();
                LogHelper.Log("下载图片出错，url：" + url + "，错误信息：" + ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// 长网页图片下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="savefile"></param>
        /// <returns></returns>
        public static bool Download(string url, string savefile)
        {
            FileStream fs = null;
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                HttpWebResponse rep = (HttpWebResponse)req.GetResponse();
                try
                {

                    // The request has already been sent; an existing savefile returns true without
                    // reading the body, and the finally still closes the response.
                    if (File.Exists(savefile))
                    {
                        return true;
                    }
                    else
                    {
                        fs = new FileStream(savefile, FileMode.Create);
                    }

                    Stream ns = rep.GetResponseStream();
                    byte[] btArray = new byte[512];
                    int contentSize = ns.Read(btArray, 0, btArray.Length);
                    while (contentSize > 0)
                    {
                        fs.Write(btArray, 0, contentSize);
                        contentSize = ns.Read(btArray, 0, btArray.Length);
                    }
                    fs.Close();
                    // Clearing fs marks the file as complete, so the catch will not delete it.
                    fs = null;
                    ns.Close();
                    return true;
                }
                finally
                {
                    if (rep != null) rep.Close();
                }
            }
            catch (Exception ex)
            {
                // A file opened by this call is deleted on failure, so no partial image is left
                // under savefile.
                if (fs != null) { fs.Close(); File.Delete(savefile); }
                LogHelper.Log("下载长图失败，url：" + url + "，错误信息：" + ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// 下载Html
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string DownloadHtml(string url)
        {
            // Returns the page text, or an empty string after logging when the request or read
            // fails.
            string html = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);//创建httpWebRequest对象
                request.Timeout = 30 * 1000;
                request.Method = "GET";
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/45.0.2454.101 Safari/537.36";
                // Gzip is requested, and the branch below decompresses only when the response
                // actually declares gzip.
                request.Headers.Add("Accept-Encoding", "gzip");
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // The encoding is compared in lower case; any other value, such as deflate or an
                // empty one, takes the plain branch.
                if (response.ContentEncoding.ToLower() == "gzip")
                {
                    using (Stream s = response.GetResponseStream())
                    {
                        using (System.IO.Compression.GZipStream gs = new System.IO.Compression.GZipStream(s, System.IO.Compression.CompressionMode.Decompress))
                        {
                            // Text is decoded as UTF-8 in both branches, whatever charset the
                            // Content-Type names.
                            using (StreamReader reader = new StreamReader(gs, System.Text.Encoding.UTF8))
                            {
                                // The nested usings dispose the reader, the gzip stream and the
                                // response stream in reverse order of creation.
                                html = reader.ReadToEnd();
                            }
                        }
                    }
                }
                else
                {
                    using (Stream stream = response.GetResponseStream())//创建用来接收HTML源代码的流
                    {
                        using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            html = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("下载网页失败，url：" + url + "，错误信息：" + ex.ToString());
            }
            return html;
        }
    }
}
