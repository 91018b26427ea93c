/*
 * Lets the user fetch cycle, event and other history records from the connected battery management
 * unit, watch them fill a grid with progress, and save them. Button handlers check the connection,
 * ask for a file path where needed, store paths and flags in the static HistoryGetInfo, and post a
 * RalnovexMessage to the shared MsgBackgroundWorker. The worker answers through the complete,
 * output and progress callbacks, which use Invoke to reach the UI thread. There they append the
 * batch in HistoryGetInfo.ListArrHistoryData to m_dtHistoryData, re-enable controls and, once
 * HistoryGetInfo.AllFinished is set outside detail mode, queue a SaveHisData message. GetNote
 * records the last step in m_step, so UpdateUILanguage can show the same status again in the new
 * language.
 */
using System;
using System.Windows.Forms;
using Ralnovex.Battery;
using BatteryView.Utilities;
using static BatteryView.Utilities.AppLogUtilites;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using WeifenLuo.WinFormsUI.Docking;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EquipmentTest.Utilities;
using System.Resources;
using Equipment_Methods;

namespace BatteryView.ChildWindow
{
    public class SingleHistoryData_Window : DockContent
    {
        /// <summary>
        /// Each step maps to a status line through GetNote. ItemGetting, ItemGotten and ItemBusy
        /// have no case there, so passing one of them gives an empty note.
        /// </summary>
        public enum HistoryDataGetStep
        {
            Ready = 0,
            Getting = 1,
            Gotten = 2,
            StartSave = 3,
            Saved = 4,
            Busy = 5,

            ItemGetting = 6,
            ItemGotten = 7,
            ItemBusy = 8,
            /// <summary>
            /// 正在获取用户自定义数据.
            /// </summary>
            UserDataGetting = 9,
            /// <summary>
            /// 取消获取用户自定义数据
            /// </summary>
            UserDataCancel = 10,
            /// <summary>
            /// 获取用户自定义数据出错
            /// </summary>
            UserDataError = 11,
            /// <summary>
            /// 已获取自定义数据
            /// </summary>
            UserDataGotten = 12,
        }

        private System.Resources.ResourceManager rm;

        /// <summary>
        /// Made in code rather than by the designer, so it shows on the tool strip only once it is
        /// wrapped in a ToolStripControlHost, as InitializeToolStrip does. It is enabled and
        /// disabled together with the other fetch controls.
        /// </summary>
        private CheckBox chk_get_detail = new CheckBox();
        private CheckBox chk_script_data = new CheckBox();
        /// <summary>
        /// Start record index. Its value is cast to int into HistoryGetInfo.StartIndex only when
        /// the worker accepts a fetch, so the maximum stays at int.MaxValue to keep that cast in
        /// range.
        /// </summary>
        private NumericUpDown numUpdw = new NumericUpDown();
        /// <summary>
        /// The grid's data source. Its columns are built on the first batch. Each new fetch clears
        /// the rows but keeps the columns. The automatic save passes this same instance, while the
        /// Save button passes a copy.
        /// </summary>
        private DataTable m_dtHistoryData = new DataTable();
        private DataTable m_dtHistoryCellData = new DataTable();
        /// <summary>
        /// Shared with the rest of the application. A false return from SendMessage means the
        /// request was refused, and this window reports that as busy.
        /// </summary>
        private MsgBackgroundWorker m_bkgWorker;
        private DeviceList_Window m_dw;
        private StringOutput_Window m_ow;
        private MainFrame m_mf;
        private BatManageSystem m_bms;
        /// <summary>
        /// Built once with this window's complete, output, progress and timeout callbacks. Requests
        /// are derived from it with CreateMessage, and those callbacks switch on MsgFlag to tell
        /// the request kinds apart.
        /// </summary>
        private RalnovexMessage m_msg;
        /// <summary>
        /// The last step passed to GetNote. UpdateUILanguage reuses it to show the same status
        /// again in the new language.
        /// </summary>
        private HistoryDataGetStep m_step;
        /// <summary>
        /// 记载历史记录类型的序号.
        /// </summary>
        int m_hisTypeIndex = 0;
        private ToolStrip toolStrip1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox cmbHistoryDataType;
        private ToolStripButton toolStripbnGetHistoryData;
        private ToolStripButton BnHistorySave;
        private SaveFileDialog saveFileDialog1;
        private StatusStrip statusStrip1;
        private ToolStripProgressBar GetHistoryData_ProgressBar;
        private ToolStripStatusLabel GetHistoryData_NoteLabel;
        private DataGridView dataGridView1;
        private ToolStripStatusLabel tlslbl_Status;
        private ToolStripLabel toolStripLabel2;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ToolStripStatusLabel tlslbl_GettingStatus;
        private ToolStripLabel toolStripLabel3;
        private ToolStripButton tlsbtn_Get_user_defined_data;
        private ToolStripButton tlsbtn_GetDetailedData;
        private ToolStripButton tlsbn_HistoryData;
        private ToolStripButton tlsbn_EventData;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;

        /// <summary>
        /// Parameterless constructor: it sets the localized captions but leaves m_bms, m_bkgWorker
        /// and m_msg null. Any fetch or save handler therefore needs the five-argument constructor
        /// below.
        /// </summary>
        public SingleHistoryData_Window()
        {
            InitializeComponent();
            InitializeToolStrip();
            this.Text = MultiLanguages.GetItemName("history_data_window");
            this.Text = MultiLanguages.GetItemName("history_data_window");
            toolStripLabel2.Text = MultiLanguages.GetItemName("index");
            toolStripLabel1.Text = MultiLanguages.GetItemName("data_type");
            toolStripbnGetHistoryData.ToolTipText = MultiLanguages.GetItemName("history_get_tip");
            BnHistorySave.ToolTipText = MultiLanguages.GetItemName("history_save_tip");
            chk_get_detail.Text = MultiLanguages.GetItemName("history_detail");
            chk_script_data.Text = MultiLanguages.GetItemName("execute_script_save");
        }

