using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace WCClient.Code.Common
{
    /// <summary>
    /// GZip 压缩文本：服务器返回的压缩数据为 GZip 字节的 Base64 文本(UTF-8)
    /// </summary>
    public static class GZipUtil
    {
        /// <summary>
        /// 解压 Base64 编码的 GZip 数据，空文本原样返回；数据不合法时抛出异常
        /// </summary>
        public static string DecompressString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            byte[] data = Convert.FromBase64String(text);
            using (MemoryStream input = new MemoryStream(data))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
