/*
 * Sets the baud rate of the device's RS485 port. MainFrame builds the window once and calls
 * ResetConfigrateWindow from Options > Baud set; the window is hidden, not closed, so it can be
 * shown again. The chosen rate goes into BatManageSystem.Rs485Rate and a ConfigRS485Rate message
 * is queued on the shared worker. The worker answers on its own thread: DoOutput carries the
 * result text (also written to the string output window) and DoMsgProcessComplete lets the window
 * show BatManageSystem.Rs485SetPass and enable its buttons again; both go through Invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ralnovex.Battery;
using BatteryView.Utilities;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// RS485 波特率配置窗口
    /// </summary>
    public partial class ConfigCommRate_Window : Form
    {
        /// <summary>
        /// 可选的RS485波特率
        /// </summary>
        private static readonly string[] RateList = new string[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
        private const string DefaultRate = "9600";

        private BatManageSystem m_bms;          //电池组单元
        private MsgBackgroundWorker m_bkgWorker;//信息队列消费者
        private StringOutput_Window m_ow;       //信息窗口
        /// <summary>
        /// Holds the complete and output callbacks; each request is made from it with CreateMessage.
        /// </summary>
        private RalnovexMessage m_msg;
        /// <summary>
        /// true from queuing the request until its completion arrives.
        /// </summary>
        private bool m_setting = false;
        /// <summary>
        /// Result of the last request: null before any, else BatManageSystem.Rs485SetPass.
        /// </summary>
        private bool? m_result = null;

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="bms">电池组单元</param>
        /// <param name="bkgWorker">后台工作队列</param>
        /// <param name="ow">输出窗口</param>
        public ConfigCommRate_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, StringOutput_Window ow)
        {
            InitializeComponent();
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_ow = ow;
            cmb_Rate.Items.AddRange(RateList);
            m_msg = new RalnovexMessage(MsgFlag.ConfigRS485Rate, m_bms, MultiLanguages.GetItemName("option_baud_set"),
                DoRateSetComplete, DoOutput, null, null);
            UpdateUILanguage(MultiLanguages.Language);
            ResetControls();
        }

        #region 界面语言
        /// <summary>
        /// 更新界面语言
        /// </summary>
        /// <param name="language">语言</param>
        public void UpdateUILanguage(Language language)
        {
            Text = MultiLanguages.GetItemName(language, "option_baud_set");
            lbl_Rate.Text = MultiLanguages.GetItemName(language, "rs485_baud_rate");
            btn_Set.Text = MultiLanguages.GetItemName(language, "set").Trim();
            btn_Close.Text = MultiLanguages.GetItemName(language, "close");
            ShowStatus(language);
        }
        #endregion

        #region 显示窗口
        /// <summary>
        /// 复位并显示窗口
        /// </summary>
        public void ResetConfigrateWindow()
        {
            if (!m_setting)
            {
                ResetControls();
            }
            if (!Visible)
            {
                Show();
            }
            else
            {
                Activate();
            }
        }

        /// <summary>
        /// Selects the last rate set (9600 when none), clears the result and enables the buttons.
        /// </summary>
        private void ResetControls()
        {
            string rate = string.IsNullOrEmpty(m_bms.Rs485Rate) ? DefaultRate : m_bms.Rs485Rate;
            int idx = cmb_Rate.Items.IndexOf(rate);
            cmb_Rate.SelectedIndex = idx >= 0 ? idx : cmb_Rate.Items.IndexOf(DefaultRate);
            m_result = null;
            ShowStatus(MultiLanguages.Language);
            EnableControls(true);
        }

        /// <summary>
        /// Shows the request state in the status label: ready, setting, or the last result.
        /// </summary>
        private void ShowStatus(Language language)
        {
            if (m_setting)
            {
                lbl_Status.ForeColor = SystemColors.ControlText;
                lbl_Status.Text = MultiLanguages.GetItemName(language, "rs485_setting");
            }
            else if (m_result == null)
            {
                lbl_Status.ForeColor = SystemColors.ControlText;
                lbl_Status.Text = MultiLanguages.GetItemName(language, "ready");
            }
            else if (m_result == true)
            {
                lbl_Status.ForeColor = Color.Green;
                lbl_Status.Text = MultiLanguages.GetItemName(language, "RS485setPass") + m_bms.Rs485Rate;
            }
            else
            {
                lbl_Status.ForeColor = Color.Red;
                lbl_Status.Text = MultiLanguages.GetItemName(language, "RS485setFail");
            }
        }

        private void EnableControls(bool enable)
        {
            cmb_Rate.Enabled = enable;
            btn_Set.Enabled = enable;
        }
        #endregion

        #region 设置波特率
        private void btn_Set_Click(object sender, EventArgs e)
        {
            if (m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (cmb_Rate.SelectedItem == null)
            {
                MessageBox.Show(MultiLanguages.GetItemName("invalid_input"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            m_bms.Rs485Rate = cmb_Rate.SelectedItem.ToString();
            m_bms.Rs485SetPass = false;
            if (!m_bkgWorker.SendMessage(m_msg.CreateMessage(MsgFlag.ConfigRS485Rate, m_bms, MultiLanguages.GetItemName("option_baud_set")), false))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            m_setting = true;
            EnableControls(false);
            ShowStatus(MultiLanguages.Language);
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// The window is built once by MainFrame, so a user close only hides it.
        /// </summary>
        private void ConfigCommRate_Window_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
        #endregion

        #region 后台线程回调
        /// <summary>
        /// Runs action on the window's UI thread; does nothing once the window is gone.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(action));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// 线程完成处理
        /// </summary>
        private void DoRateSetComplete(RalnovexMessage msg)
        {
            RunOnUiThread(() =>
            {
                BatManageSystem bms = msg.MsgArg as BatManageSystem;
                m_setting = false;
                m_result = bms.Rs485SetPass;
                EnableControls(true);
                ShowStatus(MultiLanguages.Language);
            });
        }

        /// <summary>
        /// 输出处理：结果文字写入信息窗口
        /// </summary>
        private void DoOutput(RalnovexMessage msg, string text)
        {
            if (m_ow != null)
            {
                m_ow.SetText("\r\n" + text + "\r\n");
            }
        }
        #endregion
    }
}