        public SingleHistoryData_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, MainFrame mf, DeviceList_Window dw, StringOutput_Window ow)
            : this()
        {
            rm = new ResourceManager(typeof(SingleHistoryData_Window));
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_dw = dw;
            m_ow = ow;
            m_mf = mf;

            // Every fetch started from this window derives its message from this template, so all
            // replies arrive in the four Do* callbacks of this instance.
            m_msg = new RalnovexMessage(MsgFlag.None, m_bms, "for single history get", DoHistoryGetComplete, DoHistoryGetOutput, DoHistoryGetProgress, DoHistoryGetTimeout);
            InitializeCbxHistoryDataType();
        }

        /// <summary>
        /// Adds the start-index box right after toolStripLabel2 and the detail checkbox just before
        /// the get button. Both are located by item Name through IndexOfKey. Width is fixed to the
        /// combo's width, with AutoSize off so the strip does not resize it.
        /// </summary>
        private void InitializeToolStrip()
        {
            int dataIdindex = toolStrip1.Items.IndexOfKey("toolStripLabel2");
            numUpdw.AutoSize = false;
            numUpdw.Maximum = int.MaxValue;
            numUpdw.Minimum = 0;
            ToolStripControlHost numUpdwHost = new ToolStripControlHost(numUpdw);
            numUpdw.Width = cmbHistoryDataType.Width;
            numUpdwHost.Width = cmbHistoryDataType.Width;
            numUpdwHost.AutoSize = false;
            // Example: with toolStripLabel2 at index 1, the box goes in at index 2 and pushes
            // every later item along by one.
            toolStrip1.Items.Insert(dataIdindex + 1, numUpdwHost);

            // Looked up only after the first insert, because that insert shifted the get button's
            // position.
            int getHisDataindex = toolStrip1.Items.IndexOfKey("toolStripbnGetHistoryData");
            chk_get_detail.Text = MultiLanguages.GetItemName("history_detail");
            chk_get_detail.CheckedChanged += Chk_get_detail_CheckedChanged;
            ToolStripControlHost chkGetDetailHost = new ToolStripControlHost(chk_get_detail);
            toolStrip1.Items.Insert(getHisDataindex, chkGetDetailHost);
        }

        /// <summary>
        /// Fills the combo in enum order, so the combo index equals the HistoryDataType value that
        /// the fetch click casts it back to. That holds while the enum values run from 0 without
        /// gaps and each value has a case below. A value with no case adds no item and shifts every
        /// later index.
        /// </summary>
        private void InitializeCbxHistoryDataType()
        {
            cmbHistoryDataType.Items.Clear();
            Array values = Enum.GetValues(typeof(HistoryDataType));
            for (int i = 0; i < values.Length; i++)
            {
                HistoryDataType type = (HistoryDataType)i;
                switch (type)
                {
                    case HistoryDataType.Event:
                        cmbHistoryDataType.Items.Add(MultiLanguages.GetItemName("event_history"));
                        break;
                    case HistoryDataType.History:
                        cmbHistoryDataType.Items.Add(MultiLanguages.GetItemName("cycle_history"));
                        break;
                    case HistoryDataType.Misc:
                        cmbHistoryDataType.Items.Add(MultiLanguages.GetItemName("misc_history"));
                        break;
                }
            }
            // Raises SelectedIndexChanged, which also resets m_hisTypeIndex to 0.
            cmbHistoryDataType.SelectedIndex = 0;
        }

