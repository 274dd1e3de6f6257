using System;
using System.IO;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 播放提示音
    /// </summary>
    public static class SoundPlayer
    {
        /// <summary>
        /// 异步播放声音文件(wav)，文件不存在或播放失败时只记录日志
        /// </summary>
        public static void PlaySoundFile(string file)
        {
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return;
                }
                System.Media.SoundPlayer player = new System.Media.SoundPlayer(file);
                player.Play();
            }
            catch (Exception ex)
            {
                LogHelper.Log("播放声音失败:" + ex.ToString());
            }
        }
    }
}
