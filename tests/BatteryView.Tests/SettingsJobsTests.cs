/*
 * Drives the settings windows MainFrame creates (parameter list, control switches, console input
 * and main-window indicators) over a DeviceLink, and checks some model classes directly. Most
 * tests run through OnDevice, which connects, runs the job and disconnects in a finally block. Set
 * writes a grid row's value and set-all cells, then raises the cell-content click on that row's
 * Set button. WaitStatus waits for a phrase in the window's status label and then clears the
 * label, so the next wait cannot match stale text.
 */
using System;
using System.Collections.Generic;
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
    /// The parameter, control, console and indicator jobs, driven through the windows as MainFrame
    /// creates them, after an administrator login, on the device stand-in.
    /// </summary>
    public class SettingsJobsTests
    {
        /// <summary>
        /// These are column indexes in both settings grids: the current value, the value to send,
        /// the apply-to-all-units flag, and the Set button.
        /// </summary>
        const int ValueCol = 2, SetValCol = 3, SetAllCol = 4, SetBtnCol = 5;
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Reads a field of o's runtime type by name, public or not. With these flags, GetField
        /// does not find a private field declared on a base class.
        /// </summary>
        static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        /// <summary>
        /// Unlike LoginAdmin in MenuJobsTests, this types the credentials into the dialog's text
        /// boxes and presses its OK button, so the dialog's own checks run.
        /// </summary>
        static void Login(MainFrameHost host, string user, string password)
        {
            host.Click("tlsmi_AdmLogin_Click");
            LoginDialog dlg = host.WaitForm<LoginDialog>();
            host.Ui(() =>
            {
                F<TextBox>(dlg, "txt_User").Text = user;
                F<TextBox>(dlg, "txt_Password").Text = password;
                F<Button>(dlg, "btn_OK").PerformClick();
            });
            // Success is judged only by the dialog closing; credentials that leave it open make
            // this wait time out after 10 s.
            host.WaitUntil(() => !dlg.Visible, 10, "login dialog still open");
        }

        /// <summary>Connects to a stand-in of the given units, runs the job, and disconnects.</summary>
        static void OnDevice(int units, Action<MainFrameHost> job)
        {
            using (DeviceLink device = new DeviceLink(units, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                // More than one unit means the connect uses parallel mode with that many units.
                host.ConnectTo(device.PortPath, units > 1, units);
                try
                {
                    job(host);
                }
                finally
                {
                    // This sits in finally, so a failed assertion still disconnects before the
                    // host is disposed.
                    host.Click("tlsBn_Disconnect_Click");
                    host.WaitUntil(() => host.Step == "Disconnected", 30, "not disconnected");
                }
            }
        }

        static void StartScan(MainFrameHost host, int units)
        {
            host.Click("tlsBn_StartScan_Click");
            BatManageSystem bms = host.Field<BatManageSystem>("m_bms");
            // Waits until the first units in the model's list are online, so a per-unit or
            // all-units set has units to reach.
            host.WaitUntil(() => bms.Bmus.Take(units).All(b => b.IsOnline), 30, "units not online");
        }

        /// <summary>Selects a unit in the device list as a user does (real parallel mode).</summary>
        static void SelectUnit(MainFrameHost host, int unit)
        {
            TreeView tree = host.Ui(() => MainFrameHost.All(host.Field<DeviceList_Window>("m_deviceListWindow")).OfType<TreeView>().First());
            // Root node index equals unit index. The wait confirms that the model's current unit
            // followed the selection.
            host.Ui(() => tree.SelectedNode = tree.Nodes[unit]);
            host.WaitUntil(() => host.Field<BatManageSystem>("m_bms").CurrScaningBmu.DeviceIndex == unit, 10, "unit not selected");
        }

        static DataGridView Grid(Form w) { return F<DataGridView>(w, "dataGridView1"); }

        static object Cell(MainFrameHost host, Form w, int row, int col)
        {
            return host.Ui(() => Grid(w).Rows[row].Cells[col].Value);
        }

        /// <summary>Puts a value into a row's cell and clicks that row's Set button.</summary>
        static void Set(MainFrameHost host, Form w, int row, object value, bool all = false)
        {
            // Waits until the window has a handle, that is, until it has been shown, before its
            // grid is edited.
            host.WaitUntil(() => w.IsHandleCreated, 10, "the window was not shown");
            host.Ui(() =>
            {
                DataGridView g = Grid(w);
                g.Rows[row].Cells[SetValCol].Value = value;
                g.Rows[row].Cells[SetAllCol].Value = all;
                // OnCellContentClick is protected, so it is invoked by reflection. It raises
                // CellContentClick for the Set button cell of the row, as a user's click would.
                typeof(DataGridView).GetMethod("OnCellContentClick", Any).Invoke(g, new object[] { new DataGridViewCellEventArgs(SetBtnCol, row) });
            });
        }

        /// <summary>Clicks a window's toolbar button and waits until its status line holds text.</summary>
        static void Press(MainFrameHost host, Form w, string button, string status)
        {
            host.WaitUntil(() => w.IsHandleCreated, 10, "the window was not shown");
            host.Ui(() => F<ToolStripButton>(w, button).PerformClick());
            WaitStatus(host, w, status);
        }

        static void WaitStatus(MainFrameHost host, Form w, string status)
        {
            ToolStripStatusLabel label = F<ToolStripStatusLabel>(w, "tlslbl_Status");
            // The text in the failure message is read once, before the wait starts, not when the
            // wait times out.
            host.WaitUntil(() => label.Text.Contains(status), 30, "status is not " + status + ": " + host.Ui(() => label.Text));
            // Clears the label so a later WaitStatus for the same phrase cannot pass on this text.
            host.Ui(() => label.Text = "");
        }

        [Fact]
        public void Parameters_ReadSetRefuseDefaultAndSave_OnTheDevice()
        {
            OnDevice(1, host =>
            {
                Login(host, "user", "bv-user");
                ParameterSet_Window1 w = host.Field<ParameterSet_Window1>("m_ParameterSetWindow");
                Press(host, w, "tlsbn_refresh", "refresh successfully");
                // These are the current values of the first five parameter rows after a refresh.
                Assert.Equal(new object[] { "58500", "3650", "2800", "55", "100" }, Enumerable.Range(0, 5).Select(r => Cell(host, w, r, ValueCol)));

                // 3600 on row 1 is accepted. Then abc on row 2 is refused before anything is sent,
                // which the refresh below confirms by showing row 2 still at 2800.
                Set(host, w, 1, "3600");
                WaitStatus(host, w, "Parameter setting is successful.");
                Set(host, w, 2, "abc");
                WaitStatus(host, w, "Invalid input value.");
                Press(host, w, "tlsbn_refresh", "refresh successfully");
                Assert.Equal("3600", Cell(host, w, 1, ValueCol));
                Assert.Equal("2800", Cell(host, w, 2, ValueCol));

                // Recover restores the default list, putting row 1 back from 3600 to 3650.
                Press(host, w, "tlsbn_recover", "restores parameter list successful.");
                Assert.Equal("3650", Cell(host, w, 1, ValueCol));
                Press(host, w, "tlsbn_save", "has saved current parameter list value.");
            });
        }

        [Fact]
        public void Parameters_Parallel_SetOneUnitThenAllUnits()
        {
            OnDevice(2, host =>
            {
                // A scan must be running so that both units are online before any set.
                StartScan(host, 2);
                Login(host, "user", "bv-user");
                ParameterSet_Window1 w = host.Field<ParameterSet_Window1>("m_ParameterSetWindow");
                // Unit index 1 is reported as Module2 in the status text. The second Set, with all
                // true, goes to every unit.
                SelectUnit(host, 1);
                Set(host, w, 1, "3600");
                WaitStatus(host, w, "Battery Module2: Parameter setting is succcessful.");
                Set(host, w, 2, "2900", true);
                WaitStatus(host, w, "All modules set paramters successfully.");

                // Module2 holds both the 3600 set on it alone and the 2900 set on all units.
                // Module1 keeps 3650 but has 2900, so the per-unit set reached only Module2.
                Press(host, w, "tlsbn_refresh", "Battery Module2: Parameter list refreshes successfully.");
                Assert.Equal("3600", Cell(host, w, 1, ValueCol));
                Assert.Equal("2900", Cell(host, w, 2, ValueCol));
                SelectUnit(host, 0);
                Press(host, w, "tlsbn_refresh", "Battery Module1: Parameter list refreshes successfully.");
                Assert.Equal("3650", Cell(host, w, 1, ValueCol));
                Assert.Equal("2900", Cell(host, w, 2, ValueCol));
            });
        }

        [Fact]
        public void Controls_ReadSwitchAndRestoreDefaults_OnTheDevice()
        {
            OnDevice(1, host =>
            {
                Login(host, "user", "bv-user");
                CtrlSet_Window w = host.Field<CtrlSet_Window>("m_CtrlSetWindow");
                Press(host, w, "tlsBn_Refresh", "refresh successfully");
                // These are the first four control switches, read as booleans.
                Assert.Equal(new object[] { true, true, false, true }, Enumerable.Range(0, 4).Select(r => Cell(host, w, r, ValueCol)));

                // Switch 0 goes off, a refresh confirms it, and Default turns it back on.
                Set(host, w, 0, false);
                WaitStatus(host, w, "Parameter setting is successful.");
                Press(host, w, "tlsBn_Refresh", "refresh successfully");
                Assert.Equal(false, Cell(host, w, 0, ValueCol));

                Press(host, w, "tlsBn_Default", "restores parameter list successful.");
                Assert.Equal(true, Cell(host, w, 0, ValueCol));
            });
        }

        /// <summary>Also fails without the mend of OnProtectionSet's parallel branch, which never sent.</summary>
        [Fact]
        public void Controls_Parallel_SetAllSwitchesEveryUnit()
        {
            OnDevice(2, host =>
            {
                StartScan(host, 2);
                Login(host, "user", "bv-user");
                CtrlSet_Window w = host.Field<CtrlSet_Window>("m_CtrlSetWindow");
                // Row 2 is switched on for all units. Selecting each unit then loads its own list,
                // and both must show the switch on.
                Set(host, w, 2, true, true);
                WaitStatus(host, w, "All modules set paramters successfully.");
                SelectUnit(host, 1);
                WaitStatus(host, w, "Battery Module2: loads parameter list successfully.");
                Assert.Equal(true, Cell(host, w, 2, ValueCol));
                SelectUnit(host, 0);
                Press(host, w, "tlsBn_Refresh", "Battery Module1: Parameter list refreshes successfully.");
                Assert.Equal(true, Cell(host, w, 2, ValueCol));
            });
        }

        [Fact]
        public void Console_TypedCommandGoesToTheDeviceAndItsAnswerShows()
        {
            OnDevice(1, host =>
            {
                Login(host, "admin", "bv-admin");
                ConsoleInput_Window w = host.Field<ConsoleInput_Window>("m_ConsoleInputWindow");
                // The window's KeyPress handler is called once per character. The final carriage
                // return ends the line and sends it.
                MethodInfo keyPress = typeof(ConsoleInput_Window).GetMethod("textBox5_KeyPress", Any);
                host.Ui(() =>
                {
                    foreach (char c in "ctrl buzz\r") keyPress.Invoke(w, new object[] { w, new KeyPressEventArgs(c) });
            });
            TextBox box = F<TextBox>(w, "textBox5");
            // Waits for the device's answer line for the command to appear in the console text
            // box.
            host.WaitUntil(() => box.Text.Contains("BUZZ                : OFF"), 20, "no answer in the console: " + host.Ui(() => box.Text));
            });
        }

        /// <summary>A line entered while disconnected is dropped, not put before the next command.</summary>
        [Fact]
        public void Console_ALineEnteredWhileDisconnected_IsNotSentWithTheNextCommand()
        {
            // No OnDevice here: the frame starts disconnected, so the first typed line meets no
            // connection.
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                ConsoleInput_Window w = host.Field<ConsoleInput_Window>("m_ConsoleInputWindow");
                MethodInfo keyPress = typeof(ConsoleInput_Window).GetMethod("textBox5_KeyPress", Any);
                // Typing is posted with BeginInvoke because, while disconnected, the handler opens
                // a modal notice that would block a synchronous Invoke.
                Action<string> type = text => host.Frame.BeginInvoke(new Action(() =>
                {
                    foreach (char c in text) keyPress.Invoke(w, new object[] { w, new KeyPressEventArgs(c) });
                }));
                type("info\r");
                host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "MessageBoxForm"), 10, "no disconnect notice");
                host.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "MessageBoxForm").DialogResult = DialogResult.OK);
                // After connecting, the model's command must be exactly the new line, with nothing
                // from the line typed while disconnected put in front of it.
                host.ConnectTo(device.PortPath);
                type("ctrl buzz\r");
                BatManageSystem bms = host.Field<BatManageSystem>("m_bms");
                host.WaitUntil(() => bms.strCommand == "ctrl buzz", 10, "the line entered while disconnected went with the command");
            }
        }

        [Fact]
        public void MainWindowIndicators_ShowEachScansValuesAndStates()
        {
            OnDevice(1, host =>
            {
                Main_Window main = host.Field<Main_Window>("m_MainWindow");
                // Joins, with a bar, the texts of all gradient labels in one of the main window's
                // panels.
                Func<string, string> texts = panel => host.Ui(() => string.Join("|", MainFrameHost.All(F<Control>(main, panel)).OfType<LabelGradient.LabelGradient>().Select(l => l.Text)));
                host.Click("tlsBn_StartScan_Click");
                // These are the general values shown while charging. The text in the failure
                // message is read before the wait starts.
                host.WaitUntil(() => texts("tlp_GeneralInfoPanel") == "49.605|2|25|Charge|85%", 30, "basic values: " + texts("tlp_GeneralInfoPanel"));
                Assert.Equal("3314|3300|25.3|25|12", texts("tlp_AppendixInfo"));
                Assert.Equal("Charging", texts("tlp_AlmProtPanel"));

                Login(host, "user", "bv-user");
                CtrlSet_Window w = host.Field<CtrlSet_Window>("m_CtrlSetWindow");
                // Turning switch 0 off changes the general panel's second value from 2 to 0 and
                // its state from Charge to Idle, and the lamp panel also turns to Idle.
                Set(host, w, 0, false);
                WaitStatus(host, w, "Parameter setting is successful.");
                host.WaitUntil(() => texts("tlp_GeneralInfoPanel") == "49.605|0|25|Idle|85%", 30, "basic values: " + texts("tlp_GeneralInfoPanel"));
                host.WaitUntil(() => texts("tlp_AlmProtPanel") == "Idle", 10, "lamps: " + texts("tlp_AlmProtPanel"));
            });
        }

        /// <summary>A Set pressed while the worker's queue is full shows the busy box, in both windows.</summary>
        [Fact]
        public void SetWithAFullQueue_ShowsTheBusyBox()
        {
            OnDevice(1, host =>
            {
                Login(host, "user", "bv-user");
                // The worker's message list is held directly, so the test can fill it and watch it
                // drain.
                List<RalnovexMessage> queue = host.Field<MsgBackgroundWorker>("m_bkgWorker").MsgList;
                foreach (Form w in new Form[] { host.Field<ParameterSet_Window1>("m_ParameterSetWindow"), host.Field<CtrlSet_Window>("m_CtrlSetWindow") })
                {
                    host.WaitUntil(() => w.IsHandleCreated, 10, "the window was not shown");
                    // The queue filling and the Set click run in one posted call on the UI thread.
                    // It is posted because the busy box that follows is modal.
                    host.Frame.BeginInvoke(new Action(() =>
                    {
                        for (int i = 0; i < 10; i++) queue.Add(new RalnovexMessage(MsgFlag.None, null, "", null, null, null));
                        // The control window's value cell takes a bool, and the parameter window's
                        // takes a string.
                        Grid(w).Rows[1].Cells[SetValCol].Value = w is CtrlSet_Window ? (object)false : "3600";
                        typeof(DataGridView).GetMethod("OnCellContentClick", Any).Invoke(Grid(w), new object[] { new DataGridViewCellEventArgs(SetBtnCol, 1) });
                    }));
                    host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "MessageBoxForm"), 10, "no busy box");
                    Form box = host.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.Visible && f.GetType().Name == "MessageBoxForm"));
                    // The box's first button is clicked on the box's own thread, again through
                    // BeginInvoke.
                    box.BeginInvoke(new Action(() => MainFrameHost.All(box).OfType<Button>().First().PerformClick()));
                    // The box must be closed and the queue empty before the next window is tried.
                    host.WaitUntil(() => !box.Visible && queue.Count == 0, 10, "busy box still open or queue not drained");
                }
            });
        }

        /// <summary>Items and groups whose configuration leaves out the optional attributes, and a set-all that fails on every unit.</summary>
        [Fact]
        public void ModelWithoutOptionalAttributes_AndAFailedSetAll()
        {
            // Items without names or notes copy; the names of an item that has them show and copy.
            Dictionary<string, string> attrs = new Dictionary<string, string> { { "ID", "POV" }, { "Regex", "x" }, { "CmdHeader", "config" }, { "CmdBody", "pov" } };
            // Without PossibleItemName or PossibleItemNote, the copy gives the string "null". With
            // names given, ItemName is the part before the comma.
            Assert.Equal("null", new BMUParamterItem(attrs).Copy().PossibleItemName);
            Assert.Equal("null", new BMUControlItem(attrs).Copy().PossibleItemNote);
            attrs.Add("PossibleItemName", "Module OV,电池组过压");
            Assert.Equal("Module OV", new BMUParamterItem(attrs).Copy().ItemName);

            // Groups without a Command attribute have no refresh command.
            Assert.Equal("", new BMUParamItemCollection(new Dictionary<string, string>()).GetCommand(1, SetCommandType.Refresh));
            Assert.Equal("", new BMUContorlItemCollection(new Dictionary<string, string>()).GetCommand(1, SetCommandType.Refresh));

            // A set-all that no online unit passes is reported as failed.
            BatManageSystem bms = new BatManageSystem { MaxUnit = 2 };
            // Both units are marked online. The expected note names units 1 and 2 as failed after
            // the group set.
            foreach (BatManageUnit bmu in bms.Bmus) bmu.IsOnline = true;
            using (ParameterSet_Window1 w = new ParameterSet_Window1())
            {
                // The model is injected into the window's private field, so GetSetNote reads these
                // two units.
                typeof(ParameterSet_Window1).GetField("m_bms", Any).SetValue(w, bms);
                Assert.Equal("Module: 1 2 set failed.", typeof(ParameterSet_Window1).GetMethod("GetSetNote", Any).Invoke(w, new object[] { ParamSetStep.AfterGroupSet }));
            }
        }

        /// <summary>Slips mended on these paths, each checked where it shows most plainly.</summary>
        [Fact]
        public void MendedSlips_CheckTypeItemCopiesAndExtendCmdIndicator()
        {
            // An item with a CheckType keeps its command body, and its ON/OFF check reads on/off.
            BMUParamterItem item = new BMUParamterItem(new Dictionary<string, string> {
                { "ID", "POV" }, { "Regex", "x" }, { "HasLimit", "false" }, { "CheckType", "ONOFF" },
                { "IsCombineCmd", "true" }, { "CmdHeader", "prot" }, { "CmdBody", "pov" },
                { "PossibleItemName", "a,b" }, { "PossibleItemNote", "a,b" } });
            // The value "on" passes the ON/OFF pattern. The command is the header, the unit number
            // 2, the body and the value.
            item.SetSetVaule("on");
            Assert.True(item.CheckPattern());
            Assert.Equal("prot 2 pov on", item.GetSetCmdString(2));

            // The per-unit copies keep the category.
            BMUParamItemCollection pc = new BMUParamItemCollection();
            // Copy must keep Category for both collection types. The control collection's category
            // can only be set through its private field.
            pc.InitialBmuParamCollection("ModuleParam", "", new List<Dictionary<string, string>>());
            Assert.Equal("ModuleParam", pc.Copy().Category);
            BMUContorlItemCollection cc = new BMUContorlItemCollection();
            typeof(BMUContorlItemCollection).GetField("_category", Any).SetValue(cc, "Ctrl");
            Assert.Equal("Ctrl", cc.Copy().Category);

            // An extendcmd indicator does not stop the later ones from taking the parallel source.
            string xml = Path.GetTempFileName();
            // The XML holds one extendcmd item followed by a getpwr item with DSMode bothsp.
            File.WriteAllText(xml, "<Indicator><MainWinGeneral>"
                + "<Item DataSource='extendcmd' CommandCategory='Stat' Key='CYCLE' PossibleLabelText='c,c' />"
                + "<Item DataSource='getpwr' DSMode='bothsp' Key='VOLT' PossibleLabelText='v,v' />"
                + "</MainWinGeneral><MainWinAppen/><MainWinSysStat/></Indicator>");
            using (Main_Window main = new Main_Window())
            {
                main.InitialIndicators(xml, false, true);
                List<MainWinShowInfo> general = F<List<MainWinShowInfo>>(main, "m_listGeneralIndtrs");
                // After the sources are set, the second item must take DataSource.pwrs even though
                // an extendcmd item comes before it.
                typeof(Main_Window).GetMethod("SetIndicatorsDataSource", Any).Invoke(main, new object[] { true, true, general });
                Assert.Equal(DataSource.pwrs, general[1].DataSource);
            }
        }
    }
}
