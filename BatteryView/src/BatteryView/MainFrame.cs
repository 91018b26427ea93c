/*
 * Hosts the main docking form: it owns the shared BatManageSystem model, one MsgBackgroundWorker
 * queue and every child window, and wires them together in the constructor. User actions such as
 * connect, scan start or pause, disconnect and quit become messages built from m_msg and queued on
 * the worker. The worker reports back through DoMsgComplete, DoMsgProgress, DoMsgOutput and its
 * timeout and shift events, which use Invoke to run on the UI thread. MsgComplete then queues the
 * next step, so a session runs PreInitialize at load, then Connect, Initialize and ScanModule,
 * with Reconnect taking Connect's place after a lost link. Button and menu states, the status bar
 * text and the login-gated windows are all kept in step from these handlers.
 */
using System;
using Ralnovex.Battery;
using BatteryView.ChildWindow;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using BatteryView.Dialogs.ConnectDialog;
using BatteryView.Utilities;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;
using BatteryView.RalnovexPort;
using BatteryView.RalnovexException;
using System.Linq;
using BatteryView.Dialogs.CoulMosFailDialog;

namespace BatteryView
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class MainFrame : DockContent
    {
        /// <summary>
        /// Root folder for every configuration file this form loads. It ends with a backslash, so
        /// sub-folders and file names are appended without a separator, as in Startpath +
        /// "SetItem.xml".
        /// </summary>
        public static string Startpath = Application.StartupPath + "\\Configs\\";
        /// <summary>
        /// Stages shown in the status bar by UpdateFrameStatus(ConnectStep). Default and SaveError
        /// have no text in either language, so passing either of them leaves the label empty.
        /// </summary>
        private enum ConnectStep
        {
            Ready = 0,
            Default = 1,
            Connecting = 2,
            Connected = 3,
            preInitializing,
            preInitialized,
            Initializing,
            Initialized,    
            Scanned,
            Disconnected,
            Timeout,
            SaveLog,
            SaveError
        }

        public event EventHandler<ScanFinishEventArgs> RaiseScanFinishEvent;

        #region 语言
        /// <summary>
        /// Language used for the quit prompt; it is also passed to the device list and the
        /// baud-rate window. The tlsmi_CHS and tlsmi_EN handlers keep it equal to the static
        /// MultiLanguages.Language, which most of the other strings read.
        /// </summary>
        private Language m_language = Language.EN;
        private MultiLanguages m_MultiLanguage=new MultiLanguages();
        #endregion
        #region 核心数据
        /// <summary>
        /// Template message that holds the completion, output and progress callbacks. Every task in
        /// this form is made from it with CreateMessage and a MsgFlag, and always carries m_bms as
        /// the argument that MsgComplete and MsgProgress cast back.
        /// </summary>
        private RalnovexMessage m_msg;
        /// <summary>
        /// Port name and baud rate, along with _bParallel, are saved after an accepted connect
        /// dialog and copied back into the dialog on the next Connect.
        /// </summary>
        private string _strPortName;
        /// <summary>
        /// Indicator XML path chosen during Initialize. It is the device-specific file when that
        /// exists, otherwise the shared Indicator.xml.
        /// </summary>
        private string m_indicatorConfigPath;
        private int _nBaudRate;//配置文件
        /// <summary>
        /// Shared model of the battery system. It is handed to nearly every child window and is the
        /// argument of every queued message, so its ConnectState, ScanEnable, Parallel flags and
        /// Bmus are read and written both by the UI handlers and by the completion callbacks.
        /// </summary>
        private BatManageSystem m_bms = new BatManageSystem();
        /// <summary>
        /// Last ConnectStep shown in the status bar, so UpDateAllWindowLanguage can draw it again
        /// in the new language. Until a step is shown it holds Ready, the enum's zero value.
        /// </summary>
        private ConnectStep m_step;
        /// <summary>
        /// Set only when the user quits while connected. DisconnectFunc checks it after the queued
        /// Disconnect completes and then starts the shutdown timer rather than leaving the form
        /// open.
        /// </summary>
        private bool m_QuitFlg = false;
        #endregion
        #region 工作线程对象
        /// <summary>
        /// Single queue that runs all device tasks. Everything sent with SendMessage goes through
        /// it, and its callbacks, timeout event and shift event all come back into this form.
        /// </summary>
        private MsgBackgroundWorker m_bkgWorker;
        #endregion
        #region 输出窗口
        private BatteryView.ChildWindow.DebugOut_Window m_debugoutWindow;
        private BatteryView.ChildWindow.StringOutput_Window m_stringOutputWindow;
        #endregion windows
        private BatteryView.ChildWindow.Cells_Window m_cellsWindows;
        private BatteryView.ChildWindow.DeviceList_Window m_deviceListWindow;
        #region 主视图
        private BatteryView.ChildWindow.Main_Window m_MainWindow;
        #endregion
        private BatteryView.ChildWindow.AllPwrsStatus_Window m_allPwrsStatusWindow;
        #region 历史数据视图
        private SingleHistoryData_Window m_singleHistoryDataWindow;
        private BatteryView.ChildWindow.TotalVoltCurrCurve_Window m_TotalVoltCurrWindow;
        #endregion
        private BatteryView.ChildWindow.VoltCurrCurve_Window m_VoltCurrWindow;
        #region 扫描数据视图
        private BatteryView.ChildWindow.ScanData_Window m_ScanDataWindow;

        private BatteryView.ChildWindow.HistoryData_Window m_HistoryDataWindow;
        #endregion 
        #region 参数视图窗体
        private BatteryView.ChildWindow.ParameterSet_Window1 m_ParameterSetWindow;
        #endregion                          
        #region 控制量视图
        private BatteryView.ChildWindow.CtrlSet_Window m_CtrlSetWindow;
        #endregion
        private BatteryView.ChildWindow.ConsoleInput_Window m_ConsoleInputWindow;
        /// <summary>
        /// One connect dialog reused for every Connect, so its fields keep whatever the user last
        /// entered. hascnDInitialed decides when they are overwritten from the saved values.
        /// </summary>
        private ConnectDialog cntDialog;
        /// <summary>
        /// False until the first OnLine battery event after a Connect selects that module in the
        /// device list. Connect clears it, so each new session auto-selects exactly once.
        /// </summary>
        private bool hasAutoSelected = false;
        /// <summary>
        /// True after a connect dialog was accepted. The next Connect copies the saved port, baud
        /// rate, mode and unit count into the dialog and clears the flag again.
        /// </summary>
        private bool hascnDInitialed = false;
        /// <summary>
        /// Unit count used to size the scan tables, the voltage/current lines and the device tree.
        /// It starts at 8 and is replaced by the value chosen in the connect dialog.
        /// </summary>
        private int nMaxUnits=8;
        /// <summary>
        /// Parallel mode chosen in the connect dialog. It also decides whether a lost link is
        /// retried, both in SysTimeoutFunc and in the Shut case of MsgComplete.
        /// </summary>
        private bool _bParallel=false;
        #region 权限管理界面 
        /// <summary>
        /// Login dialog kept for the whole session. Its Isuser0 and Isuser1 flags are the login
        /// state that tlsmi_AdmLogin_Click and the language refresh read.
        /// </summary>
        LoginDialog m_loginDlg = new LoginDialog();
        #endregion
        #region 升级窗口
        /// <summary>
        /// Only refreshed on language changes. The update menu and the update-error path in
        /// SysTimeoutFunc each build their own Update_Window.
        /// </summary>
        Update_Window m_UpdateWnd;
        #endregion
        #region 波特率设置窗口
        /// <summary>
        /// Baud-rate window built once in the constructor; tlsmi_Rateset_Click reopens it through
        /// ResetConfigrateWindow.
        /// </summary>
        ConfigCommRate_Window m_configRateWnd;
        #endregion
        #region 选项窗口
        /// <summary>
        /// Null until the options dialog is first opened. OptionSet replaces it on each open, and
        /// the language refresh updates whichever instance was built last.
        /// </summary>
        private BatteryView.ChildWindow.Options_Window m_optsWnd;
        #endregion

        /// <summary>
        /// True while a quit started from the File menu is in progress. FormClosing then cancels
        /// any close that is not the final one, so the window stays open while the disconnect
        /// finishes.
        /// </summary>
        private bool m_bQuitViaMenu = false;
        /// <summary>
        /// Lets FormClosing pass without asking. It is set only just before the form is really
        /// meant to close: on a quit when not connected, or in DisconnectFunc during a quit.
        /// </summary>
        private bool m_bRealClose = false;
        /// <summary>
        /// Created in DisconnectFunc only during a quit, with a 500 ms interval.
        /// </summary>
        private System.Windows.Forms.Timer m_shutTimer;//点击退出时 用来等待工作线程完全退出时windows 窗体的关闭
        #region 构造方法
        /// <summary>
        /// Builds the worker, the message template and all child windows in dependency order. The
        /// worker and m_msg come first because almost every window takes them, and the two output
        /// windows come before the serial text handles and the windows that write to them. The
        /// device list comes before the windows that read its selection, and both curve windows
        /// come before ScanData_Window, which receives them. Nothing is shown or docked here; that
        /// happens in MainFrame_Load.
        /// </summary>
        public MainFrame()
        {
            InitializeComponent();
            // Subscribed before any message can run, so OnLine and OffLine events raised during a
            // connection reach m_bm_RaiseBatteryEvent.
            m_bms.RaiseBatteryEvent += new EventHandler<BatteryEventArgs>(m_bm_RaiseBatteryEvent);
            m_msg = new RalnovexMessage(MsgFlag.None, m_bms, "initialize", DoMsgComplete,DoMsgOutput, DoMsgProgress);
            // DebugOut forwards the worker's text to m_debugoutWindow, which is created a few
            // lines below.
            m_bkgWorker = new MsgBackgroundWorker(DebugOut);
            m_bkgWorker.WorkerSupportsCancellation = true;
            // Each task description the worker reports goes to the status bar through
            // ShowCurrentTaskInfo.
            m_bkgWorker.CurrentTaskOutput = ShowCurrentTaskInfo;
            // Worker timeouts and failures go to SysTimeoutFunc, and device switches go to
            // M_bkgWorker_RaiseShiftEvent.
            this.m_bkgWorker.RaisebkgWorkerTimeoutEvent += m_bkgWorker_RaisebkgWorkerTimeoutEvent;
            this.m_bkgWorker.RaiseShiftEvent += M_bkgWorker_RaiseShiftEvent;

            m_debugoutWindow = new BatteryView.ChildWindow.DebugOut_Window(this);
            m_stringOutputWindow = new BatteryView.ChildWindow.StringOutput_Window(this);
            // Routes the serial port's text to the string output window and its debug text to the
            // debug window.
            this.m_bkgWorker.SetRalnovexSerialPortStringOutHandle(m_stringOutputWindow.SetText, m_debugoutWindow.SetText);
            m_cellsWindows = new BatteryView.ChildWindow.Cells_Window(this.m_bms, this, this.m_bkgWorker);
            m_deviceListWindow = new BatteryView.ChildWindow.DeviceList_Window(this.m_bkgWorker, this, m_msg, m_bms, this.m_stringOutputWindow);

            m_allPwrsStatusWindow = new BatteryView.ChildWindow.AllPwrsStatus_Window(this, this.m_bkgWorker);
            m_MainWindow = new BatteryView.ChildWindow.Main_Window(this.m_bms, this, this.m_bkgWorker);

            m_VoltCurrWindow = new BatteryView.ChildWindow.VoltCurrCurve_Window(this, this.m_deviceListWindow, this.m_bkgWorker);

            m_TotalVoltCurrWindow = new BatteryView.ChildWindow.TotalVoltCurrCurve_Window(this, this.m_bkgWorker);

            // Takes both curve windows, so they must already exist at this point.
            this.m_ScanDataWindow = new BatteryView.ChildWindow.ScanData_Window(this, this.m_bms, this.m_bkgWorker, this.m_deviceListWindow, this.m_VoltCurrWindow, this.m_TotalVoltCurrWindow);
            m_singleHistoryDataWindow = new BatteryView.ChildWindow.SingleHistoryData_Window(this.m_bms, this.m_bkgWorker, this, this.m_deviceListWindow, this.m_stringOutputWindow);

            m_HistoryDataWindow = new BatteryView.ChildWindow.HistoryData_Window(m_bms, this.m_bkgWorker, this.m_deviceListWindow, this, m_stringOutputWindow);
            m_ParameterSetWindow = new BatteryView.ChildWindow.ParameterSet_Window1(this.m_bms, this.m_bkgWorker, this, this.m_deviceListWindow, this.m_stringOutputWindow);
            m_CtrlSetWindow = new BatteryView.ChildWindow.CtrlSet_Window(this.m_bms, this.m_bkgWorker, this.m_deviceListWindow, this, m_stringOutputWindow);
            m_ConsoleInputWindow = new BatteryView.ChildWindow.ConsoleInput_Window(this.m_bms, m_bkgWorker, this);
            m_UpdateWnd = new BatteryView.ChildWindow.Update_Window(this, this.m_bms, this.m_bkgWorker, this.m_stringOutputWindow);
            m_configRateWnd = new BatteryView.ChildWindow.ConfigCommRate_Window(this.m_bms, this.m_bkgWorker, this.m_stringOutputWindow);
            cntDialog = new ConnectDialog();
            //绑定DeviceListChildWindow选中设备号改变事件
            m_deviceListWindow.RaiseNodeSelectEvent += new EventHandler<BatteryView.ChildWindow.NodeSelectedEventArgs>(M_deviceListWindow_RaiseNodeSelectEvent);
            // Side docks take fractions of the panel width: 15% on the left for the device list
            // and 20% on the right.
            dockPanel1.DockLeftPortion = 0.15;
            dockPanel1.DockRightPortion = 0.2;
            this.Text = "BatteryView 3.0.29";

        }
        #endregion

        #region 切换设备与节点选择

        /// <summary>
        /// Handles the worker's shift event on the UI thread and acts only on a ConsoleConnected
        /// system. Buttons and views are reset through PostConnectedComplete, and the scan tables
        /// are rebuilt for RealParallel and nMaxUnits. The status bar and setting views then follow
        /// CurrScaningBmu, and finally either scanning or a full Initialize is queued.
        /// </summary>
        private void M_bkgWorker_RaiseShiftEvent(object sender, ShiftEventArgs e)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                BatManageSystem bms = (BatManageSystem)e.obj;
                if (bms.ConnectState == ConnectState.ConsoleConnected) {
                    PostConnectedComplete(bms);
                    if (e.NeedReInitControl)//重初始化控制指示器
                        m_MainWindow.EditIndicator(bms.Parallel, bms.RealParallel);
                    // scanwindow初始化
                    m_ScanDataWindow.InitialTables(bms.RealParallel, nMaxUnits, bms);
                    // Also points the control and parameter views at this device index and
                    // rebuilds them.
                    UpdateMainFrameStatus(bms.CurrScaningBmu.DeviceIndex);
                    m_VoltCurrWindow.Parallel = this.m_bms.RealParallel;
                    // The all-powers window and its menu item are available only when both
                    // Parallel and RealParallel are true; if either is false the window is hidden.
                    if (bms.Parallel&& bms.RealParallel) {
                        tlsmi_PwrsInfoWnd.Enabled = true;
                        m_allPwrsStatusWindow.Show();
                    } else {
                        tlsmi_PwrsInfoWnd.Enabled = false;
                        m_allPwrsStatusWindow.Hide();
                    }
                    //清除预处理时2R设置候的任务队列
                    this.m_bkgWorker.ClearMessageList();
                    if (PwrCellInfo.IsInitialized) {//重连接时不用重新初始化,重启动后的第一次连接需要重新初始化
                        // ScanEnable is set before ScanModule is queued, because MsgComplete reads
                        // it to choose the start and pause button states.
                        this.m_bms.ScanEnable = true;
                        string strTask = MultiLanguages.GetItemName("tool_scan_start");
                        this.m_bkgWorker.SendMessage(this.m_msg.CreateMessage(MsgFlag.ScanModule, m_bms, strTask), false);
                    } else {//重新连接需要重初始化
                        // When the dictionaries are not initialized, a full Initialize runs
                        // instead. Its completion in MsgComplete loads the views but does not
                        // start scanning, so the user must press start.
                        this.m_bkgWorker.SendMessage(this.m_msg.CreateMessage(MsgFlag.Initialize, m_bms, MultiLanguages.GetItemName("initializing")), true);
                    }
                        
                }
            }));
        }


        /// <summary>
        /// 设备列表树状图选中某一节点后产生的响应事件：
        /// 目前其只更改了mainFrame状态中的【battery module:n】的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void M_deviceListWindow_RaiseNodeSelectEvent(object sender, BatteryView.ChildWindow.NodeSelectedEventArgs e)
        {
            // Only real parallel mode shows the selected node; in other modes the label keeps the
            // value set by PostConnectedComplete. Node indexes start at 0, so node 2 is shown as
            // module 3.
            if (this.m_bms.RealParallel) {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        tlslbl_CurrentDev.Text = MultiLanguages.GetItemName("battery_module") + ": " + (e.nNodeIndex + 1).ToString();
                    }));
            }
            else
            {
                
            }
    }
        #endregion

        /// <summary>
        /// Called by the worker with the current task's description. Invoke blocks the caller until
        /// the status bar text has been set on the UI thread.
        /// </summary>
        private void ShowCurrentTaskInfo(string msgDescrib)
        {            
            this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                UpdateFrameStatus(msgDescrib);
            }));           
        }
        #region event Handle
        /// <summary>
        /// Worker timeouts take the same path as failures inside MsgComplete.
        /// </summary>
        private void m_bkgWorker_RaisebkgWorkerTimeoutEvent(object sender, BatteryView.RalnovexPort.CmdTimeoutEventArgs e)
        {
            SysTimeoutFunc(e, null);
        }
        /// <summary>
        /// Common failure handler. It first puts the buttons in the disconnected state. An update
        /// error instead restores the connected set and reopens the update window in retry mode;
        /// otherwise the exception carried in e is formatted into a message, and a serial error
        /// that allows reconnecting may queue Reconnect instead of closing. With e null and no
        /// update error only the buttons change, and an e without EventArgs does nothing further.
        /// </summary>
        public void SysTimeoutFunc(BatteryView.RalnovexPort.CmdTimeoutEventArgs e, Object excep)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                tlsBn_Connect.Enabled = true;
                tlsBn_Disconnect.Enabled = false;
                tlsmi_Connect.Enabled = true;
                tlsBn_Disconnect.Enabled = false;
                tlsmi_Disconnect.Enabled = false;
                tlsBn_PauseScan.Enabled = true;
                tlsBn_StartScan.Enabled = false;
                tlsmi_PauseScan.Enabled = true;
                tlsmi_StartScan.Enabled = false;
                //升级错误
                if (m_bms.ConnectState == ConnectState.LastUpdataError)
                {
                    tlsBn_Connect.Enabled = false;
                    tlsBn_Disconnect.Enabled = true;
                    tlsmi_Connect.Enabled = false;
                    tlsmi_Disconnect.Enabled = true;                    
                    tlsBn_PauseScan.Enabled = false;
                    tlsBn_StartScan.Enabled = true;
                    tlsmi_PauseScan.Enabled = false;
                    tlsmi_StartScan.Enabled = true;
                    // Builds a new update window with UpdateInfo.IsRetry set before it is shown
                    // and SetUpdateButtonName called after. Show is modeless, so tlsmi_Update is
                    // disabled only while these calls run.
                    Update_Window updateWnd = new Update_Window(this, this.m_bms, this.m_bkgWorker, this.m_stringOutputWindow);
                    UpdateInfo.IsRetry = true;
                    this.tlsmi_Update.Enabled = false;                    
                    updateWnd.Show();
                    updateWnd.SetUpdateButtonName();
                    this.tlsmi_Update.Enabled = true;
                }
                else if (e != null)
                {
                    string strMsg = string.Empty;
                    if (e.EventArgs != null)
                    {
                        //RalnovexException
                        if (e.EventArgs.GetType() == typeof(RalnovexException.RalnovexException))
                        {
                            RalnovexException.RalnovexException ec = (RalnovexException.RalnovexException)e.EventArgs;
                            // Each known type yields the same three sections: the time as yy-MM-dd
                            // HH:mm:ss:fff, the inner exception's message, and the description.
                            strMsg += "DateTime:\r\n" + ec.DateTime.ToString("yy-MM-dd HH:mm:ss:fff") +
                                             "\r\nException Info:\r\n" + ec.OriginalException.Message +
                                             "\r\nDescrption:\r\n" + ec.Description + "\r\n";
                        }
                        //RalnovexFrontException
                        else if (e.EventArgs.GetType() == typeof(RalnovexFrontException))
                        {
                            RalnovexFrontException epf = (RalnovexFrontException)e.EventArgs;
                            strMsg += "DateTime:\r\n" + epf.DateTime.ToString("yy-MM-dd HH:mm:ss:fff") +
                                             "\r\nException Info:\r\n" + epf.OriginalException.Message +
                                             "\r\nDescrption:\r\n" + epf.Description + "\r\n";
                        }
                        //RalnovexSerailPortException
                        else if (e.EventArgs.GetType() == typeof(RalnovexSerailPortException))
                        {
                            RalnovexSerailPortException eps = (RalnovexSerailPortException)e.EventArgs;

 
                            // A serial error that allows reconnecting is retried only when more
                            // than one unit is online or the session is not parallel. For example,
                            // parallel with 3 units online gives 3-1 = 2 > 0, so Reconnect is
                            // queued. Parallel with 1 unit online gives 0, so the port is closed
                            // and the message box is shown.
                            if (eps.WillReconnect == true)
                            {
                                
                                int Num_IsOnline = this.m_bms.Bmus.Count(b => b.IsOnline == true);

                                if (Num_IsOnline-1 >0||!this._bParallel) {
                                   
                                    this.tlsBn_Connect.Enabled = false;
                                    this.tlsBn_Disconnect.Enabled = false;
                                    this.tlsmi_Connect.Enabled = false;
                                    this.tlsmi_Disconnect.Enabled = false;
                                    this.tlsBn_PauseScan.Enabled = false;
                                    this.tlsBn_StartScan.Enabled = true;
                                    //连接被断开，重新初始化
                                    for (int j = 0; j < this.m_bms.Bmus.Count(); j++) {
                                       
                                            this.m_bms.Bmus[j].IsShifted = false;
                                            this.m_bms.Bmus[j].IsOnline = false;                                                                           

                                    }

                                    
                                    RalnovexMessage connectmsg = m_msg.CreateMessage(MsgFlag.Reconnect, m_bms, MultiLanguages.GetItemName("reconnect"));
                                    m_bkgWorker.SendMessage(connectmsg, true);
                                    // Returns before the shared tail, so this path does not set
                                    // the disconnected state, close the port or show a message
                                    // box.
                                    return;
                                }
                            }
                             

                            strMsg += "DateTime:\r\n" + eps.DateTime.ToString("yy-MM-dd HH:mm:ss:fff") +
                                             "\r\nException Info:\r\n" + eps.OriginalException.Message +
                                             "\r\nDescrption:\r\n" + eps.Description + "\r\n";
                        }
                        else
                        {
                            strMsg += "Exception Info: \r\n" + e.EventArgs.Message + "\r\n";
                        }
                        // Shared tail for every error that is not retried. The system is marked
                        // ConsoleDisconnected, the status shows Timeout, and the port is closed
                        // before the modal message box, so the link is already down while the user
                        // reads it.
                        m_bms.ConnectState = ConnectState.ConsoleDisconnected;
                        UpdateFrameStatus(ConnectStep.Timeout);
                        m_bkgWorker.ClosePort();
                        MessageBox.Show(strMsg, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

            }));

        }

        /// <summary>
        /// Reacts to battery events from m_bms. The first OnLine event after Connect selects that
        /// module in the device list; ModuleIndex counts from 1, so module "3" selects node 2. An
        /// OffLine event clears that module's entry in IsLogin, which uses the same minus-one
        /// index.
        /// </summary>
        private void m_bm_RaiseBatteryEvent(object sender, BatteryEventArgs e)
        {
            //触发的是EventSouce.OnLine发生在连接阶段
            if (e.EventSource == EventSource.OnLine && !hasAutoSelected)
            {
                //m_deviceListWindow选中ModuleIndex的设备
                int modindex= (Convert.ToInt32(e.ModuleIndex))-1;
                m_deviceListWindow.SelectDefaultNode(modindex);
                hasAutoSelected = true;
            }
            if (e.EventSource == EventSource.OffLine)
            {
                this.m_bms.Bmus[Int32.Parse(e.ModuleIndex)-1].IsLogin = false;
            }
        }

        #endregion

        #region window event 
        /// <summary>
        /// Docks the windows and starts the worker, and the order matters. The debug window is
        /// docked at the bottom first so the string output window can open in the right half of its
        /// pane. Several windows are shown once to get a place in dockPanel1 and then hidden, and
        /// the main window is docked before the cells window opens under it. Only after the worker
        /// runs is PreInitialize queued; its completion asks for any missing log folders.
        /// </summary>
        private void MainFrame_Load(object sender, EventArgs e)
        {

            // Starts in English, which matches tlsmi_EN being checked by the designer.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en");

            UpDataMainFormUILanguage();
            //主控件数据准备且数据窗体创建过程
            SystemTimer.Start();
            this.WindowState = FormWindowState.Maximized;
            
            tlsBn_Connect.Enabled = true;
            tlsmi_Connect.Enabled = true;
            tlsBn_Disconnect.Enabled = false;
            tlsmi_Disconnect.Enabled = false;
            tlsmi_StartScan.Enabled = true;
            tlsBn_StartScan.Enabled = true;
            tlsmi_PauseScan.Enabled = false;
            tlsBn_PauseScan.Enabled = false;
            tlsmi_SysStatusWnd.Visible = false;//新功能还没开放
                                               //-----console-------------
            m_debugoutWindow.DockPanel = this.dockPanel1;
            m_debugoutWindow.DockState = DockState.DockBottom;
            m_debugoutWindow.Hide();
            //--------login-------------------
            tlsmi_AdmLogin.Enabled = true;

            // Opens in the right half of the debug window's pane and is then hidden; a later Show
            // puts it back in that place.
            m_stringOutputWindow.Show(m_debugoutWindow.Pane, DockAlignment.Right, 0.5);
            m_stringOutputWindow.Hide();
            // The device list is the only side window shown at start, and DockLeftPortion gives it
            // 15% of the width.
            m_deviceListWindow.Show(this.dockPanel1, DockState.DockLeft);
            m_ScanDataWindow.Show(dockPanel1);
            // Shown once to get a place in the panel, then hidden until its menu item is ticked.
            m_ScanDataWindow.Hide();
            this.m_VoltCurrWindow.Show(dockPanel1);
            this.m_VoltCurrWindow.Hide();
            this.m_TotalVoltCurrWindow.Show(this.dockPanel1);
            this.m_TotalVoltCurrWindow.Hide();
            this.m_ConsoleInputWindow.DockPanel = dockPanel1;
            this.m_ConsoleInputWindow.Hide();
            m_deviceListWindow.Activate();
            #region 构建主显示窗体
            // The main window fills the document area, and the cells window is docked below it
            // using 40% of its pane.
            m_MainWindow.Show(dockPanel1);
            m_cellsWindows.DockPanel = dockPanel1;
            m_cellsWindows.DockState = DockState.DockBottom;
            m_cellsWindows.Show(m_MainWindow.Pane, DockAlignment.Bottom, 0.4);
            #endregion
            // Menu Checked flags are set to match what was just shown or hidden, because every
            // toggle handler reads Checked to choose between Show and Hide.
            SetAllWindowVisible();
            //----------------event---------
            tlslbl_CurrentDev.Text = MultiLanguages.GetItemName("battery_module") + ": " + 1.ToString();
            // The worker loop is started before the first message is queued.
            m_bkgWorker.RunBackgroundWorkerAsync();          
            RalnovexMessage preInitMsg;
            preInitMsg = m_msg.CreateMessage(MsgFlag.PreInitialize, m_bms, MultiLanguages.GetItemName("task_preinitializing"));
            m_bkgWorker.SendMessage(preInitMsg, false);
            // The status stays at pre-initializing until MsgComplete finishes PreInitialize with
            // both folders known.
            UpdateFrameStatus(ConnectStep.preInitializing);
        }
    
        #endregion

        #region operation event
        private void tlsmi_Connect_Click(object sender, EventArgs e)
        {
            Connect();
        }
        //连接
        private void Connect()
        {
            // Opens the connect dialog with the connect controls disabled. On OK it copies port,
            // baud rate, unit count and mode into m_bms, resizes the curve lines and device tree,
            // shows or hides the parallel-only windows, and queues Connect. On cancel the controls
            // are enabled again; the rest of the sequence continues in MsgComplete.
            UpdateFrameStatus(ConnectStep.Ready);
            this.hasAutoSelected = false;
            tlsBn_Connect.Enabled = false;
            tlsmi_Connect.Enabled = false;
            // Saved values overwrite the dialog's fields only once after each accepted connect.
            // The flag is cleared here and set again below on OK.
            if (this.hascnDInitialed)
            {
                cntDialog.PortName = _strPortName;
                cntDialog.BaudRate = _nBaudRate;
                cntDialog.IsParallel = _bParallel;
                hascnDInitialed = false;
                cntDialog.nMaxUnits = this.m_bms.MaxUnit;
            }
            DialogResult dr = cntDialog.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == dr)
            {   
                // m_bms receives the port name, baud rate and unit count that the queued Connect
                // will use.
                _strPortName = cntDialog.PortName;
                this.m_bms.SerialPortName = _strPortName;
                _nBaudRate = cntDialog.BaudRate;
                this.m_bms.CommRate = _nBaudRate;              
                this.nMaxUnits = cntDialog.nMaxUnits;
                this.m_bms.MaxUnit = cntDialog.nMaxUnits;
                _bParallel = cntDialog.IsParallel;
                this.hascnDInitialed = true;
                _bParallel = cntDialog.IsParallel;
                // Parallel and RealParallel both start from the user's choice. Later handlers read
                // them separately; for example, the all-powers window needs both to be true.
                this.m_bms.Parallel = _bParallel;
                this.m_bms.RealParallel = _bParallel;
                

                m_ScanDataWindow.Parallel = _bParallel;
                m_VoltCurrWindow.Parallel = _bParallel;
                // Curve lines and the device tree are sized for the new unit count before Connect
                // is queued, so their layout is ready when results arrive.
                m_VoltCurrWindow.InitialLines(this.nMaxUnits,_bParallel);
                m_deviceListWindow.InitialTreeView(this.nMaxUnits, _bParallel);

                // Parallel mode docks the all-powers window under the main window at 30% of its
                // pane and gives the scan window the total voltage/current window. Series mode
                // hides the parallel-only windows and menu items.
                if (_bParallel)
                {
                    this.tlsmi_PwrsInfoWnd.Visible = true;
                    tlsmi_PwrsInfoWnd.Checked = true;
                    this.tlsmi_totalVolCurWnd.Visible = true;
                    if (this.m_singleHistoryDataWindow != null)
                    {
                        m_singleHistoryDataWindow.Hide();
                    }                                      
                    m_allPwrsStatusWindow.Show(m_MainWindow.Pane, DockAlignment.Bottom, 0.3);

                    m_ScanDataWindow.TVW = m_TotalVoltCurrWindow;
                }
                else
                {
                    tlsmi_PwrsInfoWnd.Visible = false;
                    if (this.m_allPwrsStatusWindow != null)
                    {
                        this.m_allPwrsStatusWindow.Hide();
                    }
                    this.tlsmi_totalVolCurWnd.Visible = false;
                    if (this.m_TotalVoltCurrWindow != null)
                    {
                        this.m_TotalVoltCurrWindow.Hide();
                    }
                    if (this.m_HistoryDataWindow != null)
                    {
                        this.m_HistoryDataWindow.Hide();
                    }
                }

                this.m_bms.MaxUnit = nMaxUnits;
                // CancelReconnect is cleared so that this session is allowed to reconnect.
                this.m_bms.CancelReconnect = false;
                // Completion arrives in the Connect case of MsgComplete, which queues Initialize
                // when the link is up.
                this.m_bkgWorker.SendMessage(this.m_msg.CreateMessage(MsgFlag.Connect, m_bms, MultiLanguages.GetItemName("connecting")), false);
            }
            else
            {
                tlsBn_Connect.Enabled = true;
                tlsmi_Connect.Enabled = true;
            }
        }

        #region 异步事件 ...Complete
        /// <summary>
        /// Completion and progress callbacks use Invoke, which blocks the calling thread until the
        /// UI-thread handler returns.
        /// </summary>
        private void DoMsgComplete(RalnovexMessage msg)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
           {
               MsgComplete(msg);
           }));
        }
        private void DoMsgProgress(RalnovexMessage msg, int progress)
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                MsgProgress(msg, progress);
            }));


        }
        //进度
        private void MsgProgress(RalnovexMessage msg, int progres)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            // Only the Disconnect task's progress is shown: at exactly 50 the status switches to
            // the saving-log text. All other flags and values are ignored.
            switch (msg.MsgFlag)
            {
                case MsgFlag.Disconnect:
                    if (progres == 50)
                        UpdateFrameStatus(ConnectStep.SaveLog);
                    break;
                case MsgFlag.Reconnect:
                    break;
                default:
                    break;
            }
        }

        private void DoMsgOutput(RalnovexMessage msg, string text)
        {
            m_stringOutputWindow.SetText(text);
        }

        //完成
        private void MsgComplete(RalnovexMessage msg)
        {
            // Runs on the UI thread for every finished task and picks the follow-up step by
            // MsgFlag. Any exception thrown while handling a task is wrapped in a
            // RalnovexFrontException and sent through SysTimeoutFunc. A failing view update therefore
            // ends like a lost connection: the port is closed and a message box is shown.
            try
            {
                Ralnovex.Battery.BatManageSystem bms = (Ralnovex.Battery.BatManageSystem)msg.MsgArg;
                switch (msg.MsgFlag)
                {
                    case MsgFlag.PreInitialize:
                        // PreInitialize repeats until both folders are set. With no log folder,
                        // the user picks one and PreInitialize is queued again, which then reaches
                        // the scan-data check; only when both are set does the status become
                        // preInitialized. If a folder dialog is cancelled, nothing is queued and
                        // the status stays at pre-initializing.
                        if (string.IsNullOrEmpty(AppLogUtilites.DefaultDir))
                        {
                            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
                            //只设置此项，就可以显示新建文件夹按钮
                            folderDlg.ShowNewFolderButton = true;
                            //设置文件描述
                            folderDlg.Description = @"Select a folder to store batteryview running log";
                            if (folderDlg.ShowDialog() == DialogResult.OK)
                            {
                                AppLogUtilites.DefaultDir = folderDlg.SelectedPath;
                                this.m_bkgWorker.SendMessage(this.m_msg.CreateMessage(
                                    MsgFlag.PreInitialize, this.m_bms, MultiLanguages.GetItemName("task_preinitializing")), false);
                            }
                        }
                        else if (string.IsNullOrEmpty(DataLogInfo.DefaultDir))
                        {
                            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
                            //只设置此项，就可以显示新建文件夹按钮
                            folderDlg.ShowNewFolderButton = true;
                            //设置文件描述
                            folderDlg.Description = @"Select a folder to store scan data";
                            if (folderDlg.ShowDialog() == DialogResult.OK)
                            {
                                DataLogInfo.DefaultDir = folderDlg.SelectedPath;
                                this.m_bkgWorker.SendMessage(this.m_msg.CreateMessage(
                                    MsgFlag.PreInitialize, this.m_bms, MultiLanguages.GetItemName("task_preinitializing")), false);
                            }
                        }
                        else
                            UpdateFrameStatus(ConnectStep.preInitialized);
                        break;
                    case MsgFlag.Connect:
                        // Buttons and views follow the connect result, and only a ConsoleConnected
                        // system goes on to Initialize.
                        PostConnectedComplete(msg);
                        //如果当前操控台状态是连接成功则继续发送msgflage为initial的信息
                        if (bms.ConnectState == ConnectState.ConsoleConnected)
                        {
                            m_bkgWorker.SendMessage(this.m_msg.CreateMessage(MsgFlag.Initialize, m_bms, MultiLanguages.GetItemName("initializing")), true);
                        }
                        break;

                    // A finished Shut uses the same retry rule as a serial error in
                    // SysTimeoutFunc. More than one unit online, or a non-parallel session, queues
                    // Reconnect; otherwise the controls return to the disconnected set and no
                    // retry is made.
                    case MsgFlag.Shut:
                        //连接被断开，重新初始化
                        int Num_IsOnline = this.m_bms.Bmus.Count(bmu => bmu.IsOnline == true);
                        if (Num_IsOnline-1 > 0||!this._bParallel)
                        {
                            this.tlsBn_Connect.Enabled = false;
                            this.tlsBn_Disconnect.Enabled = false;
                            this.tlsmi_Connect.Enabled = false;
                            this.tlsmi_Disconnect.Enabled = false;
                            this.tlsBn_PauseScan.Enabled = false;
                            this.tlsBn_StartScan.Enabled = true;
                            //连接被断开，重新初始化
                            for (int j = 0; j < this.m_bms.Bmus.Count(); j++)
                            {

                                    this.m_bms.Bmus[j].IsShifted = false;
                                    this.m_bms.Bmus[j].IsOnline = false;


                            }
                            
                            RalnovexMessage connectmsg = m_msg.CreateMessage(MsgFlag.Reconnect, m_bms, MultiLanguages.GetItemName("reconnect"));
                            m_bkgWorker.SendMessage(connectmsg, true);
                        }
                        else
                        {
                            this.tlsBn_Connect.Enabled = true;
                            this.tlsBn_Disconnect.Enabled = false;
                            this.tlsmi_Connect.Enabled = true;
                            this.tlsmi_Disconnect.Enabled = false;
                            this.tlsBn_PauseScan.Enabled = false;
                            this.tlsBn_StartScan.Enabled = true;
                        }
                        break;
                    // After Reconnect the dictionaries from the first Initialize are kept. The
                    // indicators are redrawn and scanning starts directly, without queuing
                    // Initialize.
                    case MsgFlag.Reconnect:
                        //连接后会出现重初始化控制指示器
                        m_MainWindow.EditIndicator(bms.Parallel,bms.RealParallel);
                        PostConnectedComplete(msg);
                        //如果当前操控台状态是连接成功则继续发送msgflage为initial的信息
                        if (bms.ConnectState ==ConnectState.ConsoleConnected)
                        {

                            this.m_bms.ScanEnable = true;
                            string strTask = MultiLanguages.GetItemName("tool_scan_start");
                            m_bkgWorker.SendMessage(this.m_msg.CreateMessage(MsgFlag.ScanModule, m_bms, strTask), false);

                        }
                        break;
                    case MsgFlag.Shift2Dev:
                        PostConnectedComplete(msg);
                        break;
                    // Builds every view from the data the Initialize task read. Field
                    // dictionaries, scan and power tables, the history view and the device tree
                    // come first, then the cell grid, indicators, parameters and controls. The
                    // three XML files are looked up by BatManageUnit.DevName under Startpath with
                    // a shared fallback, and the parameter and control fallbacks are written to
                    // the app log.
                    case MsgFlag.Initialize:
                        PwrCellInfo.InitialiseDict();
                        m_ScanDataWindow.InitialTables(bms.RealParallel, this.nMaxUnits, bms);
                        m_allPwrsStatusWindow.InitialTables();
                        m_HistoryDataWindow.InitializeHisDataView();
                        UpdateFrameStatus(ConnectStep.Initialized);
                        // update devicelistWindow's tree
                        m_deviceListWindow.InitializeInfoTree();                  
                        m_deviceListWindow.UpdateDevTreeView(bms);
                        //------------指示器图片读取并显示 
                        int iCellDataFieldIndex = PwrCellInfo.ListDevInfoDataFieldInfo.FindIndex(field => field.Key == "Cell Number");
                        if (iCellDataFieldIndex != -1)
                        {
                            DataFieldInfo CellNumField = PwrCellInfo.ListDevInfoDataFieldInfo[iCellDataFieldIndex];
                            string strCellCount = CellNumField.Value.ToString().Trim();
                            int numCellofIndicatorPic = PwrCellInfo.CellCount;
                            if (!int.TryParse(strCellCount, out numCellofIndicatorPic))
                                numCellofIndicatorPic = PwrCellInfo.CellCount;
                            this.m_cellsWindows.InitializeCellDataGridViewViaCellNum(numCellofIndicatorPic);
                        }
                        //---------新的指示器路径--------------------------------------
                        string strDevName = BatManageUnit.DevName;
                        // With DevName X this is Configs\Indicators\X_Indicator.xml;
                        // Configs\Indicator.xml is used when that file does not exist.
                        m_indicatorConfigPath = Startpath + "Indicators\\" + strDevName + "_Indicator.xml";
                        if (!System.IO.File.Exists(m_indicatorConfigPath))
                        {
                            m_indicatorConfigPath = Startpath + "Indicator.xml";
                        }

                        //如果是并联指示一定有num个设备显示指示器，如果是串联选中的设备显示
                        m_MainWindow.InitialIndicators(m_indicatorConfigPath, bms.RealParallel, false);                       
                        //传入当前的实数状态
                        m_MainWindow.EditIndicator(bms.Parallel,bms.RealParallel);
                        PwrCellInfo.InitialiseDict();
                        //----------参数视图-----------------------------
                        string strParamConfigPath = Startpath + "Params\\" + strDevName + "_ParameterConfig.xml";
                        if (!System.IO.File.Exists(strParamConfigPath))
                        {
                            strParamConfigPath = Startpath + "ParameterConfig.xml";
                            BatteryView.Utilities.AppLogUtilites.LogUtilities.SaveLog("使用默认的参数配置文件:" + strParamConfigPath);
                        }
                        // Parameters are loaded into the current unit. In parallel mode each of
                        // the MaxUnit units then gets the result of Copy(), so Bmus must hold at
                        // least MaxUnit entries. The view is built only after every unit has its
                        // parameters.
                        bms.CurrScaningBmu.BmuParams.InitialBmuParams(strParamConfigPath);
                        if (bms.Parallel){ 
                            for (int u = 0; u < bms.MaxUnit; u++)
                            {
                                bms.Bmus[u].BmuParams = bms.CurrScaningBmu.BmuParams.Copy();
                            }                           
                        }
                        this.m_ParameterSetWindow.InitializeParamView();
                        //--------控制量视图--------------------------
                        string strCtrlConfigPath = Startpath + "Controls\\" + strDevName + "_CtrlConfig.xml";
                        if (!System.IO.File.Exists(strCtrlConfigPath))
                        {
                            strCtrlConfigPath = Startpath + "CtrlConfig.xml";
                            BatteryView.Utilities.AppLogUtilites.LogUtilities.SaveLog("使用默认的控制量配置文件:" + strCtrlConfigPath);
                        }
                        // Controls follow the same order as the parameters: load into the current
                        // unit, per-unit Copy() in parallel mode, then build the view.
                        bms.CurrScaningBmu.BmuControls.InitialBmuControls(strCtrlConfigPath);
                        if (bms.Parallel){//初始化
                            for (int u = 0; u < bms.MaxUnit; u++)
                            {
                                bms.Bmus[u].BmuControls = bms.CurrScaningBmu.BmuControls.Copy();
                            }    
                               
                        }

                        this.m_CtrlSetWindow.InitializeCtrlView();
                        break;
                    case MsgFlag.ScanModule:
                        // Buttons follow ScanEnable as it was set before the task was queued: true
                        // leaves only pause enabled, false leaves only start enabled.
                        if (bms.ScanEnable)
                        {
                            tlsmi_StartScan.Enabled = false;
                            tlsBn_StartScan.Enabled = false;
                            tlsmi_PauseScan.Enabled = true;
                            tlsBn_PauseScan.Enabled = true;
                        }
                        else
                        {
                            tlsmi_StartScan.Enabled = true;
                            tlsBn_StartScan.Enabled = true;
                            tlsmi_PauseScan.Enabled = false;
                            tlsBn_PauseScan.Enabled = false;
                        }
                        break;
                    case MsgFlag.DeviceInfo:
                        m_deviceListWindow.UpdateDevTreeView(bms);
                        break;
                    case MsgFlag.Disconnect:
                        // A finished Disconnect resets the connect controls and, during a quit,
                        // starts the shutdown timer.
                        DisconnectFunc();
                        break;
                    case MsgFlag.GetPwrs:
                        BatManageSystem bms_2 = (BatManageSystem)msg.MsgArg;
                        BatManageUnit bmu_2 = bms_2.CurrScaningBmu;
                        // A finished GetPwrs only sets the status bar to Scanned.
                        this.UpdateFrameStatus(ConnectStep.Scanned);
                        break;
                    case MsgFlag.ScanOpt:
                        break;
                    case MsgFlag.CreateExcel:
                        break;
                    case MsgFlag.Console:
                        break;
                    default:
                        break;

                }
            }
            catch (System.Exception e)
            {
                // The original exception becomes the inner exception of a RalnovexFrontException, so
                // the message box shows its message together with this description.
                BatteryView.RalnovexPort.CmdTimeoutEventArgs arg = new BatteryView.RalnovexPort.CmdTimeoutEventArgs(new RalnovexFrontException(e, "执行命令时出错。"), null, null);
                SysTimeoutFunc(arg, null);
            }


        }


        //连接完成
        private void PostConnectedComplete(RalnovexMessage msg)
        {
            // Applies a connect-type result to the UI. LastUpdataError counts as connected for the
            // buttons, but views are refreshed only when the state is ConsoleConnected. ScanEnable
            // is cleared, so scanning stays off until a start request. The overload below, used by
            // the shift event, leaves ScanEnable alone and treats LastUpdataError as a failure.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            if (Ralnovex.Battery.ConnectState.ConsoleConnected == bms.ConnectState || bms.ConnectState == ConnectState.LastUpdataError)
            {
                tlsBn_Connect.Enabled = false;
                tlsBn_Disconnect.Enabled = true;
                tlsmi_Connect.Enabled = false;
                tlsmi_Disconnect.Enabled = true;                
                tlsBn_PauseScan.Enabled = false;
                tlsBn_StartScan.Enabled = true;
                tlsmi_PauseScan.Enabled = false;
                tlsmi_StartScan.Enabled = true;
                this.m_bms.ScanEnable = false;
                if (ConnectState.ConsoleConnected == bms.ConnectState)
                {
                    m_ParameterSetWindow.Refresh_param_after_connection();
                    m_CtrlSetWindow.Refresh_ctrl_after_connection();
                    m_VoltCurrWindow.InitialLines(this.nMaxUnits, bms.RealParallel);
                    m_VoltCurrWindow.ResetCurve(bms.RealParallel);
                    m_deviceListWindow.UpdateDevTreeView(bms);
                    // In real parallel mode, the device node, the power index and the default
                    // curve line are all reset to their starting values.
                    if (bms.RealParallel){
                        m_deviceListWindow.ResetDeviceNode();
                        bms.ResetPwrIndex();
                        m_VoltCurrWindow.DefaultLine();
                    }
                    else{

                    }
                    this.m_singleHistoryDataWindow.InitialHistoryWnd();
                    // DeviceIndex is 0-based, so index 0 is shown as module 1.
                    UpdateFrameStatus(ConnectStep.Connected);
                     tlslbl_CurrentDev.Text = MultiLanguages.GetItemName("battery_module") + ": " + (bms.CurrScaningBmu.DeviceIndex + 1).ToString();
                }
            }
            else
            {
                // Any other state restores the connect controls, disables start scan and enables
                // pause.
                tlsBn_Connect.Enabled = true;
                tlsBn_Disconnect.Enabled = false;
                tlsmi_Connect.Enabled = true;
                tlsmi_Disconnect.Enabled = false;
                tlsBn_PauseScan.Enabled = true;
                tlsBn_StartScan.Enabled = false;
                tlsmi_PauseScan.Enabled = true;
                tlsmi_StartScan.Enabled = false;
            }
        }

        private void PostConnectedComplete(Ralnovex.Battery.BatManageSystem bms)
        {
            // Same steps as the overload above, applied to a system reached through a device
            // switch.
            if (Ralnovex.Battery.ConnectState.ConsoleConnected == bms.ConnectState)
            {
                tlsBn_Connect.Enabled = false;
                tlsBn_Disconnect.Enabled = true;
                tlsmi_Connect.Enabled = false;
                tlsmi_Disconnect.Enabled = true;                
                tlsBn_PauseScan.Enabled = false;
                tlsBn_StartScan.Enabled = true;
                tlsmi_PauseScan.Enabled = false;
                tlsmi_StartScan.Enabled = true;

                m_ParameterSetWindow.Refresh_param_after_connection();
                m_CtrlSetWindow.Refresh_ctrl_after_connection();
                m_VoltCurrWindow.InitialLines(this.nMaxUnits, bms.RealParallel);
                m_VoltCurrWindow.ResetCurve(bms.RealParallel);
                m_deviceListWindow.UpdateDevTreeView(bms);
                if (bms.RealParallel) {
                    m_deviceListWindow.ResetDeviceNode();
                    bms.ResetPwrIndex();
                    m_VoltCurrWindow.DefaultLine();
                }
                else {

                }
                this.m_singleHistoryDataWindow.InitialHistoryWnd();
                UpdateFrameStatus(ConnectStep.Connected);
                tlslbl_CurrentDev.Text = MultiLanguages.GetItemName("battery_module") + ": " + (bms.CurrScaningBmu.DeviceIndex + 1).ToString();
            }
            else
            {
                tlsBn_Connect.Enabled = true;
                tlsBn_Disconnect.Enabled = false;
                tlsmi_Connect.Enabled = true;
                tlsmi_Disconnect.Enabled = false;
                tlsBn_PauseScan.Enabled = true;
                tlsBn_StartScan.Enabled = false;
                tlsmi_PauseScan.Enabled = true;
                tlsmi_StartScan.Enabled = false;
            }
            
        }

        #endregion
        /// <summary>
        /// Passed to the worker's constructor as its text output.
        /// </summary>
        private void DebugOut(string text)
        {
            m_debugoutWindow.SetText(text);
        }

        /// <summary>
        /// The menu and toolbar start/pause handlers are identical pairs. Each acts only when
        /// connected, writes ScanEnable before queuing ScanModule, and swaps the buttons only if
        /// SendMessage returns true. When it returns false the buttons stay as they were, but
        /// ScanEnable keeps its new value.
        /// </summary>
        private void tlsmi_StartScan_Click(object sender, EventArgs e)
        {
            if (m_bms.ConnectState == ConnectState.ConsoleConnected)
            {
                this.m_bms.ScanEnable = true;
                RalnovexMessage scanMsg = m_msg.CreateMessage(MsgFlag.ScanModule, m_bms, MultiLanguages.GetItemName("scanning"));
                if (m_bkgWorker.SendMessage(scanMsg, true))
                {
                    tlsmi_StartScan.Enabled = false;
                    tlsBn_StartScan.Enabled = false;
                    tlsmi_PauseScan.Enabled = true;
                    tlsBn_PauseScan.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Pause sends the same ScanModule flag as start; only ScanEnable being false tells it
        /// apart. Its description joins the pause and scan item names.
        /// </summary>
        private void tlsmi_PauseScan_Click(object sender, EventArgs e)
        {
            if (m_bms.ConnectState == ConnectState.ConsoleConnected)
            {
                m_bms.ScanEnable = false;
                RalnovexMessage pauseMsg = m_msg.CreateMessage(MsgFlag.ScanModule, m_bms, MultiLanguages.GetItemName("pause") + MultiLanguages.GetItemName("scan"));
                if (m_bkgWorker.SendMessage(pauseMsg, true))
                {
                    tlsmi_PauseScan.Enabled = false;
                    tlsBn_PauseScan.Enabled = false;
                    tlsmi_StartScan.Enabled = true;
                    tlsBn_StartScan.Enabled = true;
                }
            }

        }

        private void tlsBn_Connect_Click(object sender, EventArgs e)
        {
            Connect();
        }
        private void tlsmi_Disconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }
        /// <summary>
        /// Queues Disconnect without checking the result. The UI changes happen later, when the
        /// Disconnect case in MsgComplete calls DisconnectFunc.
        /// </summary>
        private void Disconnect()
        {
            //关闭下位机
            RalnovexMessage disconnectMsg = m_msg.CreateMessage(MsgFlag.Disconnect, m_bms, MultiLanguages.GetItemName("task_disconnecting"));
            if (!m_bkgWorker.SendMessage(disconnectMsg, true))
            {

            }
            //断开连接            
        }
        private void tlsBn_Disconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }
        //当关闭时会清空窗体内数据
        public void DisconnectFunc()
        {
            // Called when Disconnect completes. Only the connect and disconnect controls are
            // reset; the scan buttons are left as they were. During a quit, m_bRealClose is set
            // first so that the Close from M_shutTimer_Tick passes FormClosing without another
            // prompt.
            tlsBn_Connect.Enabled = true;
            tlsBn_Disconnect.Enabled = false;
            tlsmi_Connect.Enabled = true;
            tlsmi_Disconnect.Enabled = false;
            UpdateFrameStatus(ConnectStep.Disconnected);
            if (m_QuitFlg)
            {
                this.m_bRealClose = true;
                m_shutTimer = new System.Windows.Forms.Timer();
                m_shutTimer.Interval = 500;
                m_shutTimer.Tick += M_shutTimer_Tick;
                m_shutTimer.Start();
            }           
        }

        /// <summary>
        /// On each 500 ms tick: tells the worker loop to stop, disposes the worker once it is no
        /// longer busy, and closes the form.
        /// </summary>
        private void M_shutTimer_Tick(object sender, EventArgs e)
        {
            this.m_bkgWorker.BkgWorkRunningFlag = false;
            if(!this.m_bkgWorker.IsBusy)
                this.m_bkgWorker.Dispose();
            this.Close();
        }


        private void tlsBn_StartScan_Click(object sender, EventArgs e)
        {
            if (m_bms.ConnectState == ConnectState.ConsoleConnected)
            {
                this.m_bms.ScanEnable = true;
                RalnovexMessage scanMsg = m_msg.CreateMessage(MsgFlag.ScanModule, m_bms, MultiLanguages.GetItemName("scanning"));
                if (m_bkgWorker.SendMessage(scanMsg, true))
                {
                    tlsmi_StartScan.Enabled = false;
                    tlsBn_StartScan.Enabled = false;
                    tlsmi_PauseScan.Enabled = true;
                    tlsBn_PauseScan.Enabled = true;
                }
            }
        }

        private void tlsBn_PauseScan_Click(object sender, EventArgs e)
        {
            if (m_bms.ConnectState == ConnectState.ConsoleConnected)
            {
                this.m_bms.ScanEnable = false;
                RalnovexMessage pauseMsg = m_msg.CreateMessage(MsgFlag.ScanModule, m_bms, MultiLanguages.GetItemName("pause") + MultiLanguages.GetItemName("scan"));
                if (m_bkgWorker.SendMessage(pauseMsg, true))
                {
                    tlsmi_PauseScan.Enabled = false;
                    tlsBn_PauseScan.Enabled = false;
                    tlsmi_StartScan.Enabled = true;
                    tlsBn_StartScan.Enabled = true;
                }
            }
        }

        private void tlsBn_OptionSet_Click(object sender, EventArgs e)
        {
            OptionSet();
        }

        private void tlsmi_ScanOption_Click(object sender, EventArgs e)
        {
            OptionSet();
        }
        //选项设置界面
        private void OptionSet()
        {
            // Builds a new modal options window each time and keeps the reference so a later
            // language change can update it.
            m_optsWnd = new Options_Window(m_bms, m_bkgWorker);
            m_optsWnd.ShowDialog();  
        }
        /// <summary>
        /// 当设备列表设置新设备或者指定某个设备时进行的缺省界面调整
        /// </summary>
        /// <param name="nDevIdx"></param>
        public void UpdateMainFrameStatus(int nDevIdx)
        {
            // Device 0 in a system that is both Parallel and RealParallel shows the all-powers
            // window; any other index or mode hides it. For example, nDevIdx 2 hides it, sets the
            // label to module 3, and then points the control and parameter views at device 2 and
            // rebuilds them.
            if (nDevIdx==0&&this.m_bms.Parallel&& this.m_bms.RealParallel)
            {
                this.m_allPwrsStatusWindow.Show();
            }
            else
            {
                m_allPwrsStatusWindow.Hide();
            }
            tlslbl_CurrentDev.Text = MultiLanguages.GetItemName("battery_module") + ": " + (nDevIdx+1).ToString();
            this.m_CtrlSetWindow.CurrentDevIdx = nDevIdx;
            m_CtrlSetWindow.InitializeCtrlView();


            this.m_ParameterSetWindow.CurrentDevIdx = nDevIdx;
            m_ParameterSetWindow.InitializeParamView();
        }

        private void UpdateFrameStatus(string strMsgDescrib)
        {
            // Shows raw text from the worker's task description. It does not change m_step, so a
            // language switch redraws the last ConnectStep rather than this text.
            tls_FrameStatus.Text = strMsgDescrib;
        }

        private void UpdateFrameStatus(ConnectStep step)
        {
            // Stores the step first so UpDateAllWindowLanguage can show it again in the new
            // language. The text comes from the literals below, not from MultiLanguages items.
            m_step = step;
            string strMsg = string.Empty;
            // Only CHS and EN have text; any other language leaves the label empty.
            switch (MultiLanguages.Language)
            {
                case Language.CHS:

                    switch (step)
                    {
                        case ConnectStep.preInitializing:
                            strMsg = "正在预初始化...";
                            break;
                        case ConnectStep.preInitialized:
                            strMsg = "就绪.";
                            break;
                        case ConnectStep.Ready:
                            strMsg = "就绪.";
                            break;
                        case ConnectStep.Connecting:
                            strMsg = "正在连接到电池组管理系统...";
                            break;
                        case ConnectStep.Connected:
                            strMsg = "已连接到电池组管理系统.";
                            break;
                        case ConnectStep.Initializing:
                            strMsg = "正在初始化...";
                            break;
                        case ConnectStep.Initialized:
                            strMsg = "已初始化.";
                            break;
                        case ConnectStep.Scanned:
                            strMsg = "扫描完成.";
                            break;
                        case ConnectStep.Disconnected:
                            strMsg = "已断开电池组管理系统.";
                            break;
                        case ConnectStep.Timeout:
                            strMsg = "超时.";
                            break;
                        case ConnectStep.SaveLog:
                            strMsg = "正保存数据记录...";
                            break;
                    }
                    break;
                case Language.EN:
                    switch (step)
                    {
                        case ConnectStep.preInitializing:
                            strMsg = "Pre-initializing...";
                            break;
                        case ConnectStep.preInitialized:
                            strMsg = "Ready.";
                            break;
                        case ConnectStep.Ready:
                            strMsg = "Ready.";
                            break;
                        case ConnectStep.Connecting:
                            strMsg = "Connecting to Battery Management System...";
                            break;
                        case ConnectStep.Connected:
                            strMsg = "Connected to Battery Management System.";
                            break;
                        case ConnectStep.Initializing:
                            strMsg = "Initializing...";
                            break;
                        case ConnectStep.Initialized:
                            strMsg = "Initialized.";
                            break;
                        case ConnectStep.Scanned:
                            strMsg = "Scanned.";
                            break;
                        case ConnectStep.Disconnected:
                            strMsg = "Disconnected from Battery Management System.";
                            break;
                        case ConnectStep.Timeout:
                            strMsg = "Timeout.";
                            break;
                        case ConnectStep.SaveLog:
                            strMsg = "Saving Data log...";
                            break;
                    }
                    break;

            }


            tls_FrameStatus.Text = strMsg;
        }

        public void StopScan()
        {

            // Resets only the scan controls; ScanEnable and the worker queue are left untouched.
            tlsBn_StartScan.Enabled = true;
            tlsBn_PauseScan.Enabled = false;
            tlsmi_StartScan.Enabled = true;
            tlsmi_PauseScan.Enabled = false;

        }
        /// <summary>
        /// 设置所有窗口可显示,为了解决点小圆点时窗口不产生的问题
        /// </summary>
        private void SetAllWindowVisible()
        {

            tlsmi_Toolbar.Checked = true;//工具条

            tlsmi_DeviceListWnd.Checked = true;
            tlsmi_cellsWnd.Checked = true;
            // Parallel-only and login-gated items start hidden. Connect and tlsmi_AdmLogin_Click
            // reveal them later.
            tlsmi_PwrsInfoWnd.Visible = false;
            tlsmi_ScanDataWnd.Checked = false;
            tlsmi_HistoryDataWnd.Visible = true;
            tlsmi_ParameterSetWnd.Visible = false;
            tlsmi_ParameterSetWnd.Checked = false;
            tlsmi_CtrlSetWnd.Visible = false;
            tlsmi_CtrlSetWnd.Checked = false;
            toolStripSeparator2.Visible = false;
            tlsmi_ConsoleInterWnd.Visible = false;//输入指令
            tlsmi_DebugoutWnd.Visible = false;//控制台输出
            tlsmi_StringoutWnd.Visible = false;//语句输出
            tlsmi_ConsoleInterWnd.Checked = false;//输入指令
            tlsmi_DebugoutWnd.Checked = false;//控制台输出
            tlsmi_StringoutWnd.Checked = false;//语句输出
        }
        /// <summary>
        /// 显隐菜单
        /// </summary>
        private void tlsmi_Toolbar_Click(object sender, EventArgs e)
        {
            // Checked is the only record of the toolbar's visibility, so the two are always
            // flipped together.
            if (tlsmi_Toolbar.Checked)
            {
                toolStrip1.Visible = false;
                tlsmi_Toolbar.Checked = false;
            }
            else
            {
                toolStrip1.Visible = true;
                tlsmi_Toolbar.Checked = true;
            }
        }
        private void tlsmi_DeviceListWnd_Click(object sender, EventArgs e)
        {
            // Each window toggle reads its menu item's Checked to choose Hide or Show, so Checked
            // must match the window. The write-only properties further down let other code set
            // Checked without showing or hiding anything.
            if (tlsmi_DeviceListWnd.Checked)
            {
                this.m_deviceListWindow.Hide();
                tlsmi_DeviceListWnd.Checked = false;
            }
            else
            {
                this.m_deviceListWindow.Show();
                tlsmi_DeviceListWnd.Checked = true;
            }
        }

        private void tlsmi_PwrsInfoWnd_Click(object sender, EventArgs e)
        {
            if (this.tlsmi_PwrsInfoWnd.Checked)
            {
                this.m_allPwrsStatusWindow.Hide();
                tlsmi_PwrsInfoWnd.Checked = false;
            }
            else
            {
                this.m_allPwrsStatusWindow.Show();
                tlsmi_PwrsInfoWnd.Checked = true;
            }
        }

        private void tlsmi_SysStatusWnd_Click(object sender, EventArgs e)
        {

        }
        private void tlsmi_ScanDataWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_ScanDataWnd.Checked)
            {
                m_ScanDataWindow.Hide();
                tlsmi_ScanDataWnd.Checked = false;
            }
            else
            {
                m_ScanDataWindow.Show();
                tlsmi_ScanDataWnd.Checked = true;
            }
        }
        private void tlsmi_HistoryDataWnd_Click(object sender, EventArgs e)
        {
            // A parallel connect hides the single history window and a series connect the per-unit
            // one, so the history entry toggles the window of the connected mode.
            DockContent historyWindow = _bParallel ? (DockContent)m_HistoryDataWindow : m_singleHistoryDataWindow;
            if (tlsmi_HistoryDataWnd.Checked)
            {
                historyWindow.Hide();
                tlsmi_HistoryDataWnd.Checked = false;
            }
            else
            {
                // The history window gets its place in dockPanel1 the first time it is shown here.
                // The other toggles call a plain Show on windows already placed in the panel by
                // Load, Connect or login.
                historyWindow.Show(this.dockPanel1);
                tlsmi_HistoryDataWnd.Checked = true;
            }
        }
        private void tlsmi_ParameterSetWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_ParameterSetWnd.Checked)
            {
                m_ParameterSetWindow.Hide();
                tlsmi_ParameterSetWnd.Checked = false;
            }
            else
            {
                m_ParameterSetWindow.Show();
                tlsmi_ParameterSetWnd.Checked = true;
            }
        }
        private void tlsmi_CtrlSetWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_CtrlSetWnd.Checked)
            {
                m_CtrlSetWindow.Hide();
                tlsmi_CtrlSetWnd.Checked = false;
            }
            else
            {
                // The control window is shown with dockPanel1 explicitly, unlike the parameter
                // window toggle above.
                this.m_CtrlSetWindow.Show(dockPanel1);
                tlsmi_CtrlSetWnd.Checked = true;
            }
        }
        private void tlsmi_ConsoleInterWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_ConsoleInterWnd.Checked)
            {
                this.m_ConsoleInputWindow.Hide();
                tlsmi_ConsoleInterWnd.Checked = false;
            }
            else
            {
                this.m_ConsoleInputWindow.Show();
                tlsmi_ConsoleInterWnd.Checked = true;
            }
        }
        private void tlsmi_DebugoutWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_DebugoutWnd.Checked)
            {
                m_debugoutWindow.Hide();
                tlsmi_DebugoutWnd.Checked = false;
            }
            else
            {
                m_debugoutWindow.Show();
                tlsmi_DebugoutWnd.Checked = true;
            }
        }

        private void tlsmi_ConsoleoutWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_StringoutWnd.Checked)
            {
                m_stringOutputWindow.Hide();
                tlsmi_StringoutWnd.Checked = false;
            }
            else
            {
                m_stringOutputWindow.Show();
                tlsmi_StringoutWnd.Checked = true;
            }
        }
        private void tlsmi_VolCurWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_VolCurWnd.Checked)
            {
                m_VoltCurrWindow.Hide();
                tlsmi_VolCurWnd.Checked = false;
            }
            else
            {
                m_VoltCurrWindow.Show();
                tlsmi_VolCurWnd.Checked = true;
            }
        }

        private void tlsmi_totalVolCurWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_totalVolCurWnd.Checked)
            {
                m_TotalVoltCurrWindow.Hide();
                tlsmi_totalVolCurWnd.Checked = false;
            }
            else
            {
                m_TotalVoltCurrWindow.Show();
                tlsmi_totalVolCurWnd.Checked = true;
            }
        }
        private void tlsmi_EventReportWnd_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Write-only setters that update a menu tick without touching its window.
        /// </summary>
        public bool tlsmi_DeviceListWndChk
        {
            set
            {
                tlsmi_DeviceListWnd.Checked = value;
            }
        }
        public bool tlsmi_PwrsInfoWndChk
        {
            set
            {
                tlsmi_PwrsInfoWnd.Checked = value;
            }
        }
        public bool tlsmi_ScanDataWndChk
        {
            set
            {
                tlsmi_ScanDataWnd.Checked = value;
            }
        }
        public bool tlsmi_HistoryDataWndChk
        {
            set
            {
                tlsmi_HistoryDataWnd.Checked = value;
            }
        }
        public bool tlsmi_ParamSetWndChk
        {
            set
            {
                tlsmi_ParameterSetWnd.Checked = value;
            }
        }
        public bool tlsmi_CtrlSetWndChk
        {
            set
            {
                tlsmi_CtrlSetWnd.Checked = value;
            }
        }
        public bool tlsmi_ConsoleInterWndChk
        {
            set
            {
                tlsmi_ConsoleInterWnd.Checked = value;
            }
        }
        public bool tlsmi_DebugOutWndChk
        {
            set
            {
                tlsmi_DebugoutWnd.Checked = value;
            }
        }
        public bool tlsmi_ConsoleoutWndChk
        {
            set
            {
                tlsmi_StringoutWnd.Checked = value;
            }
        }
        public bool tlsmi_TotalVolCurWndChk
        {
            set
            {
                tlsmi_totalVolCurWnd.Checked = value;
            }
        }
        public bool tlsmi_VolCurWndChk
        {
            set
            {
                tlsmi_VolCurWnd.Checked = value;
            }
        }
        public bool tlsmi_EventReportWndChk
        {
            set
            {
                tlsmi_EventReportWnd.Checked = value;
            }
        }
        public bool tlsmi_SystemStatusWndChk
        {
            set
            {
                tlsmi_SysStatusWnd.Checked = value;
            }
        }

        //退出退出功能
        private void tlsmi_Quit_Click(object sender, EventArgs e)
        {
            // Set before the prompt so FormClosing cancels any close that arrives during this
            // quit; choosing Cancel clears it again.
            this.m_bQuitViaMenu = true;
            if (DialogResult.Cancel == MessageBox.Show(MultiLanguages.GetItemName(m_language, "quit"),
                MultiLanguages.GetItemName(m_language, "info"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information))
            {
                m_bQuitViaMenu = false;
            }
            else
            {
                //如果连接状态是连接成功 则 执行断开连接的操作
                if (m_bms.ConnectState == ConnectState.ConsoleConnected)
                {
                    RalnovexMessage disconnectMsg = this.m_msg.CreateMessage(
                        MsgFlag.Disconnect, m_bms, MultiLanguages.GetItemName("disconnect"));
                    // Queued tasks are dropped first so Disconnect is not delayed behind them.
                    // Closing then waits until DisconnectFunc sees m_QuitFlg.
                    this.m_bkgWorker.ClearMessageList();
                    this.m_bkgWorker.SendMessage(disconnectMsg, true);
                    this.m_QuitFlg = true;
                }
                else
                {
                    // When not connected there is nothing to shut down, so the close is marked
                    // final and happens at once.
                    m_bRealClose = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// 用户登陆信息
        /// 当信息为空时出现登陆界面，出现登陆界面需要用户输入正确的登陆名和密码
        /// 当信息不为空时出现登陆登陆后已注销选项界面，出现登陆后已注销界面是因为登陆界面右击了注销选项
        /// 当信息不为空时出现登陆界面
        /// </summary>
        private void tlsmi_AdmLogin_Click(object sender, EventArgs e)
        {
            // Acts as a logout when a user is logged in: the flag is cleared, the menu text
            // returns to Login, and that user's windows are hidden. Otherwise it shows the login
            // dialog. Isuser0 reveals the parameter and control windows; Isuser1 reveals those
            // plus the console, string and debug windows; a cancelled login changes nothing.
            if (m_loginDlg.Isuser0 || m_loginDlg.Isuser1)
            {
                if (m_loginDlg.Isuser0)
                {
                    tlsmi_AdmLogin.Text = m_loginDlg.Login;
                    m_loginDlg.Isuser0 = false;
                    tlsmi_ParameterSetWnd.Visible = false;
                    m_ParameterSetWindow.Hide();
                    tlsmi_CtrlSetWnd.Visible = false;
                    m_CtrlSetWindow.Hide();
                }
                else if (m_loginDlg.Isuser1)
                {
                    tlsmi_AdmLogin.Text = m_loginDlg.Login;
                    m_loginDlg.Isuser1 = false;
                    toolStripSeparator2.Visible = false;
                    tlsmi_ConsoleInterWnd.Visible = false;
                    m_ConsoleInputWindow.Hide();
                    tlsmi_StringoutWnd.Visible = false;
                    m_stringOutputWindow.Hide();
                    tlsmi_DebugoutWnd.Visible = false;
                    m_debugoutWindow.Hide();
                    tlsmi_ParameterSetWnd.Visible = false;
                    m_ParameterSetWindow.Hide();
                    tlsmi_CtrlSetWnd.Visible = false;
                    m_CtrlSetWindow.Hide();
                }
            }
            else if (!m_loginDlg.Isuser0 && !m_loginDlg.Isuser1)
            {
                m_loginDlg.StartPosition = FormStartPosition.CenterParent;
                // The password box is emptied before every login attempt.
                m_loginDlg.ClearPassword();
                m_loginDlg.ShowDialog();
                if (m_loginDlg.Isuser0)
                {
                    //仅仅不显示分节符
                    toolStripSeparator2.Visible = false;//分割线
                    tlsmi_ConsoleInterWnd.Visible = false;//指令窗口
                    tlsmi_StringoutWnd.Visible = false;//语句窗口
                    tlsmi_DebugoutWnd.Visible = false;//dubug窗口                    
                    tlsmi_ParameterSetWnd.Visible = true;//参数配置窗口                   
                    m_ParameterSetWindow.Show(this.dockPanel1);
                    tlsmi_CtrlSetWnd.Visible = true;//控制指令窗口 
                                                    
                    m_CtrlSetWindow.Show(this.dockPanel1);

                    // The menu item now offers logout, using the text the dialog holds for that
                    // user.
                    tlsmi_AdmLogin.Text = m_loginDlg.Quituser0;
                    m_loginDlg.Visible = false;
                }
                else if (m_loginDlg.Isuser1)
                {
                    toolStripSeparator2.Visible = true;
                    tlsmi_ConsoleInterWnd.Visible = true;
                    m_ConsoleInputWindow.Show(this.dockPanel1);
                    tlsmi_StringoutWnd.Enabled = true;
                    tlsmi_StringoutWnd.Visible = true;
                    m_stringOutputWindow.Show(this.dockPanel1);
                    tlsmi_DebugoutWnd.Enabled = true;
                    tlsmi_DebugoutWnd.Visible = true;
                    m_debugoutWindow.Show(this.dockPanel1);
                    tlsmi_ParameterSetWnd.Visible = true;
                    m_ParameterSetWindow.Show(this.dockPanel1);
                    tlsmi_CtrlSetWnd.Visible = true;
                    m_CtrlSetWindow.Show(this.dockPanel1);

                    tlsmi_AdmLogin.Text = m_loginDlg.Quituser1;
                    m_loginDlg.Visible = false;
                }
            }

        }

        private void tlsmi_About_Click(object sender, EventArgs e)
        {
            // Modeless, and a new dialog is built on each click.
            AboutDialog ab = new AboutDialog();
            ab.Show();
        }

        //目的：系统时间显示 
        private void CellScanTimer_Tick(object sender, EventArgs e)
        {
            // Ticks once a second (SystemTimer interval 1000) and shows local time as yyyy-MM-dd
            // HH:mm:ss.
            tlslblTime.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private void MainFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A final close (m_bRealClose) always goes through, and a close during a menu quit is
            // cancelled. Otherwise the user is asked. A confirmed close while connected is also
            // cancelled: Disconnect is queued and m_QuitFlg set, so DisconnectFunc closes the form
            // later. Only a confirmed close while not connected is let through directly.
            if (!m_bRealClose)
            {

                if (!m_bQuitViaMenu)
                {
                    if (DialogResult.Cancel == MessageBox.Show(MultiLanguages.GetItemName(m_language, "quit"), MultiLanguages.GetItemName(m_language, "information"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information))
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        if (m_bms.ConnectState == ConnectState.ConsoleConnected)
                        {
                            RalnovexMessage disconnectMsg = this.m_msg.CreateMessage(MsgFlag.Disconnect, m_bms, MultiLanguages.GetItemName("task_disconnecting"));
                            if (m_bkgWorker.SendMessage(disconnectMsg, true))
                            {

                            }
                            this.m_QuitFlg = true;
                            e.Cancel = true;
                        }
                        else
                            e.Cancel = false;
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else {
                // A final close only stamps the time label.
                tlslblTime.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        #endregion

        #region catch war file---升级

        private void tlsmi_Update_Click(object sender, EventArgs e)
        {
            // Builds a new modal update window each time; m_UpdateWnd is not used here.
            Update_Window updialog = new Update_Window(this, this.m_bms, this.m_bkgWorker, this.m_stringOutputWindow);
            updialog.ShowDialog();
        }

        #endregion

        #region 保存excel
        private void SaveExcelComplete(IAsyncResult iar)
        {
        }
        #endregion        
         #region 语言切换窗口

        #endregion
              
        // 简体中文
        private void tlsmi_CHS_Click(object sender, EventArgs e)
        {
            //设置要显示哪种语言的语言资源
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("zh-CN");
            // The thread's UI culture, m_language, the menu ticks and the static
            // MultiLanguages.Language are all switched before the refresh. UpdateFrameStatus
            // switches on MultiLanguages.Language, so it must already hold the new value.
            m_language = Language.CHS;
            tlsmi_CHS.Checked = true;
            tlsmi_EN.Checked = false;
            MultiLanguages.Language = Language.CHS;
            UpDataMainFormUILanguage();
        }
        //英文
        private void tlsmi_EN_Click(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en");
            m_language = Language.EN;
            tlsmi_EN.Checked = true;
            tlsmi_CHS.Checked = false;
            MultiLanguages.Language = Language.EN;

            UpDataMainFormUILanguage();
        }


        private void UpDataMainFormUILanguage()
        {
            // Only delegates; all window text is redone in UpDateAllWindowLanguage.
            UpDateAllWindowLanguage();//更新当前主窗体打开着所有窗口的语
        }
        //更新窗口语言
        private void UpDateAllWindowLanguage()
        {
            //FrameStatus
            UpdateFrameStatus(this.m_step);
            //xialaTool
            文件ToolStripMenuItem.Text = MultiLanguages.GetItemName("file");
            // Menu and toolbar texts come from MultiLanguages item keys. tlsmi_AdmLogin gets a
            // default here that the login-state block below replaces.
            tlsmi_Connect.Text = MultiLanguages.GetItemName("menu_connect");
            tlsmi_Disconnect.Text = MultiLanguages.GetItemName("menu_disconnect");
            tlsmi_Quit.Text = MultiLanguages.GetItemName("menu_quit");

            tlsmi_run.Text = MultiLanguages.GetItemName("run");
            tlsmi_StartScan.Text = MultiLanguages.GetItemName("menu_scan_start");
            tlsmi_PauseScan.Text = MultiLanguages.GetItemName("menu_scan_pause");

            tlsBn_Connect.Text = MultiLanguages.GetItemName("menu_connect");
            tlsBn_Disconnect.Text = MultiLanguages.GetItemName("menu_disconnect");
            tlsBn_StartScan.Text = MultiLanguages.GetItemName("tool_scan_start");
            tlsBn_PauseScan.Text = MultiLanguages.GetItemName("tool_scan_pause");

            tlsmi_Wnd.Text = MultiLanguages.GetItemName("window");
            tlsmi_Toolbar.Text = MultiLanguages.GetItemName("tool_bar");
            tlsmi_DeviceListWnd.Text = MultiLanguages.GetItemName("device_list_window");
            tlsmi_cellsWnd.Text = MultiLanguages.GetItemName("cell_information_window");
            tlsmi_PwrsInfoWnd.Text = MultiLanguages.GetItemName("power_information_window");
            tlsmi_ScanDataWnd.Text = MultiLanguages.GetItemName("scan_window");
            tlsmi_HistoryDataWnd.Text = MultiLanguages.GetItemName("history_data_window");
            tlsmi_ParameterSetWnd.Text = MultiLanguages.GetItemName("parameter_set_window");
            tlsmi_CtrlSetWnd.Text = MultiLanguages.GetItemName("control_set_window");
            tlsmi_VolCurWnd.Text = MultiLanguages.GetItemName("voltage_current_window");
            tlsmi_totalVolCurWnd.Text = MultiLanguages.GetItemName("total_voltage_current_window");
            tlsmi_ConsoleInterWnd.Text = MultiLanguages.GetItemName("console_window");
            tlsmi_DebugoutWnd.Text = MultiLanguages.GetItemName("debug_window");
            tlsmi_StringoutWnd.Text = MultiLanguages.GetItemName("string_window");

            tlsmi_Options.Text = MultiLanguages.GetItemName("menu_option");
            tlsmi_AdmLogin.Text = MultiLanguages.GetItemName("login");
            tlsmi_ScanOption.Text = MultiLanguages.GetItemName("option_scan");
            tlsmi_Update.Text = MultiLanguages.GetItemName("option_update");
            tlsmi_Rateset.Text = MultiLanguages.GetItemName("option_baud_set");
            tlsmi_CtrlPane.Text = MultiLanguages.GetItemName("control_pane");
            tlsmi_wcmfc_Window.Text = MultiLanguages.GetItemName("coulmosfaildlg");
            tlsmi_language.Text = MultiLanguages.GetItemName("menu_language");
            tlsmi_CHS.Text = MultiLanguages.GetItemName("language_chinese");
            tlsmi_EN.Text = MultiLanguages.GetItemName("language_english");
            tlsmi_About.Text = MultiLanguages.GetItemName("menu_about");
            // 正则表达式 提取当前模块编号
            string strModuleNo = string.Empty;
            // The lookbehind takes the number after a colon and whitespace, so "Battery
            // module: 13" keeps 13 and the label is rebuilt in the new language. With no match, the
            // number is left blank.
            Regex regex = new Regex(@"(?<=(:\s+))\d+");
            Match match = regex.Match(tlslbl_CurrentDev.Text);
            if (match.Success)
                strModuleNo = match.Value;
            tlslbl_CurrentDev.Text = MultiLanguages.GetItemName("battery_module") + ": " + strModuleNo;
            // The login menu text follows the state: Login when nobody is logged in, otherwise
            // that user's logout text.
            if (!m_loginDlg.Isuser0 && !m_loginDlg.Isuser1)
            {
                tlsmi_AdmLogin.Text = m_loginDlg.Login;
            }
            else if (m_loginDlg.Isuser0)
            {
                tlsmi_AdmLogin.Text = m_loginDlg.Quituser0;
            }
            else if (m_loginDlg.Isuser1)
            {
                tlsmi_AdmLogin.Text = m_loginDlg.Quituser1;
            }

            
           
            // Child windows are refreshed one by one. The ones checked for null include m_optsWnd,
            // which stays null until the options dialog first opens.
            this.m_deviceListWindow.UpDateLanguage(m_language);
            this.m_MainWindow.UpdateLanguage();
            this.m_cellsWindows.UpdateUILanguage();
            if (m_allPwrsStatusWindow != null)
            {
                this.m_allPwrsStatusWindow.UpdateLanguage();
            }
            this.m_ScanDataWindow.UpdateLanguage();
            // Reading Handle creates the connect dialog's window handle if it does not exist yet;
            // the value itself is not used.
            IntPtr ip = this.cntDialog.Handle;
            if (this.m_HistoryDataWindow != null)
                this.m_HistoryDataWindow.UpdateUILanguage();
            if (this.m_singleHistoryDataWindow != null)
                this.m_singleHistoryDataWindow.UpdateUILanguage();
            this.m_ParameterSetWindow.UpdateUILanguage();
            this.m_CtrlSetWindow.UpdateUILanguage();
            if (this.m_loginDlg != null)
            {
                this.m_loginDlg.UpdateUILanguage();
            }
            this.m_VoltCurrWindow.UpdateUILanguage();
            if (this.m_optsWnd != null)
                this.m_optsWnd.UpdateUILanguage();
            if (this.m_TotalVoltCurrWindow != null)
                this.m_TotalVoltCurrWindow.UpdateUILanguage();
            if (this.m_UpdateWnd != null)
                this.m_UpdateWnd.UpdateUILanguage();
            if (this.m_configRateWnd != null)
                this.m_configRateWnd.UpdateUILanguage(this.m_language);
            if (this.m_ConsoleInputWindow != null)
                this.m_ConsoleInputWindow.UpdateLanguage();
            if (this.m_stringOutputWindow != null)
                this.m_stringOutputWindow.UpdateLanguage();
            if (this.m_debugoutWindow != null)
                this.m_debugoutWindow.UpdateLanguage();
        }

        #region 配置波特率
        private void tlsmi_Rateset_Click(object sender, EventArgs e)
        {
            // Reuses the single baud-rate window built in the constructor.
            m_configRateWnd.ResetConfigrateWindow();
        }
        #endregion

        #region 单体窗口显隐
        private void tlsmi_cellsWnd_Click(object sender, EventArgs e)
        {
            if (tlsmi_cellsWnd.Checked)
            {
                m_cellsWindows.Hide();
                tlsmi_cellsWnd.Checked = false;
            }
            else
            {
                m_cellsWindows.Show();
                tlsmi_cellsWnd.Checked = true;
            }
        }
        #endregion

        private void button1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 点击显示控制面板
        /// </summary>
        private void tlsmi_CtrlPane_Click(object sender, EventArgs e)
        {
            // Picks the control pane file. When connected it is
            // Configs\Controls\<DevName>_SetItem.xml; otherwise, or when that file is missing,
            // Configs\SetItem.xml is used. The log entry is written whenever the first choice does
            // not exist.
            string ConPaneXmlPath = Startpath + "SetItem.xml";
            if (m_bms.ConnectState == ConnectState.ConsoleConnected)
                ConPaneXmlPath = Startpath+"Controls\\"+ BatManageUnit.DevName + "_SetItem.xml";
            if (!System.IO.File.Exists(ConPaneXmlPath))
            {
                ConPaneXmlPath = Startpath + "SetItem.xml";
                BatteryView.Utilities.AppLogUtilites.LogUtilities.SaveLog("使用默认的控制面板控制文件:" + ConPaneXmlPath);
            }
            // Modal dialog that receives the shared model, the worker and the string output
            // window, like the other setting windows.
            Dialogs.CtrlPane.ControlDialog cd = new Dialogs.CtrlPane.ControlDialog(this.m_bms, ConPaneXmlPath, this.m_bkgWorker, this, this.m_stringOutputWindow);

            cd.ShowDialog();
        }

        private void tlsmi_wcmfc_Window_Click(object sender, EventArgs e)
        {
            // Modal dialog that receives the same shared objects as the control pane.
            CoulMosFailDialog coulMosFailDlg = new CoulMosFailDialog(this, this.m_bms, this.m_bkgWorker, this.m_stringOutputWindow);
            coulMosFailDlg.ShowDialog();
        }
    }
}
