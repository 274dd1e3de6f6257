using System;
using System.ComponentModel;
using System.Windows.Forms;
using WCClient.Controls;

namespace WCClient.Forms
{
    partial class frmMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private IContainer components;

        /// <summary>
        /// 打开窗体修改访客过期时间
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EditVisitorBlack(String visitorid, int expirekind = 1)
        {
            try
            {
                var dataholder = new
                {
                    visitorid = visitorid,
                    expirekind = expirekind
                };

                void BuildAndShowBlackSessionForm()
                {
                    var dataholder1 = new
                    {
                        session = WCClient.Code.SessionCacheManager.GetCacheModel<WCClient.Code.Models.SessionItem>("M5225" + dataholder.visitorid, ""),

                    };

                    if (dataholder1.session == null)
                    { return; }

                    this.Invoke(new Action(() =>
                    {
                        var visitorBlackForm = new WCClient.Forms.frmRelationShipManage()
                        {
                            session = dataholder1.session,
                            expireKind = dataholder.expirekind
                        };

                        visitorBlackForm.ShowDialog();     //将子窗体作为此窗体的模式对话框打开 

                        //强制gc回收
                        GC.Collect();
                    }));



                }

                BuildAndShowBlackSessionForm();

            }
            catch (Exception ex)
            {
                MessageBox.Show("过期时间修改出现错误：" + ex.ToString());

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowSetting()
        {
            WCClient.Code.Common.FormHelper.OpenForm<WCClient.Forms.frmSetting>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowLeaveMessage()
        {
            WCClient.Code.Common.FormHelper.OpenForm<WCClient.Forms.frmLeaveMessage>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowHelp()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmHelp>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowPersonalSetting()
        {
            WCClient.Code.Common.FormHelper.OpenOwnedForm<frmPersonalSetting>(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowAbout()
        {
            WCClient.Code.Common.FormHelper.OpenOwnedForm<frmAbout>(this);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowCRM()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmCRM>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowReport()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmReport>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowHistory()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmHistory>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowWorkOrder(long id = 0)
        {
            try
            {

                frmWorkOrder frm = null;
                for (int i = 0; i < Application.OpenForms.Count; i++)
                {

                    if (!string.Equals(Application.OpenForms[i].Name, "frmWorkOrder"))
                    {
                        continue;
                    }

                    frm = Application.OpenForms[i] as frmWorkOrder;
                    frm.WindowState = FormWindowState.Normal;
                    frm.BringToFront();
                    frm.Focus();
                    frm.ReLoadList(id);
                    return;
                }

                frm = new frmWorkOrder();
                frm.Selected = id;
                frm.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("打开工单出现错误：" + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowInteractive()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmInteractive>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowCloudTask()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmCloudTask>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowGuide()
        {
            frmGuidePage frm = new frmGuidePage();
            frm.ShowDialog();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowRecentChat()
        {
            WCClient.Code.Common.FormHelper.OpenForm<WCClient.Forms.frmRecentChat>();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]


        public void ShowContacts()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmContacts>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowNews()
        {
            WCClient.Code.Common.FormHelper.OpenForm<frmNews>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowMarketTasks()
        {
            WCClient.Code.Common.FormHelper.OpenForm<WCClient.Forms.frmMarketing>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitDialogue()
        {
            this.Invoke(new Action(() =>
            {
                this.reqCreateDialogue();
            }
            ));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitRightTabContent()
        {
            this.Invoke(new Action(() =>
          {
              reqInitRightTabContent();
          }));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateWorkOrders(String visitorid)
        {
            try
            {
                if (!String.IsNullOrEmpty(visitorid) && string.Equals(visitorid, WCClient.Code.AppGlobal.CurrentSelected))
                {
                    this.Invoke(new Action(() => this.refreshWorkOrder()));
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("刷新工单出现错误：" + ex.ToString());

            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
