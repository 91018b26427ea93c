/*
 * Drives a device over a serial port as a series of command and response exchanges. A Send
 * overload stores the command and the rule that marks the end of its reply in shared fields
 * (_pattern, _rgx, _endflag), resets the completion event, writes to the port and blocks on that
 * event for a number of seconds. The DataReceived handler appends each chunk to _rxBuffer and
 * tests the total against those fields. Once the reply is complete, it moves the text into
 * Response, clears the one-shot matchers and sets the event. The event and the pattern dictionary
 * are static, so all instances share them. Create must run before Open, ConfigBaudrate or any
 * Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Text.RegularExpressions;
using BatteryView.Utilities;
using BatteryView.RalnovexException;
namespace BatteryView.RalnovexPort
{
    /* 
     * 
     * 描述: 串口通信类
     */

    public class RalnovexSerialPort: RalnovexPortBase
    {
        #region field and attribute

        /// <summary>
        /// 通知命令执行完成事件,不同命令周期内响应模式使用的响应模式
        /// </summary>
        protected static System.Threading.AutoResetEvent _evtWaitForCmdFinish
            = new AutoResetEvent(false);
        /// <summary>
        /// 收到数据时的缓冲区
        /// </summary>
        string _buffer;

        /// <summary>
        /// 收到的数据中去除掉命令行、响应结束行等非数据格式内容后的返回数据
        /// </summary>
        string _strResponse;

        /// <summary>
        /// 串口实例
        /// </summary>
        private SerialPort _serialport;

        /// <summary>
        /// 返回数据的回调
        /// </summary>
        StringOutputHandle _stringoutputcallback;

        /// <summary>
        /// Receives diagnostic lines from SendEnterBeforeReTry and is called without a null check,
        /// so it must be assigned through Debugoutputcallback before any retry can occur.
        /// </summary>
        StringOutputHandle _debugoutputcallback;

        /// <summary>
        /// 响应模式
        /// </summary>
        /// 
        ResponsePattern _pattern;

        /// <summary>
        /// Maps each response pattern to the regexes that end a reply; any one of them matching is
        /// enough. It is static and every constructor rebuilds it through InitialPatternDict, so
        /// entries added with AddSyncFlags are dropped when another instance is created.
        /// </summary>
        private static Dictionary<ResponsePattern, Regex[]> _dictPatternRgx
            = new Dictionary<ResponsePattern, Regex[]>();
        /// <summary>
        /// 匹配响应的结束行的正则表达式
        /// </summary>
        Regex _rgx;

        /// <summary>
        /// 当匹配给结束行正则达式时；期望的最后输出字符
        /// </summary>
        string _endflag;

        /// <summary>
        /// Reads the underlying port directly, so Create must have run first; _serialport is null
        /// until then.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _serialport.IsOpen;
            }
        }

        /// <summary>
        /// Write-only. This callback receives every raw chunk, the hex dumps of protocol frames,
        /// port settings and retry notices. It is called without a null check, so it must be
        /// assigned before the port receives data.
        /// </summary>
        public StringOutputHandle Stringoutputcallback
        {
            set
            {
                this._stringoutputcallback = value;
            }
        }

        public StringOutputHandle Debugoutputcallback
        {
            set { _debugoutputcallback = value; }
        }

        /// <summary>
        /// The text the handler moved out of _rxBuffer when the last reply completed. Each Send
        /// overload clears it first, so it stays empty if no reply completes.
        /// </summary>
        public string Response
        {
            get
            {
                return this._strResponse;
            }
        }

        /// <summary>
        /// Text received but not yet recognised as a complete reply; this is the same field that
        /// the base RxBuffer returns.
        /// </summary>
        public string Residue
        {
            get
            {
                return this._rxBuffer;
            }
        }

        /// <summary>
        /// 设置串口发送命令后的结果
        /// </summary>
        public SendResult CmdSendResult
        {
            // Send overloads set a failure value on port errors and on some timeouts, but none
            // sets Send_Success again. Only ResetSendResult, this setter or a new instance
            // restores it.
            get
            {
                return this._sendResult;
            }
            set
            {
                this._sendResult = value;
            }
        }

        /// <summary>
        /// 设置命令响应结束匹配样式
        /// </summary>
        public ResponsePattern CmdResponsePattern
        {
            // Write-only. Changing it while a Send is waiting changes the test the handler applies
            // to the next chunk.
            set
            {
                this._pattern = value;
            }
        }
        /// <summary>
        /// 获取串口实例
        /// </summary>
        public SerialPort SerialPort
        {
            // Exposes the live port; settings changed through it are not reflected in this class's
            // fields.
            get
            {
                return this._serialport;
            }
        }

        /// <summary>
        /// the command send to the server
        /// </summary>
        public string Command
        {
            // The last command text; byte-array sends store it as spaced hex, e.g. "01 AB ".
            get
            {
                return _strcommand;
            }
        }

        /// <summary>
        /// whether to log the infomation of the serial port
        /// </summary>
        public bool StartLog
        {
            // When true, the handler also writes each raw chunk to the log.
            get;
            set;
        }

        /// <summary>
        /// Returns the shared static dictionary itself, so a caller's changes affect every
        /// instance.
        /// </summary>
        public static Dictionary<ResponsePattern, Regex[]> Regexes
        {
            get { return _dictPatternRgx; }
        }

        /// <summary>
        /// Totals from the last public Send call, used only in exception messages; the recursive
        /// private calls count down their own copies.
        /// </summary>
        private int _tryCount = 0;
        private int _resolveCount = 0;
        #endregion
        #region Construction

        /// <summary>
        /// Only rebuilds the shared pattern dictionary; no port exists until Create is called.
        /// </summary>
        public RalnovexSerialPort()
        {
            InitialPatternDict();

        }
        #endregion

        #region implements abstract member
        /// <summary>
        /// 资源释放
        /// </summary>
        public override void Dispose()
        {
            // Without a port nothing happens, including the base Dispose.
            if (_serialport != null)
            {
                _serialport.Close();
                _serialport.Dispose();
                base.Dispose();
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public override void Close()
        {
            // A null port is skipped, so calling Close before Create only runs the base method.
            if (_serialport != null)
                _serialport.Close();

            base.Close();
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public override void Open()
        {
            // Opens only when the port is closed, so repeated calls do not reopen it.
            if (!_serialport.IsOpen)
                _serialport.Open();

            base.Open();
        }
        /// <summary>
        ///创建串口
        /// </summary> 
        public override void Create(object obj) //创建端口
        {
            try
            {
                // The argument is read as the port name; any non-string argument gives a null
                // name.
                string portname = obj as string;
                // An earlier port is closed and disposed before it is replaced, so Create can be
                // called again to switch ports. The handler attached to the old port is released
                // along with it.
                if (_serialport != null)
                {
                    _serialport.Close();
                    _serialport.Dispose();
                }
                _serialport = new SerialPort(portname);//创建并默认配置端口
                // Pauses for one second after constructing the port and before configuring it.
                Thread.Sleep(1000);
                // The read and write buffers are 1024*1024*4 = 4,194,304 bytes each.
                _serialport.ReadBufferSize = 1024 * 1024 * 4;
                _serialport.WriteBufferSize = 1024 * 1024 * 4;
                // A threshold of one byte raises DataReceived as soon as anything arrives, so
                // matching runs on every chunk.
                _serialport.ReceivedBytesThreshold = 1;
                // This handler is the only place where replies are assembled and the completion
                // event is set.
                _serialport.DataReceived += new SerialDataReceivedEventHandler(_serialport_DataReceived);
                // Only stop bits and data bits are set here. The baud rate stays at the SerialPort
                // default until ConfigBaudrate applies one.
                _serialport.StopBits = StopBits.One;
                _serialport.DataBits = 8;
            }
            catch
            {
                throw;
            }
            base.Create(obj);
        }

        public override void ConfigBaudrate(int baudrate)
        {
            try
            {
                // The rate is applied between Close and Open, and the port is left open on
                // success, so ConfigBaudrate also serves as the open call.
                if (_serialport.IsOpen)
                    _serialport.Close();//端口关闭
                _serialport.BaudRate = baudrate;
                _serialport.Open();
            }
            catch
            {
                throw;
            }
            base.ConfigBaudrate(baudrate);
        }

        #endregion

        /// <summary>
        /// 重置串口命令执行结果
        /// </summary>
        public void ResetSendResult()
        {
            _sendResult = SendResult.Send_Success;
        }


        #region receive handle
        /// <summary>
        /// 串口数据监测，串口数据到达后处理函数
        /// </summary>
        private void _serialport_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on a thread raised by SerialPort while Send blocks on the caller's thread.
            // ReadExisting returns whatever characters are buffered, so one reply may arrive over
            // several events.
            _buffer = _serialport.ReadExisting();
            _stringoutputcallback(_buffer);
            if (StartLog)
                AppLogUtilites.LogUtilities.SavepureLog(_buffer);
            // _rxBuffer keeps growing across events until a reply completes, or until a Send
            // overload, ClearResidue or ResetSerialPortEvent clears it.
            _rxBuffer += _buffer;
            // Every case either breaks, which completes the reply, or returns, which keeps waiting
            // for more data.
            switch (_pattern)
            {
                case ResponsePattern.Protocol:

                    // A frame is complete when the accumulated text starts with byte 0x7E and ends
                    // with byte 0x0D. If a frame is split across chunks, earlier chunks return
                    // here until the chunk carrying 0x0D arrives.
                    if (_rxBuffer.StartsWith(Encoding.ASCII.GetString(new byte[] { 0x7E }))
                        && _rxBuffer.EndsWith(Encoding.ASCII.GetString(new byte[] { 0x0D })))
                    {
                        // The frame is re-encoded to bytes and echoed as hex after a line break,
                        // e.g. bytes 7E 01 0D become "7E 01 0D ".
                        byte[] buffer = Encoding.ASCII.GetBytes(_rxBuffer);
                        string strHexFrame = "";
                        foreach (byte b in buffer)
                        {
                            strHexFrame += b.ToString("X2") + " ";
                        }
                        _stringoutputcallback("\r\n" + strHexFrame);
                        break;
                    }
                    return;
                default:
                    // Order of precedence: a caller's regex, then a caller's end string, then the
                    // pattern's built-in test. Only the first one that is set is consulted, so
                    // when both _rgx and _endflag are set the end string is ignored.
                    if (_rgx != null)
                    {
                        // Match scans the whole accumulated text, so a match anywhere in it
                        // completes the reply, not only one at the end.
                        if (_rgx.Match(_rxBuffer).Success)
                            break;
                        return;
                    }
                    if (!string.IsNullOrEmpty(_endflag))
                    {
                        // Example: with _endflag "#", an accumulated "ok\r\n#" completes the
                        // reply, but "ok#\r\n" keeps waiting.
                        if (_rxBuffer.EndsWith(_endflag))
                            break;
                        return;
                    }

                    // With pattern None this returns false, so data keeps accumulating and no one
                    // is woken.
                    if (isReceivedValid(_rxBuffer)) { break; }
                    return;
            }

            // Clearing _rgx and _endflag makes them one-shot: later data is judged only by
            // _pattern until another call sets them again.
            _rgx = null;
            _endflag = string.Empty;
            _buffer = string.Empty;            
            // Response receives the whole accumulated text, not just the last chunk, and _rxBuffer
            // starts empty for the next reply.
            _strResponse = _rxBuffer;
            _rxBuffer = string.Empty;
            // Releases the one thread waiting on the event, and AutoResetEvent then resets itself.
            // If no thread is waiting, the event stays set, but every method that waits calls
            // Reset before it waits.
            _evtWaitForCmdFinish.Set();
        }
        #endregion

        #region private method

        /// <summary>
        /// 初始化字典，存储Pattern-响应模式 key-value
        /// </summary>
        private void InitialPatternDict()
        {
            // Clearing first lets repeated construction call Add without duplicate-key exceptions.
            _dictPatternRgx.Clear();
            _dictPatternRgx.Add(ResponsePattern.Connect, new Regex[] { new Regex("ralnovex") });
            _dictPatternRgx.Add(ResponsePattern.Disconnect, new Regex[] { new Regex("cmdquit") });
            // Regular completes on a debug prompt that follows "$$" and line breaks, or on the
            // normal prompt; e.g. "ver\r\nralnovex>" matches the second regex.
            _dictPatternRgx.Add(ResponsePattern.Regular, new Regex[] { new Regex(@"\$\$[\r\n]+ralnovex_debug>"), new Regex("ralnovex>") });
            // (?s) lets . cross line breaks, so a reset completes on "trst" followed anywhere
            // later by the prompt.
            _dictPatternRgx.Add(ResponsePattern.Reset, new Regex[] { new Regex(@"trst(?s).*ralnovex>") });
            // UpdateProcess reuses UpdateInfo's regexes here, but isReceivedValid tests that
            // pattern with Contains before it reaches the dictionary.
            _dictPatternRgx.Add(ResponsePattern.UpdateProcess, new Regex[] { UpdateInfo.RgxUpdataAck, UpdateInfo.RgxUpdataNak });
            // History accepts either prompt or the paging prompt, which is what
            // SendEnterBeforeReTry waits for after its bare carriage return.
            _dictPatternRgx.Add(ResponsePattern.History, new Regex[] { new Regex("ralnovex>"), new Regex("ralnovex_debug>"), new Regex("Press \\[Enter\\] to be continued,other key to exit") });
        }


        /// <summary>
        /// The built-in completion test, used when neither a regex nor an end string is set. It
        /// reads the _pattern field rather than a parameter and tests the whole accumulated buffer.
        /// </summary>
        private bool isReceivedValid(string buffer)
        {
            // None means no pattern is being waited for, so the data is reported and left to
            // accumulate.
            if (_pattern == ResponsePattern.None)
            {
                _stringoutputcallback("string receieved:\r\n" + buffer + "\r\nReceived is invalid for _pattern is ResponsePattern.None");
                return false;
            }
            if (_pattern == ResponsePattern.UpdateStart)
            {
                // An update start completes when a NAK, or the character with code 67, appears
                // anywhere in the buffer.
                return buffer.Contains(UpdateInfo.NAK) || buffer.Contains(Convert.ToChar(67).ToString());
            }
            if (_pattern == ResponsePattern.UpdateProcess)
            {
                return buffer.Contains(UpdateInfo.NAK) || buffer.Contains(UpdateInfo.ACK);
            }

            // All other patterns use the dictionary. Cmd and UpdateFinish have no built-in entry,
            // so they return false unless AddSyncFlags registered one.
            if (_dictPatternRgx.Keys.Contains(_pattern))
                return _dictPatternRgx[_pattern].Any(rgx => rgx.Match(buffer).Success);

            return false;
        }
        /// <summary>
        /// 发送命令进行响应解析
        /// </summary>
        /// <param name="strcmd">命令行</param>
        /// <param name="responsePattern">命令响应模式</param>
        /// <param name="cmdfinishcallback">命令执行结果的解析委托</param>
        /// <param name="ntimeout">命令的响应超时</param>
        ///  <param name="nTimoutTryCount">命令的响应超时后尝试次数</param>
        /// <param name="nResolveTryCount">命令的响应解析的尝试次数</param>
        public void Send(string strcmd, ResponsePattern responsePattern, CmdFinishHandle cmdfinishcallback, int ntimeout, int nTimoutTryCount, int nResolveTryCount = 1)
        {
            // The totals are stored for exception messages before the private method counts down
            // its own copies. The default nResolveTryCount of 1 allows one re-send after a failed
            // parse.
            _tryCount = nTimoutTryCount;
            _resolveCount = nResolveTryCount;
            SerialSendCommand(strcmd, responsePattern, cmdfinishcallback, ntimeout, nTimoutTryCount, nResolveTryCount);
        }

         /// <summary>
        /// 发送命令进行响应验证
        /// </summary>
        /// <param name="strcmd">命令行</param>
        /// <param name="responsePattern">命令响应模式</param>
        /// <param name="ntimeout">命令的响应超时</param>
        ///  <param name="ntryCount">命令的响应超时后尝试次数</param>
        public void Send(string strcmd, ResponsePattern responsePattern,  int ntimeout, int ntryCount)
        {
            // Only the timeout total is stored because this variant has no parse step.
            _tryCount = ntryCount;
            SerialSendCommand(strcmd, responsePattern, ntimeout,ntryCount);
        }

        /// <summary>
        /// 验证命令响应
        /// </summary>
        /// <param name="strcmd"></param>
        /// <param name="responsePattern"></param>
        /// <param name="ntimeout"></param>
        /// <param name="ntryCount"></param>
        private void SerialSendCommand(string strcmd, ResponsePattern responsePattern, int ntimeout,int ntryCount)
        {
            // All matching state is set and the event reset before writing, so even an immediate
            // reply is judged by this command's pattern. _rxBuffer is not cleared, so residue from
            // earlier traffic takes part in the match.
            _strcommand = strcmd;
            _strResponse = string.Empty;
            _endflag = string.Empty;
            _rgx = null;
            _pattern = responsePattern;
            _evtWaitForCmdFinish.Reset();
            try
            {

                _serialport.WriteLine(strcmd);
            }
            catch (Exception e)
            {
                // Any write failure is recorded as Send_PortError and rethrown, wrapped with the
                // command and the current buffers.
                _sendResult = SendResult.Send_PortError;
                throw new BatteryView.RalnovexException.RalnovexSerailPortException(e, _sendResult, false, _pattern ,strcmd, _strResponse, _rxBuffer, "port error");
            }

            // ntimeout is in seconds; e.g. 3 waits up to 3000 ms.
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {

            }
            else
            {
                // Example with ntryCount 2: timeout, Enter step, re-send with 1; timeout, Enter
                // step, re-send with 0; another timeout then throws. That is three writes of the
                // command in total.
                if (ntryCount > 0)
                {
                    SendEnterBeforeReTry(_pattern,ntryCount,ntimeout);
                    // The Enter step receives the count before this decrement, while the nested
                    // re-send receives it after.
                    ntryCount--;
                    SerialSendCommand(strcmd, responsePattern, ntimeout, ntryCount);

                }
                else
                {
                    // Only an exhausted retry count reaches here. The message reports the total
                    // from the public Send call, not the current count.
                    _sendResult = SendResult.Send_WaitPatternTimeout;
                    throw new RalnovexSerailPortException(null, _sendResult,
                        _pattern != ResponsePattern.Connect ? true : false, _pattern,
                        strcmd, _strResponse, _rxBuffer, "after try ," + _tryCount + " times, time out for command: " + strcmd);
                } 
            }
            // Reached after a completed reply, including after a nested retry returns. It stops
            // later data from being treated as a reply by the pattern test.
            _pattern = ResponsePattern.None;
        }
        /// <summary>
        /// The same flow as the overload without a callback, plus a parse step. A completed reply
        /// is passed to cmdfinishcallback, and if parsing throws, the whole command is sent again.
        /// </summary>
        private void SerialSendCommand(string strcmd, ResponsePattern responsePattern, CmdFinishHandle cmdfinishcallback, int ntimeout, int ntryCount, int resolveCount)
        {


            _strcommand = strcmd;
            _strResponse = string.Empty;
            _pattern = responsePattern;
            _endflag = string.Empty;
            _rgx = null;
            _evtWaitForCmdFinish.Reset();
            try
            {

                _serialport.WriteLine(strcmd);
            }
            catch (Exception e)
            {
                _sendResult = SendResult.Send_PortError;
                throw new RalnovexSerailPortException(e, _sendResult, false, _pattern, strcmd, _strResponse, _rxBuffer, "port error");
            }

            // Example with resolveCount 1: the first parse failure re-sends with 0, and a second
            // failure throws Send_ResolveError.
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {
                if (cmdfinishcallback != null)
                {
                    try
                    {
                        cmdfinishcallback(_strResponse);
                    }
                    catch (Exception ex)
                    {
                        if (resolveCount > 0)
                        {
                            // The re-send goes through the full write-and-wait cycle, so it can
                            // also time out and use up ntryCount.
                            SerialSendCommand(strcmd, responsePattern, cmdfinishcallback, ntimeout, ntryCount, --resolveCount);
                        }
                        else
                        {
                            _sendResult = SendResult.Send_ResolveError;
                            throw new RalnovexSerailPortException(ex, _sendResult, true,_pattern, strcmd, _strResponse, _rxBuffer, "fail to resolve the buffer:\r\nof the " + _resolveCount + "trys");
                        }
                    }
                }
                else
                {
                    // A null callback is detected only after the reply has arrived, and is
                    // reported as Send_NullDelegate.
                    _sendResult = SendResult.Send_NullDelegate;
                    throw new RalnovexSerailPortException(null, _sendResult,
                        false, _pattern, strcmd, _strResponse, _rxBuffer, "cmdfinishcallback is null");
                }
            }
            else
            {
                // Example with ntryCount 1: one Enter step and one re-send with 0; a further
                // timeout throws Send_WaitPatternTimeout.
                if (ntryCount > 0)
                {
                    SendEnterBeforeReTry(_pattern, ntryCount, ntimeout);
                    // The pre-decrement passes the reduced count to the nested call, while this
                    // frame's Enter step already used the original count.
                    SerialSendCommand(strcmd, responsePattern, cmdfinishcallback, ntimeout, --ntryCount, resolveCount);
                }
                else
                {
                    _sendResult = SendResult.Send_WaitPatternTimeout;
                    throw new RalnovexSerailPortException(null, _sendResult,
                        string.IsNullOrEmpty(_rxBuffer) ? false : true,
                        _pattern, strcmd, _strResponse, _rxBuffer, "after try ," + _tryCount + "times, time out for command: " + strcmd);
               
                }
            }
            _pattern = ResponsePattern.None;
        }


        /// <summary>
        /// 发送命令按照结束符判断数据采样结束
        /// </summary>
        /// <param name="endFlag">期望的结束符</param>
        /// <param name="strcmd">命令行</param>
        /// <param name="ntimeout">命令的响应超时</param>
        /// <param name="raisetimeout">是否选择响应超时抛异常</param>
        public void Send(string endFlag, string strcmd, int ntimeout, bool raisetimeout)
        {

            // Residue is cleared first, so only text that arrives after this call can end with
            // endFlag.
            _strcommand = strcmd;
            _rxBuffer = string.Empty;
            _buffer = string.Empty;
            _strResponse = string.Empty;
            _endflag = endFlag;
            _rgx = null;
            // Regular is set, but the handler tests the end string first. The Regular prompts
            // apply only when endFlag is null or empty.
            _pattern = ResponsePattern.Regular;
            _evtWaitForCmdFinish.Reset();
            try
            {
                _serialport.WriteLine(strcmd);
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
            // A timeout changes _sendResult and throws only when raisetimeout is true; otherwise
            // the caller can detect it only through an empty Response.
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {

            }
            else
            {
                if (raisetimeout)
                {
                    _sendResult = SendResult.Send_WaitPatternTimeout;
                    throw new Exception("");
                }
            }
        }

        /// <summary>
        /// 发送命令进行正则表达式形式的响应解析，该方式是在Windows通过串口Uart0同步到Linux，在Linux端回显示的方式
        /// </summary>
        /// <param name="rgx"></param>
        /// <param name="strcmd"></param>
        /// <param name="ntimeout"></param>
        /// <param name="raisetimeout"></param>
        public void Send(Regex rgx, string strcmd, int ntimeout, bool raisetimeout)
        {
            // Residue and _endflag are not reset here. Earlier unmatched text joins the match, and
            // _endflag matters only if rgx is null.
            _strcommand = strcmd;
            _rgx = rgx;
            _pattern = ResponsePattern.Regular;
            _strResponse = string.Empty;
            _evtWaitForCmdFinish.Reset();
            try
            {
                // The port's settings and the command are echoed to the output callback before
                // anything is written.
                _stringoutputcallback(_serialport.PortName);
                _stringoutputcallback(_serialport.BaudRate.ToString());
                _stringoutputcallback(_serialport.IsOpen.ToString());
                _stringoutputcallback(_serialport.Encoding.ToString());
                _stringoutputcallback(_serialport.ReadBufferSize.ToString());
                _stringoutputcallback(_serialport.WriteBufferSize.ToString());
                _stringoutputcallback(strcmd);
                // The command and a single 0x0D byte are written separately rather than with
                // WriteLine, so the line always ends with a carriage return whatever the port's
                // NewLine is.
                _serialport.Write(strcmd);
                _serialport.Write(new byte[] { 0x0d }, 0, 1);
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {

            }
            else
            {
                // A timeout always records Send_WaitPatternTimeout here, even when raisetimeout is
                // false.
                _sendResult = SendResult.Send_WaitPatternTimeout;
                if (raisetimeout)
                {
                    throw new Exception("Receive timeout for command " + strcmd);
                }
               
            }
        }
        /// <summary>
        /// 发送命令行 进入LinuxWindows后接收反馈
        /// </summary>
        /// <param name="rgx"></param>命令行接受的待匹配序列
        /// <param name="endflag"></param>命令行结束序列
        /// <param name="strcmd"></param>命令行
        /// <param name="ntimeout"></param>命令发送超时时间
        /// <param name="raisetimeout"></param>是否抛出发送异常
        public void Send(Regex rgx, string endflag, string strcmd, int ntimeout, int nTrytime, bool raisetimeout, bool withEnter)
        {
            // Residue is cleared before writing. When rgx is non-null, the handler ignores
            // endflag.
            _rgx = rgx;
            _strcommand = strcmd;
            _endflag = endflag;
            _strcommand = strcmd;
            _rxBuffer = string.Empty;
            _strResponse = string.Empty;
            _pattern = ResponsePattern.Regular;
            _evtWaitForCmdFinish.Reset();
            try
            {
                // withEnter chooses a bare 0x0D terminator; otherwise WriteLine appends the port's
                // NewLine.
                if (withEnter)
                {
                    _serialport.Write(strcmd);
                    _serialport.Write(new byte[] { 0x0d }, 0, 1);
                }
                else
                {
                    _serialport.WriteLine(strcmd);
                }
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {

            }
            else
            {
                _sendResult = SendResult.Send_WaitPatternTimeout;
                // When the residue ends in "@", no retry is made: the method throws if
                // raisetimeout is true and otherwise returns. Any other timeout re-sends; e.g.
                // nTrytime 2 allows three writes, and any exception comes from the innermost call.
                if (!_rxBuffer.EndsWith("@"))
                {
                    if (nTrytime > 0)
                    {
                        nTrytime--;
                        _stringoutputcallback("\r\n尝试重新发送命令行：" + _strcommand + "\r\n尝试发送剩余次数：" + nTrytime.ToString() + "\r\n");
                        // Each nested call clears the residue again and receives the
                        // already-decremented count.
                        Send(rgx, endflag, strcmd, ntimeout, nTrytime, raisetimeout, withEnter);
                    }
                    else if (raisetimeout)
                    {
                        throw new Exception("Receive timeout for command " + strcmd);
                    }
                }
                else
                {
                    if (raisetimeout)
                    {
                        throw new Exception("Receive timeout for command " + strcmd);
                    }
                }
            }
        }

        /// <summary>
        /// 发送命令行，并等待PC串口返回超时指令
        /// </summary>
        /// <param name="strcmd"></param>
        /// <param name="ntimeout"></param>
        public void Send(string strcmd, int ntimeout)
        {
            // Waits for the Regular prompts but ignores the result, so a timeout produces neither
            // an exception nor a change to _sendResult; callers inspect Response instead.
            _strResponse = string.Empty;
            _rxBuffer = string.Empty;
            _buffer = string.Empty;
            _rgx = null; _endflag = string.Empty;
            _strcommand = strcmd;
            _evtWaitForCmdFinish.Reset();
            _pattern = ResponsePattern.Regular;
            try
            {
                // The wait is inside the try, so only write failures and wait failures are
                // recorded as Send_PortError.
                _serialport.WriteLine(strcmd);

                if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
                {

                }
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }

        }

        /// <summary>
        /// 发送并获取字符串命令响应
        /// </summary>
        /// <param name="strcmd">字符串命令</param>
        /// <param name="pattern">响应模式</param>
        /// <param name="ntimeout">超时时间</param>
        public void Send(string strcmd, ResponsePattern pattern, int ntimeout)
        {

            // Like the previous overload but with a caller-chosen pattern. _pattern is not reset
            // afterwards, so later chunks are still judged by it.
            _strResponse = string.Empty;
            _rxBuffer = string.Empty;
            _buffer = string.Empty;
            _rgx = null; _endflag = string.Empty;
            _strcommand = strcmd;
            _evtWaitForCmdFinish.Reset();
            _pattern = pattern;
            try
            {
                _serialport.WriteLine(strcmd);

                if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
                {

                }
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
        }

        /// <summary>
        /// A recovery step run before a re-send. It clears the buffers, switches to History, writes
        /// a bare carriage return and waits for a prompt. On success it restores the caller's
        /// pattern; otherwise it calls itself with one fewer attempt and throws once the count is
        /// zero.
        /// </summary>
        private void SendEnterBeforeReTry(ResponsePattern pattern, int nTryCount, int ntimeout)
        {
            AppLogUtilites.LogUtilities.SaveLog("\r\ninformation before send 'Enter' When retry to send the command:\r\nPattern:" + 
                pattern.ToString() + "\r\nserial port _buffer:" + _buffer + "\r\nresidue _rxBuffer:" + _rxBuffer + 
                "\r\n_strResponse:" + _strResponse + "\r\nRetry Count:" + nTryCount + "\r\nCommand:" + _strcommand);
            // Reset discards any completion signalled since the timed-out wait, so only a reply to
            // the carriage return counts.
            _evtWaitForCmdFinish.Reset();
            _debugoutputcallback("information before send 'Enter' When retry to send the command:");
            _debugoutputcallback("****************************************");
            _debugoutputcallback("Retry Count:" + nTryCount);
            _debugoutputcallback("Command:" + _strcommand);
            _debugoutputcallback("Pattern:" + pattern.ToString());
            _debugoutputcallback("serial port _buffer:" + _buffer);
            _debugoutputcallback("residue _rxBuffer:" + _rxBuffer);
            _debugoutputcallback("****************************************");
            _strResponse = string.Empty;
            _buffer = string.Empty;
            _rxBuffer = string.Empty;
            // History completes on either prompt or on the paging prompt.
            _pattern = ResponsePattern.History;
            _serialport.Write("\r");
            // The event stays set until WaitOne consumes it, so a reply that completes during this
            // sleep is not lost.
            Thread.Sleep(1000);
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000)) //if receive expected information
            {
                AppLogUtilites.LogUtilities.SaveLog("\r\ninformation after send 'Enter' and '_evtWaitForCmdFinish' is set When retry to send the command:\r\nPattern:"
                    + this._pattern.ToString() + "\r\nserial port _buffer:" + _buffer + "\r\nresidue _rxBuffer:" + _rxBuffer + "\r\n_strResponse:" + _strResponse);
                 _debugoutputcallback("information after send 'Enter' and '_evtWaitForCmdFinish' is set When retry to send the command:");
                _debugoutputcallback("****************************************");
                _debugoutputcallback("Pattern:" + this._pattern.ToString());
                _debugoutputcallback("serial port _buffer:" + this._buffer);
                _debugoutputcallback("residue _rxBuffer:" + this._rxBuffer);
                _debugoutputcallback("_strResponse:" + this._strResponse);
                // Clearing after success drops the prompt text so that it does not join the
                // re-sent command's reply.
                _strResponse = string.Empty;
                _buffer = string.Empty;
                _rxBuffer = string.Empty;
                _debugoutputcallback("Clear the _buffer,_strResponse");
                _debugoutputcallback("****************************************");
                _pattern = pattern;   
            }
            else
            {
                _debugoutputcallback("information after send 'Enter' and '_evtWaitForCmdFinish' is not set When retry to send the command:");
                _debugoutputcallback("****************************************");
                _debugoutputcallback("Pattern:" + _pattern.ToString());
                _debugoutputcallback("serial port _buffer:" + _buffer);
                _debugoutputcallback("residue _rxBuffer:" + _rxBuffer);
                _debugoutputcallback("_strResponse:" + _strResponse);
                // On failure _rxBuffer is kept and _pattern is still History for the nested
                // attempt.
                _strResponse = string.Empty;
                _buffer = string.Empty;
                _debugoutputcallback("Clear the _buffer,_strResponse");
                _debugoutputcallback("Retry Count:" + nTryCount);
                _debugoutputcallback("****************************************");
                AppLogUtilites.LogUtilities.SaveLog("\r\ninformation after send 'Enter' and '_evtWaitForCmdFinish' is not set When retry to send the command:\r\nPattern:" 
                    + this._pattern.ToString() + "\r\nserial port _buffer:" + _buffer + "\r\nresidue _rxBuffer:" + _rxBuffer + "\r\n_strResponse:" + _strResponse);
                // Example with nTryCount 2: attempts run at 2, 1 and 0, which is up to three
                // carriage returns, before this throws.
                if (nTryCount == 0)
                {
                    throw new RalnovexSerailPortException(null, SendResult.Send_WaitPatternTimeout,
                        !string.IsNullOrEmpty(_rxBuffer) || pattern != ResponsePattern.Connect, _pattern,
                        "Enter", _strResponse, _rxBuffer, "after " + _tryCount + " trys, time out for send command: ' Enter',before re-send command:" + _strcommand);
                } 
                Thread.Sleep(1000);
                SendEnterBeforeReTry(pattern, --nTryCount, ntimeout);
            }            
        }
        #endregion
        #region cdc command
        /// <summary>
        /// (CDC模式)发送的字节流,发送出去的命令采用Tempro时利用
        /// </summary>
        /// <param name="byteCmd">待发送的字节流</param>
        public void Send(byte[] byteCmd)
        {
            // Writes without waiting. With pattern None and no pending regex or end string,
            // incoming data accumulates in Residue and the event is not set.
            _strcommand = string.Empty;
            _pattern = ResponsePattern.None;
            foreach (var b in byteCmd)
            {
                // The command text is built as spaced hex; e.g. bytes {0x01, 0xAB} give "01 AB ".
                _strcommand += b.ToString("X2") + " ";
            }

            _strResponse = string.Empty;

            try
            {
                _serialport.Write(byteCmd, 0, byteCmd.Length);
            }
            catch (Exception e)
            {
                _sendResult = SendResult.Send_PortError;
                throw new RalnovexSerailPortException(e,_sendResult, false,_pattern, _strcommand, _strResponse, _rxBuffer, "port error");
            }
        }
        /// <summary>
        /// (CDC模式)发送的字节流,新增超时时间及发送失败后的发送重试
        /// </summary>
        /// <param name="byteCmd"></param>
        /// <param name="nTimeout"></param>
        /// <param name="raiseTimeout"></param>
        /// <param name="nTryTime"></param>
        public void Send(byte[] byteCmd, int nTimeout, bool raiseTimeout, int nTryTime)
        {
            // Waits for a protocol frame that starts with 0x7E and ends with 0x0D. Residue is
            // cleared first, so an earlier partial frame cannot complete it.
            _pattern = ResponsePattern.Protocol;
            _strcommand = string.Empty;
            _rxBuffer = string.Empty;
            _evtWaitForCmdFinish.Reset();
            foreach (var b in byteCmd)
            {
                _strcommand += b.ToString("X2") + " ";
                // The bytes are written one at a time while the hex text is built. A 0x0D
                // terminator follows after a 1 ms pause.
                _serialport.Write(new byte[] {b}, 0, 1);

            }
            Thread.Sleep(1);
            _serialport.Write(new byte[] { 0x0d }, 0, 1);       
            _strResponse = string.Empty;
            try
            {

            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
            // Each retry clears the residue and rewrites the whole command; e.g. nTryTime 1 gives
            // two writes before a possible exception.
            if (_evtWaitForCmdFinish.WaitOne(nTimeout * 1000))
            {

            }
            else
            {
                _sendResult = SendResult.Send_WaitPatternTimeout;
                if (nTryTime > 0)
                {
                    nTryTime--;
                    _stringoutputcallback("\r\n尝试重新发送命令行：" + _strcommand + "\r\n尝试发送剩余次数：" + nTryTime.ToString() + "\r\n");
                    Send(byteCmd, nTimeout, raiseTimeout, nTryTime);
                }
                else if (raiseTimeout)
                {
                    throw new Exception("Receive timeout for command " + _strcommand);
                }

            }
        }

        /// <summary>
        /// 发送并获取字节串命令响应
        /// </summary>
        /// <param name="byteCmd">字节串命令</param>
        /// <param name="ntimeout">超时时间</param>
        /// <param name="responsePattern">响应模式</param>
        public void Send(byte[] byteCmd, ResponsePattern responsePattern, int ntimeout)
        {

            // The strict variant: a timeout always throws, and _pattern is reset to None only
            // after a completed reply.
            _strcommand = string.Empty;
            foreach (var b in byteCmd)
            {
                _strcommand += b.ToString("X2") + " ";
            }
            _pattern = responsePattern;
            _strResponse = string.Empty;
            _rxBuffer = string.Empty;
            _rgx = null; _endflag = string.Empty;
            _evtWaitForCmdFinish.Reset();
            try
            {
                _serialport.Write(byteCmd, 0, byteCmd.Length);

            }
            catch (Exception e)
            {
                _sendResult = SendResult.Send_PortError;
                throw new RalnovexSerailPortException(e, _sendResult, false, _pattern, _strcommand, _strResponse, _rxBuffer, "port error");
            }
           
            if (!_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {
                _sendResult = SendResult.Send_WaitPatternTimeout;
                throw new RalnovexSerailPortException(null, _sendResult,false, _pattern, _strcommand, _strResponse, _rxBuffer, "send timeout");
            }
            _pattern = ResponsePattern.None;        
        }
        #endregion
        #region cml command
        /// <summary>
        /// (全局模式) 发送并获取字符串命令响应
        /// </summary>
        /// <param name="strcmd">待发送的字符串</param>
        public void Send(string strcmd)
        {
            // Writes the command with a carriage return and returns without waiting. With pattern
            // None, the reply accumulates in Residue until a pattern or regex is set, e.g. through
            // WaitSerialPortEvent.
            _strcommand = strcmd;
            _rgx = null;
            // null behaves like an empty string here because the handler tests it with
            // IsNullOrEmpty.
            _endflag = null;
            _pattern = ResponsePattern.None;
            _strResponse = string.Empty;
            try
            {
                _serialport.Write(strcmd + "\r");
            }
            catch
            {
                _sendResult = SendResult.Send_PortError;
                throw;
            }
            _pattern = ResponsePattern.None;
        }
        #endregion
        #region wait event(commont)

        /// <summary>
        /// CDC,CML模式均可，恢复以前响应事件，等待相应事件发生
        /// </summary>
        /// <param name="ntimeout">超时时间</param>
        /// <param name="raisetimeout">是否需要抛出超时异常</param>
        public void WaitRecEvent(int ntimeout, bool raisetimeout)
        {
            // Reset first discards any reply that completed before this call. The wait then uses
            // whatever _pattern, _rgx and _endflag are already set.
            _evtWaitForCmdFinish.Reset();
            if (_evtWaitForCmdFinish.WaitOne(ntimeout * 1000))
            {
            }
            else
            {
                if (raisetimeout)
                {
                    _sendResult = SendResult.Send_WaitPatternTimeout;
                    throw new Exception("Receive timeout!");
                }
            }
        }
        /// <summary>
        /// 清除处理残协
        /// </summary>
        public void ClearResidue()
        {
            // Only the residue is cleared; the matchers and the completion event are left as they
            // are.
            _rxBuffer = string.Empty;
        }
        /// <summary>
        /// 重置所有串口相关的事件和变量
        /// </summary>
        public void ResetSerialPortEvent()
        {
            // The matchers (_pattern, _rgx, _endflag) are left unchanged; only the buffers and the
            // event are reset.
            _buffer = string.Empty;
            _rxBuffer = string.Empty;
            _strResponse = string.Empty;
            _evtWaitForCmdFinish.Reset();
        }
        /// <summary>
        /// 通过设置串口正则等待状态为真，等待串口响应出现为止
        /// </summary>
        /// <param name="userWaitPattern">正则式</param>
        /// <param name="nTimeout">超时时间</param>
        /// <returns>true：出现期望的结果，false：超时未收到期望结果</returns>
        public bool WaitSerialPortEvent(Regex userWaitPattern, int nTimeout)
        {
            // Residue is kept, but matching runs only when data arrives. Text already in Residue
            // that fits userWaitPattern is therefore detected only after another chunk comes in.
            _evtWaitForCmdFinish.Reset();
            _rgx = userWaitPattern;
            _pattern = ResponsePattern.Regular;
            if (_evtWaitForCmdFinish.WaitOne(nTimeout * 1000))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 新增同步标志
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="flagRgxs"></param>
        public static void AddSyncFlags(ResponsePattern pattern, Regex[] flagRgxs)
        {
            // An existing key is left untouched, so this cannot replace a built-in pattern.
            // Additions are shared by all instances but are erased by the next constructor.
            if (!_dictPatternRgx.ContainsKey(pattern))
            {
                _dictPatternRgx.Add(pattern, flagRgxs);
            }
        }
        #endregion
        #region delegate
        /// <summary>
        /// Receives Response once a reply completes. If it throws, the callback-taking Send sends
        /// the command again.
        /// </summary>
        public delegate void CmdFinishHandle(string buffer);
        #endregion
        #region enum
        /// <summary>
        /// 命令响应模式
        /// </summary>
        public enum ResponsePattern
        {
            /// <summary>
            /// With None the pattern test never completes a reply; only a pending regex or end
            /// string can.
            /// </summary>
            None = 0,
            Regular = 1,
            Reset = 2,
            /// <summary>
            /// Used internally by SendEnterBeforeReTry while it waits for the device's prompt.
            /// </summary>
            History = 3,
            /// <summary>
            /// Cmd has no built-in test; it completes only through an AddSyncFlags entry or a
            /// pending regex or end string.
            /// </summary>
            Cmd = 4,
            Disconnect = 5,
            Connect = 6,
            /// <summary>
            /// Tested in isReceivedValid with Contains rather than through the dictionary.
            /// </summary>
            UpdateStart = 7,
            UpdateProcess = 8,
            /// <summary>
            /// UpdateFinish has no built-in test either, so it depends on AddSyncFlags or a pending
            /// regex or end string.
            /// </summary>
            UpdateFinish = 9,
            /// <summary>
            /// Tested in the handler by its frame delimiters, never in isReceivedValid.
            /// </summary>
            Protocol = 10,
        }
        #endregion
    }
}
