using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BatteryView.Utilities;
using Ralnovex.Battery;
using Xunit;

namespace BatteryView.Tests
{
    /// <summary>
    /// The device link: PreInitialize, Connect, Initialize and a scan through the worker on the
    /// device stand-in fill the model with what the stand-in reports.
    /// </summary>
    [Collection("device")]
    public class DeviceLinkTests
    {
        [Fact]
        public void ConnectInitializeAndScan_FillTheCellsAndPwrFieldsFromTheDevice()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath);
                Assert.Equal(ConnectState.ConsoleConnected, session.Bms.ConnectState);
                // DevName is static, so it holds the name reported by the last device that
                // connected.
                Assert.Equal("RB48100", BatManageUnit.DevName);

                ManualResetEvent scanned = new ManualResetEvent(false);
                session.Worker.RaiseScanFinishEvent += (s, e) => scanned.Set();
                session.Bms.ScanEnable = true;
                session.Worker.SendMessage(session.Template.CreateMessage(MsgFlag.ScanModule, session.Bms, "scan"), false);
                // The wait is limited to 30 s; on failure the message carries the worker's debug
                // log.
                Assert.True(scanned.WaitOne(30000), "no scan finished\n" + session.DebugText);

                List<Dictionary<DataType, object>> cells = PwrCellInfo.ListDictCellScanDataFieldInfo;
                Assert.Equal(15, cells.Count);
                for (int i = 0; i < 15; i++)
                {
                    Assert.Equal(3300 + i, Convert.ToDouble(cells[i][DataType.VOLT]));
                }
                // The 15 cells sum to 15·3300 + (0+…+14) = 49500 + 105 = 49605 mV, which is
                // expected here in volts.
                Assert.Equal(49.605, PwrCellInfo.GetGetpwrFieldVal("VOLT"));
                // Unit 1 draws 2000 − 100·0 = 2000 mA. CFET is on by default, so this positive
                // current flows and the status is Charge. Its Soc is 85 − 0 = 85.
                Assert.Equal(2.0, PwrCellInfo.GetGetpwrFieldVal("CURR"));
                Assert.Equal("Charge", PwrCellInfo.GetGetpwrFieldVal("BASICSTATE"));
                Assert.Equal("85%", PwrCellInfo.GetGetpwrFieldVal("CAPA"));
                Assert.Equal(3314.0, Convert.ToDouble(PwrCellInfo.GetGetpwrFieldVal("HIGHVOLT")));
                // The highest cell, 3314 mV, is at index 14 and the lowest at index 0, so the
                // indices are expected 0-based.
                Assert.Equal("14", PwrCellInfo.GetGetpwrFieldVal("HIGHVOLTINDEX"));
                Assert.Equal("0", PwrCellInfo.GetGetpwrFieldVal("LOWVOLTINDEX"));
            }
        }

        [Fact]
        public void UnitsOutOfRangeOrWithoutCells_DoNotStopTheParallelScan()
        {
            using (DeviceLink device = new DeviceLink(3, 15))
            using (WorkerSession session = new WorkerSession())
            {
                // The device runs three units, but only two are chosen in parallel mode (MaxUnit
                // 2).
                session.Connect(device.PortPath, true, 2);

                // A pwr row at address 0 is left out; unit 2 is stored at unit 2.
                session.Bms.RegoutPwrsData("Power Volt   Curr   Tempr  Base.St  Coulomb\r\n0     49000  1000   25000  Charge    80%\r\n2     49750  1900   25000  Charge    84%\r\nCommand completed successfully\r\n");
                // The row at address 0 is dropped. Unit 2's 49750 mV lands in the second slot, and
                // the first slot stays 0.
                Assert.Equal(new[] { 0, 49.75 }, PwrCellInfo.PwrsVolt);

                // A getpwr answer without cell rows still gives the unit's own fields.
                session.Bms.CurrScaningBmu.RegoutGetpwrData("Voltage             : 9900\r\nCurrent             : 0\r\nTemperature         : 25000\r\nBasic Status        : Idle\r\nCoulomb             : 50%\r\nBattery  Volt   Tempr\r\nCommand completed successfully\r\n");
                // 9900 mV is expected as 9.9 V, and the empty cell table gives an empty cell list.
                Assert.Equal(9.9, PwrCellInfo.GetGetpwrFieldVal("VOLT"));
                Assert.Empty(PwrCellInfo.ListDictCellScanDataFieldInfo);

                // The device answers pwr with three units while two were chosen: the scan keeps the two.
                ManualResetEvent scanned = new ManualResetEvent(false);
                session.Worker.RaiseScanFinishEvent += (s, e) => scanned.Set();
                session.Bms.ScanEnable = true;
                session.Worker.SendMessage(session.Template.CreateMessage(MsgFlag.ScanModule, session.Bms, "scan"), false);
                Assert.True(scanned.WaitOne(30000), "no scan finished\n" + session.DebugText);
                // Unit 2's cells are 3310 + i mV, which sum to 49605 + 150 = 49755 mV. Unit 3's
                // row is not kept.
                Assert.Equal(new[] { 49.605, 49.755 }, PwrCellInfo.PwrsVolt);
            }
        }

        [Fact]
        public void ALostDevice_EndsInTheWorkersTimeoutEvent()
        {
            using (DeviceLink device = new DeviceLink(1, 15))
            using (WorkerSession session = new WorkerSession())
            {
                session.Connect(device.PortPath);
                // Killing socat removes the pseudo-terminal, so the scan can only end in the
                // worker's timeout event, which is awaited for up to 60 s.
                device.Stop();
                session.Bms.ScanEnable = true;
                session.Worker.SendMessage(session.Template.CreateMessage(MsgFlag.ScanModule, session.Bms, "scan"), false);
                Assert.NotNull(session.WaitTimeout(60));
            }
        }
    }
}
