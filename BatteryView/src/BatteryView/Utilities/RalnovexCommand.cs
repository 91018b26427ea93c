/*
 * Drives a text console over a serial port. Commands are written, and incoming data is gathered
 * until it matches an expected regular expression or one of a set of named response patterns; the
 * gathered text then becomes the response and a wait handle is signalled. The waiting Send
 * overloads write the command and block on that handle with a timeout, and some of them retry by
 * writing a carriage return and calling themselves again. RalnovexCommandBase supplies the result
 * code and virtual lifecycle hooks, which RalnovexSerialCommand overrides. The port must be
 * created with Create and opened with Config, ConfigBaudrate or SConfig before sending.
 */
using Ralnovex.Battery;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;
using BatteryView;
using System.Threading;
using System.Linq;

namespace BatteryView.Utilities
{
    /// <summary>
    /// Carries an exception together with the command and residue text, stamped with the local time
    /// at which it is built.
    /// </summary>
    public class CmdTimeoutEventArgs : EventArgs
    {
        public DateTime m_dtEvent;
        public string strCmd;
        public string strResidue;
        public Exception EventArgs;
        public CmdTimeoutEventArgs(Exception exception, string strCmd, string residue)
        {
            m_dtEvent = DateTime.Now;
            this.EventArgs = exception;
            this.strCmd = strCmd;
            this.strResidue = residue;

        }
        /// <summary>
        /// Leaves command and residue null for cases that have no command context.
        /// </summary>
        public CmdTimeoutEventArgs(Exception exception)
        {
            m_dtEvent = DateTime.Now;
            this.EventArgs = exception;
            this.strCmd = null;
            this.strResidue = null;

        }

    }

    /// <summary>
    /// Holds the receive buffer, command text, one-shot regex and last send result used by
    /// transport classes; its lifecycle methods are empty, so derived classes override only what
    /// they need.
    /// </summary>
    public class RalnovexCommandBase
    {
        public enum SendResult
        {
            Send_Success,
            Send_PortDisposed,
            Send_WaitPatternTimeout,
            Send_NullDelegate,
            Send_ResolveError,
            Send_PortError
        }

        protected string _rxBuffer;
        protected string _strcommand;
        protected Regex _rgx;
        protected SendResult _sendResult;

        public RalnovexCommandBase()
        {
            _sendResult = SendResult.Send_Success;
        }

        public string RxBuffer
        {
            get { return _rxBuffer; }
        }

        /// <summary>
        /// True until a send path records a failure; ResetSendResult on the serial class sets it
        /// back to success.
        /// </summary>
        public bool IsSendSuccessful()
        {
            return _sendResult == SendResult.Send_Success;
        }

        public virtual void Create(object obj)
        {
        }

        public virtual void Config(object obj)
        {
        }

        public virtual void ConfigBaudrate(int obj)
        {
        }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        public virtual void Dispose()
        {
        }

    }

    public class RalnovexSerialCommand : RalnovexCommandBase
    {
        public class SerialConfig
        {
            public int baudrate;
            public int readbuffersize;
            public int writebuffersize;
            public SerialConfig()
            {
                // 4194304 bytes is 4 × 1024 × 1024, a 4 MiB buffer each way; baudrate stays 0
                // until it is set.
                readbuffersize = 4194304;
                writebuffersize = 4194304;
            }
        }

        /// <summary>
        /// Names the condition that completes a send; InitialPatternDict gives regexes for all of
        /// these except None and Cmd.
        /// </summary>
        public enum ResponsePattern
        {
            None,
            Regular,
            Reset,
            History,
            Cmd,
            Disconnect,
            Connect,
            UpdateStart,
            UpdateProcess,
            UpdateFinish
        }
        /// <summary>
        /// Static, so every instance shares one completion signal, and a match in any instance's
        /// receive handler releases a waiter in any other.
        /// </summary>
        protected static AutoResetEvent _evtWaitForCmdFinish = new AutoResetEvent(false);

