/*
 * Overview of a parallel (cascaded) system: one grid row per module with the latest "pwr" values, as
 * opposed to ScanData_Window, which logs every scan. InitialTables builds a module column plus the pwr
 * fields that are displayed (PwrCellInfo.ListConfigedPwrDataFieldInfo with WillShow, without
 * part-regex fields that did not match, the same set and order as PwrCellInfo.ArrPwrsDisplayData) and
 * one row per module (PwrCellInfo.ArrPwrsDisplayData.Length = MaxUnit). After every successful
 * real-parallel scan the rows are rewritten on the UI thread; modules without data are shown offline.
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
    /// Refreshes a one-row-per-module grid from the background worker. The scan-finished handler
    /// drops failed scans, non-parallel systems and windows without a handle, then uses Invoke to
    /// run UpdatePwrsData on the UI thread. Two pieces of state tie the methods together:
    /// m_listShowedDataFieldInfo maps data item k to grid column k+1, and m_arrOnline records for
    /// each row whether the last refresh found data, which SetModuleCell turns into the module
    /// label. InitialTables must run before any values appear, because UpdatePwrsData returns while
    /// the grid has no columns; UpdateLanguage only relabels what already exists.
    /// </summary>
    public class AllPwrsStatus_Window : DockContent
    {
        #region   " Fields "

        private MainFrame m_mf;                   // 主窗体
        private MsgBackgroundWorker m_bkgWorker;  // 信息队列消费者

        /// <summary>
        /// Column 0 holds the module label, so every data index is shifted by one when it is
        /// written to the grid.
        /// </summary>
        private const int module_col = 0;         // 模组列

        /// <summary>
        /// Set by SetRowOffline; UpdatePwrsData puts back Color.Empty when a module has data, so
        /// the grid default shows again.
        /// </summary>
        private static readonly Color OfflineColor = Color.Gainsboro;

        /// <summary>
        /// 已作为列显示的pwr数据项，顺序与第1列起的网格列一致
        /// </summary>
        private List<DataFieldInfo> m_listShowedDataFieldInfo = new List<DataFieldInfo>();

        /// <summary>
        /// 每个模组是否有本次扫描的数据
        /// </summary>
        private bool[] m_arrOnline = new bool[0];

        private DataGridView dataGridView1;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region   " Constructor "

        /// <summary>
        /// With this constructor no worker is subscribed and m_mf stays null, so the window gets no
        /// scan updates and VisibleChanged does nothing.
        /// </summary>
        public AllPwrsStatus_Window()
        {
            InitializeComponent();
            InitializationDataGridView(dataGridView1);
            // The grid has no columns yet, so only the title is set here.
            UpdateLanguage();
        }

        /// <summary>
        /// 订阅后台线程的扫描完成事件
        /// </summary>
        public AllPwrsStatus_Window(MainFrame mf, MsgBackgroundWorker bkgWorker)
            : this()
        {
            m_mf = mf;
            m_bkgWorker = bkgWorker;
            // The handler is called on the worker's thread, not the UI thread.
            m_bkgWorker.RaiseScanFinishEvent += m_bkgWorker_RaiseScanFinishEvent;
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
            // If the property is not found, the grid simply runs without double buffering.
            if (pi != null)
                pi.SetValue(dtgdv, true, null);
        }

        /// <summary>
        /// 初始化完成后重建网格：模组列加上要显示的pwr数据项列，每个模组一行，全部为离线
        /// </summary>
        public void InitialTables()
        {
            dataGridView1.SuspendLayout();
            dataGridView1.Rows.Clear();
            dataGridView1.Columns.Clear();
            // The field list is emptied together with the columns, so list index k and column k+1
            // stay in step after a rebuild.
            m_listShowedDataFieldInfo.Clear();

            DataGridViewTextBoxColumn moduleColumn = new DataGridViewTextBoxColumn();
            moduleColumn.Name = "module";
            dataGridView1.Columns.Add(moduleColumn);

            // Columns follow configuration order. For example, items [A shown, B hidden, C shown]
            // give the columns module, A, C.
            for (int i = 0; i < PwrCellInfo.ListConfigedPwrDataFieldInfo.Count; i++)
            {
                DataFieldInfo dfi = PwrCellInfo.ListConfigedPwrDataFieldInfo[i];
                if (!dfi.WillShow)
                    continue;
                // 部分匹配的数据项只有匹配到时才在显示数据中
                if (dfi.PartRgx && !dfi.IsMatched)
                    continue;
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.Name = dfi.Key;
                dataGridView1.Columns.Add(column);
                m_listShowedDataFieldInfo.Add(dfi);
            }

            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            // With a null display array the grid gets headers but no rows; UpdatePwrsData adds the
            // rows once the array exists.
            int nUnits = PwrCellInfo.ArrPwrsDisplayData == null ? 0 : PwrCellInfo.ArrPwrsDisplayData.Length;
            // Resized to the row count so that row indexes stay valid in SetRowOffline and
            // SetModuleCell.
            m_arrOnline = new bool[nUnits];
            for (int i = 0; i < nUnits; i++)
            {
                dataGridView1.Rows.Add();
                // Every data cell shows "--" in grey; the module cell is filled by the
                // UpdateLanguage call below.
                SetRowOffline(i);
            }
            dataGridView1.ResumeLayout();
            // 不默认选中第一行，避免遮住标记颜色
            dataGridView1.ClearSelection();

            UpdateLanguage();
        }

        /// <summary>
        /// Leaves column 0 alone; SetModuleCell writes it, using the flag that is cleared here.
        /// </summary>
        private void SetRowOffline(int row)
        {
            DataGridViewRow gridRow = dataGridView1.Rows[row];
            for (int k = 1; k < gridRow.Cells.Count; k++)
            {
                gridRow.Cells[k].Value = "--";
            }
            gridRow.DefaultCellStyle.BackColor = OfflineColor;
            gridRow.DefaultCellStyle.ForeColor = SystemColors.GrayText;
            m_arrOnline[row] = false;
        }

        /// <summary>
        /// 模组列：模组号及在线状态
        /// </summary>
        private void SetModuleCell(int row)
        {
            // Rows are numbered from 1: row index 2 shows "3 (" followed by the localized online
            // or offline name and ")".
            dataGridView1.Rows[row].Cells[module_col].Value = (row + 1).ToString() + " ("
                + MultiLanguages.GetItemName(m_arrOnline[row] ? "online" : "offline") + ")";
        }

        #endregion

        #region   " Scan data "

        /// <summary>
        /// 扫描完成事件在后台线程中触发；只有实际并联时才有各模组的pwr数据。用Invoke在界面线程中刷新，
        /// 后台线程等待刷新完成，读取时数据不会被改写
        /// </summary>
        private void m_bkgWorker_RaiseScanFinishEvent(object sender, ScanFinishEventArgs e)
        {
            // A failed scan or a non-parallel system leaves the grid unchanged, still showing the
            // last parallel data.
            if (e.IsScanSuccessful == false)
                return;
            BatManageSystem bms = e.obj as BatManageSystem;
            if (bms == null || !bms.RealParallel)
                return;
            // Invoke needs a window handle, so scans that arrive before the window has one are
            // dropped.
            if (this.IsDisposed || !this.IsHandleCreated)
                return;

            this.Invoke(new MethodInvoker(() =>
            {
                UpdatePwrsData();
            }));
        }

        /// <summary>
        /// 把每个模组的显示数据写入对应行，没有数据的模组显示为离线
        /// </summary>
        private void UpdatePwrsData()
        {
            // Read into a local once, so the whole refresh uses the same array reference.
            object[] arrDisplay = PwrCellInfo.ArrPwrsDisplayData;
            if (arrDisplay == null || dataGridView1.Columns.Count == 0)
                return;
            // 模组数改变（重新连接）后表格未重建时，按新的模组数补齐或删除行
            if (arrDisplay.Length != dataGridView1.Rows.Count)
            {
                // The flags keep their old values for rows that remain. For example, going from 4
                // to 6 modules keeps flags 0 to 3 and adds two false ones.
                bool[] online = new bool[arrDisplay.Length];
                Array.Copy(m_arrOnline, online, Math.Min(online.Length, m_arrOnline.Length));
                m_arrOnline = online;
                while (dataGridView1.Rows.Count > arrDisplay.Length)
                    dataGridView1.Rows.RemoveAt(dataGridView1.Rows.Count - 1);
                while (dataGridView1.Rows.Count < arrDisplay.Length)
                    dataGridView1.Rows.Add();
            }

            for (int i = 0; i < arrDisplay.Length; i++)
            {
                // Anything that is not a List<object>, null included, counts as no data for that
                // module.
                List<object> listData = arrDisplay[i] as List<object>;
                if (listData == null)
                {
                    SetRowOffline(i);
                }
                else
                {
                    DataGridViewRow gridRow = dataGridView1.Rows[i];
                    // Value k goes to column k+1. The Cells.Count bound ignores values beyond the
                    // last column, and a short list writes "--" through null.
                    for (int k = 0; k < m_listShowedDataFieldInfo.Count && k + 1 < gridRow.Cells.Count; k++)
                    {
                        object val = k < listData.Count ? listData[k] : null;
                        gridRow.Cells[k + 1].Value = FormatValue(val);
                    }
                    // Clearing to Color.Empty removes the offline colours set by SetRowOffline.
                    gridRow.DefaultCellStyle.BackColor = Color.Empty;
                    gridRow.DefaultCellStyle.ForeColor = Color.Empty;
                    m_arrOnline[i] = true;
                }
                // Written after the flag is updated, so the online or offline text matches this
                // refresh.
                SetModuleCell(i);
            }
        }

        private static string FormatValue(object val)
        {
            if (val == null)
                return "--";
            // Shows up to three decimals with no trailing zeros: 3.25 gives "3.25" and 3.14159
            // gives "3.142".
            if (val is double)
                return ((double)val).ToString("0.###");
            return val.ToString();
        }

        #endregion

        #region   " Window events "

        private void AllPwrsStatus_Window_VisibleChanged(object sender, EventArgs e)
        {
            // When the window is closed it is only hidden (HideOnClose), so this also unchecks the
            // main frame's menu item.
            if (m_mf == null)
                return;
            if (!this.Visible)
                this.m_mf.tlsmi_PwrsInfoWndChk = false;
            else
                this.m_mf.tlsmi_PwrsInfoWndChk = true;
        }

        /// <summary>
        /// 标题、列头（数据项列头取配置文件中当前语言的名称）以及模组列
        /// </summary>
        public void UpdateLanguage()
        {
            this.Text = MultiLanguages.GetItemName("power_information_window");
            // Before InitialTables has run there are no columns, so only the title changes.
            if (dataGridView1.Columns.Count > 0)
            {
                dataGridView1.Columns[module_col].HeaderText = MultiLanguages.GetItemName("battery_module");
                for (int k = 0; k < m_listShowedDataFieldInfo.Count && k + 1 < dataGridView1.Columns.Count; k++)
                {
                    dataGridView1.Columns[k + 1].HeaderText = m_listShowedDataFieldInfo[k].ColName;
                }
                // Stops at the shorter of the row count and the flag array, so SetModuleCell never
                // indexes past m_arrOnline.
                for (int i = 0; i < dataGridView1.Rows.Count && i < m_arrOnline.Length; i++)
                {
                    SetModuleCell(i);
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
            this.dataGridView1.Size = new System.Drawing.Size(600, 220);
            this.dataGridView1.TabIndex = 0;
            // 
            // AllPwrsStatus_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 220);
            this.Controls.Add(this.dataGridView1);
            this.HideOnClose = true;
            this.Name = "AllPwrsStatus_Window";
            this.Text = "所有模组信息";
            this.VisibleChanged += new System.EventHandler(this.AllPwrsStatus_Window_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
