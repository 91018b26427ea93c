/*
 * Firmware update over the console link. The user picks a .bin file and, when UpdateConfig.xml
 * allows it (UpdateInfo.ClearEEprom), whether the EEPROM is cleared after the update. Start
 * stores the path in UpdateInfo.UpdateBinPath and the choice in UpdateInfo.WillClrEEprom and
 * queues UpdateVersion, or ReUpdateVersion when UpdateInfo.IsRetry is set (MainFrame sets it and
 * opens this window after a failed update; after a new start of the program, which then has not read
 * UpdateConfig.xml, a retry reads it first). The worker reports on its own thread: every step comes
 * through DoProcessOvertime as a boxed UpdateInfo.UpdateStep and is added to the log, the percent
 * through DoReportProgress goes to the progress bar, and DoMsgProcessComplete ends the run. All
 * three are marshalled to the UI thread with Invoke.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralnovex.Battery;
using BatteryView.Utilities;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// 固件升级窗口
    /// </summary>
    public partial class Update_Window : Form
    {
        /// <summary>
        /// Used only to stop the main frame's scan before an update; it is checked for null, so a
        /// window built without a main frame can still update but leaves any running scan alone.
        /// </summary>
        private MainFrame m_mf;                 //主窗口
        /// <summary>
        /// The connection whose ConnectState decides whether an update may start, and the one
        /// passed into each queued update request.
        /// </summary>
        private BatManageSystem m_bms;          //电池组单元
        /// <summary>
        /// Takes the update request; when SendMessage returns false the click is treated as busy
        /// and the window itself is left unchanged.
        /// </summary>
        private MsgBackgroundWorker m_bkgWorker;//信息队列消费者
        /// <summary>
        /// Optional; when not null, each log line is also written to it, framed by line breaks.
        /// </summary>
        private StringOutput_Window m_ow;       //信息窗口
        /// <summary>
        /// Holds the complete, progress and step (overtime) callbacks; each request is made from it
        /// with CreateMessage.
        /// </summary>
        private RalnovexMessage m_msg;
        /// <summary>
        /// true from queuing an update until it completes or reports a step that ends it.
        /// </summary>
        private bool m_updating = false;

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="mf">主窗体</param>
        /// <param name="bms">电池组单元</param>
        /// <param name="bkgWorker">后台工作队列</param>
        /// <param name="ow">输出窗口</param>
        public Update_Window(MainFrame mf, BatManageSystem bms, MsgBackgroundWorker bkgWorker, StringOutput_Window ow)
        {
            InitializeComponent();
            m_mf = mf;
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_ow = ow;
            // The callbacks are bound once here; btn_Update_Click passes its own flag, connection
            // and caption to CreateMessage for each run, so a retry reuses the same callbacks.
            m_msg = new RalnovexMessage(MsgFlag.UpdateVersion, m_bms, MultiLanguages.GetItemName("option_update"),
                DoUpdateComplete, null, DoReportProgress, DoUpdateStep);

            // 是否清除EEPROM由UpdateConfig.xml的ClearEEprom决定
            chk_ClearEEprom.Checked = UpdateInfo.ClearEEprom;
            // Enabled follows the same setting, so when the config forbids clearing, the box is
            // both unchecked and locked; EnableControls keeps that lock when it re-enables the
            // controls.
            chk_ClearEEprom.Enabled = UpdateInfo.ClearEEprom;
            // A path stored by an earlier start is shown again, so a retry after a failure can
            // reuse the same file.
            if (!string.IsNullOrEmpty(UpdateInfo.UpdateBinPath))
            {
                txt_BinPath.Text = UpdateInfo.UpdateBinPath;
            }
            // Sets every caption, including the start or retry text of the update button.
            UpdateUILanguage();
        }

        #region 界面语言
        /// <summary>
        /// 更新界面语言
        /// </summary>
        public void UpdateUILanguage()
        {
            Text = MultiLanguages.GetItemName("option_update");
            lbl_BinFile.Text = MultiLanguages.GetItemName("update_bin_file");
            btn_Browse.Text = MultiLanguages.GetItemName("browse");
            chk_ClearEEprom.Text = MultiLanguages.GetItemName("update_clear_eeprom");
            lbl_Progress.Text = MultiLanguages.GetItemName("progress");
            btn_Close.Text = MultiLanguages.GetItemName("close");
            SetUpdateButtonName();
        }

        /// <summary>
        /// 根据是否为再次升级设置升级按钮名称
        /// </summary>
        public void SetUpdateButtonName()
        {
            // This caption is also what btn_Update_Click passes into the request and writes as the
            // first log entry; DoUpdateComplete calls this again after clearing IsRetry, turning a
            // retry button back into a start button.
            btn_Update.Text = MultiLanguages.GetItemName(UpdateInfo.IsRetry ? "update_retry" : "update_start");
        }
        #endregion

        #region 选择文件与开始升级
        private void btn_Browse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = MultiLanguages.GetItemName("update_select_file");
                ofd.Filter = "bin (*.bin)|*.bin|* (*.*)|*.*";
                // Opens in the folder of the current path only when that folder still exists; for
                // a bare file name Path.GetDirectoryName gives an empty string, which
                // Directory.Exists rejects.
                if (!string.IsNullOrEmpty(txt_BinPath.Text) && Directory.Exists(Path.GetDirectoryName(txt_BinPath.Text)))
                {
                    ofd.InitialDirectory = Path.GetDirectoryName(txt_BinPath.Text);
                }
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    // Cancelling the dialog keeps the previous path.
                    txt_BinPath.Text = ofd.FileName;
                }
            }
        }

        private void btn_Update_Click(object sender, EventArgs e)
        {
            // Read once, so the connection check, the config reload and the queued flag all agree
            // on the same mode for this click.
            bool isRetry = UpdateInfo.IsRetry;
            // 再次升级时设备处于升级失败状态
            if (m_bms.ConnectState != ConnectState.ConsoleConnected
                && !(isRetry && m_bms.ConnectState == ConnectState.LastUpdataError))
            {
                // Reached unless the device is console-connected, or this is a retry and the
                // device is in the failed-update state; for example LastUpdataError passes for a
                // retry but not for a first start.
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Blanks around the path are removed before the checks, and this trimmed form is what
            // gets stored in UpdateInfo.UpdateBinPath.
            string path = txt_BinPath.Text.Trim();
            if (string.IsNullOrEmpty(path))
            {
                MessageBox.Show(MultiLanguages.GetItemName("update_no_file"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!File.Exists(path))
            {
                // The missing path is shown on its own line under the message.
                MessageBox.Show(MultiLanguages.GetItemName("not_exist") + "\r\n" + path, MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // 程序重启后的再次升级：连接停在引导程序，没有经过初始化，升级配置还没有读入
            if (isRetry && UpdateInfo.DevBoardBinInfoList.Count == 0)
            {
                // An empty DevBoardBinInfoList is taken as the sign that UpdateConfig.xml has not
                // been read; it is read from the program's start path before the update settings
                // below are written.
                UpdateInfo.InitializeUpdateFlags(MainFrame.Startpath + "UpdateConfig.xml");
            }

            UpdateInfo.UpdateBinPath = path;
            // A box locked by the config never asks for clearing, even if it is checked.
            UpdateInfo.WillClrEEprom = chk_ClearEEprom.Enabled && chk_ClearEEprom.Checked;
            // Emptied so that a Fail step shows only error text from this run, since GetStepText
            // appends it only when it is not empty.
            UpdateInfo.UpdateErrorInfo = string.Empty;

            MsgFlag updateFlag = isRetry ? MsgFlag.ReUpdateVersion : MsgFlag.UpdateVersion;
            // On refusal the method returns before stopping the scan or locking the window, so
            // only the UpdateInfo values set above have changed.
            if (!m_bkgWorker.SendMessage(m_msg.CreateMessage(updateFlag, m_bms, btn_Update.Text), false))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // 升级前后台停止扫描，主窗口的扫描按钮随之复位
            if (m_bms.ScanEnable && m_mf != null)
            {
                // Runs only after the request was accepted, so a refused request leaves scanning
                // as it was.
                m_mf.StopScan();
            }
            // From here the user cannot close the window, and the inputs stay locked until a
            // completion or an ending step arrives.
            m_updating = true;
            EnableControls(false);
            // Log and progress start over for each run.
            lst_Log.Items.Clear();
            progressBar1.Value = 0;
            lbl_Percent.Text = "0%";
            // The first entry names the action and only the file name, not its folder.
            AddLog(btn_Update.Text + ": " + Path.GetFileName(path));
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing, so during an update this shows the busy message instead of
            // closing.
            Close();
        }

        private void EnableControls(bool enable)
        {
            btn_Browse.Enabled = enable;
            btn_Update.Enabled = enable;
            // The clear-EEPROM box is re-enabled only when UpdateConfig.xml allows it.
            chk_ClearEEprom.Enabled = enable && UpdateInfo.ClearEEprom;
        }

        /// <summary>
        /// 升级过程中不能关闭窗口
        /// </summary>
        private void Update_Window_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is blocked; closes for other reasons, such as the
            // application exiting, go through even during an update.
            if (m_updating && e.CloseReason == CloseReason.UserClosing)
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
        }
        #endregion

        #region 日志
        /// <summary>
        /// 增加一条升级日志，并显示为当前步骤
        /// </summary>
        private void AddLog(string text)
        {
            // The list entry carries a time stamp; the step label and the output window get the
            // bare text.
            string line = DateTime.Now.ToString("HH:mm:ss") + "  " + text;
            lst_Log.Items.Add(line);
            // Scrolls so the newest entry is visible.
            lst_Log.TopIndex = lst_Log.Items.Count - 1;
            lbl_Step.Text = text;
            if (m_ow != null)
            {
                m_ow.SetText("\r\n" + text + "\r\n");
            }
        }

        /// <summary>
        /// 升级步骤对应的文字
        /// </summary>
        private string GetStepText(UpdateInfo.UpdateStep step)
        {
            switch (step)
            {
                case UpdateInfo.UpdateStep.BeforeStart:
                    return MultiLanguages.GetItemName("log_beforestart");
                case UpdateInfo.UpdateStep.BinSelected:
                    return MultiLanguages.GetItemName("log_binselected");
                case UpdateInfo.UpdateStep.Start:
                    return MultiLanguages.GetItemName("log_updatestart");
                case UpdateInfo.UpdateStep.ReSend:
                    return MultiLanguages.GetItemName("log_resend");
                case UpdateInfo.UpdateStep.Fail:
                    // The error text is appended only when the worker has set it; btn_Update_Click
                    // emptied it at the start of this run.
                    if (!string.IsNullOrEmpty(UpdateInfo.UpdateErrorInfo))
                        return MultiLanguages.GetItemName("log_updatefail") + " " + UpdateInfo.UpdateErrorInfo;
                    return MultiLanguages.GetItemName("log_updatefail");
                case UpdateInfo.UpdateStep.BinFinished:
                    return MultiLanguages.GetItemName("log_binfinished");
                case UpdateInfo.UpdateStep.ErrorRetry:
                    return MultiLanguages.GetItemName("log_errorretry");
                case UpdateInfo.UpdateStep.BacktoSystem:
                    return MultiLanguages.GetItemName("log_backtosystem");
                case UpdateInfo.UpdateStep.EEPRClr:
                    return MultiLanguages.GetItemName("log_eeprclr");
                case UpdateInfo.UpdateStep.CtrlMOSONOK:
                    return MultiLanguages.GetItemName("log_ctrlmosonok");
                case UpdateInfo.UpdateStep.CtrlMOSONFAIL:
                    return MultiLanguages.GetItemName("log_ctrlmosonfail");
                case UpdateInfo.UpdateStep.WriteBarCode:
                    return MultiLanguages.GetItemName("log_writebarcode");
                case UpdateInfo.UpdateStep.WriteNoBarCode:
                    return MultiLanguages.GetItemName("log_writenobarcode");
                case UpdateInfo.UpdateStep.WriteCoul:
                    // When PreDevCoul is -1 only the plain text is shown; any other value, for
                    // example 50, is appended as " 50 Ah".
                    if (UpdateInfo.PreDevCoul != -1)
                        return MultiLanguages.GetItemName("log_writecoul") + " " + UpdateInfo.PreDevCoul.ToString() + " Ah";
                    return MultiLanguages.GetItemName("log_writecoul");
                case UpdateInfo.UpdateStep.FailWriteCoul:
                    return MultiLanguages.GetItemName("log_failwritecoul");
                case UpdateInfo.UpdateStep.CancelWriteCoul:
                    return MultiLanguages.GetItemName("log_cancelwritecoul");
                case UpdateInfo.UpdateStep.Complete:
                    return MultiLanguages.GetItemName("log_updatecomplete");
                default:
                    // A step with no case here is logged under its enum name, so it still shows
                    // up.
                    return step.ToString();
            }
        }
        #endregion

        #region 后台线程回调
        /// <summary>
        /// Runs action on the window's UI thread; does nothing once the window is gone.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            // Callbacks can arrive after the window has closed or before it has a handle, where
            // Invoke would throw, so the update is dropped instead.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Invoke blocks the worker thread until the UI has applied the change, so reports
                // are shown in the order they were sent.
                Invoke(new MethodInvoker(action));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// 升级步骤报告：msgArg为UpdateInfo.UpdateStep
        /// </summary>
        private void DoUpdateStep(object msgArg, RalnovexMessage msg)
        {
            // Any argument that is not a boxed step is ignored.
            if (!(msgArg is UpdateInfo.UpdateStep))
            {
                return;
            }
            // Unboxed here on the worker thread, so the lambda captures a plain value.
            UpdateInfo.UpdateStep step = (UpdateInfo.UpdateStep)msgArg;
            RunOnUiThread(() =>
            {
                AddLog(GetStepText(step));
                // Fail, ErrorRetry and BacktoSystem end the run: the worker returns without a
                // completion after them
                if (step == UpdateInfo.UpdateStep.Fail
                    || step == UpdateInfo.UpdateStep.ErrorRetry
                    || step == UpdateInfo.UpdateStep.BacktoSystem)
                {
                    m_updating = false;
                    EnableControls(true);
                }
            });
        }

        /// <summary>
        /// 升级进度报告（百分比）
        /// </summary>
        private void DoReportProgress(RalnovexMessage msg, int progress)
        {
            // Clamped because ProgressBar.Value throws outside Minimum..Maximum (0..100 here): 120
            // is shown as 100% and -5 as 0%.
            int value = Math.Max(0, Math.Min(100, progress));
            RunOnUiThread(() =>
            {
                progressBar1.Value = value;
                lbl_Percent.Text = value.ToString() + "%";
            });
        }

        /// <summary>
        /// 升级完成处理
        /// </summary>
        private void DoUpdateComplete(RalnovexMessage msg)
        {
            // 升级成功后不再是再次升级
            UpdateInfo.IsRetry = false;
            // IsRetry was cleared above, before this runs, so SetUpdateButtonName below shows the
            // start caption.
            RunOnUiThread(() =>
            {
                // Completion releases the close lock and unlocks the inputs just as an ending step
                // does; the progress bar keeps its last value.
                m_updating = false;
                EnableControls(true);
                SetUpdateButtonName();
            });
        }
        #endregion
    }
}
