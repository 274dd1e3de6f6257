using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class frmMain : Formium
    {
        #region 表单事件

        /// <summary>
        /// 窗体关闭中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (SysShutDown)
            {
                this.ReleaseTrayIcon();
                return;
            }

            if (!Config.UserSetting.CloseDotExit)
            {
                Logout();
                e.Cancel = true;
                return;
            }

            if (this.Visible)
            {
                this.Visible = false;
                IsBrowsing = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 窗体已关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
        }

        #endregion

        #region 托盘事件

        /// <summary>
        /// 点击托盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTrayMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                return;

            ToggleWindow(false);
        }

        /// <summary>
        /// 显示主窗口，hideWhenVisible 为 true 时已显示则隐藏
        /// </summary>
        /// <param name="hideWhenVisible"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleWindow(bool hideWhenVisible = false)
        {
            try
            {
                if (hideWhenVisible && this.Visible)
                {
                    this.Visible = false;
                    return;
                }

                if (!this.Visible)
                {
                    this.Visible = true;
                }

                this.WindowState = lastWindowState;
                this.Show();
                this.Activate();
                IsBrowsing = true;
                this.BringToFront();
            }
            catch (Exception ex)
            {
                LogHelper.Error("############# ToggleWindow " + ex.ToString());
            }
        }

        #endregion
    }
}
