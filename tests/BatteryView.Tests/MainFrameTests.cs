/*
 * Runs MainFrame end to end through MainFrameHost. It connects to a DeviceLink from the toolbar,
 * starts a scan and checks the device list, the main window and the cells grid, then disconnects.
 * Each step waits on UI state rather than for a fixed time.
 */
using System.Linq;
using System.Windows.Forms;
using BatteryView.ChildWindow;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// The program as Program.Main starts it: MainFrame, driven through its own toolbar handlers
    /// against the device stand-in.
    /// </summary>
    public class MainFrameTests
    {
        [Fact]
        public void ConnectScanAndDisconnect_FromTheToolbar_ShowTheDevicesData()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (MainFrameHost host = new MainFrameHost())
            {
                host.ConnectTo(device.PortPath);
                // Reads, on the UI thread, the texts of the child nodes under the first root of
                // the device list's first tree; one of them must contain RB48100.
                Assert.Contains("RB48100", host.Ui(() => string.Join("|", MainFrameHost.All(host.Field<DeviceList_Window>("m_deviceListWindow")).OfType<TreeView>().First().Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text))));

                host.Click("tlsBn_StartScan_Click");
                host.WaitUntil(() => MainFrameHost.All(host.Field<Main_Window>("m_MainWindow")).OfType<LabelGradient.LabelGradient>().Any(l => l.Text == "49.605"), 30, "the main window shows no voltage");
                DataGridView cells = host.Ui(() => MainFrameHost.All(host.Field<Cells_Window>("m_cellsWindows")).OfType<DataGridView>().First());
                // The grid must have fifteen rows, and some cell of the last row must hold 3314.
                Assert.Equal(15, host.Ui(() => cells.Rows.Count));
                Assert.Contains("3314", host.Ui(() => string.Join("|", cells.Rows[14].Cells.Cast<DataGridViewCell>().Select(c => "" + c.Value))));

                host.Click("tlsBn_Disconnect_Click");
                // The disconnect counts as done only when the Connect button is enabled again and
                // the status step reads Disconnected.
                host.WaitUntil(() => host.Field<ToolStripButton>("tlsBn_Connect").Enabled && host.Step == "Disconnected", 30, "not disconnected");
            }
        }
    }
}
