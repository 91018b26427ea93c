/*
 * Per-unit history browser of a parallel (cascaded) system. The unit is the one the device list
 * selected (BatManageSystem.CurrScaningBmu). The user picks a data type (event, cycle or misc
 * history), asks for the unit's record count (MsgFlag.GetHistoryTotalCount, command
 * "data <unit> <type>") and then fetches single records by index (MsgFlag.GetUnitDataItem, command
 * HistoryGetInfo.UnitHisDataItemCmd = "data <unit> <type> <index>"). The worker parses a record
 * into HistoryGetInfo.ListHisDataItemInfo ([0] = total count, then the record's fields) and its
 * per-cell rows into HistoryGetInfo.ListHisDataCellsInfo; each record becomes a row of the upper
 * grid, and its cell rows show in the lower grid when that row is selected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;
using BatteryView.Utilities;
using FieldType = BatteryView.Utilities.DataType;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// 并联系统单元历史数据窗口
    /// </summary>
    public partial class HistoryData_Window : DockContent
    {
        /// <summary>
        /// Steps shown in the status label; kept so UpdateUILanguage can show the same step again.
        /// </summary>
        private enum UnitHistoryGetStep
        {
            Ready = 0,
            CountGetting = 1,
            CountGotten = 2,
            ItemGetting = 3,
            ItemGotten = 4,
            Failed = 5,
        }

        #region Fields
        private BatManageSystem m_bms;
        private MsgBackgroundWorker m_bkgWorker;
        private DeviceList_Window m_dw;
        private MainFrame m_mf;
        private StringOutput_Window m_ow;
        private RalnovexMessage m_msg;                  // Template of every message sent from this window.

        private UnitHistoryGetStep m_step = UnitHistoryGetStep.Ready;
        private int m_requestedIndex;                   // Record index of the GetUnitDataItem under way.
        private bool m_bRelabelling = false;            // Set while the combo is refilled for a language change.

        /// <summary>
        /// Records of the upper grid: column 0 is the record index, then one column per
        /// ListHisDataItemInfo field from [1] on.
        /// </summary>
        private DataTable m_dtHisItem = new DataTable();
        /// <summary>
        /// Per-cell rows of each record, in the same order as the rows of m_dtHisItem.
        /// </summary>
        private List<List<object[]>> m_listItemCells = new List<List<object[]>>();
        #endregion

        /// <summary>
        /// Designer constructor.
        /// </summary>
        public HistoryData_Window()
        {
            InitializeComponent();
        }

        public HistoryData_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, DeviceList_Window dw, MainFrame mf, StringOutput_Window ow)
            : this()
        {
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_dw = dw;
            m_mf = mf;
            m_ow = ow;

            // Replies of every request sent from here arrive in these callbacks.
            m_msg = new RalnovexMessage(MsgFlag.None, m_bms, "for unit history get",
                DoUnitHistoryComplete, DoUnitHistoryOutput, DoUnitHistoryProgress, DoUnitHistoryTimeout);

            // Another unit selected: the records shown belong to the previous unit.
            m_dw.RaiseNodeSelectEvent += m_dw_RaiseNodeSelectEvent;

            dataGridView1.DataSource = m_dtHisItem;
            InitializeCbxHistoryDataType();
            UpdateUILanguage();
        }

        #region Initialize
        /// <summary>
        /// Called when the unit has been initialised (the configuration, with its history fields,
        /// has been loaded). Builds the unit-history item fields that the worker fills
        /// (HistoryGetInfo.ListHisDataItemInfo: [0] the total count, then the record fields of the
        /// &lt;HistoryItem&gt; section, matched by label in the "data" answer), prepares the per-cell
        /// regex and lays out both grids.
        /// </summary>
        public void InitializeHisDataView()
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)InitializeHisDataView);
                return;
            }

            HistoryGetInfo.ListHisDataItemInfo.Clear();
            HistoryGetInfo.ListHisDataItemInfo.Add(new DataFieldInfo(FieldType.TOLCOUNT, "TotalCount", false));
            // The record's fields (<HistoryItem>) of the regout file the Initialize task loaded.
            string filename = MainFrame.Startpath + "RegCofigs\\" + BatManageUnit.DevName + "_RegoutConfig.xml";
            if (!System.IO.File.Exists(filename))
                filename = MainFrame.Startpath + "RegoutConfig.xml";
            XmlUtilities.XmlUtilities.LoadXmlFile(filename);
            List<Dictionary<string, string>> listDicItems = new List<Dictionary<string, string>>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos("HistoryItem", "Item", ref listDicItems);
            foreach (Dictionary<string, string> attrDict in listDicItems)
            {
                HistoryGetInfo.ListHisDataItemInfo.Add(new DataFieldInfo(attrDict));
            }
            // RegoutHistoryDataItem matches the cell rows with this regex.
            HistoryGetInfo.ConfigHisDataItemCellRegex();

            // Records grid
            dataGridView1.DataSource = null;
            m_dtHisItem = new DataTable();
            m_listItemCells.Clear();
            m_dtHisItem.Columns.Add("Index", typeof(int));
            for (int i = 1; i < HistoryGetInfo.ListHisDataItemInfo.Count; i++)
            {
                // Column names must be unique; the header text is set separately.
                m_dtHisItem.Columns.Add("c" + i.ToString(), typeof(object));
            }
            dataGridView1.DataSource = m_dtHisItem;
            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Cell detail grid: only when cell fields are configured.
            dataGridView2.Columns.Clear();
            dataGridView2.Rows.Clear();
            foreach (DataFieldInfo cellField in HistoryGetInfo.ListHisDataItemCellInfo)
            {
                int colIndex = dataGridView2.Columns.Add("cell" + dataGridView2.Columns.Count.ToString(), "");
                dataGridView2.Columns[colIndex].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            splitContainer1.Panel2Collapsed = HistoryGetInfo.ListHisDataItemCellInfo.Count == 0;

            tlslbl_TotalCount.Tag = 0;
            numUpdw.Maximum = 0;
            numUpdw.Value = 0;
            SetHeaderTexts();
            SetStatus(GetNote(UnitHistoryGetStep.Ready));
        }

        /// <summary>
        /// Combo items in enum order, so the combo index is the HistoryDataType value.
        /// </summary>
        private void InitializeCbxHistoryDataType()
        {
            int sel = cmbHistoryDataType.SelectedIndex;
            // Relabelling keeps the user's choice (and the records); the first fill selects the
            // first type.
            m_bRelabelling = sel >= 0;
            cmbHistoryDataType.Items.Clear();
            Array values = Enum.GetValues(typeof(HistoryDataType));
            for (int i = 0; i < values.Length; i++)
            {
                switch ((HistoryDataType)i)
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
            cmbHistoryDataType.SelectedIndex = sel >= 0 && sel < cmbHistoryDataType.Items.Count ? sel : 0;
            m_bRelabelling = false;
        }
        #endregion

        #region Requests
        /// <summary>
        /// 获取单元历史记录总数
        /// Queues GetHistoryTotalCount for the selected unit and data type.
        /// </summary>
        private void tlsbn_GetTotalCount_Click(object sender, EventArgs e)
        {
            if (!CheckConnection()) return;

            HistoryGetInfo.DataType = (HistoryDataType)cmbHistoryDataType.SelectedIndex;
            RalnovexMessage msg = m_msg.CreateMessage(MsgFlag.GetHistoryTotalCount, m_bms, MultiLanguages.GetItemName("get_history_count"));
            if (SendMessage(msg, true))
            {
                EnableRequestControls(false);
                SetStatus(GetNote(UnitHistoryGetStep.CountGetting));
            }
        }

        /// <summary>
        /// 获取单元历史记录
        /// Builds "data &lt;unit&gt; &lt;type&gt; &lt;index&gt;" into HistoryGetInfo.UnitHisDataItemCmd and
        /// queues GetUnitDataItem.
        /// </summary>
        private void tlsbn_GetItem_Click(object sender, EventArgs e)
        {
            if (!CheckConnection()) return;

            // The item fields come from the configuration loaded at Initialize; build them now if
            // that has not happened yet.
            if (HistoryGetInfo.ListHisDataItemInfo.Count == 0)
            {
                InitializeHisDataView();
            }

            HistoryGetInfo.DataType = (HistoryDataType)cmbHistoryDataType.SelectedIndex;
            m_requestedIndex = (int)numUpdw.Value;
            HistoryGetInfo.CreateUnitHisDataItemCmd(m_bms.CurrScaningBmu.DeviceIndex, m_requestedIndex);

            RalnovexMessage msg = m_msg.CreateMessage(MsgFlag.GetUnitDataItem, m_bms, MultiLanguages.GetItemName("get_history_item"));
            if (SendMessage(msg, true))
            {
                EnableRequestControls(false);
                SetStatus(GetNote(UnitHistoryGetStep.ItemGetting));
            }
        }

        /// <summary>
        /// Returns false and tells the user when the system is not connected by console.
        /// </summary>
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
        /// Wraps the worker's SendMessage and shows a busy notice when the message is refused.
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

        private void EnableRequestControls(bool enable)
        {
            cmbHistoryDataType.Enabled = enable;
            tlsbn_GetTotalCount.Enabled = enable;
            tlsbn_GetItem.Enabled = enable;
            numUpdw.Enabled = enable;
        }
        #endregion

        #region Worker callbacks
        /// <summary>
        /// Called on the worker's thread after the reply has been parsed.
        /// </summary>
        private void DoUnitHistoryComplete(RalnovexMessage msg)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                UnitHistoryComplete(msg);
            }));
        }

        private void UnitHistoryComplete(RalnovexMessage msg)
        {
            switch (msg.MsgFlag)
            {
                case MsgFlag.GetHistoryTotalCount:
                    ShowTotalCount(HistoryGetInfo.TotalCount);
                    SetStatus(GetNote(UnitHistoryGetStep.CountGotten));
                    break;

                case MsgFlag.GetUnitDataItem:
                    // The worker asked for the count again before the record.
                    ShowTotalCount(HistoryGetInfo.TotalCount);
                    AddHistoryItemRow();
                    SetStatus(GetNote(UnitHistoryGetStep.ItemGotten));
                    break;
            }
            EnableRequestControls(true);
        }

        /// <summary>
        /// The record count fixes the index range: 0 .. count-1.
        /// </summary>
        private void ShowTotalCount(int count)
        {
            tlslbl_TotalCount.Tag = count;
            tlslbl_TotalCount.Text = MultiLanguages.GetItemName("history_total_count") + ": " + count.ToString();
            numUpdw.Maximum = count > 0 ? count - 1 : 0;
        }

        /// <summary>
        /// Appends the record just parsed into ListHisDataItemInfo (fields [1..]) and keeps a copy
        /// of its cell rows for the detail grid.
        /// </summary>
        private void AddHistoryItemRow()
        {
            List<DataFieldInfo> fields = HistoryGetInfo.ListHisDataItemInfo;
            DataRow row = m_dtHisItem.NewRow();
            row[0] = m_requestedIndex;
            for (int i = 1; i < fields.Count && i < m_dtHisItem.Columns.Count; i++)
            {
                row[i] = fields[i].Value ?? DBNull.Value;
            }
            m_dtHisItem.Rows.Add(row);

            List<object[]> cells = new List<object[]>();
            foreach (object cellRow in HistoryGetInfo.ListHisDataCellsInfo)
            {
                object[] cellValues = cellRow as object[];
                if (cellValues != null && cellValues.Length > 0) cells.Add((object[])cellValues.Clone());
            }
            m_listItemCells.Add(cells);

            // Select the new record so its cells show at once.
            int last = dataGridView1.Rows.Count - 1;
            if (last >= 0)
            {
                dataGridView1.ClearSelection();
                dataGridView1.Rows[last].Selected = true;
                dataGridView1.FirstDisplayedScrollingRowIndex = last;
                ShowItemCells(last);
            }
        }

        /// <summary>
        /// Worker text goes to the string output window.
        /// </summary>
        private void DoUnitHistoryOutput(RalnovexMessage msg, string text)
        {
            if (m_ow != null) m_ow.SetText(text);
        }

        private void DoUnitHistoryProgress(RalnovexMessage msg, int progress)
        {
            // Both requests are single commands; they report no intermediate progress.
        }

        /// <summary>
        /// A request that timed out never completes: give the controls back and say so.
        /// </summary>
        private void DoUnitHistoryTimeout(object msgArg, RalnovexMessage msg)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                EnableRequestControls(true);
                SetStatus(GetNote(UnitHistoryGetStep.Failed));
            }));
        }
        #endregion

        #region UI events
        /// <summary>
        /// Records of one data type do not mix with another's: start again.
        /// </summary>
        private void cmbHistoryDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bRelabelling) return;
            ClearRecords();
        }

        /// <summary>
        /// The device list selected another unit: its records and count are not known yet.
        /// </summary>
        private void m_dw_RaiseNodeSelectEvent(object sender, NodeSelectedEventArgs e)
        {
            ClearRecords();
            SetStatus(GetNote(UnitHistoryGetStep.Ready));
        }

        private void ClearRecords()
        {
            m_dtHisItem.Rows.Clear();
            m_listItemCells.Clear();
            dataGridView2.Rows.Clear();
            ShowTotalCount(0);
        }

        /// <summary>
        /// The grid makes its columns again when it is first shown (binding context), with the
        /// column names as headers.
        /// </summary>
        private void dataGridView1_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            SetHeaderTexts();
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedRows.Count > 0)
                ShowItemCells(dataGridView1.SelectedRows[0].Index);
        }

        /// <summary>
        /// Fills the detail grid with the cell rows of record rowIndex.
        /// </summary>
        private void ShowItemCells(int rowIndex)
        {
            dataGridView2.Rows.Clear();
            if (rowIndex < 0 || rowIndex >= m_listItemCells.Count || dataGridView2.Columns.Count == 0) return;
            foreach (object[] cells in m_listItemCells[rowIndex])
            {
                object[] values = new object[dataGridView2.Columns.Count];
                Array.Copy(cells, values, Math.Min(cells.Length, values.Length));
                dataGridView2.Rows.Add(values);
            }
        }

        /// <summary>
        /// HideOnClose is set, so closing the pane only hides it; the history menu check follows.
        /// </summary>
        private void HistoryData_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (m_mf == null) return;
            if (!this.Visible)
                m_mf.tlsmi_HistoryDataWndChk = false;
            else
                m_mf.tlsmi_HistoryDataWndChk = true;
        }
        #endregion

        #region Language
        private void SetStatus(string text)
        {
            tlslbl_Status.Text = text;
        }

        /// <summary>
        /// Status text of a step; records the step so UpdateUILanguage can show it again.
        /// </summary>
        private string GetNote(UnitHistoryGetStep step)
        {
            m_step = step;
            switch (step)
            {
                case UnitHistoryGetStep.CountGetting:
                    return MultiLanguages.GetItemName("get_history_count") + "...";
                case UnitHistoryGetStep.CountGotten:
                    return MultiLanguages.GetItemName("history_total_count") + ": " + HistoryGetInfo.TotalCount.ToString();
                case UnitHistoryGetStep.ItemGetting:
                    return MultiLanguages.GetItemName("get_history_item") + "...";
                case UnitHistoryGetStep.ItemGotten:
                    return MultiLanguages.GetItemName("history_item_acquired");
                case UnitHistoryGetStep.Failed:
                    return MultiLanguages.GetItemName("history_get_failed");
                default:
                    return MultiLanguages.GetItemName("ready");
            }
        }

        /// <summary>
        /// Grid headers from the field list in the current language.
        /// </summary>
        private void SetHeaderTexts()
        {
            List<DataFieldInfo> fields = HistoryGetInfo.ListHisDataItemInfo;
            if (dataGridView1.Columns.Count > 0)
                dataGridView1.Columns[0].HeaderText = MultiLanguages.GetItemName("index");
            for (int i = 1; i < dataGridView1.Columns.Count && i < fields.Count; i++)
            {
                dataGridView1.Columns[i].HeaderText = fields[i].ColName;
            }
            List<DataFieldInfo> cellFields = HistoryGetInfo.ListHisDataItemCellInfo;
            for (int i = 0; i < dataGridView2.Columns.Count && i < cellFields.Count; i++)
            {
                dataGridView2.Columns[i].HeaderText = cellFields[i].ColName;
            }
        }

        /// <summary>
        /// Language changes will be applied to corresponding controls.
        /// </summary>
        public void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("history_data_window");
            toolStripLabel1.Text = MultiLanguages.GetItemName("data_type");
            toolStripLabel2.Text = MultiLanguages.GetItemName("index");
            tlsbn_GetTotalCount.Text = MultiLanguages.GetItemName("get_history_count");
            tlsbn_GetItem.Text = MultiLanguages.GetItemName("get_history_item");
            int count = tlslbl_TotalCount.Tag is int ? (int)tlslbl_TotalCount.Tag : 0;
            tlslbl_TotalCount.Text = MultiLanguages.GetItemName("history_total_count") + ": " + count.ToString();
            InitializeCbxHistoryDataType();
            SetHeaderTexts();
            SetStatus(GetNote(m_step));
        }
        #endregion
    }
}
