/*
 * Plots the whole parallel system's voltage and current against time in a ZedGraph chart: the
 * mean module voltage (PwrCellInfo.AvgVolt) on the left axis and the sum of the module currents
 * (PwrCellInfo.TotalCurr) on the right axis. Both values are worked out by
 * BatManageSystem.RegoutPwrsData during a real-parallel scan, so each successful real-parallel
 * scan adds one timestamped point to each list. The lists are bounded by DataLogInfo.Buffer in
 * the same way the scan data window bounds its grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;
using ZedGraph;
using BatteryView.Utilities;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// 总电压电流曲线窗口
    /// The total voltage/current curve window of a parallel system. It holds a ZedGraph control
    /// and, like VoltCurrCurve_Window, inherits from DockContent so it docks in the main frame.
    /// </summary>
    public partial class TotalVoltCurrCurve_Window : DockContent
    {
        private MainFrame m_mf;                                         // The main frame pointer.
        private MsgBackgroundWorker m_bkgWorker;                        // The background worker pointer.

        /// <summary>
        /// The point lists live for the whole session and are cleared in place, so the curves
        /// built over them always see new points.
        /// </summary>
        private PointPairList VoltList = new PointPairList();           // Average voltage points.
        private PointPairList CurrList = new PointPairList();           // Total current points.
        private LineItem VoltLineItem;                                  // Line item of the voltage.
        private LineItem CurrLineItem;                                  // Line item of the current.

        /// <summary>
        /// Designer constructor.
        /// </summary>
        public TotalVoltCurrCurve_Window()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TotalVoltCurrCurve_Window class constructor.
        /// Styles the chart and subscribes to the worker's scan-finished event.
        /// </summary>
        /// <param name="mf">The main frame pointer</param>
        /// <param name="bkgWorker">The background worker that raises the scan-finished event</param>
        public TotalVoltCurrCurve_Window(MainFrame mf, MsgBackgroundWorker bkgWorker) : this()
        {
            m_mf = mf;
            m_bkgWorker = bkgWorker;

            m_bkgWorker.RaiseScanFinishEvent += this.m_bkgWorker_RaiseScanFinishEvent;

            CreateTotalDataGraph(zedGraphControl1);
        }

        #region Scan data
        /// <summary>
        /// Scan-finished event handler (raised on the worker thread).
        /// Only a successful real-parallel scan fills PwrCellInfo.AvgVolt and TotalCurr, so other
        /// scans add nothing.
        /// </summary>
        /// <param name="sender">MsgBackgroundWorker</param>
        /// <param name="e">Scan result; obj is the BatManageSystem</param>
        private void m_bkgWorker_RaiseScanFinishEvent(object sender, ScanFinishEventArgs e)
        {
            if (!e.IsScanSuccessful) return;

            BatManageSystem bms = e.obj as BatManageSystem;
            if (bms == null || !bms.RealParallel) return;

            double dt = new XDate(e.dt);                    // Convert the time to an XDate value.
            double dVolt = PwrCellInfo.AvgVolt;             // 平均电压
            double dCurr = PwrCellInfo.TotalCurr;           // 总电流

            // Before the window has a handle nothing is drawn, so the points are added directly;
            // afterwards they are added and drawn on the control's thread, so a reset from the
            // UI thread never meets a half-added point.
            if (IsHandleCreated && !IsDisposed)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    AddPoint(dt, dVolt, dCurr);
                    DrawTotalCurveFunc();
                }));
            }
            else
            {
                AddPoint(dt, dVolt, dCurr);
            }
        }

        /// <summary>
        /// Appends one point to each list. When the lists already hold DataLogInfo.Buffer points
        /// they are emptied first, as the scan data window does with its grid.
        /// </summary>
        private void AddPoint(double dt, double dVolt, double dCurr)
        {
            if (VoltList.Count >= DataLogInfo.Buffer)
            {
                VoltList.Clear();
                CurrList.Clear();
            }
            VoltList.Add(dt, dVolt);
            CurrList.Add(dt, dCurr);
        }

        /// <summary>
        /// Refresh the display. Must run on the control's thread.
        /// </summary>
        private void DrawTotalCurveFunc()
        {
            zedGraphControl1.AxisChange();           // The X axis and the current axis follow the new points.
            zedGraphControl1.Refresh();              // Refresh the display.
        }

        /// <summary>
        /// Reset the total volt/curr curve: empties both point lists. Can be called by any thread
        /// (the scan data window resets it together with the module curve).
        /// </summary>
        public void ResetCurve()
        {
            if (IsHandleCreated && !IsDisposed)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    VoltList.Clear();
                    CurrList.Clear();
                    DrawTotalCurveFunc();
                }));
            }
            else
            {
                VoltList.Clear();
                CurrList.Clear();
            }
        }
        #endregion

        #region Graph
        /// <summary>
        /// Create the total curve ZedGraph. The blue line is the average voltage on the left Y
        /// axis, the red line is the total current on the right Y axis, and the X axis is time.
        /// </summary>
        /// <param name="zgc">The ZedGraph control to style.</param>
        private void CreateTotalDataGraph(ZedGraphControl zgc)
        {
            zgc.GraphPane.CurveList.Clear();
            zgc.Enabled = true;

            #region ZedGraph Control Property Settings.
            // Y2 axis shows the current.
            zgc.GraphPane.Y2Axis.IsVisible = true;

            // X axis scale format: one evenly spaced point per scan, labelled with its time.
            zgc.GraphPane.XAxis.Type = AxisType.DateAsOrdinal;
            zgc.GraphPane.XAxis.Scale.Format = "HH:mm:ss";

            // The average voltage of the modules stays in the range of one module: fixed 0 to 60.
            zgc.GraphPane.YAxis.Scale.MaxAuto = false;
            zgc.GraphPane.YAxis.Scale.MinAuto = false;
            zgc.GraphPane.YAxis.Scale.Max = 60;
            zgc.GraphPane.YAxis.Scale.Min = 0;

            // The total current grows with the number of modules, so its axis follows the data.
            zgc.GraphPane.Y2Axis.Scale.MaxAuto = true;
            zgc.GraphPane.Y2Axis.Scale.MinAuto = true;

            // Chart background fill
            zgc.GraphPane.Chart.Fill.Type = FillType.Brush;
            zgc.GraphPane.Chart.Fill.Color = Color.LightBlue;

            // Pane border color.
            zgc.GraphPane.Border.Color = Color.Gray;

            // Form border
            zgc.BorderStyle = BorderStyle.Fixed3D;
            #endregion

            // Volt is added before curr.
            VoltLineItem = zgc.GraphPane.AddCurve("", VoltList, Color.Blue, SymbolType.Diamond);
            CurrLineItem = zgc.GraphPane.AddCurve("", CurrList, Color.Red, SymbolType.Circle);
            VoltLineItem.Line.Width = 2.5F;
            CurrLineItem.Line.Width = 2.5F;
            CurrLineItem.IsY2Axis = true;

            SetGraphTexts();

            zgc.AxisChange();
            zgc.Refresh();
        }

        /// <summary>
        /// Title, axis and curve labels in the current language.
        /// </summary>
        private void SetGraphTexts()
        {
            GraphPane pane = zedGraphControl1.GraphPane;
            pane.Title.Text = MultiLanguages.GetItemName("total_voltage_current_window");
            pane.XAxis.Title.Text = MultiLanguages.GetItemName("time");
            pane.YAxis.Title.Text = MultiLanguages.GetItemName("average_voltage");
            pane.Y2Axis.Title.Text = MultiLanguages.GetItemName("total_current");
            if (VoltLineItem != null) VoltLineItem.Label.Text = MultiLanguages.GetItemName("voltage");
            if (CurrLineItem != null) CurrLineItem.Label.Text = MultiLanguages.GetItemName("current");
        }
        #endregion

        /// <summary>
        /// Total voltage/current curve window visible event handler.
        /// Keeps the menu item's check mark in step with the window.
        /// </summary>
        private void TotalVoltCurrCurve_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (m_mf == null) return;
            if (!Visible) m_mf.tlsmi_TotalVolCurWndChk = false;
            else m_mf.tlsmi_TotalVolCurWndChk = true;
        }

        /// <summary>
        /// Language changes will be applied to corresponding controls.
        /// </summary>
        public void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("total_voltage_current_window");
            SetGraphTexts();
            zedGraphControl1.Refresh();              // Refresh the display after applying language.
        }
    }
}
