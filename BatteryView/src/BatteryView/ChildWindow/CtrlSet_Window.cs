/*
 * Shows a battery module's switch settings as grid rows and sends the user's set, refresh and
 * restore-default requests to a shared background message queue. Rows are built from the current
 * unit's control collection: each group's items are flattened into one global row index, and the
 * same formula is used wherever a row is read back. Every status update goes through GetSetNote,
 * which also stores the step in m_step. The queue's completion and progress callbacks arrive
 * through Invoke and use m_step to choose which cells to refresh and which result text to show.
 * Picking a device in the device list either redraws the rows from values already loaded or asks
 * the queue for a refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BatteryView.UserControl;
using BatteryView.Utilities;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// A dockable window; all its requests go through m_bkgWorker and all its results come back
    /// through the callbacks held by m_msg.
    /// </summary>
    public class CtrlSet_Window : DockContent
    {
        /// <summary>
        /// The grid row of the last content click. DoReportProgressHandle writes progress into this
        /// row, so only one row's progress bar is tracked at a time.
        /// </summary>
        private int m_rowindex = 0;
        /// <summary>
        /// Set only as a side effect of GetSetNote. DoCtrlsSetCompleteHandle reads it to decide
        /// what a finished request means, so every status change also changes how the next
        /// completion is handled.
        /// </summary>
        private ControlSetStep m_step; //当前控制的步骤
        private BatManageSystem m_bms; //电池组单元
        private MsgBackgroundWorker m_bkgWorker;//信息队列消费者
        private DeviceList_Window m_dw;//设备列表框口
        private MainFrame m_mf;//主窗口
        private StringOutput_Window m_ow;//信息窗口
        /// <summary>
        /// Holds the completion, output and progress callbacks given in the constructor. Every
        /// request is built from it with CreateMessage, using a flag and a caption.
        /// </summary>
        private RalnovexMessage m_msg;//消息

        #region 储存显示的列表
        /// <summary>
        /// These indexes must match the order in which InitializationDataGridView adds the columns;
        /// for example, setprog_col = 6 is the seventh column added, the progress column.
        /// </summary>
        private const int index_col = 0;
        private const int name_col = 1; //常用属性
        private const int value_col = 2; //常用属性
        private const int setval_col = 3; //常用属性
        private const int setallchk_col = 4; //常用属性
        private const int setbtn_col = 5; //常用属性
        private const int setprog_col = 6; //常用属性
        private const int note_col = 7; //常用属性
        #endregion

        private ToolStrip toolStrip1;
        private ToolStripButton tlsBn_Refresh;
        private ToolStripButton tlsBn_Default;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel tlslbl_Status;
        private ToolStripSeparator toolStripSeparator1;
        private BackgroundWorker backgroundWorker1;
        private DataGridView dataGridView1;
        private IContainer components = null;

        /// <summary>
        /// Builds the controls and the eight grid columns only. m_bms and the other references stay
        /// null, so the handlers that read m_bms need the constructor with parameters.
        /// </summary>
        public CtrlSet_Window()
        {
            InitializeComponent();
            Text = MultiLanguages.GetItemName("control_set_window");
            InitializationDataGridView(dataGridView1); //初始化RDataGridView
        }

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="bms">电池组单元</param>
        /// <param name="bkgWorker">后台工作队列</param>
        /// <param name="dw">设备列表</param>
        /// <param name="mf">主窗体</param>
        /// <param name="ow">输出窗口</param>
        public CtrlSet_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, DeviceList_Window dw, MainFrame mf, StringOutput_Window ow)
            : this()
        {
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_dw = dw;
            // From here on, selecting a node in the device list runs m_dw_RaiseNodeSelectEvent,
            // which redraws or reloads the rows for m_bms.CurrScaningBmu.
            m_dw.RaiseNodeSelectEvent += m_dw_RaiseNodeSelectEvent; //注册设备选择事件
            m_mf = mf;
            // DoOutput writes its text to this window.
            m_ow = ow;
            //初始化后台线程所需的委派对象
            m_msg = new RalnovexMessage(MsgFlag.SetProtectEnable, m_bms, MultiLanguages.GetItemName("control_set"),
                DoCtrlsSetComplete, DoOutput, DoReportProgress, null);
        }

        private void CtrlSet_Window_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the grid and adds columns by position: 0 and 1 text, 2 to 4 check boxes, 5
        /// button, 6 progress, 7 text. Because the value column is a check box, each item's current
        /// value is shown as a ticked or cleared box.
        /// </summary>
        private void InitializationDataGridView(System.Windows.Forms.DataGridView dtgdv)
        {
            dtgdv.AllowUserToAddRows = false; //取消自动增加行单元格属性             
            dtgdv.RowHeadersVisible = false; //不显示行头列
            dtgdv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter; //设置单元格显示字符串格式为居中

            dtgdv.Columns.Clear(); //清空行列
            //增加的单元格，增加顺序不能更改，不能更改
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn()); //增加DataGridViewTextBoxColumn
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn()); //增加DataGridViewTextBoxColumn
            dtgdv.Columns.Add(new DataGridViewCheckBoxColumn()); //增加DataGridViewCheckBoxColumn
            dtgdv.Columns.Add(new DataGridViewCheckBoxColumn()); //增加DataGridViewCheckBoxColumn
            dtgdv.Columns.Add(new DataGridViewCheckBoxColumn()); //增加DataGridViewCheckBoxColumn
            dtgdv.Columns.Add(new DataGridViewButtonColumn()); //增加DataGridViewButtonColumn
            dtgdv.Columns.Add(new DataGridViewProgressColumn()); //增加DataGridViewProgressColumn
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn()); //增加DataGridViewTextBoxColumn
            // Index 6 is setprog_col, so only the progress column gets the green background.
            dtgdv.Columns[setprog_col].DefaultCellStyle.BackColor = Color.LightGreen;
            for (int i = 0; i < dtgdv.Columns.Count; i++)
            {
                dtgdv.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable; //均不可排序
                // In Fill mode, each width is proportional to its FillWeight. The weights below
                // add up to 440, so the note column takes 200/440, about 45%, until the Set All
                // column is hidden.
                dtgdv.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; //自动填充本行剩余单元格
                dtgdv.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter; //将表头单元格显示字符串设置为居中
            }
            dtgdv.Columns[index_col].ReadOnly = true; //只读
            dtgdv.Columns[name_col].ReadOnly = true; //只读
            dtgdv.Columns[value_col].ReadOnly = true; //只读
            // The set-value and set-all check boxes are the only cells the user is meant to tick;
            // the click handler reads them when the Set button in the same row is pressed.
            dtgdv.Columns[setval_col].ReadOnly = false; //可写
            dtgdv.Columns[setallchk_col].ReadOnly = false; //可写
            dtgdv.Columns[setbtn_col].ReadOnly = true; //只读
            dtgdv.Columns[setprog_col].ReadOnly = false; //可写
            dtgdv.Columns[note_col].ReadOnly = true; //只读
            // Once setallchk_col is hidden in InitializeControlView, the visible weights add up to
            // 420, so the index column gets about 5% of the width.
            dtgdv.Columns[index_col].FillWeight = 20; //序号列
            dtgdv.Columns[name_col].FillWeight = 40; //名称
            dtgdv.Columns[value_col].FillWeight = 40; //当前值
            dtgdv.Columns[setval_col].FillWeight = 40; //设置值
            dtgdv.Columns[setallchk_col].FillWeight = 20; //全部设置
            dtgdv.Columns[setbtn_col].FillWeight = 20; //设置按钮
            dtgdv.Columns[setprog_col].FillWeight = 60; //状态列                         
            dtgdv.Columns[note_col].FillWeight = 200; //注释列  
            // Fixed English headers for a start; UpdateUILanguage replaces them with text from the
            // language table.
            dtgdv.Columns[index_col].HeaderText = "Index";
            dtgdv.Columns[name_col].HeaderText = "Item";
            dtgdv.Columns[value_col].HeaderText = "Value";
            dtgdv.Columns[setval_col].HeaderText = "Setting Value";
            dtgdv.Columns[setallchk_col].HeaderText = "Setting All";
            dtgdv.Columns[setbtn_col].HeaderText = "Set";
            dtgdv.Columns[setprog_col].HeaderText = "Progress";
            dtgdv.Columns[note_col].HeaderText = "Note";
            dtgdv.Columns[name_col].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft; //设置名称列为左对齐
            // EditOnEnter puts a cell into edit mode as soon as it gets focus, so one click
            // toggles a check box without a separate edit step.
            dtgdv.EditMode = DataGridViewEditMode.EditOnEnter; //唯一写操作
            dtgdv.RowTemplate.Height = 21; //设置dataGridView行高度
            dtgdv.AllowUserToResizeRows = false; //禁止行拉高

            // Raised for clicks on button and check-box content; the handler acts only on the Set
            // button column.
            dtgdv.CellContentClick += Dtgdv_CellContentClick;
        }

        /// <summary>
        /// 初始化电池组单元单元控制内容显示
        /// </summary>
        /// <param name="bms">电池组单元</param>
        /// <param name="dtgdv">DateGridView</param>
        private void InitializeControlView(BatManageSystem bms, System.Windows.Forms.DataGridView dtgdv)
        {
            // Reads the unit that CurrScaningBmu returns at call time. The rows built here are the
            // ones that UpdateCtrlList_afeter_refresh, UpdateCtrlValue and UpdateUILanguage later
            // find by index.
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUControlCollection ltcoll = bmu.BmuControls;
            BMUControlItem ci = null;
            int listCount = ltcoll.Count;
            int index = 0;
            // An empty collection returns before Rows.Clear, so the rows from the previous build
            // stay on screen.
            if (listCount <= 0)
            {
                return;
            }
            dtgdv.Rows.Clear();        //先清除行
            DataGridViewRow newRow = null;
            int rowOffset = 0;
            // Group i adds Count rows, and rowOffset is the total row count of the groups before it,
            // so row = rowOffset + j. With groups of 3 and 4 items, group 0 fills rows 0 to 2, and
            // group 1 (rowOffset = 3) fills rows 3 to 6; the index column shows 1 to 7.
            for (int i = 0; i < listCount; i++)
            {
                int count = ltcoll[i].Count;
                // Appends count blank rows first, so Rows[index] below already exists when its
                // cells are filled.
                dtgdv.Rows.Add(count);
                if (i != 0)
                {
                    rowOffset += ltcoll[i - 1].Count;
                }
                for (int j = 0; j < count; j++)
                {
                    if (i == 0)
                    {
                        index = j;
                    }
                    else
                    {
                        index = rowOffset + j;
                    }

                    newRow = dtgdv.Rows[index];
                    ci = ltcoll[i][j];
                    //设置单元格单元奇偶行颜色不一样
                    if (index % 2 == 0)
                    {
                        newRow.DefaultCellStyle.BackColor = Color.LightYellow;
                    }
                    else
                    {
                        newRow.DefaultCellStyle.BackColor = Color.LightSteelBlue;
                    }
                    newRow.Cells[index_col].Value = index + 1;             //信息索引 
                    newRow.Cells[name_col].Value = ci.PossibleItemName;     //单元名称
                    newRow.Cells[value_col].Value = ci.Itemvalue;           //当前值
                    // Starts as false so that the (bool) cast on this cell in the click handler
                    // has a boolean to unbox.
                    newRow.Cells[setval_col].Value = false;                 //设置值
                    newRow.Cells[setallchk_col].Value = false;                 //设置值
                    newRow.Cells[setbtn_col].Value = MultiLanguages.GetItemName("set");                 //设置按钮
                    // Progress starts at 0 for every row; only SetProtection progress reports
                    // change it later.
                    newRow.Cells[setprog_col].Value = 0;                          //状态列
                    newRow.Cells[note_col].Value = ci.PossibleItemNote;                //注释列
                }
            }
            // Hidden after every rebuild, so the user cannot tick Set All from this grid. The
            // click handler then reads an unticked or null cell, and IsSetAll becomes false.
            dtgdv.Columns[setallchk_col].Visible = false;
        }

        /// <summary>
        /// 目前是否有设备连接
        /// </summary>
        /// <returns>是否已经链接</returns>
        private bool CheckConnection()
        {
            // Only ConsoleConnected counts as connected. Any other state shows a message box and
            // the Disconnect note, and that note also leaves m_step at Disconnect, a step the
            // completion handler does not handle.
            if (m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                SetStatus(GetSetNote(ControlSetStep.Disconnect));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理消息发送
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="bEmergency">是否紧急</param>
        /// <returns>是否成功发出</returns>
        private bool SendMessage(RalnovexMessage msg, bool bEmergency)
        {
            // Passes the emergency flag through to the queue. A false return is reported to the
            // user as busy, and the status line gets the Disconnect note, which also resets
            // m_step.
            if (!m_bkgWorker.SendMessage(msg, bEmergency))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                SetStatus(GetSetNote(ControlSetStep.Disconnect));
                return false;
            }
            return true;
        }

        private void Dtgdv_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dv = sender as DataGridView;
            int rowindex = e.RowIndex;
            if (rowindex < 0)
            {
                return;
            }
            // Saved before any column check, so a click on any content cell moves the target row
            // for later progress reports.
            m_rowindex = rowindex;
            DataGridViewCell cell = dv.Rows[e.RowIndex].Cells[setval_col];
            BatManageUnit bmu = m_bms.CurrScaningBmu;
            BMUControlCollection ltcoll = bmu.BmuControls;
            // Converts the grid row to an item through the collection itself, so the grid's row
            // order must match the collection's own flattened order.
            BMUControlItem ci = ltcoll.GetControlItem(e.RowIndex);
            ControlType Ctype = ltcoll.GetControlType();
            // Marks the current unit's collection as doing a Set and clears its result before
            // anything is queued.
            ltcoll.ControlOpType = ControlOperationType.Set;
            ltcoll.OperateResult = false;
            //判断行是否合法
            if (rowindex < 0)
            {
                return;
            }
            // Only the Set button sends anything; clicks on check-box content stop after the state
            // changes above.
            if (e.ColumnIndex == setbtn_col) //设置按钮
            {
                object val = null;
                // The value of the set-value check box in the clicked row; InitializeControlView
                // starts it as false, and the (bool) casts below depend on it holding a boolean.
                val = cell.Value;
                if (!CheckConnection())//检查设备是否连接
                {
                    return;
                }
                // In parallel mode, the same row's item in every unit from 0 to MaxUnit - 1 gets
                // the new value, so every unit must list its items in the same order.
                if (m_bms.Parallel)//并机
                {
                    DataGridViewCell cellsetall = dv.Rows[e.RowIndex].Cells[setallchk_col];
                    object chkval = dv.Rows[e.RowIndex].Cells[setallchk_col].Value;
                    // A null cell becomes the empty string, which bool.TryParse rejects, so
                    // isbatch stays false; a ticked cell gives "True" and sets it to true.
                    chkval = chkval == null ? "" : chkval.ToString();
                    bool isbatch = false;
                    bool.TryParse(chkval.ToString(), out isbatch);
                    // Set on the current unit's collection, before the loop reassigns ltcoll.
                    // DoReportProgressHandle reads this flag on CurrScaningBmu to show the group
                    // status.
                    ltcoll.IsSetAll = isbatch;
                    for (int i = 0; i < m_bms.MaxUnit; i++)
                    {
                        bmu = m_bms.Bmus[i];
                        ltcoll = bmu.BmuControls;
                        ci = ltcoll.GetControlItem(e.RowIndex);
                        ltcoll.ControlOpType = ControlOperationType.Set;
                        ltcoll.OperateResult = false;
                        ci.SetSetVaule((bool)val);
                    }
                }
                else //单机
                {
                    ci.SetSetVaule((bool)val);
                }
                // Reports 20 through the message's progress callback, so the progress path runs
                // once before the request is queued.
                m_msg.DoReportProgress(m_msg, 20);
                // Sets m_step to SingleSetting before sending, so the completion handler updates
                // this single row and shows the AfterSingleSetting result.
                SetStatus(GetSetNote(ControlSetStep.SingleSetting));
                // Queued as an emergency SetProtection request; that flag is the only one whose
                // progress DoReportProgressHandle writes into the row. A busy queue shows the busy
                // box and the Disconnect note, as the toolbar requests do.
                SendMessage(m_msg.CreateMessage(MsgFlag.SetProtection, m_bms, MultiLanguages.GetItemName("control_set")), true);
            }
        }

        /// <summary>
        /// 刷新控制
        /// </summary>
        /// <param name="sender">刷新按钮</param>
        /// <param name="e">事件</param>
        private void tlsBn_Refresh_Click(object sender, EventArgs e)
        {
            if (!CheckConnection())//检查设备是否连接
            {
                return;
            }
            // Setting BeforeRefresh first makes the completion handler reload every value, clear
            // the set-value ticks and show the refresh result.
            SetStatus(GetSetNote(ControlSetStep.BeforeRefresh));
            SendMessage(m_msg.CreateMessage(MsgFlag.RefreshProtection, m_bms, MultiLanguages.GetItemName("control_refresh")), true);
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        /// <param name="sender">恢复默认按钮</param>
        /// <param name="e">事件</param>
        private void tlsBn_Default_Click(object sender, EventArgs e)
        {
            if (!CheckConnection())//检查设备是否连接
            {
                return;
            }
            // Setting BeforeDefault first makes the completion handler reload every value and then
            // show the Default result note.
            SetStatus(GetSetNote(ControlSetStep.BeforeDefault));
            SendMessage(m_msg.CreateMessage(MsgFlag.DefaultProtection, m_bms, MultiLanguages.GetItemName("control_default")), true);
        }

        /// <summary>
        /// 线程完成处理
        /// </summary>
        /// <param name="msg">消息</param>
        private void DoCtrlsSetComplete(RalnovexMessage msg)
        {
            // Invoke runs the handler on the window's UI thread and blocks the calling thread
            // until the handler returns, so grid and status updates happen on the thread that owns
            // the controls.
            Invoke(new MethodInvoker(() => { DoCtrlsSetCompleteHandle(msg); }));
        }
        private void DoCtrlsSetCompleteHandle(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUParamCollection ltparam = bmu.BmuParams;
            // Each case updates the grid first and then calls SetStatus with the next step, which
            // changes m_step. BeforeRefresh becomes AfterRefresh, and BeforeLoad becomes Load;
            // neither has a case, so a further completion changes nothing. BeforeDefault becomes
            // Default, and a further completion in that state reloads the rows and shows
            // AfterRefresh.
            switch (m_step)
            {
                case ControlSetStep.SingleSetting:
                    UpdateCtrlValue(dataGridView1, bms);
                    SetStatus(GetSetNote(ControlSetStep.AfterSingleSetting));
                    break;
                case ControlSetStep.BeforeDefault:
                    // The rows are reloaded before SetStatus changes m_step;
                    // UpdateCtrlList_afeter_refresh reads m_step to decide whether to clear the
                    // set-value ticks.
                    UpdateCtrlList_afeter_refresh(bms);
                    SetStatus(GetSetNote(ControlSetStep.Default));
                    break;
                case ControlSetStep.GroupSetting:
                    UpdateCtrlValue(dataGridView1, bms);
                    SetStatus(GetSetNote(ControlSetStep.AfterGroupSetting));
                    break;
                case ControlSetStep.Default:
                    UpdateCtrlList_afeter_refresh(bms);
                    SetStatus(GetSetNote(ControlSetStep.AfterRefresh));
                    break;
                case ControlSetStep.BeforeLoad:
                    UpdateCtrlList_afeter_refresh(bms);
                    SetStatus(GetSetNote(ControlSetStep.Load));
                    break;
                case ControlSetStep.BeforeRefresh:
                    UpdateCtrlList_afeter_refresh(bms);
                    SetStatus(GetSetNote(ControlSetStep.AfterRefresh));
                    break;
            }
        }

        /// <summary>
        /// 检查并显示直通指令的返回
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="text">文本</param>
        private void DoOutput(RalnovexMessage msg, string text)
        {
            // Forwards the worker's text unchanged to the output window given in the constructor.
            m_ow.SetText(text);
        }

        /// <summary>
        /// 线程进度报告处理
        /// </summary>
        /// <param name="msg">消息</param>
        /// <param name="progress">进度</param>
        private void DoReportProgress(RalnovexMessage msg, int progress)
        {
            // Also marshalled with Invoke, because DoReportProgressHandle touches the status label
            // and the grid.
            Invoke(new MethodInvoker(() => { DoReportProgressHandle(msg, progress); }));
        }
        private void DoReportProgressHandle(RalnovexMessage msg, int progress)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            BatManageUnit bmu = bms.CurrScaningBmu;
            // When the current unit's collection is marked IsSetAll, the status switches to
            // GroupSetting. This also sets m_step, so the completion is then handled as a group
            // setting.
            if (bmu.BmuControls.IsSetAll)
            {
                SetStatus(GetSetNote(ControlSetStep.GroupSetting));
            }
            //只有在设置单个值时才进行进度的显示
            MsgFlag msgFlag = msg.MsgFlag;
            // Refresh, default and other requests update the status only; the row progress bar
            // moves only for SetProtection messages.
            if (msgFlag != MsgFlag.SetProtection) return;
            // Writes into the row saved by the last click. The progress value goes straight into
            // the progress column's cell.
            dataGridView1[setprog_col, m_rowindex].Value = progress;
        }
        /// <summary>
        /// 更新控制值
        /// </summary>
        /// <param name="dtgdv">DateGridView</param>
        /// <param name="bms">电池组单元</param>
        private void UpdateCtrlValue(DataGridView dtgdv, BatManageSystem bms)
        {
            // Uses the collection's Index as a grid row number and updates just that row's value
            // cell. Index must therefore follow the same flattened numbering that GetControlItem
            // and the grid rows use.
            BatManageUnit bmu = bms.CurrScaningBmu;
            int idx = bmu.BmuControls.Index;
            dtgdv.Rows[idx].Cells[value_col].Value = bmu.BmuControls.GetControlItem(idx).Itemvalue;
            // Forces a repaint so the new check state shows at once, not at the next paint.
            dtgdv.Refresh();
        }
        /// <summary>
        /// 通信连接上后更新控制列表
        /// </summary>
        private void UpdateCtrlList_afeter_connection()
        {
            // Does nothing while the window is hidden. The BeforeLoad note is shown only when the
            // queue accepts the request, so a busy queue leaves the Disconnect note from
            // SendMessage.
            if (Visible)
            {
                if (SendMessage(m_msg.CreateMessage(MsgFlag.RefreshProtection, m_bms, MultiLanguages.GetItemName("parameter_refresh")), true))
                    SetStatus(GetSetNote(ControlSetStep.BeforeLoad));
            }
        }
        /// <summary>
        /// 更新控制列表数据
        /// </summary>
        /// <param name="bms">电池组单元</param>
        private void UpdateCtrlList_afeter_refresh(BatManageSystem bms)
        {
            // Updates cells in place and never adds rows, so the grid must already hold the rows
            // built by InitializeControlView for this layout. A collection with more items than
            // rows makes Rows[index] throw ArgumentOutOfRangeException.
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUControlCollection ltcoll = bmu.BmuControls;
            int listCount = ltcoll.Count;
            BMUControlItem ci = null;
            int index = 0;
            int rowOffset = 0;
            if (listCount <= 0)
            {
                return;
            }
            // Uses the same cumulative row formula as InitializeControlView: row = items in
            // earlier groups + j.
            for (int i = 0; i < listCount; i++)
            {
                if (i != 0)
                {
                    rowOffset += ltcoll[i - 1].Count;
                }
                int count = bmu.BmuControls[i].Count;
                for (int j = 0; j < count; j++)
                {
                    if (i == 0)
                    {
                        index = j;
                    }
                    else
                    {
                        index = rowOffset + j;
                    }
                    DataGridViewRow newRow = dataGridView1.Rows[index];
                    ci = ltcoll[i][j];
                    newRow.Cells[value_col].Value = ci.Itemvalue;       //当前值
                    // The set-value ticks are cleared only after an explicit refresh. A load, a
                    // restore of defaults or a reselection keeps whatever the user ticked.
                    if (m_step == ControlSetStep.BeforeRefresh)
                        newRow.Cells[setval_col].Value = false; //设置值
                }
            }
        }

        private void m_dw_RaiseNodeSelectEvent(object sender, NodeSelectedEventArgs e)
        {
            // If this unit's controls are already loaded, the rows are redrawn from the stored
            // values without any device traffic; otherwise a refresh is queued while the window is
            // visible.
            BatManageUnit bmu = m_bms.CurrScaningBmu;
            if (bmu.BmuControls.IsLoaded)
            {
                // Invoke is used here because the device list may raise this event from outside
                // the UI thread.
                Invoke(new MethodInvoker(() =>
                {
                    SetStatus(GetSetNote(ControlSetStep.CurrLoad));
                    UpdateCtrlList_afeter_refresh(m_bms);
                }));
            }
            else
            {
                //界面更新控制窗口设备状态
                if (Visible)
                {
                    if (SendMessage(m_msg.CreateMessage(MsgFlag.RefreshProtection, m_bms, MultiLanguages.GetItemName("control_refresh")), true))
                        SetStatus(GetSetNote(ControlSetStep.BeforeLoad));
                }
            }
        }

        /// <summary>
        /// 通信连接成功后刷新控制面板
        /// </summary>
        public void Refresh_ctrl_after_connection()
        {
            // Does the same as the unloaded branch of the node-select handler: queue a refresh
            // only while visible, and show BeforeLoad only if it was accepted.
            if (Visible)
            {
                if (SendMessage(m_msg.CreateMessage(MsgFlag.RefreshProtection, m_bms, MultiLanguages.GetItemName("control_refresh")), true))
                {
                    SetStatus(GetSetNote(ControlSetStep.BeforeLoad));
                }
            }
        }

        /// <summary>
        /// 设备初始化连接完成后更新界面控件状态
        /// </summary>
        public void InitializeCtrlView()
        {
            // Must run before any row-updating method, because those methods index existing rows
            // and never create them.
            InitializeControlView(m_bms, dataGridView1);
        }

        /// <summary>
        /// 设置状态栏
        /// </summary>
        /// <param name="text">状态栏文本</param>
        private void SetStatus(String text)
        {
            // Only writes the text; the step change happens earlier, inside GetSetNote.
            tlslbl_Status.Text = text;
        }

        public int CurrentDevIdx { get; set; } = 0;

        /// <summary>
        /// 获取状态说明
        /// </summary>
        /// <param name="step">步骤</param>
        /// <returns></returns>
        private string GetSetNote(ControlSetStep step)
        {
            // Returns the status text for step in the current language and also stores step in
            // m_step. Languages other than CHS and EN, and steps with no case, return the empty
            // string. Module numbers are shown 1-based: DeviceIndex 2 shows as 3.
            BatManageSystem bms = m_bms;
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUControlCollection ltcoll = bmu.BmuControls;
            int devidx = bms.CurrScaningBmu.DeviceIndex;
            bool isParallel = m_bms.Parallel;
            Language curLang = MultiLanguages.Language;
            m_step = step;
            // The item recorded as being set gives the caption of the failure message boxes below;
            // with no such item, the caption is empty.
            BMUControlItem ci = ltcoll.CurrentSettingItem;
            string title = string.Empty;
            if (ci != null)
            {
                title = ci.PossibleItemName;
            }
            string info = string.Empty;
            switch (step)
            {
                case ControlSetStep.Ready:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = "就绪.";
                            break;
                        case Language.EN:
                            info = "Ready.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.Disconnect:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = "设备未连接.";
                            break;
                        case Language.EN:
                            info = "The device is disconnected.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.Offline:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = "所选设备未在线.";
                            break;
                        case Language.EN:
                            info = "The device selected is offline.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.Invalid:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = "非法的输入的值.";
                            break;
                        case Language.EN:
                            info = "Invalid input value.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.SingleSetting:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = isParallel ? "电池组单元" + (devidx + 1) + ": 正设置开关量..." : "电池组单元正设置参数...";
                            break;
                        case Language.EN:
                            info = isParallel ? "Battery Module" + (devidx + 1) + ": is setting parameter..." : "Battery Module is setting parameter...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.GroupSetting:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = "电池组单元" + (devidx + 1) + ": 正设置参数...";
                            break;
                        case Language.EN:
                            info = "Battery Module" + (devidx + 1) + ": is setting parameter...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.AfterSingleSetting:
                    switch (curLang)
                    {
                        case Language.CHS:
                            // Reads the Set result of the current unit's collection only, even in
                            // parallel mode.
                            if (ltcoll.DictControlOperationResult[ControlOperationType.Set])
                            {
                                info = isParallel ? "电池组单元" + (devidx + 1) + ": 设置参数设置成功." : "电池组单元参数设置成功.";
                            }
                            else
                            {
                                info = isParallel ? "电池组单元" + (devidx + 1) + ": 设置参数设置失败." : "电池组单元参数设置失败.";
                            }
                            break;
                        case Language.EN:
                            if (ltcoll.DictControlOperationResult[ControlOperationType.Set])
                            {
                                info = isParallel ? "Battery Module" + (devidx + 1) + ": Parameter setting is succcessful." : "Parameter setting is successful.";
                            }
                            else
                            {
                                info = isParallel ? "Battery Module" + (devidx + 1) + ": Parameter setting is failed." : "Parameter setting is failed.";
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.AfterGroupSetting:
                    // Goes through every unit up to MaxUnit. Units that succeeded are listed in
                    // ss, and units that failed while online are listed in sf and clear alls.
                    // Failed units that are offline appear in neither list.
                    string ss = string.Empty;
                    string sf = string.Empty;
                    bool alls = true;
                    for (int i = 0; i < bms.MaxUnit; i++)
                    {
                        ltcoll = bms.Bmus[i].BmuControls;
                        if (ltcoll.DictControlOperationResult[ControlOperationType.Set])
                        {
                            // Example: with four units, where units 1 and 3 succeed, unit 2 is
                            // online and fails, and unit 4 is offline, ss = "1 3 ", sf = "2 " and
                            // alls = false. Trim then drops the trailing spaces.
                            ss += (i + 1) + " "; //电池组单元设置成功
                        }
                        else
                        {
                            if (bms.Bmus[i].IsOnline)
                            {
                                sf += (i + 1) + " "; //电池组单元设置失败
                                alls = false;
                            }
                        }
                    }
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = alls ? "所有电池组单元参数设置成功." : "电池组单元: " + ss.Trim() + " 参数设置成功;电池组单元: " + sf.Trim() + " 参数设置失败.";
                            break;
                        case Language.EN:
                            info = alls ? "All modules set paramters successfully." : "Module: " + ss.Trim() + " set sucessfully；Module: " + sf.Trim() + " set failed.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.BeforeRefresh:
                    switch (curLang)
                    {
                        case Language.CHS:
                            // In parallel mode, an offline current unit gets the offline text
                            // instead of the refreshing text. The request itself is still sent by
                            // the caller.
                            info = isParallel ? (bmu.IsOnline ? "电池组单元" + (devidx + 1) + ": 正刷新参数列表..." : "电池组单元" + (devidx + 1) + ":不在线.") : "电池组单元正刷新参数列表...";
                            break;
                        case Language.EN:
                            info = isParallel ? (bmu.IsOnline ? "Battery Module" + (devidx + 1) + ":Control list is refreshing..." : "Battery Module" + (devidx + 1) + ": is offline.") : "Control list is refreshing...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.AfterRefresh:
                    switch (curLang)
                    {
                        case Language.CHS:
                            // Reads the Refresh result of the current unit's collection. Only the
                            // English single-unit failure also shows a message box.
                            if (isParallel)
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Refresh])
                                {
                                    info = "电池组单元" + (devidx + 1) + ":参数列表刷新成功.";
                                }
                                else
                                {
                                    info = "电池组单元" + (devidx + 1) + ":参数列表刷新失败.";
                                }
                            }
                            else
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Refresh])
                                {
                                    info = "电池组单元刷新参数列表成功.";
                                }
                                else
                                {
                                    info = "电池组单元刷新参数列表失败.";
                                }
                            }
                            break;
                        case Language.EN:
                            if (isParallel)
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Refresh])
                                {
                                    info = "Battery Module" + (devidx + 1) + ": Parameter list refreshes successfully.";
                                }
                                else
                                {
                                    info = "Battery Module" + (devidx + 1) + ": Fail to refresh parameter list.";
                                }
                            }
                            else
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Refresh])
                                {
                                    info = "Parameter list refresh successfully.";
                                }
                                else
                                {
                                    info = "Fail to refresh parameter list.";
                                    MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.BeforeDefault:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = isParallel ? "电池组单元" + (devidx + 1) + ": 正恢复默认参数列表..." : "电池组单元正恢复默认参数列表...";
                            break;
                        case Language.EN:
                            info = isParallel ? "Battery Module" + (devidx + 1) + ": is restoring parameter list value..." : "Battery Module is restoring parameter list value...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.Default:
                    switch (curLang)
                    {
                        case Language.CHS:
                            if (isParallel)
                            {
                                // Default failures show a message box in both languages and both
                                // modes, in addition to the status text.
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Default])
                                {
                                    info = "电池组单元" + (devidx + 1) + ": 恢复默认参数成功.";
                                }
                                else
                                {
                                    info = "电池组单元" + (devidx + 1) + ": 恢复默认参数失败.";
                                    MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Default])
                                {
                                    info = "电池组单元恢复默认参数成功.";
                                }
                                else
                                {
                                    info = "电池组单元恢复默认参数失败.";
                                    MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            if (isParallel)
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Default])
                                {
                                    info = "Battery Module" + (devidx + 1) + ": restores parameter list successful.";
                                }
                                else
                                {
                                    info = "Battery Module" + (devidx + 1) + "fail to restore parameter list.";
                                    MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (ltcoll.DictControlOperationResult[ControlOperationType.Default])
                                {
                                    info = "Battery Module restores parameter list successful.";
                                }
                                else
                                {
                                    info = "Battery Module fail to restore parameter list.";
                                    MessageBox.Show(info, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.BeforeLoad:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = isParallel ? "电池组单元" + (devidx + 1) + ": 正获取参数列表..." : "电池组单元正获取参数列表...";
                            break;
                        case Language.EN:
                            info = isParallel ? "Battery Module" + (devidx + 1) + ": is loading parameter list..." : "Battery Module is loading parameter list...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.Load:
                    switch (curLang)
                    {
                        case Language.CHS:
                            info = isParallel ? "电池组单元" + (devidx + 1) + ": 获取参数列表成功." : "电池组单元获取参数列表成功.";
                            break;
                        case Language.EN:
                            info = isParallel ? "Battery Module" + (devidx + 1) + ": loads parameter list successfully." : "Battery Module loads parameter list successfully.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ControlSetStep.CurrLoad:
                    switch (curLang)
                    {
                        case Language.CHS:
                            // Shown when a node is selected and its controls were already loaded,
                            // so the rows come from stored values.
                            info = "电池组单元" + (devidx + 1) + ": 参数列表信息.";
                            break;
                        case Language.EN:
                            info = "Battery Module" + (devidx + 1) + ": parameter list information.";
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return info;
        }

        /// <summary>
        /// 更新用户界面语言
        /// </summary>
        public void UpdateUILanguage()
        {
            // Rebuilds the status text from the current m_step, so any message box that step shows
            // on failure appears again here.
            BatManageUnit bmu = m_bms.CurrScaningBmu;
            BMUControlCollection ltcoll = bmu.BmuControls;
            tlslbl_Status.Text = GetSetNote(m_step);
            this.Text = MultiLanguages.GetItemName("control_set_window");
            tlsBn_Refresh.Text = MultiLanguages.GetItemName("refresh");
            tlsBn_Default.Text = MultiLanguages.GetItemName("default");
            tlsBn_Refresh.ToolTipText = MultiLanguages.GetItemName("refresh_tip");
            tlsBn_Default.ToolTipText = MultiLanguages.GetItemName("default_tip");
            dataGridView1.Columns[index_col].HeaderText = MultiLanguages.GetItemName("index");
            dataGridView1.Columns[name_col].HeaderText = MultiLanguages.GetItemName("item");
            dataGridView1.Columns[value_col].HeaderText = MultiLanguages.GetItemName("value");
            // The header text is made by joining the "set" and "value" entries of the language
            // table.
            dataGridView1.Columns[setval_col].HeaderText = MultiLanguages.GetItemName("set") + MultiLanguages.GetItemName("value");
            dataGridView1.Columns[setallchk_col].HeaderText = MultiLanguages.GetItemName("set_all");
            dataGridView1.Columns[setbtn_col].HeaderText = MultiLanguages.GetItemName("set");
            dataGridView1.Columns[setprog_col].HeaderText = MultiLanguages.GetItemName("progress");
            dataGridView1.Columns[note_col].HeaderText = MultiLanguages.GetItemName("note");
            // An empty collection returns after the headers are updated but before any rows are
            // touched.
            int listCount = ltcoll.Count;
            BMUControlItem ci = null;
            int index = 0;
            if (listCount <= 0)
            {
                return;
            }
            int rowOffset = 0;
            // Uses the same flattened row formula as InitializeControlView. Index, name, button
            // and note cells are rewritten, while value, set-value and progress cells are left as
            // they are.
            for (int i = 0; i < listCount; i++)
            {
                int count = bmu.BmuControls[i].Count;
                if (i != 0)
                {
                    rowOffset += bmu.BmuControls[i - 1].Count;
                }
                for (int j = 0; j < count; j++)
                {
                    if (i == 0)
                    {
                        index = j;
                    }
                    else
                    {
                        index = rowOffset + j;
                    }
                    DataGridViewRow newRow = dataGridView1.Rows[index];
                    ci = bmu.BmuControls[i][j];
                    newRow.Cells[index_col].Value = index + 1;              //信息索引 
                    newRow.Cells[name_col].Value = ci.PossibleItemName;     //单元名称
                    newRow.Cells[setbtn_col].Value = MultiLanguages.GetItemName("set");              //设置按钮
                    newRow.Cells[note_col].Value = ci.PossibleItemNote;     //注释列
                }
            }
        }

        /// <summary>
        /// 窗口可见改变
        /// </summary>
        /// <param name="sender">CtrlSet_Window</param>
        /// <param name="e">事件</param>
        private void CtrlSet_Window_VisibleChanged(object sender, EventArgs e)
        {
            // Mirrors the window's visibility into the main frame's menu check. With HideOnClose
            // set, closing the window only hides it, so closing also clears the check.
            if (!Visible)
            {
                m_mf.tlsmi_CtrlSetWndChk = false;
            }
            else
            {
                m_mf.tlsmi_CtrlSetWndChk = true;
            }
        }

        /// <summary>
        /// Releases the designer container; the window's other references are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the toolbar, status strip and grid, applies the form's resources and links the
        /// toolbar buttons, Load and VisibleChanged to their handlers. Layout is suspended during
        /// setup and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CtrlSet_Window));
            toolStrip1 = new ToolStrip();
            tlsBn_Refresh = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            tlsBn_Default = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            tlslbl_Status = new ToolStripStatusLabel();
            backgroundWorker1 = new BackgroundWorker();
            dataGridView1 = new DataGridView();
            toolStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // toolStrip1
            toolStrip1.Items.AddRange(new ToolStripItem[] { tlsBn_Refresh, toolStripSeparator1, tlsBn_Default });
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Name = "toolStrip1";
            // tlsBn_Refresh
            tlsBn_Refresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tlsBn_Refresh.Image = BatteryView.Properties.Resources.refresh;
            resources.ApplyResources(tlsBn_Refresh, "tlsBn_Refresh");
            tlsBn_Refresh.Name = "tlsBn_Refresh";
            tlsBn_Refresh.Click += tlsBn_Refresh_Click;
            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // tlsBn_Default
            tlsBn_Default.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tlsBn_Default.Image = BatteryView.Properties.Resources.recover;
            resources.ApplyResources(tlsBn_Default, "tlsBn_Default");
            tlsBn_Default.Name = "tlsBn_Default";
            tlsBn_Default.Click += tlsBn_Default_Click;
            // statusStrip1
            statusStrip1.Items.AddRange(new ToolStripItem[] { tlslbl_Status });
            resources.ApplyResources(statusStrip1, "statusStrip1");
            statusStrip1.Name = "statusStrip1";
            // tlslbl_Status
            tlslbl_Status.Name = "tlslbl_Status";
            resources.ApplyResources(tlslbl_Status, "tlslbl_Status");
            // dataGridView1
            dataGridView1.BackgroundColor = SystemColors.GradientInactiveCaption;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.Name = "dataGridView1";
            // CtrlSet_Window
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Controls.Add(toolStrip1);
            Controls.Add(statusStrip1);
            HideOnClose = true;
            Name = "CtrlSet_Window";
            Load += CtrlSet_Window_Load;
            VisibleChanged += CtrlSet_Window_VisibleChanged;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
