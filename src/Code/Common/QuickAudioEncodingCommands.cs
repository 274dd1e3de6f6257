namespace WCClient.Code.Common
{
    /// <summary>
    /// VAEncoder 的音频转码指令（ffmpeg 参数，放在输入与输出文件之间）
    /// </summary>
    public static class QuickAudioEncodingCommands
    {
        /// <summary>
        /// 转为 128kbps 的 MP3
        /// </summary>
        public const string MP3128Kbps = "-y -vn -acodec libmp3lame -ab 128k";
    }
}
