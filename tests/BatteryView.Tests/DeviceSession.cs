using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Ralnovex.Battery;

namespace BatteryView.Tests
{
    /// <summary>
    /// The device stand-in on a pseudo-terminal made by socat, as the README starts it.
    /// </summary>
    public sealed class DeviceLink : IDisposable
    {
        private Process _socat;

        public DeviceLink(int units = 2, int cells = 15)
        {
            // Each link gets its own GUID-named folder, so links never share a path.
            string dir = Path.Combine(Path.GetTempPath(), "bms" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            PortPath = Path.Combine(dir, "ttyBMS");
            string exe = Path.Combine(RepoRoot, "stubs", "BmsDevice", "bin", "Debug", "net48", "BmsDevice.exe");
            _socat = Process.Start(new ProcessStartInfo("socat",
                "PTY,link=" + PortPath + ",raw,echo=0 \"EXEC:mono " + exe + " " + units + " " + cells + "\"")
            { UseShellExecute = false });
            // This waits up to 100 × 100 ms for socat to create the link.
            for (int i = 0; i < 100 && !File.Exists(PortPath); i++)
            {
                Thread.Sleep(100);
            }
            // This is the class's own Assert, which throws InvalidOperationException; it is not
            // xunit's.
            Assert(File.Exists(PortPath), "socat made no " + PortPath);
            Thread.Sleep(300);
        }

        public string PortPath { get; private set; }

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // The loop walks up from the test binaries to the folder holding BatteryView.sln.
                // If no folder up the chain holds it, GetDirectoryName finally yields null and
                // Path.Combine throws.
                while (!File.Exists(Path.Combine(dir, "BatteryView.sln")))
                {
                    // A trailing separator is trimmed first; otherwise GetDirectoryName would give
                    // back the same folder and the loop would not move up.
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                }
                return dir;
            }
        }

        /// <summary>Stops the device, as if it were unplugged.</summary>
        public void Stop()
        {
            // The HasExited check lets Stop be called twice, as when a test stops the device and
            // Dispose then stops it again.
            if (_socat != null && !_socat.HasExited)
            {
                _socat.Kill();
                _socat.WaitForExit(5000);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private static void Assert(bool ok, string what)
        {
            if (!ok) throw new InvalidOperationException(what);
        }
    }

    /// <summary>
    /// The program's own worker, model and message template, joined as MainFrame joins them, with
    /// the completions collected so a test can wait for one.
    /// </summary>
    public sealed class WorkerSession : IDisposable
    {
        /// <summary>
        /// The worker's threads add to these collections and the test thread takes from them, which
        /// BlockingCollection allows without further locking.
        /// </summary>
        private readonly BlockingCollection<RalnovexMessage> _completed = new BlockingCollection<RalnovexMessage>();
        private readonly BlockingCollection<Exception> _timeouts = new BlockingCollection<Exception>();
        public readonly StringBuilder DebugText = new StringBuilder();
        public readonly StringBuilder SerialText = new StringBuilder();
        public readonly BatManageSystem Bms = new BatManageSystem();
        public readonly MsgBackgroundWorker Worker;
        public readonly RalnovexMessage Template;

        public WorkerSession()
        {
            // The configs folder beside the test binaries, ending in a separator.
            MainFrame.Startpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs") + Path.DirectorySeparatorChar;
            new BatteryView.Utilities.MultiLanguages();
            // Only the completion callback records anything; the other two callbacks do nothing.
            Template = new RalnovexMessage(MsgFlag.None, Bms, "initialize", m => _completed.Add(m), (m, s) => { }, (m, p) => { });
            Worker = new MsgBackgroundWorker(s => { lock (DebugText) DebugText.AppendLine(s); });
            Worker.CurrentTaskOutput = s => { };
            // A RalnovexException is unwrapped to its OriginalException. Any other event value is
            // kept, and a null one becomes a plain "timeout" Exception.
            Worker.RaisebkgWorkerTimeoutEvent += (s, e) => _timeouts.Add(e.EventArgs is BatteryView.RalnovexException.RalnovexException ? ((BatteryView.RalnovexException.RalnovexException)e.EventArgs).OriginalException : e.EventArgs ?? new Exception("timeout"));
            // Both outputs come from other threads, so each append takes the builder's lock.
            Worker.SetRalnovexSerialPortStringOutHandle(s => { lock (SerialText) SerialText.Append(s); }, s => { lock (DebugText) DebugText.AppendLine(s); });
            Worker.RunBackgroundWorkerAsync();
        }

        /// <summary>Queues the task and waits for its completion; a worker timeout fails the call.</summary>
        public RalnovexMessage Run(MsgFlag flag, object arg = null, int seconds = 30)
        {
            // The argument defaults to the model, and the flag's name is used as the message text.
            Worker.SendMessage(Template.CreateMessage(flag, arg ?? Bms, flag.ToString()), false);
            DateTime until = DateTime.Now.AddSeconds(seconds);
            // Timeouts are checked first, then completions in 100 ms slices, so a timeout event
            // fails the call within about 100 ms.
            while (DateTime.Now < until)
            {
                Exception ex;
                if (_timeouts.TryTake(out ex))
                {
                    throw new InvalidOperationException(flag + " timed out: " + ex + "\n" + DebugText);
                }
                RalnovexMessage done;
                // A completion with another flag is taken here and dropped.
                if (_completed.TryTake(out done, 100) && done.MsgFlag == flag)
                {
                    return done;
                }
            }
            throw new TimeoutException(flag + " did not complete\n" + DebugText);
        }

        /// <summary>Waits for the worker's timeout event.</summary>
        public Exception WaitTimeout(int seconds)
        {
            Exception ex;
            // The seconds are turned into milliseconds. The result is null when no timeout event
            // arrives in time.
            return _timeouts.TryTake(out ex, seconds * 1000) ? ex : null;
        }

        /// <summary>PreInitialize, Connect and Initialize on the device at portPath.</summary>
        public void Connect(string portPath, bool parallel = false, int units = 1)
        {
            Bms.SerialPortName = portPath;
            Bms.CommRate = 115200;
            Bms.MaxUnit = units;
            Bms.Parallel = parallel;
            Bms.RealParallel = parallel;
            Run(MsgFlag.PreInitialize);
            Run(MsgFlag.Connect);
            // Initialize gets 60 s; the other two steps keep Run's default of 30 s.
            Run(MsgFlag.Initialize, null, 60);
            // MainFrame's completion of Initialize indexes the getpwr fields before any scan.
            BatteryView.Utilities.PwrCellInfo.InitialiseDict();
        }

        public void Dispose()
        {
            // The port is closed first, then the worker's running flag is cleared.
            Worker.ClosePort();
            Worker.BkgWorkRunningFlag = false;
            Bms.ConnectState = ConnectState.ConsoleDisconnected;   // ends the scan log's save thread, as the process end would
        }
    }
}
