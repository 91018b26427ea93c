using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BatteryView.Tests
{
    /// <summary>
    /// MainFrame built and run as Program.Main runs it, on its own UI thread, with helpers that use
    /// it as a user does: click its menu handlers, answer its dialogs, read its windows.
    /// </summary>
    public sealed class MainFrameHost : IDisposable
    {
        private static bool _appStarted;
        private readonly Thread _ui;
        public MainFrame Frame;

        public MainFrameHost()
        {
            MainFrame.Startpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs") + Path.DirectorySeparatorChar;
            ManualResetEvent shown = new ManualResetEvent(false);
            Exception failure = null;
            _ui = new Thread(() =>
            {
                try
                {
                    if (!_appStarted)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        _appStarted = true;
                    }
                    Frame = new MainFrame();
                    Frame.Shown += (s, e) => shown.Set();
                    // Program.Main's Application.Run(frame), as a loop that ends when the frame is gone: Mono now and
                    // then loses the quit message that Application.Run waits for, and a loop left running beside the
                    // next test's frame takes X events that frame waits for.
                    Frame.Show();
                    while (!Frame.IsDisposed)
                    {
                        Application.DoEvents();
                        Thread.Sleep(2);
                    }
                    // As Application.Run does when its main form closes, the thread's other forms (the modeless About
                    // and baud-rate windows) go with the frame: left open, a later frame would take them for a
                    // worker's dialog and hold its output panes' text.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                        f.Dispose();
                }
                catch (Exception ex)
                {
                    failure = ex;
                    shown.Set();
                }
            });
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.IsBackground = true;
            _ui.Start();
            Assert.True(shown.WaitOne(60000), "MainFrame was not shown");
            if (failure != null) throw new InvalidOperationException("MainFrame failed", failure);
        }

        /// <summary>Runs f on the UI thread and returns its result.</summary>
        public T Ui<T>(Func<T> f)
        {
            return (T)Frame.Invoke(f);
        }

        public void Ui(Action a)
        {
            Frame.Invoke(a);
        }

        /// <summary>A private field of MainFrame (its windows, dialogs, model).</summary>
        public T Field<T>(string name)
        {
            return (T)typeof(MainFrame).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Frame);
        }

        /// <summary>Clicks a menu or toolbar entry through its handler, without waiting for it.</summary>
        public void Click(string handler)
        {
            MethodInfo m = typeof(MainFrame).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Frame.BeginInvoke(new Action(() => m.Invoke(Frame, new object[] { Frame, EventArgs.Empty })));
        }

        /// <summary>Waits until a form of type T is open and visible, and returns it.</summary>
        public T WaitForm<T>(int seconds = 30) where T : Form
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                T form = Ui(() =>
                {
                    try { return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible); }
                    catch (InvalidOperationException) { return null; }   // the worker thread opened or closed a form meanwhile
                });
                if (form != null) return form;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no " + typeof(T).Name + " opened");
        }

        /// <summary>Waits until the condition, read on the UI thread, holds.</summary>
        public void WaitUntil(Func<bool> condition, int seconds, string what)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (Ui(condition)) return;
                Thread.Sleep(200);
            }
            throw new TimeoutException(what);
        }

        /// <summary>The last step MainFrame showed in its status bar (its ConnectStep).</summary>
        public string Step
        {
            get { return Field<object>("m_step").ToString(); }
        }

        /// <summary>Every control under root, depth first.</summary>
        public static System.Collections.Generic.IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control k in All(c)) yield return k;
            }
        }

        /// <summary>Connect from the toolbar: answers the connect dialog with the device's path and
        /// waits until Initialize has completed (Disconnect enabled, status Initialized).</summary>
        public void ConnectTo(string portPath, bool parallel = false, int units = 1)
        {
            BeginConnect(portPath, parallel, units);
            WaitUntil(() => Step == "Initialized", 60, "not initialized");
        }

        /// <summary>Connect from the toolbar: answers the connect dialog with the device's path,
        /// without waiting for Initialize (which may open a dialog of its own).</summary>
        public void BeginConnect(string portPath, bool parallel = false, int units = 1)
        {
            Click("tlsBn_Connect_Click");
            BatteryView.Dialogs.ConnectDialog.ConnectDialog dialog = WaitForm<BatteryView.Dialogs.ConnectDialog.ConnectDialog>();
            Ui(() =>
            {
                dialog.PortName = portPath;
                dialog.IsParallel = parallel;
                dialog.nMaxUnits = units;
                dialog.DialogResult = DialogResult.OK;
            });
        }

        public void Dispose()
        {
            try
            {
                Frame.Invoke(new Action(() =>
                {
                    typeof(MainFrame).GetField("m_bRealClose", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Frame, true);
                    Ralnovex.Battery.MsgBackgroundWorker worker = Field<Ralnovex.Battery.MsgBackgroundWorker>("m_bkgWorker");
                    worker.ClosePort();
                    worker.BkgWorkRunningFlag = false;
                    Frame.Close();
                }));
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            _ui.Join(30000);
            // The scan log's save thread runs while the system counts as connected. The program's process ends it; the
            // test process lives on, so it is ended here, and its last pass is waited for before a test reads the log.
            Field<Ralnovex.Battery.BatManageSystem>("m_bms").ConnectState = Ralnovex.Battery.ConnectState.ConsoleDisconnected;
            Thread save = (Thread)typeof(Ralnovex.Battery.MsgBackgroundWorker).GetField("_thdSaveScanData", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Field<Ralnovex.Battery.MsgBackgroundWorker>("m_bkgWorker"));
            if (save != null) save.Join(10000);
        }
    }
}
