using System;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 媒体文件及其信息（由 VAEncoder 读取 ffmpeg 输出后填写）
    /// </summary>
    public class VAFile
    {
        public VAFile(string path)
        {
            this.Path = path;
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 是否已读取过媒体信息
        /// </summary>
        public bool infoGathered { get; set; }

        public string RawInfo { get; set; }

        public TimeSpan Duration { get; set; }

        public double BitRate { get; set; }

        public string RawAudioFormat { get; set; }

        public string AudioFormat { get; set; }

        public string RawVideoFormat { get; set; }

        public string VideoFormat { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public double FrameRate { get; set; }

        public long TotalFrames { get; set; }

        public double AudioBitRate { get; set; }

        public double VideoBitRate { get; set; }
    }
}
