/*
 * Runs a queued command loop against a battery management device over one shared serial command
 * object. SendMessage adds RalnovexMessage objects to a list capped at eight, with urgent ones
 * first. DoWork polls that list every 100 ms, dispatches the first entry by MsgFlag and removes it
 * after its handler returns. The scan, history and history-item timers only re-post messages, so
 * their work also runs on the worker thread. Scan rows pass through two swappable queues to a
 * SaveDataWork thread that writes NPOI workbooks. Most failures go through CmdtimeoutProcess,
 * which stops the timers, empties the list and raises the timeout event.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EquipmentTest.Utilities;
using System.Threading;
using System.Data;
using System.Xml;
using BatteryView;
using BatteryView.Dialogs;
using BatteryView.Dialogs.BarCodeDialog;
using BatteryView.Utilities;

using XmlUtilities;

using NpoiUtilities = BatteryView.Utilities.NPOIUtilities;
using RalnovexPort = BatteryView.RalnovexPort;
using RalnovexException = BatteryView.RalnovexException;
using RalnovexSerialPort = BatteryView.RalnovexPort.RalnovexSerialPort;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Timer = System.Threading.Timer;

namespace Ralnovex.Battery
{
    public class MsgBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// Signature of the callback that DoWork uses to publish each message's strMsgDsc just
        /// before dispatching it; it runs on the worker thread, inside the msglockobj lock.
        /// </summary>
        public delegate void CurrentTaskOutputHandle(String strMsgDesc);

        private CurrentTaskOutputHandle _currentTaskOutput = null;

        /// <summary>
        /// Write-only setter for that callback. DoWork calls it without a null check for every
        /// dequeued message, so it has to be assigned before the worker starts processing.
        /// </summary>
        public CurrentTaskOutputHandle CurrentTaskOutput
        {
            set { this._currentTaskOutput = value; }
        }

        /// <summary>
        /// Passes both output callbacks straight to the serial command object created in the
        /// constructor, so this can be called before a Connect message opens any port.
        /// </summary>
        public void SetRalnovexSerialPortStringOutHandle(RalnovexPort.RalnovexPortBase.StringOutputHandle stringoutput,
            RalnovexPort.RalnovexPortBase.StringOutputHandle debugout)
        {
            m_ralnovexCommand.Stringoutputcallback = stringoutput;
            m_ralnovexCommand.Debugoutputcallback = debugout;
        }

        public delegate void DebugOutput(String strdebug);

        /// <summary>
        /// Every handler, the save thread and SendMessage call this without a null check, so the
        /// constructor argument has to be a real delegate.
        /// </summary>
        public DebugOutput _debugout;

        /// <summary>
        /// Thread running SaveDataWork. Initialize, Reconnect, Shift2Dev and DoUpdataFinish each
        /// start a new one after the connection state has become ConsoleConnected, and each loop
        /// ends once the state leaves that value.
        /// </summary>
        Thread _thdSaveScanData;
        /// <summary>
        /// History export thread; OnSaveHistoryData starts a new one only when none exists yet or
        /// the previous one is no longer alive.
        /// </summary>
        Thread _thdSaveHisData;

        /// <summary>
        /// Message whose callbacks SaveHisData reports through. OnSaveHistoryData stores it before
        /// starting the thread, and SaveHisData takes the timeout path if it is still null.
        /// </summary>
        RalnovexMessage msg_save_hisdata;

        /// <summary>
        /// Queue the scan currently appends rows to. It points at either _dataRowQueue or
        /// _dataRowQueuebackup and stays null until OnInitialization assigns it, so the disconnect,
        /// shutdown and scan handlers expect Initialize to have run.
        /// </summary>
        Queue<object[]> _dataRowQueueUsing;
        /// <summary>
        /// Queue holding rows that belong to the previous log file after a swap in OnGetpwrs;
        /// SaveDataWork drains it into the old workbook before creating the new one.
        /// </summary>
        Queue<object[]> _dataRowQueueRemain;
        /// <summary>
        /// Scan timer, created by the first ScanModule message; each tick posts getpwr_msg.
        /// Change(-1, ...) pauses a timer without disposing it, and every stop in this class works
        /// that way.
        /// </summary>
        Timer _scanTimer;
        /// <summary>
        /// History timer, created by OnGetHistory; each tick re-posts the history message urgently
        /// until HistoryGetInfo.IsFinished is set.
        /// </summary>
        Timer _getHistoryTimer;
        /// <summary>
        /// History-item timer. OnGetHistory creates it stopped, and OnGetHistoryData and
        /// OnGetHistoryDataItem then hand control back and forth between it and the history timer.
        /// </summary>
        Timer _getHisItemTimer;

        /// <summary>
        /// Firmware frames built from the update file by Fill in OnUpdate or OnReUpdate and then
        /// read frame by frame by TransBinFile.
        /// </summary>
        XModemData _xmodemData;
        /// <summary>
        /// Pending asynchronous progress call started in SendEquipmentCommand; RoutineProgressBar
        /// waits on it with EndInvoke before it reports anything further.
        /// </summary>
        IAsyncResult iar;

        /// <summary>
        /// Empties the pending list, including the message DoWork is handling at that moment;
        /// DoWork's later Remove of that message then finds nothing and does nothing.
        /// </summary>
        public void ClearMessageList()
        {
            lock (_msgList) _msgList.Clear();
        }

        #region Timer Callbacks
        /// <summary>
        /// Runs on a thread-pool thread every DataLogInfo.Interval ms. The state is the single
        /// getpwr_msg created in OnCycleScan, so each tick resets that same object's flag and text
        /// and posts it. When eight messages are already queued, SendMessage refuses it and that
        /// tick is simply lost.
        /// </summary>
        private void ScanTimerCallback(object state)
        {
            //message that posted periodically
            RalnovexMessage msg = (RalnovexMessage)state;

            // GetPwrs dispatches to OnGetpwrs; the description is the text that DoWork shows as
            // the current task.
            msg.MsgFlag = MsgFlag.GetPwrs;
            msg.strMsgDsc = MultiLanguages.GetItemName("scanning");

            SendMessage(msg, false);
            
        }
        #endregion


        private byte[][] shiftSequence = new byte[][] { 
                              new byte[]{0x7E, 0x32, 0x30 ,0x31, 0x30, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x42, 0x34, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x31, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x42, 0x33, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x32, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x42, 0x32, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x33, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x42, 0x31, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x34, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x42, 0x30, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x35, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x41, 0x46, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x36, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x41, 0x45, 0x0D},
                              new byte[]{0x7E, 0x32, 0x30, 0x31, 0x37, 0x34, 0x31, 0x38, 0x46, 0x43, 0x30, 0x30, 0x34, 0x38, 0x35, 0x32, 0x30, 0x46, 0x43, 0x41, 0x44, 0x0D}
                           };

        private byte[][] m_modbus_shiftSeq = new byte[][]{
            new byte[]{0x01, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x83, 0xF8},
            new byte[]{0x02, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x83, 0xCB},
            new byte[]{0x03, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x82, 0x1A},
            new byte[]{0x04, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x83, 0xAD},
            new byte[]{0x05, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x82, 0x7C},
            new byte[]{0x06, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x82, 0x4F},
            new byte[]{0x07, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x83, 0x9E},
            new byte[]{0x08, 0x06, 0x10, 0x93, 0xAA, 0xAA, 0x83, 0x61}};

        /// <summary>
        /// Shared serial command object. After each Send the handlers read its Response, and
        /// sometimes its Residue, right away. Because all handlers run one after another on the
        /// worker thread, no other Send replaces the reply in between.
        /// </summary>
        private  RalnovexPort.RalnovexSerialPort m_ralnovexCommand;

        /// <summary>
        /// Hooks up the BackgroundWorker events and creates the command object; the port itself is
        /// opened only by Create in OnConnectBatMangeSystems.
        /// </summary>
        public MsgBackgroundWorker(DebugOutput debug)
        {
            DoWork += MsgBackgroundWorker_DoWork;
            RunWorkerCompleted += MsgBackgroundWorker_RunWorkerCompleted;
            _debugout = debug;
            m_ralnovexCommand = new RalnovexPort.RalnovexSerialPort();
        }


        #region background worker's event handlers

        /*
         * NPOI Utilities Instance
         */
         NpoiUtilities _npoi = new NpoiUtilities();
         /// <summary>
         /// Workbook helper used only by SaveHisData, kept apart from _npoi, which the scan save
         /// thread opens and closes on its own schedule.
         /// </summary>
         NpoiUtilities _historynpoi = new NpoiUtilities();
         /// <summary>
         /// Result of the file-rollover test, computed again on every connected scan in OnGetpwrs.
         /// </summary>
         Boolean willCreateNewFile = false;
         /// <summary>
         /// Set to true by OnGetpwrs when a rollover is due and cleared by SaveDataWork once it has
         /// written the remaining rows and created the new workbook; while it is set, the save
         /// thread leaves the active queue alone.
         /// </summary>
         Boolean m_createNeeFileFlag = false;
         /// <summary>
         /// True for the single scan in which the day of month differs from nDay; it feeds the
         /// rollover test and is cleared after that scan.
         /// </summary>
         Boolean isNewDay = false;
         /// <summary>
         /// Signalled by OnGetpwrs once the queues have been swapped. SaveDataWork waits for it,
         /// for 10 s at most, before draining _dataRowQueueRemain, because m_createNeeFileFlag is
         /// raised before the swap happens.
         /// </summary>
         AutoResetEvent _evtWaitSaveLastRow = new AutoResetEvent(false);
         /// <summary>
         /// Signalled by SaveDataWork when the current message is Disconnect and both queues are
         /// empty. Disconnection, shutdown and the post-update step wait up to 10 s for it, and it
         /// is reset after each save thread starts.
         /// </summary>
         AutoResetEvent _evtSaveLogFinished = new AutoResetEvent(false);

         /// <summary>
         /// The capacity check in SendMessage counts every entry, including the message DoWork is
         /// processing, because that one is removed only after its handler returns; so at most
         /// seven new messages fit while one is running.
         /// </summary>
         const Int32 _maxCount = 8;      // maximum of  waited message

         /*
          * container to hold the rows wait to be saved 
          *  notice: in case the capacity is too large, that is maybe caused by the en/dequeue exception
          *  the scan and the save thread lock _dataRowQueue while they en/dequeue or swap the queues
          */
         
         Queue<object[]> _dataRowQueue = new Queue<object[]>(1000);
         /// <summary>
         /// Second backing queue; the two queues swap roles at each rollover. Both threads lock
         /// _dataRowQueue itself, whichever queue the Using and Remain references point to, so that
         /// one object guards enqueue, dequeue and swap alike.
         /// </summary>
         Queue<object[]> _dataRowQueuebackup = new Queue<object[]>(1000);
         

        /*
         * default day, in case create each day
         */
         Int32 nDay = DateTime.Now.Day;


        /*
         * dat storage instance, used to save data
         */
         DataStorage _ds = new DataStorage();
         /// <summary>
         /// Lock taken by DoWork while it sets _currentProcessMsg and reports that message's
         /// description.
         /// </summary>
         object msglockobj = new object();

        /*
         * border which determine the update progress
         */
         int m_prg = 0;

        /*
         * list to queue the message
         */
         List<RalnovexMessage> _msgList = new List<RalnovexMessage>(_maxCount);    // queue to hold the messages

        

        /*
         * flag to determine the background worker's run state
         */
         Boolean _bkgWorkRunningFlag = true;     // flag to determine the background worker's run state

        /*
         * save temp message, so that timer can reuse it
         */
         RalnovexMessage getpwr_msg = null;

        /*
         * message that is being processed
         */
        RalnovexMessage _currentProcessMsg;

        /*
         * command's return flag
         */
         const String operationSuccessfulFlag = "Command completed successfully";

        /// <summary>
        /// Text writer for the history, user-defined and detailed history dumps; each call passes
        /// one reply together with its target path.
        /// </summary>
        DataStorage ds_user_data = new DataStorage();


        /*
         * run work completed: stop timers, quit application when the worker raised an error
         */
        void MsgBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stops all three timers whatever the outcome. An exception that escapes a handler
            // ends DoWork and arrives here as e.Error; it is logged, a message box is shown, and
            // the process exits with code 0.
            if (_scanTimer != null)
            {
                _scanTimer.Change(-1, -1);
            }

            if (_getHistoryTimer != null)
            {
                _getHistoryTimer.Change(-1, -1);
            }

            if (_getHisItemTimer != null)
            {
                _getHisItemTimer.Change(-1, -1);
            }

            if (e.Error != null)
            {
                AppLogUtilites.LogUtilities.SaveLog(e.Error);
                MessageBox.Show(MultiLanguages.GetItemName("app_exceptionquit"), "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Environment.Exit(0);
            }
        }

        /*
         * command timeout: stop timers, clear the messages and raise timeout event
         */
        void CmdtimeoutProcess(RalnovexPort.CmdTimeoutEventArgs e)
        {
            // Common failure path for the handlers, the save thread, workbook creation and the
            // update steps. It stops the timers, empties the message list and raises
            // RaisebkgWorkerTimeoutEvent synchronously on the calling thread. It does not call
            // DoMsgProcessComplete, so a handler that returns right after it leaves its message
            // uncompleted, and the timeout subscriber has to react instead.
            if (_scanTimer != null)
            {
                _scanTimer.Change(-1, -1);
            }

            if (_getHisItemTimer != null)
            {
                _getHisItemTimer.Change(-1, -1);
            }

            if (_getHistoryTimer != null)
            {
                _getHistoryTimer.Change(-1, -1);
            }

            // The list is emptied before the event is raised, so any messages that the event's
            // handlers post are kept.
            ClearMessageList();

            OnRaisebkgWorkerTimeoutEvent(this, e);
        }

        /// <summary>
        /// Stops the timers and closes the port; the worker loop, the message list and the save
        /// thread are left as they are.
        /// </summary>
        public void ClosePort()
        {
            if (_scanTimer != null)
            {
                _scanTimer.Change(-1, -1);
            }

            if (_getHisItemTimer != null)
            {
                _getHisItemTimer.Change(-1, -1);
            }

            if (_getHistoryTimer != null)
            {
                _getHistoryTimer.Change(-1, -1);
            }

            if (m_ralnovexCommand != null)
            {
                m_ralnovexCommand.ResetSendResult();
                m_ralnovexCommand.Close();
            }
        }

        /*
         * post message to the queue, urgent message is put at the head
         */
        public Boolean SendMessage(RalnovexMessage msg, Boolean burgency)
        {
            // Returns false and drops the message when the list already holds eight. An urgent
            // message goes to index 0, ahead of the entry being processed, and DoWork still
            // removes the right entry because it uses Remove(onMsg) rather than an index. Example:
            // with list [A] and A running, urgent B arrives to give [B, A]; after A finishes,
            // Remove(A) leaves [B], which the next poll takes.
            lock (_msgList)
            {
                if (_msgList.Count < _maxCount)
                {
                    if (burgency)
                    {
                        _msgList.Insert(0, msg);
                    }
                    else
                    {
                        _msgList.Add(msg);
                    }

                    return true;
                }

                // Full list: the queued flags are joined one per line, only for the debug output
                // below; the rejected message is not kept and is not retried.
                String strProcessing = String.Empty;
                RalnovexMessage[] arrMsgs = _msgList.ToArray();

                for (Int32 nMsg = 0; nMsg < arrMsgs.Length; nMsg++)
                {
                    if (arrMsgs[nMsg] != null)
                    {
                        strProcessing = strProcessing + arrMsgs[nMsg].MsgFlag.ToString() + "\r\n";
                    }
                }

                _debugout("丢弃消息：\r\n" + msg.MsgFlag.ToString());
                _debugout("正处理消息：\r\n" + strProcessing);

                return false;
            }
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException when the worker is already running, so
        /// the worker is started only while IsBusy is false.
        /// </summary>
        public void RunBackgroundWorkerAsync()
        {
            if (!IsBusy)
            {
                RunWorkerAsync();
            }
        }

        /// <summary>
        /// Clearing this ends the DoWork loop at its next check, after the running handler has
        /// returned and its message has been removed; the flag is tested only at the top of each
        /// round.
        /// </summary>
        public Boolean BkgWorkRunningFlag
        {
            get { return _bkgWorkRunningFlag; }
            set { _bkgWorkRunningFlag = value; }
        }

        /// <summary>
        /// Exposes the live list. SendMessage, DoWork and the clearing code change it under
        /// lock(_msgList) from the worker and timer threads, so outside callers need the same lock.
        /// </summary>
        public List<RalnovexMessage> MsgList
        {
            get { return _msgList; }
        }

        /*
         * back ground worker's run work action
         */
        void MsgBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // Polls every 100 ms. Handlers run synchronously here, one at a time, which keeps
            // serial traffic in order. A long handler, such as a firmware update or a reconnect
            // with 60 tries, holds up every queued message, including scan ticks, until it
            // returns.
            while (_bkgWorkRunningFlag)
            {
                Thread.Sleep(100);

                if (e.Cancel) return;

                // Count is read without the lock; a message added just after the read is picked up
                // in the next round.
                if (_msgList.Count > 0)    // there exits message to be processed
                {

                    RalnovexMessage onMsg;
                    // Only the read of the first entry is locked. The entry stays in the list
                    // during processing, so SendMessage keeps counting it.
                    lock (_msgList) onMsg = _msgList.First();
                    // A null entry is removed and DoWork returns, which ends the worker without an
                    // error. RunWorkerCompleted then only stops the timers, and the loop stays
                    // stopped until RunBackgroundWorkerAsync is called again.
                    if (onMsg == null)
                    {
                        lock (_msgList) _msgList.Remove(onMsg);
                        return;
                    }
                    else
                    {
                        lock (msglockobj)
                        {
                            // _currentProcessMsg is read by SaveDataWork to detect Disconnect, and
                            // also by the user-data, equipment-test and update code, so it is set
                            // before the handler runs.
                            _currentProcessMsg = onMsg;
                            _currentTaskOutput(onMsg.strMsgDsc);
                        }
                    }

                    // Flags without a case fall through and are just removed. Some handlers report
                    // completion themselves. For ScanModule, DeviceInfo, SetParam, RefreshConfig
                    // and EquipmentTest the switch calls DoMsgProcessComplete after the handler,
                    // even when the handler returned early through CmdtimeoutProcess.
                    switch (onMsg.MsgFlag)
                    {
                        case MsgFlag.SetCoul:       // set  coul
                            OnSetCoul(onMsg);
                            break;

                        #region MosFail

                        case MsgFlag.SetMosfail:
                            OnSetMosFail(onMsg);
                            break;

                        #endregion

                        #region set barcode

                        case MsgFlag.SetBarCode:
                            _debugout("Setting BarCode......");
                            OnSetBarCode(onMsg);
                            break;

                        #endregion

                        #region set RS485 baud rate

                        case MsgFlag.ConfigRS485Rate:
                            _debugout("Setting RS485 baud rate......");
                            OnConfigRS485Rate(onMsg);
                            break;

                        #endregion

                        #region Pre-Initialize

                        case MsgFlag.PreInitialize:
                            _debugout("start pre-initializing...");
                            OnPreInitialization(onMsg);
                            break;

                        #endregion


                        #region Connect BatManageSystem

                        case MsgFlag.Connect:
                            _debugout("Start connecting...");
                            OnConnectBatMangeSystems(onMsg);
                            break;

                        #endregion

                        #region Initialize

                        case MsgFlag.Initialize:
                            _debugout("start initializing...");
                            OnInitialization(onMsg);
                            break;

                        #endregion

                        #region Re-connect BatManageSystem

                        case MsgFlag.Reconnect:
                            _debugout("Start re-connecting...");
                            OnReconnectBatMangeSystems(onMsg);
                            break;

                        #endregion

                        #region Shift

                        case MsgFlag.Shift2Dev:
                            _debugout("Start shifting to device");
                            OnShift2Dev(onMsg);
                            break;

                        #endregion

                        #region Shut
                        case MsgFlag.Shut:
                            _debugout("shutting...");
                            OnShutDevice(onMsg);
                            break;
                        #endregion

                        #region login
                        case MsgFlag.ReLogin:
                            _debugout("Login debug...");
                            OnReLogin(onMsg);
                            break;
                        #endregion


                        #region Disconnect BatManageSystem

                        case MsgFlag.Disconnect:
                            _debugout("Start disconnecting...");
                            OnDisconnectBatMangeSystems(onMsg);
                            break;

                        #endregion

                        #region Scan

                        // ScanModule only switches the timer; the actual readings happen in the
                        // GetPwrs messages that the timer posts.
                        case MsgFlag.ScanModule:
                            _debugout("send scan task");
                            OnCycleScan(onMsg);

                            // OnCycleScan never completes the message itself, so completion is
                            // reported here, also when the console is not connected and scanning
                            // was left untouched.
                            onMsg.DoMsgProcessComplete(onMsg);
                           
                           
                            break;

                        #endregion

                        #region GetPwrs
                        // Within this class these messages come only from the scan timer, which
                        // reuses one message object.
                        case MsgFlag.GetPwrs:
                            OnGetpwrs(onMsg);
                            break;
                        #endregion

                        #region Scan Option

                        case MsgFlag.ScanOpt:
                            OnSetScanOption(onMsg);
                            break;

                        #endregion

                        #region get device info

                        case MsgFlag.DeviceInfo:
                            OnGetDeviceInfo(onMsg);
                            onMsg.DoMsgProcessComplete(onMsg);
                            break;

                        #endregion

                        #region param setting

                        case MsgFlag.SetParam:
                            OnParameterSet(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            onMsg.DoMsgProcessComplete(onMsg);
                            break;
                        #endregion

                        #region refresh configuration
                        case MsgFlag.RefreshConfig:
                            RefreshParam(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            onMsg.DoMsgProcessComplete(onMsg);
                            break;
                        #endregion

                        #region EquipmentTest
                        case MsgFlag.EquipmentTest:
                            OnEquipmentTest(onMsg);
                            onMsg.DoMsgProcessComplete(onMsg);
                            break;
                        #endregion

                        #region console

                        // Console and the Control Operation handlers report their results through
                        // DoOutput or through the result dictionaries. Only some of them call
                        // DoMsgProcessComplete, and only on their success paths.
                        case MsgFlag.Console:
                            OnConsole(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            break;
                        #endregion

                        #region Control Operation
                        case MsgFlag.SaveConfig:
                            OnSaveConfig(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            break;
                        case MsgFlag.DefaultConfig:
                            OnDefaultConfig(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            break;
                        case MsgFlag.DefaultProtection:
                            OnDefaultProt(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            break;
                        case MsgFlag.RefreshProtection:
                            OnRefreshProtection(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            break;
                        case MsgFlag.SetProtection:
                            OnProtectionSet(onMsg);
                            _debugout(onMsg.strMsgDsc);
                            break;
                        #endregion

                        #region update
                        // Both update paths hold the worker for the whole frame transfer, the
                        // reconnection and the post-update steps in DoUpdataFinish.
                        case MsgFlag.UpdateVersion:
                            OnUpdate(onMsg);
                            _debugout("Do"+onMsg.strMsgDsc);
                            break;
                        case MsgFlag.ReUpdateVersion:
                            OnReUpdate(onMsg);
                            _debugout("再次"+onMsg.strMsgDsc);
                            break;
                        #endregion

                        #region get history data

                        // Detailed history reads both datalists within one handler call, so the
                        // worker is held until every page has arrived.
                        case MsgFlag.GetDetailedHisData:
                            _debugout(onMsg.strMsgDsc);
                            OnGetDtailHisData(onMsg);
                            break;
                        #endregion

                        #region get user defined data
                        case MsgFlag.GetUserDefData:
                            _debugout(onMsg.strMsgDsc);
                            OnGetUserData(onMsg);
                            break;
                        #endregion

                        #region get history data number
                        // GetHistoryDataNumber starts the timer-driven history reading; its
                        // handler rewrites this same message into GetHistoryData.
                        case MsgFlag.GetHistoryDataNumber:
                            _debugout(onMsg.strMsgDsc);
                            OnGetHistory(onMsg);
                            break;

                        case MsgFlag.GetHistoryTotalCount:
                            _debugout(onMsg.strMsgDsc);
                            OnGetHistoryTotalCount(onMsg);
                            break;
                        #endregion

                        #region get history data

                        // GetHistoryData messages come from the history timer, one per tick,
                        // posted at the head of the list.
                        case MsgFlag.GetHistoryData:
                            _debugout(onMsg.strMsgDsc);
                            OnGetHistoryData(onMsg);
                            break;

                        #endregion

                        #region get item
                        // GetHistoryItem messages come from the item timer, each one newly created
                        // for its tick.
                        case MsgFlag.GetHistoryItem:
                            _debugout(onMsg.strMsgDsc);
                            OnGetHistoryDataItem(onMsg);
                            break;
                        #endregion

                        #region save historydata
                        // The save handler only starts a thread, so this message is removed right
                        // away while the export carries on in the background.
                        case MsgFlag.SaveHisData:
                            _debugout(onMsg.strMsgDsc);
                            OnSaveHistoryData(onMsg);
                            break;
                        #endregion

                        #region 获取单位历史数据条目
                        case MsgFlag.GetUnitDataItem:
                            OnGetHistoryItem(onMsg);
                            _debugout("获取历史数据条目内容");
                            break;
                        #endregion



                    }// end of switch

                    // Removes the entry that equals onMsg. The history timer re-posts the very
                    // message it was created from, so the same object can be in the list twice;
                    // this call removes only one of them, and the re-posted one runs next.
                    lock (_msgList) _msgList.Remove(onMsg);

                }

                
            }// end of while
        }

        #endregion

        #region set module parameter
        /// <summary>
        /// Writes the coulomb value typed into the dialog with 'totalcoul &lt;value&gt;', then
        /// reads it back, building the text the dialog shows in SetCoulSetRltForDlg. MsgArg is cast
        /// directly, so any other argument type throws and ends the worker through
        /// RunWorkerCompleted. Every path completes the message.
        /// </summary>
        void OnSetCoul(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;

            
            try
            {

               // Cleared first, so a failure in either step never shows text left over from an
               // earlier run.
               bms.SetCoulSetRltForDlg = "";
               // Send errors here produce the write-failure text instead of the timeout path, and
               // the read-back below is still attempted.
               m_ralnovexCommand.Send("totalcoul "+bms.CoulInputValFromCoulMosFailDlg, RalnovexSerialPort.ResponsePattern.Regular,5,0);

               // Success of the write is judged only by the word 'pass' anywhere in the reply.
               if (m_ralnovexCommand.Response.Contains("pass"))
               {
                   bms.SetCoulSetRltForDlg = MultiLanguages.GetItemName("log_writecoul");
               }
               else
               {
                   bms.SetCoulSetRltForDlg = MultiLanguages.GetItemName("log_failwritecoul");
               }
            }
            catch {
                bms.SetCoulSetRltForDlg = MultiLanguages.GetItemName("log_failwritecoul");
            }

            //读取设定后的电量

            Regex rgxShowCoul = new Regex("(?<=(Total Coul(\\s+)?:(\\s+)?))[-0-9]+");

            // The pattern built above captures the signed digits after 'Total Coul', with optional
            // spaces around the colon; a reply containing 'Total Coul : 52340' yields '52340'.
            try
            {
                
                m_ralnovexCommand.Send("totalcoul", RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
            
            }
            catch
            {
                // A failed read replaces the write result entirely and completes the message here,
                // because the parsing below needs a reply.
                bms.SetCoulSetRltForDlg = MultiLanguages.GetItemName("log_failreadcoul");
                msg.DoMsgProcessComplete(msg);
                return;
            }

            Match mc = rgxShowCoul.Match(m_ralnovexCommand.Response);

            Int32 nCoul = (-1);

            if (mc.Success)
            {
                // A match made only of minus signs, or one too large for Int32, fails TryParse and
                // replaces the result text with the read-failure message.
                if (!Int32.TryParse(mc.Value, out nCoul))
                {
                    bms.SetCoulSetRltForDlg = MultiLanguages.GetItemName("log_failreadcoul");
                }
                else
                {
                    // Integer division converts the reading for display: 52340 becomes 52, and the
                    // last three digits are dropped rather than rounded.
                    nCoul = nCoul / 1000;                       
                    // On success the read-back is appended to the write result, so the dialog
                    // shows both outcomes.
                    bms.SetCoulSetRltForDlg += "\r\n" + MultiLanguages.GetItemName("log_successreadcoul") + ":\r\n" + nCoul.ToString();
                }

            }
            else
            {
                nCoul = -1;
                bms.SetCoulSetRltForDlg = MultiLanguages.GetItemName("log_failreadcoul");
            }

            msg.DoMsgProcessComplete(msg);

        }


        #region set MOS fail

        /// <summary>
        /// Enables the MOS test only if the 'bat' listing meets two limits, every cell below 4200
        /// and the sum below 60000. It then sends 'ctrl mostest on' and confirms it with 'ctrl
        /// mostest'. Each exit writes its outcome to SetMosCtlRltForDlg and completes the message.
        /// </summary>
        void OnSetMosFail(RalnovexMessage msg)
        {
            String setcmd = "bat";
            String settingstartcmd = @"ctrl mostest on";
            String showcmd = @"ctrl mostest";
            
            
            String successflag = MsgBackgroundWorker.operationSuccessfulFlag;
            String onflag = "ON";

            BatManageSystem bms = (BatManageSystem)msg.MsgArg;

            // Cleared so that each exit path writes fresh text for the dialog.
            bms.SetMosCtlRltForDlg = "";

            try
            {
                /*
                 * send command bat
                 * analyse the exist module: voltage and cells' voltage 
                 */

                m_ralnovexCommand.Send(setcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                //[0-9]+[\s]+([0-9a-zA-Z-%]+[\s]+){10}

                Regex rgGroup = new Regex("[0-9]+[\\s]+([0-9a-zA-Z-%]+[\\s]+){10}");
                Regex rgx = new Regex("[0-9]{1,3}(?=%)");
                Regex rgVal = new Regex("(?<=([0-9]{1,2}\\s+))[0-9]{4}");

                // rgGroup matches one listing row: a number, whitespace, then ten whitespace-ended
                // tokens of letters, digits, '-' or '%'. Within each row, rgVal takes the first
                // four-digit number that follows a one- or two-digit number, and the checks below
                // treat that as the row's cell voltage.
                MatchCollection mcGroup  = rgGroup.Matches(m_ralnovexCommand.Response);

                Boolean bSucc = true;

                Int32 i, nTotalVolt;
                
                nTotalVolt = 0;

                // With no matching rows the loop does nothing, bSucc stays true and the total of 0
                // passes the limit, so the test is enabled. Example: rows with 3310, 3295 and 3302
                // give a total of 9907 and pass both checks, while a row with 4210 stops the scan
                // at once and reports that row's zero-based index.
                for (i = 0; i < mcGroup.Count; i++)
                {
                    Match mc = rgVal.Match(mcGroup[i].Value);

                    if (mc.Success)
                    {
                        Int32 nCellVolt = -1;
                        if (Int32.TryParse(mc.Value, out nCellVolt))
                        {
                            // A cell at 4200 or above fails immediately, and the text names the
                            // row index and its value.
                            if (nCellVolt >= 4200)
                            {
                                bSucc = false;
                                bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("mosfail_condnotfit")
                                    + ":\r\n" + i.ToString() + "(mV): " + nCellVolt.ToString();
                                msg.DoMsgProcessComplete(msg);
                                return;
                            }
                            else
                            {
                                nTotalVolt += nCellVolt;
                            }
                        }
                        else
                        {
                            // A value that cannot be parsed, or a row without a four-digit value,
                            // ends the scan of rows and leads to the general not-fit message.
                            bSucc = false;
                            break;
                        }



                    }
                    else
                    {
                        bSucc = false;
                        break;
                    }
                }// end of for

                if (bSucc)      // 判断能否通过MOS Fail测试
                {

                    /*
                     * total volt less than 60V(60000mV)
                    */
                    
                    if (nTotalVolt >= 60000)
                    {
                        // The sum has to stay below 60000; exactly 60000 already fails.
                        bSucc = false;
                        bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("mosfail_condnotfit") + ":\r\nVoltage(mV): " + nTotalVolt.ToString();
                        
                        msg.DoMsgProcessComplete(msg);
                        return;
                    }
                    else
                    {
                        bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("mosfail_condfit");
                        msg.DoMsgProcessComplete(msg);
                    }
                }
                
                else
                {
                    bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("mosfail_condnotfit");
                    msg.DoMsgProcessComplete(msg);
                    return;
                }
                
            }
            catch
            {
                // Any exception while reading the listing counts as conditions not met, not as a
                // communication timeout.
                bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("mosfail_condnotfit");
                msg.DoMsgProcessComplete(msg);
                return;
            }

            try
            {
                // The enable command is sent only after both limits have passed.
                m_ralnovexCommand.Send(settingstartcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
            }
            catch
            {
                bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("log_ctrlmosonfail");
                msg.DoMsgProcessComplete(msg);
                return;
            }

            // Switching on counts only if the reply contains operationSuccessfulFlag and the
            // follow-up query reports 'ON'.
            if (m_ralnovexCommand.Response.Contains(successflag))
            {
                m_ralnovexCommand.Send(showcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                if (m_ralnovexCommand.Response.Contains(onflag))
                {
                    bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("log_ctrlmosonok");
                }
                else
                {
                    bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("log_ctrlmosonfail");
                }
            }
            else
            {
                bms.SetMosCtlRltForDlg = MultiLanguages.GetItemName("log_ctrlmosonfail");
            }

            msg.DoMsgProcessComplete(msg);

        }

        #endregion

        #region set barcode
        /// <summary>
        /// Sends the command text prepared in PwrCellInfo.BarCodeSetCmd and stores the outcome in
        /// the static PwrCellInfo.BarCodeSetResult. The result is reset first, so a failed send
        /// reads as false; success needs 'Test result:pass' in the reply.
        /// </summary>
        void OnSetBarCode(RalnovexMessage msg)
        {
            PwrCellInfo.BarCodeSetResult = false;

            BatManageSystem bMs = msg.MsgArg as BatManageSystem;

            // this mehtod invokes set barcode
            try
            {
                m_ralnovexCommand.Send(PwrCellInfo.BarCodeSetCmd, 5);
                if (m_ralnovexCommand.Response.Contains(@"Test result:pass"))
                {
                    PwrCellInfo.BarCodeSetResult = true;
                }
            }
            catch
            {
                PwrCellInfo.BarCodeSetResult = false;
            }

            msg.DoMsgProcessComplete(msg);
        }
        #endregion

        #region set RS485 baud rate
        /*
         * 配置设备RS485口的波特率
         * no command is named in the code or the configs for this; "rs485 <rate>" follows the
         * "totalcoul <value>" form, and the answer is judged like the other set commands
         */
        void OnConfigRS485Rate(RalnovexMessage msg)
        {
            // Rs485SetPass is reset before sending, so an exception, or a reply with neither
            // 'pass' nor operationSuccessfulFlag, leaves it false.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;

            bms.Rs485SetPass = false;

            try
            {
                m_ralnovexCommand.Send("rs485 " + bms.Rs485Rate, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                if (m_ralnovexCommand.Response.Contains("pass")
                    || m_ralnovexCommand.Response.Contains(operationSuccessfulFlag))
                {
                    bms.Rs485SetPass = true;
                }
            }
            catch
            {
                bms.Rs485SetPass = false;
            }

            // The result text is logged and, only when the message carries a DoOutput callback,
            // handed to it before completion.
            String strResult = bms.Rs485SetPass
                ? MultiLanguages.GetItemName("RS485setPass") + bms.Rs485Rate
                : MultiLanguages.GetItemName("RS485setFail");

            _debugout(strResult);

            if (msg.DoOutput != null)
            {
                msg.DoOutput(msg, strResult);
            }

            msg.DoMsgProcessComplete(msg);
        }
        #endregion

        #endregion

        #region connect command line
        /*
         *pre- technological process for connect command line 
         * 1: confirm configuration xml file
         * 2: load xml file
         */

         void OnPreInitialization(RalnovexMessage msg)
         {

             #region create application log

             // Prepares the application log and the data directories, then loads ConnConfig.xml
             // from the start path. A missing file raises the timeout event with a not-exist text,
             // and the message is not completed. A load error raises the event too, but completion
             // still follows.
             try
             {
                 AppLogUtilites.Create();

             }
             catch(Exception e1)
             {
                 _debugout(e1.ToString());
                 msg.DoMsgProcessComplete(msg);
             }

             #endregion

             #region directory

             try
             {
                 DataLogInfo.InitializeDirectory();
             }
             catch (Exception e2)
             {
                 _debugout(e2.ToString());
                 msg.DoMsgProcessComplete(msg);
             }

             #endregion

             String filename = MainFrame.Startpath + "ConnConfig.xml";

             #region confirm file

             if (!File.Exists(filename))
             {
                 CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception(filename + "\r\n" + MultiLanguages.GetItemName("not_exist"))));
             }
             else
             {
                 try
                 {
                     PreInitilize_LoadConnConfigXml(filename);

                 }
                 catch (Exception ex)
                 {
                     CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(ex));
                     _debugout(ex.ToString());
                 }

                 msg.DoMsgProcessComplete(msg);
                
             }
             #endregion
         }

         /// <summary>
         /// ConnectInfo reads the connection settings from the file, then every Item under DevInfo
         /// becomes a DataFieldInfo built from its attributes. The list is cleared first, so
         /// loading again does not duplicate fields. This list decides which device-info fields the
         /// 'info' replies fill and which rows the log's information sheet gets.
         /// </summary>
         void PreInitilize_LoadConnConfigXml(String filename)
         {


             ConnectInfo.InitializeConnectInfo(filename);

             // load data field: devinfo
             PwrCellInfo.ListDevInfoDataFieldInfo.Clear();
             List<Dictionary<String, String>> devinfoItems = new List<Dictionary<String, String>>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("DevInfo", "Item", ref devinfoItems);
             foreach (Dictionary<String, String> attrDict in devinfoItems)
             {
                 DataFieldInfo df = new DataFieldInfo(attrDict);
                 PwrCellInfo.ListDevInfoDataFieldInfo.Add(df);
             }

             _debugout( "pre-initialized.");

         }


        /// <summary>
        /// Loads the device-specific configuration and starts logging. 'login debug' and 'info'
        /// fill the device-info values, and the device name chosen from them picks the register,
        /// general and update config files. 'pwr' and 'getpwr' then prepare the parsers, and only
        /// after that does the state become ConsoleConnected, the workbook get created and the save
        /// thread start. Any exception takes the timeout path and leaves PwrCellInfo.IsInitialized
        /// false.
        /// </summary>
        void OnInitialization(RalnovexMessage msg)
         {



             try
             {
                 BatManageSystem bms = (BatManageSystem)msg.MsgArg;

                 String filename = MainFrame.Startpath + "RegoutConfig.xml";

                 m_ralnovexCommand.Send("login debug", RalnovexSerialPort.ResponsePattern.Regular, 10, 1);	     

                 // 'info' is parsed by RegoutDeviceInfo into the device-info list defined by
                 // PreInitialize, and the name lookup below depends on it.
                 m_ralnovexCommand.Send("info", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.RegoutDeviceInfo,5,3);
                 

                 String strDevName = String.Empty;

                 // The name field is found by ConnectInfo.NameKeyString. Example: a name value ABC
                 // selects Startpath + RegCofigs\ABC_RegoutConfig.xml. With no such field, a null
                 // value or a missing file, RegoutConfig.xml in the start path is used instead.
                 Int32 nIndex = PwrCellInfo.ListDevInfoDataFieldInfo.FindIndex(df => df.Key == ConnectInfo.NameKeyString);

                 
                 if (nIndex != -1)
                 {
                     DataFieldInfo df = PwrCellInfo.ListDevInfoDataFieldInfo[nIndex];
                     if (df.Value != null)
                     {
                         strDevName = df.Value.ToString();
                         BatManageUnit.DevName = strDevName;

                         filename = MainFrame.Startpath + "RegCofigs\\"
                             + strDevName + "_RegoutConfig.xml";
                     }
                     else
                     {
                         filename = MainFrame.Startpath + "RegoutConfig.xml";
                     }
                 }


                 if (!File.Exists(filename))
                 {
                     filename = MainFrame.Startpath + "RegoutConfig.xml";
                 }

                 // load 
                 LoadXmlConfigFile(filename);

                 #region general config

                 // The general config uses the same fallback, and an empty name goes straight to
                 // GeneralRegoutConfig.xml.
                 if (!String.IsNullOrEmpty(strDevName))
                 {
                     filename = MainFrame.Startpath + "RegCofigs\\"
                         + strDevName + "_GeneralRegoutConfig.xml";

                     if (!File.Exists(filename))
                     {
                         filename = MainFrame.Startpath + "GeneralRegoutConfig.xml";
                     }
                 }
                 else
                 {
                     filename = MainFrame.Startpath + "GeneralRegoutConfig.xml";
                 }
                 // The general config builds the list of extra commands that OnGetpwrs runs on
                 // every scan.
                 PwrCellInfo.InitializeCommandDataInfoListList(filename);

                 #endregion

                 #region update command

                 // Errors in the update config go through the timeout path but do not stop
                 // initialization, which carries on with the pwr and getpwr setup. A missing
                 // device-specific file is logged, and UpdateConfig.xml is used instead.
                 try
                 {
                     filename = MainFrame.Startpath + "UpdateConfigs\\"
                        + strDevName + "_UpdateConfig.xml";

                     if (!File.Exists(filename))
                     {
                         AppLogUtilites.LogUtilities.SavepureLog("没有机种特定的升级配置文件，使用默认升级配置文件");
                         filename = MainFrame.Startpath + "UpdateConfig.xml";
                     }

                     UpdateInfo.InitializeUpdateFlags(filename);
                 }
                 catch (Exception ex)
                 {
                     CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(ex));
                     _debugout(ex.ToString());
                 }
                 #endregion




                 /*
                  * initialize pwr
                  * call module's pwr method
                  */
                 if(bms.Parallel)
                 { m_ralnovexCommand.Send("pwr", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.InitializeListRegedPwrData, 5, 3); }

                 /*
                 * initialize getpwr
                 * call module's getpwr method
                 */
                 m_ralnovexCommand.Send("getpwr", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.InitializeRgxCellData, 5, 3);


                 // The state has to be ConsoleConnected before the save thread starts, because
                 // SaveDataWork loops only while it holds.
                 bms.ConnectState = ConnectState.ConsoleConnected;


                #region create thread and excel to save data to excel
                CreateExcelandWriteInfo(bms);

                // The active and remaining references start on the two separate backing queues,
                // and OnGetpwrs swaps them at each rollover.
                _dataRowQueueUsing = _dataRowQueue;
                _dataRowQueueRemain = _dataRowQueuebackup;
         
                _thdSaveScanData = new Thread(SaveDataWork);
                _thdSaveScanData.IsBackground = true;
                _thdSaveScanData.Start(bms);
                // Resetting the event drops a signal left from an earlier session, which would
                // otherwise end the next flush wait at once.
                _evtSaveLogFinished.Reset();

                #endregion

                // finally open scan according to the parameter
                if (bms.ScanEnable)
                {

                    // The scan timer exists only after a ScanModule message has run, so on a first
                    // connection nothing starts here. Change(0, Interval) fires immediately and
                    // then every Interval ms, while a due time of -1 keeps the timer stopped.
                    if (_scanTimer != null)
                    {
                        _scanTimer.Change(0, DataLogInfo.Interval);
                    }


                }
                else
                {
                    if (_scanTimer != null)
                    {
                        _scanTimer.Change(-1, DataLogInfo.Interval);
                    }
                }

                // Completion is reported only on the success path; the catch below returns without
                // it.
                msg.DoMsgProcessComplete(msg);
             }
             catch (Exception e)
             {
                 CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                 return;
             }

             // set it to true, 
             PwrCellInfo.IsInitialized = true;
             return;
         }

         /// <summary>
         /// Walks the file with a forward-only reader after clearing the configured field and
         /// history lists. Each depth-1 element named CellConfig, GetpwrSysConfig or AdvCurrConfig
         /// is handed to the matching PwrCellInfo reader, and all other elements are passed over.
         /// The finally block closes the reader on every path.
         /// </summary>
         void LoadXmlFileInTestItem(String filename)
         {
             XmlTextReader reader = null;
             
             try
             {
                 String elementname = null;
                 PwrCellInfo.ListConfigedPwrDataFieldInfo.Clear();
                 PwrCellInfo.ListConfigedCellDataFieldInfo.Clear();
                 PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.Clear();

                 // initialzie history data

                 HistoryGetInfo.ListConfigHisDataFieldInfo.Clear();
                 HistoryGetInfo.ListHisDataItemInfo.Clear();


                 reader = new XmlTextReader(filename);
                 while (reader.Read())
                 {
                     Int32 nDepth = reader.Depth;
                     XmlNodeType nType = reader.NodeType;

                     if (nType != XmlNodeType.Element) continue;

                     switch (nDepth)
                     {
                         case 0:
                             break;
                         case 1:

                             elementname = reader.Name;

                             switch (elementname)
                             {
                                 case "CellConfig":

                                     PwrCellInfo.ConfigCellElementIndex(reader);
                                     break;

                                 case "GetpwrSysConfig":

                                     PwrCellInfo.ConfigPwrSysIndex(reader);
                                     break;

                                 case "HistoryTitleRowFlag":
                                     break;

                                 case "AdvCurrConfig"   :
                                     PwrCellInfo.ConfigAdvCurrRgxString(reader);
                                     break;
                                
                             }

                             break;

                         case 2:

                             DataFieldInfo df = new DataFieldInfo();

                             switch (elementname)
                             {

                                 default:
                                     break;
                             }


                             break;
                     }

                 } // end of while
                 reader.Close();
             }
             catch (Exception)
             {
                 throw;
             }
             finally
             {
                 if(reader != null) reader.Close();
             }
         }

         /// <summary>
         /// Loads the register config file and rebuilds, in order, the getpwr system fields, the
         /// pwr title flags, the pwr fields, the getpwr cell fields, the history fields and the
         /// history title flags. The GetNodesAttrInfos calls take no file name, so they read the
         /// document that LoadXmlFile has just loaded. Each list is cleared before it is filled, so
         /// a device model with another file replaces the old fields rather than adding to them.
         /// </summary>
         void LoadXmlConfigFile(String filename)
         {
        
             XmlUtilities.XmlUtilities.LoadXmlFile(filename);

             // load data field: getpwrsys
             PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.Clear();
             List<Dictionary<String, String>> listDicSysItems = new List<Dictionary<string, string>>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("GetpwrSysData", "Item", ref listDicSysItems);
             foreach (Dictionary<String, String> attrDict in listDicSysItems)
             {
                 DataFieldInfo df = new DataFieldInfo(attrDict);
                 PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.Add(df);
             }

             // get pwr title fields information
             Dictionary<String, String> attrDic = new Dictionary<string, string>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("PwrTitleRowFlag", ref attrDic);
             PwrCellInfo.ConfigPwrTitleRowFlag(attrDic);

             // load data field: pwr
             PwrCellInfo.ListConfigedPwrDataFieldInfo.Clear();
             List<Dictionary<String, String>> listDicPwrItems = new List<Dictionary<string, string>>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("Pwr", "Item", ref listDicPwrItems);
             foreach (Dictionary<String, String> attrDict in listDicPwrItems)
             {
                 DataFieldInfo df = new DataFieldInfo(attrDict);
                 PwrCellInfo.ListConfigedPwrDataFieldInfo.Add(df);
             }

             // load data field:getpwr
             PwrCellInfo.ListConfigedCellDataFieldInfo.Clear();
             List<Dictionary<String, String>> listDicCellItems = new List<Dictionary<string, string>>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("GetPwrCellData", "Item", ref listDicCellItems);
             foreach (Dictionary<String, String> attrDict in listDicCellItems)
             {
                 DataFieldInfo df = new DataFieldInfo(attrDict);
                 PwrCellInfo.ListConfigedCellDataFieldInfo.Add(df);
             }


            #region add history data

             HistoryGetInfo.ListConfigHisDataFieldInfo.Clear();

             List<Dictionary<String,String>> listDicHisItems = new List<Dictionary<string,string>>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("History", "Item", ref listDicHisItems);

             foreach (Dictionary<String, String> attrDict in listDicHisItems)
             {
                 DataFieldInfo df = new DataFieldInfo(attrDict);
                 HistoryGetInfo.ListConfigHisDataFieldInfo.Add(df);
             }

             attrDic = new Dictionary<string, string>();
             XmlUtilities.XmlUtilities.GetNodesAttrInfos("HistoryTitleRowFlag", ref attrDic);
             HistoryGetInfo.ConfigHisDataTitleRowFlag(attrDic);
            #endregion


            

         }

         #endregion

        #region disconnect command line
        /// <summary>
        /// Stops scanning, gives the save thread up to 10 s to flush, clears pending messages, ends
        /// the application log and sends 'cmdquit' when configured. It then disposes the port and
        /// marks the system disconnected. The wait can end early because this message is now
        /// current, and SaveDataWork signals _evtSaveLogFinished only while the current message is
        /// Disconnect and both queues are empty.
        /// </summary>
        void OnDisconnectBatMangeSystems(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            // A MsgArg that is not a BatManageSystem takes the timeout path, and the message is
            // not completed.
            if (bms == null)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception("Error when get BMS object,BMS object is null")));

            }
            else
            {
                _debugout("disable scan before disconnection");
                // Pausing the scan first keeps new rows out of the queue during the flush wait.
                if(_scanTimer != null)
                    _scanTimer.Change(-1, DataLogInfo.Interval);
               
                if (_dataRowQueueUsing.Count > 0)
                {
                    // Progress goes to 50 and then to 100, whether or not the flush finished
                    // within the timeout.
                    msg.DoReportProgress(msg, 50);

                    if (!_evtSaveLogFinished.WaitOne(10000))
                    {
                        msg.DoReportProgress(msg, 100);
                    }
                    else
                    {
                        msg.DoReportProgress(msg, 100);
                    }
                }

                #region clear the message
                // Pending messages are discarded, including scan ticks posted during the wait.
                lock (_msgList) _msgList.Clear();

                // finish logging

                AppLogUtilites.LogUtilities.QuitLog();

                #endregion

                
                try
                {

                    // 'cmdquit' is sent only when the connection config asks for it; a failure
                    // here is only logged, and the finally block still releases the port.
                    if (ConnectInfo.IsNeedCmdQuit)
                    {

                        m_ralnovexCommand.Send("cmdquit", RalnovexSerialPort.ResponsePattern.Disconnect, 5);

                        
                    }

                }
                catch (Exception e)
                {
                    AppLogUtilites.LogUtilities.SaveLog(e,"cmdquit raises exception");

                }
                finally
                {
                    // Setting ConsoleDisconnected ends SaveDataWork's loop after its current
                    // round.
                    m_ralnovexCommand.Dispose();
                    bms.ConnectState = ConnectState.ConsoleDisconnected;
                }
            
                msg.DoMsgProcessComplete(msg);
            }
        }

        /*
         * 关机线程，关机时候调用该线程
         */
        void OnShutDevice(RalnovexMessage msg)
        {
            // Stops scanning, waits up to 10 s for the save thread when rows are still queued, and
            // sends 'shut' twice. It then always disposes the port, marks the system disconnected
            // and completes the message; a send failure also takes the timeout path.
            BatManageSystem bms = msg.MsgArg as BatManageSystem;
            if (bms == null)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception("Error when get BMS object,BMS object is null")));
            }
            else
            {
                //停止扫描
                _debugout("disable scan before disconnection");
                if (_scanTimer != null) _scanTimer.Change(-1, DataLogInfo.Interval);

                //验证数据是否保存完毕，如果有数据没有保存完成，表示日志还在里面，那么等待日志保存完成
                if (_dataRowQueueUsing.Count > 0)
                {

                    if (!_evtSaveLogFinished.WaitOne(10000))
                    {
                        //等待10秒钟没有保存完成，不顾那些日志了
                    }
                    else
                    {
                        //如果在该等待时间保存完成，那么不用做任何的事情再次检验会把保存完了的日志全部发送出去
                    }
                }

                //关机：发送两次shut命令
                try
                {
                    m_ralnovexCommand.Send("shut");
                    m_ralnovexCommand.Send("shut");
                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                }
                finally
                {
                    //中断串口，并且释放
                    m_ralnovexCommand.Dispose();

                    bms.ConnectState = ConnectState.ConsoleDisconnected;

                    msg.DoMsgProcessComplete(msg);

                }
            }
        }

        #endregion

        #region re-connect command line
        /// <summary>
        /// Opens the port and reaches the console. The state is forced to ConsoleDisconnected and
        /// then ConsoleConnecting first, because ShifttoConsole returns true at once when it reads
        /// ConsoleConnected. Two attempts one second apart go to the master. On success the log is
        /// created, device info and the coulomb value are read, scan indices are reset and the unit
        /// is marked as shifted. The message is completed in both cases.
        /// </summary>
        void OnConnectBatMangeSystems(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            if (bms == null)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception("Error when get BMS object,BMS object is null")));

            }
            else
            {

                if (_scanTimer != null)
                {
                    _scanTimer.Change(-1, -1);
                }

                // 设为ConsoleDisconnected
                bms.ConnectState = ConnectState.ConsoleDisconnected;

                // 连接串口
                try
                {
                    // A port that cannot be opened takes the timeout path without completing the
                    // message.
                    m_ralnovexCommand.Create(bms.SerialPortName);
                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }

                _debugout("\r\nportname:" + m_ralnovexCommand.SerialPort.PortName
                    + "\r\nisopen:" + m_ralnovexCommand.SerialPort.IsOpen.ToString()
                    + "\r\nbaudrate:" + m_ralnovexCommand.SerialPort.BaudRate.ToString());

                // 将状态切换为正在连接ConsoleConnecting

                bms.ConnectState = ConnectState.ConsoleConnecting;

                // 串行发送切换命令
                if (ShifttoConsole(msg, 1, 2, true))
                {
                    BatteryView.Utilities.AppLogUtilites.Create();

                    GetBatteryInfos(msg);



                    // Both the unit's and the system's scan counters restart, so rollover counting
                    // begins again at zero.
                    bms.CurrScaningBmu.ResetScanIndex();
                    bms.ReSetScanIndex();

                    // 如果切换成功，则将Online状态给切换
                    bms.CurrScaningBmu.IsShifted = true;
                }

                msg.DoMsgProcessComplete(msg);
            }
         }


        /// <summary>
        /// Tries to reach the console up to 60 times, one second apart, and stops early when
        /// bms.CancelReconnect is set. On success it rebuilds the log workbook and the save thread
        /// and moves scanning back to the first unit; on failure the state becomes
        /// ConsoleDisconnected. The message is completed either way.
        /// </summary>
        void OnReconnectBatMangeSystems(RalnovexMessage msg)
        {

            
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            

            // 设为正在连接状态
            bms.ConnectState = ConnectState.ConsoleConnecting;

            // 串行发送切换命令
            if (!ShifttoConsole(msg, 1, 60, bms.Parallel))
            {
                // 如果切换不成功，则返回错误
                bms.ConnectState = ConnectState.ConsoleDisconnected;
            }
            else
            {
                GetBatteryInfos(msg);

                // connecting is sucess
                bms.ConnectState = ConnectState.ConsoleConnected;

                CreateExcelandWriteInfo(bms);

                _thdSaveScanData = new Thread(SaveDataWork);
                _thdSaveScanData.Start(bms);
                _thdSaveScanData.IsBackground = true;
                _evtSaveLogFinished.Reset();


                // Scanning restarts from Bmus[0], and LastDwellDevice is aligned with it so the
                // next Shift2Dev compares against this unit.
                bms.CurrScaningBmu = bms.Bmus[0];
                bms.LastDwellDevice = bms.CurrScaningBmu.DeviceIndex;
                
                bms.CurrScaningBmu.IsShifted = true;

                bms.CurrScaningBmu.ResetScanIndex();
                bms.ReSetScanIndex();

                // 如果切换成功，则将Online状态给切换
                bms.CurrScaningBmu.IsShifted = true;
            }

            msg.DoMsgProcessComplete(msg);

        }
        #endregion

        #region shift to device
        /// <summary>
        /// Shifts toward the currently selected unit instead of the master (shift2Master false), so
        /// ShifttoConsole sets RealParallel false when that unit is not index 0. The state is set
        /// to ConsoleConnecting first, so a real shift is always attempted. Scan indices are reset
        /// and the shift event is raised even when the shift failed, and this handler never reports
        /// completion.
        /// </summary>
        void OnShift2Dev(RalnovexMessage msg)
        {
            /*
             * use login0 command shift to device 
             * maintain state machine:ConnectState
             * state machine should jump to :
             * 1: console shift.
             * 2: device shift;
             * 3: command line fail
             */

            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            // 设为正在连接状态
            bms.ConnectState = ConnectState.ConsoleConnecting;

            // 再次发送切换命令, 并且是发送到设备，即使是并联状态
            if (!ShifttoConsole(msg, 1, 2, false))
            {
                // 如果切换不成功，则置为断开状态
                bms.ConnectState = ConnectState.ConsoleDisconnected;
            }
            else
            {
                GetBatteryInfos(msg);

                // connecting is sucess
                bms.ConnectState = ConnectState.ConsoleConnected;

                CreateExcelandWriteInfo(bms);

                _thdSaveScanData = new Thread(SaveDataWork);
                _thdSaveScanData.Start(bms);
                _thdSaveScanData.IsBackground = true;
                _evtSaveLogFinished.Reset();

                bms.CurrScaningBmu.IsShifted = true;
            }

            bms.CurrScaningBmu.ResetScanIndex();
            bms.ReSetScanIndex();
            // 在重新正确连接连接完成之后，给出消息：，是否进行切换，内部自动判断加载scaninitilize还是scaninitilize1，主机还是从机
            ShiftEventArgs shiftargs = new ShiftEventArgs(bms);


            // NeedReInitControl is true only when the move crosses between unit 0 and any other
            // unit. Example: LastDwellDevice 0 with current unit 2 gives true, 2 to 3 gives false,
            // and 3 to 0 gives true.
            if ((bms.LastDwellDevice == 0 && bms.CurrScaningBmu.DeviceIndex != 0) ||
                ((bms.LastDwellDevice != 0) && (bms.CurrScaningBmu.DeviceIndex == 0)))
            {
                shiftargs.NeedReInitControl = true;
            }
            else
            {
                shiftargs.NeedReInitControl = false;
            }


            // The shift event is raised synchronously on the worker thread, so subscribers that
            // touch controls have to marshal to the UI thread themselves.
            OnRaiseShiftEvent(this, shiftargs);

            // Updated after the event, so its handlers still see the previous unit in
            // LastDwellDevice.
            bms.LastDwellDevice = bms.CurrScaningBmu.DeviceIndex;

            return;
        }

        #endregion
        /*
         * 在连接成功之后调用的获取电池信息
         * 前提：当前切换到控制台成功
         * !!! 在该方法之前通过ShifttoConsole方法切换到控制台
         * 1)通过info命令获取设备信息
         * 2) 如果设备条形码不存在，则提示输入条形码，通过tbar发送条形码
         * 3)通过totalcoul命令读取软件总电量
         * 
         * 如果在切换的过程中抛出了异常，那么调用的callback方法
         */
         void GetBatteryInfos(RalnovexMessage msg)
        {

                // Requires that the console has been reached. The values in the device-info list
                // are cleared first, so a field that the new 'info' reply lacks does not keep an
                // earlier device's value.
                BatManageSystem bms = msg.MsgArg as BatManageSystem;
                BatManageUnit bmu = bms.CurrScaningBmu;

                // clear device info
                for (Int32 i = 0; i < PwrCellInfo.ListDevInfoDataFieldInfo.Count; i++)
                {
                    PwrCellInfo.ListDevInfoDataFieldInfo[i].Value = null;
                }



                try
                {
                    m_ralnovexCommand.Send("login debug", RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                    m_ralnovexCommand.Send("info", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.RegoutDeviceInfo, 5, 1, 1);

                    
                    #region 如果条形码没有收到，则输入条形码

                    // The device-info list has to contain a 'Barcode' entry: otherwise Find
                    // returns null, the Value access throws, and the call ends in the timeout
                    // path. When its value is null, a modal dialog asks for a serial number on the
                    // worker thread. A 'Test result:pass' reply triggers a fresh 'info', a failure
                    // shows a warning that can be retried, and any other choice leaves the loop.
                    if (PwrCellInfo.ListDevInfoDataFieldInfo.Find(df => df.Key == @"Barcode").Value == null)
                    {
                        while (true)
                        {
                            BarCodeDlg bardlg = new BarCodeDlg();
                            if (DialogResult.OK == bardlg.ShowDialog())
                            {
                                String tbarcmd = "tbar " + bardlg.SerailNumber;
                                // 'tbar <serial>' writes the barcode, and the reply has to contain
                                // 'Test result:pass' for the fresh 'info' to follow.
                                m_ralnovexCommand.Send(tbarcmd, 5);
                                if (m_ralnovexCommand.Response.Contains(@"Test result:pass"))
                                {
                                    m_ralnovexCommand.Send("info", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.RegoutDeviceInfo, 5, 1, 1);
                                }
                                else
                                {
                                    BarCodeMessageBox barwarn = new BarCodeMessageBox();

                                    barwarn.UpdateUILanguage();

                                    if (DialogResult.Retry == barwarn.ShowDialog())
                                    {
                                        continue;
                                    }
                                }
                            }

                            break;
                        }

                    }

                    #endregion

                    Regex regxTotalCoul = new Regex("(?<=(Total Coul(\\s+)?:(\\s+)?))[-0-9]+");
                    // The coulomb reading is kept in UpdateInfo.PreDevCoul, with -1 meaning not
                    // readable. DoUpdataFinish writes this value back after a firmware update, or
                    // asks the user for one when it is -1. Example: 'Total Coul: 52340' stores 52.
                    m_ralnovexCommand.Send("totalcoul", RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                    Match m = regxTotalCoul.Match(m_ralnovexCommand.Response);
                    if (m.Success)
                    {
                        Int32 amp = -1;
                        if (!Int32.TryParse(m.Value, out amp))
                        {
                            UpdateInfo.PreDevCoul = -1;
                        }
                        else
                        {
                            UpdateInfo.PreDevCoul = amp;

                            //convert from mAh to A.h
                            UpdateInfo.PreDevCoul /= 1000;
                        }
                    }
                    else
                    {
                        UpdateInfo.PreDevCoul = -1;
                    }
                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }

            // Reached only when no exception occurred, because the catch above returns early after
            // the timeout path.
            bms.ConnectState = ConnectState.ConsoleConnected;
                
        }

         /// <summary>
         /// Refreshes the device info for the current unit with 'info &lt;index + 1&gt;', for
         /// example 'info 3' for DeviceIndex 2. DoWork reports completion afterwards, also after a
         /// failure.
         /// </summary>
         void OnGetDeviceInfo(RalnovexMessage msg)
         {
             BatManageSystem bms = msg.MsgArg as BatManageSystem;
             BatManageUnit bmu = bms.CurrScaningBmu;

             try
             {
                 m_ralnovexCommand.Send("info "+(bms.CurrScaningBmu.DeviceIndex + 1).ToString(), RalnovexSerialPort.ResponsePattern.Regular,
                     bms.CurrScaningBmu.RegoutDeviceInfo, 5, 1, 1);
             }
             catch (Exception e)
             {
                 CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                 return;
             }
         }


        /// <summary>
        /// shift to console, try ntrytimes times, waiting interval seconds before each try
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="interval"></param>
        /// <param name="ntrytimes"></param>
        /// <param name="shift2Master"></param>
        /// <returns></returns>
        Boolean ShifttoConsole(RalnovexMessage msg, Int32 interval, Int32 ntrytimes, Boolean shift2Master)
        {
            // Retry wrapper: each round sleeps interval seconds and then makes one attempt. Only
            // the last attempt may take the timeout path, because raiseException is true only once
            // the counter reaches 0. Example: interval 1 and ntrytimes 2 give two attempts about a
            // second apart, and only the second reports failures. A LastUpdataError state ends the
            // retries at once, and a cancel request returns false before the next attempt.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;

            Boolean bShifted = false;


            while (ntrytimes-- > 0)
            {
                if (bms.CancelReconnect)
                {
                    _debugout("User cancel re-connect");
                    break;
                }

                if (msg.MsgFlag == MsgFlag.Reconnect)
                {
                    // For Reconnect the counter has already been decremented, so with 60 tries
                    // progress runs 1, 2, ... 60.
                    msg.DoReportProgress(msg, 60-ntrytimes);
                    _debugout("try to shift to console mode: " + ntrytimes.ToString());
                }
                else if (msg.MsgFlag == MsgFlag.ReUpdateVersion || msg.MsgFlag == MsgFlag.UpdateVersion)
                {
                    // For update messages, progress counts up from m_prg, which DoUpdataFinish
                    // sets to 80, and is capped at 99.
                    m_prg++;
                    if (m_prg >= 100) m_prg = 99;
                    msg.DoReportProgress(msg, m_prg);
                }
                Thread.Sleep(interval * 1000);

                //ShifttoConsole线程内部已经进行异常处理了一些try catch，所以不用再次进行捕捉异常
                 bShifted = ShifttoConsole(msg,ntrytimes == 0, shift2Master);

                 if (bms.ConnectState == ConnectState.LastUpdataError) return false;

                 if (!bShifted)
                 {
                 }
                 else
                 {
                     return true;
                 }
                
            }
            return bShifted;
        }


        /// <summary>
        /// One attempt. When the state is not ConsoleConnected, it sends the model's shift sequence
        /// at the shift baud rate if the config asks for one. It then switches to bms.CommRate,
        /// sends an empty line and reports success only if the reply contains
        /// ConnectInfo.ConnectedFlag. When the state already reads ConsoleConnected, it returns
        /// true without touching the port.
        /// </summary>
        private Boolean ShifttoConsole(RalnovexMessage msg,Boolean raiseException, Boolean shift2Master)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            
            try
            {
                // The attempt targets the master when shift2Master is set; otherwise the current
                // unit's index decides the parallel bookkeeping below.
                Int32 currDwellingDevice = bms.CurrScaningBmu.DeviceIndex;
                if (shift2Master) currDwellingDevice = 0;

                #region 切换与否判断

                if (ConnectState.ConsoleConnected != bms.ConnectState)
                {

                    #region 第一部分：根据之前的切换状态，决定串口的波特率与切换命令的切换

                    // 如果机种所定义的配置文件中需要命令才进行切换，否则不进行切换
                    if (ConnectInfo.IsNeedShift)
                    {
                        #region 根据机种参数切换设备

                        // The shift sequence goes out at ConnectInfo.ShiftBaud, and the 500 ms
                        // pauses separate it from the baud change and the baud change from the
                        // probe.
                        m_ralnovexCommand.ConfigBaudrate(ConnectInfo.ShiftBaud);
                        m_ralnovexCommand.Send(ConnectInfo.ShiftSeq);
                        Thread.Sleep(500);

                        #endregion


                        _debugout("Shift to commandline mode.");
                    }
                    else
                    {
                        _debugout("\r\nneed not shift:\r\nportname:" + m_ralnovexCommand.SerialPort.PortName
                            + "\r\nisopen: " + m_ralnovexCommand.SerialPort.IsOpen.ToString()
                            + "\r\nbaudrate: " + m_ralnovexCommand.SerialPort.BaudRate.ToString());

                    }
                    #endregion

                    #region 第二部分：连接设备

                    // 不管之前是否切换，这一部分的代码时用于对连接条件进行判断，并对Bms系统状态进行确认

                    m_ralnovexCommand.ConfigBaudrate(bms.CommRate);

                    Thread.Sleep(500);
     

                    // An empty send with the Connect response pattern; its reply is checked for
                    // ConnectInfo.ConnectedFlag.
                    m_ralnovexCommand.Send("", RalnovexSerialPort.ResponsePattern.Connect, 15, 0);

                    // A null reply counts as a failure, just like a reply without the flag.
                    if (m_ralnovexCommand.Response != null)
                    {
                        if (m_ralnovexCommand.Response.Contains(ConnectInfo.ConnectedFlag))
                        {
                            bms.ConnectState = ConnectState.ConsoleConnected;

                            #region 重建并联状态，以及判断是否是单机
                            // In parallel mode RealParallel, which selects per-unit commands and
                            // sheets elsewhere, is true only when the attempt targets unit 0.
                            // Reaching another unit directly makes the session work as a single
                            // device.
                            if (bms.Parallel)
                            {
                                // 如果当前连接的设备正好是主设备，则设置为串级
                                if (currDwellingDevice == 0)
                                {

                                    bms.Parallel = true;
                                    bms.RealParallel = true;

                                }
                                else
                                {
                                    // local connect single, from previous shift from device to console
                                    bms.RealParallel = false;

                                }
                            }
                            #endregion
                            return true;
                        }

                        return false;
                    }

                    return false;
                    #endregion

                }
                else// 如果状态控制台已经连接，那么验证
                {
                    if (ConnectState.ConsoleConnected == bms.ConnectState)
                    {

                        return true;
                    }
                    return false;
                }
                #endregion

            }
            catch (Exception e)
            {
                #region 处理导致发送异常的网络状况

                // 这是一个特别的处理，因为固件中的背景文件并不能按统一规则同质化，为了解决该问题，就采用这样的方式，通过关键字确定是否是最后一次升级失败，并置位升级标志状态。

                if (m_ralnovexCommand.Residue != null)
                {
                    // 如果升级最后错误标志存在，给出再次dial的提示
                    if (UpdateInfo.RgxUpdataLastError.Any(rgx => rgx.Match(m_ralnovexCommand.Residue).Success))
                    {
                        // Leftover output matching any of UpdateInfo.RgxUpdataLastError sets the
                        // LastUpdataError state, which also stops the retry wrapper. This case
                        // always takes the timeout path, even on an early attempt.
                        bms.ConnectState = ConnectState.LastUpdataError;

                        CmdtimeoutProcess(new  RalnovexPort.CmdTimeoutEventArgs(e));
                        return false;
                    }
                }

                #endregion

                // A serial-port exception flagged WillReconnect is returned as a plain failure
                // without the timeout path, so the retry wrapper can try again. Any other failure
                // takes the timeout path only on the last attempt.
                if (e is RalnovexException.RalnovexSerailPortException)
                {
                    RalnovexException.RalnovexSerailPortException spe = (RalnovexException.RalnovexSerailPortException)e;
                    if (spe.WillReconnect == true) return false;

                    if (raiseException == true)
                    {
                        CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                        return false;
                    }
                }

                if (raiseException == true)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                }

                return false;
            }
            
        }


        void OnShift(RalnovexMessage msg)
        {



        }

        #region get pwrs

        /// <summary>
        /// nRetrievedPages counts the pages read by RetrieveHistoryData, nDatalistStartIndex is
        /// appended to its first datalist command, and progress holds the last transfer percentage
        /// computed in TransBinFile.
        /// </summary>
        int nRetrievedPages = 0,nDatalistStartIndex = 0,progress = 0;


        #region 【警告】本线程目前只有在扫描的时候才使用，所以传入参数中的ScanPage没有使用到，如果其他线程中使用改方法，那么需要注意!

        /// <summary>
        /// 获取BMS中的电池信息
        /// </summary>
        /// <param name="msg"></param>
        /// 【警告】本线程目前只有在扫描的时候才使用，所以传入参数中的ScanPage没有使用到，如果其他线程中使用改方法，那么需要注意!
        void OnGetpwrs(RalnovexMessage msg)
        {
            // One scan tick. It requires ConsoleConnected: otherwise a parallel system with more
            // than one unit online reports a serial-port exception marked WillReconnect, and every
            // other case a plain exception, both through the timeout path. When connected, it
            // reads the getpwr data, queues one log row, reads the extra configured commands,
            // decides whether the log file must roll over and raises ScanFinish.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            if (ConnectState.ConsoleConnected != bms.ConnectState)
            {
                if (bms.Parallel)
                {
                    //如果并联状态中，且在线数目大于1，则重连，否则是通信断开
                    if (bms.Bmus.Count(bu => bu.IsOnline) > 1)
                    {
                        CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new RalnovexException.RalnovexSerailPortException(null,true, @"在'OnGetpwrs'中，设备处于连接断开状态，由于设备处于级联状态，且此前在线设备数目大于1，所以进行重连")));
                        return;
                    }
                }
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception(@"在'OnGetpwrs'中，设备处于连接断开状态，扫描任务返回")));
                
            }
            else
            {
                // A changed interval takes effect by restarting the timer here, inside a tick,
                // with the next tick due at once.
                if (DataLogInfo.IsIntervalChanged)
                {
                    _scanTimer.Change(0, DataLogInfo.Interval);
                    DataLogInfo.IsIntervalChanged = false;
                }
                // true if a new day comes
                if (DateTime.Now.Day != nDay)
                {
                    // nDay holds the day of month of the last tick whose reads succeeded, so any
                    // difference marks a new day.
                    isNewDay = true;
                }

                try
                {
                    #region 获取电池信息:getpwr并且保存数据到数据对象中

                    // Single mode sends 'getpwr' for the device and queues one flat row for sheet
                    // 1. Real parallel mode sends 'getpwr <n>' for the current unit plus 'pwr' for
                    // all units, and queues one row whose elements are per-unit rows that
                    // SaveDataWork spreads over sheets 1 to n. Rows are added under the lock on
                    // _dataRowQueue, which the save thread shares.
                    if (!bms.RealParallel)
                    {
                        /*
                         * send getpwr command to get
                         * regin: getpwr information
                         * get basic st infomation
                         */


                        m_ralnovexCommand.Send("getpwr", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.RegoutGetpwrData, 5, 3);

                        /*
                         * if source is not pwr mode
                         * get pwrs sts data
                         */
                        lock (_dataRowQueue) _dataRowQueueUsing.Enqueue(PwrCellInfo.GetGetpwrDataForSave(DataLogInfo.WillSaveCellData));
                    }
                    else
                    {
                        m_ralnovexCommand.Send("getpwr " + (bms.CurrScaningBmu.DeviceIndex + 1).ToString(),
                            RalnovexSerialPort.ResponsePattern.Regular,
                            bms.CurrScaningBmu.RegoutGetpwrData, 5, 3);
                        



                        m_ralnovexCommand.Send("pwr", RalnovexSerialPort.ResponsePattern.Regular, bms.RegoutPwrsData, 5, 3, 3);


                        lock (_dataRowQueue) _dataRowQueueUsing.Enqueue(PwrCellInfo.GetPwrDataForSave());
                    }
                    #endregion


                    #region 获取电池信息:波形数据以及电压、电流、温度校准数据
                    // Extra data commands from the general config. Disabled entries are skipped,
                    // and an address-bound entry gets the 1-based unit number appended, for
                    // example 'cmd 2' for DeviceIndex 1. There is a 100 ms pause before each send.
                    for (int i = 0; i < PwrCellInfo.CommandDataFieldListInfoList.Count; i++)
                    {

                        CommandDataFieldListInfo cmdDataItem = PwrCellInfo.CommandDataFieldListInfoList[i];

                        if (cmdDataItem.Enabled)
                        {
                            String sendCmd = cmdDataItem.Command;
                            if (cmdDataItem.AssociatedAddr)
                            {
                                sendCmd = cmdDataItem.Command + " " + (bms.CurrScaningBmu.DeviceIndex + 1).ToString();
                            }

                            System.Threading.Thread.Sleep(100);

                            m_ralnovexCommand.Send(sendCmd, RalnovexSerialPort.ResponsePattern.Regular, cmdDataItem.Timeout, cmdDataItem.TryTime);
                            String response = m_ralnovexCommand.Response;
                            // Fields are searched in order, each search starting after the
                            // previous match, so they have to appear in the reply in the same
                            // order as in the config. A field whose pattern does not match keeps
                            // its old value and does not move the search position.
                            Int32 from = 0;
                            for (int j = 0; j < cmdDataItem.DataFieldInfoList.Count; j++)
                            {
                                DataFieldInfo dfitem = cmdDataItem.DataFieldInfoList[j];
                                // if regex is empty, can not get data by regex opeation, just continue
                                if (!String.IsNullOrEmpty(dfitem.RegexStr))
                                {
                                    Regex regxFlag = new Regex(dfitem.RegexStr);
                                    Match m = regxFlag.Match(response, from);
                                    if (m.Success)
                                    {
                                        from = m.Index + m.Length;
                                        if (dfitem.Type == typeof(double) || dfitem.Type == typeof(Int32))
                                        {
                                            // Numeric fields are divided by Accuracy in double
                                            // arithmetic: '3300' with Accuracy 1000 gives 3.3.
                                            // Text that does not parse becomes 0, and an Accuracy
                                            // of 0 yields Infinity or NaN rather than an
                                            // exception.
                                            double val = 0, acc = dfitem.Accuracy;
                                            Double.TryParse(m.Value, out val);
                                            dfitem.Value = val / acc;
                                        }
                                        else
                                        {
                                            dfitem.Value = m.Value;
                                        }
                                    }
                                }
                                else
                                {
                                }

                            }

                        }

                    }

                    #endregion

                    // 切换索引标志，切换标志
                    Object lck = new Object();

                    lock (lck)
                    {
                        Boolean isIncreaseIndex = false;

                        if(bms.RealParallel)
                        {
                            // A rollover by count happens when the relevant scan index is a
                            // positive multiple of DataLogInfo.CountPerFile: with 1000 rows per
                            // file, index 2000 triggers it and 2001 does not. Real parallel mode
                            // counts on the system, and other modes count on the unit.
                            isIncreaseIndex =  bms.ScanIndex > 0  && (bms.ScanIndex % DataLogInfo.CountPerFile == 0);
                        }
                        else
                        {
                            isIncreaseIndex = (bmu.ScanIndex > 0)  && (bmu.ScanIndex % DataLogInfo.CountPerFile == 0);
                        }
                       
                        
                        // Equivalent to: a count rollover, or a new day while NewDayCreateFile is
                        // set, or a unit ScanIndex of 1048575 or more, or changed save content, or
                        // a changed log path. Example: index 500 on the same day with nothing
                        // changed gives false.
                        willCreateNewFile =  !(!isIncreaseIndex 
                            && (!isNewDay || !DataLogInfo.NewDayCreateFile)  
                            &&(bmu.ScanIndex < 1048575  && !DataLogInfo.IsSaveContentChanged))
                            || DataLogInfo.IsLogPathChanged ;

                            // Set only here; SaveDataWork clears it after creating the new file.
                            if (willCreateNewFile) { m_createNeeFileFlag = true; }

                    }// end of lock

                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    // return to system, exit 
                    return;
                    
                }

                // The change flags are consumed once per tick, so a single settings change leads
                // to a single new file.
                if (DataLogInfo.IsLogPathChanged) { DataLogInfo.IsLogPathChanged = false; }
                if (DataLogInfo.IsSaveContentChanged) { DataLogInfo.IsSaveContentChanged = false; }

                if (isNewDay)
                {
                    isNewDay = false;
                }

                // Recorded only after a tick whose reads succeeded, so a failed tick keeps the old
                // day and the next successful tick still sees the change.
                nDay = DateTime.Now.Day;

                if (willCreateNewFile)
                {

                    _debugout("Should create new excel in scan_timer calllback.");

                    // Swap under the shared lock: the queue being filled becomes Remain, so its
                    // rows still go to the old file, and new rows go to the other queue. The scan
                    // index then restarts, and _evtWaitSaveLastRow releases the save thread
                    // waiting in its rollover branch.
                    lock (_dataRowQueue)
                    {
                        if (_dataRowQueueUsing == _dataRowQueue)
                        {
                            _dataRowQueueRemain = _dataRowQueueUsing;
                            _dataRowQueueUsing = _dataRowQueuebackup;
                        }
                        else
                        {
                            _dataRowQueueRemain = _dataRowQueueUsing;
                            _dataRowQueueUsing = _dataRowQueue;
                        }
                    }

                    // The counter that drove the rollover is the one reset: the unit's counter in
                    // single mode, the system's counter in real parallel mode.
                    if(!bms.RealParallel)
                        bmu.ResetScanIndex(); else   bms.ReSetScanIndex();
                    _evtWaitSaveLastRow.Set();

                }

                // 发送扫描完毕消息
                ScanFinishEventArgs scanfeargs = new ScanFinishEventArgs(bms);
                // Raised on the worker thread after every connected tick that did not throw; its
                // handlers have to marshal to the UI thread themselves.
                scanfeargs.IsScanSuccessful = true;
                OnRaiseScanFinishEvent(this, scanfeargs);
                

            }


        }
        #endregion

        #endregion

        /// <summary>
        /// Starts or stops periodic scanning according to bms.ScanEnable, and does nothing when the
        /// console is not connected. The first start creates the timer with one interval of delay
        /// and keeps getpwr_msg as its reusable state; later starts fire it immediately.
        /// </summary>
        void OnCycleScan(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;   
            
            if( ConnectState.ConsoleConnected != bms.ConnectState)
                return;

            #region 判断扫描是否打开
            

            if (bms.ScanEnable)
            {
                _debugout("enable scan");
                
                if (_scanTimer == null)
                {
                    // create getpwr message
                    // call timer callback to set message
                    // call start thread method to fresh
                    getpwr_msg = msg.CreateMessage(MsgFlag.GetPwrs, bms, MultiLanguages.GetItemName("scanning"));
                    _scanTimer = new Timer(ScanTimerCallback, getpwr_msg, DataLogInfo.Interval, DataLogInfo.Interval);
                }
                else
                {
                    _scanTimer.Change(0, DataLogInfo.Interval);
                }

            }
            else
            {
                _debugout("disable scan");
                if(_scanTimer != null)
                    _scanTimer.Change(-1, DataLogInfo.Interval);
            }
                
            #endregion

            

        }


        void OnSetScanOption(RalnovexMessage msg)
        {

        }
        #region save data worker
         /*
          * save data to excel,device information: then dell data
          * the queue is empty: save device information
          * while the queue is not empty: and the console is connected:save data in to excel; else return
        */ 
        void SaveDataWork(Object state)
        {
            // Save thread body. Every 100 ms while the system stays ConsoleConnected, it opens the
            // workbook, handles a pending rollover, drains the active queue and closes the
            // workbook again. Single-mode rows go to sheet 1, while in real parallel mode element
            // k of a row goes to sheet k + 1, matching the sheets CreateExcelandWriteInfo creates.
            // An exception is logged, the round is abandoned, and the next round starts 100 ms
            // later.
            BatManageSystem bms = (BatManageSystem)state;
            BatManageUnit bmu = bms.CurrScaningBmu;
            Int32 nWorkingEndIndex = 0;
            Boolean bSkipFlag = false;

            while (bms.ConnectState == ConnectState.ConsoleConnected)
            {
                Thread.Sleep(100);
                try
                {

                    // This is the only place where _evtSaveLogFinished is set: the Disconnect
                    // handler is current and both queues are empty.
                    if (_currentProcessMsg.MsgFlag == MsgFlag.Disconnect
                        && _dataRowQueueRemain.Count == 0 && _dataRowQueueUsing.Count == 0)
                    {
                        _npoi.CloseExcel();
                        _evtSaveLogFinished.Set();
                    }

                    // OpenExcel runs at the start of every round and CloseExcel at its end, so the
                    // workbook is closed between rounds; the rollover branch closes and reopens it
                    // around the new file.
                    _npoi.OpenExcel();

                    if (m_createNeeFileFlag)
                    {
                        // OnGetpwrs raises the flag before it swaps the queues, and this wait,
                        // limited to 10 s, lets the swap finish so Remain holds the old file's
                        // rows. Those rows go into the old workbook, which is then closed, and a
                        // fresh workbook is created before the flag is cleared.
                        _evtWaitSaveLastRow.WaitOne(10000);

                        lock (_dataRowQueue)
                        if (_dataRowQueueRemain.Count > 0) // 如果个数不为0
                        {
                            // The count is taken before dequeuing, so the loop writes exactly the
                            // rows present when the lock was taken, and the lock keeps the scan
                            // from adding rows in the meantime.
                            nWorkingEndIndex = _dataRowQueueRemain.Count;

                            if (!bms.RealParallel)
                            {
                                while (nWorkingEndIndex-- > 0)
                                {
                                    if (bSkipFlag) break;
                                    object[] item = _dataRowQueueRemain.Dequeue();
                                    _npoi.WriteExcelRow(1, 0, item);
                                }
                            }
                            else
                            {
                                while (nWorkingEndIndex-- > 0)
                                {
                                    if (bSkipFlag) break;
                                    object[] parallel_item = _dataRowQueueRemain.Dequeue();

                                    for (Int32 sheet_index = 0; sheet_index < parallel_item.Length; sheet_index++)
                                    {
                                        // Example: a real parallel row of three elements writes
                                        // element 0 to sheet 1, element 1 to sheet 2 and element 2
                                        // to sheet 3.
                                        object[] pwrsioitem = (object[])parallel_item[sheet_index];
                                        _npoi.WriteExcelRow(sheet_index + 1, 0, pwrsioitem);
                                    }
                                }
                            }
                        }

                        _npoi.CloseExcel();

                        CreateExcelandWriteInfo(bms);
                        m_createNeeFileFlag = false;
                        _debugout("create new");
                        _npoi.OpenExcel();
                    }

                    // The active queue is drained only when no rollover is pending; while one is
                    // pending, its rows wait for the new file.
                    lock (_dataRowQueue)
                    if (_dataRowQueueUsing.Count > 0 && !m_createNeeFileFlag)
                    {
                        nWorkingEndIndex = _dataRowQueueUsing.Count;

                        if (!bms.RealParallel)
                        {
                            while (nWorkingEndIndex-- > 0)
                            {
                                if (bSkipFlag) break;
                                object[] item = _dataRowQueueUsing.Dequeue();
                                _npoi.WriteExcelRow(1, 0, item);
                            }
                        }
                        else
                        {
                            while (nWorkingEndIndex-- > 0)
                            {
                                if (bSkipFlag) break;
                                object[] parallel_item = _dataRowQueueUsing.Dequeue();

                                for (Int32 sheet_index = 0; sheet_index < parallel_item.Length; sheet_index++)
                                {
                                    object[] pwrsioitem = (object[])parallel_item[sheet_index];
                                    _npoi.WriteExcelRow(sheet_index + 1, 0, pwrsioitem);
                                }
                            }
                        }
                    }

                    bSkipFlag = false;
                    _npoi.CloseExcel();

                }
                catch (Exception ex)
                {
                    _debugout(ex.Message);
                    bSkipFlag = true;
                }
                if (bSkipFlag)
                    _debugout("break out for write failed");
                bSkipFlag = false;

            }// end of while
            
            _debugout("the savethread quit");
        }
        #endregion

        #region excel operation
        /// <summary>
        /// create excel and write device information
        /// </summary>
        void CreateExcelandWriteInfo(BatManageSystem bms)
        {
            // Creates a new workbook at DataLogInfo.LogPath and writes its fixed parts: sheet 0
            // gets an 'item/description' header and one row per device-info field, and each data
            // sheet gets a title row. Real parallel mode uses MaxUnit + 1 sheets, so MaxUnit 3
            // gives 'Module Information' plus 'Module Scan data of 1' to 'of 3'; other modes use
            // two sheets. Failures take the timeout path.
            BatManageUnit bmu = bms.CurrScaningBmu;

            try
            {
                #region add devinfo and pwr information


                #region Modified>> order sheet name
                String[] arrSheetName;
                if (bms.RealParallel)
                {
                    arrSheetName = new String[bms.MaxUnit + 1];
                    arrSheetName[0] = "Module Information";

                    for (int i = 0; i < bms.MaxUnit; i++)
                    {
                        arrSheetName[i + 1] = "Module Scan data of " + (i + 1).ToString();
                    }
                }
                else
                {
                    arrSheetName = new String[2];
                    arrSheetName[0] = "Module Information";
                    arrSheetName[1] = "Module Scan data";
                }

                #endregion

                // create workbook, with order specified sheet
                _npoi.CreateExcel(DataLogInfo.LogPath, arrSheetName);

                // OpenExcel
                _npoi.OpenExcel();

                _npoi.WriteExcelRow(0, 0, new Object[] { "item", "description"});

                // The device-info values come from the last 'info' reply, so callers read device
                // info before creating the file.
                foreach (DataFieldInfo df in PwrCellInfo.ListDevInfoDataFieldInfo)
                {
                    object[] row = new object[2];
                    row[0] = df.ColName;
                    row[1] = df.Value;
                    _npoi.WriteExcelRow(0, 0, row);

                }

                /*
                * write excel row header and setting
                */
                if (bms.RealParallel)
                {
                    // Parallel files get the pwr title row on every per-unit sheet, and single
                    // files get the getpwr titles on sheet 1 only.
                    List<Object> pwrlist = PwrCellInfo.GetPwrDataHeaderTitles();
                    for (Int32 page = 0; page < bms.MaxUnit; page++)
                        _npoi.WriteExcelRow(page + 1, 0, pwrlist.ToArray());
                }
                else
                {
                    List<Object> getpwrlist = PwrCellInfo.GetGetpwrDataHeaderTitles(true, false);
                    _npoi.WriteExcelRow(1, 0, getpwrlist.ToArray());
                }

                #endregion

                _npoi.CloseExcel();
            }
            catch (Exception e)
            {
                
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                
            }
        }
        #endregion

        #region login
        /// <summary>
        /// Logs in to one unit with 'login &lt;index + 1&gt; debug', for example 'login 3 debug'
        /// for index 2. It sends only when the index is below MaxUnit and the unit is online and
        /// not yet logged in. A reply containing '_debug' sets IsLogin, so later calls skip the
        /// command; send failures take the timeout path instead of being thrown.
        /// </summary>
        public void Login(BatManageSystem bms, Int32 nDeviceIndex)
        {
            String setcmd = string.Empty;
            if (nDeviceIndex < bms.MaxUnit)
            {
                try
                {
                    if (bms.Bmus[nDeviceIndex].IsOnline && !bms.Bmus[nDeviceIndex].IsLogin)
                    {
                        setcmd = "login " + (nDeviceIndex + 1).ToString() + " debug";
                        m_ralnovexCommand.Send(setcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                        if (m_ralnovexCommand.Response.Contains("_debug"))
                        {
                            bms.Bmus[nDeviceIndex].IsLogin = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Logs in to the unit in NewOnLineDeviceIndex after a 1 s pause. An exception from the
        /// send leaves DoWork and ends the worker through RunWorkerCompleted, and no completion is
        /// reported for this flag.
        /// </summary>
        void OnReLogin(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            String setcmd = "login " + (bms.NewOnLineDeviceIndex + 1).ToString() + " debug";

            Thread.Sleep(1000);
            m_ralnovexCommand.Send(setcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
            if (m_ralnovexCommand.Response.Contains("_debug"))
            {
                bms.Bmus[bms.NewOnLineDeviceIndex].IsLogin = true;
            }
        }
        #endregion
        #region set parameter

        /// <summary>
        /// Writes the parameter item currently selected in the dialog. In real parallel mode with
        /// IsSetAll, every online unit gets its own selected item, a login and a set command, with
        /// progress 20 + 60·k/online (40, 60, 80 for three units) and then 100. Otherwise only the
        /// current unit is set, with progress 50 and then 100. WriteSetVal stores a value only when
        /// CheckSetResult accepts the reply, and a send failure ends everything through the timeout
        /// path.
        /// </summary>
        void OnParameterSet(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUParamCollection bmuParams = bmu.BmuParams;
            BMUParamterItem settingItem = bmuParams.CurrentSettingParamItem;

            String regoutCmd = String.Empty;


            // set all parameter, cascade mode
            #region Implementation with seting all
            if (bms.RealParallel && bmuParams.IsSetAll)
            {
                Int32 k = 0;
                // onlineCnt is the divisor for progress; units are visited by index up to MaxUnit,
                // and offline ones are skipped without advancing k.
                Int32 onlineCnt = bms.Bmus.Count(bmus => bmus.IsOnline);

                #region set parameter of each module
                for (Int32 i = 0; i < bms.MaxUnit; i++)
                {
                    if (bms.Bmus[i].IsOnline)
                    {
                        bmu = bms.Bmus[i];
                        bmuParams = bmu.BmuParams;
                        bmuParams.OperateResult = false;

                        settingItem = bmuParams.CurrentSettingParamItem;

                        // Each unit's own selected item builds the command with that unit's
                        // 1-based number.
                        regoutCmd = settingItem.GetSetCmdString(i + 1);

                        try
                        {
                            Login(bms, i);
                            m_ralnovexCommand.Send(regoutCmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                        }

                        catch (Exception e)
                        {
                            CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                            return;
                        }

                        bmu.BmuParams.OperateResult = bmu.BmuParams.CurrentSettingParamItem.CheckSetResult(m_ralnovexCommand.Response);

                        if (bmu.BmuParams.OperateResult)
                        {
                            bmu.BmuParams.CurrentSettingParamItem.WriteSetVal();
                        }

                        // Records which unit was written last during the set-all pass.
                        bms.CurrSettingDeviceIndex = i;

                        // add by 20130903 for setting all
                        msg.DoReportProgress(msg,20+(10*6*(++k))/onlineCnt);

                    }
                }
                #endregion

                msg.DoReportProgress(msg, 100);
            }
            #endregion


            // not set all: not cascade mode, concurrent mode, or setting current cell 
            else
            {

                // Only in parallel mode does the set command need a per-unit login first.
                if (bms.Parallel) Login(bms, bmu.DeviceIndex);
                msg.DoReportProgress(msg, 50); 
                try
                {
                    regoutCmd = settingItem.GetSetCmdString(bms.CurrScaningBmu.DeviceIndex + 1);
                    m_ralnovexCommand.Send(regoutCmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 2);
                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }

                bmu.BmuParams.OperateResult = settingItem.CheckSetResult(m_ralnovexCommand.Response);

                if (bmu.BmuParams.OperateResult)
                {
                    settingItem.WriteSetVal();
                }

                msg.DoReportProgress(msg, 100);
            }
        }

        /// <summary>
        /// Reads every parameter group of the current unit: each non-empty refresh command is sent
        /// after a 100 ms pause, and RegoutParamters parses its reply into group i.
        /// DictParamOperationResult[Refresh] becomes true only when all sends succeed; the first
        /// failure sets it false and takes the timeout path.
        /// </summary>
        void RefreshParam(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUParamCollection bmuParams = bmu.BmuParams;

            // Login returns without sending when the unit is offline, already logged in, or at an
            // index not below MaxUnit.
            Login(bms, bmu.DeviceIndex);
            try
            {

                for (Int32 i = 0; i < bmuParams.Count; i++)
                {
                    BMUParamItemCollection item = bmuParams[i];
                    String command = item.GetCommand(bmu.DeviceIndex + 1, SetCommandType.Refresh);

                    System.Threading.Thread.Sleep(100);

                    if (!String.IsNullOrEmpty(command))
                    {
                        m_ralnovexCommand.Send(command, RalnovexSerialPort.ResponsePattern.Regular, 5, 3);
                        bmu.RegoutParamters(m_ralnovexCommand.Response, i);
                    }
                }



            }
            catch (Exception e)
            {
                bmuParams.DictParamOperationResult[ParamOperationType.Refresh] = false;
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                return;
            }

            bmuParams.DictParamOperationResult[ParamOperationType.Refresh] = true;
        }

        /// <summary>
        /// Sends each group's save command and stops at the first reply without
        /// operationSuccessfulFlag, which leaves the result false. The result starts true, so a
        /// unit without any save commands counts as saved. Completion is reported only when no
        /// exception occurred.
        /// </summary>
        void OnSaveConfig(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUParamCollection bmuParams = bmu.BmuParams;

            String command = String.Empty;

            Login(bms, bmu.DeviceIndex);
            try
            {
                bmuParams.DictParamOperationResult[ParamOperationType.Save] = true;

                for (Int32 i = 0; i < bmuParams.Count; i++)
                {
                    BMUParamItemCollection item = bmuParams[i];
                    String sendcmd = item.GetCommand(bmu.DeviceIndex + 1, SetCommandType.Save);

                    System.Threading.Thread.Sleep(100);

                    if (!String.IsNullOrEmpty(sendcmd))
                    {
                        command = sendcmd;

                        m_ralnovexCommand.Send(sendcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 3);
                        if (!m_ralnovexCommand.Response.Contains(MsgBackgroundWorker.operationSuccessfulFlag))
                        {
                            bmuParams.DictParamOperationResult[ParamOperationType.Save] = false;
                            break;
                        }
                    }
                }
            }


            catch (Exception e)
            {
                bmuParams.DictParamOperationResult[ParamOperationType.Save] = false;
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                return;
            }

                msg.DoMsgProcessComplete(msg);

        }

        /// <summary>
        /// Restores defaults with each group's default command. Only if every reply contained
        /// operationSuccessfulFlag does it read every group back with its refresh command, and that
        /// pass has to succeed as well. The Default result stays true only if both passes succeed,
        /// and completion is skipped when a send throws.
        /// </summary>
        void OnDefaultConfig(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUParamCollection bmuParams = bmu.BmuParams;

            String command = String.Empty;

            Login(bms, bmu.DeviceIndex);
            try
            {
                bmuParams.DictParamOperationResult[ParamOperationType.Default] = true;

                for (Int32 i = 0; i < bmuParams.Count; i++)
                {
                    BMUParamItemCollection item = bmuParams[i];

                    System.Threading.Thread.Sleep(100);

                    String sendcmd = item.GetCommand(bmu.DeviceIndex + 1, SetCommandType.Default);

                    if (!String.IsNullOrEmpty(sendcmd))
                    {
                        command = sendcmd;
                        m_ralnovexCommand.Send(sendcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 0);


                        if (!m_ralnovexCommand.Response.Contains(MsgBackgroundWorker.operationSuccessfulFlag))
                        {
                            bmuParams.DictParamOperationResult[ParamOperationType.Default] = false;
                            break;
                        }
                    }
                }

                if (bmuParams.DictParamOperationResult[ParamOperationType.Default])
                {
                    for (Int32 i = 0; i < bmuParams.Count; i++)
                    {
                        BMUParamItemCollection item = bmuParams[i];
                        String sendcmd = item.GetCommand(bmu.DeviceIndex + 1, SetCommandType.Refresh);
                        if (!String.IsNullOrEmpty(sendcmd))
                        {
                            command = sendcmd;
                            m_ralnovexCommand.Send(sendcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 0);
                            bmu.RegoutParamters(m_ralnovexCommand.Response, i);

                            if (!m_ralnovexCommand.Response.Contains(MsgBackgroundWorker.operationSuccessfulFlag))
                            {
                                bmuParams.DictParamOperationResult[ParamOperationType.Default] = false;
                                break;
                            }
                        }
                    }
                }


                msg.DoMsgProcessComplete(msg);
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
            }
        }
        #endregion

        #region Control Operation
        /// <summary>
        /// Same pattern as OnParameterSet, applied to protection controls, except that the set-all
        /// branch depends on bms.Parallel instead of RealParallel. In the single branch, a
        /// non-parallel system always uses unit number 1 and skips the login.
        /// </summary>
        void OnProtectionSet(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUControlCollection bmuControl = bmu.BmuControls;
            BMUControlItem settingItem = bmuControl.CurrentSettingItem;

            String regoutCmd = String.Empty;

            // add online all mode
            #region Implementation with seting all
            if (bms.Parallel && bmuControl.IsSetAll)
            {
                Int32 k = 0;
                Int32 onlineCnt = bms.Bmus.Count(bmus => bmus.IsOnline);

                #region set parameter of each module
                for (Int32 i = 0; i < bms.MaxUnit; i++)
                {
                    if (bms.Bmus[i].IsOnline)
                    {
                        bmu = bms.Bmus[i];
                        bmuControl = bmu.BmuControls;
                        bmuControl.OperateResult = false;
                        settingItem = bmuControl.CurrentSettingItem;
                        regoutCmd = settingItem.GetSetCmdString(i + 1);

                        try
                        {
                            Login(bms, i);
                            m_ralnovexCommand.Send(regoutCmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                        }
                        catch (Exception e)
                        {
                            CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                            return;
                        }

                        bmuControl.OperateResult = bmuControl.CurrentSettingItem.CheckSetResult(m_ralnovexCommand.Response);

                        if (bmuControl.OperateResult)
                        {
                            bmuControl.CurrentSettingItem.WriteSetVal();
                        }

                        msg.DoReportProgress(msg, 20 + (10 * 6 * (++k)) / onlineCnt);
                    }
                }
                #endregion

                msg.DoReportProgress(msg, 100);
            }
            #endregion
            else
            {
                msg.DoReportProgress(msg, 50); 
                try
                {
                    if (!bms.Parallel)
                    {
                        regoutCmd = bmuControl.CurrentSettingItem.GetSetCmdString(1);
                    }
                    else
                    {
                        Login(bms, bmu.DeviceIndex);
                        regoutCmd = bmuControl.CurrentSettingItem.GetSetCmdString(bmu.DeviceIndex + 1);
                    }

                    m_ralnovexCommand.Send(regoutCmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                }
                catch (Exception e)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }

                bmuControl.OperateResult = bmuControl.CurrentSettingItem.CheckSetResult(m_ralnovexCommand.Response);

                if (bmuControl.OperateResult)
                {
                    bmuControl.CurrentSettingItem.WriteSetVal();
                }
                msg.DoReportProgress(msg, 100);
        }
            // Completion is reported after either branch; a send failure returns earlier without
            // it.
            msg.DoMsgProcessComplete(msg);
        }

        /// <summary>
        /// Sends each control group's default command, then, only if all of them succeeded,
        /// refreshes every group and parses it with RegoutControls. Either pass stops at the first
        /// reply lacking operationSuccessfulFlag, and the outcome is stored under
        /// ControlOperationType.Default.
        /// </summary>
        void OnDefaultProt(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUControlCollection bmuControl = bmu.BmuControls;

            String command = String.Empty;

            Login(bms, bmu.DeviceIndex);
            try
            {
                bmuControl.DictParamOperationResult[ControlOperationType.Default] = true;

                for (Int32 i = 0; i < bmuControl.Count; i++)
                {
                    BMUContorlItemCollection item = bmuControl[i];

                    System.Threading.Thread.Sleep(100);

                    String sendcmd = item.GetCommand(bmu.DeviceIndex + 1, SetCommandType.Default);

                    if (!String.IsNullOrEmpty(sendcmd))
                    {
                        command = sendcmd;
                        m_ralnovexCommand.Send(sendcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 0);


                        if (!m_ralnovexCommand.Response.Contains(MsgBackgroundWorker.operationSuccessfulFlag))
                        {
                            bmuControl.DictParamOperationResult[ControlOperationType.Default] = false;
                            break;
                        }
                    }
                }

                if (bmuControl.DictParamOperationResult[ControlOperationType.Default])
                {
                    for (Int32 i = 0; i < bmuControl.Count; i++)
                    {
                        System.Threading.Thread.Sleep(100);

                        m_ralnovexCommand.Send(bmuControl[i].GetCommand(bmu.DeviceIndex + 1, SetCommandType.Refresh), RalnovexSerialPort.ResponsePattern.Regular, 10, 1);
                        bmu.RegoutControls(m_ralnovexCommand.Response, i);

                        if (!m_ralnovexCommand.Response.Contains(MsgBackgroundWorker.operationSuccessfulFlag))
                        {
                            bmuControl.DictParamOperationResult[ControlOperationType.Default] = false;
                            break;
                        }
                    }
                }


                msg.DoMsgProcessComplete(msg);
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
            }
        }

        /// <summary>
        /// Reads every control group back, pausing 100 ms before each refresh command. The Refresh
        /// result is set false before starting and true only after the whole loop, so a failure
        /// partway through leaves it false.
        /// </summary>
        void OnRefreshProtection(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            BMUControlCollection bmuControl = bmu.BmuControls;

            Login(bms, bmu.DeviceIndex);

            bmuControl.DictControlOperationResult[ControlOperationType.Refresh] = false;
            try
            {
                for (Int32 i = 0; i < bmuControl.Count; i++)
                {
                    System.Threading.Thread.Sleep(100);

                    m_ralnovexCommand.Send(bmuControl[i].GetCommand(bmu.DeviceIndex + 1, SetCommandType.Refresh), RalnovexSerialPort.ResponsePattern.Regular, 10, 1);
                    bmu.RegoutControls(m_ralnovexCommand.Response, i);
                }

                bmuControl.DictControlOperationResult[ControlOperationType.Refresh] = true;

                msg.DoMsgProcessComplete(msg);
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
            }
        }
        #endregion

        #region history data get operation

        /// <summary>
        /// Dumps the detailed event and history lists to DetailHisDataPath. 'stat' supplies both
        /// item counts, and the block estimate used for progress is (events + history) / 15 + 1:
        /// 100 and 200 give 21. When both counts are unreadable (-1 each), the integer division
        /// gives 0, plus 1 makes 1.
        /// </summary>
        void OnGetDtailHisData(RalnovexMessage msg)
        {
            Regex rgEventCount = new Regex(@"(?<=(Data Items\s+:\s+))\d+");
            Regex rgHisCount = new Regex(@"(?<=(HisData Items\s+:\s+))\d+");

            Match mcEventCount;
            Match mcHisCount;

            Int32 eventCount = (-1);
            Int32 HisCount = (-1);


            m_ralnovexCommand.Send(null, null, "stat", 5, 0, false, true);

            if (!String.IsNullOrEmpty(m_ralnovexCommand.Response))
            {
                mcEventCount = rgEventCount.Match(m_ralnovexCommand.Response);
                mcHisCount = rgHisCount.Match(m_ralnovexCommand.Response);
                if (mcEventCount.Success)
                {
                    Int32.TryParse(mcEventCount.Value, out eventCount);
                }

                if (mcHisCount.Success)
                {
                    Int32.TryParse(mcHisCount.Value, out HisCount);
                }
            }


            /*
             * to raise progress till 100
             */
            Int32 totol_datalist_items_count = (eventCount + HisCount) / 15 + 1;

            // Events are read before history, and both dumps use the same estimate, so the
            // progress bar starts again for the second list.
            GetDetailedHisData(msg, "datalist event dtls 0", totol_datalist_items_count);

            GetDetailedHisData(msg, "datalist history dtls 0", totol_datalist_items_count);

            msg.DoMsgProcessComplete(msg);
        }

        /// <summary>
        /// Runs the configured user test sequence and writes every reply to UserDefDataPath. A
        /// 'login' entry re-shifts to the master, and datalist entries are paged by
        /// RetrieveHistoryData. Any other entry is sent with a timeout of 1.5 × nTime, so nTime 4
        /// gives 6. Exceptions are only logged, and completion is always reported.
        /// </summary>
        void OnGetUserData(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            EquipmentTest.Utilities.SubTestItem sti;

            EquipmentTest.Utilities.TestItem tstItem = bms.TestItem;

            try
            {
                Int32 nCount = tstItem.Count;
                // Progress is reported at the start of each entry as i·100/count, for example 0,
                // 25, 50 and 75 for four entries; an empty sequence reports nothing.
                for (Int32 i = 0; i < nCount; i++)
                {

                    /*
                     * progress
                     */
                    msg.DoReportProgress(msg, (i * 100) / nCount);

                    sti = tstItem[i];

                    if (sti.StrCommand == "login")
                    {
                        // Forcing the disconnected state makes ShifttoConsole attempt a real shift
                        // (three tries, one second apart) instead of returning true at once.
                        bms.ConnectState = ConnectState.ConsoleDisconnected;

                        // _currentProcessMsg is this user-data message, so the retry wrapper sees
                        // its flag and reports no progress for it.
                        if (ShifttoConsole(_currentProcessMsg, 1, 3, true))
                        {
                            ds_user_data.SaveTextData("切换到控制台", HistoryGetInfo.UserDefDataPath);
                        }
                        else
                        {
                            ds_user_data.SaveTextData("切换到控制台失败", HistoryGetInfo.UserDefDataPath);
                        }
                    }

                    else if(sti.StrCommand.Contains("datalist event")
                        || sti.StrCommand.Contains("datalist misc")
                        || sti.StrCommand.Contains("datalist history"))
                    {
                        RetrieveHistoryData(_currentProcessMsg, tstItem, sti);
                    }
                    else
                    {
                        String strCommand = sti.StrCommand;
                        // ParamFrom names an earlier entry whose captured Param is appended; for
                        // example, a barcode captured by entry 0's ParamRgx can feed a later
                        // command. A value of -1 means no parameter.
                        if (-1 != sti.ParamFrom)
                        {
                            strCommand += " " + tstItem[sti.ParamFrom].Param;
                        }

                        m_ralnovexCommand.Send(sti.Rgx, sti.RecPattern, strCommand, (Int32)(sti.nTime * 1.5), 0, false, true);

                        if (sti.ParamRgx != null)
                        {
                            // Param is cleared before matching, so a failed match leaves it empty,
                            // and a note is written to the file.
                            sti.Param = String.Empty;
                            Match m = sti.ParamRgx.Match(m_ralnovexCommand.Response);
                            if (m.Success)
                            {
                                sti.Param = m.Value;
                            }
                            else
                            {
                                ds_user_data.SaveTextData("未能匹配到条形码，请确认设备是否有条形码或者检查配置文件", HistoryGetInfo.UserDefDataPath);
                            }
                        }

                        ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.UserDefDataPath);
                    }

                }
            }
            catch (Exception ex)
            {
                BatteryView.Utilities.AppLogUtilites.LogUtilities.SaveLog(ex);
            }

            msg.DoMsgProcessComplete(msg);
        }

        /// <summary>
        /// step 1: get history data number
        /// step 2: get history data block by block
        /// 
        /// </summary>
        /// <param name="msg"></param>
        void OnGetHistory(RalnovexMessage msg)
        {
            


            // Starts block-wise history reading. The message becomes a GetHistoryData message
            // here, because the history timer re-posts this same object and DoWork has to dispatch
            // it to OnGetHistoryData. 'info', 'stat' and the total-count command fill the history
            // counters, and if HistoryGetInfo.IsOutRange is set the message completes at once.
            // Otherwise the index resets, the history timer fires now and every interval, and the
            // item timer is prepared but stays stopped.
            msg.MsgFlag = MsgFlag.GetHistoryData;
            msg.strMsgDsc = MultiLanguages.GetItemName("get_history_data");
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            
            HistoryGetInfo.IsFinished = false;

            String cmdForTotalHistoryCount = HistoryGetInfo.GetCmdForTotalHistoryCount();


            m_ralnovexCommand.Send("info", RalnovexSerialPort.ResponsePattern.Regular,
                bmu.RegoutHistoyDataNumber, 5, 3, 1);

            // Each reply is also saved to HisDataTxtPath, so the text file starts with the info
            // and stat output.
            ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.HisDataTxtPath);

            m_ralnovexCommand.Send("stat", RalnovexSerialPort.ResponsePattern.Regular, 
            bmu.RegoutHistoyDataNumber, 5, 3, 1);

            ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.HisDataTxtPath);
    


            m_ralnovexCommand.Send(cmdForTotalHistoryCount, RalnovexSerialPort.ResponsePattern.Regular, bmu.RegoutHistoyDataNumber, 5, 3, 1);

            ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.HisDataTxtPath);

            if (HistoryGetInfo.IsOutRange)
            {
                msg.DoMsgProcessComplete(msg);
                return;
            }
            _debugout("start get history data");
            // reset index when start
            HistoryGetInfo.ResetIndex();

            // Change does not replace a timer's state, so after a first run later ticks keep
            // posting the message the timer was created with.
            if (_getHistoryTimer == null)
                _getHistoryTimer = new Timer(GetHistoryTimerCallback, msg, 0, DataLogInfo.Interval);
            else
                _getHistoryTimer.Change(0, DataLogInfo.Interval);



            if (_getHisItemTimer == null)
            {
                // The item timer's state is a template with flag None; its callback creates a
                // fresh GetHistoryItem message from it on each tick.
                _getHisItemTimer = new Timer(GetHistItemTimerCallback, msg.CreateMessage(MsgFlag.None, msg.MsgArg,
                MultiLanguages.GetItemName("get_history_item")), -1, -1);
            }
            else
            {
                _getHisItemTimer.Change(-1, DataLogInfo.Interval);
            }


        }
        /// <summary>
        /// Sends the datalist command with nDatalistStartIndex appended, then keeps sending a bare
        /// return and saving each page while the reply still matches sti.Rgx. At least one return
        /// is always sent. Only a port error takes the timeout path, and other send failures end
        /// the paging without notice.
        /// </summary>
        void RetrieveHistoryData
            (RalnovexMessage msg, EquipmentTest.Utilities.TestItem ti, EquipmentTest.Utilities.SubTestItem sti)
        {
            

            try
            {
                 m_ralnovexCommand.Send(sti.StrCommand + nDatalistStartIndex.ToString(), RalnovexSerialPort.ResponsePattern.History, sti.nTime);
                 ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.UserDefDataPath);

                do
                {


                    nRetrievedPages++;
                    sti.IsFinished = true;

                    RoutineProgressBar(Progress.SubItemFinished);

                    m_ralnovexCommand.Send("\r", RalnovexSerialPort.ResponsePattern.History, sti.nTime);
                    ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.UserDefDataPath);


                } while (sti.Rgx.Match(m_ralnovexCommand.Response).Success);
                

            }
            catch (Exception e)
            {
                if (m_ralnovexCommand.CmdSendResult == RalnovexPort.SendResult.Send_PortError)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }
            }
        }

        /// <summary>
        /// Sends cmd, then bare returns while the reply contains the 'Press [Enter] to be
        /// continued' prompt, saving every page. Progress is the share of total blocks, capped at
        /// 99: with total 21 the first report is 100/21 = 4, and after block 5 it is 23. With a
        /// total of 0 or -1 the block count itself is reported, also capped at 99. Only port errors
        /// take the timeout path.
        /// </summary>
        void GetDetailedHisData(RalnovexMessage msg, String cmd, Int32 total)
        {
            Int32 nCurrentBlockCount = 0;
            Regex rgContinue = new Regex("Press \\[Enter\\] to be continued,other key to exit");
            Regex rgEof = new Regex(@"ralnovex_debug>");

            try
            {
                m_ralnovexCommand.Send(cmd, RalnovexSerialPort.ResponsePattern.History, 5);
                ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.DetailHisDataPath);


                if (-1 != total && 0 != total)
                {
                    msg.DoReportProgress(msg, 100 / total);
                }
                else
                {
                    msg.DoReportProgress(msg, 1);
                }

                do
                {
                    nCurrentBlockCount++;

                    m_ralnovexCommand.Send("\r", RalnovexSerialPort.ResponsePattern.History, 5);
                    ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.DetailHisDataPath);

                    if (-1 != total && 0 != total)
                    {
                        Int32 prog = (100 * nCurrentBlockCount) / total;

                        msg.DoReportProgress(msg, prog>=100? 99:prog);
                    }
                    else
                    {
                        msg.DoReportProgress(msg, nCurrentBlockCount>=100 ? 99:nCurrentBlockCount);
                    }


                } while (rgContinue.Match(m_ralnovexCommand.Response).Success);

            }
            catch (Exception e)
            {
                if (m_ralnovexCommand.CmdSendResult == RalnovexPort.SendResult.Send_PortError)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }
            }
        }

        /// <summary>
        /// Timer tick on a thread-pool thread. While history reading is not finished, it re-posts
        /// the GetHistoryData message urgently at the head of the list, and a tick that finds the
        /// list full is dropped. When reading is finished, it stops its own timer and completes the
        /// message, unless detail items are still due, in which case OnGetHistoryDataItem completes
        /// it.
        /// </summary>
        void GetHistoryTimerCallback(Object state)
        {

            _debugout("history callback runs");

            RalnovexMessage msg = (RalnovexMessage)state;

            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;

            if (!HistoryGetInfo.IsFinished)
            {
                _debugout("send msg for get his data block");
                SendMessage(msg,true);
            }
            else       // 通知主线程，更新状态，做清理工作
            {
              _getHistoryTimer.Change(-1, -1);
              if(!HistoryGetInfo.WillGetDetail)
                msg.DoMsgProcessComplete(msg);
            }

        }




        /// <summary>
        /// Each tick posts a new GetHistoryItem message, built from the template message given as
        /// state, urgently at the head of the list.
        /// </summary>
        void GetHistItemTimerCallback(Object state)
        {
            _debugout("history get item callback runs");

            RalnovexMessage preMsg = (RalnovexMessage)state;
            BatManageSystem bms = (BatManageSystem)preMsg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;


            RalnovexMessage msg = preMsg.CreateMessage(MsgFlag.GetHistoryItem,
                bms,
                MultiLanguages.GetItemName("get_history_item"));


            SendMessage(msg,true);
           
        }

        /// <summary>
        /// get one block of history data (15 items)
        /// </summary>
        /// <param name="msg"></param>
        void OnGetHistoryData(RalnovexMessage msg)
        {
            // Reads one block of history with the detail or plain block command, chosen by
            // DtlsMode, then sends an empty command, saving both replies. A set ChangeMode is
            // cleared and the method returns before advancing, so the next tick sends a block
            // command again. Reading is marked finished when TotalCount − BlockIndex ≤ 15, as with
            // 40 − 25 = 15. The per-item commands are then prepared and the block index advanced,
            // and a failure stops the history timer and takes the timeout path.
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            BatManageUnit bmu = bms.CurrScaningBmu;


            HistoryGetInfo.ResetListHistoryData();

            String getHisBlock = String.Empty;
            if (HistoryGetInfo.DtlsMode)
            {
                getHisBlock = HistoryGetInfo.CreateCmdForEveryDetailsFifteen();
            }
            else
            {
                getHisBlock = HistoryGetInfo.CreateCmdForEveryFifteen();
            }

            // create 15 his data items once: each cmd to get his data consists of 15 data items;

            try
            {
                msg.DoProcessOvertime("",msg);

                m_ralnovexCommand.Send(getHisBlock,
                    RalnovexSerialPort.ResponsePattern.History,
                    bmu.RegoutHistoryData, 5, 3, 1);

                ds_user_data.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.HisDataTxtPath);


                if (HistoryGetInfo.DtlsMode)
                {
                    // In detail mode WillGetDetail is cleared here, so the handover to the item
                    // timer below does not happen for this block.
                    HistoryGetInfo.WillGetDetail = false;
                }

                if (HistoryGetInfo.ChangeMode)
                {
                    HistoryGetInfo.ChangeMode = false;
                    return;
                }

                System.Threading.Thread.Sleep(10);

                m_ralnovexCommand.Send("", RalnovexSerialPort.ResponsePattern.History, 5, 1);
                ds_user_data.SaveTextData(m_ralnovexCommand.Response,HistoryGetInfo.HisDataTxtPath);

                /*
                 * if total data count less than 15, set to finished
                 */

                if (HistoryGetInfo.TotalCount - HistoryGetInfo.BlockIndex <= 15)
                {
                    HistoryGetInfo.IsFinished = true;
                }

                HistoryGetInfo.CreateCmdforEachDataItem();

                HistoryGetInfo.IncreaseBlockIndex();


                // Handover: the item timer starts now and the history timer pauses;
                // OnGetHistoryDataItem restarts the history timer once the item commands run out.
                if (HistoryGetInfo.WillGetDetail)
                {
                    _getHisItemTimer.Change(0, DataLogInfo.Interval);
                    _getHistoryTimer.Change(-1, DataLogInfo.Interval);
                }


                msg.DoReportProgress(msg, HistoryGetInfo.Progress);

            }
            catch (Exception e)
            {
                _getHistoryTimer.Change(-1, DataLogInfo.Interval);
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
            }

        }

        /// <summary>
        /// Sends the next per-item history command and saves its reply. When GetCmdforDataItem
        /// returns null the items are used up: control goes back to the history timer and the item
        /// timer stops. If block reading had already finished, AllFinished is set, both timers stop
        /// and the message completes.
        /// </summary>
        void OnGetHistoryDataItem(RalnovexMessage msg)
        {
            String cmdGetHisDataItems = HistoryGetInfo.GetCmdforDataItem();
            _debugout("get his item command:" + (cmdGetHisDataItems == null?"null":cmdGetHisDataItems));
             if (! (cmdGetHisDataItems == null))
            {
                try
                {
                    m_ralnovexCommand.Send(cmdGetHisDataItems, RalnovexSerialPort.ResponsePattern.Regular, 10, 3);
                    // Saved through _ds, a different storage object from the one used for block
                    // replies, but to the same HisDataTxtPath.
                    _ds.SaveTextData(m_ralnovexCommand.Response, HistoryGetInfo.HisDataTxtPath);

                }
                catch (Exception e)
                {
                    _getHisItemTimer.Change(-1, DataLogInfo.Interval);
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return;
                }
                msg.DoProcessOvertime("detail",msg);

            }
            else
            {
                _getHistoryTimer.Change(0, DataLogInfo.Interval);
                _getHisItemTimer.Change(-1,DataLogInfo.Interval);

                if (HistoryGetInfo.IsFinished)
                {
                    HistoryGetInfo.AllFinished = true;
                    _getHistoryTimer.Change(-1,-1);
                    msg.DoMsgProcessComplete(msg);
                }
            }
        } 
        #endregion

        #region Save History Data
        /// <summary>
        /// Starts the history export thread with the DataTable carried in MsgArg, unless an export
        /// is still running. A non-table argument or a busy thread leads to no action, and the
        /// message is then not completed.
        /// </summary>
        void OnSaveHistoryData(RalnovexMessage msg)
        {
            msg_save_hisdata = msg;

            DataTable tabHissData = msg.MsgArg as DataTable;

            if (tabHissData != null)
            {
                if (_thdSaveHisData == null || !_thdSaveHisData.IsAlive)
                {
                    _thdSaveHisData = new Thread(this.SaveHisData);
                    _thdSaveHisData.IsBackground = true;
                    _thdSaveHisData.Start(tabHissData);
                }
            }
            else
            {
            }
        }


        /// <summary>
        /// Writes the history table to HisDataXlsxPath: a header of the registered history column
        /// names, then every row's ItemArray, all on sheet 0. Progress is reported only as 0 at the
        /// start and 100 at the end, followed by completion.
        /// </summary>
        void SaveHisData(Object state)
        {
            DataTable tabHissData = state as DataTable;
            if (msg_save_hisdata == null)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception("Encounter errors when save history data")));
                return;
            }

            

            if (tabHissData != null)
            {
                _historynpoi.CreateExcel(HistoryGetInfo.HisDataXlsxPath);

                Int32 nCellCnt = HistoryGetInfo.ListRegedHisDataFieldInfo.Count;
                String[] arrColumnsNames = new String[nCellCnt];

                for(Int32 i= 0;i<nCellCnt;i++)
                {
                    arrColumnsNames[i] = HistoryGetInfo.ListRegedHisDataFieldInfo[i].ColName;
                }
  
                msg_save_hisdata.DoReportProgress(msg_save_hisdata,0);


                _historynpoi.OpenExcel();
                _historynpoi.WriteExcelRow(0, 0, arrColumnsNames);

                // An empty table still produces a file containing the header row.
                for (Int32 index = 0; index < tabHissData.Rows.Count; index++)
                {
                    DataRow rw = tabHissData.Rows[index];

                    _historynpoi.WriteExcelRow(0, 0, rw.ItemArray);
                }

                _historynpoi.CloseExcel();

            }

            msg_save_hisdata.DoReportProgress(msg_save_hisdata, 100);
            msg_save_hisdata.DoMsgProcessComplete(msg_save_hisdata);
        }
        #endregion

        #region Get History Data Number
        /// <summary>
        /// get the total count of the unit's history data items
        /// </summary>
        /// <param name="msg"></param>
        void OnGetHistoryTotalCount(RalnovexMessage msg)
        {
            // Sends the unit-specific total-count command built from the current unit's index and
            // lets RegoutHistoyDataNumber parse the reply; completion is reported only on success.
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            try
            {
                String cmd_get_HisDataItem_cout = HistoryGetInfo.CreateUnitHisDataItemTotalCountCmd(bms.CurrScaningBmu.DeviceIndex);

                m_ralnovexCommand.Send(cmd_get_HisDataItem_cout, 
                    RalnovexSerialPort.ResponsePattern.Regular, 
                    bms.CurrScaningBmu.RegoutHistoyDataNumber,
                    10, 1);
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                return;
            }

            msg.DoMsgProcessComplete(msg);
        }
        #endregion

        #region Get History Data Item
        /// <summary>
        /// Sends the same count request as OnGetHistoryTotalCount, followed by
        /// HistoryGetInfo.UnitHisDataItemCmd, whose reply RegoutHistoryDataItem parses.
        /// </summary>
        void OnGetHistoryItem(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            try
            {
                String cmd_get_HisDataItem_cout = HistoryGetInfo.CreateUnitHisDataItemTotalCountCmd(bms.CurrScaningBmu.DeviceIndex);

                m_ralnovexCommand.Send(cmd_get_HisDataItem_cout,
                    RalnovexSerialPort.ResponsePattern.Regular,
                    bms.CurrScaningBmu.RegoutHistoyDataNumber,
                    10, 1);

                m_ralnovexCommand.Send(HistoryGetInfo.UnitHisDataItemCmd,
                    RalnovexSerialPort.ResponsePattern.Regular,
                    bms.CurrScaningBmu.RegoutHistoryDataItem,
                    10, 1);
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                return;
            }

            msg.DoMsgProcessComplete(msg);

        }
        #endregion

        #region console
        /// <summary>
        /// Sends the free text in bms.strCommand and hands the raw reply to DoOutput, which is
        /// called without a null check, so Console messages need that callback. No completion is
        /// reported for this flag.
        /// </summary>
        void OnConsole(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            try
            {
                m_ralnovexCommand.Send(bms.strCommand, RalnovexSerialPort.ResponsePattern.History, 10, 1);
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                return;
            }

            msg.DoOutput(msg, m_ralnovexCommand.Response);

        }

        #endregion

        #region update firmeware
        
        /*
         * 当进度条是100%之后按下按钮，就会再次升级，工程模式一共升级两次
         */

        int nNakTimes = 0;
        /// <summary>
        /// Firmware update. Scanning is switched off and the queue cleared, and the barcode is
        /// saved so it can be written back later. The device and board names from 'info' go to
        /// XModemData.Fill, which builds the frames or returns error text. Then the start command
        /// is sent, the baud rate changed if needed and the frames sent by TransBinFile; on Finish,
        /// DoUpdataFinish reconnects and restores settings. Each stage is announced through
        /// DoProcessOvertime.
        /// </summary>
        void OnUpdate(RalnovexMessage msg)
        {
            nNakTimes = 0;
            
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            
            /*
             * disable scan before update
             */
            if (bms.ScanEnable)
            {

                bms.ScanEnable = false;
                _scanTimer.Change(-1, DataLogInfo.Interval);
              

               // Clearing the list also removes this update message, so DoWork's later Remove
               // finds nothing.
               lock (_msgList) _msgList.Clear(); 

             }

            // 第一步：获取此时升级前的Barcode，以便当条形码没有注入的时候，再次注入一次

            String strUpdateBinFilePath = UpdateInfo.UpdateBinPath;

            m_ralnovexCommand.Send("info", RalnovexSerialPort.ResponsePattern.Regular, bms.CurrScaningBmu.RegoutDeviceInfo, 5, 3);


            DataFieldInfo dfBarCode = PwrCellInfo.ListDevInfoDataFieldInfo.Find(df => df.Key == @"Barcode");

            if (dfBarCode != null && dfBarCode.Value != null)
            {
                // Only a non-null barcode replaces BarCodeBeforeUpdate; otherwise the previous
                // value stays.
                UpdateInfo.BarCodeBeforeUpdate = dfBarCode.Value.ToString();
            }


            msg.DoProcessOvertime(UpdateInfo.UpdateStep.BeforeStart, _currentProcessMsg);



            // transfer .bin content to xmodem frme mode
            _xmodemData = new XModemData();

            String strDevName = String.Empty;

            Int32 nIndex = PwrCellInfo.ListDevInfoDataFieldInfo.FindIndex(df => df.Key == ConnectInfo.NameKeyString);
            if (nIndex != -1)
            {
                DataFieldInfo df = PwrCellInfo.ListDevInfoDataFieldInfo[nIndex];
                if (df.Value != null)
                {
                    strDevName = df.Value.ToString();
                    BatManageUnit.DevName = strDevName;
                }
                else
                {
                }

            }

            String strBoardName = String.Empty;
            nIndex = PwrCellInfo.ListDevInfoDataFieldInfo.FindIndex(df => df.Key == "Board");
            if (nIndex != -1)
            {
                DataFieldInfo df = PwrCellInfo.ListDevInfoDataFieldInfo[nIndex];
                if (df.Value != null)
                {
                    strBoardName = df.Value.ToString();
                }
                else
                {
                }
            }
            else
            {
                
            }
             String strErrorInfo = String.Empty;

            // A Fill failure stores the error text, reports Fail and ends before anything is sent
            // to the device.
            if (!_xmodemData.Fill(strUpdateBinFilePath, strBoardName, strDevName, ref strErrorInfo))
            {
                UpdateInfo.UpdateErrorInfo = strErrorInfo;
                msg.DoProcessOvertime(UpdateInfo.UpdateStep.Fail, msg);
                return;
            }

            UpdateInfo.UpdateErrorInfo = strErrorInfo;

            msg.DoProcessOvertime(UpdateInfo.UpdateStep.BinSelected, msg);

            /*
             * package count of the firmware
             */


            Int32 nCount = _xmodemData.Xmodem.Count();

            UpdateInfo.pktNum = nCount;

            msg.DoReportProgress(msg, 0);


            #region 升级操作

            m_ralnovexCommand.StartLog = true;

            try
            {
                // send command

                m_ralnovexCommand.Send(UpdateInfo.Command, RalnovexSerialPort.ResponsePattern.UpdateStart, UpdateInfo.WaitStartUpdateTimeout, 0);
            }
            catch (Exception e)
            {
                // The message box is shown from the worker thread and holds it until the box is
                // closed; after that the failure is logged and Fail is reported.
                MessageBox.Show(e.ToString());
                AppLogUtilites.LogUtilities.SaveLog("fail to start update, because host does not receive update flag");
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                msg.DoProcessOvertime(UpdateInfo.UpdateStep.Fail, msg);
                return;
            }

            _debugout("update starts");
            

            // The frames go out at UpdateInfo.BaudRate, and the port is switched only when that
            // differs from the console rate.
            if (bms.CommRate != UpdateInfo.BaudRate)
            {
                m_ralnovexCommand.ConfigBaudrate(UpdateInfo.BaudRate);
            }

            // Only a Finish result leads to DoUpdataFinish and completion; TransBinFile has
            // already reported the other results.
            if (TransBinFile(msg, nCount) == UpdateInfo.BinTransFlag.Finish)
            {
                m_ralnovexCommand.ResetSerialPortEvent();
                _debugout("发送升级文件完成标记，不等待完成确认标志");

                // if burn finish show, do post burn handle

                DoUpdataFinish(msg);


                msg.DoMsgProcessComplete(msg);
            }

            m_ralnovexCommand.StartLog = false;




            #endregion
                

        }

        /// <summary>
        /// Repeats the frame transfer after a 1 s pause, without shutting down the scan, without a
        /// start command and without a baud change. It re-reads the device and board names,
        /// rebuilds the frames and, on Finish, runs DoUpdataFinish and completes. UpdateInfo.pktNum
        /// is not updated here.
        /// </summary>
        void OnReUpdate(RalnovexMessage msg)
        {
            nNakTimes = 0;
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            m_ralnovexCommand.ResetSendResult();

            String strUpdateBinFilePath = UpdateInfo.UpdateBinPath;


            // transfer .bin content to xmodem frme mode
            _xmodemData = new XModemData();

            m_ralnovexCommand.Send("info", RalnovexSerialPort.ResponsePattern.Regular,
                bms.CurrScaningBmu.RegoutDeviceInfo, 5, 3);

            String strDevName = String.Empty;
            Int32 nIndex = PwrCellInfo.ListDevInfoDataFieldInfo.FindIndex(df => df.Key == ConnectInfo.NameKeyString);
            if (nIndex != -1)
            {
                DataFieldInfo df = PwrCellInfo.ListDevInfoDataFieldInfo[nIndex];
                if (df.Value != null)
                {
                    strDevName = df.Value.ToString();
                    BatManageUnit.DevName = strDevName;
                }
                else
                {
                }

            }


            String strBoardName = String.Empty;
            nIndex = PwrCellInfo.ListDevInfoDataFieldInfo.FindIndex(df => df.Key == "Board");
            if (nIndex != -1)
            {
                DataFieldInfo df = PwrCellInfo.ListDevInfoDataFieldInfo[nIndex];
                if (df.Value != null)
                {
                    strBoardName = df.Value.ToString();
                }
                else
                {

                }
            }
            else
            {

            }

            String strErrorInfo = String.Empty;

            if (!_xmodemData.Fill(strUpdateBinFilePath, strBoardName, strDevName, ref strErrorInfo))
            {
                UpdateInfo.UpdateErrorInfo = strErrorInfo;
                msg.DoProcessOvertime(UpdateInfo.UpdateStep.Fail, msg);
                return;
            }

            UpdateInfo.UpdateErrorInfo = strErrorInfo;

            msg.DoProcessOvertime(UpdateInfo.UpdateStep.BinSelected, msg);

            /*
             * package count of the firmware
             */
            Int32 nCount = _xmodemData.Xmodem.Count();
            msg.DoReportProgress(msg, 0);
            
            System.Threading.Thread.Sleep(1000);
            
            _debugout("Onreupdate 执行");
            m_ralnovexCommand.StartLog = true;
            if (TransBinFile(msg, nCount) == UpdateInfo.BinTransFlag.Finish)
            {
                DoUpdataFinish(msg);
                msg.DoMsgProcessComplete(msg);
            }

            m_ralnovexCommand.StartLog = false;
        }



        /// <summary>
        /// Trans the bin content to the bms system
        /// not same as device, bms contains private protocol
        /// do with the Xmodem data content, send the data content to the BMS
        /// </summary>
        /// <param name="nPacketCount"></param>
        /// <returns></returns>
        private UpdateInfo.BinTransFlag TransBinFile(RalnovexMessage msg, Int32 nPacketCount)
        {
            // Sends each XModem frame and waits for its reply. Progress runs from 0 to 70 over the
            // frames as (i + 1)·70 / count, so 200 frames give 35 after frame 100, and EOT then
            // reports 79. The first frame waits 60 and the others UpdateInfo.WaitPacketTimeout. A
            // non-ACK reply starts a resend loop for that frame, and the resend counter restarts
            // for each frame.
            UpdateInfo.PackageTransFlag packageFlag = UpdateInfo.PackageTransFlag.ACK;

            for (int i = 0; i < nPacketCount; i++)
            {
                // The Start step is announced only once the first frame has gone out.
                if (i == 1)        // update indicator
                {
                    msg.DoProcessOvertime(UpdateInfo.UpdateStep.Start,_currentProcessMsg);
                }
            

                // get frame
                byte[] frame = _xmodemData.Xmodem[i].Frame;

                progress = (((i + 1) * 70) / nPacketCount);

                System.Threading.Thread.Sleep(10);

                // the first frame waits longer
                if (i == 0 )
                {
                    packageFlag = SendPackage(msg,frame,60);
                }
                else
                {
                    packageFlag = SendPackage(msg,frame,UpdateInfo.WaitPacketTimeout);
                }


                #region satistic

                _debugout(m_ralnovexCommand.Response);
                _debugout(m_ralnovexCommand.Residue);

                #endregion

                _debugout("\r\npacket:" + i.ToString() + " result：" + packageFlag.ToString()
                    +" WaitPacketTimeout:"
                    +UpdateInfo.WaitPacketTimeout.ToString());

                nNakTimes = 0;      // 重置nNakTimes为0

                 // ACK moves on to the next frame; NAK, CAN, UnKnown and the other flags from the
                 // first send all enter the resend loop.
                 if (packageFlag == UpdateInfo.PackageTransFlag.ACK)
                         {
                             msg.DoReportProgress(msg, progress);
                             
                             continue;
                         }


                 {
                     // Each resend ends the update at once on UpdateAgain (ErrorRetry), BackSystem
                     // (BacktoSystem) or PortError (Fail), returning Unknown. Otherwise the
                     // counter rises. With ResendCount 3, four NAK resends in a row end in Fail,
                     // the timeout path and Timeout, while the first three each report ReSend with
                     // PackageTryCount.
                     UpdateInfo.PackageTransFlag resendFlag = UpdateInfo.PackageTransFlag.NAK;
                     do
                     {
                         resendFlag = SendPackage(msg, frame, UpdateInfo.WaitPacketTimeout);
                         
                         if (resendFlag == UpdateInfo.PackageTransFlag.UpdateAgain)
                         {
                             msg.DoProcessOvertime(UpdateInfo.UpdateStep.ErrorRetry, msg);
                             return UpdateInfo.BinTransFlag.Unknown;
                         }
                         if (resendFlag == UpdateInfo.PackageTransFlag.BackSystem)
                         {
                             msg.DoProcessOvertime(UpdateInfo.UpdateStep.BacktoSystem, msg);
                             return UpdateInfo.BinTransFlag.Unknown;
                         }
                         if (resendFlag == UpdateInfo.PackageTransFlag.PortError)
                         {
                             msg.DoProcessOvertime(UpdateInfo.UpdateStep.Fail, msg);
                             return UpdateInfo.BinTransFlag.Unknown;
                         }
                         
                         nNakTimes++;
                         _debugout("try time:" + nNakTimes.ToString());
                         

                         if (nNakTimes > UpdateInfo.ResendCount)
                         {
                             msg.DoProcessOvertime(UpdateInfo.UpdateStep.Fail, msg);
                             CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception("try " + UpdateInfo.ResendCount.ToString() + " times to send data package and then timeout!")));
                             return UpdateInfo.BinTransFlag.Timeout;
                         }
                         else
                         {
                             UpdateInfo.PackageTryCount = nNakTimes;
                             
                            
                             msg.DoProcessOvertime(UpdateInfo.UpdateStep.ReSend, msg);
                         }
                     } while (resendFlag != UpdateInfo.PackageTransFlag.ACK);
                 }

              
            }//for (int i = 0; i < nPacketCount; i++)
            // send eot
            try
            {
                // End of transmission after the last frame; a failure here returns EotFail after
                // the timeout path.
                m_ralnovexCommand.Send(UpdateInfo.Eot);
            }
            catch
            {

                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(new Exception("fail to send Eot after bin file is transmitted")));
                
                return UpdateInfo.BinTransFlag.EotFail;
            }

            msg.DoReportProgress(msg, 79);
            _debugout("所有帧发送完成，发送结束符号.");
            msg.DoProcessOvertime(UpdateInfo.UpdateStep.BinFinished, msg);

            return UpdateInfo.BinTransFlag.Finish;
        }
        
        
        /// <summary>
        /// one frame operation
        /// </summary>
        private UpdateInfo.PackageTransFlag SendPackage(RalnovexMessage msg, byte[] frame, Int32 timeout)
        {
            // Sends one frame and classifies the outcome. A port error takes the timeout path and
            // gives PortError. On a reply timeout the leftover output is checked: a last-error
            // pattern resets the send result and gives UpdateAgain, a back-to-system pattern gives
            // BackSystem, and anything else gives NAK. Other exceptions fall through to the reply
            // checks, where NAK is tested before ACK and CANCEL, so a reply containing both NAK
            // and ACK counts as NAK.
            UpdateInfo.PackageTransFlag packageFlag;
            try
            {
                m_ralnovexCommand.Send(frame, RalnovexSerialPort.ResponsePattern.UpdateProcess, timeout);
            }
            catch (Exception e)
            {
                if (m_ralnovexCommand.CmdSendResult == RalnovexPort.SendResult.Send_PortError)
                {
                    CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
                    return UpdateInfo.PackageTransFlag.PortError;
                }

                if (m_ralnovexCommand.CmdSendResult == RalnovexPort.SendResult.Send_WaitPatternTimeout)
                {
                    if (UpdateInfo.RgxUpdataLastError.Any(rgx => rgx.Match(m_ralnovexCommand.Residue).Success))
                    {
                        // The send result goes back to success and the residue is cleared, so the
                        // same leftover text cannot trigger this branch again.
                        m_ralnovexCommand.CmdSendResult = RalnovexPort.SendResult.Send_Success;
                        _debugout("retry");
                        m_ralnovexCommand.ClearResidue();

                        return UpdateInfo.PackageTransFlag.UpdateAgain;
                    }
                    if (UpdateInfo.RgxBackSystem.Any(rgx => rgx.Match(m_ralnovexCommand.Residue).Success))
                    {
                        _debugout("back to system");
                        m_ralnovexCommand.ClearResidue();
                        return UpdateInfo.PackageTransFlag.BackSystem;
                    }

                    _debugout("send package timeout");
                    return  UpdateInfo.PackageTransFlag.NAK; 

                }
            }

            if (m_ralnovexCommand.Response.Contains(UpdateInfo.NAK))
            {
                _debugout("nak");
                packageFlag =  UpdateInfo.PackageTransFlag.NAK;
            }
            else if (m_ralnovexCommand.Response.Contains(UpdateInfo.ACK))
            {
                packageFlag = UpdateInfo.PackageTransFlag.ACK;
            }
            else if (m_ralnovexCommand.Response.Contains(UpdateInfo.CANCEL))
            {
                packageFlag = UpdateInfo.PackageTransFlag.CAN;
            }
            else
            {
                _debugout("Unkown error:\r\nresponse:"+m_ralnovexCommand.Response + "\r\nresidue:" 
                    + m_ralnovexCommand.Residue + "\r\nsendresult:"+m_ralnovexCommand.CmdSendResult.ToString());
                packageFlag = UpdateInfo.PackageTransFlag.UnKnown;
            }

            return packageFlag;
        }




        #region Do updata finish

        /// <summary>
        /// Post-update sequence. The state becomes disconnected, which ends the old save loop, and
        /// the save thread gets up to 10 s. The console is then reached again with three-second
        /// spacing, with progress continuing from 80. Optional EEPROM clearing with a restart and
        /// barcode rewrite follows, then the coulomb value is restored or asked for and 'ctrl
        /// mostest on' is sent. Logging restarts when initialized, device info is re-read and the
        /// shift event raised; exceptions take the timeout path.
        /// </summary>
        void DoUpdataFinish(RalnovexMessage msg)
        {
            BatManageSystem bms = (BatManageSystem)msg.MsgArg;
            // called when update is finished

            bms.ConnectState = ConnectState.ConsoleDisconnected;
            _evtSaveLogFinished.WaitOne(10000);

            try
            {
                #region finally:reshift to console

                m_prg = 80;
                if (!ShifttoConsole(msg, 3, UpdateInfo.ConnectCount, bms.Parallel))
                {
                    return;
                }

                // 发送切换到控制台消息，让显示画面重新显示
                bms.CurrScaningBmu = bms.Bmus[0];
                // From here on the current unit reports index 0, and that is the value the
                // parallel check below and LastDwellDevice see.
                bms.CurrScaningBmu.DeviceIndex = 0;
                ShiftEventArgs shiftargs = new ShiftEventArgs(bms);

                _debugout("升级完成后再次切换到控制台模式.");
                if (bms.Parallel)
                {
                    if (bms.CurrScaningBmu.DeviceIndex != 0)
                        shiftargs.NeedReInitControl = true;
                    else
                        shiftargs.NeedReInitControl = false;

                    bms.LastDwellDevice = bms.CurrScaningBmu.DeviceIndex;
                }

                #region 清除eeprom操作

                // After 'trst' is sent twice, the state is reset and a new shift to the master is
                // made before anything else is sent.
                if (UpdateInfo.WillClrEEprom)
                {
                    m_ralnovexCommand.Send("login debug", RalnovexSerialPort.ResponsePattern.Regular, 5, 3);
                    m_ralnovexCommand.Send("eepe 0", RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                    m_ralnovexCommand.Send("eepe", RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                    _debugout("升级完成后设备清除EEPRom.");

                    m_ralnovexCommand.Send("trst");
                    m_ralnovexCommand.Send("trst");

                    _debugout("清除EEPRom后,设备重启.");
                    msg.DoProcessOvertime(UpdateInfo.UpdateStep.EEPRClr, msg);

                    bms.ConnectState = ConnectState.ConsoleDisconnected;
                    if (!ShifttoConsole(msg, 1, UpdateInfo.ConnectCount, true))
                    {
                        return;
                    }
                    _debugout("清除eeprom后，再次切换到控制台的状况" + bms.ConnectState.ToString());

                    // The barcode saved before the update is written back with 'tbar', and when
                    // none was saved a dialog asks for one. Only a reply containing 'pass' reports
                    // WriteBarCode.
                    if (UpdateInfo.WriteBar)
                    {
                        if (String.IsNullOrEmpty(UpdateInfo.BarCodeBeforeUpdate))
                        {
                            msg.DoProcessOvertime(UpdateInfo.UpdateStep.WriteNoBarCode, msg);
                            BarCodeDlg bardlg = new BarCodeDlg();
                            if (DialogResult.OK == bardlg.ShowDialog())
                            {
                                String tbarcmd = "tbar " + bardlg.SerailNumber;
                                m_ralnovexCommand.Send(tbarcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                                if (m_ralnovexCommand.Response.Contains(@"pass"))
                                {
                                    msg.DoProcessOvertime(UpdateInfo.UpdateStep.WriteBarCode, msg);
                                }
                            }
                        }
                        else
                        {
                            String tbarcmd = "tbar " + UpdateInfo.BarCodeBeforeUpdate;
                            m_ralnovexCommand.Send(tbarcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                            if (m_ralnovexCommand.Response.Contains(@"pass"))
                            {
                                msg.DoProcessOvertime(UpdateInfo.UpdateStep.WriteBarCode, msg);
                            }
                        }
                    }

                    
                }

                #endregion

                

                // A debug login comes before the coulomb commands whether or not the EEPROM was
                // cleared.
                m_ralnovexCommand.Send("login debug", RalnovexSerialPort.ResponsePattern.Regular, 15, 3);


                // PreDevCoul, the value GetBatteryInfos read before the update, is written back
                // with 'totalcoul'. When it is -1, meaning it was not readable, a dialog asks for
                // the value instead. After a successful write, the value is read back into
                // PostDevCoul and divided by 1000 like the earlier reading.
                if (-1 != UpdateInfo.PreDevCoul)
                {
                    String w_amp_cmd = "totalcoul " + UpdateInfo.PreDevCoul.ToString();
                    m_ralnovexCommand.Send(w_amp_cmd, RalnovexSerialPort.ResponsePattern.Regular, 15, 1);

                    if (m_ralnovexCommand.Response.Contains("pass"))
                    {
                        msg.DoProcessOvertime(UpdateInfo.UpdateStep.WriteCoul, msg);

                        Regex rgxRelCoul = new Regex("(?<=(Total Coul(\\s+)?:(\\s+)?))[-0-9]+");


                        m_ralnovexCommand.Send("totalcoul", RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                        Match m = rgxRelCoul.Match(m_ralnovexCommand.Response);
                        if (m.Success)
                        {
                            Int32 amp = -1;
                            if (!Int32.TryParse(m.Value, out amp))
                            {
                                UpdateInfo.PostDevCoul = -1;
                            }
                            else
                            {
                                UpdateInfo.PostDevCoul = amp;

                                //convert from mAh to A.h
                                UpdateInfo.PostDevCoul /= 1000;
                            }
                        }
                        else
                        {

                        }

                    }
                    else
                    {
                        msg.DoProcessOvertime(UpdateInfo.UpdateStep.FailWriteCoul, msg);
                    }
                }
                else
                {
                    BatteryView.Dialogs.CoulDialog.CoulDlg cDlg = new BatteryView.Dialogs.CoulDialog.CoulDlg();

                    if (DialogResult.OK == cDlg.ShowDialog())
                    {
                        String ampcmd = "totalcoul " + cDlg.DevCoul.ToString();
                        m_ralnovexCommand.Send(ampcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);

                        if (m_ralnovexCommand.Response.Contains(@"pass"))
                        {
                            msg.DoProcessOvertime(UpdateInfo.UpdateStep.WriteCoul, msg);
                        }
                        else
                        {
                            msg.DoProcessOvertime(UpdateInfo.UpdateStep.FailWriteCoul, msg);
                        }
                    }
                    else
                    {
                        msg.DoProcessOvertime(UpdateInfo.UpdateStep.CancelWriteCoul, msg);
                    }


                }

                /*
                 * ctrl mostest on: balance
                 */

                String setcmd = @"ctrl mostest on";
                String showcmd = @"ctrl mostest";
                String successflag = MsgBackgroundWorker.operationSuccessfulFlag;
                String onflag = "ON";

                // Same enable-and-confirm check as in OnSetMosFail: the success flag in the reply,
                // then 'ON' in the query reply.
                m_ralnovexCommand.Send(setcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                if (m_ralnovexCommand.Response.Contains(successflag))
                {
                    m_ralnovexCommand.Send(showcmd, RalnovexSerialPort.ResponsePattern.Regular, 5, 1);
                    if (m_ralnovexCommand.Response.Contains(onflag))
                    {
                        msg.DoProcessOvertime(UpdateInfo.UpdateStep.CtrlMOSONOK, msg);
                    }
                    else
                    {
                        msg.DoProcessOvertime(UpdateInfo.UpdateStep.CtrlMOSONFAIL, msg);
                    }
                }
                else
                {
                    msg.DoProcessOvertime(UpdateInfo.UpdateStep.CtrlMOSONFAIL, msg);
                }


                // The state becomes ConsoleConnected before the save thread starts, as
                // SaveDataWork requires.
                bms.ConnectState = ConnectState.ConsoleConnected;

                // In a program started again the connect stopped in the bootloader and nothing is
                // initialized: the Initialize that the shift event below queues then creates the scan
                // log and starts the save thread with its row queues.
                if (PwrCellInfo.IsInitialized)
                {
                    CreateExcelandWriteInfo(bms);

                    _thdSaveScanData = new Thread(SaveDataWork);
                    _thdSaveScanData.IsBackground = true;
                    _thdSaveScanData.Start(bms);
                    _evtSaveLogFinished.Reset();
                }

                bms.CurrScaningBmu.IsShifted = true;

                bms.CurrScaningBmu.ResetScanIndex();
                bms.ReSetScanIndex();

                // GetBatteryInfos re-reads device info and PreDevCoul after the update, and its
                // barcode dialog can appear again if the device still has no barcode.
                GetBatteryInfos(msg);

                // RaiseShiftEvent is invoked directly rather than through OnRaiseShiftEvent, so at
                // least one handler has to be subscribed; with none, the call throws and the catch
                // below takes the timeout path.
                RaiseShiftEvent(this, shiftargs);
                msg.DoProcessOvertime(UpdateInfo.UpdateStep.Complete, msg);
                msg.DoReportProgress(msg, 100);

                #endregion
            }
            catch (Exception e)
            {
                CmdtimeoutProcess(new RalnovexPort.CmdTimeoutEventArgs(e));
            }

            System.Threading.Thread.Sleep(1000);
        }
        #endregion

        #endregion


        #region EquipmentTest
        /// <summary>
        /// Runs the equipment test sequence in bms.TestItem: TotalTime is computed from its items,
        /// and SendEquipmentCommand then works through them one by one.
        /// </summary>
        void OnEquipmentTest(RalnovexMessage msg)
        {
            BatManageSystem bms = msg.MsgArg as BatManageSystem;

            EquipmentTest.Utilities.TestItem tstItem = bms.TestItem;

            EquipmentTest.Utilities.SubTestItem stItem = tstItem.First();

            tstItem.TotalTime = tstItem.GetTotalTime;

            SendEquipmentCommand(tstItem);
        }

        /// <summary>
        /// Dialog used for the test prompts; SendEquipmentCommand calls it without a null check
        /// whenever a sub-item has a prompt.
        /// </summary>
        public BatteryView.Dialogs.CtrlPane.ControlDialog ControlDlg { get; set; } 

        /// <summary>
        /// The sub-item currently running, with its parent item's name attached.
        /// </summary>
        SubTestItem m_sti;

        /// <summary>
        /// Handles the first sub-item, removes it once it passes and calls itself for the next, so
        /// recursion depth equals the number of passing sub-items and the first failure ends the
        /// chain. item.Result ends up holding the result of the last sub-item handled.
        /// </summary>
        void SendEquipmentCommand(EquipmentTest.Utilities.TestItem item)
        {

            if (item.Count > 0)
            {

                EquipmentTest.Utilities.SubTestItem sti = item.First();

                item.SubTestItem = sti;

                m_sti = sti;
                m_sti.ParentItemName = item.TestItemName;

                // IsPause is set while a pre-prompt is open and cleared before the command runs;
                // only sub-items that have a command are marked paused during that prompt.
                sti.IsPause = false;
                sti.IsFinished = false;

                if (!String.IsNullOrEmpty(sti.Pre_Prompt))
                {
                    if (sti.StrCommand != String.Empty)
                    {
                        sti.IsPause = true;
                    }


                    RoutineProgressBar(Progress.Pause);

                    ControlDlg.MessageBoxShow(sti.Pre_Prompt, MessageBoxButtons.OK);
                }

                sti.IsPause = false;


                Boolean bIsTimeOut = false;

                // Progress 0 is reported asynchronously, and the IAsyncResult is kept so later
                // progress reports can wait for it with EndInvoke.
                iar = _currentProcessMsg.DoReportProgress.BeginInvoke(_currentProcessMsg, 0, null, null);


                if (!String.IsNullOrEmpty(sti.StrCommand))
                {

                    Boolean bSuc = false;
                    
                    #region Security Callback
                    try
                    {
                        // The timeout is 1.5 × nTime. A send exception is swallowed, and the
                        // result is judged on whatever Response then holds.
                        m_ralnovexCommand.Send(sti.StrCommand, RalnovexSerialPort.ResponsePattern.History, (Int32)(sti.nTime * 1.5), 1);
                    }
                    catch
                    {
                        bSuc = false;
                    }
                    #endregion

                    Boolean bRlt = true;
                    String response = m_ralnovexCommand.Response;

                    #region POST:Prompt and Output

                    // With a Post_Prompt, the automatic check runs without an argument and, if it
                    // passes, the operator confirms with Yes or No; without one, the check gets
                    // the parent item's Arg.
                    if (!String.IsNullOrEmpty(sti.Post_Prompt))
                    {
                        // 获取结果
                        bSuc = SubTestItem.GetResultHandle(sti.PassType, response, null, ref item);

                        if (bSuc)
                        {
                            sti.IsPause = true;
                            String prompt = sti.Post_Prompt;
                            // Yes continues with the next sub-item; No fails the whole item and
                            // reports Finish.
                            if (DialogResult.Yes == ControlDlg.MessageBoxShow(sti.Post_Prompt, MessageBoxButtons.YesNo))
                            {
                                item.Result = true;

                                sti.IsFinished = true;

                                RoutineProgressBar(Progress.SubItemFinished);

                                item.Remove(sti);
                                SendEquipmentCommand(item);
                            }
                            else
                            {
                                item.Result = false;
                                sti.IsFinished = true;
                                RoutineProgressBar(Progress.Finish);
                            }
                        }
                        else
                        {
                            item.Result = false;
                            sti.IsFinished = true;
                            RoutineProgressBar(Progress.Finish);
                           
                        }

                    }
                    else
                    {
                        bSuc = false;
                        // 判断结果
                        bSuc = SubTestItem.GetResultHandle(sti.PassType, response, sti.Parent.Arg, ref item);

                        if (bSuc)
                        {
                            sti.IsFinished = true;
                            item.Result = true;

                            RoutineProgressBar(Progress.SubItemFinished);

                            item.Remove(sti);
                            SendEquipmentCommand(item);
                        }
                        else
                        {
                            item.Result = false;
                            sti.IsFinished = true;

                            RoutineProgressBar(Progress.Finish);
                        }
                    }

                    #endregion
                }
                else
                {
                    Boolean bInterrupted = false;

                    // A sub-item without a command is a timed wait of nTime seconds that always
                    // passes.
                    System.Threading.Thread.Sleep(sti.nTime * 1000);


                    if (!String.IsNullOrEmpty(sti.Post_Prompt))
                    {
                        sti.IsPause = true;
                        Boolean bRlt = true;
                        {
                            #region POST:Show Msgbox
                            sti.IsFinished = true;
                            item.Result = true;

                            item.Remove(sti);
                            SendEquipmentCommand(item);

                            #endregion
                        }
                    }
                    else
                    {
                        item.Result = true;
                        sti.IsFinished = true;

                        RoutineProgressBar(Progress.SubItemFinished);
                        
                        item.Remove(sti);
                        SendEquipmentCommand(item);
                    }

                }

            }
            else
            {
                // An empty item list means the sequence is over: Pause handling runs, followed by
                // progress code 2.
                RoutineProgressBar(Progress.Pause);
                _currentProcessMsg.DoReportProgress(_currentProcessMsg,2);
            }


        }

        /// <summary>
        /// Maps test states to progress reports on _currentProcessMsg, first waiting for the
        /// pending asynchronous report if there is one. Pause reports 1 only when nothing is
        /// pending, Finish waits and then reports 2, and SubItemFinished only waits.
        /// </summary>
        void RoutineProgressBar(Progress progress)
        {

            switch (progress)
            {
                case Progress.Pause:
                    if (iar == null || iar.IsCompleted)
                    {
                        _currentProcessMsg.DoReportProgress(_currentProcessMsg, 1);
                    }
                    else if (!iar.IsCompleted)
                    {
                        _currentProcessMsg.DoReportProgress.EndInvoke(iar);
                    }
                    break;
                case Progress.Finish:
                    if (iar != null && !iar.IsCompleted)
                        _currentProcessMsg.DoReportProgress.EndInvoke(iar);
                    _currentProcessMsg.DoReportProgress(_currentProcessMsg, 2);
                    break;
                case Progress.SubItemFinished:
                    if (iar != null && !iar.IsCompleted)
                    {
                        _currentProcessMsg.DoReportProgress.EndInvoke(iar);
                    }
                    break;
            }

        }

        #endregion

        #region evnets

        #region <<BkgWorkTimeOutEvent>>
        /// <summary>
        /// Raised by CmdtimeoutProcess on whichever thread hit the failure: the worker, the save
        /// thread or the history export thread. Each raiser copies the delegate to a local first,
        /// so an unsubscribe between the null check and the call cannot make it null.
        /// </summary>
        public event EventHandler<RalnovexPort.CmdTimeoutEventArgs> RaisebkgWorkerTimeoutEvent;
        protected virtual void OnRaisebkgWorkerTimeoutEvent(Object sender, RalnovexPort.CmdTimeoutEventArgs e)
        {
            EventHandler<RalnovexPort.CmdTimeoutEventArgs> handler = RaisebkgWorkerTimeoutEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region ScanFinish
        /// <summary>
        /// Raised by OnGetpwrs on the worker thread after each successful connected tick.
        /// </summary>
        public event EventHandler<ScanFinishEventArgs> RaiseScanFinishEvent;
        protected virtual void OnRaiseScanFinishEvent(Object sender, ScanFinishEventArgs e)
        {
            EventHandler<ScanFinishEventArgs> handler = RaiseScanFinishEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
        #region Shift
        /// <summary>
        /// Raised through OnRaiseShiftEvent by OnShift2Dev, and invoked directly by DoUpdataFinish.
        /// </summary>
        public event EventHandler<ShiftEventArgs> RaiseShiftEvent;
        protected virtual void OnRaiseShiftEvent(Object sender,ShiftEventArgs e)
        {
            EventHandler<ShiftEventArgs> handler = RaiseShiftEvent;
            if (handler != null)
            {
                handler(this,e);
            }
        }
        #endregion
        #endregion
    }
}
