/*
 * Drives MainFrame's dialogs end to end through MainFrameHost. Each test clicks a menu or toolbar
 * handler by name, waits for the dialog form, fills its controls on the UI thread through host.Ui,
 * and presses buttons with BeginInvoke so that a modal box opened by the click cannot block the
 * test thread. Most results are checked twice: in the dialog's own label, list or text box, and in
 * the device's answer to a Console message sent by Ask. OnDevice wraps most tests in a connect and
 * disconnect on a fresh DeviceLink. The interrupted-update test runs two MainFrameHost lifetimes
 * itself and resets static UpdateInfo, PwrCellInfo and DataLogInfo state between them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BatteryView.ChildWindow;
using BatteryView.Dialogs.BarCodeDialog;
using BatteryView.Dialogs.CoulDialog;
using BatteryView.Dialogs.CoulMosFailDialog;
using BatteryView.Dialogs.CtrlPane;
using BatteryView.Utilities;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// Each dialog's job, opened where MainFrame or the worker opens it, answered as a user would,
    /// on the device stand-in.
    /// </summary>
    public class DialogJobsTests
    {
        /// <summary>The control called name on form f.</summary>
        static T C<T>(Control f, string name) where T : Control
        {
            // Searches every descendant returned by MainFrameHost.All, first by type and then by
            // Name; First throws when nothing matches, so a renamed control fails the test at the
            // lookup.
            return MainFrameHost.All(f).OfType<T>().First(c => c.Name == name);
        }

        /// <summary>Clicks a button of a dialog without waiting (it may open another modal box). The button takes
        /// the focus first, as under a mouse click, so a text box's caret is gone before the dialog closes.</summary>
        static void Press(Form f, string button)
        {
            // BeginInvoke queues the click on the form's UI thread and returns before the click
            // runs, so callers must afterwards wait on a visible result rather than assume it
            // happened.
            f.BeginInvoke(new Action(() => { Button b = C<Button>(f, button); b.Focus(); b.PerformClick(); }));
        }

        static string Read(Control c)
        {
            // ListBox items are joined with newlines so that Contains can find text on any line;
            // every other control gives its Text.
            return c is ListBox ? string.Join("\n", ((ListBox)c).Items.Cast<object>()) : c.Text;
        }

        static void WaitText(MainFrameHost host, Control c, string text, int seconds = 60)
        {
            // Polls Read until text appears as a substring of the control's content, for up to 60
            // seconds by default.
            host.WaitUntil(() => Read(c).Contains(text), seconds, "no '" + text + "' in " + c.Name);
        }

        /// <summary>Asks the stand-in through the worker's console task and returns its answer.</summary>
        static string Ask(MainFrameHost host, string command)
        {
            // The command is also stored in strCommand on the bms before the Console message is
            // sent. The message's callback stores the answer string and sets the event, so the
            // test thread blocks for at most 30 seconds.
            BatManageSystem bms = host.Field<BatManageSystem>("m_bms");
            string answer = null;
            ManualResetEvent done = new ManualResetEvent(false);
            bms.strCommand = command;
            host.Field<MsgBackgroundWorker>("m_bkgWorker").SendMessage(new RalnovexMessage(MsgFlag.Console, bms, command, null, (m, s) => { answer = s; done.Set(); }, null), false);
            Assert.True(done.WaitOne(30000), command + " got no answer");
            return answer;
        }

        /// <summary>Runs job on MainFrame connected to a fresh device stand-in, and disconnects after it
        /// (a frame left connected may keep its UI thread alive into the next test).</summary>
        static void OnDevice(Action<MainFrameHost, DeviceLink> job)
        {
            // The host is the inner using, so it is disposed before the device whose port it was
            // connected to.
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath);
                job(host, device);
                // Reached only when job returns normally; a failing assertion skips the disconnect
                // and goes straight to disposal.
                host.Click("tlsBn_Disconnect_Click");
                host.WaitUntil(() => host.Step == "Disconnected", 30, "not disconnected");
            }
        }

        static LoginDialog LogIn(MainFrameHost host, string user, string password)
        {
            // The same menu handler logs in and logs out, as the admin test shows. LogIn returns
            // without waiting for the outcome, and each caller waits for either the failure box or
            // the unlocked windows.
            host.Click("tlsmi_AdmLogin_Click");
            LoginDialog login = host.WaitForm<LoginDialog>();
            host.Ui(() => { C<TextBox>(login, "txt_User").Text = user; C<TextBox>(login, "txt_Password").Text = password; });
            Press(login, "btn_OK");
            return login;
        }

        /// <summary>Waits until exactly these admin windows have their menu entry available and are shown.</summary>
        static void WaitUnlocked(MainFrameHost host, string windows)
        {
            // Builds a comma-joined list, in the fixed order ParameterSet, CtrlSet, ConsoleInput,
            // of the windows whose menu item is Available and whose DockContent is not hidden,
            // then compares it exactly. The ConsoleInput window's menu item is named
            // tlsmi_ConsoleInterWnd, hence the mapping. For example, a user login gives
            // "ParameterSet,CtrlSet", and an empty string means that no window is unlocked.
            host.WaitUntil(() => windows == string.Join(",", new[] { "ParameterSet", "CtrlSet", "ConsoleInput" }.Where(n =>
                host.Field<ToolStripMenuItem>("tlsmi_" + (n == "ConsoleInput" ? "ConsoleInter" : n) + "Wnd").Available
                && !host.Field<DockContent>("m_" + n + "Window").IsHidden)), 10, "unlocked windows are not " + windows);
        }

        [Fact]
        public void Login_AWrongPasswordLeavesTheWindowsLocked_TheUserPasswordUnlocksParameterAndControl()
        {
            using (MainFrameHost host = new MainFrameHost())
            {
                LoginDialog login = LogIn(host, "user", "wrong");
                // The box is found by its type name, since the test does not reference the type
                // itself.
                host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "MessageBoxForm"), 10, "no login failure message");
                Form box = host.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "MessageBoxForm"));
                // Clicks the box's first button on the box's own thread to dismiss it; cancelling
                // the login dialog before that would leave the box open.
                box.BeginInvoke(new Action(() => MainFrameHost.All(box).OfType<Button>().First().PerformClick()));
                Press(login, "btn_Cancel");
                host.WaitUntil(() => !login.Visible, 10, "login dialog still open");
                WaitUnlocked(host, "");

                LogIn(host, "user", "bv-user");
                // The user password unlocks two of the three windows; the console stays locked.
                WaitUnlocked(host, "ParameterSet,CtrlSet");
            }
        }

        [Fact]
        public void AdminLoginUnlocksTheConsole_LogoutLocksEveryWindowAgain()
        {
            using (MainFrameHost host = new MainFrameHost())
            {
                LoginDialog login = LogIn(host, "admin", "bv-admin");
                WaitUnlocked(host, "ParameterSet,CtrlSet,ConsoleInput");
                // While an admin is logged in, the login menu entry shows the dialog's Quituser1
                // text.
                Assert.Equal(login.Quituser1, host.Ui(() => host.Field<ToolStripMenuItem>("tlsmi_AdmLogin").Text));

                // A second click of the same handler logs out.
                host.Click("tlsmi_AdmLogin_Click");
                WaitUnlocked(host, "");
                Assert.Equal(login.Login, host.Ui(() => host.Field<ToolStripMenuItem>("tlsmi_AdmLogin").Text));
            }
        }

        [Fact]
        public void About_ShowsTheVersionFromTheMainFramesTitle()
        {
            using (MainFrameHost host = new MainFrameHost())
            {
                host.Click("tlsmi_About_Click");
                AboutDialog about = host.WaitForm<AboutDialog>();
                // Takes the last space-separated word of the frame's title as the version; the
                // About label must end with a space followed by that word.
                string version = host.Ui(() => host.Frame.Text).Split(' ').Last();
                Assert.EndsWith(" " + version, host.Ui(() => Read(C<Label>(about, "lbl_Version"))));
            }
        }

        [Fact]
        public void Options_ANewLogFolderAndIntervalApplyToTheRunningScan()
        {
            // A fresh folder per run ensures that no older xlsx file can satisfy the wait.
            string folder = Path.Combine(Path.GetTempPath(), "bvlog" + Guid.NewGuid().ToString("N"));
            OnDevice((host, device) =>
            {
                // The scan is started before the options change, so the new folder and interval
                // must be picked up by a scan that is already running.
                host.Click("tlsBn_StartScan_Click");
                host.Click("tlsBn_OptionSet_Click");
                Options_Window options = host.WaitForm<Options_Window>();
                host.Ui(() => { C<TextBox>(options, "txt_LogPath").Text = folder; C<NumericUpDown>(options, "nud_Interval").Value = 500; });
                Press(options, "btn_OK");
                host.WaitUntil(() => Directory.Exists(folder) && Directory.GetFiles(folder, "*.xlsx").Length > 0, 30, "no scan log in " + folder);
                // DataLogInfo.Interval is static, so the option's value is read directly from it.
                Assert.Equal(500, DataLogInfo.Interval);
            });
        }

        [Fact]
        public void BaudRate_TheChosenRateReachesTheDeviceAndThePassIsShown()
        {
            OnDevice((host, device) =>
            {
                host.Click("tlsmi_Rateset_Click");
                ConfigCommRate_Window rate = host.WaitForm<ConfigCommRate_Window>();
                host.Ui(() => C<ComboBox>(rate, "cmb_Rate").SelectedItem = "19200");
                Press(rate, "btn_Set");
                // The status label shows the RS485setPass text followed directly by the rate.
                WaitText(host, C<Label>(rate, "lbl_Status"), MultiLanguages.GetItemName("RS485setPass") + "19200", 30);
                Assert.True(host.Field<BatManageSystem>("m_bms").Rs485SetPass);
                // Confirms the rate through the device's own rs485 answer, not just through the
                // dialog.
                Assert.Contains("19200", Ask(host, "rs485"));
            });
        }

        [Fact]
        public void CoulombSet_WritesTheDevicesTotalCoulombAndShowsItReadBack()
        {
            OnDevice((host, device) =>
            {
                host.Click("tlsmi_wcmfc_Window_Click");
                CoulMosFailDialog dialog = host.WaitForm<CoulMosFailDialog>();
                host.Ui(() => C<TextBox>(dialog, "txt_Coul").Text = "75");
                Press(dialog, "btn_WriteCoul");
                // The result box shows the coulomb read back after the success text, on the next
                // line.
                WaitText(host, C<TextBox>(dialog, "txt_Result"), MultiLanguages.GetItemName("log_successreadcoul") + ":\r\n75", 30);
                // The device's total coulomb holds 75000 for the 75 typed, the same thousandfold
                // seen with 80 and 80000 in the erased-EEPROM update test.
                Assert.Contains("75000", Ask(host, "totalcoul"));
                // Closed on the UI thread before OnDevice disconnects.
                host.Ui(() => dialog.Close());
            });
        }

        [Fact]
        public void MosFailTest_CheckedCellsSwitchTheDevicesMosTestOn()
        {
            OnDevice((host, device) =>
            {
                host.Click("tlsmi_wcmfc_Window_Click");
                CoulMosFailDialog dialog = host.WaitForm<CoulMosFailDialog>();
                // Presses with whatever cells the dialog has checked by default.
                Press(dialog, "btn_MosFail");
                WaitText(host, C<TextBox>(dialog, "txt_Result"), MultiLanguages.GetItemName("log_ctrlmosonok"), 30);
                Assert.Contains(MultiLanguages.GetItemName("mosfail_condfit"), host.Ui(() => Read(C<TextBox>(dialog, "txt_Result"))));
                Assert.Contains("ON", Ask(host, "ctrl mostest"));
                host.Ui(() => dialog.Close());
            });
        }

        [Fact]
        public void ControlPane_RunsATestItemOnTheDeviceAndShowsEachSubItemsResult()
        {
            OnDevice((host, device) =>
            {
                host.Click("tlsmi_CtrlPane_Click");
                ControlDialog pane = host.WaitForm<ControlDialog>();
                ListView items = C<ListView>(pane, "lv_TestItems");
                // Selects the second test item; its fourth column holds the result and stays empty
                // until the item runs.
                host.Ui(() => items.Items[1].Selected = true);
                Press(pane, "btn_Start");
                host.WaitUntil(() => items.Items[1].SubItems[3].Text != "", 60, "no item result");
                Assert.Equal(MultiLanguages.GetItemName("pass"), host.Ui(() => items.Items[1].SubItems[3].Text));
                string subResults = host.Ui(() => Read(C<ListBox>(pane, "lst_SubResult")));
                // Each sub-item line in lst_SubResult reads the command, a colon and the localized
                // pass text.
                Assert.Contains("ctrl dfet off: " + MultiLanguages.GetItemName("pass"), subResults);
                Assert.Contains("ctrl dfet on: " + MultiLanguages.GetItemName("pass"), subResults);
                // The item's result shows before the run ends; closing a busy pane only answers "busy".
                host.WaitUntil(() => C<Button>(pane, "btn_Start").Enabled, 30, "the test item did not end");
                host.Ui(() => pane.Close());
            });
        }
        /// <summary>A small .bin that the update takes for the stand-in's board.</summary>
        static string Bin(int size = 1200)
        {
            // The file is zero-filled except for the ASCII tag "RB48100-V1" copied at offset 0x418
            // (1048). CopyTo throws if size is below 1058 bytes.
            string bin = Path.Combine(Path.GetTempPath(), "bv" + Guid.NewGuid().ToString("N") + ".bin");
            byte[] content = new byte[size];
            System.Text.Encoding.ASCII.GetBytes("RB48100-V1").CopyTo(content, 0x418);
            File.WriteAllBytes(bin, content);
            return bin;
        }

        /// <summary>Opens the update window from the menu and starts the update with bin.</summary>
        static Update_Window StartUpdate(MainFrameHost host, string bin)
        {
            host.Click("tlsmi_Update_Click");
            Update_Window update = host.WaitForm<Update_Window>();
            // The path is typed into the box before Update is pressed.
            host.Ui(() => C<TextBox>(update, "txt_BinPath").Text = bin);
            Press(update, "btn_Update");
            return update;
        }

        static void WaitUpdateComplete(MainFrameHost host, Update_Window update)
        {
            // Waits for both the completion text and a re-enabled Update button, because the text
            // can appear before the update has ended.
            WaitText(host, C<Label>(update, "lbl_Step"), MultiLanguages.GetItemName("log_updatecomplete"), 120);
            host.WaitUntil(() => C<Button>(update, "btn_Update").Enabled, 30, "update not completed");
        }

        /// <summary>Disconnects and answers a new connect dialog with the device's path, without waiting.</summary>
        static void Reconnect(MainFrameHost host, DeviceLink device)
        {
            host.Click("tlsBn_Disconnect_Click");
            host.WaitUntil(() => host.Step == "Disconnected", 30, "not disconnected");
            // BeginConnect does not wait, so the test can answer a dialog that the connect opens,
            // such as the barcode or coulomb box.
            host.BeginConnect(device.PortPath);
        }

        /// <summary>Types text into the barcode dialog the worker opened and presses OK.</summary>
        static void EnterBarcode(MainFrameHost host, string text)
        {
            // The barcode dialog is opened by the worker, so it is filled through its own Invoke
            // and given up to 60 seconds to appear.
            BarCodeDlg barcode = host.WaitForm<BarCodeDlg>(60);
            barcode.Invoke(new Action(() => C<TextBox>(barcode, "txt_SerialNumber").Text = text));
            Press(barcode, "btn_OK");
        }

        [Fact]
        public void FirmwareUpdate_ASmallBinSendsEveryFrameAndEndsInTheFinishStep()
        {
            string bin = Bin();
            OnDevice((host, device) =>
            {
                Update_Window update = StartUpdate(host, bin);
                WaitUpdateComplete(host, update);
                Assert.Contains(MultiLanguages.GetItemName("log_binfinished"), host.Ui(() => Read(C<ListBox>(update, "lst_Log"))));
                // After a complete update the progress bar stands at 100.
                Assert.Equal(100, host.Ui(() => C<ProgressBar>(update, "progressBar1").Value));
                // The device's eepe answer reports "erased" once the update has finished.
                Assert.Contains("erased", Ask(host, "eepe"));
                host.Ui(() => update.Close());
            });
        }

        [Fact]
        public void FirmwareUpdate_BrokenOffByClosingTheProgram_TheNextConnectRetriesItToTheFinishStep()
        {
            // A 6000-byte file makes the transfer long enough to be broken off partway through.
            string bin = Bin(6000);
            using (DeviceLink device = new DeviceLink(1, 15))
            {
                using (MainFrameHost host = new MainFrameHost())
                {
                    host.ConnectTo(device.PortPath);
                    Update_Window update = StartUpdate(host, bin);
                    // The port is closed only after the update's start step is shown, so the break
                    // falls inside the transfer.
                    WaitText(host, C<Label>(update, "lbl_Step"), MultiLanguages.GetItemName("log_updatestart"), 60);
                    // The program lets go of the port mid-transfer, as it does when it closes; its port error
                    // boxes are answered and the update window closed, so the frame can close.
                    host.Ui(() => host.Field<MsgBackgroundWorker>("m_bkgWorker").ClosePort());
                    host.WaitUntil(() =>
                    {
                        // Every visible message box is dismissed on each poll, since closing the
                        // port may raise more than one. ToList takes a snapshot because OpenForms
                        // changes as the boxes close.
                        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                            box.BeginInvoke(new Action(() => MainFrameHost.All(box).OfType<Button>().First().PerformClick()));
                        return Read(C<ListBox>(update, "lst_Log")).Contains(MultiLanguages.GetItemName("log_updatefail"));
                    }, 30, "the update did not fail");
                    Press(update, "btn_Close");
                    host.WaitUntil(() => !update.Visible, 10, "update window still open");
                }
                // The program starts anew: nothing of the update config, of the chosen file or of the
                // initialization is left; its scan logs go to a folder of their own.
                UpdateInfo.DevBoardBinInfoList.Clear();
                UpdateInfo.UpdateBinPath = null;
                PwrCellInfo.IsInitialized = false;
                string folder = Path.Combine(Path.GetTempPath(), "bvscan" + Guid.NewGuid().ToString("N"));
                // The old DefaultDir is kept so the finally block can restore it.
                string defaultDir = DataLogInfo.DefaultDir;
                DataLogInfo.DefaultDir = folder;
                string debug;
                using (MainFrameHost host = new MainFrameHost())
                {
                    try
                    {
                        // On this connect the program opens the update window by itself, with its
                        // button relabelled for a retry and the connect state set to
                        // LastUpdataError.
                        host.BeginConnect(device.PortPath);
                        Update_Window retry = host.WaitForm<Update_Window>(60);
                        Assert.Equal(MultiLanguages.GetItemName("update_retry"), host.Ui(() => C<Button>(retry, "btn_Update").Text));
                        Assert.Equal(ConnectState.LastUpdataError, host.Field<BatManageSystem>("m_bms").ConnectState);
                        // The path is typed again because UpdateBinPath was cleared above.
                        host.Ui(() => C<TextBox>(retry, "txt_BinPath").Text = bin);
                        Press(retry, "btn_Update");
                        WaitUpdateComplete(host, retry);
                        Assert.Contains(MultiLanguages.GetItemName("log_binfinished"), host.Ui(() => Read(C<ListBox>(retry, "lst_Log"))));
                        // The finish step's shift queues the Initialize a new program needs; then scanning logs.
                        host.WaitUntil(() => host.Step == "Initialized", 60, "not initialized after the update");
                        host.Ui(() => retry.Close());
                        // ScanThenDisconnect returns the debug text, which is checked only after
                        // the host has been disposed.
                        debug = ScanLogTests.ScanThenDisconnect(host);
                    }
                    finally
                    {
                        // Runs even when an assertion fails, so later tests neither start in retry
                        // mode nor log into the temporary folder.
                        UpdateInfo.IsRetry = false;
                        DataLogInfo.DefaultDir = defaultDir;
                    }
                }
                Assert.DoesNotContain("write failed", debug);
                // Opens the newest log by file-name order. LastRowNum is zero-based, so a value of
                // 2 or more means the sheet has at least three rows.
                using (FileStream fs = File.OpenRead(Directory.GetFiles(folder, "*.xlsx").OrderBy(f => f).Last()))
                {
                    Assert.True(new NPOI.XSSF.UserModel.XSSFWorkbook(fs).GetSheet("Module Scan data").LastRowNum >= 2, "too few scan rows");
                }
            }
        }

        [Fact]
        public void FirmwareUpdate_AfterTheEepromWasErasedAsksForTheTotalCoulombAndWritesIt()
        {
            string bin = Bin();
            OnDevice((host, device) =>
            {
                // Erasing the EEPROM and then writing a barcode leaves only the coulomb missing.
                // The reconnect makes the program read the device anew.
                Ask(host, "eepe 0");
                Ask(host, "tbar SN0042");
                Reconnect(host, device);
                host.WaitUntil(() => host.Step == "Initialized", 60, "not initialized");
                Update_Window update = StartUpdate(host, bin);
                // The update asks for the coulomb partway through, so the box may take up to 120
                // seconds to appear.
                CoulDlg coul = host.WaitForm<CoulDlg>(120);
                // The value is typed as the NumericUpDown's Text on the box's own thread.
                coul.Invoke(new Action(() => C<NumericUpDown>(coul, "nud_Coul").Text = "80"));
                Press(coul, "btn_OK");
                WaitUpdateComplete(host, update);
                Assert.Contains(MultiLanguages.GetItemName("log_writecoul"), host.Ui(() => Read(C<ListBox>(update, "lst_Log"))));
                Assert.Contains("80000", Ask(host, "totalcoul"));
                host.Ui(() => update.Close());
            });
        }

        [Fact]
        public void SetBarCode_OnALostDevice_CompletesAsFailedAndTheWorkerGoesOn()
        {
            // Uses WorkerSession directly, with no MainFrame.
            using (DeviceLink device = new DeviceLink(1, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath);
                // The device is stopped before SetBarCode runs, so the command gets no answer.
                device.Stop();
                PwrCellInfo.BarCodeSetCmd = "tbar SN0042";
                session.Run(MsgFlag.SetBarCode);
                Assert.False(PwrCellInfo.BarCodeSetResult);
                // IsBusy still being true shows that the worker's loop did not end with the failed
                // command.
                Assert.True(session.Worker.IsBusy);
            }
        }

        [Fact]
        public void Connect_ADeviceWithoutBarcodeAsksForOneAndWritesIt()
        {
            OnDevice((host, device) =>
            {
                // After the EEPROM erase the device has no barcode, so the reconnect opens the
                // barcode dialog.
                Ask(host, "eepe 0");
                Reconnect(host, device);
                EnterBarcode(host, "SN0042");
                host.WaitUntil(() => host.Step == "Initialized", 60, "not initialized");
                // The device's info answer must now carry the entered barcode.
                Assert.Contains("SN0042", Ask(host, "info"));
            });
        }

        [Fact]
        public void Connect_ABarcodeLongerThanTheDevicesFieldShowsTheRetryBox_AShorterOneOnRetryIsWritten()
        {
            OnDevice((host, device) =>
            {
                Ask(host, "eepe 0");
                Reconnect(host, device);
                // "SN" followed by 40 sevens makes 42 characters, which the device refuses, and
                // the retry box opens.
                EnterBarcode(host, "SN" + new string('7', 40));
                // Retry reopens the barcode dialog, which the next EnterBarcode answers.
                Press(host.WaitForm<BarCodeMessageBox>(30), "btn_Retry");
                EnterBarcode(host, "SN0042");
                host.WaitUntil(() => host.Step == "Initialized", 60, "not initialized");
                Assert.Contains("SN0042", Ask(host, "info"));
            });
        }
    }
}
