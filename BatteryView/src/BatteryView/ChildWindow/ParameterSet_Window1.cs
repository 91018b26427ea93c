/*
 * Shows the parameter list of the unit currently being scanned in a grid. Lets the user type a new
 * value and send it to that unit or to every linked unit, and sends reload, factory-default and
 * store commands from the toolbar. Every command goes to a shared background worker through one
 * message template whose completion, output and progress callbacks are marshalled onto the UI
 * thread. The field m_step ties a request to its reply: GetSetNote both builds the status text and
 * stores the step it was given, and MsgCompleteProcess picks its follow-up work by reading that
 * step. Grid rows are the parameter categories flattened in order, and each flat row index doubles
 * as the item index on the unit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ralnovex.Battery;

using BatteryView.Utilities;
using BatteryView.UserControl;

namespace BatteryView.ChildWindow
{
    public partial class ParameterSet_Window1 : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        /// <summary>
        /// Built once in the constructor with this window's completion, output and progress
        /// handlers; every command below is produced from it by CreateMessage with a different
        /// flag.
        /// </summary>
        private RalnovexMessage m_msg;
        private BatManageSystem m_bms;
        private MsgBackgroundWorker m_bkgWorker;

        private MainFrame m_mf;
        private DeviceList_Window m_dw;
        private StringOutput_Window m_ow;
        /// <summary>
        /// Records which request is in flight or which result was last shown. Apart from this
        /// initializer it is written only inside GetSetNote, so each SetStatus(GetSetNote(step))
        /// call also moves this state, and MsgCompleteProcess reads it to decide what a finished
        /// reply means. Starting at Ready means a language change before any command shows the
        /// ready text.
        /// </summary>
        private ParamSetStep m_step = ParamSetStep.Ready;

        /// <summary>
        /// Column positions in the grid built by InitializationDataGridView; the Add calls there
        /// must stay in this order, because every cell access in the file goes through these
        /// indices and the progress and button cells need the matching column types.
        /// </summary>
        private const int index_col = 0;
        private const int name_col = 1;
        private const int value_col = 2;
        private const int setval_col = 3;
        private const int setallchk_col = 4;
        private const int setbtn_col = 5;
        private const int setprog_col = 6;
        private const int note_col = 7;
        private int _currentDevIdx = 0;
        public ParameterSet_Window1()
        {
            // InitializeComponent runs first so the designer's grid exists;
            // InitializationDataGridView then overrides designer settings such as the row template
            // height, 23 there and 21 afterwards.
            InitializeComponent();

            this.Text = MultiLanguages.GetItemName("parameter_set_window");
            InitializationDataGridView(dataGridView1);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the grid columns exist before the
        /// node-selection handler is attached. After that, choosing another unit in the device list
        /// either redraws cached values or requests them.
        /// </summary>
        public ParameterSet_Window1(BatManageSystem bms, MsgBackgroundWorker bkgWorker, MainFrame mf, DeviceList_Window dw, StringOutput_Window ow)
            : this()
        {
            m_bms = bms;
            m_msg = new RalnovexMessage(MsgFlag.None, m_bms, MultiLanguages.GetItemName("set_parameter"), DoMsgComplete, DoMsgOutput, DoMsgProgress, null);
            m_bkgWorker = bkgWorker;
            m_mf = mf;
            m_dw = dw;
            m_dw.RaiseNodeSelectEvent += M_dw_RaiseNodeSelectEvent;
            m_ow = ow;
        }

        private void InitializationDataGridView(DataGridView dtgdv)
        {
            dtgdv.AllowUserToAddRows = false;
            dtgdv.RowHeadersVisible = false;
            dtgdv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // Clearing first leaves the grid with exactly the eight columns added below, so the
            // index constants match their positions.
            dtgdv.Columns.Clear();

            dtgdv.Columns.Add(new DataGridViewTextBoxColumn());
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn());
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn());
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn());
            dtgdv.Columns.Add(new DataGridViewCheckBoxColumn());  
            dtgdv.Columns.Add(new DataGridViewButtonColumn());
            // Its cells take an integer that MsgProgressProcess writes during a set request.
            dtgdv.Columns.Add(new DataGridViewProgressColumn());
            dtgdv.Columns.Add(new DataGridViewTextBoxColumn());

            dtgdv.Columns[setprog_col].DefaultCellStyle.BackColor = Color.LightGreen;

            for (int i = 0; i < dtgdv.Columns.Count; i++)
            {
                dtgdv.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                // In Fill mode widths are shared in proportion to FillWeight. The weights below
                // total 440, so while all columns are shown the note column gets 200/440, about 45
                // percent of the width, and the index column 20/440, about 4.5 percent.
                dtgdv.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dtgdv.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            }

            // Only the typed setting value, the set-all checkbox and the progress cell are
            // editable; index, name, value and note come from the unit.
            dtgdv.Columns[index_col].ReadOnly = true;
            dtgdv.Columns[name_col].ReadOnly = true;
            dtgdv.Columns[value_col].ReadOnly = true;
            dtgdv.Columns[setval_col].ReadOnly = false;
            dtgdv.Columns[setallchk_col].ReadOnly = false;
            dtgdv.Columns[setbtn_col].ReadOnly = true;
            dtgdv.Columns[setprog_col].ReadOnly = false;
            dtgdv.Columns[note_col].ReadOnly = true;

            dtgdv.Columns[name_col].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            dtgdv.Columns[index_col].FillWeight = 20;
            dtgdv.Columns[name_col].FillWeight = 40;
            dtgdv.Columns[value_col].FillWeight = 40;
            dtgdv.Columns[setval_col].FillWeight = 40;
            dtgdv.Columns[setallchk_col].FillWeight = 20;
            dtgdv.Columns[setbtn_col].FillWeight = 20;
            dtgdv.Columns[setprog_col].FillWeight = 60;
            dtgdv.Columns[note_col].FillWeight = 200;

            // English defaults; UpdateUILanguage replaces these with text from MultiLanguages.
            dtgdv.Columns[index_col].HeaderText = "Index";
            dtgdv.Columns[name_col].HeaderText = "Item";
            dtgdv.Columns[value_col].HeaderText = "Value";
            dtgdv.Columns[setval_col].HeaderText = "Setting Value";
            dtgdv.Columns[setallchk_col].HeaderText = "Setting All";
            dtgdv.Columns[setbtn_col].HeaderText = "Set";
            dtgdv.Columns[setprog_col].HeaderText = "Progress";
            dtgdv.Columns[note_col].HeaderText = "Note";

            // EditOnEnter starts editing as soon as a cell becomes current, so one click on the
            // setting cell is enough to start typing.
            dtgdv.EditMode = DataGridViewEditMode.EditOnEnter;

            dtgdv.RowTemplate.Height = 21;
            dtgdv.AllowUserToResizeRows = false;

            // Content clicks drive the set button and the set-all checkbox. The dirty-state
            // handler pushes edits into cell values so that click handler can read them.
            dtgdv.CellContentClick += Dtgdv_CellContentClick;
            dtgdv.CurrentCellDirtyStateChanged += Dtgdv_CurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// Public entry for building the rows from the unit currently being scanned. It must run
        /// before RefreshItemValues, UpdateUILanguage or any progress callback, since all of them
        /// index existing rows directly.
        /// </summary>
        public void InitializeParamView()
        {
            InitializeParameterView(m_bms, dataGridView1);           
        }

        /// <summary>
        /// Commits an edit as soon as the current cell turns dirty. A checkbox toggle or typed text
        /// is then stored in the cell's Value at once instead of when focus leaves the cell, and
        /// the click handler reads those values directly.
        /// </summary>
        private void Dtgdv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridView dtgView = sender as DataGridView;
            if (dtgView.IsCurrentCellDirty)
            {
                dtgView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Rebuilds all rows from the current unit's categories. Row rowIndex holds item k of category j,
        /// where rowIndex is the count of all earlier categories' items plus k. For categories of 3 and 5
        /// items, item 2 of category 1 lands on row 3 + 2 = 5 and shows index 6. With no categories
        /// it returns before clearing, so any old rows stay.
        /// </summary>
        private void InitializeParameterView(BatManageSystem bms, DataGridView dtgdv)
        {
            BatManageUnit bmu = bms.CurrScaningBmu;
            int categoryCount = bms.CurrScaningBmu.BmuParams.Count;
            BMUParamterItem bmuPItem = null;
            int rowIndex = 0;
            if (categoryCount <= 0)
            {
                return;
            }

            dtgdv.Rows.Clear();
            DataGridViewRow dr = null;
            int prevCateCount = 0;
            for (int j = 0; j < categoryCount; j++)
            {
                int paramItemCount = bmu.BmuParams[j].Count;
                // Appends this category's row count to the end, so after category j the grid holds
                // exactly the running total the index math below expects.
                dtgdv.Rows.Add(paramItemCount);
                if (j != 0)
                {
                    // Running total of items in all earlier categories. It is updated before the
                    // inner loop, so the first item of category j lands just after the last item
                    // of category j - 1.
                    prevCateCount += bmu.BmuParams[j - 1].Count;
                }
                for (int k = 0; k < paramItemCount; k++)
                {
                    if (j == 0)
                    {
                        rowIndex = k;
                    }
                    else
                    {
                        rowIndex = prevCateCount + k;
                    }
                    dr = dtgdv.Rows[rowIndex];
                    bmuPItem = bmu.BmuParams[j][k];
                    // Stripes follow the flat row index, not the position inside a category, so
                    // the alternation continues across category borders.
                    if (rowIndex % 2 == 0)
                    {
                        dr.DefaultCellStyle.BackColor = Color.LightYellow;
                    }
                    else
                    {
                        dr.DefaultCellStyle.BackColor = Color.LightSteelBlue;
                    }
                    dr.Cells[index_col].Value = rowIndex + 1;
                    dr.Cells[name_col].Value = bmuPItem.PossibleItemName;
                    dr.Cells[value_col].Value = bmuPItem.Itemvalue;
                    // Each row starts with no typed value, an unchecked set-all box and zero
                    // progress.
                    dr.Cells[setval_col].Value = string.Empty;
                    dr.Cells[setallchk_col].Value = false;
                    dr.Cells[setbtn_col].Value = MultiLanguages.GetItemName("set");
                    dr.Cells[setprog_col].Value = 0;
                    dr.Cells[note_col].Value = bmuPItem.PossibleItemNote;
                }
            }

            // Hidden after every rebuild, so the set-all choice cannot be made from the grid while
            // it stays hidden.
            dtgdv.Columns[setallchk_col].Visible = false;
        }
        
        /// <summary>
        /// Copies current values from the scanned unit into the Value column, using the same flat
        /// row mapping as InitializeParameterView. It indexes rows directly, so it expects the grid
        /// to hold one row per item with the category sizes unchanged since the rows were built.
        /// </summary>
        public void RefreshItemValues(BatManageSystem bms)
        {
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUParamCollection bParamCol = bmu.BmuParams;

            int categoryCount = bParamCol.Count;
            BMUParamterItem bmuPItem = null;
            int rowIndex = 0;
            int prevCateCount = 0;
            if (categoryCount <= 0)
            {
                return;
            }

            for (int j = 0; j < categoryCount; j++)
            {
                if (j != 0)
                {
                    prevCateCount += bParamCol[j - 1].Count;
                }
                int paramItemCount = bmu.BmuParams[j].Count;
                for (int i = 0; i < paramItemCount; i++)
                {
                    if (j == 0)
                    {
                        rowIndex = i;
                    }
                    else
                    {
                        rowIndex = prevCateCount + i;
                    }
                    DataGridViewRow dr = this.dataGridView1.Rows[rowIndex];
                    bmuPItem = bmu.BmuParams[j][i];
                    dr.Cells[value_col].Value = bmuPItem.Itemvalue;
                    // Typed setting values are cleared only after a user refresh, whose step is
                    // still BeforeRefresh here. MsgCompleteProcess calls this method before
                    // SetStatus, so the step has not yet moved on. After a default or load, and
                    // after CurrLoad from node selection, the typed text stays.
                    if (m_step == ParamSetStep.BeforeRefresh) dr.Cells[setval_col].Value = "";
                }
            }
        }
        /// <summary>
        /// Updates one row after a single set. The collection's Index is used both as the flat row
        /// index and as the item index, so it has to match the row that was clicked. Refresh
        /// repaints the grid at once.
        /// </summary>
        private void UpdateParamValue(DataGridView dtgdv, BatManageSystem bms)
        {
            BatManageUnit bmu = bms.CurrScaningBmu;
            int id = bmu.BmuParams.Index;

            dtgdv.Rows[id].Cells[value_col].Value = bmu.BmuParams.GetParamItem(id).Itemvalue;
            dtgdv.Refresh();
        }       

        private void ParameterSet_Window1_Load(object sender, EventArgs e)
        {

        }

        private void Dtgdv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

        }
        /// <summary>
        /// Invoke runs MsgCompleteProcess on the UI thread and blocks the calling thread until it
        /// returns. A reply therefore cannot be handled until the click or toolbar handler that
        /// sent the message has returned and stored its step.
        /// </summary>
        private void DoMsgComplete(RalnovexMessage msg)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                MsgCompleteProcess(msg);
            }));
        }

        /// <summary>
        /// Maps the step stored when the request was sent to its follow-up work. Each branch calls
        /// SetStatus with a result step, which also replaces m_step, so a second completion for the
        /// same request falls into the empty cases and changes nothing. Example: a toolbar refresh
        /// stores BeforeRefresh; on completion the values are reloaded, typed values cleared, and
        /// the step becomes Refresh.
        /// </summary>
        private void MsgCompleteProcess(RalnovexMessage msg)
        {
            // The rows updated are those of whatever unit is the system's current scanning unit
            // when the reply arrives.
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUParamCollection bpc = bmu.BmuParams;

            switch (m_step)
            {
                case ParamSetStep.Setting:
                    // The single-row update runs before the status, so the grid already shows the
                    // unit's value when success or failure is reported.
                    UpdateParamValue(this.dataGridView1, bms);
                    SetStatus(GetSetNote(ParamSetStep.AfterSingleSetting));
                    break;
                // Reached only after MsgProgressProcess saw IsSetAll and switched the step to
                // GroupSetting; the status then summarises the per-unit results.
                case ParamSetStep.GroupSetting:
                    SetStatus(GetSetNote(ParamSetStep.AfterGroupSet));
                    break;
                case ParamSetStep.BeforeRefresh:
                    RefreshItemValues(bms);
                    SetStatus(GetSetNote(ParamSetStep.Refresh));
                    break;
                case ParamSetStep.BeforeSave:
                    SetStatus(GetSetNote(ParamSetStep.Save));
                    break;
                case ParamSetStep.BeforeDefault:
                    RefreshItemValues(bms);
                    SetStatus(GetSetNote(ParamSetStep.Default));
                    break;
                case ParamSetStep.BeforeLoad:
                    RefreshItemValues(bms);
                    SetStatus(GetSetNote(ParamSetStep.Load));
                    break;
                case ParamSetStep.AfterSingleSetting:
                    break;
                case ParamSetStep.Refresh:
                    break;
                case ParamSetStep.Load:
                    break;
                case ParamSetStep.Save:
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Passes worker text to the output window on the UI thread.
        /// </summary>
        private void DoMsgOutput(RalnovexMessage msg, string text)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                m_ow.SetText(text);
            }));

        }

        private void DoMsgProgress(RalnovexMessage msg, int progress)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                MsgProgressProcess(msg, progress);
            }));
        }

        /// <summary>
        /// Writes progress into the progress cell of the row given by the collection's Index.
        /// During a set-all run it also rewrites the status to GroupSetting, which names the unit
        /// now being set and switches m_step. The completion then shows the group summary instead
        /// of a single result.
        /// </summary>
        private void MsgProgressProcess(RalnovexMessage msg, int progress)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            BatManageUnit bmu = bms.CurrScaningBmu;
            int id = bmu.BmuParams.Index;

            this.dataGridView1.Rows[id].Cells[setprog_col].Value = progress;

            if (bmu.BmuParams.IsSetAll)
            {
                SetStatus(GetSetNote(ParamSetStep.GroupSetting));
            }
        }

        private void DoMsgTimeout(Object msgArg, RalnovexMessage msg)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                
            }));
        }

        /// <summary>
        /// Only ConsoleConnected counts as connected. Any other state shows a box and sets the
        /// Disconnect status, which also stores that step.
        /// </summary>
        private bool CheckConnection()//check connection
        {
            if(! (m_bms.ConnectState == ConnectState.ConsoleConnected) )
            {
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), 
                    MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                SetStatus(GetSetNote(ParamSetStep.Disconnect));
                return false;
            }
            return true;
        }

        /// <summary>
        /// A false return from the worker means it refused the message, and the user then sees a
        /// busy box. Callers store their Before step only when this returns true, so a refused
        /// request leaves m_step as it was. bEmergency is passed straight through; every caller
        /// here passes true.
        /// </summary>
        private bool SendMessage(RalnovexMessage msg, bool bEmergency)
        {
            if(!m_bkgWorker.SendMessage(msg, bEmergency))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), 
                    MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            return true;
        }

        /// <summary>
        /// If the selected unit's parameters are already loaded, it only redraws the values and
        /// sets CurrLoad, through Invoke so the grid work runs on the UI thread. Otherwise, and
        /// only while the window is visible, it requests the list and stores BeforeLoad. The
        /// completion then loads values into the grid and reports Load.
        /// </summary>
        private void M_dw_RaiseNodeSelectEvent(object sender, NodeSelectedEventArgs e)
        {
            BatManageUnit bmu = m_bms.CurrScaningBmu;

            if (bmu.BmuParams.IsLoaded)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    SetStatus(GetSetNote(ParamSetStep.CurrLoad));
                    RefreshItemValues(m_bms);

                }));
            }
            else
            {
                if (this.Visible)
                {
                    if (SendMessage(m_msg.CreateMessage(MsgFlag.RefreshConfig, m_bms, MultiLanguages.GetItemName("parameter_refresh")), true)) SetStatus(GetSetNote(ParamSetStep.BeforeLoad));
                }
               
            }
        }

        /// <summary>
        /// The clicked row index is used directly as the item index in the parameter collection,
        /// relying on the flat row order built by InitializeParameterView. Header clicks give a row
        /// index of -1 and return at once.
        /// </summary>
        private void Dtgdv_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dtgdv = (DataGridView)sender;
            int rowidx = e.RowIndex;
            if (rowidx < 0) return;
            DataGridViewCell setValCell = dtgdv.Rows[e.RowIndex].Cells[setval_col];

            BatManageUnit bmu = m_bms.CurrScaningBmu;
            BMUParamCollection bpc = bmu.BmuParams;
            BMUParamterItem currItem = bpc.GetParamItem(e.RowIndex);
            ParamType paramType = currItem.ParamType;

            // The operation type and result flag are reset before the checks below, so they are
            // set even when the click is then rejected.
            bmu.BmuParams.ParamOpType = ParamOperationType.Set;
            bmu.BmuParams.OperateResult = false;

            // A read-only item stops here for any clicked column, with a status text but no box.
            if (currItem.IsReadOnly)
            {
                SetStatus(GetSetNote(ParamSetStep.ReadOnly));
                return;
            }

            if (rowidx < 0) return;
            if (!CheckConnection()) return;

            // In parallel mode the checkbox is disabled for items that cannot be set on linked
            // units, and its value is forced to false.
            if (e.ColumnIndex == setallchk_col)
            {
                if (m_bms.Parallel)// if is multiple units mode
                {
                    DataGridViewCell setAllCell = dtgdv.Rows[e.RowIndex].Cells[setallchk_col];
                    if (!currItem.IsSupportUnit)
                    {
                        setAllCell.Value = false;
                        SetStatus(GetSetNote(ParamSetStep.NotSupport));
                    }
                    setAllCell.ReadOnly = !currItem.IsSupportUnit;
                }                
            }

            if (e.ColumnIndex == setbtn_col)
            {
                // Reads the committed text from the setting cell of the same row (setValCell), not from
                // the clicked button cell.
                object inputValue = string.Empty;
                inputValue = setValCell.Value;
                if (inputValue == null || string.IsNullOrEmpty(inputValue.ToString()))
                {
                    // An empty input is refused except for TIME items. Those get the current local
                    // time as two-digit year, month, day, hour, minute and second, separated by
                    // spaces.
                    if (!(paramType == ParamType.TIME))
                    {
                        SetStatus(GetSetNote(ParamSetStep.Empty));
                        return;
                    }
                    else
                    {
                        inputValue = DateTime.Now.ToString("yy MM dd HH mm ss");
                    }

                }                

                if (m_bms.Parallel)// if is multiple units mode
                {
                    DataGridViewCell setAllCell = dtgdv.Rows[e.RowIndex].Cells[setallchk_col];
                    if (!currItem.IsSupportUnit)
                    {
                        setAllCell.Value = false;
                    }
                    setAllCell.ReadOnly = !currItem.IsSupportUnit;
 
                    // bool.TryParse turns a checked box into true and anything else into false,
                    // including a null value first turned into an empty string. The result goes
                    // into IsSetAll, which MsgProgressProcess reads later.
                    object setAllValue = dtgdv.Rows[e.RowIndex].Cells[setallchk_col].Value;
                    if (setAllValue == null) setAllValue = "";
                    bool bSetAll = false;
                    bool.TryParse(setAllValue.ToString(), out bSetAll);
                    bpc.IsSetAll = bSetAll;
                    if (bSetAll)
                    {
                        // Writes the same text into the same item index on every unit from 0 to
                        // MaxUnit - 1, resetting each unit's operation type and result first.
                        // currItem and bpc are reassigned inside the loop, so afterwards they
                        // refer to the last unit, and the pattern check below runs on that unit's
                        // item.
                        for (int i = 0; i < m_bms.MaxUnit; i++)
                        {
                            bmu = m_bms.Bmus[i];
                            bpc = bmu.BmuParams;
                            currItem = bpc.GetParamItem(e.RowIndex);

                            bpc.ParamOpType = ParamOperationType.Set;
                            bpc.OperateResult = false;
                            currItem.SetSetVaule(inputValue.ToString());                                
                        }
                    }
                    else
                    {
                        currItem.SetSetVaule(inputValue.ToString());
                    }

                }
                else//single unit mode
                {
                    currItem.SetSetVaule(inputValue.ToString());
                }

                // An invalid value stops before anything is sent. A valid one goes through the
                // SendMessage wrapper, so a refused request shows the busy box and leaves the
                // status alone. An accepted one stores Setting, which becomes GroupSetting once
                // progress arrives for a set-all run.
                if (!currItem.CheckPattern())
                {
                    SetStatus(GetSetNote(ParamSetStep.Invalid));
                    return;
                }
                //send setting command
                if (SendMessage(m_msg.CreateMessage(MsgFlag.SetParam, m_bms, MultiLanguages.GetItemName("parameter_set")), true)) SetStatus(GetSetNote(ParamSetStep.Setting));

            }           
        }

        /// <summary>
        /// Stores BeforeRefresh only when the worker accepts the message; the completion then
        /// reloads values and clears the typed settings.
        /// </summary>
        private void tlsbn_refresh_Click(object sender, EventArgs e)
        {
            if (!CheckConnection()) return;
           if (SendMessage(m_msg.CreateMessage(MsgFlag.RefreshConfig, m_bms, MultiLanguages.GetItemName("parameter_refresh")), true))  SetStatus(GetSetNote(ParamSetStep.BeforeRefresh));
        }



        /// <summary>
        /// Stores BeforeDefault; the completion reloads the values the unit now reports but keeps
        /// any typed settings.
        /// </summary>
        private void tlsbn_recover_Click(object sender, EventArgs e)
        {
            if (!CheckConnection()) return;
            if (SendMessage(m_msg.CreateMessage(MsgFlag.DefaultConfig, m_bms, MultiLanguages.GetItemName("parameter_default")), true)) SetStatus(GetSetNote(ParamSetStep.BeforeDefault));
        }

        /// <summary>
        /// Stores BeforeSave; the completion only reports the result and does not reload the grid.
        /// </summary>
        private void tlsbn_save_Click(object sender, EventArgs e)
        {
            if (!CheckConnection()) return;

            if (SendMessage(m_msg.CreateMessage(MsgFlag.SaveConfig, m_bms, MultiLanguages.GetItemName("parameter_save")), true)) SetStatus(GetSetNote(ParamSetStep.BeforeSave));
        }

        /// <summary>
        /// Unlike the toolbar handlers it skips CheckConnection and does nothing while the window
        /// is hidden. It stores BeforeLoad, so the reply is reported as a load rather than a
        /// refresh, and typed values are kept.
        /// </summary>
        public void Refresh_param_after_connection()
        {
            if (this.Visible)
            {
                if (SendMessage(m_msg.CreateMessage(MsgFlag.RefreshConfig, m_bms, MultiLanguages.GetItemName("parameter_refresh")), true)) SetStatus(GetSetNote(ParamSetStep.BeforeLoad));
            }
            
        }

        /// <summary>
        /// Every status shown by this window passes through GetSetNote before reaching this label.
        /// </summary>
        private void SetStatus(string text)
        {
            tlslbl_Status.Text = text;
        }

        public int CurrentDevIdx
        {
            get { return _currentDevIdx; }
            set { _currentDevIdx = value; }
        }
        /// <summary>
        /// Builds the localized status text for a step and stores that step in m_step, so every
        /// status change also changes what MsgCompleteProcess does with the next reply. Unit
        /// numbers are shown one-based: DeviceIndex 0 appears as module 1. Languages other than CHS
        /// and EN leave the text empty.
        /// </summary>
        private string GetSetNote(ParamSetStep step)
        {
            BatManageSystem bms = m_bms;
            BatManageUnit bmu = bms.CurrScaningBmu;
            BMUParamCollection bpc = bmu.BmuParams;

            Language lang = MultiLanguages.Language;
            int device_index = bms.CurrScaningBmu.DeviceIndex;

            bool bParallel = m_bms.Parallel;
            m_step = step;
            string caption = string.Empty;

            // The name of the item being set is used only as the title of the failure boxes below;
            // it stays empty when no item is current.
            BMUParamterItem currItem = bpc.CurrentSettingParamItem;
            if (currItem != null)
            {
                caption = currItem.ItemName;
            }

            string note = string.Empty;

            switch (step)
            {
                case ParamSetStep.Ready:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "就绪.";
                            break;
                        case Language.EN:
                            note = "Ready.";
                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.ReadOnly:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "此参数为只读.";
                            break;
                        case Language.EN:
                            note = "This Parameter item is read only";
                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.Empty:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "输入参数为空.";
                            break;
                        case Language.EN:
                            note = "Input is empty.";
                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.NotSupport:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "这个命令不支持设置从机.";
                            break;
                        case Language.EN:
                            note = "this command don't support slave settings";
                            break;
                        default:
                            break;
                    }
                    break;
                case ParamSetStep.Disconnect:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "设备未连接.";
                            break;
                        case Language.EN:
                            note = "The device is disconnected.";
                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.Offline:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "所选设备未在线.";
                            break;
                        case Language.EN:
                            note = "The device selected is offline.";
                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.Invalid:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "非法的输入的值.";
                            break;
                        case Language.EN:
                            note = "Invalid input value.";
                            break;
                        default:
                            break;
                    }
                    break;
                case ParamSetStep.Setting:
                    switch (lang)
                    {
                        case Language.CHS:
                            // In parallel mode the text names the unit; in single-unit mode the
                            // number is left out.
                            note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 正设置参数..." : "电池组单元正设置参数...";
                            break;
                        case Language.EN:
                            note = bParallel ? "Battery Module" +(device_index + 1).ToString() + ": is setting parameter..." : "Battery Module is setting parameter...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ParamSetStep.GroupSetting:
                    switch (lang)
                    {
                        case Language.CHS:
                            // Uses CurrSettingDeviceIndex rather than the scanning unit's index,
                            // so the number follows the unit being set as progress arrives.
                            note = "电池组单元" + (bms.CurrSettingDeviceIndex + 1).ToString() + ": 正设置参数...";
                            break;
                        case Language.EN:
                            note = "Battery Module" + (bms.CurrSettingDeviceIndex + 1).ToString() + ": is setting parameter...";
                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.AfterSingleSetting:
                    switch (lang)
                    {
                        case Language.CHS:
                            if (bpc.DictParamOperationResult[ParamOperationType.Set])
                            {
                                note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 设置参数设置成功." : "电池组单元参数设置成功.";
                            }
                            else
                            {
                                note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 设置参数设置失败." : "电池组单元参数设置失败.";
                            }
                            break;
                        case Language.EN:
                            if (bpc.DictParamOperationResult[ParamOperationType.Set])
                            {
                                note = bParallel ? "Battery Module" + (device_index + 1).ToString() + ": Parameter setting is succcessful." : "Parameter setting is successful.";
                            }
                            else
                            {
                                note = bParallel ? "Battery Module" + (device_index + 1).ToString() + ": Parameter setting is failed." : "Parameter setting is failed.";
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                // Sums up a set-all run over units 0 to MaxUnit - 1. A true Set result counts as a
                // success; a false one counts as a failure only for an online unit, so offline
                // units are left out. Example: three units where 1 and 3 succeed and online unit 2
                // fails give the success list "1 3" and the failure list "2". If nothing succeeded
                // but an online unit failed, only the failure list is shown. If every unit is
                // offline, none fails and the all-successful text is shown.
                case ParamSetStep.AfterGroupSet:
                    string successSetID = string.Empty;
                    string failSetID = string.Empty;
                    bool bAllSuccessful = true;
                    for (int c = 0; c < bms.MaxUnit; c++)
                    {
                        bpc = bms.Bmus[c].BmuParams;
                        if (bpc.DictParamOperationResult[ParamOperationType.Set])
                        {
                            successSetID = successSetID + (c + 1).ToString() + " ";
                        }
                        else if (bms.Bmus[c].IsOnline)
                        {
                            failSetID = failSetID + (c + 1).ToString() + " ";
                            bAllSuccessful = false;
                        }
                    }
                    switch (lang)
                    {
                        case Language.CHS:
                            note = bAllSuccessful ? "所有电池组单元参数设置成功." : string.IsNullOrEmpty(successSetID) ? "电池组单元: " + failSetID.Trim() + " 参数设置失败." : "电池组单元: " + successSetID.Trim() + " 参数设置成功;电池组单元: " + failSetID.Trim() + " 参数设置失败.";
                            break;
                        case Language.EN:
                            note = bAllSuccessful ? "All modules set paramters successfully." : string.IsNullOrEmpty(successSetID) ? "Module: " + failSetID.Trim() + " set failed." : "Module: " + successSetID.Trim() + " set sucessfully；Module: " + failSetID.Trim() + " set failed.";
                            break;
                    }
                    break;

                case ParamSetStep.BeforeRefresh:
                    switch (lang)
                    {
                        case Language.CHS:
                            // In parallel mode an online unit gets the refreshing text with its
                            // number and an offline one gets the offline text; single-unit mode
                            // always gets the plain refreshing text.
                            note = bParallel ? bmu.IsOnline ? "电池组单元" + (device_index + 1).ToString() + ": 正刷新参数列表..." : "电池组单元" + (device_index + 1).ToString() + ":不在线." : "电池组单元正刷新参数列表...";
                            break;
                        case Language.EN:
                            note = bParallel ? bmu.IsOnline ? "Battery Module" + (device_index + 1).ToString() + ":parameter list is refreshing..." : "Battery Module" + (device_index + 1).ToString() + ": is offline." : "Parameter list is refreshing...";
                            break;
                        default:
                            break;
                    }
                    break;
                // The Refresh, Save and Default result steps also show a message box on failure.
                // Calling GetSetNote again for one of these steps, as UpdateUILanguage does with
                // the stored step, shows the box again.
                case ParamSetStep.Refresh:
                    switch (lang)
                    {
                        case Language.CHS:
                            if (bParallel)
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    note = "电池组单元" + (device_index + 1).ToString() + ":参数列表刷新成功.";
                                }
                                else
                                {
                                    note = "电池组单元" + (device_index + 1).ToString() + ":参数列表刷新失败.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    note = "电池组单元刷新参数列表成功.";
                                }
                                else
                                {
                                    note = "电池组单元刷新参数列表失败.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            if (bParallel)
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    note = "Battery Module" + (device_index + 1).ToString() + ": Parameter list refreshes successfully.";
                                }
                                else
                                {
                                    note = "Battery Module" + (device_index + 1).ToString() + ": Fail to refresh parameter list.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    note = "Parameter list refresh successfully.";
                                }
                                else
                                {
                                    note = "Fail to refresh parameter list.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }

                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.BeforeSave:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 正保存当前参数列表值..." : "电池组单元正保存当前参数列表值...";
                            break;
                        case Language.EN:
                            note = bParallel ? "Battery Module" + (device_index + 1).ToString() + ": is saving current parameter list value..." : "Battery Module is saving current parameter list value......";
                            break;
                        default:
                            break;
                    }
                    break;
                case ParamSetStep.Save:
                    switch (lang)
                    {
                        case Language.CHS:
                            if (bParallel)
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Save])
                                {
                                    note = "电池组单元" + (device_index + 1).ToString() + ": 已保存当前参数列表值.";
                                }
                                else
                                {
                                    note = "电池组单元" + (device_index + 1).ToString() + ": 保存当前参数列表值失败.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Save])
                                {
                                    note = "电池组单元已保存当前参数列表值.";
                                }
                                else
                                {
                                    note = "电池组单元保存当前参数列表值失败.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }

                            break;
                        case Language.EN:
                            if (bParallel)
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Save])
                                {
                                    note = "Battery Module" + (device_index + 1).ToString() + ": has saved current parameter list value.";
                                }
                                else
                                {
                                    note = "Battery Module" + (device_index + 1).ToString() + ": Fail to save current parameter list value.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Save])
                                {
                                    note = "Battery Module has saved current parameter list value.";
                                }
                                else
                                {
                                    note = "Battery Module fail to save current parameter list value";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }

                            break;
                        default:
                            break;
                    }
                    break;

                case ParamSetStep.BeforeDefault:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 正恢复默认参数列表..." : "电池组单元正恢复默认参数列表...";
                            break;
                        case Language.EN:
                            note = bParallel ? "Battery Module" + (device_index + 1).ToString() + ": is restoring parameter list value..." : "Battery Module is restoring parameter list value...";
                            break;
                        default:
                            break;
                    }
                    break;
                case ParamSetStep.Default:
                    switch (lang)
                    {
                        case Language.CHS:
                            if (bParallel)
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Default])
                                {
                                    note = "电池组单元" + (device_index + 1).ToString() + ": 恢复默认参数成功.";
                                }
                                else
                                {
                                    note = "电池组单元" + (device_index + 1).ToString() + ": 恢复默认参数失败.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Default])
                                {
                                    note = "电池组单元恢复默认参数成功.";
                                }
                                else
                                {
                                    note = "电池组单元恢复默认参数失败.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            if (bParallel)
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Default])
                                {
                                    note = "Battery Module" + (device_index + 1).ToString() + ": restores parameter list successful.";
                                }
                                else
                                {
                                    note = "Battery Module" + (device_index + 1).ToString() + "fail to restore parameter list.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (bpc.DictParamOperationResult[ParamOperationType.Default])
                                {
                                    note = "Battery Module restores parameter list successful.";
                                }
                                else
                                {
                                    note = "Battery Module fail to restore parameter list.";
                                    MessageBox.Show(note, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }

                            break;
                        default:
                            break;
                    }
                    break;
                case ParamSetStep.BeforeLoad:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 正获取参数列表..." : "电池组单元正获取参数列表...";
                            break;
                        case Language.EN:
                            note = bParallel ? "Battery Module" + (device_index + 1).ToString() + ": is getting parameter list..." : "Battery Module is getting parameter list...";
                            break;
                        default:
                            break;
                    }
                    break;
                // Load reports success without reading any stored result, unlike Refresh, Save and
                // Default.
                case ParamSetStep.Load:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = bParallel ? "电池组单元" + (device_index + 1).ToString() + ": 获取参数列表成功." : "电池组单元获取参数列表成功.";
                            break;
                        case Language.EN:
                            note = bParallel ? "Battery Module" + (device_index + 1).ToString() + ": gets parameter list successfully." : "Battery Module gets parameter list successfully.";
                            break;
                        default:
                            break;
                    }
                    break;
                // Shown when an already loaded unit is selected; no request is sent for it.
                case ParamSetStep.CurrLoad:
                    switch (lang)
                    {
                        case Language.CHS:
                            note = "电池组单元" + (device_index + 1).ToString() + ": 参数列表信息.";
                            break;
                        case Language.EN:
                            note = "Battery Module" + (device_index + 1).ToString() + ": parameter list information.";
                            break;
                        default:
                            break;
                    }
                    break;                    
                default:
                    break;
            }

            return note;
        }

        /// <summary>
        /// Keeps the main frame's parameter menu check equal to this window's visibility, as the
        /// old ParameterSet_Window did.
        /// </summary>
        private void ParameterSet_Window1_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
                m_mf.tlsmi_ParamSetWndChk = false;
            else
            {
                m_mf.tlsmi_ParamSetWndChk = true;
            }
        }

        /// <summary>
        /// Re-applies the current language. The status is rebuilt from the stored step, and since
        /// GetSetNote stores that same step again the request state is unchanged. Toolbar texts,
        /// tips, headers, and each row's index, name, note and button text are redone with the flat
        /// row mapping. Values, typed settings and progress are untouched, and the grid must
        /// already hold one row per item.
        /// </summary>
        public void UpdateUILanguage()
        {
            BatManageUnit bmu = m_bms.CurrScaningBmu;
            BMUParamCollection bpc = bmu.BmuParams;

            tlslbl_Status.Text = GetSetNote(m_step);
           
            this.Text = MultiLanguages.GetItemName("parameter_set_window");
            tlsbn_refresh.Text = MultiLanguages.GetItemName("refresh");
            tlsbn_recover.Text = MultiLanguages.GetItemName("default");
            tlsbn_save.Text = MultiLanguages.GetItemName("save_parameter");

            tlsbn_refresh.ToolTipText = MultiLanguages.GetItemName("refresh_tip");
            tlsbn_recover.ToolTipText = MultiLanguages.GetItemName("default_tip");
            tlsbn_save.ToolTipText = MultiLanguages.GetItemName("save_parameter_tip");

            dataGridView1.Columns[index_col].HeaderText = MultiLanguages.GetItemName("index");
            dataGridView1.Columns[name_col].HeaderText = MultiLanguages.GetItemName("item");
            dataGridView1.Columns[value_col].HeaderText = MultiLanguages.GetItemName("value");
            // The setting-value header joins the "set" and "value" texts with no separator between
            // them.
            dataGridView1.Columns[setval_col].HeaderText = MultiLanguages.GetItemName("set") + MultiLanguages.GetItemName("value");
            dataGridView1.Columns[setallchk_col].HeaderText = MultiLanguages.GetItemName("set_all");
            dataGridView1.Columns[setbtn_col].HeaderText = MultiLanguages.GetItemName("set");
            dataGridView1.Columns[setprog_col].HeaderText = MultiLanguages.GetItemName("progress");
            dataGridView1.Columns[note_col].HeaderText = MultiLanguages.GetItemName("note");

            int categoryCount = bpc.Count;
            BMUParamterItem bmuPItem = null;
            int rowIndex = 0;
            int prevCateCount = 0;
            if (categoryCount <= 0)
            {
                return;
            }

            for (int j = 0; j < categoryCount; j++)
            {
                int paramItemCount = bmu.BmuParams[j].Count;

                if (j != 0)
                {
                    prevCateCount += bmu.BmuParams[j - 1].Count;
                }
                for (int i = 0; i < paramItemCount; i++)
                {
                    if (j == 0)
                    {
                        rowIndex = i;
                    }
                    else
                    {
                        rowIndex = prevCateCount + i;
                    }
                    DataGridViewRow dr = this.dataGridView1.Rows[rowIndex];
                    bmuPItem = bmu.BmuParams[j][i];
                    dr.Cells[index_col].Value = rowIndex + 1;
                    dr.Cells[name_col].Value = bmuPItem.PossibleItemName;                 
                    dr.Cells[setbtn_col].Value = MultiLanguages.GetItemName("set");
                    dr.Cells[note_col].Value = bmuPItem.PossibleItemNote;
                }
            }
        }
    }
}
