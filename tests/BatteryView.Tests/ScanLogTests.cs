/*
 * Checks the xlsx scan log the program writes while MainFrame scans a DeviceLink. Scan points
 * DataLogInfo.DefaultDir at a fresh temp folder, connects, scans for a fixed time, disconnects,
 * and opens the workbook once the host is disposed. The tests read the single-unit sheet for
 * column alignment and maximum cell voltage, and the per-unit sheets in parallel mode for their
 * row counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BatteryView.ChildWindow;
using BatteryView.Utilities;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// The scan log as the program writes it while it scans the device stand-in from MainFrame.
    /// </summary>
    public class ScanLogTests
    {
        /// <summary>Starts scanning on a connected frame, scans until the log has several rows, disconnects
        /// (which closes the log) and returns the Debug Output text.</summary>
        internal static string ScanThenDisconnect(MainFrameHost host)
        {
            host.Click("tlsBn_StartScan_Click");
            // The scan runs for a fixed eight seconds rather than waiting on a condition, so the
            // row count varies; the tests ask only for at least two rows.
            System.Threading.Thread.Sleep(8000);
            host.Click("tlsBn_Disconnect_Click");
            host.WaitUntil(() => host.Step == "Disconnected", 30, "not disconnected");
            // Returns the text of the first TextBox in the Debug Output window, read on the UI
            // thread.
            return host.Ui(() => MainFrameHost.All(host.Field<DebugOut_Window>("m_debugoutWindow")).OfType<TextBox>().First().Text);
        }

        /// <summary>Connects, scans until the log has several rows, disconnects (which closes the
        /// log) and returns the workbook and the Debug Output text.</summary>
        static IWorkbook Scan(DeviceLink device, bool parallel, int units, out string debugText)
        {
            // DefaultDir is static, and the assembly runs tests one at a time. The finally block
            // restores it even when a step throws.
            string folder = Path.Combine(Path.GetTempPath(), "bvscan" + Guid.NewGuid().ToString("N"));
            string defaultDir = DataLogInfo.DefaultDir;
            DataLogInfo.DefaultDir = folder;
            try
            {
                using (MainFrameHost host = new MainFrameHost())
                {
                    host.ConnectTo(device.PortPath, parallel, units);
                    debugText = ScanThenDisconnect(host);
                }
                // The workbook is opened only after the host is disposed, and Dispose waits for
                // the log's save thread. If the folder holds several xlsx files, the first by name
                // is read.
                using (FileStream fs = File.OpenRead(Directory.GetFiles(folder, "*.xlsx").OrderBy(f => f).First()))
                {
                    return new XSSFWorkbook(fs);
                }
            }
            finally
            {
                DataLogInfo.DefaultDir = defaultDir;
            }
        }

        [Fact]
        public void Series_EachValueStandsUnderItsHeader_MaxCellVoltIsTheHighestCell()
        {
            string debug;
            ISheet sheet;
            using (DeviceLink device = new DeviceLink(1, 15))
            {
                sheet = Scan(device, false, 1, out debug).GetSheet("Module Scan data");
            }
            IRow header = sheet.GetRow(0);
            // Columns are found by header text, so the checks do not depend on column order.
            int maxCol = header.Cells.First(c => c.StringCellValue == "Max cell volt(mV)").ColumnIndex;
            int cellsCol = header.Cells.First(c => c.StringCellValue == "Cells").ColumnIndex;
            Assert.True(sheet.LastRowNum >= 2, "too few scan rows");
            for (int r = 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                // Every data row must be as wide as the header, so no value is shifted off its
                // column.
                Assert.Equal(header.LastCellNum, row.LastCellNum);
                // Cells holds integers in groups of three, and the middle one of each group is
                // taken. For "1 3314 0 2 3300 0" the matches give 3314 and 3300, so highest is
                // 3314. With no match at all, Max throws and the test fails.
                double highest = Regex.Matches(row.GetCell(cellsCol).StringCellValue, @"\d+\s+(-?\d+)\s+-?\d+")
                    .Cast<Match>().Max(m => double.Parse(m.Groups[1].Value));
                Assert.Equal(highest, row.GetCell(maxCol).NumericCellValue);
            }
        }

        [Fact]
        public void Parallel_AnAbsentUnitWritesNothing_EveryPresentUnitGainsARowPerScan()
        {
            string debug;
            IWorkbook book;
            using (DeviceLink device = new DeviceLink(3, 15))
            {
                book = Scan(device, true, 4, out debug);
            }
            // The Debug Output must not report a failed write for the unit that does not answer.
            Assert.DoesNotContain("write failed", debug);
            int[] rows = Enumerable.Range(1, 4).Select(i => book.GetSheetAt(i).LastRowNum).ToArray();
            Assert.True(rows[0] >= 2, "too few scan rows");
            // Three units answer but four are asked for. Sheets 1 to 3 must have equal row counts,
            // and sheet 4's LastRowNum must stay 0.
            Assert.Equal(new[] { rows[0], rows[0], rows[0], 0 }, rows);
        }
    }
}
