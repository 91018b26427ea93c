/*
 * Plots battery voltage and current against time in a ZedGraph chart and keeps the point history
 * that feeds it. The constructor styles the chart and subscribes to two events: a device-list node
 * selection chooses which module's lists are bound to the chart, and a finished scan appends one
 * timestamped point per list and then redraws on the control's thread. Parallel mode keeps one
 * pair of point lists per module, and the other mode keeps a single pair. InitialLines must create
 * these lists before any scan or selection arrives, and the Parallel property must match the mode
 * passed to it. The curves only view those lists, so points keep accumulating for modules that are
 * not on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;
using ZedGraph;
using BatteryView.Utilities;
using static BatteryView.Utilities.AppLogUtilites;
namespace BatteryView.ChildWindow
{
    /// <summary>
    /// The class of the Voltage Curve window, which contains a ZedGraph control.
    /// The base class interits from the WeifenLuo DockContent class so it can behave
    /// like all Visual Studio window, including resizing.
    /// </summary>
    public partial class VoltCurrCurve_Window : DockContent
    {
        private MainFrame m_mf;                                         // The main frame pointer.
        private DeviceList_Window m_dw;                                // The device window pointer.
        private ResourceManager m_rm;           // The multi-languages Resource.
        /// <summary>
        /// Indexed by zero-based module number and used only in parallel mode. Each list lives for
        /// the whole session and is cleared in place, never replaced, so a curve bound to it always
        /// sees new points.
        /// </summary>
        private PointPairList[] ArrVoltList;    // A set of volt values to be plot.
        private PointPairList[] ArrCurrList;    // A set of current values to be plot.
        /// <summary>
        /// Reassigned every time a module is shown, because each display pass builds fresh curves
        /// over the same persistent lists.
        /// </summary>
        private LineItem[] ArrVoltLineItem;     // Line item to display the voltage.
        private LineItem[] ArrCurrLineItem;     // Line item to display the current.
        /// <summary>
        /// Read by the scan handler to pick between the per-module arrays and the single lists. If
        /// it disagrees with the mode given to InitialLines, the handler indexes structures that
        /// were never created.
        /// </summary>
        private bool bParallel = false;         // Boolean member to identify paralle mode.
        /// <summary>
        /// Zero-based index of the module on screen. It stays 0 until a node is selected, so a
        /// reset or relabel before any selection refers to the first module.
        /// </summary>
        private int nLineIndex;                 // Record the buttery group index.
        /// <summary>
        /// Single-pair counterparts of the arrays above, used only when not in parallel mode.
        /// </summary>
        private PointPairList VoltList;
        private PointPairList CurrList;
        private LineItem VoltLineItem;
        private LineItem CurrLineItem;

        /// <summary>
        /// Parallel mode propertyl
        /// </summary>
        public bool Parallel
        {
            set
            {
                bParallel = value;
            }
        }

        /// <summary>
        /// VoltCurrCurve_Window class constructor.
        /// Initialize all the object and set the display with default module(module 1).
        /// </summary>
        /// <param name="mf">The main frame pointer</param>
        /// <param name="dw">The device list window pointer</param>
        public VoltCurrCurve_Window()
        {
            InitializeComponent();

            
        }
        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so zedGraphControl1 exists before
        /// CreateModuleDataGraph styles it.
        /// </summary>
        public VoltCurrCurve_Window(MainFrame mf, DeviceList_Window dw,MsgBackgroundWorker bkgWorker):this()
        {
            m_mf = mf;
            m_dw = dw;

            // Must be created before CreateModuleDataGraph, because that method reads all its
            // labels through m_rm.
            m_rm = new ResourceManager(typeof(VoltCurrCurve_Window));

            m_dw.RaiseNodeSelectEvent += this.m_dw_RaiseNodeSelectEvent;

            bkgWorker.RaiseScanFinishEvent += this.m_mf_RaiseScanFinishEvent;

            // An empty title leaves the pane heading as a space followed by the localized word for
            // curve until a module is chosen.
            CreateModuleDataGraph(zedGraphControl1, "");
        }

        /// <summary>
        /// Device List Window DeviceListView node select event handler
        /// Display the volt/curr curve of selected module.
        /// </summary>
        /// <param name="sender">An object which set the event.the device
        /// list window</param>
        /// <param name="e">Event-specific data</param>
        private void m_dw_RaiseNodeSelectEvent(object sender, NodeSelectedEventArgs e)
        {
            // The node index is used directly as the module index, so it must be below the length
            // given to InitialLines. This handler also relies on the parallel arrays existing.
            int moduleIndex = e.nNodeIndex;
            nLineIndex = moduleIndex;

            // Clear the curve list
            zedGraphControl1.GraphPane.CurveList.Clear(); 

            // Set the title of graph
            zedGraphControl1.GraphPane.Title.Text = m_rm.GetString("module")+ (moduleIndex+1).ToString()+m_rm.GetString("curve");
            // Add voltage and current lines to the corresponding index
            ArrVoltLineItem[moduleIndex] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("volt"), ArrVoltList[moduleIndex], System.Drawing.Color.Blue, SymbolType.Diamond);
            // Volt is always added before curr here and in every other place that builds curves,
            // which UpdateUILanguage depends on when it relabels CurveList[0] and CurveList[1].
            ArrCurrLineItem[moduleIndex] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("curr"), ArrCurrList[moduleIndex], System.Drawing.Color.Red, SymbolType.Circle);

            // Set the width of the curves
            ArrVoltLineItem[moduleIndex].Line.Width = 2.5F;
            // The history already gathered for the selected module appears at once, because the new curves
            // wrap the same lists that the scan handler has been filling.
            ArrCurrLineItem[moduleIndex].Line.Width = 2.5F;

            // Current used to be left axis while volt used to be right axis,swap it!
            ArrCurrLineItem[moduleIndex].IsY2Axis = true;  

            // Recomputes the automatic X range for the newly bound data. The Y ranges stay fixed
            // because their auto flags were turned off in CreateModuleDataGraph.
            zedGraphControl1.AxisChange();           // Axis change delegate is needed after "AddCurve" function executed.
            zedGraphControl1.Refresh();              // Refresh the display.
        }

        /// <summary>
        /// Create a curve list instance per module index(for parallel mode).
        /// Create a curve list instance only for single module(for hybrid mode).
        /// </summary>
        /// <param name="nModules">Count of the total modules(for parallel mode)</param>
        /// <param name="bParallel">True:Parallel mode;Flase:Hybrid mode</param>
        public void InitialLines(int nModules,bool bParallel)
        {
            // This argument decides which structures get built. It does not set the field used by
            // the scan handler, so callers must also set Parallel.
            if (bParallel)
            {
                // nModules must be at least bms.MaxUnit, because the scan handler writes to index i for
                // every unit up to MaxUnit minus one.
                ArrVoltList = new PointPairList[nModules];
                ArrCurrList = new PointPairList[nModules];
                ArrVoltLineItem = new LineItem[nModules];
                ArrCurrLineItem = new LineItem[nModules];

                for (int i = 0; i < nModules; i++)
                {
                    ArrVoltList[i] = new PointPairList();
                    ArrCurrList[i] = new PointPairList();

                    // Each pass clears the pane, so after the loop only the curves of the last
                    // module remain attached. For nModules = 4, the pane shows module index 3 until a
                    // node is selected or DefaultLine runs.
                    zedGraphControl1.GraphPane.CurveList.Clear();
                    zedGraphControl1.GraphPane.CurveList.Clear();

                    ArrVoltLineItem[i] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("volt"), ArrVoltList[i], System.Drawing.Color.Blue, SymbolType.Diamond);
                    ArrCurrLineItem[i] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("curr"), ArrCurrList[i], System.Drawing.Color.Red, SymbolType.Circle);
                    ArrVoltLineItem[i].Line.Width = 2.5F;
                    ArrCurrLineItem[i].Line.Width = 2.5F;
                    ArrCurrLineItem[i].IsY2Axis = true;
                }
            }
            else
            {
                VoltList = new PointPairList();
                CurrList = new PointPairList();
                // This branch does not clear the pane first, so these curves are added after
                // whatever the pane already holds.
                VoltLineItem = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("volt"), VoltList, System.Drawing.Color.Blue, SymbolType.Diamond);
                CurrLineItem = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("curr"), CurrList, System.Drawing.Color.Red, SymbolType.Circle);
                VoltLineItem.Line.Width = 2.5F;
                CurrLineItem.Line.Width = 2.5F;
                CurrLineItem.IsY2Axis = true;
            }

        }
        
        /// <summary>
        /// Default display the curve of module 1.
        /// </summary>
        public void DefaultLine()
        {
            // Requires the parallel arrays from InitialLines. It binds module index 0, but the
            // title carries no module number.
            zedGraphControl1.GraphPane.CurveList.Clear();
            zedGraphControl1.GraphPane.Title.Text = m_rm.GetString("module") + " " + m_rm.GetString("curve");
            ArrVoltLineItem[0] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("volt"), ArrVoltList[0], System.Drawing.Color.Blue, SymbolType.Diamond);
            ArrCurrLineItem[0] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("curr"), ArrCurrList[0], System.Drawing.Color.Red, SymbolType.Circle);
            ArrVoltLineItem[0].Line.Width = 2.5F;
            ArrCurrLineItem[0].Line.Width = 2.5F;
            // No AxisChange or Refresh follows, so the new curves appear on the next redraw, for
            // example after the next scan.
            ArrCurrLineItem[0].IsY2Axis = true;
        }

        /// <summary>
        /// Main frame scan finish event handler,triggered when scanning cycle is done.
        /// All the data(The difference in data type requires parsing data separately)
        /// is parsed and saved to corresponding data list,so that data will be ready to 
        /// dispaly when curve is called.
        /// Which parallel mode is also handled in here by parting different data list of
        /// each module 
        /// </summary>
        /// <param name="sender">An object which set the event.MsgBackgroundWorker bkgWorker</param>
        /// <param name="e">Event-specific data.include the scan result and mcu return</param>
        private void m_mf_RaiseScanFinishEvent(object sender, ScanFinishEventArgs e)
        {
            // A failed scan adds nothing, so no point is recorded for that time on any list.
            if (!e.IsScanSuccessful) return;
            // The lists are added to on the thread that owns the control, which paints them and
            // clears them in ResetCurve.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() => m_mf_RaiseScanFinishEvent(sender, e)));
                return;
            }

            BatManageSystem bms = (BatManageSystem)e.obj;

            if (bParallel)
            {
                double dt = 0;
                double dVolt = 0;
                double dCurr = 0;
                // Every module gets exactly one point per scan, online or not, so all lists share
                // the same timestamps. With MaxUnit 3 and unit 1 offline, lists 0 and 2 get
                // measured values and list 1 gets (t, 0).
                for (int i = 0; i < bms.MaxUnit; i++)
                {
                    if (bms.Bmus[i].IsOnline )
                    {
                        // The XDate converts implicitly to the double that ZedGraph uses as a date
                        // coordinate.
                        dt = new XDate(e.dt);                                  //Convert the object to the XDate struct.  
                        // The reading is taken by the same index i that was checked on bms.Bmus.
                        dVolt = PwrCellInfo.PwrsVolt[i];                  //Get the power system voltage value.
                        dCurr = PwrCellInfo.PwrsCurr[i];                  //Get the power system current value.

                        ArrVoltList[i].Add(dt, dVolt);                    //Add new node into volt point pair list.
                        ArrCurrList[i].Add(dt, dCurr);                    //Add new node into current point pair list.


                    }
                    else
                    {
                        // An offline module is plotted as zero volts and zero amps rather than
                        // skipped, which keeps its list aligned with the others.
                        dt = new XDate(e.dt);
                        dVolt = 0;                  
                        dCurr = 0;                   

                        ArrVoltList[i].Add(dt, dVolt);
                        ArrCurrList[i].Add(dt, dCurr);

                    }
                }
            }
            else
            {
                double dt= 0;
                double dVolt= 0;
                double dCurr = 0;
                
                dt = new XDate(e.dt);                                  //Convert the object to the XDate struct.  
                // The cast below unboxes the value, so a non-null value must be a boxed double.
                var objVolt = PwrCellInfo.RetrieveGetPwrSysFieldData(DataType.VOLT).Value;
                if(objVolt!=null) dVolt =(double)objVolt;                  //Get the power system voltage value.
                else
                {
                    // A missing value is recorded as -1 and logged, not dropped. On the fixed 0 to
                    // 60 voltage scale, such a point sits just below the visible range.
                    dVolt = -1;
                    AppLogUtilites.LogUtilities.SaveLog("Voltage value is null in VoltCurrCurve Windows");
                }
                var objCurr = PwrCellInfo.RetrieveGetPwrSysFieldData(DataType.CURR).Value;
                if(objCurr!=null) dCurr = (double)objCurr;                 //Get the power system current value.
                else
                {
                    dCurr = -1;
                    AppLogUtilites.LogUtilities.SaveLog("Current value is null in VoltCurrCurve Windows");
                }
                VoltList.Add(dt, dVolt);                    //Add new node into volt point pair list.
                CurrList.Add(dt, dCurr);                    //Add new node into current point pair list.
            }

            // Here on the thread that owns the control, Invoke runs the redraw at once. The
            // points above have already been appended on this thread.
            this.Invoke((MethodInvoker)(()=>
            {
                DrawModuleCurveFunc();
            }));
        }

        /// <summary>
        /// Refresh the display.Can be called by non-creator thread.
        /// </summary>
        private void DrawModuleCurveFunc()
        {
            // AxisChange must run before Refresh, or the X axis would not grow to include the
            // points just appended.
            zedGraphControl1.AxisChange();           // Axis change delegate is needed after "AddCurve" function executed.
            zedGraphControl1.Refresh();              // Refresh the display.
        }

        /// <summary>
        /// Create the Module Curve ZedGraph.The first line is the
        /// voltage line,and the red line is the current line.
        /// The X axis presents time,the Y axis on the left presents 
        /// voltage,and the Y axis on the right presents current.
        /// </summary>
        /// <param name="zgc">The ZedGraph pointer need to be created.</param>
        /// <param name="strTitle">The Title of ZedGraph curve.</param>
        private void CreateModuleDataGraph(ZedGraphControl zgc, string strTitle)
        {
            // Clear the curve list
            zgc.GraphPane.CurveList.Clear();

            // Enable ZedGraph control.
            zgc.Enabled = true;

            #region ZedGraph Control Property Settings.

            // Title and axis labels
            zgc.GraphPane.Title.Text = strTitle + " " + m_rm.GetString("curve");
            // Every label is read through m_rm, so UpdateUILanguage has to set each one again
            // after the language changes.
            zgc.GraphPane.XAxis.Title.Text = m_rm.GetString("time");
            zgc.GraphPane.YAxis.Title.Text = m_rm.GetString("volt");
            zgc.GraphPane.Y2Axis.Title.Text = m_rm.GetString("curr");
            // The right-hand axis is shown because every current curve sets IsY2Axis and is scaled
            // against it.
            zgc.GraphPane.Y2Axis.IsVisible = true;

            // X axis scale format
            zgc.GraphPane.XAxis.Type = AxisType.DateAsOrdinal;
            // DateAsOrdinal spaces points evenly in the order they arrive and labels each one with
            // its time, so a gap between scans does not widen the plot.
            zgc.GraphPane.XAxis.Scale.Format = "HH:mm:ss";

            // Y and Y2 axis static adjustment settings.
            zgc.GraphPane.YAxis.Scale.MaxAuto = false;
            // With auto scaling off, AxisChange leaves both Y ranges alone, and values outside
            // them fall off the chart.
            zgc.GraphPane.YAxis.Scale.MinAuto = false;
            zgc.GraphPane.Y2Axis.Scale.MaxAuto = false;
            zgc.GraphPane.Y2Axis.Scale.MinAuto = false;

            // Fixed scale of Y axis
            zgc.GraphPane.YAxis.Scale.Max = 60;
            // Voltage is fixed from 0 to 60.
            zgc.GraphPane.YAxis.Scale.Min = 0;

            // Fixed scale of Y2 axis
            zgc.GraphPane.Y2Axis.Scale.Max = 55;
            // Current uses a symmetric range of -55 to 55, so negative and positive readings show
            // on the same scale.
            zgc.GraphPane.Y2Axis.Scale.Min = -55;


            // Chart background fill
            zgc.GraphPane.Chart.Fill.Type = FillType.Brush;
            zgc.GraphPane.Chart.Fill.Color = Color.LightBlue;

            // Pane border color.
            zgc.GraphPane.Border.Color = Color.Gray;

            // Form border
            zgc.BorderStyle = BorderStyle.Fixed3D;
            #endregion

            // Repaints at once so the styled but empty chart appears before any data exists.
            zgc.Refresh();              // Refresh()ZedGraph control.
        }

        /// <summary>
        /// Reset volt/curr curve.
        /// </summary>
        /// <param name="bParallel"></param>
        public void ResetCurve(bool bParallel)
        {
            // Uses the argument, not the field, to choose the branch. Both branches go through
            // Invoke, so this may be called from any thread.
            if(bParallel)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    // Clear all the point data
                    ClearPointData();
                    zedGraphControl1.GraphPane.CurveList.Clear();
                    // ClearPointData above empties every module's lists, not only the one shown.
                    // The curves are then rebuilt for nLineIndex.
                    zedGraphControl1.GraphPane.Title.Text = m_rm.GetString("module") + (nLineIndex+1).ToString()+ " " + m_rm.GetString("curve");

                    ArrVoltLineItem[nLineIndex] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("volt"), ArrVoltList[nLineIndex], System.Drawing.Color.Blue, SymbolType.Diamond);
                    ArrCurrLineItem[nLineIndex] = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("curr"), ArrCurrList[nLineIndex], System.Drawing.Color.Red, SymbolType.Circle);
                    ArrVoltLineItem[nLineIndex].Line.Width = 2.5F;
                    ArrCurrLineItem[nLineIndex].Line.Width = 2.5F;
                    ArrCurrLineItem[nLineIndex].IsY2Axis = true;

                    // Only Refresh is called, so the axis ranges stay as computed at the last
                    // AxisChange until the next scan redraws.
                    zedGraphControl1.Refresh();              // Refresh the display.
                }));
               
            }
            else
            {
                this.Invoke((MethodInvoker) (()=>
                {
                    // Clearing in place keeps the same list objects, so nothing else that refers
                    // to them needs rebinding.
                    VoltList.Clear();
                    CurrList.Clear();
                    zedGraphControl1.GraphPane.CurveList.Clear();
                    zedGraphControl1.GraphPane.Title.Text = m_rm.GetString("module") + (nLineIndex+1).ToString() + " " + m_rm.GetString("curve");
                    VoltLineItem = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("volt"), VoltList, System.Drawing.Color.Blue, SymbolType.Diamond);
                    CurrLineItem = zedGraphControl1.GraphPane.AddCurve(m_rm.GetString("curr"), CurrList, System.Drawing.Color.Red, SymbolType.Circle);
                    VoltLineItem.Line.Width = 2.5F;
                    CurrLineItem.Line.Width = 2.5F;
                    CurrLineItem.IsY2Axis = true;

                    zedGraphControl1.Refresh();              // Refresh the display.
                }));

            }
        }

        /// <summary>
        /// Clear point data in both voltage and current list.
        /// </summary>
        private void ClearPointData()
        {
            // Requires the parallel arrays from InitialLines. Count() on an array returns its
            // length.
            for (int i = 0; i < ArrVoltList.Count(); i++)
            {
                ArrVoltList[i].Clear();
            }
            for (int i = 0; i < ArrCurrList.Count(); i++)
            {
                ArrCurrList[i].Clear();
            }
        }

        /// <summary>
        /// Voltage and currnet curve window visible event hanlder.
        /// If visible,check the voltage/current curve window item on menu strip.Otherwise,
        /// uncheck it.
        /// </summary>
        /// <param name="sender">An object which set the event.The VoltCurrCurve_Window class 
        /// </param>
        /// <param name="e">Event-specific data</param>
        private void VoltCurrCurve_Window_VisibleChanged(object sender, EventArgs e)
        {
            // HideOnClose is set in the designer, so closing the window only hides it and lands
            // here, which unchecks the matching menu item.
            if (!Visible) m_mf.tlsmi_VolCurWndChk = false;
            else m_mf.tlsmi_VolCurWndChk = true;
        }

        /// <summary>
        /// Language changes will be applied to corresponding cotrols.
        /// </summary>
        public void UpdateUILanguage()
        {
            // Set the language of windows title to NewLanguage value.
            this.Text = m_rm.GetString("wndname");

            // Title and axis labels
            zedGraphControl1.GraphPane.XAxis.Title.Text = m_rm.GetString("time");
            // GetString uses the current UI culture at lookup time, so calling this after that
            // culture changes picks up the new language.
            zedGraphControl1.GraphPane.YAxis.Title.Text = m_rm.GetString("volt");
            zedGraphControl1.GraphPane.Y2Axis.Title.Text = m_rm.GetString("curr");
            // Without a selection, nLineIndex is still 0, so the title names module 1.
            zedGraphControl1.GraphPane.Title.Text = m_rm.GetString("module") + " "+(nLineIndex+1).ToString()+ " " + m_rm.GetString("curve");

            // Change the context text of voltage and current curve label.
            if (zedGraphControl1.GraphPane.CurveList.Count > 0)
            {
                // Relies on the volt-then-curr order in which every method adds the curves.
                zedGraphControl1.GraphPane.CurveList[0].Label.Text = m_rm.GetString("volt");
                zedGraphControl1.GraphPane.CurveList[1].Label.Text = m_rm.GetString("curr");
            }

            // Only labels change here, so Refresh alone is enough and no AxisChange is needed.
            zedGraphControl1.Refresh();				// Refresh the display after applying language.
        }

   
    }
}