        private int _nResolveFailCount = 0;
        private bool _haveSendFail = false;

        private string _buffer;
        private string _strResponse;

        /// <summary>
        /// Maps each pattern to alternatives; a response is complete when any regex in the array
        /// matches the accumulated text.
        /// </summary>
        private Dictionary<ResponsePattern, Regex[]> _dictPatternRgx = new Dictionary<ResponsePattern, Regex[]>();

        private SerialPort _serialport;
        private StringOutputHandle _stringoutputcallback;

        private MsgBackgroundWorker.DebugOutput _debugoutputcallback;
        private MsgBackgroundWorker.DebugOutput _consoleoutputcallback;
        private bool _isDisposed = false;
        private ResponsePattern _pattern;

        /// <summary>
        /// Buffer sizes applied when the port is created, and the values the SConfig setter
        /// compares against.
        /// </summary>
        private SerialConfig _sConfig;

        public RalnovexSerialCommand()
        {
            InitialPatternDict();
            _sConfig = new SerialConfig();
        }
        public StringOutputHandle Stringoutputcallback
        {
            set { _stringoutputcallback = value; }
        }

        public MsgBackgroundWorker.DebugOutput Debugoutputcallback
        {
            set { _debugoutputcallback = value; }
        }

        public MsgBackgroundWorker.DebugOutput ConsoleoutputCallback
        {
            get { return _consoleoutputcallback; }
            set { _consoleoutputcallback = value; }
        }

        public string Response
        {
            get { return _strResponse; }
        }

        /// <summary>
        /// Returns the same unmatched text as RxBuffer, which is the data received since the last
        /// match or clear.
        /// </summary>
        public string Residue
        {
            get { return _rxBuffer; }
        }

        public SendResult CmdSendResult
        {
            get { return _sendResult; }
            set { _sendResult = value; }
        }

        public string Command
        {
            get { return _strcommand; }
        }

        public SerialConfig SConfig
        {
            get { return _sConfig; }
            set
            {
                try
                {
                    SerialConfig newConfig = value;
                    // The port is closed before BaudRate, ReadBufferSize and WriteBufferSize are
                    // changed and opened again after.
                    if (_serialport.IsOpen)
                        _serialport.Close();
                    // Compares against the stored config, which this setter then replaces, so
                    // later calls compare against the values last set.
                    if (_sConfig.baudrate != newConfig.baudrate)
                    {
                        _serialport.BaudRate = newConfig.baudrate;
                    }
                    if (_sConfig.readbuffersize != newConfig.readbuffersize)
                    {
                        _serialport.ReadBufferSize = newConfig.readbuffersize;
                    }
                    if (_sConfig.writebuffersize != newConfig.writebuffersize)
                    {
                        _serialport.WriteBufferSize = newConfig.writebuffersize;
                    }
                    _sConfig = newConfig;
                    _serialport.Open();
                }
                catch
                {
                    throw;
                }
                finally
                {

                }
            }
        }

        public SerialPort SerialPort
        {
            get { return _serialport; }
        }

        public bool StartLog
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the object disposed, so the CmdExeAndExtUnit overload of Send refuses to write;
        /// the other Send overloads do not check this flag.
        /// </summary>
        public override void Dispose()
        {
            _serialport.Close();
            _serialport.Dispose();
            base.Dispose();
            _isDisposed = true;
        }

        /// <summary>
        /// Replaces any earlier port with a new, unopened one for the given port name, taking
        /// buffer sizes from the stored config; an opening method must run afterwards.
        /// </summary>
        public override void Create(object obj)
        {
            string strportname = obj as string;
            if (_serialport != null)
            {
                _serialport.Dispose();
            }
            try
            {
                _serialport = new SerialPort(strportname);
                _serialport.ReadBufferSize = _sConfig.readbuffersize;
                _serialport.WriteBufferSize = _sConfig.writebuffersize;
                // A threshold of 1 raises DataReceived as soon as any byte is waiting, so matching
                // runs on every chunk.
                _serialport.ReceivedBytesThreshold = 1;
                //set received event
                _serialport.DataReceived += new SerialDataReceivedEventHandler(_serialport_DataReceived);
            }
            catch
            {
                throw;
            }
            base.Create(obj);
            _isDisposed = false;
        }

