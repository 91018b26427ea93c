/*
 * Exercises SingleHistoryData_Window as MainFrame shows it, and the worker, serial-port and model
 * code beneath it. Private fields and click handlers are reached by reflection through Get and
 * Press, and save dialogs are answered by typing into the dialog's editable combo box and clicking
 * Save. The window tests connect a MainFrameHost, start a fetch or save, and wait on the status
 * text pair returned by Note. The later tests drive a WorkerSession, a RalnovexSerialPort or the
 * static HistoryGetInfo and PwrCellInfo parsers directly. Because xUnit creates and disposes the
 * class once per test, Dispose resets the static HistoryGetInfo state after each one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BatteryView.ChildWindow;
using BatteryView.RalnovexPort;
using BatteryView.Utilities;
using Ralnovex.Battery;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// The history window's jobs as MainFrame shows it (Window > History Data) on the device
    /// stand-in, and the slips mended on the history, script, pwr and serial paths.
    /// </summary>
    public class HistoryJobsTests : IDisposable
    {
        /// <summary>HistoryGetInfo is static: a column list left behind would meet the next
        /// MainFrame's empty grid in its language pass at load.</summary>
        public void Dispose()
        {
            // Clears the column index, the detail flags and the text path, so that each test
            // starts with HistoryGetInfo empty.
            HistoryGetInfo.ResetIndex();
            HistoryGetInfo.DtlsMode = false;
            HistoryGetInfo.WillGetDetail = false;
            HistoryGetInfo.HisDataTxtPath = null;
        }

        private static T Get<T>(object o, string name)
        {
            // Reads a non-public instance field by name. GetField returns null for a wrong name,
            // so a misspelt field fails with a NullReferenceException, and a wrong T fails the
            // cast.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>Connects from the toolbar and shows the history window from the Window menu.</summary>
        private static SingleHistoryData_Window Open(MainFrameHost host, DeviceLink device)
        {
            host.ConnectTo(device.PortPath);
            host.Click("tlsmi_HistoryDataWnd_Click");
            // The window object already exists as a MainFrame field; the menu click only shows it,
            // hence the wait on Visible.
            SingleHistoryData_Window w = host.Field<SingleHistoryData_Window>("m_singleHistoryDataWindow");
            host.WaitUntil(() => w.Visible, 10, "history window not shown");
            return w;
        }

        /// <summary>Clicks one of the window's buttons through its handler, without waiting.</summary>
        private static void Press(MainFrameHost host, SingleHistoryData_Window w, string handler)
        {
            // The handler is found by name and called with the window itself as sender.
            // BeginInvoke on the frame lets the test answer a SaveFileDialog that the handler
            // opens.
            MethodInfo m = typeof(SingleHistoryData_Window).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
            host.Frame.BeginInvoke(new Action(() => m.Invoke(w, new object[] { w, EventArgs.Empty })));
        }

        /// <summary>Types path into the open SaveFileDialog and presses its Save button.</summary>
        private static void AnswerSaveDialog(MainFrameHost host, string path)
        {
            // Assumes that the only visible modal form at this point is the save dialog.
            host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Modal), 20, "no save dialog");
            host.Ui(() =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().First(f => f.Visible && f.Modal);
                // The dialog's file name box is its one ComboBox with DropDown style; the button
                // is matched by its "Save" text.
                MainFrameHost.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                MainFrameHost.All(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
        }

        private static string Note(SingleHistoryData_Window w)
        {
            // Joins the status label and the note label with "|", giving for example "Cycle
            // History is saved.|100%".
            return Get<ToolStripStatusLabel>(w, "tlslbl_Status").Text + "|" + Get<ToolStripStatusLabel>(w, "GetHistoryData_NoteLabel").Text;
        }

        [Fact]
        public void GetEventsThenHistory_ShowInTheGrid_AndSaveSavesTheGridToTheChosenXlsx()
        {
            string xlsx = Path.Combine(Path.GetTempPath(), "bv_history_" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                SingleHistoryData_Window w = Open(host, device);
                DataTable table = Get<DataTable>(w, "m_dtHistoryData");
                Press(host, w, "toolStripbnGetHistoryData_Click");
                host.WaitUntil(() => Note(w).Contains("Event History is acquired."), 60, "events not acquired: " + host.Ui(() => Note(w)));
                // The event fetch fills the shared table with 20 rows; row 1 has the status
                // "CellUV".
                Assert.Equal(20, host.Ui(() => table.Rows.Count));
                Assert.Equal("CellUV", host.Ui(() => table.Rows[1]["Status"]));

                // Index 1 of the type box selects the cycle history, and the same table is
                // refilled with 40 rows.
                host.Ui(() => Get<ToolStripComboBox>(w, "cmbHistoryDataType").SelectedIndex = 1);
                Press(host, w, "toolStripbnGetHistoryData_Click");
                host.WaitUntil(() => Note(w).Contains("Cycle History is acquired."), 60, "history not acquired");
                Assert.Equal(40, host.Ui(() => table.Rows.Count));
                Assert.Equal(49.39, host.Ui(() => Convert.ToDouble(table.Rows[39][2])));

                Press(host, w, "BnHistorySave_Click");
                AnswerSaveDialog(host, xlsx);
                host.WaitUntil(() => Note(w) == "Cycle History is saved.|100%", 30, "not saved: " + host.Ui(() => Note(w)));
                NPOI.SS.UserModel.ISheet sheet = new NPOI.XSSF.UserModel.XSSFWorkbook(xlsx).GetSheetAt(0);
                // LastRowNum 40 is zero-based, so the sheet has 41 rows, one more than the 40
                // table rows.
                Assert.Equal(40, sheet.LastRowNum);
                Assert.Equal("Discharge", sheet.GetRow(40).GetCell(6).StringCellValue);
            }
            File.Delete(xlsx);
        }

        /// <summary>The start-index box and the detail checkbox sit on the tool strip: a fetch of
        /// the cycle history from the index typed in the box begins at that record, and with the
        /// box checked each record's detail goes to the text file chosen for it.</summary>
        [Fact]
        public void ToolStripIndexAndDetailBox_TheFetchBeginsAtTheTypedRecord_AndWritesItsDetailToTheChosenText()
        {
            string path = Path.Combine(Path.GetTempPath(), "bv_items_" + Guid.NewGuid().ToString("N") + ".txt");
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                SingleHistoryData_Window w = Open(host, device);
                // Collects the controls hosted on toolStrip1; each Single below throws unless
                // exactly one control of that type is present.
                Control[] hosted = host.Ui(() => Get<ToolStrip>(w, "toolStrip1").Items.OfType<ToolStripControlHost>().Select(h => h.Control).ToArray());
                host.Ui(() => hosted.OfType<NumericUpDown>().Single().Value = 35);
                // Checking the detail box opens a save dialog, so the check is queued with
                // BeginInvoke instead of being run through host.Ui.
                host.Frame.BeginInvoke(new Action(() => hosted.OfType<CheckBox>().Single().Checked = true));
                AnswerSaveDialog(host, path);
                host.Ui(() => Get<ToolStripComboBox>(w, "cmbHistoryDataType").SelectedIndex = 1);
                Press(host, w, "toolStripbnGetHistoryData_Click");
                host.WaitUntil(() => Note(w) == "Cycle History is saved.|100%", 60, "history not acquired: " + host.Ui(() => Note(w)));
                DataTable table = Get<DataTable>(w, "m_dtHistoryData");
                // Starting at 35 gives five rows, records 35 through 39, the last of the 40
                // records numbered from 0.
                Assert.Equal(new[] { "35", "36", "37", "38", "39" }, host.Ui(() => table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray()));
                Assert.Contains("Item Index          : 35", File.ReadAllText(path));
            }
            File.Delete(path);
        }

        [Fact]
        public void HistoryDataButton_WritesTheDetailedRecordsToText_AndAPlainGetAfterItFillsTheGrid()
        {
            string name = Path.Combine(Path.GetTempPath(), "bv_hisdata_" + Guid.NewGuid().ToString("N"));
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                SingleHistoryData_Window w = Open(host, device);
                // The name is typed without an extension, so the file is later read from
                // HisDataTxtPath, where the program recorded the path it actually wrote.
                Press(host, w, "tlsbn_HistoryData_Click");
                AnswerSaveDialog(host, name);
                host.WaitUntil(() => Note(w) == "Cycle History is acquired.|100%", 60, "history data not written: " + host.Ui(() => Note(w)));
                string text = File.ReadAllText(HistoryGetInfo.HisDataTxtPath);
                Assert.Contains("datalist history dtls 0", text);
                Assert.Contains("Item Index          : 39", text);

                // The detail mode of that button ends with it: a plain Get shows records again.
                Press(host, w, "toolStripbnGetHistoryData_Click");
                // The plain fetch after the detail run ends at 99%, not 100%.
                host.WaitUntil(() => Note(w) == "Cycle History is acquired.|99%", 60, "plain get did not end");
                Assert.Equal(40, host.Ui(() => Get<DataTable>(w, "m_dtHistoryData").Rows.Count));
                File.Delete(HistoryGetInfo.HisDataTxtPath);
            }
        }

        [Fact]
        public void GetDetailedHistory_PagesEventsAndHistoryIntoTheChosenText()
        {
            string path = Path.Combine(Path.GetTempPath(), "bv_detail_" + Guid.NewGuid().ToString("N") + ".txt");
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                SingleHistoryData_Window w = Open(host, device);
                Press(host, w, "tlsbtn_GetDetailedData_Click");
                AnswerSaveDialog(host, path);
                host.WaitUntil(() => Note(w) == "User defined data is acquired.|100%", 60, "detailed log not done");
                string text = File.ReadAllText(path);
                Assert.Contains("datalist event dtls 0", text);
                Assert.Contains("datalist history dtls 0", text);
                // The 60 "Item Index" lines are the 20 event records plus the 40 history records
                // seen in the grid test.
                Assert.Equal(60, Regex.Matches(text, "Item Index").Count);
            }
            File.Delete(path);
        }

        [Fact]
        public void RunScriptAndSave_RunsScriptXmlIntoTheChosenText()
        {
            string path = Path.Combine(Path.GetTempPath(), "bv_script_" + Guid.NewGuid().ToString("N") + ".txt");
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                SingleHistoryData_Window w = Open(host, device);
                Press(host, w, "tlsbtn_Get_user_defined_data_Click");
                AnswerSaveDialog(host, path);
                host.WaitUntil(() => Note(w) == "User defined data is acquired.|100%", 60, "script not done");
                string text = File.ReadAllText(path);
                Assert.Contains("Barcode             : RN0000000001", text);
                Assert.Contains("HisData Items       : 40", text);
                // Records 19 and 39 appear with their timestamps, so the script's history pages
                // reached the file.
                Assert.Contains("19    24-01-01 01:35:00", text);
                Assert.Contains("39    24-01-01 03:15:00", text);
            }
            File.Delete(path);
        }

        /// <summary>A script with a login step and a command taking the barcode a step before read,
        /// run twice: the login note reaches the file and the command stays as configured.</summary>
        [Fact]
        public void ScriptSteps_WriteTheLoginNoteToTheFile_AndKeepTheirCommandOverRuns()
        {
            string xml = Path.GetTempFileName(), path = Path.GetTempFileName();
            // The script has three steps: a login, an info command whose answer is matched by the
            // RN regex, and a data event command that takes its parameter from step 1, the match
            // of the info answer.
            File.WriteAllText(xml, "<Script><Device Name=\"RB48100\"><TestItem Name=\"t#t\">"
                + "<SubTestItem PassType=\"4\" Time=\"3\" Command=\"login\" />"
                + "<SubTestItem PassType=\"4\" Time=\"3\" Command=\"info\" ParamRegex=\"RN\\d+\" />"
                + "<SubTestItem PassType=\"4\" Time=\"3\" Command=\"data event\" ParamFrom=\"1\" />"
                + "</TestItem></Device></Script>");
            using (DeviceLink device = new DeviceLink(1, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath);
                List<EquipmentTest.Utilities.TestItem> items = new List<EquipmentTest.Utilities.TestItem>();
                new Equipment_Methods.DataSerializer().LoadXmlFileInTestItem(items, xml);
                session.Bms.TestItem = items[0];
                HistoryGetInfo.UserDefDataPath = path;
                // Run twice, so that a command changed by the first run would show on the second.
                session.Run(MsgFlag.GetUserDefData, null, 60);
                session.Run(MsgFlag.GetUserDefData, null, 60);
                // The stored command of the third step is still "data event" after both runs; the
                // barcode is added only to what is sent.
                Assert.Equal("data event", items[0][2].StrCommand);
                // The login step's note text must reach the output file.
                Assert.Contains("切换到控制台", File.ReadAllText(path));
                // The serial log shows the command actually sent, with the barcode from the info
                // answer appended.
                Assert.Contains("data event RN0000000001", session.SerialText.ToString());
            }
            File.Delete(xml);
            File.Delete(path);
        }

        /// <summary>The save completes its own message, not whatever the worker took up meanwhile.</summary>
        [Fact]
        public void SaveHisData_CompletesTheSaveMessage_WhileTheWorkerGoesOn()
        {
            string xlsx = Path.Combine(Path.GetTempPath(), "bv_save_" + Guid.NewGuid().ToString("N") + ".xlsx");
            DataTable table = new DataTable();
            table.Columns.Add("A");
            // 5000 rows make the save last long enough for the next message to be taken up
            // meanwhile.
            for (int i = 0; i < 5000; i++) table.Rows.Add("row" + i);
            using (WorkerSession session = new WorkerSession())
            {
                HistoryGetInfo.HisDataXlsxPath = xlsx;
                List<RalnovexMessage> done = new List<RalnovexMessage>();
                // The completion callback records each message it is given, under a lock because
                // it runs on the worker's thread.
                RalnovexMessage save = new RalnovexMessage(MsgFlag.SaveHisData, table, "save", m => { lock (done) done.Add(m); }, null, (m, p) => { });
                session.Worker.SendMessage(save, false);
                session.Worker.SendMessage(session.Template.CreateMessage(MsgFlag.None, session.Bms, "other"), false);
                DateTime until = DateTime.Now.AddSeconds(60);
                while (DateTime.Now < until && done.Count == 0) System.Threading.Thread.Sleep(100);
                // Exactly one message completed, and it is the save message itself.
                Assert.Same(save, Assert.Single(done));
            }
            File.Delete(xlsx);
        }

        [Fact]
        public void ATimedOutRegexSend_DoesNotHoldTheNextSendsWait()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath);
                RalnovexSerialPort port = Get<RalnovexSerialPort>(session.Worker, "m_ralnovexCommand");
                // The NEVER regex is never matched by the device, so this send runs until its
                // one-second timeout.
                port.Send(new Regex("NEVER"), null, "stat", 1, 0, false, true);
                // The next send must still receive its own info answer, which contains "Cell
                // Number".
                port.Send("info", RalnovexSerialPort.ResponsePattern.Regular, 5);
                Assert.Contains("Cell Number", port.Response);
            }
        }

        /// <summary>A protocol frame's send leaves its pattern set; a regex send or wait after it matches its regex.</summary>
        [Fact]
        public void ARegexSendOrWait_AfterAProtocolFrame_MatchesItsRegex()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath);
                RalnovexSerialPort port = Get<RalnovexSerialPort>(session.Worker, "m_ralnovexCommand");
                // A two-byte protocol frame is sent first, leaving its response pattern on the
                // port.
                port.Send(new byte[] { 0x7E, 0x31 }, 1, false, 0);
                port.Send(new Regex("Cell Number"), "info", 5, true);
                port.Send(new byte[] { 0x7E, 0x31 }, 1, false, 0);
                bool matched = false;
                // WaitSerialPortEvent blocks, so it runs on its own thread. The 500 ms sleep lets
                // it start waiting before "info" is written straight to the port.
                System.Threading.Thread wait = new System.Threading.Thread(() => matched = port.WaitSerialPortEvent(new Regex("Cell Number"), 5));
                wait.Start();
                System.Threading.Thread.Sleep(500);
                port.SerialPort.Write("info\r");
                wait.Join();
                Assert.True(matched);
            }
        }

        /// <summary>Model rules the history and scan answers go through, after a parallel
        /// Initialize has loaded RegoutConfig.xml.</summary>
        [Fact]
        public void ModelRules_HistoryColumnsPerType_EqualCells_PwrByAddress_AppendixPwrFields()
        {
            using (DeviceLink device = new DeviceLink(2, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath, true, 2);
                BatManageUnit bmu = session.Bms.CurrScaningBmu;

                // Switching between data types rebuilds the column list from the new title row.
                HistoryGetInfo.DtlsMode = false;
                HistoryGetInfo.ResetIndex();
                // The first title row has seven columns. After ResetIndex and
                // ResetListHistoryData, a title row with only three columns must rebuild the list
                // to exactly Item, Time and Status.
                bmu.RegoutHistoryData("Item  Time                 Volt    Curr    Tempr   Coulomb Status\r\n0     24-01-01 00:00:00    49000   2000    25000   50%     OT\r\n");
                HistoryGetInfo.ResetIndex();
                HistoryGetInfo.ResetListHistoryData();
                bmu.RegoutHistoryData("Item  Time                 Status\r\n3     24-01-01 00:15:00    DOC\r\n");
                Assert.Equal(new[] { "Item", "Time", "Status" }, HistoryGetInfo.ListRegedHisDataFieldInfo.Select(f => f.Name));
                Assert.Equal("DOC", HistoryGetInfo.ListArrHistoryData[0][2]);

                // All cells equal: every cell is both the highest and the lowest.
                bmu.RegoutGetpwrData("Voltage             : 9900\r\nCurrent             : 0\r\nTemperature         : 25000\r\nBasic Status        : Idle\r\nCoulomb             : 50%\r\nBattery  Volt   Tempr\r\n"
                    + "0 # 3300 # 25000 #\r\n1 # 3300 # 25000 #\r\n2 # 3300 # 25000 #\r\nCommand completed successfully\r\n");
                Assert.Equal("0 1 2", PwrCellInfo.GetGetpwrFieldVal("HIGHVOLTINDEX"));
                Assert.Equal("0 1 2", PwrCellInfo.GetGetpwrFieldVal("LOWVOLTINDEX"));

                // A pwr answer without unit 1 stores unit 2's voltage and current at unit 2.
                session.Bms.RegoutPwrsData("Power Volt   Curr   Tempr  Base.St  Coulomb\r\n2     49750  1900   25000  Charge    84%\r\nCommand completed successfully\r\n");
                Assert.Equal(new[] { 0, 49.75 }, PwrCellInfo.PwrsVolt.Take(2));
                Assert.Equal(new[] { 0, 1.9 }, PwrCellInfo.PwrsCurr.Take(2));

                // An appendix field configured after a pwr column is registered with it.
                List<DataFieldInfo> configured = PwrCellInfo.ListConfigedPwrDataFieldInfo;
                // An Appendix field from the system field list is inserted after the first pwr
                // field. The registration is cleared so that ConfigPwrsDataReg rebuilds it from
                // the answer.
                configured.Insert(1, PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.First(f => f.Appendix));
                try
                {
                    PwrCellInfo.ListRegedPwrsDataFieldInfo.Clear();
                    PwrCellInfo.ConfigPwrsDataReg("Power Volt   Curr   Tempr  Base.St  Coulomb\r\n1     49605  2000   25000  Charge    85%\r\nCommand completed successfully\r\n");
                    Assert.Equal(configured[1].Key, PwrCellInfo.ListRegedPwrsDataFieldInfo[1].Key);
                }
                finally
                {
                    // Removes the inserted field so that the static configured list returns to its
                    // loaded state for the later steps.
                    configured.RemoveAt(1);
                }

                // A configured pwr field the answer lacks: each registered field's value is read by its key.
                configured.Insert(0, new DataFieldInfo(new Dictionary<string, string> { { "Name", "Adv" }, { "DataType", "ADVCHGCURR" } }));
                try
                {
                    PwrCellInfo.ConfigPwrsDataReg("Power Volt   Curr   Tempr  Base.St  Coulomb\r\n1     49605  2000   25000  Charge    85%\r\nCommand completed successfully\r\n");
                    PwrCellInfo.InitialiseDict();
                    PwrCellInfo.RetrievePwrFieldData(DataType.VOLT).Value = 49.605;
                    Assert.Equal(49.605, PwrCellInfo.Get_PwrFieldVal("VOLT"));
                }
                finally
                {
                    configured.RemoveAt(0);
                }

                // A record field the config lacks reads as no value.
                Assert.Null(HistoryGetInfo.RetrieveHisDataItemVal(DataType.HIGHVOLT));
            }
        }
    }
}