        /// <summary>
        /// Checking the box asks for a text file for detail output and stores it in
        /// HistoryGetInfo.HisDataTxtPath, where the worker writes the detail, with WillGetDetail
        /// set. Cancelling the dialog unchecks the box, which runs this handler again through the
        /// unchecked branch. It also clears WillGetScript, which only this cancel path touches here.
        /// </summary>
        private void Chk_get_detail_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkbox = (CheckBox)sender;
            if (chkbox.Checked)
            {
                DirectoryInfo dirs = new DirectoryInfo(@"C:\Log");
                // The folder is created first so that the dialog's InitialDirectory points at a
                // folder that exists.
                if (!dirs.Exists)
                {
                    dirs.Create();
                }
                saveFileDialog1.InitialDirectory = dirs.ToString();
                saveFileDialog1.Filter = "text files (*.txt)|*.txt|All files (*.*)|*.*";
                if (DialogResult.OK == saveFileDialog1.ShowDialog())
                {
                    HistoryGetInfo.HisDataTxtPath = saveFileDialog1.FileName;
                    HistoryGetInfo.WillGetDetail = true;
                }
                else
                {
                    chkbox.Checked = false;
                    HistoryGetInfo.WillGetDetail = false;
                    HistoryGetInfo.WillGetScript = false;
                }
            }
            else
            {
                HistoryGetInfo.WillGetDetail = false;
            }
        }

        /// <summary>
        /// Public reset called from outside this window. It re-enables every fetch control and
        /// zeroes the progress display. DataTable.Clear removes rows only, so the grid keeps its
        /// columns.
        /// </summary>
        public void InitialHistoryWnd()
        {
            numUpdw.Enabled = true;
            chk_get_detail.Enabled = true;
            cmbHistoryDataType.Enabled = true;
            toolStripbnGetHistoryData.Enabled = true;
            tlsbtn_Get_user_defined_data.Enabled = true;
            BnHistorySave.Enabled = true;
            GetHistoryData_ProgressBar.Value = 0;
            GetHistoryData_NoteLabel.Text = GetNote(HistoryDataGetStep.Ready);
            m_dtHistoryData.Clear();
            tlsbn_EventData.Enabled = true;
            tlsbn_HistoryData.Enabled = true;
        }

        /// <summary>
        /// Builds one string column per registered field, in list order.
        /// GetHistoryData_FillGridView later assigns row arrays by position, so that order must
        /// match the arrays. DataColumnCollection.Add throws on a duplicate column name.
        /// </summary>
        private void InitHistoryDataView()
        {
            m_dtHistoryData.Columns.Clear();
            for (int i = 0; i < HistoryGetInfo.ListRegedHisDataFieldInfo.Count; i++)
            {
                m_dtHistoryData.Columns.Add(HistoryGetInfo.ListRegedHisDataFieldInfo[i].ColName);
            }

            dataGridView1.DataSource = m_dtHistoryData;
            //Format grid view on drawing.
            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dataGridView1.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
            dataGridView1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            //去掉显示数据时不必要的第一列
            dataGridView1.RowHeadersVisible = false;
            // DoubleBuffered is protected on DataGridView, so reflection is used to turn it on for
            // this instance. This cuts flicker while rows are appended and restyled on every
            // batch.
            Type dgvType = dataGridView1.GetType();
            PropertyInfo pi = dgvType.GetProperty(
              "DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(dataGridView1, true, null);
        }

        /// <summary>
        /// Starts a manual fetch. It resets the progress display, requires a console connection,
        /// and takes the data type from the combo index. It then sends GetHistoryDataNumber as an
        /// emergency message. The start index is read and the controls are locked only if the
        /// worker accepts it; on refusal nothing changes.
        /// </summary>
        private void toolStripbnGetHistoryData_Click(object sender, EventArgs e)
        {
            GetHistoryData_ProgressBar.Value = 0;
            GetHistoryData_NoteLabel.Text = GetNote(HistoryDataGetStep.Ready);
            SetStatus(GetNote(HistoryDataGetStep.Ready));

            if (ConnectState.ConsoleConnected != m_bms.ConnectState)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            HistoryGetInfo.DataType = (HistoryDataType)cmbHistoryDataType.SelectedIndex;
            HistoryGetInfo.DtlsMode = false;
            RalnovexMessage msg = m_msg.CreateMessage(MsgFlag.GetHistoryDataNumber, m_bms, MultiLanguages.GetItemName("get_history_count"));
            if (m_bkgWorker.SendMessage(msg, true))
            {
                HistoryGetInfo.StartIndex = (int)numUpdw.Value;
                numUpdw.Enabled = false;
                chk_get_detail.Enabled = false;
                toolStripbnGetHistoryData.Enabled = false;
                cmbHistoryDataType.Enabled = false;
                BnHistorySave.Enabled = false;
                m_dtHistoryData.Clear();
                SetStatus(GetNote(HistoryDataGetStep.Getting));
            }
        }

        #region 用户自定义数据
        /// <summary>
        /// Called on the worker's thread. Invoke runs the handler on the UI thread and blocks the
        /// worker until it returns.
        /// </summary>
        private void DoHistoryGetComplete(RalnovexMessage msg)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                HistoryGetComplete(msg);
            }));
        }

        /// <summary>
        /// GetHistoryDataNumber needs no UI change. GetHistoryData and GetHistoryItem re-enable the
        /// fetch controls and set progress to 99%. It reaches 100% here only in detail mode;
        /// otherwise it does so when the save completes. The script and detailed-log requests each
        /// re-enable only their own button.
        /// </summary>
        private void HistoryGetComplete(RalnovexMessage msg)
        {
            switch (msg.MsgFlag)
            {
                case MsgFlag.GetHistoryDataNumber:
                    break;
                case MsgFlag.GetHistoryData:
                case MsgFlag.GetHistoryItem:
                    BatManageSystem bms = (BatManageSystem)msg.MsgArg;
                    tlsbn_EventData.Enabled = true;
                    tlsbn_HistoryData.Enabled = true;
                    toolStripbnGetHistoryData.Enabled = true;
                    cmbHistoryDataType.Enabled = true;

                    chk_get_detail.Enabled = true;
                    numUpdw.Enabled = true;
                    BnHistorySave.Enabled = true;
                    //显示进度条.
                    GetHistoryData_ProgressBar.Value = 99;
                    GetHistoryData_NoteLabel.Text = "99%";
                    if (HistoryGetInfo.DtlsMode)
                    {
                        GetHistoryData_ProgressBar.Value = 100;
                        GetHistoryData_NoteLabel.Text = "100%";
                    }

                    // When the device reports the start index out of range, the note label shows
                    // that instead of a percentage, and the status line keeps its previous text.
                    if (HistoryGetInfo.IsOutRange)
                        GetHistoryData_NoteLabel.Text = "Out range";
                    else
                        SetStatus(GetNote(HistoryDataGetStep.Gotten));

                    //若获取的所有数据已经获取得到，则保存历史数据.
                    if (HistoryGetInfo.AllFinished && !HistoryGetInfo.DtlsMode)
                    {
                        HistoryGetInfo.AllFinished = false;
                        RalnovexMessage msgSaveHisData = new RalnovexMessage(MsgFlag.SaveHisData, m_dtHistoryData, "save history data", DoHisDataSaveComplete, null, DoHisDataSaveProgress, null);
                        if (m_bkgWorker.SendMessage(msgSaveHisData, true))
                        {
                        }
                        else
                        {
                            SetStatus(GetNote(HistoryDataGetStep.Busy));
                        }
                    }
                    break;
                case MsgFlag.GetUserDefData:
                    tlsbtn_Get_user_defined_data.Enabled = true;
                    SetStatus(GetNote(HistoryDataGetStep.UserDataGotten));
                    GetHistoryData_ProgressBar.Value = 100;
                    GetHistoryData_NoteLabel.Text = "100%";
                    break;
                // The detailed-log request reuses the user-data "gotten" note for its status.
                case MsgFlag.GetDetailedHisData:
                    tlsbtn_GetDetailedData.Enabled = true;
                    SetStatus(GetNote(HistoryDataGetStep.UserDataGotten));
                    GetHistoryData_ProgressBar.Value = 100;
                    GetHistoryData_NoteLabel.Text = "100%";
                    break;
            }
        }

        /// <summary>
        /// Passes the worker's text straight to the shared output window.
        /// </summary>
        private void DoHistoryGetOutput(RalnovexMessage msg, string text)
        {
            m_ow.SetText(text);
        }

        /// <summary>
        /// Only GetHistoryData progress also fills the grid, so each of those reports delivers one
        /// batch of rows. Script and detailed-log progress only move the bar and the percentage
        /// label.
        /// </summary>
        private void DoHistoryGetProgress(RalnovexMessage msg, int progress)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                switch (msg.MsgFlag)
                {
                    case MsgFlag.GetHistoryData:
                        GetHistoryData_progress(progress);
                        GetHistoryData_FillGridView(msg);
                        break;
                    case MsgFlag.GetUserDefData:
                        GetHistoryData_ProgressBar.Value = progress;
                        GetHistoryData_NoteLabel.Text = progress.ToString() + "%";
                        break;
                    case MsgFlag.GetDetailedHisData:
                        GetHistoryData_ProgressBar.Value = progress;
                        GetHistoryData_NoteLabel.Text = progress.ToString() + "%";
                        break;
                }
            }));
        }

        /// <summary>
        /// 历史纪录进度条和提示. 20170612 修正 不然状态栏显示不出100%来.
        /// </summary>
        /// <param name="progress"></param>
        private void GetHistoryData_progress(int progress)
        {
            // Values below 100 are shown as they come. A value of 100 or more is held at 99%, so
            // 100% appears only after completion or after the save. Example: 57 shows 57%, and 100
            // shows 99%.
            if (progress < 100)
            {
                SetStatus(GetNote(HistoryDataGetStep.Getting));
                GetHistoryData_ProgressBar.Value = progress;
                GetHistoryData_NoteLabel.Text = progress.ToString() + "%";
            }
            else
            {
                GetHistoryData_ProgressBar.Value = 99;
                GetHistoryData_NoteLabel.Text = "99%";
            }
        }

        private void DoHistoryGetTimeout(object msgArg, RalnovexMessage msg)
        {
            this.Invoke((MethodInvoker)(() =>
            {
            }));
        }

        /// <summary>
        /// Only the two end points change the status: 0 shows the save as starting, and 100 shows
        /// it as saved and re-enables Save. Values in between are ignored.
        /// </summary>
        private void DoHisDataSaveProgress(RalnovexMessage msg, int progress)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                if (progress == 0)
                {
                    SetStatus(GetNote(HistoryDataGetStep.StartSave));
                }
                else if (progress == 100)
                {
                    SetStatus(GetNote(HistoryDataGetStep.Saved));
                    BnHistorySave.Enabled = true;
                }
            }));
        }

        /// <summary>
        /// Ends every save, whether automatic or manual. It unlocks Save and Get and shows 100%.
        /// </summary>
        private void DoHisDataSaveComplete(RalnovexMessage msg)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                BnHistorySave.Enabled = true;
                toolStripbnGetHistoryData.Enabled = true;
                GetHistoryData_ProgressBar.Value = 100;
                GetHistoryData_NoteLabel.Text = "100%";
            }));
        }

        /// <summary>
        /// Columns are built only on the first batch. Later batches and later fetches reuse the
        /// first column set, because clearing the table keeps its columns.
        /// </summary>
        private void GetHistoryData_FillGridView(RalnovexMessage msg)
        {
            if (m_dtHistoryData.Columns.Count == 0)
            {
                InitHistoryDataView();
            }
            //添加新行并显示成功消息.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            // Appends every array now in ListArrHistoryData, so that list must hold only rows not
            // yet delivered or rows repeat. Arrays fill columns by position, and an array longer
            // than the column count makes the ItemArray assignment throw.
            for (int i = 0; i < HistoryGetInfo.ListArrHistoryData.Count; i++)
            {
                DataRow dataRow = m_dtHistoryData.NewRow();
                dataRow.ItemArray = HistoryGetInfo.ListArrHistoryData[i];
                m_dtHistoryData.Rows.Add(dataRow);
                // Errors from scrolling, striping or refreshing are swallowed so that a display
                // problem does not stop rows being added.
                try
                {
                    dataGridView1.FirstDisplayedScrollingRowIndex = m_dtHistoryData.Rows.Count - 1;
                    //跳色
                    for (int j = 0; j < m_dtHistoryData.Rows.Count; j++)
                    {
                        if (j % 2 == 0)
                            dataGridView1.Rows[j].DefaultCellStyle.BackColor = System.Drawing.Color.LightYellow;
                    }
                    dataGridView1.Refresh();
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns false and tells the user when the unit is not connected by console.
        /// </summary>
        private bool CheckConnection()
        {
            if (m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"),MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the worker's SendMessage and shows a busy notice when the message is refused. The
        /// return value says whether the message was queued.
        /// </summary>
        private bool SendMessage(RalnovexMessage msg, bool bEmergency)
        {
            if (!m_bkgWorker.SendMessage(msg, bEmergency))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs only when no fetch holds the Get button disabled and there are rows to save. A copy
        /// is sent so that a later fetch clearing m_dtHistoryData cannot change the data being
        /// written. The path goes through HistoryGetInfo.HisDataXlsxPath. The file name defaults to the
        /// combo text.
        /// </summary>
        private void BnHistorySave_Click(object sender, EventArgs e)
        {
            if (toolStripbnGetHistoryData.Enabled && m_dtHistoryData.Rows.Count > 0)
            {
                BnHistorySave.Enabled = false;
                //存储当前对象并复制新地址显示数据.
                DataTable tbHisData = new DataTable();
                tbHisData = m_dtHistoryData.Copy();

                DirectoryInfo dirs = new DirectoryInfo(@"C:\Log");
                if (!dirs.Exists)
                {
                    dirs.Create();
                }
                saveFileDialog1.InitialDirectory = dirs.ToString();
                saveFileDialog1.FileName = cmbHistoryDataType.Text;
                saveFileDialog1.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                if (DialogResult.OK == saveFileDialog1.ShowDialog())
                {
                    HistoryGetInfo.HisDataXlsxPath = saveFileDialog1.FileName;
                    //发送数据并跳出提示.  
                    RalnovexMessage msgSaveHisData = new RalnovexMessage(MsgFlag.SaveHisData, tbHisData, "save history data", DoHisDataSaveComplete, null, DoHisDataSaveProgress, null);
                    if (!SendMessage(msgSaveHisData, true))
                        BnHistorySave.Enabled = true;
                }
                else
                {
                    // On cancel, or when the worker refuses the save, the button is enabled again.
                    // Otherwise it stays disabled until save progress reaches 100 or the save completes.
                    BnHistorySave.Enabled = true;
                }
            }
        }

        private void SetStatus(string text)
        {
            tlslbl_Status.Text = text;
        }

        /// <summary>
        /// Besides building the text, it records step in m_step as a side effect. Only Chinese and
        /// English are handled; any other language gives an empty string. Notes that name the data
        /// type read the combo's current text. Example: Getting in English with the combo on its
        /// cycle-history entry gives "System is acquiring " plus that entry's text plus "...".
        /// </summary>
        private string GetNote(HistoryDataGetStep step)
        {
            Language lan = MultiLanguages.Language;
            m_step = step;
            string note = string.Empty;
            switch (step)
            {
                case HistoryDataGetStep.UserDataError:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "获取用户自定义数据出错.";
                            break;
                        case Language.EN:
                            note = "Error when trying to get user defined data.";
                            break;
                    }
                    break;
                case HistoryDataGetStep.UserDataCancel:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "取消获取用户自定义数据.";
                            break;
                        case Language.EN:
                            note = "Cancel to get user defined data.";
                            break;
                    }
                    break;
                case HistoryDataGetStep.UserDataGetting:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "正在获取用户自定义数据...";
                            break;
                        case Language.EN:
                            note = "System is acquiring user defined data...";
                            break;
                    }
                    break;
                case HistoryDataGetStep.UserDataGotten:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "已获取用户自定义数据";
                            break;
                        case Language.EN:
                            note = "User defined data is acquired.";
                            break;
                    }
                    break;
                case HistoryDataGetStep.Ready:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "就绪.";
                            break;
                        case Language.EN:
                            note = "Ready.";
                            break;
                    }
                    break;
                case HistoryDataGetStep.Gotten:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = cmbHistoryDataType.Text + " 已获取完成.";
                            break;
                        case Language.EN:
                            note = cmbHistoryDataType.Text + " is acquired.";
                            break;
                    }
                    break;
                case HistoryDataGetStep.StartSave:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = cmbHistoryDataType.Text + " 正在保存...";
                            break;
                        case Language.EN:
                            note = cmbHistoryDataType.Text + " is saving...";
                            break;
                    }
                    break;
                case HistoryDataGetStep.Saved:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = cmbHistoryDataType.Text + " 已保存.";
                            break;
                        case Language.EN:
                            note = cmbHistoryDataType.Text + " is saved.";
                            break;
                    }
                    break;
                case HistoryDataGetStep.Getting:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "正在获取" + cmbHistoryDataType.Text + "...";
                            break;
                        case Language.EN:
                            note = "System is acquiring " + cmbHistoryDataType.Text + "...";
                            break;
                    }
                    break;
                case HistoryDataGetStep.Busy:
                    switch (lan)
                    {
                        case Language.CHS:
                            note = "获取" + cmbHistoryDataType.Text + "时,系统忙.";
                            break;
                        case Language.EN:
                            note = "System is busy when acquiring " + cmbHistoryDataType.Text + ".";
                            break;
                    }
                    break;
            }
            return note;
        }
        #endregion

        /// <summary>
        /// Rebuilding the combo re-reads the item names in the new language. GetNote(m_step)
        /// redraws the status line for the step last shown.
        /// </summary>
        public void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("history_data_window");
            toolStripLabel2.Text = MultiLanguages.GetItemName("index");
            toolStripLabel1.Text = MultiLanguages.GetItemName("data_type");
            toolStripbnGetHistoryData.ToolTipText = MultiLanguages.GetItemName("history_get_tip");
            tlsbtn_Get_user_defined_data.ToolTipText = MultiLanguages.GetItemName("defined_data_get_tip");
            tlsbtn_Get_user_defined_data.Text = MultiLanguages.GetItemName("execute_script_save");
            BnHistorySave.ToolTipText = MultiLanguages.GetItemName("history_save_tip");
            chk_get_detail.Text = MultiLanguages.GetItemName("history_detail");
            tlsbtn_GetDetailedData.Text = MultiLanguages.GetItemName("get_detail_history");
            tlsbtn_GetDetailedData.ToolTipText = MultiLanguages.GetItemName("get_detail_history_tip");
            tlsbn_EventData.Text = MultiLanguages.GetItemName("event_data");
            tlsbn_HistoryData.Text = MultiLanguages.GetItemName("history_data");
            InitializeCbxHistoryDataType();
            cmbHistoryDataType.SelectedIndex = m_hisTypeIndex;

            SetStatus(GetNote(m_step));
            // Header texts are read again from ColName by index. This assumes the grid columns
            // were built from the same field list in the same order.
            for (int i = 0; i < HistoryGetInfo.ListRegedHisDataFieldInfo.Count; i++)
            {
                dataGridView1.Columns[i].HeaderText = HistoryGetInfo.ListRegedHisDataFieldInfo[i].ColName;
            }
        }

        /// <summary>
        /// Keeps the main frame's menu check flag equal to this window's visibility.
        /// </summary>
        private void HistoryData_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                m_mf.tlsmi_HistoryDataWndChk = false;
            else
                m_mf.tlsmi_HistoryDataWndChk = true;
        }

        /// <summary>
        /// HideOnClose is set, so closing the pane only hides it. The close therefore raises this
        /// handler and clears the main frame's check flag.
        /// </summary>
        private void SingleHistoryData_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                m_mf.tlsmi_HistoryDataWndChk = false;
            else
                m_mf.tlsmi_HistoryDataWndChk = true;
        }

        private void SingleHistoryData_Window_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Remembers the chosen data type index.
        /// </summary>
        private void cmbHistoryDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_hisTypeIndex = cmbHistoryDataType.SelectedIndex;
        }

        /// <summary>
        /// Runs the export script that saves user-defined data to a text file. It requires a
        /// connection and asks for a path, which goes in HistoryGetInfo.UserDefDataPath. It loads
        /// test items from the device-specific script, or from the default script, and sends
        /// GetUserDefData. The button stays disabled until that request completes. Every early exit
        /// enables it again.
        /// </summary>
        private void tlsbtn_Get_user_defined_data_Click(object sender, EventArgs e)
        {
            if (ConnectState.ConsoleConnected != m_bms.ConnectState)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            tlsbtn_Get_user_defined_data.Enabled = false;
            DirectoryInfo dirs = new DirectoryInfo(@"C:\Log");
            if (!dirs.Exists)
            {
                dirs.Create();
            }
            saveFileDialog1.InitialDirectory = dirs.ToString();
            // The default file name starts with the device's Barcode field value, or "UnknownSN"
            // when the field or its value is missing. It ends with a 14-digit timestamp running
            // from the year down to the second.
            DataFieldInfo info = PwrCellInfo.ListDevInfoDataFieldInfo.Find((field) => { return field.Key == "Barcode"; });
            if (info != null && info.Value != null)
            {
                saveFileDialog1.FileName = info.Value.ToString() + "_resetsoc _" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            else
            {
                saveFileDialog1.FileName = "UnknownSN_resetsoc_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            saveFileDialog1.Filter = "text files (*.txt)|*.txt|All files (*.*)|*.*";
            if (DialogResult.OK == saveFileDialog1.ShowDialog())
            {
                HistoryGetInfo.UserDefDataPath = saveFileDialog1.FileName;
            }
            else
            {
                tlsbtn_Get_user_defined_data.Enabled = true;
                SetStatus(GetNote(HistoryDataGetStep.UserDataCancel));
                return;
            }

            DataSerializer ds = new DataSerializer();
            List<TestItem> testItems = new List<TestItem>();
            try
            {
                // The device-specific script file is tried first, named after
                // BatManageUnit.DevName in the RegCofigs folder. If that file does not exist, the
                // default Script.xml is used and the choice is logged.
                string pathXml = MainFrame.Startpath + "Script.xml";
                if (m_bms.ConnectState == ConnectState.ConsoleConnected)
                    pathXml = MainFrame.Startpath + @"RegCofigs\" + BatManageUnit.DevName + "_Script.xml";
                if (!File.Exists(pathXml))
                {
                    pathXml = MainFrame.Startpath + "Script.xml";

                    AppLogUtilites.LogUtilities.SaveLog("使用默认的导出数据脚本:" + pathXml);
                }
                else
                {
                }

                ds.LoadXmlFileInTestItem(testItems, pathXml);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                SetStatus(GetNote(HistoryDataGetStep.UserDataError));
                tlsbtn_Get_user_defined_data.Enabled = true;
                return;
            }
            if (testItems.Count > 0)
            {
                // Only the first loaded test item is used. It is handed to the battery system
                // before the request is sent.
                m_bms.TestItem = testItems[0];

                RalnovexMessage msgGetUserdef = m_msg.CreateMessage(MsgFlag.GetUserDefData, m_bms, MultiLanguages.GetItemName("execute_script_save"));
                if (m_bkgWorker.SendMessage(msgGetUserdef, true))
                {
                    SetStatus(GetNote(HistoryDataGetStep.UserDataGetting));
                }
                else
                {
                    SetStatus(GetNote(HistoryDataGetStep.Busy));
                    tlsbtn_Get_user_defined_data.Enabled = true;
                }
            }
            else
            {
                SetStatus(GetNote(HistoryDataGetStep.UserDataError));
                MessageBox.Show("Error when loading user defined data configuration file");
                tlsbtn_Get_user_defined_data.Enabled = true;
            }
        }

        /// <summary>
        /// Asks for a text file path and stores it in HistoryGetInfo.DetailHisDataPath, then sends
        /// GetDetailedHisData. Its status notes reuse the user-data cancel, getting and busy texts.
        /// The button stays disabled until completion or refusal.
        /// </summary>
        private void tlsbtn_GetDetailedData_Click(object sender, EventArgs e)
        {
            tlsbtn_GetDetailedData.Enabled = false;
            DirectoryInfo dirs = new DirectoryInfo(@"C:\Log");
            if (!dirs.Exists)
            {
                dirs.Create();
            }
            saveFileDialog1.InitialDirectory = dirs.ToString();
            saveFileDialog1.Filter = "text files (*.txt)|*.txt|All files (*.*)|*.*";
            if (DialogResult.OK == saveFileDialog1.ShowDialog())
            {
                HistoryGetInfo.DetailHisDataPath = saveFileDialog1.FileName;
            }
            else
            {
                tlsbtn_GetDetailedData.Enabled = true;
                SetStatus(GetNote(HistoryDataGetStep.UserDataCancel));
                return;
            }

            RalnovexMessage msgGetDetailed = m_msg.CreateMessage(MsgFlag.GetDetailedHisData, m_bms, MultiLanguages.GetItemName("get_detail_history"));
            if (m_bkgWorker.SendMessage(msgGetDetailed, true))
            {
                //开始获取.
                SetStatus(GetNote(HistoryDataGetStep.UserDataGetting));
            }
            else
            {
                SetStatus(GetNote(HistoryDataGetStep.Busy));
                tlsbtn_GetDetailedData.Enabled = true;
            }
        }

        /// <summary>
        /// Detail-mode fetch of cycle history. DtlsMode is set first. After completion,
        /// HistoryGetComplete then shows 100% and skips the automatic save. The chosen name gets
        /// ".xlsx" and ".txt" appended to form two output paths. Example: choosing X.txt gives
        /// X.txt.xlsx and X.txt.txt.
        /// </summary>
        private void tlsbn_HistoryData_Click(object sender, EventArgs e)
        {
            if (ConnectState.ConsoleConnected != m_bms.ConnectState)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            HistoryGetInfo.DtlsMode = true;
            tlsbn_HistoryData.Enabled = false;
            DirectoryInfo dirs = new DirectoryInfo(@"C:\Log");
            if (!dirs.Exists)
            {
                dirs.Create();
            }
            saveFileDialog1.InitialDirectory = dirs.ToString();
            DataFieldInfo info = PwrCellInfo.ListDevInfoDataFieldInfo.Find((field) => { return field.Key == "Barcode"; });
            if (info != null && info.Value != null)
            {
                saveFileDialog1.FileName = info.Value.ToString() + "_history_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            else
            {
                saveFileDialog1.FileName = "UnknownSN_history_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            // The Filter is not set here, so the dialog keeps whichever filter the last dialog
            // left.
            if (DialogResult.OK == saveFileDialog1.ShowDialog())
            {
                string FilePath = saveFileDialog1.FileName;
                HistoryGetInfo.HisDataXlsxPath = FilePath + ".xlsx";
                HistoryGetInfo.HisDataTxtPath = FilePath + ".txt";
                HistoryGetInfo.DataType = HistoryDataType.History;
            }
            else
            {
                tlsbn_HistoryData.Enabled = true;
                SetStatus(GetNote(HistoryDataGetStep.UserDataCancel));
                return;
            }

            RalnovexMessage msg = m_msg.CreateMessage(MsgFlag.GetHistoryDataNumber, m_bms, MultiLanguages.GetItemName("get_detail_history"));
            if (m_bkgWorker.SendMessage(msg, true))
            {
                HistoryGetInfo.WillGetDetail = true;
                // Moves the combo to entry 1 so that the Getting and Gotten notes name the
                // matching data type. This also updates m_hisTypeIndex through
                // SelectedIndexChanged.
                cmbHistoryDataType.SelectedIndex = 1;
                m_dtHistoryData.Clear();
                GetHistoryData_ProgressBar.Value = 0;
                GetHistoryData_NoteLabel.Text = "0%";
                SetStatus(GetNote(HistoryDataGetStep.Getting));
            }
            else
            {
                tlsbn_HistoryData.Enabled = true;
                SetStatus(GetNote(HistoryDataGetStep.Busy));
            }
        }

        /// <summary>
        /// Same flow as the history-data button, but for event records. It sets DataType to Event,
        /// uses "_event_" in the default name and selects combo entry 0.
        /// </summary>
        private void tlsbn_EventData_Click(object sender, EventArgs e)
        {
            if (ConnectState.ConsoleConnected != m_bms.ConnectState)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            HistoryGetInfo.DtlsMode = true;
            tlsbn_EventData.Enabled = false;
            DirectoryInfo dirs = new DirectoryInfo(@"C:\Log");
            if (!dirs.Exists)
            {
                dirs.Create();
            }
            saveFileDialog1.InitialDirectory = dirs.ToString();
            DataFieldInfo info = PwrCellInfo.ListDevInfoDataFieldInfo.Find((field) => { return field.Key == "Barcode"; });
            if (info != null && info.Value != null)
            {
                saveFileDialog1.FileName = info.Value.ToString() + "_event_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            else
            {
                saveFileDialog1.FileName = "UnknownSN_event_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            if (DialogResult.OK == saveFileDialog1.ShowDialog())
            {
                string FilePath = saveFileDialog1.FileName;
                HistoryGetInfo.HisDataXlsxPath = FilePath + ".xlsx";
                HistoryGetInfo.HisDataTxtPath = FilePath + ".txt";
                HistoryGetInfo.DataType = HistoryDataType.Event;
            }
            else
            {
                tlsbn_EventData.Enabled = true;
                SetStatus(GetNote(HistoryDataGetStep.UserDataCancel));
                return;
            }

            // The request uses the same GetHistoryDataNumber flag as a manual fetch. DtlsMode and
            // the two paths set above are what make the result go to the chosen files rather than
            // the automatic save.
            RalnovexMessage msg = m_msg.CreateMessage(MsgFlag.GetHistoryDataNumber, m_bms, MultiLanguages.GetItemName("get_detail_history"));
            if (m_bkgWorker.SendMessage(msg, true))
            {
                HistoryGetInfo.WillGetDetail = true;
                cmbHistoryDataType.SelectedIndex = 0;
                m_dtHistoryData.Clear();
                GetHistoryData_ProgressBar.Value = 0;
                GetHistoryData_NoteLabel.Text = "0%";
                SetStatus(GetNote(HistoryDataGetStep.Getting));
            }
            else
            {
                tlsbn_EventData.Enabled = true;
                SetStatus(GetNote(HistoryDataGetStep.Busy));
            }
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Nothing is ever added to components in InitializeComponent, so it stays null and
            // only base.Dispose does any work here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleHistoryData_Window));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlsbn_HistoryData = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cmbHistoryDataType = new System.Windows.Forms.ToolStripComboBox();
            this.tlsbn_EventData = new System.Windows.Forms.ToolStripButton();
            this.tlsbtn_GetDetailedData = new System.Windows.Forms.ToolStripButton();
            this.tlsbtn_Get_user_defined_data = new System.Windows.Forms.ToolStripButton();
            this.toolStripbnGetHistoryData = new System.Windows.Forms.ToolStripButton();
            this.BnHistorySave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.GetHistoryData_ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.GetHistoryData_NoteLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tlslbl_Status = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tlslbl_GettingStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsbn_HistoryData,
            this.toolStripLabel2,
            this.toolStripLabel1,
            this.cmbHistoryDataType,
            this.tlsbn_EventData,
            this.tlsbtn_GetDetailedData,
            this.tlsbtn_Get_user_defined_data,
            this.toolStripbnGetHistoryData,
            this.BnHistorySave,
            this.toolStripSeparator1,
            this.toolStripLabel3,
            this.toolStripSeparator2});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tlsbn_HistoryData
            // 
            this.tlsbn_HistoryData.Image = global::BatteryView.Properties.Resources.hisdata_period;
            resources.ApplyResources(this.tlsbn_HistoryData, "tlsbn_HistoryData");
            this.tlsbn_HistoryData.Name = "tlsbn_HistoryData";
            this.tlsbn_HistoryData.Click += new System.EventHandler(this.tlsbn_HistoryData_Click);
            // 
            // toolStripLabel2
            // 
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            this.toolStripLabel2.Name = "toolStripLabel2";
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // cmbHistoryDataType
            // 
            resources.ApplyResources(this.cmbHistoryDataType, "cmbHistoryDataType");
            this.cmbHistoryDataType.Name = "cmbHistoryDataType";
            this.cmbHistoryDataType.SelectedIndexChanged += new System.EventHandler(this.cmbHistoryDataType_SelectedIndexChanged);
            // 
            // tlsbn_EventData
            // 
            this.tlsbn_EventData.Image = global::BatteryView.Properties.Resources.hisdata_event;
            resources.ApplyResources(this.tlsbn_EventData, "tlsbn_EventData");
            this.tlsbn_EventData.Name = "tlsbn_EventData";
            this.tlsbn_EventData.Click += new System.EventHandler(this.tlsbn_EventData_Click);
            // 
            // tlsbtn_GetDetailedData
            // 
            resources.ApplyResources(this.tlsbtn_GetDetailedData, "tlsbtn_GetDetailedData");
            this.tlsbtn_GetDetailedData.Image = global::BatteryView.Properties.Resources.log_data;
            this.tlsbtn_GetDetailedData.Name = "tlsbtn_GetDetailedData";
            this.tlsbtn_GetDetailedData.Click += new System.EventHandler(this.tlsbtn_GetDetailedData_Click);
            // 
            // tlsbtn_Get_user_defined_data
            // 
            this.tlsbtn_Get_user_defined_data.Image = global::BatteryView.Properties.Resources.config_1;
            resources.ApplyResources(this.tlsbtn_Get_user_defined_data, "tlsbtn_Get_user_defined_data");
            this.tlsbtn_Get_user_defined_data.Name = "tlsbtn_Get_user_defined_data";
            this.tlsbtn_Get_user_defined_data.Click += new System.EventHandler(this.tlsbtn_Get_user_defined_data_Click);
            // 
            // toolStripbnGetHistoryData
            // 
            this.toolStripbnGetHistoryData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripbnGetHistoryData, "toolStripbnGetHistoryData");
            this.toolStripbnGetHistoryData.Name = "toolStripbnGetHistoryData";
            this.toolStripbnGetHistoryData.Click += new System.EventHandler(this.toolStripbnGetHistoryData_Click);
            // 
            // BnHistorySave
            // 
            this.BnHistorySave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.BnHistorySave, "BnHistorySave");
            this.BnHistorySave.Name = "BnHistorySave";
            this.BnHistorySave.Click += new System.EventHandler(this.BnHistorySave_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            resources.ApplyResources(this.toolStripLabel3, "toolStripLabel3");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GetHistoryData_ProgressBar,
            this.GetHistoryData_NoteLabel,
            this.tlslbl_Status,
            this.toolStripStatusLabel2,
            this.tlslbl_GettingStatus});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // GetHistoryData_ProgressBar
            // 
            this.GetHistoryData_ProgressBar.Name = "GetHistoryData_ProgressBar";
            resources.ApplyResources(this.GetHistoryData_ProgressBar, "GetHistoryData_ProgressBar");
            // 
            // GetHistoryData_NoteLabel
            // 
            this.GetHistoryData_NoteLabel.Name = "GetHistoryData_NoteLabel";
            resources.ApplyResources(this.GetHistoryData_NoteLabel, "GetHistoryData_NoteLabel");
            // 
            // tlslbl_Status
            // 
            this.tlslbl_Status.Name = "tlslbl_Status";
            resources.ApplyResources(this.tlslbl_Status, "tlslbl_Status");
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            resources.ApplyResources(this.toolStripStatusLabel2, "toolStripStatusLabel2");
            this.toolStripStatusLabel2.Spring = true;
            // 
            // tlslbl_GettingStatus
            // 
            this.tlslbl_GettingStatus.Name = "tlslbl_GettingStatus";
            resources.ApplyResources(this.tlslbl_GettingStatus, "tlslbl_GettingStatus");
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            // 
            // SingleHistoryData_Window
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.HideOnClose = true;
            this.Name = "SingleHistoryData_Window";
            this.Load += new System.EventHandler(this.SingleHistoryData_Window_Load);
            this.VisibleChanged += new System.EventHandler(this.SingleHistoryData_Window_VisibleChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