        /// <summary>
        /// Sets the baud rate from the given config and opens the port. The rate is not copied into
        /// the stored config, so a later SConfig assignment compares against the previously stored
        /// baud rate.
        /// </summary>
        public override void Config(object obj)
        {
            try
            {
                SerialConfig serialconfig = obj as SerialConfig;
                _serialport.BaudRate = serialconfig.baudrate;
                _serialport.Open();
            }
            catch
            {
                throw;
            }
            base.Config(obj);
        }

        /// <summary>
        /// Closes the port if it is open, sets the new rate and reopens it; the stored config is
        /// left unchanged.
        /// </summary>
        public override void ConfigBaudrate(int obj)
        {
            try
            {
                if (_serialport.IsOpen)
                    _serialport.Close();
                _serialport.BaudRate = obj;
                _serialport.Open();
            }
            catch
            {
                throw;
            }
            base.ConfigBaudrate(obj);
        }

        public void ResetSendResult()
        {
            _sendResult = SendResult.Send_Success;
        }

        /// <summary>
        /// Runs on the port's event thread. Each chunk goes to the string output callback and, with
        /// line ends rewritten, to the console callback, and is then appended to _rxBuffer. A
        /// one-shot regex, when set, takes precedence over the named pattern. On a match, the whole
        /// accumulated text becomes the response, the buffer is emptied and the shared event is
        /// signalled.
        /// </summary>
        private void _serialport_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            _buffer = _serialport.ReadExisting();
            _stringoutputcallback(_buffer);
            if (_consoleoutputcallback != null)
            {
                string consoleoutbuffer = _buffer;
                // Turns each "\n\r" pair into Environment.NewLine for console display only;
                // _rxBuffer keeps the raw text.
                consoleoutbuffer = consoleoutbuffer.Replace("\n\r", Environment.NewLine);
                _consoleoutputcallback(consoleoutbuffer);
            }
            _rxBuffer += _buffer;
            if (_rgx != null)
            {
                if (_rgx.Match(_rxBuffer).Success)
                {
                    // Clearing the regex makes it one-shot, so later data falls back to the named
                    // pattern.
                    _rgx = null;
                    _buffer = string.Empty;
                    _strResponse = _rxBuffer;
                    _rxBuffer = string.Empty;
                    _evtWaitForCmdFinish.Set();
                }
            }
            else
            {
                if (isReceivedValid(_rxBuffer))
                {
                    _rgx = null;
                    _buffer = string.Empty;
                    _strResponse = _rxBuffer;
                    _rxBuffer = string.Empty;
                    _evtWaitForCmdFinish.Set();
                }
            }
        }

        private void InitialPatternDict()
        {
            _dictPatternRgx.Clear();
            _dictPatternRgx.Add(ResponsePattern.Connect, new Regex[] { new Regex("ralnovex") });
            _dictPatternRgx.Add(ResponsePattern.Disconnect, new Regex[] { new Regex("cmdquit") });
            _dictPatternRgx.Add(ResponsePattern.Regular, new Regex[] { new Regex(@"\$\$[\r\n]+ralnovex_debug>") });
            // (?s) lets the text between "trst" and the prompt span lines; History completes on
            // either prompt or on either of the two paging messages.
            _dictPatternRgx.Add(ResponsePattern.Reset, new Regex[] { new Regex(@"trst(?s).*ralnovex>") });
            _dictPatternRgx.Add(ResponsePattern.History, new Regex[] { new Regex("ralnovex>"), new Regex("ralnovex_debug>"),
                                                                       new Regex(@"Press \[Enter\] to be continued,other key to exit"),
                                                                       new Regex("Press Other key to break")});
            _dictPatternRgx.Add(ResponsePattern.UpdateStart, UpdateInfo.RgxUpdataStart);
            _dictPatternRgx.Add(ResponsePattern.UpdateProcess, new Regex[] { UpdateInfo.RgxUpdataAck, UpdateInfo.RgxUpdataNak });
            _dictPatternRgx.Add(ResponsePattern.UpdateFinish, new Regex[] { UpdateInfo.RgxUpdataFinish });

        }

