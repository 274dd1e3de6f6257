using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 窗体管理：同一类型的窗体只打开一个，已打开时激活该窗体
    /// </summary>
    public static class FormHelper
    {
        /// <summary>
        /// 已打开的窗体，关闭时移除
        /// </summary>
        public static List<Form> formHistory = new List<Form>();

        /// <summary>
        /// 打开窗体，已打开时激活
        /// </summary>
        public static T OpenForm<T>() where T : Form, new()
        {
            return Open<T>(null);
        }

        /// <summary>
        /// 打开属于 owner 的窗体，已打开时激活
        /// </summary>
        public static T OpenOwnedForm<T>(Form owner) where T : Form, new()
        {
            return Open<T>(owner);
        }

        /// <summary>
        /// 登记一个已创建的窗体
        /// </summary>
        public static void AddForm(Form form)
        {
            if (form == null || formHistory.Contains(form)) return;
            formHistory.Add(form);
            form.FormClosed += (s, e) => formHistory.Remove(form);
        }

        /// <summary>
        /// 用默认浏览器打开地址
        /// </summary>
        public static void OpenUrl(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.Log("打开地址失败:" + url + "," + ex.ToString());
            }
        }

        private static T Open<T>(Form owner) where T : Form, new()
        {
            foreach (Form item in formHistory)
            {
                if (item is T && !item.IsDisposed)
                {
                    if (item.WindowState == FormWindowState.Minimized)
                    {
                        item.WindowState = FormWindowState.Normal;
                    }
                    item.Show();
                    item.Activate();
                    return (T)item;
                }
            }
            T form = new T();
            if (owner != null)
            {
                form.Owner = owner;
            }
            AddForm(form);
            form.Show();
            return form;
        }
    }
}
