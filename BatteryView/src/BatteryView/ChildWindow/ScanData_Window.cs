/*
 * Shows scan results as a growing table: the background worker's scan-finished event appends one
 * row per scan on the UI thread, and DataGridViewShow scrolls to it, shades even rows and empties
 * the tables once the grid reaches DataLogInfo.Buffer rows. In real-parallel mode each unit has
 * its own DataTable in arrPwrsTable, all cloned from sysTable's columns, and picking a device-list
 * node swaps which one the grid is bound to; otherwise a single pwrsTable is used. InitialTables
 * must run before any scan event so the tables and columns exist, and it ends by calling
 * UpdateLanguage to set header text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using BatteryView.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.ChildWindow
{
    public partial class ScanData_Window : DockContent
    {
        /// <summary>
        /// Collaborators passed to the main constructor; m_bms supplies the parallel flags and the
        /// unit count.
        /// </summary>
        MainFrame m_mf = null;
        DeviceList_Window m_dw = null;
        VoltCurrCurve_Window m_vw = null;
        TotalVoltCurrCurve_Window m_tvw = null;
        BatManageSystem m_bms = null;
        MsgBackgroundWorker m_bkgWorker = null;

        public TotalVoltCurrCurve_Window TVW
        {
            set { m_tvw = value; }
        }

        public bool Parallel
        {
            set { bParallel = value; }
        }

        /// <summary>
        /// Index of the unit whose table the grid shows, set on node selection.
        /// </summary>
        int nModuleIndex;
        bool bParallel = false;
        DataTable sysTable;
        /// <summary>
        /// One table per unit in real-parallel mode, indexed by unit number, with m_bms.MaxUnit
        /// entries created by InitialTables.
        /// </summary>
        DataTable[] arrPwrsTable;
        DataTable[] tempPwrsTable = new DataTable[1];
        DataTable pwrsTable = new DataTable();
        /// <summary>
        /// Field infos whose columns were added to sysTable, in column order; UpdateLanguage labels
        /// grid column i from entry i.
        /// </summary>
        List<DataFieldInfo> listShowedDataFieldInfo = new List<DataFieldInfo>();

        public ScanData_Window()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to the worker's scan-finished and the device list's node-select events; the
        /// parameterless constructor alone leaves these unwired and the m_ fields null.
        /// </summary>
        public ScanData_Window(MainFrame mf, BatManageSystem bms, MsgBackgroundWorker bkgWorker, DeviceList_Window dw, VoltCurrCurve_Window vw, TotalVoltCurrCurve_Window tvw)
            : this()
        {
            m_mf = mf;
            m_bms = bms;
            m_dw = dw;
            m_vw = vw;
            m_bkgWorker = bkgWorker;
            m_bkgWorker.RaiseScanFinishEvent
                += new EventHandler<ScanFinishEventArgs>(m_mf_RaiseScanFinishEvent);
            m_dw.RaiseNodeSelectEvent
                += new EventHandler<NodeSelectedEventArgs>(m_dw_RaiseNodeSelectEvent);
        }

        /// <summary>
        /// Only real-parallel mode reacts: the grid is rebound to the chosen unit's table, so
        /// e.nNodeIndex must be below the MaxUnit used in InitialTables. Rebinding rebuilds the
        /// rows, so even-row shading is reapplied to all of them.
        /// </summary>
        void m_dw_RaiseNodeSelectEvent(object sender, NodeSelectedEventArgs e)
        {
            if (m_bms.RealParallel == true)
            {
                dataGridView1.DataSource = arrPwrsTable[e.nNodeIndex];
                nModuleIndex = e.nNodeIndex;
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    if (i % 2 == 0)
                        dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.LightGreen;
                }
                dataGridView1.Refresh();
            }
        }

        void m_mf_RaiseScanFinishEvent(object sender, ScanFinishEventArgs e)
        {
            if (e.IsScanSuccessful == false)
                return;

            // The event is raised by the background worker, so table changes are marshalled to the
            // UI thread with Invoke, which blocks the worker until they finish.
            this.Invoke(new MethodInvoker(() =>
                {
                    BatManageSystem bms = (BatManageSystem)e.obj;
                    if (bms.RealParallel == true)
                    {
                        // Every unit gets a row on each scan; a unit with no display data gets an
                        // empty row, so all unit tables keep the same length.
                        for (int i = 0; i < bms.MaxUnit; i++)
                        {

                            DataRow newRow = arrPwrsTable[i].NewRow();

                            object unitData = PwrCellInfo.ArrPwrsDisplayData[i];
                            if (unitData != null)
                            {
                                object[] rowValues = ((List<object>)unitData).ToArray();
                                if (rowValues != null)
                                {
                                    // ItemArray fills columns in order and must not hold more
                                    // values than the table has columns.
                                    newRow.ItemArray = rowValues;
                                }
                            }
                            arrPwrsTable[i].Rows.Add(newRow);
                        }
                    }
                    else
                    {
                        // These values must line up with the columns built from the (true, true)
                        // title list in InitialTables.
                        DataRow pwrsRow = pwrsTable.NewRow();
                        pwrsRow.ItemArray = PwrCellInfo.GetGetpwrDataHeaderTitles(false, true).ToArray();
                        pwrsTable.Rows.Add(pwrsRow);
                    }
                    DataGridViewShow();
                }));

        }

        private void DataGridViewShow()
        {
            // Index of the newest row; on an empty grid this is -1, setting the scroll index fails
            // and the catch ignores it.
            int lastRow = dataGridView1.Rows.Count - 1;
            try
            {
                dataGridView1.FirstDisplayedScrollingRowIndex = lastRow;
            }
            catch
            {

            }
            // Shades even-indexed rows to match the node-select handler: with 5 rows lastRow is 4
            // and that row turns light green, while -1 is skipped because -1 % 2 is -1.
            if (lastRow % 2 == 0)
            {
                dataGridView1.Rows[lastRow].DefaultCellStyle.BackColor = Color.LightGreen;
            }
            dataGridView1.Refresh();

            // Once the grid holds DataLogInfo.Buffer rows, the curve window is reset and every
            // table is emptied, so logging restarts from an empty grid.
            if (dataGridView1.Rows.Count >= DataLogInfo.Buffer)
            {
                m_vw.ResetCurve(m_bms.RealParallel);
                if (m_tvw != null) m_tvw.ResetCurve();
                pwrsTable.Rows.Clear();
                if (m_bms.Parallel)
                {
                    for (int i = 0; i < m_bms.MaxUnit; i++)
                    {
                        arrPwrsTable[i].Rows.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the column layout; the bParallel argument picks the mode, and the per-unit
        /// table count comes from m_bms.MaxUnit.
        /// </summary>
        public void InitialTables(bool bParallel, int maxUnits, BatManageSystem bms)
        {
            dataGridView1.DataSource = null;
            listShowedDataFieldInfo.Clear();
            if (bParallel == true)
            {
                sysTable = new DataTable();
                for (int i = 0; i < PwrCellInfo.ListConfigedPwrDataFieldInfo.Count; i++)
                {
                    DataFieldInfo dfi = PwrCellInfo.ListConfigedPwrDataFieldInfo[i];
                    if (dfi.WillShow)
                    {
                        // Fields marked PartRgx are kept only when IsMatched is set.
                        if (dfi.PartRgx && !dfi.IsMatched)
                            continue;
                        sysTable.Columns.Add(dfi.ColName);
                        listShowedDataFieldInfo.Add(dfi);
                    }
                }

                arrPwrsTable = new DataTable[m_bms.MaxUnit];
                for (int i = 0; i < m_bms.MaxUnit; i++)
                {
                    // Clone copies the column schema without rows, so every unit table starts
                    // empty with identical columns.
                    arrPwrsTable[i] = sysTable.Clone();
                }
                dataGridView1.DataSource = arrPwrsTable[0];
            }
            else
            {
                // Rows are cleared before columns, and the same pwrsTable object is reused.
                pwrsTable.Clear();
                pwrsTable.Columns.Clear();
                List<object> dispTitles = PwrCellInfo.GetGetpwrDataHeaderTitles(true, true);
                for (int i = 0; i < dispTitles.Count; i++)
                {
                    pwrsTable.Columns.Add(dispTitles[i].ToString());
                }
                dataGridView1.DataSource = pwrsTable;
            }

            // These settings apply to the columns of whichever table was just bound.
            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                dataGridView1.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            dataGridView1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
           
            dataGridView1.RowHeadersVisible = false;

            // DoubleBuffered is not public on DataGridView, so reflection is used to turn it on.
            Type dgvType = dataGridView1.GetType();
            PropertyInfo pi = dgvType.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(dataGridView1, true, null);

            UpdateLanguage();
        }

        /// <summary>
        /// Keeps the main frame's menu check in step with the window's visibility, including when
        /// HideOnClose hides it.
        /// </summary>
        private void ScanData_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
                m_mf.tlsmi_ScanDataWndChk = false;
            else
                m_mf.tlsmi_ScanDataWndChk = true;
        }

        public void UpdateLanguage()
        {
            this.Text = MultiLanguages.GetItemName("scan_window");
            
            // Headers are relabelled only once columns exist; the title list used outside parallel
            // mode must not have more entries than the grid has columns.
            if (dataGridView1.Columns.Count > 0)
            {
                if (m_bms.Parallel)
                {
                    for (int i = 0, colCnt = listShowedDataFieldInfo.Count; i < colCnt; i++)
                    {
                        dataGridView1.Columns[i].HeaderText = listShowedDataFieldInfo[i].ColName;
                    }
                }
                else
                {
                    List<object> dispTitles = PwrCellInfo.GetGetpwrDataHeaderTitles(true, true);
                    for (int i = 0; i < dispTitles.Count; i++)
                    {
                        dataGridView1.Columns[i].HeaderText = dispTitles[i].ToString();
                    }
                }
            }
        }
    }
}