        private bool isReceivedValid(string buffer)
        {
            // None never completes a response, so data just accumulates until a caller clears it.
            if (_pattern == ResponsePattern.None)
                return false;
            return _dictPatternRgx[_pattern].Any(rgx => rgx.Match(buffer).Success);
        }

        /// <summary>
        /// Sends a command unit's text and waits up to its Timeout, in seconds, for its regex or
        /// for the given pattern. When the wait completes, the timeout counter is reset and the
        /// callback parses the response. If the callback throws, the whole command is resent until
        /// ResolveFailCount reaches ResolveTryCount; after that the exception is rethrown with
        /// Send_ResolveError. On a timeout, a carriage return is sent, one second passes and the
        /// send repeats; with TimeoutTryCount 2 the command is written at most three times before
        /// the timeout exception. TimeoutCount is reset only after a completed wait.
        /// </summary>
        public void Send(CmdExeAndExtUnit cmdUnit, ResponsePattern pattern, CmdFinishHandle cmdfinishcallback)
        {
            bool isconvertedException = false;
            _strcommand = cmdUnit.Command;
            _rgx = cmdUnit.Rgx;
            _strResponse = string.Empty;
            _pattern = pattern;
            // Residue and a completion left by an earlier exchange are dropped, so they are not
            // taken as this command's answer.
            _rxBuffer = string.Empty;
            _evtWaitForCmdFinish.Reset();
            // Console echo is turned off for programmatic sends.
            _consoleoutputcallback = null;
            if (_isDisposed)
            {
                _sendResult = SendResult.Send_PortDisposed;
                throw new Exception("Serial port is disposed");
            }
            try
            {
                _serialport.WriteLine(_strcommand);
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }

            if (_evtWaitForCmdFinish.WaitOne(cmdUnit.Timeout * 1000))
            {
                cmdUnit.TimeoutCount = 0;
                if (cmdfinishcallback != null)
                {
                    try
                    {
                        cmdfinishcallback(_strResponse);
                    }
                    catch (Exception ex)
                    {
                        // Marks this frame so the reset of the resolve count below does not run
                        // here; the recursive call resets the count itself when its parse
                        // succeeds.
                        isconvertedException = true;
                        if (cmdUnit.ResolveFailCount < cmdUnit.ResolveTryCount)
                        {
                            cmdUnit.ResolveFailCount++;
                            Send(cmdUnit, pattern, cmdfinishcallback);
                        }
                        else
                        {
                            _sendResult = SendResult.Send_ResolveError;
                            throw ex;
                        }
                    }
                    if (!isconvertedException)
                    {
                        cmdUnit.ResolveFailCount = 0;
                    }
                }
            }
            else
            {
                if (cmdUnit.TimeoutCount < cmdUnit.TimeoutTryCount)
                {
                    // Captures the retry count, command, pattern and both buffers before the
                    // recursive send clears them.
                    string strdbg = "\r\n****************************************\r\ninformation before send 'Enter' When retry to send the command:\r\n"
                                  + "Retry Count:" + cmdUnit.TimeoutCount
                                  + "\r\nCommand:" + _strcommand
                                  + "\r\nPattern:" + _pattern.ToString()
                                  + "\r\nserial port _buffer:" + _buffer
                                  + "\r\nresidue _rxBuffer:" + _rxBuffer
                                  + "\r\n****************************************\r\n";
                    _debugoutputcallback(strdbg);
                    _serialport.Write("\r");  //send Enter
                    Thread.Sleep(1000);
                    _evtWaitForCmdFinish.Reset();
                    cmdUnit.TimeoutCount++;
                    Send(cmdUnit, pattern, cmdfinishcallback);
                }
                else
                {
                    throw new Exception("timout");
                }
            }
        }

