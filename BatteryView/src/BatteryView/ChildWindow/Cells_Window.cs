/*
 * Per-cell view of the module being scanned: one grid row per cell, one column for the cell number and
 * one for each configured cell field (PwrCellInfo.ListConfigedCellDataFieldInfo with WillShow, e.g.
 * voltage, temperature, balance), in configuration order. InitializeCellDataGridViewViaCellNum builds
 * the rows after Initialize; every successful scan (the worker's scan-finished event) copies
 * PwrCellInfo.ListDictCellScanDataFieldInfo, which the getpwr parser fills for bms.CurrScaningBmu, into
 * the rows on the UI thread and marks the highest and lowest voltage and temperature cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BatteryView.Utilities;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// Fills a per-cell grid from the background worker. The scan-finished handler skips failed
    /// scans and windows without a handle, then uses Invoke to run UpdateCellData on the UI thread.
    /// The item at index k of m_listShowedCellFieldInfo is shown in column k+1; this list is
    /// rebuilt together with the columns in InitializeCellDataGridViewViaCellNum, and updating,
    /// column lookup and relabelling all rely on that mapping. The row count is first set from the
    /// cell number and afterwards follows the number of cells in each scan. Formatting and high/low
    /// marking both go through TryGetNumber, which rejects the parse-failure values.
    /// </summary>
    public class Cells_Window : DockContent
    {
        #region   " Fields "

        private BatManageSystem m_bms;          // 电池组管理系统
        private MainFrame m_mf;                 // 主窗体
        private MsgBackgroundWorker m_bkgWorker;// 信息队列消费者

        private const int index_col = 0;        // 电芯序号列

        /// <summary>
        /// 最高/最低值单元格的背景色
        /// </summary>
        private static readonly Color HighColor = Color.LightCoral;
        private static readonly Color LowColor = Color.LightSkyBlue;

        /// <summary>
        /// 已作为列显示的电芯数据项，顺序与第1列起的网格列一致
        /// </summary>
        private List<DataFieldInfo> m_listShowedCellFieldInfo = new List<DataFieldInfo>();

        private DataGridView dataGridView1;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region   " Constructor "

        /// <summary>
        /// With this constructor no worker is subscribed, so the window gets no scan updates.
        /// </summary>
        public Cells_Window()
        {
            InitializeComponent();
            InitializationDataGridView(dataGridView1);
            UpdateUILanguage();
        }

        /// <summary>
        /// 订阅后台线程的扫描完成事件；主窗体没有本窗口的菜单勾选设置器，所以隐藏关闭按钮，只能从菜单显隐
        /// </summary>
        public Cells_Window(BatManageSystem bms, MainFrame mf, MsgBackgroundWorker bkgWorker)
            : this()
        {
            m_bms = bms;
            m_mf = mf;
            m_bkgWorker = bkgWorker;
            m_bkgWorker.RaiseScanFinishEvent += m_bkgWorker_RaiseScanFinishEvent;

            this.CloseButtonVisible = false;
            this.CloseButton = false;
        }

        #endregion

        #region   " Grid "

        private void InitializationDataGridView(DataGridView dtgdv)
        {
            dtgdv.AllowUserToAddRows = false;      // 不自动增加行
            dtgdv.AllowUserToDeleteRows = false;
            dtgdv.AllowUserToResizeRows = false;
            dtgdv.ReadOnly = true;
            dtgdv.RowHeadersVisible = false;       // 不显示行头列
            dtgdv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dtgdv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dtgdv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dtgdv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // DoubleBuffered不是公开属性，通过反射打开，减少每次扫描刷新时的闪烁
            PropertyInfo pi = dtgdv.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            if (pi != null)
                pi.SetValue(dtgdv, true, null);
        }

        /// <summary>
        /// 按电芯数重建网格：序号列加上每个要显示的电芯数据项一列，每个电芯一行，数值在下一次扫描后填入
        /// </summary>
        /// <param name="cellNum">电芯数（设备信息中的"Cell Number"）</param>
        public void InitializeCellDataGridViewViaCellNum(int cellNum)
        {
            // A negative count is treated as zero: the grid gets its columns but no rows.
            if (cellNum < 0)
                cellNum = 0;

            dataGridView1.SuspendLayout();
            dataGridView1.Rows.Clear();
            dataGridView1.Columns.Clear();
            m_listShowedCellFieldInfo.Clear();

            DataGridViewTextBoxColumn indexColumn = new DataGridViewTextBoxColumn();
            indexColumn.Name = "cell_index";
            // Against the default fill weight of 100 for the data columns, this makes the index
            // column narrower in Fill mode.
            indexColumn.FillWeight = 60;
            dataGridView1.Columns.Add(indexColumn);

            for (int i = 0; i < PwrCellInfo.ListConfigedCellDataFieldInfo.Count; i++)
            {
                DataFieldInfo dfi = PwrCellInfo.ListConfigedCellDataFieldInfo[i];
                // 配置的序号项就是行号，已由序号列显示
                if (!dfi.WillShow || dfi.DataFieldType == DataType.INDEX)
                    continue;
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.Name = dfi.Key;
                dataGridView1.Columns.Add(column);
                m_listShowedCellFieldInfo.Add(dfi);
            }

            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            // New rows hold only their index; the data cells stay empty until the next scan fills
            // them.
            SetRowCount(cellNum);
            dataGridView1.ResumeLayout();
            // 不默认选中第一行，避免遮住标记颜色
            dataGridView1.ClearSelection();

            UpdateUILanguage();
        }

        /// <summary>
        /// 调整行数，新行写入电芯序号（与设备及最高/最低电芯序号一样从0开始），其余单元格为空
        /// </summary>
        private void SetRowCount(int rowCount)
        {
            // Rows are only managed once InitializeCellDataGridViewViaCellNum has built the
            // columns.
            if (dataGridView1.Columns.Count == 0)
                return;
            // Shrinking removes rows from the end and growing appends, so the remaining rows keep
            // their index and values. For example, going from 16 to 12 drops rows 12 to 15.
            while (dataGridView1.Rows.Count > rowCount)
            {
                dataGridView1.Rows.RemoveAt(dataGridView1.Rows.Count - 1);
            }
            while (dataGridView1.Rows.Count < rowCount)
            {
                int newRow = dataGridView1.Rows.Add();
                dataGridView1.Rows[newRow].Cells[index_col].Value = newRow.ToString();
            }
        }

        #endregion

        #region   " Scan data "

        /// <summary>
        /// 扫描完成事件在后台线程中触发；用Invoke在界面线程中刷新，后台线程等待刷新完成后才会开始下一次解析，
        /// 所以读取PwrCellInfo中的电芯数据时数据不会被改写
        /// </summary>
        private void m_bkgWorker_RaiseScanFinishEvent(object sender, ScanFinishEventArgs e)
        {
            if (e.IsScanSuccessful == false)
                return;
            // Invoke needs a window handle, so scans that arrive before the window has one are
            // dropped.
            if (this.IsDisposed || !this.IsHandleCreated)
                return;

            this.Invoke(new MethodInvoker(() =>
            {
                UpdateCellData();
            }));
        }

        /// <summary>
        /// 把本次扫描的每个电芯的数据写入网格，并标出最高/最低电压和温度
        /// </summary>
        private void UpdateCellData()
        {
            // The list holds one dictionary per cell, keyed by data type; the list index is the
            // row index.
            List<Dictionary<DataType, object>> listCells = PwrCellInfo.ListDictCellScanDataFieldInfo;
            if (dataGridView1.Columns.Count == 0)
                return;

            // 电芯数以实际扫描到的为准
            if (listCells.Count != dataGridView1.Rows.Count)
                SetRowCount(listCells.Count);

            // Each lookup returns -1 when that type has no shown column, and MarkHighLow then does
            // nothing for it.
            int voltCol = FindColumnOfType(DataType.VOLT);
            int temprCol = FindColumnOfType(DataType.TEMPR);

            for (int row = 0; row < listCells.Count; row++)
            {
                Dictionary<DataType, object> dictCell = listCells[row];
                DataGridViewRow gridRow = dataGridView1.Rows[row];
                for (int k = 0; k < m_listShowedCellFieldInfo.Count; k++)
                {
                    object val;
                    // If a type is missing from a cell's dictionary, the cell shows "--".
                    if (!dictCell.TryGetValue(m_listShowedCellFieldInfo[k].DataFieldType, out val))
                        val = null;
                    gridRow.Cells[k + 1].Value = FormatValue(val);
                    // Clears the marks from the previous refresh before MarkHighLow sets new ones;
                    // otherwise an old maximum would stay coloured.
                    gridRow.Cells[k + 1].Style.BackColor = Color.Empty;
                }
            }

            MarkHighLow(listCells, DataType.VOLT, voltCol);
            MarkHighLow(listCells, DataType.TEMPR, temprCol);
        }

        /// <summary>
        /// 某一数据类型所在的网格列，没有显示该类型时返回-1
        /// </summary>
        private int FindColumnOfType(DataType type)
        {
            int k = m_listShowedCellFieldInfo.FindIndex(dfi => dfi.DataFieldType == type);
            // Adds one because column 0 is the index column.
            return k == -1 ? -1 : k + 1;
        }

        /// <summary>
        /// 最大值的单元格标红，最小值的标蓝；所有值相同时不标记
        /// </summary>
        private void MarkHighLow(List<Dictionary<DataType, object>> listCells, DataType type, int col)
        {
            if (col == -1 || listCells.Count == 0)
                return;

            double[] vals = new double[listCells.Count];
            // Starting at the opposite extremes lets the first valid value set both max and min.
            double max = double.MinValue, min = double.MaxValue;
            for (int i = 0; i < listCells.Count; i++)
            {
                object val;
                // NaN marks a cell without a valid number; NaN never equals max or min, so such
                // cells are never coloured.
                vals[i] = double.NaN;
                if (listCells[i].TryGetValue(type, out val) && TryGetNumber(val, out vals[i]))
                {
                    max = Math.Max(max, vals[i]);
                    min = Math.Min(min, vals[i]);
                }
            }
            // Covers both the case with no valid values (max is still MinValue) and the case where
            // all values are equal, e.g. every cell at 3.300.
            if (max <= min)
                return;

            // Ties are all marked. For example, voltages 3.31, 3.35, 3.35, 3.29 mark rows 1 and 2
            // high and row 3 low.
            for (int i = 0; i < vals.Length; i++)
            {
                if (vals[i] == max)
                    dataGridView1.Rows[i].Cells[col].Style.BackColor = HighColor;
                else if (vals[i] == min)
                    dataGridView1.Rows[i].Cells[col].Style.BackColor = LowColor;
            }
        }

        /// <summary>
        /// 解析失败的数值在解析时被置为int.MaxValue/精度（精度不超过10000时不小于214748），这类值不是有效数字
        /// </summary>
        private static bool TryGetNumber(object val, out double d)
        {
            d = double.NaN;
            if (val == null)
                return false;
            // Parses the ToString text, so numeric strings are accepted too; double.TryParse uses
            // the current culture.
            if (!double.TryParse(val.ToString(), out d))
                return false;
            // The limit is about 214748.36. int.MaxValue divided by any precision up to 10000 is
            // at least this value (divided by 1000 it is about 2147483.6), so such values are
            // rejected.
            if (double.IsNaN(d) || double.IsInfinity(d) || Math.Abs(d) >= int.MaxValue / 10000.0)
                return false;
            return true;
        }

        private static string FormatValue(object val)
        {
            if (val == null)
                return "--";
            // Only double, float and int go through the sentinel check; for example, 3.2874 shows
            // as "3.287". Other types are shown through ToString.
            if (val is double || val is float || val is int)
            {
                double d;
                if (!TryGetNumber(val, out d))
                    return "--";
                return d.ToString("0.###");
            }
            return val.ToString();
        }

        #endregion

        #region   " Language "

        /// <summary>
        /// 标题与列头；数据项列头取配置文件中当前语言的名称
        /// </summary>
        public void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("cell_information_window");
            // Before the grid is built only the title changes.
            if (dataGridView1.Columns.Count > 0)
            {
                dataGridView1.Columns[index_col].HeaderText = MultiLanguages.GetItemName("cell");
                for (int k = 0; k < m_listShowedCellFieldInfo.Count && k + 1 < dataGridView1.Columns.Count; k++)
                {
                    dataGridView1.Columns[k + 1].HeaderText = m_listShowedCellFieldInfo[k].ColName;
                }
            }
        }


        #endregion

        #region  Windows 窗体设计器生成的代码

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(600, 260);
            this.dataGridView1.TabIndex = 0;
            // 
            // Cells_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 260);
            this.Controls.Add(this.dataGridView1);
            this.HideOnClose = true;
            this.Name = "Cells_Window";
            this.Text = "电芯信息";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
