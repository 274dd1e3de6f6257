using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Controls.CaptureImage;

namespace WCClient.Forms
{
    /// <summary>
    /// 截屏：热键(设置 ScreenShortCut)打开截图窗体，截下的区域存为 png 交给页面
    /// </summary>
    public partial class frmMain : Formium
    {
        private const int ScreenShotHotKeyId = 0x0C01;

        /// <summary>
        /// 注册截屏热键(只在Windows上；非Windows系统无user32)，shortcut 为 "修饰键|键"
        /// </summary>
        private void RegisterScreenShotHotKey(string shortcut)
        {
            if (string.IsNullOrEmpty(shortcut))
            {
                return;
            }
            string[] keys = shortcut.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (keys.Length > 1 && CheckData.Check_Int(keys[0]) > 0 && CheckData.Check_Int(keys[1]) > 0)
            {
                WinAPI.RegisterHotKey(this, ScreenShotHotKeyId, (uint)CheckData.Check_Int(keys[0]), (uint)CheckData.Check_Int(keys[1]));
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == HotKeyHelper.WM_HOTKEY && m.WParam.ToInt32() == ScreenShotHotKeyId)
            {
                this.ScreenShot();
            }
        }

        /// <summary>
        /// 截屏：选好区域双击完成后存到图片缓存目录，把文件路径交给页面；取消时什么也不写
        /// </summary>
        public void ScreenShot()
        {
            try
            {
                using (CaptureImageTool tool = new CaptureImageTool())
                {
                    if (tool.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    string file = Path.Combine(Config.CacheImageDir, Guid.NewGuid().ToString() + ".png");
                    tool.Image.Save(file, ImageFormat.Png);
                    this.ExecuteJavascript("app.onScreenShot(" + JsonConvert.SerializeObject(file) + ")");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("截屏异常：" + ex.ToString());
            }
        }
    }
}