        /// <summary>
        /// Write without waiting, ended by a single carriage-return byte (0x0D). Unlike
        /// ConsoleSend, it turns console echo off.
        /// </summary>
        public void Send(string strcmd)
        {
            _consoleoutputcallback = null;
            _serialport.Write(strcmd);
            _serialport.Write(new byte[] { 0x0D }, 0, 1);
        }
        public void ConsoleSend(string strcmd)
        {
            _serialport.Write(strcmd);
            _serialport.Write(new byte[] { 0x0D }, 0, 1);
        }

        /// <summary>
        /// Clears both buffers and the event, writes the command with a carriage return, then waits
        /// ntimeout seconds. On a timeout with raisetimeout true, it copies the partial text into
        /// Response and throws. With raisetimeout false it returns quietly, and the pattern stays
        /// active, so later data can still complete it.
        /// </summary>
        public void Send(string strcmd, ResponsePattern responsePattern, int ntimeout, bool raisetimeout)
        {
            _strcommand = strcmd;
            _rxBuffer = string.Empty;
            _buffer = string.Empty;
            _pattern = responsePattern;
            _strResponse = string.Empty;
            _evtWaitForCmdFinish.Reset();

            try
            {
                _serialport.Write(strcmd);
                _serialport.Write("\r");
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }

            if (!_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {
                if (raisetimeout)
                {
                    _strResponse = _rxBuffer;
                    _sendResult = SendResult.Send_WaitPatternTimeout;
                    throw new Exception("timeout");
                }
            }
        }

        /// <summary>
        /// Retrying form: on each timeout it sends a carriage return, waits one second and calls
        /// itself with one try fewer, so ntryCount 2 allows three writes of the command. It clears
        /// neither _rxBuffer nor the event before writing, so pending text or an earlier signal can
        /// complete the wait. A completed wait sets the pattern back to None so later data no
        /// longer completes it.
        /// </summary>
        public void Send(string strcmd, ResponsePattern responsePattern, int ntimeout, int ntryCount)
        {
            _strcommand = strcmd;
            _strResponse = string.Empty;
            _pattern = responsePattern;
            // Recorded only while the field still holds -1, which is the case just on the first
            // call for the instance; the value is used only in the final error message.
            if (nOriginalTryCount == -1)
            {
                nOriginalTryCount = ntryCount;
            }

            try
            {
                _serialport.Write(strcmd);
                _serialport.Write(new byte[] { 0x0D }, 0, 1);
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }

            if (!_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {
                if (ntryCount > 0)
                {
                    _serialport.Write(new byte[] { 0x0D }, 0, 1);
                    Thread.Sleep(1000);
                    _evtWaitForCmdFinish.Reset();
                    Send(strcmd, responsePattern, ntimeout, ntryCount - 1);
                }
                else
                {
                    _sendResult = SendResult.Send_WaitPatternTimeout;
                    throw new Exception("after try ," + nOriginalTryCount.ToString() + "times, time out for command: " + strcmd);
                }
            }
            _pattern = ResponsePattern.None;
        }

        /// <summary>
        /// Waits for any device output matching the given regex. nTimeout is in milliseconds here,
        /// unlike the Send overloads, which use seconds. The regex stays set after a timeout, so
        /// later data can still complete it.
        /// </summary>
        public bool WaitSerialPortEvent(Regex userWaitPattern, int nTimeout)
        {
            _rxBuffer = string.Empty;
            _buffer = string.Empty;
            _evtWaitForCmdFinish.Reset();
            _rgx = userWaitPattern;


            if (_evtWaitForCmdFinish.WaitOne(nTimeout))
                return true;
            return false;
        }

        /// <summary>
        /// Looks only in the text received since the last match or clear, because a matched
        /// response has already been moved out of this buffer.
        /// </summary>
        public bool CheckSerialPortString(string str)
        {
            if (!string.IsNullOrEmpty(_rxBuffer))
                return _rxBuffer.Contains(str);
            else
                return false;
        }

        /// <summary>
        /// Polls the port directly for timeout seconds with the event handler detached, so bytes
        /// reach this method instead of _rxBuffer. Each read is added to a byte list, and every
        /// flag is searched for at each start position; for example, flag {0x06} succeeds as soon
        /// as any 0x06 byte has arrived. Removing a fresh delegate works because delegates compare
        /// by target and method. The handler is reattached on both the match path and the timeout
        /// path.
        /// </summary>
        public bool SyncCheckSerialPortString(List<byte[]> flag, int timeout)
        {
            DateTime start = DateTime.Now;
            List<byte> buffer = new List<byte>();
            _serialport.DataReceived -= new SerialDataReceivedEventHandler(_serialport_DataReceived);
            while (DateTime.Now.Subtract(start).TotalMilliseconds < (timeout * 1000))
            {
                int bytes = _serialport.BytesToRead;
                if (bytes > 0)
                {
                    byte[] buff = new byte[bytes];
                    _serialport.Read(buff, 0, bytes);
                    buffer.AddRange(buff);
                    if (buffer.Count > 0)
                    {
                        foreach (byte[] item in flag)
                        {
                            // Succeeds when a flag appears in the received data as a contiguous
                            // sequence.
                            if (Enumerable.Range(0, buffer.Count).Any(i => buffer.Skip(i).Take(item.Length).SequenceEqual(item)))
                            {
                                _serialport.DataReceived += new SerialDataReceivedEventHandler(_serialport_DataReceived);
                                return true;
                            }
                        }
                    }
                }
            }
            _serialport.DataReceived += new SerialDataReceivedEventHandler(_serialport_DataReceived);
            return false;
        }

        /// <summary>
        /// Drops all pending text and any unconsumed completion signal before a fresh wait.
        /// </summary>
        public void ResetSerialPortEvent()
        {
            _buffer = string.Empty;
            _rxBuffer = string.Empty;
            _strResponse = string.Empty;
            _evtWaitForCmdFinish.Reset();
        }

        /// <summary>
        /// Writes raw bytes without waiting; Command shows them as uppercase hex pairs, so {0x01,
        /// 0xAB} becomes "01AB".
        /// </summary>
        public void Send(byte[] byteCmd)
        {
            _strcommand = string.Empty;
            foreach (byte cmdByte in byteCmd)
            {
                _strcommand += cmdByte.ToString("X2");
            }
            _strResponse = string.Empty;
            try
            {
                _serialport.Write(byteCmd, 0, byteCmd.Length);
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
            _pattern = ResponsePattern.None;
        }

        /// <summary>
        /// Writes raw bytes and waits ntimeout seconds for the given pattern, throwing with the hex
        /// command text on timeout. The event is not reset here, so a completion signalled before
        /// the write ends the wait at once.
        /// </summary>
        public void Send(byte[] byteCmd, ResponsePattern responsePattern, int ntimeout)
        {
            _strcommand = string.Empty;
            foreach (byte cmdByte in byteCmd)
            {
                _strcommand += cmdByte.ToString("X2");
            }
            _pattern = responsePattern;
            _strResponse = string.Empty;
            try
            {
                _serialport.Write(byteCmd, 0, byteCmd.Length);
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }

            if (!_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {
                _sendResult = SendResult.Send_WaitPatternTimeout;
                throw new Exception("time out for command: " + _strcommand);
            }
            _pattern = ResponsePattern.None;
        }

        /// <summary>
        /// Empties only the residue; Response and the completion event are left as they are.
        /// </summary>
        public void ClearResidue()
        {
            _rxBuffer = string.Empty;
        }

        /// <summary>
        /// Holds -1 until the retrying Send overload records its first try count.
        /// </summary>
        private int nOriginalTryCount = -1;
    }
}
