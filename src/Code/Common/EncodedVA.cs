namespace WCClient.Code.Common
{
    /// <summary>
    /// 转码结果
    /// </summary>
    public class EncodedVA
    {
        public bool Success { get; set; }

        /// <summary>
        /// 转码文件的保存路径
        /// </summary>
        public string EncodedVideoPath { get; set; }

        /// <summary>
        /// 视频缩略图路径
        /// </summary>
        public string ThumbnailPath { get; set; }

        /// <summary>
        /// ffmpeg 输出的转码日志
        /// </summary>
        public string EncodingLog { get; set; }
    }
}
