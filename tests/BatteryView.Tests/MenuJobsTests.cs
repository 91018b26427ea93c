/*
 * Checks the rules behind MainFrame's menu entries, driving them through its own handlers over a
 * DeviceLink: window toggles, the language switch, and quitting during a scan. The toggle and
 * language tests connect in parallel mode with two units and log in as administrator, so the
 * admin-only windows are offered too. All state is read through MainFrameHost's reflection helpers
 * on the UI thread.
 */
using System.Linq;
using System.Windows.Forms;
using BatteryView.ChildWindow;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// The rules MainFrame's menu entries rest on, driven through its own handlers on the device
    /// stand-in: window toggles keep their check marks, the language entries relabel the open
    /// windows, and Quit or the close box disconnect before the window closes.
    /// </summary>
    public class MenuJobsTests
    {
        // Window menu item, its window (in parallel mode, which the toggle test connects in), its handler.
        private static readonly string[][] Toggles =
        {
            new[] { "tlsmi_DeviceListWnd", "m_deviceListWindow", "tlsmi_DeviceListWnd_Click" },
            new[] { "tlsmi_PwrsInfoWnd", "m_allPwrsStatusWindow", "tlsmi_PwrsInfoWnd_Click" },
            new[] { "tlsmi_cellsWnd", "m_cellsWindows", "tlsmi_cellsWnd_Click" },
            new[] { "tlsmi_ScanDataWnd", "m_ScanDataWindow", "tlsmi_ScanDataWnd_Click" },
            new[] { "tlsmi_HistoryDataWnd", "m_HistoryDataWindow", "tlsmi_HistoryDataWnd_Click" },
            new[] { "tlsmi_ParameterSetWnd", "m_ParameterSetWindow", "tlsmi_ParameterSetWnd_Click" },
            new[] { "tlsmi_CtrlSetWnd", "m_CtrlSetWindow", "tlsmi_CtrlSetWnd_Click" },
            new[] { "tlsmi_VolCurWnd", "m_VoltCurrWindow", "tlsmi_VolCurWnd_Click" },
            new[] { "tlsmi_totalVolCurWnd", "m_TotalVoltCurrWindow", "tlsmi_totalVolCurWnd_Click" },
            new[] { "tlsmi_ConsoleInterWnd", "m_ConsoleInputWindow", "tlsmi_ConsoleInterWnd_Click" },
            new[] { "tlsmi_DebugoutWnd", "m_debugoutWindow", "tlsmi_DebugoutWnd_Click" },
            new[] { "tlsmi_StringoutWnd", "m_stringOutputWindow", "tlsmi_ConsoleoutWnd_Click" },
        };

        /// <summary>
        /// Opens the login dialog and accepts it with Isuser1 set, typing no credentials. It then
        /// waits for the Debug Output menu item to become available, which shows the admin windows
        /// are offered.
        /// </summary>
        private static void LoginAdmin(MainFrameHost host)
        {
            host.Click("tlsmi_AdmLogin_Click");
            LoginDialog login = host.WaitForm<LoginDialog>();
            host.Ui(() => { login.Isuser1 = true; login.DialogResult = DialogResult.OK; });
            host.WaitUntil(() => host.Field<ToolStripMenuItem>("tlsmi_DebugoutWnd").Available, 10, "admin windows not offered");
        }

        [Fact]
        public void WindowToggles_KeepEveryCheckMarkEqualToItsWindow()
        {
            using (DeviceLink device = new DeviceLink(2, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath, true, 2);
                LoginAdmin(host);
                // Each window is toggled in two rounds, so it passes through both states whatever
                // state it started in.
                for (int round = 0; round < 2; round++)
                    foreach (string[] toggle in Toggles)
                    {
                        // Click posts the handler with BeginInvoke. The Ui call below is queued
                        // behind it on the same thread, so the handler has run before the check.
                        host.Click(toggle[2]);
                        // Every pair is compared, not only the one just clicked, so a handler that
                        // changes another window or check mark is caught. wrong is empty when all
                        // pairs agree.
                        string wrong = host.Ui(() => string.Join(", ", Toggles.Where(t => host.Field<ToolStripMenuItem>(t[0]).Checked != host.Field<DockContent>(t[1]).Visible).Select(t => t[0])));
                        Assert.True(wrong == "", "after " + toggle[2] + " the check mark differs from its window: " + wrong);
                    }
            }
        }

        [Fact]
        public void LanguageEntries_RelabelEveryOpenWindowAndBack()
        {
            using (DeviceLink device = new DeviceLink(2, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath, true, 2);
                LoginAdmin(host);
                // Lists each docked window's type name and title, then the frame status text and
                // the Quit item text. The type name keeps two windows with the same title apart.
                System.Func<string[]> titles = () => host.Ui(() => host.Field<DockPanel>("dockPanel1").Contents.Cast<DockContent>().Select(c => c.GetType().Name + "=" + c.Text)
                    .Concat(new[] { host.Field<ToolStripStatusLabel>("tls_FrameStatus").Text, host.Field<ToolStripMenuItem>("tlsmi_Quit").Text }).ToArray());
                string[] en = titles();
                host.Click("tlsmi_CHS_Click");
                string[] chs = titles();
                // No entry may survive the switch to Chinese: every window title, the status text
                // and the Quit text must all change.
                Assert.Equal(new string[0], en.Intersect(chs).ToArray());
                host.Click("tlsmi_EN_Click");
                // Switching back must give the same array, in the same order.
                Assert.Equal(en, titles());
            }
        }

        [Theory]
        [InlineData("tlsmi_Quit_Click")]
        [InlineData("close box")]
        public void QuitWhileScanning_DisconnectsThenCloses(string entry)
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath);
                host.Click("tlsBn_StartScan_Click");
                host.WaitUntil(() => host.Field<ToolStripButton>("tlsBn_PauseScan").Enabled, 30, "not scanning");
                // For the close box, Frame.Close is posted with BeginInvoke, so the test thread is
                // not blocked while the quit prompt is open.
                if (entry == "close box") host.Frame.BeginInvoke(new System.Action(host.Frame.Close));
                else host.Click(entry);
                host.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm" && f.Visible), 10, "no quit prompt");
                // Setting DialogResult on the modal prompt closes it with OK, which accepts the
                // quit.
                host.Ui(() => Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "MessageBoxForm").DialogResult = DialogResult.OK);
                // Polled here rather than with WaitUntil, because WaitUntil's Ui call invokes on
                // the frame and fails once the frame is disposed.
                System.DateTime until = System.DateTime.Now.AddSeconds(30);
                while (!host.Frame.IsDisposed && System.DateTime.Now < until) System.Threading.Thread.Sleep(200);
                Assert.True(host.Frame.IsDisposed, "the main window did not close");
                // The disconnect happened on the way out: both the status step and the model's
                // connect state show it after the frame is gone.
                Assert.Equal("Disconnected", host.Step);
                Assert.Equal(Ralnovex.Battery.ConnectState.ConsoleDisconnected, host.Field<Ralnovex.Battery.BatManageSystem>("m_bms").ConnectState);
            }
        }
    }
}
