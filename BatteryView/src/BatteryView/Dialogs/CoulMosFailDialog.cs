/*
 * Service dialog for two device jobs. "Write coulomb" stores the entered total coulomb (Ah) in
 * BatManageSystem.CoulInputValFromCoulMosFailDlg and queues SetCoul; the worker writes it with
 * "totalcoul <value>", reads it back and leaves the text in SetCoulSetRltForDlg. "MOS failure
 * test" queues SetMosfail; the worker checks the cell and total voltages, switches the MOS test
 * on and leaves the text in SetMosCtlRltForDlg. The completion arrives on the worker thread and is
 * shown through Invoke. For SetMosfail the worker completes once with "conditions met" and again
 * with the final result, so the buttons stay disabled until that final one.
 */
using System;
using System.Windows.Forms;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;

namespace BatteryView.Dialogs.CoulMosFailDialog
{
    /// <summary>
    /// 写入电量与MOS失效测试对话框
    /// </summary>
    public partial class CoulMosFailDialog : Form
    {
        private MainFrame m_mf;                 //主窗口
        private BatManageSystem m_bms;          //电池组单元
        private MsgBackgroundWorker m_bkgWorker;//信息队列消费者
        private StringOutput_Window m_ow;       //信息窗口
        /// <summary>
        /// Holds the complete callback; each request is made from it with CreateMessage.
        /// </summary>
        private RalnovexMessage m_msg;
        /// <summary>
        /// true from queuing a request until its final completion.
        /// </summary>
        private bool m_running = false;

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="mf">主窗体</param>
        /// <param name="bms">电池组单元</param>
        /// <param name="bkgWorker">后台工作队列</param>
        /// <param name="ow">输出窗口</param>
        public CoulMosFailDialog(MainFrame mf, BatManageSystem bms, MsgBackgroundWorker bkgWorker, StringOutput_Window ow)
        {
            InitializeComponent();
            m_mf = mf;
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_ow = ow;
            m_msg = new RalnovexMessage(MsgFlag.SetCoul, m_bms, MultiLanguages.GetItemName("coulmosfaildlg"),
                DoMsgComplete, null, null, null);
            if (!string.IsNullOrEmpty(m_bms.CoulInputValFromCoulMosFailDlg))
            {
                txt_Coul.Text = m_bms.CoulInputValFromCoulMosFailDlg;
            }
            UpdateUILanguage();
        }

        /// <summary>
        /// 更新界面语言
        /// </summary>
        private void UpdateUILanguage()
        {
            Text = MultiLanguages.GetItemName("coulmosfaildlg");
            grp_Coul.Text = MultiLanguages.GetItemName("coul_title");
            lbl_Coul.Text = MultiLanguages.GetItemName("coul_input");
            btn_WriteCoul.Text = MultiLanguages.GetItemName("write_coul");
            grp_Mos.Text = MultiLanguages.GetItemName("mosfail_test");
            btn_MosFail.Text = MultiLanguages.GetItemName("mosfail_test");
            lbl_Result.Text = MultiLanguages.GetItemName("result");
            btn_Close.Text = MultiLanguages.GetItemName("close");
        }

        #region 按钮处理
        /// <summary>
        /// 写入电量
        /// </summary>
        private void btn_WriteCoul_Click(object sender, EventArgs e)
        {
            if (!CheckConnection())
            {
                return;
            }
            int coul;
            if (!int.TryParse(txt_Coul.Text.Trim(), out coul) || coul < 0)
            {
                MessageBox.Show(MultiLanguages.GetItemName("invalid_input"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                txt_Coul.Focus();
                return;
            }
            m_bms.CoulInputValFromCoulMosFailDlg = coul.ToString();
            SendRequest(MsgFlag.SetCoul, btn_WriteCoul.Text);
        }

        /// <summary>
        /// MOS失效测试
        /// </summary>
        private void btn_MosFail_Click(object sender, EventArgs e)
        {
            if (!CheckConnection())
            {
                return;
            }
            SendRequest(MsgFlag.SetMosfail, btn_MosFail.Text);
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 执行过程中不能关闭对话框
        /// </summary>
        private void CoulMosFailDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_running && e.CloseReason == CloseReason.UserClosing)
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
        }

        private bool CheckConnection()
        {
            if (m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送请求并禁止按钮
        /// </summary>
        private void SendRequest(MsgFlag flag, string caption)
        {
            if (!m_bkgWorker.SendMessage(m_msg.CreateMessage(flag, m_bms, caption), false))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            m_running = true;
            EnableControls(false);
            txt_Result.Text = caption + ": " + MultiLanguages.GetItemName("control_running");
        }

        private void EnableControls(bool enable)
        {
            txt_Coul.Enabled = enable;
            btn_WriteCoul.Enabled = enable;
            btn_MosFail.Enabled = enable;
        }
        #endregion

        #region 后台线程回调
        /// <summary>
        /// 线程完成处理：显示后台返回的结果
        /// </summary>
        private void DoMsgComplete(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            string result;
            bool isFinal = true;
            if (msg.MsgFlag == MsgFlag.SetCoul)
            {
                result = bms.SetCoulSetRltForDlg;
            }
            else
            {
                result = bms.SetMosCtlRltForDlg;
                // 满足测试条件后后台继续开启MOS测试，并再次完成
                isFinal = result != MultiLanguages.GetItemName("mosfail_condfit");
            }
            if (m_ow != null)
            {
                m_ow.SetText("\r\n" + result + "\r\n");
            }
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            Invoke(new MethodInvoker(() =>
            {
                if (msg.MsgFlag == MsgFlag.SetMosfail && !string.IsNullOrEmpty(txt_Result.Text)
                    && txt_Result.Text.Contains(MultiLanguages.GetItemName("mosfail_condfit")))
                {
                    // 第二次完成：保留测试条件的结果
                    txt_Result.AppendText("\r\n" + result);
                }
                else
                {
                    txt_Result.Text = result;
                }
                if (isFinal)
                {
                    m_running = false;
                    EnableControls(true);
                }
            }));
        }
        #endregion
    }
}
