/*
 * Shows one row per parameter of the BMU in m_bms.CurrScaningBmu in an XPTable grid, and lets the
 * user load, refresh, restore defaults, save, or write a single value. Toolbar clicks, device-tree
 * selections and set-button clicks build TaskMessage objects carrying m_bms and hand them to the
 * shared MsgBackgroundWorker. The worker later calls back the matching Do…Complete, Do…Output and
 * Do…Progress methods, and those that change the grid go through Invoke to reach the UI thread.
 * Row i of the grid always mirrors DictParamItems.ElementAt(i), and nRowIndex carries the row
 * being set from the click to its progress and completion callbacks. The Load handler builds the
 * table, so code that indexes TableModel rows or columns depends on it having run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;

using XPTable.Editors;
using XPTable.Models;
using WeifenLuo.WinFormsUI.Docking;

using Ralnovex.Battery;

namespace BatteryView.ChildWindow
{
    ///<summary>
    ///参数设置窗
    ///</summary>
    public partial class ParameterSet_Window : DockContent
    {
        /// <summary>
        /// Row whose set button was last accepted; the progress and completion callbacks for a set
        /// task write into this row, so it must not change while a set is in flight. Starts at 0.
        /// </summary>
        private int nRowIndex;//当前行
        /// <summary>
        /// True applies each item's LowLimit/HighLimit check before a set; the two range menu items
        /// switch it.
        /// </summary>
        private bool bDefaultRange = true;
        private int index;

        /// <summary>
        /// Shared with the worker: every TaskMessage built here passes it as MsgArg, and the
        /// callbacks cast MsgArg back to BatManageSystem.
        /// </summary>
        private BatManageSystem m_bms;//电池系统
        private MsgBackgroundWorker m_bkgWorker;//后台线程
        private MainFrame m_mf;//主框架
        private DeviceList_Window m_dw;//当前设备树节点

        private StringOutput_Window m_ow;

        /// <summary>
        /// Holds the enum's default value until UpdateUILanguage assigns it, which happens only
        /// once the table model exists.
        /// </summary>
        private Language m_language;

        /// <summary>
        /// Leaves every collaborator field null; only the designer-built controls exist after this
        /// constructor.
        /// </summary>
        public ParameterSet_Window()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the fields
        /// are set; dw must be non-null because its node-select event is subscribed here.
        /// </summary>
        public ParameterSet_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, MainFrame mf, DeviceList_Window dw, StringOutput_Window ow)
            : this()
        {
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_mf = mf;
            m_dw = dw;
            m_dw.RaiseNodeSelectEvent += new EventHandler<NodeSelectedEventArgs>(m_dw_RaiseNodeSelectEvent);//节点事件处理
            m_ow = ow;
        }

        /// <summary>
        /// Reacts to a device-tree selection only while the window is shown: it blanks the value
        /// columns, then either asks the worker to load this BMU's parameters or, if they were
        /// already fetched, copies the cached values straight into the grid.
        /// </summary>
        private void m_dw_RaiseNodeSelectEvent(object sender, NodeSelectedEventArgs e)
        {
            if (!this.Visible)
                return;

            ClearParamTableValueCol();

            // HasGot false means this BMU's parameters have not been fetched yet, so a
            // RefreshConfig task is queued; its completion handler fills the grid only if the
            // worker sets the Refresh result flag.
            if (!m_bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.HasGot])
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.BeforeLoad);

                string cmd = m_bms.CurrScaningBmu.BmuParams.GetCmdString(BMUParameters.ParamSetType.Load);
                TaskMessage tmsg = new TaskMessage(TaskFlag.RefreshConfig, m_bms, "", DoRefreshParamComplete, DoParamOutput, null, null);
                // A false return from SendMessage is reported as busy; the status line then keeps
                // the BeforeLoad note.
                if (!m_bkgWorker.SendMessage(tmsg, true))
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "busy"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
            else
            {
                LoadParamstoTable(m_bms);
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.CurrLoad);

            }
        }

        /// <summary>
        /// Resets current value, set value, progress and set time for every row, but leaves the
        /// set-all checkbox as it is; progress 0 also lets the row's set button be clicked again.
        /// </summary>
        private void ClearParamTableValueCol()
        {
            for (int i = 0; i < this.Table_ParameterSet.TableModel.Rows.Count; i++)
            {
                this.Table_ParameterSet.TableModel.Rows[i].Cells[2].Text = string.Empty;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[3].Text = string.Empty;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[6].Data = 0;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[7].Text = string.Empty;
            }
            this.Table_ParameterSet.Refresh();
        }

        /// <summary>
        /// Output callback shared by the load, refresh and default tasks; it passes the worker's
        /// text to the output window unchanged.
        /// </summary>
        private void DoParamOutput(TaskMessage msg, string text)
        {
            m_ow.SetText(text);
        }

        /// <summary>
        /// Writes only the current-value column, pairing row i with the i-th dictionary entry; it
        /// relies on the grid having at least as many rows as DictParamItems has entries.
        /// </summary>
        private void LoadParamstoTable(BatManageSystem bms)
        {
            for (int i = 0; i < bms.CurrScaningBmu.BmuParams.DictParamItems.Count; i++)
            {
                this.Table_ParameterSet.TableModel.Rows[i].Cells[2].Text = bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.Itemvalue;
            }

        }

        ///<summary>
        ///初始化参数设置表
        ///</summary>
        private void InitParameterSetTable()
        {
            // BeginUpdate and the EndUpdate at the end bracket the whole rebuild so the table does
            // not repaint per column or row.
            Table_ParameterSet.BeginUpdate();

            TextColumn col0 = new TextColumn("序号", 100);
            col0.Editable = false;
            col0.Sortable = false;

            TextColumn col1 = new TextColumn("参数名称", 150);//修改列宽度
            col1.Editable = false;
            col1.Sortable = false;

            TextColumn col2 = new TextColumn("当前值", 100);
            col2.Editable = false;
            col2.Sortable = false;

            TextColumn col3 = new TextColumn("设置值", 100);
            // Only this column and the set-all checkbox accept input; the set value typed here is
            // what ParamSet_PostB49 validates and sends.
            col3.Editable = true;
            col3.Sortable = false;

            // Visibility of this column follows m_bms.Parallel; Load hides it until a connection
            // decides.
            CheckBoxColumn col4 = new CheckBoxColumn("设置所有", 80);
            col4.Editable = true;
            col4.Sortable = false;

            // Clicks on this column (index 5) are the only ones Table_ParameterSet_CellClick acts
            // on.
            ButtonColumn col5 = new ButtonColumn("设置按钮", 60);
            col5.Sortable = false;

            // Cell data is an int from 0 to 100; 20 is written when a set is dispatched and the
            // worker's progress callback moves it on from there.
            ProgressBarColumn col6 = new ProgressBarColumn("设置进度", 120);
            col6.Sortable = false;

            TextColumn col7 = new TextColumn("参数说明", 800);
            col7.Editable = false;
            col7.Sortable = false;

            // col8 is placed before col7 in the column model, so grid index 7 is the set-time
            // column and index 8 the note column; every Cells[7] and Cells[8] access and the
            // header texts in UpdateUILanguage follow that order.
            TextColumn col8 = new TextColumn("设置时间", 150);
            col8.Editable = false;
            col8.Alignment = ColumnAlignment.Center;
            col8.Sortable = false;

            //生成列模型
            Table_ParameterSet.ColumnModel = new ColumnModel(new Column[] {col0, col1, col2, col3, col4, col5, col6, col8, col7 });

            //生成行
            int nCount = m_bms.CurrScaningBmu.BmuParams.DictParamItems.Count;
            // The row count is fixed here from the BMU current at load time; later refreshes
            // rewrite cell contents but never add or remove rows.
            Row[] rows = new Row[nCount];

            // cstyle (bold, light blue) is used for even rows and cstyle1 (bold only) for odd
            // rows, giving striped name and value cells.
            CellStyle cstyle = new CellStyle();
            cstyle.Font = new System.Drawing.Font(FontFamily.GenericMonospace, 9f, FontStyle.Bold);
            cstyle.BackColor = Color.LightBlue;
            CellStyle cstyle1 = new CellStyle();
            cstyle1.Font = new System.Drawing.Font(FontFamily.GenericMonospace, 9f, FontStyle.Bold);
            for (int i = 0; i < nCount; i++)
            {
                // Even indexes 0, 2, 4… also get a light blue row background; odd rows keep the
                // table default.
                if (i % 2 == 0)
                {
                    // Cell order must match the nine columns: index, name, current value, set
                    // value, checkbox, button text, progress, set time, note.
                    rows[i] = new Row(
                    new Cell[] {
                        new  Cell(i.ToString()),
                        new Cell(m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.GetItemNameString(m_language),cstyle),
                        new Cell("",cstyle),
                        new Cell(),
                        new Cell(false),
                        new Cell(MultiLanguage.GetName(m_language,"set")),
                        new Cell(0),
                        new Cell(),
                        new Cell(m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.GetNoteString(m_language))
                   });
                    rows[i].BackColor = Color.LightBlue;
                }
                else
                {
                    rows[i] = new Row(
                        new Cell[] {
                        new  Cell(i.ToString()),
                        new  Cell(m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.GetItemNameString(m_language),cstyle1),
                        new Cell("",cstyle1),
                        new Cell(),
                        new Cell(false),
                        new Cell(MultiLanguage.GetName(m_language,"set")),
                        new Cell(0),
                        new Cell(),
                         new Cell(m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.GetNoteString(m_language))
                    });
                }
                
            }
            //生成表模型
            Table_ParameterSet.TableModel = new TableModel(rows);

            Table_ParameterSet.GridLines = GridLines.Both;
            Table_ParameterSet.GridLineStyle = GridLineStyle.Solid;
            Table_ParameterSet.GridColor = Color.Gray;
            // Row and header heights are set after TableModel is assigned, because the row height
            // belongs to the new model.
            Table_ParameterSet.TableModel.RowHeight = 20;
            Table_ParameterSet.ColumnModel.HeaderHeight = 25;
            Table_ParameterSet.HeaderFont = new Font(FontFamily.GenericMonospace, 12f, FontStyle.Bold);
            Table_ParameterSet.EndUpdate();
        }

        ///<summary>
        ///初始化参数设置界面
        ///</summary>
        public void InitParameterSetTableAfterConnection()
        {
            //判断参数表类型
            if (m_bms.Parallel)
            {
                // The set-all checkbox column is shown only for a parallel system, where one value
                // can be pushed to several units.
                Table_ParameterSet.ColumnModel.Columns[4].Visible = true;
            }
            else
            {
                Table_ParameterSet.ColumnModel.Columns[4].Visible = false;
            }

            // Puts every row back to its just-connected state: fresh current value, empty set
            // value, unchecked set-all, progress 0 and no set time.
            for (int i = 0; i < m_bms.CurrScaningBmu.BmuParams.DictParamItems.Count; i++)
            {
                this.Table_ParameterSet.TableModel.Rows[i].Cells[2].Text = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.Itemvalue;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[3].Text = string.Empty;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[4].Checked = false;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[6].Data = 0;
                this.Table_ParameterSet.TableModel.Rows[i].Cells[7].Text = string.Empty;
            }

            this.Table_ParameterSet.Refresh();//刷新表格

            // Enables the range menu and shows a check on the default item; bDefaultRange itself
            // is left at whatever the last menu click chose.
            tlsmi_Ralnovex.Enabled = true;
            tlsmi_DefaultRange.Enabled = true;
            tlsmi_DefaultRange.Checked = true;

        }

        /// <summary>
        /// Shows or hides the set-all column and disables both range menu items; the status line
        /// shows the Ready note for the current BMU.
        /// </summary>
        public void SetParallelColumn(bool bParallel)
        {
            if (!bParallel)
            {
                Table_ParameterSet.ColumnModel.Columns[4].Visible = false;
            }
            else
            {
                Table_ParameterSet.ColumnModel.Columns[4].Visible = true;
            }

            tlsmi_Ralnovex.Enabled = false;
            tlsmi_DefaultRange.Enabled = false;

            this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Ready);
        }

        ///<summary>
        ///刷新参数
        ///</summary>
        private void tlsBn_Refresh_Click(object sender, EventArgs e)
        {
            // Refreshing requires the ConsoleConnected state; in a parallel system the selected
            // BMU must also be online, otherwise only a status note is shown.
            if (!(ConnectState.ConsoleConnected == m_bms.ConnectState))
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Disconnect);
            }//未连接
            else if (m_bms.Parallel && !m_bms.CurrScaningBmu.IsOnline)//并机情况下当前选中设备离线
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Offline);
            }
            else
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.BeforeRefresh);//进入刷新参数状态

                string cmd = m_bms.CurrScaningBmu.BmuParams.GetCmdString(BMUParameters.ParamSetType.Refresh);
                // Clearing the Refresh flag first means RefreshTable fills the grid only if the
                // worker sets it true again for this request.
                m_bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Refresh] = false;//刷新参数
                TaskMessage tmsg = new TaskMessage(TaskFlag.RefreshConfig, m_bms, "刷新参数表", DoRefreshParamComplete, DoParamOutput, null, null);
                if (!m_bkgWorker.SendMessage(tmsg, true))
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "busy"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Called by the worker when a refresh or load task ends; Invoke waits until RefreshTable
        /// has run on the UI thread.
        /// </summary>
        private void DoRefreshParamComplete(TaskMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            this.Invoke(new MethodInvoker(delegate
            {
                RefreshTable(bms);
            }
            ));
        }

        /// <summary>
        /// When the Refresh flag is false nothing changes, so the grid and the earlier Before…
        /// status note stay as they were.
        /// </summary>
        private void RefreshTable(BatManageSystem bms)
        {
            if (bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Refresh])
            {
                for (int i = 0; i < bms.CurrScaningBmu.BmuParams.DictParamItems.Count; i++)
                {
                    this.Table_ParameterSet.TableModel.Rows[i].Cells[2].Text = bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.Itemvalue;
                    this.Table_ParameterSet.TableModel.Rows[i].Cells[3].Text = string.Empty;
                    this.Table_ParameterSet.TableModel.Rows[i].Cells[4].Checked = false;
                    this.Table_ParameterSet.TableModel.Rows[i].Cells[6].Data = 0;
                    this.Table_ParameterSet.TableModel.Rows[i].Cells[7].Text = string.Empty;
                }

                this.Table_ParameterSet.Refresh();//刷新表格
                this.tlslbl_ParaStatus.Text = bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Refresh);//刷新参数完成
            }


        }

        ///<summary>
        ///保存参数
        ///</summary>
        private void tlsBn_Save_Click(object sender, EventArgs e)
        {
            // Unlike refresh, default and set, saving is blocked only by the ConsoleDisconnected
            // state; any other ConnectState value goes on to queue the task.
            if (m_bms.ConnectState == ConnectState.ConsoleDisconnected)
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Disconnect);
            }
            else
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.BeforeSave);
                // The Save flag is cleared before queuing so a later reading of it reflects only
                // this request.
                m_bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Save] = false;

                TaskMessage tmsg = new TaskMessage(TaskFlag.SaveConfig, m_bms, "保存配置参数", DoSaveConfigComplete, DoSaveConfigOutput, null, null);
                if (!m_bkgWorker.SendMessage(tmsg, true))
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "busy"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }


        /// <summary>
        /// Writes the Save note for m_bms's current BMU directly to the status label; unlike the
        /// refresh and set completion handlers it does not go through Invoke.
        /// </summary>
        private void DoSaveConfigComplete(TaskMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Save);
        }

        private void DoSaveConfigOutput(TaskMessage msg, string text)
        {
            m_ow.SetText(text);
        }

        /// <summary>
        /// Asks the worker to restore the current BMU's parameters; the grid is updated only by
        /// DoDefaultParamComplete after the task ends.
        /// </summary>
        private void tlsBn_Default_Click(object sender, EventArgs e)
        {

            if (!(ConnectState.ConsoleConnected == m_bms.ConnectState))
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Disconnect);
            }//未连接
            else 
            {
                // Clearing the Default flag first lets the completion handler tell whether this
                // restore succeeded.
                m_bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Default] = false;
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.BeforeDefault);
                TaskMessage tmsg = new TaskMessage(TaskFlag.DefaultConfig, m_bms, "恢复配置参数", DoDefaultParamComplete, DoParamOutput, null, null);
                if (!m_bkgWorker.SendMessage(tmsg, true))
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "busy"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private void DoDefaultParamComplete(TaskMessage msg)
        {
            // The grid's current values are reloaded only when the Default flag came back true,
            // but the Default status note is shown in both cases.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            //还原成功状态下才加载到界面
            if(bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Default])
                LoadParamstoTable(bms);
            this.tlslbl_ParaStatus.Text = bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Default);
        }
        ///<summary>
        ///参数设置窗加载事件
        ///</summary>
        private void ParameterSet_Window_Load(object sender, EventArgs e)
        {

            // The range menu stays disabled until InitParameterSetTableAfterConnection enables it.
            this.tlsmi_Ralnovex.Enabled = false;
            this.tlsmi_DefaultRange.Enabled = false;
            InitParameterSetTable();//加载初始参数列表
            this.Table_ParameterSet.ColumnModel.Columns[4].Visible = false;//默认不显示所有设置
            this.Table_ParameterSet.CellClick += new XPTable.Events.CellMouseEventHandler(Table_ParameterSet_CellClick);//单元格单击事件
            this.UpdateUILanguage(m_language);
        }

        private void Table_ParameterSet_CellClick(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            // Only the set-button column (index 5) starts a parameter write; clicks anywhere else
            // are ignored.
            if (e.Column != 5)
                return;

            // Besides the connection, a set needs the progress cell of nRowIndex, still the
            // previously clicked row at this point, to be 0 or 100, so clicks are ignored while an
            // earlier set sits between them, such as at 20 right after dispatch.
            if (ConnectState.ConsoleConnected != m_bms.ConnectState)
            {
                this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Disconnect);
            }
            else 
            {
                //判断当前进度
                if ((int)Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[6].Data != 100 && (int)Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[6].Data != 0)
                    return;

                // In parallel mode a DeviceIndex of -1 stops the click before any flag is touched.
                if (m_bms.Parallel && m_bms.CurrScaningBmu.DeviceIndex == -1)
                    return;//树中不存在并机
                // Clearing the Set flag lets UpParameterTable tell whether this write succeeded.
                m_bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Set] = false;

                // GroupSet still holds the previous click's checkbox value here; it is replaced
                // two lines below.
                if (!m_bms.GroupSet)
                {
                    this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Setting);
                }

                // From here on the progress and completion callbacks write into this row.
                nRowIndex = e.Row;
                m_bms.GroupSet = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[4].Checked;

                
                // Only PostB49 units are written; for any other VersionID the click ends after the
                // flags are updated.
                if (m_bms.VersionID == VersionID.PostB49)
                    ParamSet_PostB49();
                
            }
        }


        #region b49BMU设置
        /// <summary>
        /// Validates the set-value text of row nRowIndex by row position, converts it to the value
        /// the unit expects, and queues a SetParam task whose callbacks update that row's progress,
        /// time and current value.
        /// </summary>
        private void ParamSet_PostB49()
        {
            string strText = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
            string strSetvalue = string.Empty;
            // An empty cell is not null, so empty text continues into the format checks below.
            if (strText == null)
                return;
            // Rows whose Language.CHS note contains the fixed marker text are skipped without any
            // message.
            if (m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.GetNoteString(Language.CHS).Contains("只读"))
                return;
            //输入有效性验证
            if ( nRowIndex <= 50 || nRowIndex == 52)
            {//数值型
                // Rows 0 to 50 and row 52 must parse as int: "12" passes, "1.5" or "" shows the
                // validinput message. Rows 51 and 53 use the schedule pattern, row 54 the on/off
                // pattern, and rows after 54 get no format check.
                int iVal = 0;
                if (!int.TryParse(strText, out iVal))
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }          
            }
            else if(nRowIndex == 51 || nRowIndex == 53)
            {//均衡器开关时间
                // Needs day, week or month, whitespace, at least three number-plus-space groups,
                // then a final one- or two-digit number, e.g. "week 1 2 3 4"; the match is not
                // anchored, so extra text around it still passes.
                Regex regex = new Regex(@"(day|week|month)\s+([0-9]{1,2}\s+){3,}[0-9]{1,2}");

                if (!regex.Match(strText).Success)
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else if(nRowIndex == 54)
            {
                // Unanchored, so any text containing "on" or "off" passes.
                Regex regex = new Regex(@"o(n|ff)");

                if (!regex.Match(strText).Success)
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            //范围验证
            if (bDefaultRange)
            {
                // With range checking on and limits defined, the typed text is compared as a
                // double against the int limits in the units the user typed, e.g. limits 10 to 100
                // reject "120" with the outrange message.
                int highVal = 0;
                int lowVal = 0;
                if (m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.HasLimits)
                {
                    highVal = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.HighLimit;
                    lowVal = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.LowLimit;

                    string sValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
                    double value = 0;
                    if (!double.TryParse(sValue, out value))
                    {
                        MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    if (value < lowVal || value > highVal)
                    {
                        MessageBox.Show(MultiLanguage.GetName(m_language, "outrange"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    strSetvalue = value.ToString();
                }

                //构造设置命令
                m_bms.CurrScaningBmu.BmuParams.Index = nRowIndex;
                // Index and Setvalue set here are replaced at the end of the method, before the
                // task is built.
                m_bms.CurrScaningBmu.BmuParams.Setvalue = strSetvalue;
                string cmd = m_bms.CurrScaningBmu.BmuParams.GetCmdString(BMUParameters.ParamSetType.Setting);
            }
            else
            {
                // With range checking off, rows 18 to 33 are scaled by 1000, e.g. "3" becomes
                // "3000"; these rows already passed the int check, so double.Parse succeeds.
                if ( (nRowIndex >= 18) && (nRowIndex <= 33) )
                {
                    var tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
                    strSetvalue = ((double.Parse(tempValue))*1000).ToString();
                }
                else
                {
                    strSetvalue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
                }
            }

            // Whatever was computed above, strSetvalue is set again here: row 50 is doubled ("15"
            // to "30"), row 52 must be even and is halved ("8" to "4", "7" rejected), rows 18 to
            // 33 are multiplied by 1000, and other rows send the typed text as is.
            if (nRowIndex == 50)
            {
                var tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
                double dTemp = Convert.ToDouble(tempValue);
                strSetvalue = (dTemp * 2).ToString();
            }
            else if(nRowIndex == 52)
            {
                var tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
                double dTemp = Convert.ToDouble(tempValue);
                if (dTemp % 2 != 0)
                {
                    MessageBox.Show("输入值应为偶数", "消息", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                strSetvalue = (dTemp / 2).ToString();
            }
            else if ((nRowIndex >= 18) && (nRowIndex <= 33))
            {
                var _tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
                strSetvalue = ((double.Parse(_tempValue)) * 1000).ToString();
            }
            else
            {
                strSetvalue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[3].Text;
            }

            // These two properties feed GetCmdString and stay on BmuParams for the worker's
            // SetParam task.
            m_bms.CurrScaningBmu.BmuParams.Index = nRowIndex;
            m_bms.CurrScaningBmu.BmuParams.Setvalue = strSetvalue;
            string command = m_bms.CurrScaningBmu.BmuParams.GetCmdString(BMUParameters.ParamSetType.Setting);

            //构造任务消息
            TaskMessage tmsg = new TaskMessage(TaskFlag.SetParam, m_bms, "配置参数", DoParamSetComplete, DoParamSetOutput, DoParamSetProgress, null);
            // If the worker refuses the task, progress is put back to 0 so the row's set button
            // stays usable.
            if (!m_bkgWorker.SendMessage(tmsg, true))
            {
                MessageBox.Show(MultiLanguage.GetName(m_language, "busy"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[6].Data = 0;
                return;
            }
            // 20 marks the set as in flight; further set clicks are ignored until progress reaches
            // 100 or is reset to 0.
            Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[6].Data = 20;//进度条起始值

        }



        #endregion b49BMU设置

        /// <summary>
        /// Same flow as ParamSet_PostB49 with the row map shifted: reads column 2, treats row 46 as
        /// doubled, row 48 as halved and even-only, rows 47 and 49 as schedules, row 50 as on/off,
        /// and writes progress to column 5.
        /// </summary>
        private void ParamSet_PretB49()
        {
            
            string strText = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
            string strSetvalue = string.Empty;
            if (strText == null)
                return;

            
            // True for rows below 47, row 48 and row 51, which get the numeric pattern; that
            // pattern is unanchored, so any text containing a digit or minus passes, e.g. "a1".
            if (!(nRowIndex >= 47 && nRowIndex != 48) || nRowIndex == 51)
            {//数值型
                Regex regex = new Regex(@"[-0-9]+");
                if (!regex.Match(strText).Success)
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else if (nRowIndex == 47 || nRowIndex == 49)
            {//均衡器开关时间
                Regex regex = new Regex(@"(day|week|month)\s+([0-9]{1,2}\s+){3,}[0-9]{1,2}");
                if (!regex.Match(strText).Success)
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else if (nRowIndex == 50)
            {
                Regex regex = new Regex(@"o(n|ff)");

                if (!regex.Match(strText).Success)
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            // Row 46 is doubled and row 48 halved, e.g. "8" gives "4"; an odd value shows the
            // validinput message.
            if (nRowIndex == 46)
            {
                var tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
                double dTemp = Convert.ToDouble(tempValue);
                strSetvalue = (dTemp * 2).ToString();
            }
            else if (nRowIndex == 48)
            {
                var tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
                double dTemp = Convert.ToDouble(tempValue);
                if (dTemp % 2 != 0)
                {
                    MessageBox.Show(MultiLanguage.GetName(m_language, "validinput"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                strSetvalue = (dTemp / 2).ToString();
            }
            else if ((nRowIndex >= 18) && (nRowIndex <= 33))
            {
                var _tempValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
                var temp = (double.Parse(_tempValue)) * 1000;

                // For rows 18 to 33 the limits are compared after scaling, e.g. "3.2" becomes 3200
                // and is checked against LowLimit and HighLimit as is.
                if (bDefaultRange)
                {
                    int highVal = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.HighLimit;
                    int lowVal = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.LowLimit;


                    if (temp < lowVal || temp > highVal)
                    {
                        MessageBox.Show(MultiLanguage.GetName(m_language, "outrange"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                strSetvalue = temp.ToString();
            }
            else
            {
                strSetvalue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
            }

            //范围验证
            if (bDefaultRange)
            {
                // The second range check compares the unscaled text, and a parse failure shows the
                // exception text.
                if (m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.HasLimits)
                {
                    int highVal = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.HighLimit;
                    int lowVal = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.LowLimit;

                    string sValue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
                    try
                    {
                        double value = double.Parse(sValue);
                        if (bDefaultRange)
                        {
                            if (value < lowVal || value > highVal)
                            {
                                MessageBox.Show(MultiLanguage.GetName(m_language, "outrange"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        return;
                    }
                }

                // With range checking on, strSetvalue becomes the raw column text, so the scaled,
                // doubled or halved results above are sent only when range checking is off.
                strSetvalue = Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text;
                //构造设置命令
                m_bms.CurrScaningBmu.BmuParams.Index = nRowIndex;
                m_bms.CurrScaningBmu.BmuParams.Setvalue = strSetvalue;
                string cmd = m_bms.CurrScaningBmu.BmuParams.GetCmdString(BMUParameters.ParamSetType.Setting);
            }
            else
            {
                //构造设置命令
                m_bms.CurrScaningBmu.BmuParams.Index = nRowIndex;
                m_bms.CurrScaningBmu.BmuParams.Setvalue = strSetvalue;
                string cmd = m_bms.CurrScaningBmu.BmuParams.GetCmdString(BMUParameters.ParamSetType.Setting);
            }

            //构造任务消息
            TaskMessage tmsg = new TaskMessage(TaskFlag.SetParam, m_bms, "配置参数", DoParamSetComplete, DoParamSetOutput, DoParamSetProgress, null);
            // Same busy handling as the PostB49 path, but applied to column 5.
            if (!m_bkgWorker.SendMessage(tmsg, true))
            {
                MessageBox.Show(MultiLanguage.GetName(m_language, "busy"), MultiLanguage.GetName(m_language, "info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[5].Data = 0;
                return;
            }
            Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[5].Data = 20;//进度条起始值

        }

        /// <summary>
        /// Called by the worker when a set task ends; Invoke runs UpParameterTable on the UI thread
        /// and waits for it.
        /// </summary>
        private void DoParamSetComplete(TaskMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            this.Invoke(new MethodInvoker(delegate
            {
                UpParameterTable(bms);
            }
            ));
        }

        /// <summary>
        /// On success the set-time column (index 7) gets the current time and the current value is
        /// re-read from the dictionary for nRowIndex; a failed set leaves both unchanged.
        /// </summary>
        private void UpParameterTable(BatManageSystem bms)
        {
            if (bms.CurrScaningBmu.BmuParams.DictParamOperationResult[ParamOperationType.Set])
            {
                this.Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[7].Text = DateTime.Now.ToString();//设置时间
                this.Table_ParameterSet.Refresh();//刷新

                this.Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[2].Text = bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(nRowIndex).Value.Itemvalue;
            }
            
            // Group sets get their final status from UpParameterTableProgress at 100 instead of
            // here.
            if (!bms.GroupSet)
            {
                this.tlslbl_ParaStatus.Text = bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.AfterSetting);
            }
        }
     

        private void DoParamSetOutput(TaskMessage msg, string text)
        {
            m_ow.SetText(text);
        }

        /// <summary>
        /// Progress callback from the worker; marshals each update onto the UI thread.
        /// </summary>
        private void DoParamSetProgress(TaskMessage msg, int progress)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            this.Invoke(new MethodInvoker(delegate
            {
                UpParameterTableProgress(bms, progress);
            }
            ));

        }
        ///<summary>
        ///更新进度条
        ///</summary>
        private void UpParameterTableProgress(BatManageSystem bms,int progress)
        {
            //更新进度
            Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[6].Data = progress;
            // The status first shows the Setting note; for a group set it is replaced right after.
            this.Table_ParameterSet.Refresh();
            this.tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.Setting);
            //更改状态提示
            if (bms.GroupSet && 100!=progress)
            {
                // For group sets the note depends on progress: GroupSetting below 100,
                // AfterGroupSet at 100, when the set time is also stamped, since UpParameterTable
                // stamps it only on a successful Set flag.
                this.tlslbl_ParaStatus.Text = bms.CurrScaningBmu.BmuParams.GetSetNote(
m_language, BMUParameters.ParamSetStep.GroupSetting);
            }
            else if (bms.GroupSet && 100 == progress)
            {
                this.tlslbl_ParaStatus.Text = bms.CurrScaningBmu.BmuParams.GetSetNote(m_language, BMUParameters.ParamSetStep.AfterGroupSet);
                Table_ParameterSet.TableModel.Rows[nRowIndex].Cells[7].Text = DateTime.Now.ToString();//设置时间
            }
        }

        ///<summary>
        ///复选框改变标志参数设置窗状态
        ///</summary>
        private void ParameterSet_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
                m_mf.tlsmi_ParamSetWndChk = false;
            else
            {
                m_mf.tlsmi_ParamSetWndChk = true;
            }
        }

        /// <summary>
        /// The two range items behave like radio options: both are unchecked, then the clicked one
        /// is checked and bDefaultRange follows it.
        /// </summary>
        private void tlsmi_DefaultRange_Click(object sender, EventArgs e)
        {
            SetuncheckedAll();
            tlsmi_DefaultRange.Checked = true;
            bDefaultRange = true;
            this.Table_ParameterSet.Refresh();
        }

        /// <summary>
        /// Turns range checking off for later sets; only the Ralnovex item stays checked.
        /// </summary>
        private void tlsmi_Ralnovex_Click(object sender, EventArgs e)
        {
            SetuncheckedAll();
            tlsmi_Ralnovex.Checked = true;
            bDefaultRange = false;
            this.Table_ParameterSet.Refresh();
        }

        private void SetuncheckedAll()
        {
            this.tlsmi_DefaultRange.Checked = false;
            this.tlsmi_Ralnovex.Checked = false;
        }


        /// <summary>
        /// The status text is translated from CurrSetStep before the TableModel check, so that part
        /// runs even before Load has built the table; m_language changes only after that check
        /// passes.
        /// </summary>
        public void UpdateUILanguage(Language language)
        {
            tlslbl_ParaStatus.Text = m_bms.CurrScaningBmu.BmuParams.GetSetNote(language, m_bms.CurrScaningBmu.BmuParams.CurrSetStep);
            if (this.Table_ParameterSet.TableModel == null)//未实例化
                return;
            m_language = language;
            //主界面
            this.Text = MultiLanguage.GetName(language, "paramwndname");
            //工具按钮
            this.tlsBn_Refresh.ToolTipText = MultiLanguage.GetName(language, "param_refreshtip");
            // The tooltips and menu texts come from the MultiLanguage table by key, for the
            // language passed in.
            this.tlsBn_Default.ToolTipText = MultiLanguage.GetName(language, "param_defaulttip");
            this.tlsBn_Save.ToolTipText = MultiLanguage.GetName(language, "param_savetip");
            this.tlsmi_DefaultRange.ToolTipText = MultiLanguage.GetName(language, "param_defaultrangetip");
            this.tlsmi_Ralnovex.ToolTipText = MultiLanguage.GetName(language, "param_pylonrangetip");
            this.tlsmi_DefaultRange.Text = MultiLanguage.GetName(language, "param_defaultrange");
            this.tlsmi_Ralnovex.Text = MultiLanguage.GetName(language, "param_pylonrange");
            this.toolStripDropDownButton1.ToolTipText = MultiLanguage.GetName(language, "param_rangetip");

            //小列名
            Table_ParameterSet.ColumnModel.Columns[0].Text = MultiLanguage.GetName(language, "index"); //"序号"
            // Header indexes follow the column model order, so index 7 gets the set-time text and
            // index 8 the note text.
            Table_ParameterSet.ColumnModel.Columns[1].Text = MultiLanguage.GetName(language, "paramname");//"参数名称"
            Table_ParameterSet.ColumnModel.Columns[2].Text = MultiLanguage.GetName(language, "currentval"); // "当前值"
            Table_ParameterSet.ColumnModel.Columns[3].Text = MultiLanguage.GetName(language, "setval"); // "设置值";
            Table_ParameterSet.ColumnModel.Columns[4].Text = MultiLanguage.GetName(language, "setall"); // "设置所有"
            Table_ParameterSet.ColumnModel.Columns[5].Text = MultiLanguage.GetName(language, "setbutton"); // "设置按钮"
            Table_ParameterSet.ColumnModel.Columns[6].Text = MultiLanguage.GetName(language, "setprogress"); // "设置进度"
            Table_ParameterSet.ColumnModel.Columns[7].Text = MultiLanguage.GetName(language, "settime"); // 设置时间
            Table_ParameterSet.ColumnModel.Columns[8].Text = MultiLanguage.GetName(language, "note"); // "参数说明"

            //信息表格
            for (int i = 0; i < m_bms.CurrScaningBmu.BmuParams.DictParamItems.Count; i++)
            {
                // Rewrites each row's name, note and button text in the new language; the values
                // and progress cells are left untouched.
                this.Table_ParameterSet.TableModel.Rows[i].Cells[1].Text = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.GetItemNameString(m_language);
                this.Table_ParameterSet.TableModel.Rows[i].Cells[8].Text = m_bms.CurrScaningBmu.BmuParams.DictParamItems.ElementAt(i).Value.GetNoteString(m_language);
                this.Table_ParameterSet.TableModel.Rows[i].Cells[5].Text = MultiLanguage.GetName(language,"set");
            }
        }

        /// <summary>
        /// Reads the window's Visible, not the table's, and returns early while m_mf is still null,
        /// as it is during InitializeComponent and when the parameterless constructor is used.
        /// </summary>
        private void Table_ParameterSet_VisibleChanged(object sender, EventArgs e)
        {
            if (m_mf == null)//mf变量未初始化
                return;
            if (this.Visible == false)
            {
                m_mf.tlsmi_ParamSetWndChk = false;
            }
            else
            {
                m_mf.tlsmi_ParamSetWndChk = true;
            }
        }
    }
}
