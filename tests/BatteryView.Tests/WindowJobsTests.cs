/*
 * Exercises the docked windows of the main frame end to end: a DeviceLink supplies a serial port,
 * a MainFrameHost runs the frame and connects to it, and each test drives the UI and then polls
 * the windows until the expected values appear. Most tests go through ConnectAndScan, which
 * connects in parallel mode with two units, starts scanning and waits for a full cell grid. Later
 * asserts depend on that wait. Private fields and handlers are reached by reflection through Priv,
 * Field and GetMethod. Clicks that may open a modal dialog are posted with BeginInvoke, so the
 * test thread can keep polling and answer the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BatteryView.ChildWindow;
using BatteryView.Utilities;
using Ralnovex.Battery;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// The docked windows' jobs, through the windows MainFrame builds, on what the device stand-in
    /// sent through the worker (parallel, 2 units: unit 1 at 49.605 V with cells 3300.., unit 2 at
    /// 49.755 V with cells 3310..).
    /// </summary>
    public class WindowJobsTests
    {
        [Fact]
        public void CellGrid_AfterAScan_HoldsTheCellVoltages_UnderOneCellColumn()
        {
            // The host is the inner using, so it is disposed before the device link.
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                ConnectAndScan(host, device);
                DataGridView cells = Grid(host.Field<Cells_Window>("m_cellsWindows"));
                // The header order is fixed, and a single "Volt(mV)" column carries the cell
                // voltages.
                Assert.Equal("Cell|Volt(mV)|Temp(C)", host.Ui(() => string.Join("|", cells.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText))));
                Assert.Equal("0|3300|25", Row(host, cells, 0));
                // Row 14 is the last of the 15 rows ConnectAndScan waits for; unit 1's cell i
                // reads 3300 + i mV, so 14 gives 3314. Only the prefix is checked, so the
                // temperature of that row is left open.
                Assert.StartsWith("14|3314|", Row(host, cells, 14));
            }
        }

        [Fact]
        public void SelectingModule2_InTheDeviceList_RaisesNodeIndex1_ReadsItsInfo_AndTheViewsFollow()
        {
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                ConnectAndScan(host, device);
                DeviceList_Window list = host.Field<DeviceList_Window>("m_deviceListWindow");
                TreeView tree = MainFrameHost.All(list).OfType<TreeView>().First();
                int selected = -1;
                host.Ui(() =>
                {
                    // The handler is attached in the same host.Ui call that changes the selection,
                    // before SelectedNode is set, so the selection event cannot fire before it is
                    // listening.
                    list.RaiseNodeSelectEvent += (s, e) => selected = e.nNodeIndex;
                    tree.SelectedNode = tree.Nodes[1];
                });
                // Tree node 1 is the second module, so the raised node index is zero-based.
                Assert.Equal(1, selected);
                // The child node with the device address appears only after module 2's info has
                // been read, so this polls instead of asserting at once.
                host.WaitUntil(() => tree.Nodes[1].Nodes.Cast<TreeNode>().Any(n => n.Text == "Device address: 2"), 30, "module 2's info was not read");
                Assert.Equal("Battery Module: 2", host.Field<ToolStripStatusLabel>("tlslbl_CurrentDev").Text);
                DataGridView cells = Grid(host.Field<Cells_Window>("m_cellsWindows"));
                // The "" + prefix turns a null cell value into "" instead of throwing. Module 2's
                // cells start at 3310, so this row switching away from 3300 shows the grid
                // followed.
                host.WaitUntil(() => "" + cells.Rows[0].Cells[1].Value == "3310", 30, "the cell grid did not follow module 2");
            }
        }

        [Fact]
        public void ShiftToModule2_FromTheDeviceListMenu_MovesTheConsoleThere()
        {
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                ConnectAndScan(host, device);
                BatManageSystem bms = host.Field<BatManageSystem>("m_bms");
                MenuOfDeviceList(host, 1, "tlsmi_Shift2Dev");
                // LastDwellDevice is zero-based: 1 means module 2. Both conditions must hold
                // together, because the console reconnects after the shift.
                host.WaitUntil(() => bms.LastDwellDevice == 1 && bms.ConnectState == ConnectState.ConsoleConnected, 30, "not shifted to module 2");
                // After a shift to one module the system no longer reports real parallel mode. The
                // all-powers window, which lists every unit, is expected to be hidden below.
                Assert.False(bms.RealParallel);
                host.WaitUntil(() => host.Field<ToolStripStatusLabel>("tlslbl_CurrentDev").Text == "Battery Module: 2", 10, "the status bar did not follow");
                Assert.False(host.Ui(() => host.Field<AllPwrsStatus_Window>("m_allPwrsStatusWindow").Visible));
            }
        }

        [Fact]
        public void ShutFromTheDeviceListMenu_ShutsTheDeviceDown_AndReconnects()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                // Connects without the parallel flag and count that ConnectAndScan passes, and
                // does not start a scan.
                host.ConnectTo(device.PortPath);
                BatManageSystem bms = host.Field<BatManageSystem>("m_bms");
                MenuOfDeviceList(host, 0, "tlsmi_Shut");
                Form confirm = null;
                // The assignment inside the lambda keeps the modal form that was found, so the
                // next step can click its button once the wait succeeds.
                host.WaitUntil(() => (confirm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible)) != null, 10, "no confirmation");
                host.Ui(() => MainFrameHost.All(confirm).OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick());
                TextBox serial = MainFrameHost.All(host.Field<StringOutput_Window>("m_stringOutputWindow")).OfType<TextBox>().First();
                host.WaitUntil(() => serial.Text.Contains("Shut down"), 30, "the device was not shut down");
                // Reconnection is judged by both the console state and the Connect button being
                // disabled again. The wait limit is longer than the others because the shut and
                // the reconnect both happen inside it.
                host.WaitUntil(() => bms.ConnectState == ConnectState.ConsoleConnected && !host.Field<ToolStripButton>("tlsBn_Connect").Enabled, 60, "not reconnected after the shut");
            }
        }

        [Fact]
        public void CurveWindows_GainAPointPerScan()
        {
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                ConnectAndScan(host, device);
                ZedGraph.GraphPane module = Graph(host.Field<VoltCurrCurve_Window>("m_VoltCurrWindow"));
                ZedGraph.GraphPane total = Graph(host.Field<TotalVoltCurrCurve_Window>("m_TotalVoltCurrWindow"));
                // The point counts are read before waiting, so index n and t are the first points
                // added after this moment.
                int n = host.Ui(() => module.CurveList[0].Points.Count), t = host.Ui(() => total.CurveList[0].Points.Count);
                // At least two new points are required, so index n and t surely exist when read
                // below.
                host.WaitUntil(() => module.CurveList[0].Points.Count >= n + 2 && total.CurveList[0].Points.Count >= t + 2, 30, "no points added");
                Assert.Equal(49.605, host.Ui(() => module.CurveList[0].Points[n].Y), 3);
                // The total curve's first series is the mean voltage of the two units: (49.605 +
                // 49.755) / 2 = 49.68.
                Assert.Equal(49.68, host.Ui(() => total.CurveList[0].Points[t].Y), 3);
                // The second series is the sum of the units' currents shown in the all-powers
                // rows: 2 + 1.9 = 3.9.
                Assert.Equal(3.9, host.Ui(() => total.CurveList[1].Points[t].Y), 3);
            }
        }

        [Fact]
        public void ScanDataTable_GainsARowPerScan()
        {
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                ConnectAndScan(host, device);
                DataGridView table = Grid(host.Field<ScanData_Window>("m_ScanDataWindow"));
                int n = host.Ui(() => table.Rows.Count);
                host.WaitUntil(() => table.Rows.Count >= n + 2, 30, "no rows added");
                // The pipes on both sides make 49.605 match a whole cell value, not part of a
                // longer number.
                Assert.Contains("|49.605|", Row(host, table, n));
            }
        }

        [Fact]
        public void AllPowersWindow_ShowsOneRowPerUnit()
        {
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                ConnectAndScan(host, device);
                AllPwrsStatus_Window window = host.Field<AllPwrsStatus_Window>("m_allPwrsStatusWindow");
                DataGridView table = Grid(window);
                Assert.True(host.Ui(() => window.Visible));
                // Rows may fill after the window appears, so this waits for both rows and for unit
                // 2's voltage in the third column before the exact row checks.
                host.WaitUntil(() => table.Rows.Count == 2 && "" + table.Rows[1].Cells[2].Value == "49.755", 30, "no unit rows");
                Assert.Equal("1 (Online)|1|49.605|2|25|Charge|85%", Row(host, table, 0));
                Assert.Equal("2 (Online)|2|49.755|1.9|25|Charge|84%", Row(host, table, 1));
            }
        }

        [Fact]
        public void OutputWindows_ShowTheSerialText_AndTheWorkersDebugText()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath);
                TextBox serial = MainFrameHost.All(host.Field<StringOutput_Window>("m_stringOutputWindow")).OfType<TextBox>().First();
                TextBox debug = MainFrameHost.All(host.Field<DebugOut_Window>("m_debugoutWindow")).OfType<TextBox>().First();
                host.WaitUntil(() => serial.Text.Contains("Device name") && serial.Text.Contains("RB48100"), 10, "no serial text");
                // The worker writes the port name it opened into the debug window, prefixed by
                // "portname:".
                host.WaitUntil(() => debug.Text.Contains("portname:" + device.PortPath), 10, "no debug text");
            }
        }

        [Fact]
        public void HistoryEntry_InParallelMode_ShowsTheUnitHistory_AndFetchesARecord()
        {
            using (DeviceLink device = new DeviceLink())
            using (MainFrameHost host = new MainFrameHost())
            {
                // In parallel mode the history menu entry must show the multi-unit window, not the
                // single-unit one checked below.
                host.ConnectTo(device.PortPath, true, 2);
                HistoryData_Window window = host.Field<HistoryData_Window>("m_HistoryDataWindow");
                host.Click("tlsmi_HistoryDataWnd_Click");
                host.WaitUntil(() => window.Visible, 10, "the unit history window is not shown");
                Assert.False(host.Ui(() => host.Field<SingleHistoryData_Window>("m_singleHistoryDataWindow").Visible));
                host.Ui(() => Priv<ToolStripButton>(window, "tlsbn_GetTotalCount").PerformClick());
                // The count label ends with the total after a colon; this device reports 20
                // records.
                host.WaitUntil(() => Priv<ToolStripLabel>(window, "tlslbl_TotalCount").Text.EndsWith(": 20"), 30, "no record count");
                host.Ui(() =>
                {
                    // The number box chooses which record index the GetItem button fetches.
                    Priv<NumericUpDown>(window, "numUpdw").Value = 3;
                    Priv<ToolStripButton>(window, "tlsbn_GetItem").PerformClick();
                });
                DataGridView records = Priv<DataGridView>(window, "dataGridView1");
                host.WaitUntil(() => records.Rows.Count == 1, 30, "no record fetched");
                // Event record 3 of unit 1: volt 49000 + 10*3 mV, 2000 mA, 25000 + 100*3 m°C, 50 + 3 %, event "DOC".
                Assert.Equal(string.Join("|", 3, 3.0, "24-01-01 00:15:00", 49.03, 2.0, 25.3, "53%", "DOC"), Row(host, records, 0));
                Assert.Equal("Time", host.Ui(() => records.Columns[2].HeaderText));
            }
        }

        /// <summary>A Save that the busy worker refuses leaves the Save button enabled for a retry.</summary>
        [Fact]
        public void HistorySave_RefusedByTheBusyWorker_LeavesSaveEnabled()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath);
                host.Click("tlsmi_HistoryDataWnd_Click");
                SingleHistoryData_Window w = host.Field<SingleHistoryData_Window>("m_singleHistoryDataWindow");
                host.WaitUntil(() => w.Visible, 10, "history window not shown");
                // The no-op callback keeps the worker from acting on anything. The eight null
                // entries in its private message list are the queue length this test relies on for
                // the refusal.
                MsgBackgroundWorker busy = new MsgBackgroundWorker(s => { });
                Priv<List<RalnovexMessage>>(busy, "_msgList").AddRange(new RalnovexMessage[8]);
                // Replaces the window's own worker via reflection, so the save handler talks to
                // the busy one.
                typeof(SingleHistoryData_Window).GetField("m_bkgWorker", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w, busy);
                DataTable table = Priv<DataTable>(w, "m_dtHistoryData");
                // Gives the history table at least one row to save, adding a column first when the
                // table has none.
                host.Ui(() => { if (table.Columns.Count == 0) table.Columns.Add("Index"); table.Rows.Add(table.NewRow()); });
                MethodInfo save = typeof(SingleHistoryData_Window).GetMethod("BnHistorySave_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                // Posted with BeginInvoke because the handler opens a modal save dialog. A
                // blocking call would stop the test from reaching that dialog.
                host.Frame.BeginInvoke(new Action(() => save.Invoke(w, new object[] { w, EventArgs.Empty })));
                host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Modal), 20, "no save dialog");
                host.Ui(() =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().First(f => f.Visible && f.Modal);
                    // The editable combo box is the file name field. A GUID in a temp path keeps
                    // runs from colliding with earlier files.
                    MainFrameHost.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(Path.GetTempPath(), "bv_refused_" + Guid.NewGuid().ToString("N") + ".xlsx");
                    MainFrameHost.All(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                });
                // The notice is matched by its form type name, which the test takes to be the
                // message box.
                host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "MessageBoxForm"), 10, "no busy notice");
                // Setting DialogResult on the modal message box closes it, so the save handler can
                // return and re-enable the button.
                host.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "MessageBoxForm").DialogResult = DialogResult.OK);
                host.WaitUntil(() => Priv<ToolStripButton>(w, "BnHistorySave").Enabled, 10, "Save stays disabled");
                // The chosen path is static: later fetches would save to it on their own.
                HistoryGetInfo.HisDataXlsxPath = null;
            }
        }

        /// <summary>Possible values with their texts in each language translate a value into the
        /// indicator text of the chosen language.</summary>
        [Fact]
        public void MainWindowIndicator_TranslatesEachPossibleValueIntoEachLanguage()
        {
            // PossibleIndicatorText holds two texts per value, in the order of PossibleVal. For
            // example "2" is the third value, so it takes the fifth and sixth texts, "Fault" and
            // "故障".
            MainWinShowInfo info = new MainWinShowInfo(new Dictionary<string, string> {
                { "DataSource", "getpwr" }, { "Key", "MOS" }, { "PossibleVal", "0,1,2" },
                { "PossibleIndicatorText", "Off,关,On,开,Fault,故障" } });
            Dictionary<string, string[]> texts = Priv<Dictionary<string, string[]>>(info, "_valTransDict");
            Assert.Equal(new[] { "Fault", "故障" }, texts["2"]);
        }

        /// <summary>A second status panel loads over the shared maps the first one filled, and
        /// starts with its indicators off.</summary>
        [Fact]
        public void SystemStatusPanel_ASecondOneLoads_WithItsIndicatorsOff()
        {
            MethodInfo load = typeof(SystemStatus_Window).GetMethod("SystemStatus_Window_Load", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < 2; i++)
            {
                using (SystemStatus_Window w = new SystemStatus_Window())
                {
                    // Load is invoked directly through reflection, without showing the form, so
                    // both instances run it on the test thread.
                    load.Invoke(w, new object[] { w, EventArgs.Empty });
                    // A disabled charge box is how the panel shows that indicator as off.
                    Assert.False(Priv<TextBox>(w, "tbxChg").Enabled);
                }
            }
        }

        private static T Priv<T>(object o, string name)
        {
            // Reads a private instance field by name. GetField on the runtime type does not find
            // private fields declared in a base class. A missing name returns null and makes
            // GetValue throw, and a wrong T throws on the cast.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>Connects in parallel mode with 2 units, starts scanning and waits for a scan.</summary>
        private static void ConnectAndScan(MainFrameHost host, DeviceLink device)
        {
            // The true flag and the count 2 select parallel mode with two units, which the tests'
            // expected values assume.
            host.ConnectTo(device.PortPath, true, 2);
            host.Click("tlsBn_StartScan_Click");
            DataGridView cells = Grid(host.Field<Cells_Window>("m_cellsWindows"));
            // Fifteen rows with the last voltage at 3314 show that a complete scan of unit 1
            // reached the grid. Earlier rows alone could come from a partial update.
            host.WaitUntil(() => cells.Rows.Count == 15 && "" + cells.Rows[14].Cells[1].Value == "3314", 30, "no scan reached the cell grid");
        }

        /// <summary>Clicks an entry of the device list's context menu for a module node.</summary>
        private static void MenuOfDeviceList(MainFrameHost host, int unit, string item)
        {
            DeviceList_Window list = host.Field<DeviceList_Window>("m_deviceListWindow");
            // Sets the unit the menu acts on directly, as a right-click on that node would. Like
            // the tree's node index, it is zero-based.
            list.GetType().GetField("m_nContextUnit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(list, unit);
            // The click is posted, not run inline, because some entries open a modal confirmation
            // that the caller must find and answer.
            host.Frame.BeginInvoke(new MethodInvoker(() => Priv<ToolStripMenuItem>(list, item).PerformClick()));
        }

        private static DataGridView Grid(Control window)
        {
            // Takes the first DataGridView that MainFrameHost.All yields for the window, so a
            // window with several grids depends on that order.
            return MainFrameHost.All(window).OfType<DataGridView>().First();
        }

        private static ZedGraph.GraphPane Graph(Control window)
        {
            return MainFrameHost.All(window).OfType<ZedGraph.ZedGraphControl>().First().GraphPane;
        }

        private static string Row(MainFrameHost host, DataGridView grid, int row)
        {
            // Joins the cell values with "|", and "" + maps null values to empty text, so row
            // texts can be compared as strings.
            return host.Ui(() => string.Join("|", grid.Rows[row].Cells.Cast<DataGridViewCell>().Select(c => "" + c.Value)));
        }
    }
}
