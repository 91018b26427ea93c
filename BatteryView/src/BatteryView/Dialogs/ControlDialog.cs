/*
 * The control pane (equipment test). The test items are read from the SetItem.xml file MainFrame
 * picks (TestItem/SubTestItem entries, read by Equipment_Methods.DataSerializer) and listed. Start
 * puts a copy of the selected item into BatManageSystem.TestItem (the worker removes each
 * sub-item as it passes) and queues EquipmentTest. The worker runs the sub-items on its thread: it
 * asks the user through MessageBoxShow (marshalled here with Invoke), judges every answer through
 * the static SubTestItem.GetResultHandle (set here to GetResult plus a line in the result list),
 * and reports the state through DoReportProgress: 0 = sub-item started, 1 = waiting for the user,
 * 2 = finished. The item's pass/fail is TestItem.Result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
using EquipmentTest.Utilities;
using Equipment_Methods;

namespace BatteryView.Dialogs.CtrlPane
{
    /// <summary>
    /// 控制面板（设备测试）对话框
    /// </summary>
    public partial class ControlDialog : Form
    {
        private const int result_col = 3; //结果列

        private BatManageSystem m_bms;          //电池组单元
        private MsgBackgroundWorker m_bkgWorker;//信息队列消费者
        private MainFrame m_mf;                 //主窗口
        private StringOutput_Window m_ow;       //信息窗口
        private string m_xmlPath;               //测试项文件
        /// <summary>
        /// Test items read from m_xmlPath, in list order; each run uses a copy.
        /// </summary>
        private List<TestItem> m_testItems = new List<TestItem>();
        /// <summary>
        /// Holds the complete and progress callbacks; each request is made from it with CreateMessage.
        /// </summary>
        private RalnovexMessage m_msg;
        /// <summary>
        /// List row of the running item, -1 when nothing runs.
        /// </summary>
        private int m_runningIndex = -1;

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="bms">电池组单元</param>
        /// <param name="xmlPath">测试项文件</param>
        /// <param name="bkgWorker">后台工作队列</param>
        /// <param name="mf">主窗体</param>
        /// <param name="ow">输出窗口</param>
        public ControlDialog(BatManageSystem bms, string xmlPath, MsgBackgroundWorker bkgWorker, MainFrame mf, StringOutput_Window ow)
        {
            InitializeComponent();
            m_bms = bms;
            m_xmlPath = xmlPath;
            m_bkgWorker = bkgWorker;
            m_mf = mf;
            m_ow = ow;
            m_msg = new RalnovexMessage(MsgFlag.EquipmentTest, m_bms, MultiLanguages.GetItemName("control_pane"),
                DoTestComplete, null, DoReportProgress, null);

            // 后台测试时通过本对话框提示用户，并判断每一子项的结果
            m_bkgWorker.ControlDlg = this;
            SubTestItem.GetResultHandle = GetSubItemResult;

            // UpdateUILanguage runs first because it sets the status label to "ready";
            // LoadTestItems can then replace that text with a load error, and the error is not
            // overwritten.
            UpdateUILanguage();
            LoadTestItems();
        }

        /// <summary>
        /// 更新界面语言
        /// </summary>
        private void UpdateUILanguage()
        {
            Text = MultiLanguages.GetItemName("control_pane");
            col_Index.Text = MultiLanguages.GetItemName("index");
            col_Name.Text = MultiLanguages.GetItemName("test_item");
            col_Description.Text = MultiLanguages.GetItemName("description");
            col_Result.Text = MultiLanguages.GetItemName("result");
            lbl_SubResult.Text = MultiLanguages.GetItemName("result");
            btn_Start.Text = MultiLanguages.GetItemName("control_start");
            btn_Close.Text = MultiLanguages.GetItemName("close");
            lbl_Status.Text = MultiLanguages.GetItemName("ready");
        }

        #region 读取测试项
        /// <summary>
        /// 从测试项文件读取测试项并列出
        /// </summary>
        private void LoadTestItems()
        {
            // Both lists are cleared together so that list row i always matches m_testItems[i],
            // which btn_Start_Click and ShowItemResult rely on.
            m_testItems.Clear();
            lv_TestItems.Items.Clear();
            // A missing or empty path leaves both lists empty and disables Start, so no test can
            // be queued.
            if (string.IsNullOrEmpty(m_xmlPath) || !File.Exists(m_xmlPath))
            {
                ShowStatus(MultiLanguages.GetItemName("not_exist") + " " + m_xmlPath, Color.Red);
                btn_Start.Enabled = false;
                return;
            }
            try
            {
                DataSerializer ds = new DataSerializer();
                // The serializer fills m_testItems in place, in file order.
                ds.LoadXmlFileInTestItem(m_testItems, m_xmlPath);
            }
            catch (Exception ex)
            {
                // Clearing discards any items the serializer had already added before it threw, so
                // no rows are built from a partly read file.
                m_testItems.Clear();
                ShowStatus(MultiLanguages.GetItemName("control_load_fail"), Color.Red);
                if (m_ow != null)
                {
                    m_ow.SetText("\r\n" + MultiLanguages.GetItemName("control_load_fail") + " " + m_xmlPath + "\r\n" + ex.Message + "\r\n");
                }
                btn_Start.Enabled = false;
                return;
            }

            for (int i = 0; i < m_testItems.Count; i++)
            {
                TestItem ti = m_testItems[i];
                // The first column is a 1-based row number, e.g. the item at index 0 shows "1".
                ListViewItem lvi = new ListViewItem((i + 1).ToString());
                lvi.SubItems.Add(ti.TestItemName);
                lvi.SubItems.Add(ti.Description);
                // The result cell starts empty; DoTestComplete treats an empty cell as "no result
                // shown yet".
                lvi.SubItems.Add(string.Empty);
                lv_TestItems.Items.Add(lvi);
            }
            if (lv_TestItems.Items.Count > 0)
            {
                // Preselecting the first row lets Start work without the user clicking a row.
                lv_TestItems.Items[0].Selected = true;
            }
            btn_Start.Enabled = m_testItems.Count > 0;
        }
        #endregion

        #region 开始测试
        private void btn_Start_Click(object sender, EventArgs e)
        {
            // The checks run in order: connection, selection, empty item, then queue acceptance.
            // The dialog switches to the running state only when every check passes.
            if (m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (lv_TestItems.SelectedIndices.Count == 0)
            {
                MessageBox.Show(MultiLanguages.GetItemName("control_select_item"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Takes the first selected row; that index also indexes m_testItems because both were
            // filled in the same order.
            int index = lv_TestItems.SelectedIndices[0];
            TestItem item = m_testItems[index];
            // 后台取第一个子项，空测试项不能发送
            if (item.Count == 0)
            {
                lv_TestItems.Items[index].SubItems[result_col].Text = MultiLanguages.GetItemName("fail");
                return;
            }
            // 后台执行时逐个移除子项，所以发送副本
            m_bms.TestItem = item.Copy();
            // A false return means the worker refused the request; the dialog stays idle and
            // nothing else changes.
            if (!m_bkgWorker.SendMessage(m_msg.CreateMessage(MsgFlag.EquipmentTest, m_bms, item.TestItemName), false))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Set only after the worker accepts the request. It blocks user closing and tells
            // ShowItemResult and DoTestComplete which row to update.
            m_runningIndex = index;
            // Clearing the previous result and colour makes DoTestComplete's empty-cell check
            // apply to this run.
            lv_TestItems.Items[index].SubItems[result_col].Text = string.Empty;
            lv_TestItems.Items[index].ForeColor = SystemColors.WindowText;
            // Disabling the list stops the selection from changing during a run, and the progress
            // bar shows.
            EnableControls(false);
            ShowStatus(item.TestItemName + ": " + MultiLanguages.GetItemName("control_running"), SystemColors.ControlText);
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 测试过程中不能关闭对话框（后台仍会通过本对话框提示用户）
        /// </summary>
        private void ControlDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user closes are blocked; closes for other reasons, such as an application exit,
            // proceed even while a test runs.
            if (m_runningIndex >= 0 && e.CloseReason == CloseReason.UserClosing)
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
        }

        private void EnableControls(bool enable)
        {
            btn_Start.Enabled = enable;
            lv_TestItems.Enabled = enable;
            // The progress bar is visible exactly while Start and the list are disabled.
            progressBar1.Visible = !enable;
        }

        private void ShowStatus(string text, Color color)
        {
            lbl_Status.ForeColor = color;
            lbl_Status.Text = text;
        }

        private void AddSubResult(string text)
        {
            lst_SubResult.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + text);
            // Scrolls so the newest line stays visible.
            lst_SubResult.TopIndex = lst_SubResult.Items.Count - 1;
        }

        /// <summary>
        /// 在列表中显示测试项结果
        /// </summary>
        private void ShowItemResult(bool result)
        {
            // Ignores the call when nothing is running or the row is out of range.
            if (m_runningIndex < 0 || m_runningIndex >= lv_TestItems.Items.Count)
            {
                return;
            }
            ListViewItem lvi = lv_TestItems.Items[m_runningIndex];
            lvi.SubItems[result_col].Text = MultiLanguages.GetItemName(result ? "pass" : "fail");
            lvi.ForeColor = result ? Color.Green : Color.Red;
            // Column 1 holds the item name, so the text reads e.g. "name: pass".
            string text = lvi.SubItems[1].Text + ": " + MultiLanguages.GetItemName(result ? "pass" : "fail");
            ShowStatus(MultiLanguages.GetItemName("control_finished") + " " + text, result ? Color.Green : Color.Red);
            if (m_ow != null)
            {
                m_ow.SetText("\r\n" + text + "\r\n");
            }
        }
        #endregion

        #region 后台线程调用
        /// <summary>
        /// Runs action on the dialog's UI thread; does nothing once the dialog is gone.
        /// </summary>
        private void RunOnUiThread(Action action)
        {
            // After the dialog is closed or before its handle exists, the action is dropped
            // silently, so late callbacks from the worker do nothing.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Invoke blocks the worker thread until the action has finished on the UI thread,
                // which keeps the worker's updates in order.
                Invoke(new MethodInvoker(action));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// 后台线程调用的提示框，在对话框的界面线程中显示并返回用户的选择
        /// </summary>
        /// <param name="text">提示内容</param>
        /// <param name="buttons">按钮</param>
        /// <returns>用户的选择</returns>
        public DialogResult MessageBoxShow(string text, MessageBoxButtons buttons)
        {
            string caption = MultiLanguages.GetItemName("control_pane");
            // Without a live dialog the prompt is still shown, unowned and on the calling thread,
            // so the worker still gets an answer.
            if (IsDisposed || !IsHandleCreated)
            {
                return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Information);
            }
            if (InvokeRequired)
            {
                // The worker thread waits here until the user answers; Invoke returns the
                // DialogResult boxed as object.
                return (DialogResult)Invoke(new Func<DialogResult>(() =>
                    MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Information)));
            }
            return MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 子项结果判断（SubTestItem.GetResultHandle），并显示每一子项的结果
        /// </summary>
        private bool GetSubItemResult(PassType passtype, string buffer, object arg, ref TestItem item)
        {
            // The sub-item is taken before the call because item is passed by ref and can be
            // reassigned inside GetResult; the logged command is then that of the sub-item being
            // judged.
            SubTestItem sti = item.SubTestItem;
            // Calc类型按测试项名称和设备名称判断
            SubTestItem.PareItemName = item.TestItemName;
            SubTestItem.strDeviceName = BatManageUnit.DevName ?? string.Empty;
            bool bResult;
            try
            {
                // A null buffer is passed on as an empty string.
                bResult = SubTestItem.GetResult(passtype, buffer ?? string.Empty, arg, ref item);
            }
            catch
            {
                // Any exception from the judgement counts as fail instead of propagating to the
                // worker.
                bResult = false;
            }
            string command = sti != null ? sti.StrCommand : string.Empty;
            string text = item.TestItemName + " / " + command + ": " + MultiLanguages.GetItemName(bResult ? "pass" : "fail");
            // The result line is added on the UI thread, and the worker waits for it before
            // continuing.
            RunOnUiThread(() => { AddSubResult(text); });
            return bResult;
        }

        /// <summary>
        /// 测试状态：0 子项开始，1 等待用户确认，2 测试结束
        /// </summary>
        private void DoReportProgress(RalnovexMessage msg, int progress)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            // The item is read on the worker thread, and the UI lambda uses that reference.
            TestItem item = bms.TestItem;
            RunOnUiThread(() =>
            {
                // Progress values other than 0, 1 and 2 are ignored.
                switch (progress)
                {
                    case 0:
                        // Case 0 shows the item name followed by the current sub-item's command,
                        // e.g. "Item cmd: running".
                        string command = (item != null && item.SubTestItem != null) ? item.SubTestItem.StrCommand : string.Empty;
                        ShowStatus(item.TestItemName + " " + command + ": " + MultiLanguages.GetItemName("control_running"), SystemColors.ControlText);
                        break;
                    case 1:
                        ShowStatus(item.TestItemName + ": " + MultiLanguages.GetItemName("control_waiting"), SystemColors.ControlText);
                        break;
                    case 2:
                        // The pass/fail result is shown as soon as the worker reports 2;
                        // DoTestComplete then finds the cell filled and does not show it again.
                        ShowItemResult(item.Result);
                        break;
                }
            });
        }

        /// <summary>
        /// 测试完成处理
        /// </summary>
        private void DoTestComplete(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            RunOnUiThread(() =>
            {
                // The result is shown here only if no progress 2 filled the cell, which avoids
                // writing it twice to the output window.
                if (m_runningIndex >= 0 && m_runningIndex < lv_TestItems.Items.Count
                    && string.IsNullOrEmpty(lv_TestItems.Items[m_runningIndex].SubItems[result_col].Text))
                {
                    ShowItemResult(bms.TestItem.Result);
                }
                // Always resets the running row and re-enables the controls, whether or not a
                // result was shown, so the dialog can close or start another item.
                m_runningIndex = -1;
                EnableControls(true);
            });
        }
        #endregion
    }
}
