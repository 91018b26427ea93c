/*
 * Writes log records to a text file on a background thread. Each SaveLog overload formats a record
 * and enqueues it under a lock on the queue. The worker polls every 50 ms, takes one entry per
 * pass, opens the file for append, writes the entry in UTF-16 and closes the file again. QuitLog
 * drops pending entries, raises a quit flag and waits up to 10 seconds for the worker to confirm
 * it stopped. AppLogUtilites holds one process-wide logger whose file name carries a timestamp;
 * Create must run before its LogUtilities property returns anything but null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;


namespace BatteryView.Utilities
{
    /// <summary>
    /// 调试信息工具类
    /// </summary>
    public class LogUtilities
    {
        private Thread _logThd;                                                             //工作线程
        private Queue<string> _bufferQueue;                                               //日志缓存队列
        private string _filePath;                                                           //保存路径
        private FileStream _fileWrtieStream;                                                     //文件写入流
        private StreamWriter _streamWriter;                                                       //StreamWriter
        private FileStream _fileReadStream;                                                  //文件读取流
        private StreamReader _streamReader;                                                  //StreamReader
        /// <summary>
        /// Signalled by the worker once it finds the queue empty with the quit flag set; QuitLog
        /// waits on it.
        /// </summary>
        private AutoResetEvent _waitSavingFinishEvent = new AutoResetEvent(false);
        private bool _quitFlag = false;
        public LogUtilities(string filepath)
        {
            _filePath = filepath;
            // Started from the constructor so entries queued right after construction get written;
            // as a background thread it does not keep the process alive.
            _logThd = new Thread(new ParameterizedThreadStart(SaveDataWork));
            _logThd.IsBackground = true;
            _bufferQueue = new Queue<string>();
            _logThd.Start();
        }
        /// <summary>
        /// Opens the file anew for every entry, creating it if missing or appending otherwise, so
        /// it is not held open between writes; a read-only file or any exception gives false.
        /// </summary>
        private bool CreateStreamWriter()
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    _fileWrtieStream = new FileStream(_filePath, FileMode.CreateNew, FileAccess.Write);
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(_filePath);
                    if (!fileInfo.IsReadOnly)
                    {
                        _fileWrtieStream = new FileStream(_filePath, FileMode.Append, FileAccess.Write);
                    }
                    else
                    {
                        _fileWrtieStream = null;
                        return false;
                    }
                }
                // Encoding.Unicode writes UTF-16 little-endian.
                _streamWriter = new StreamWriter(_fileWrtieStream, Encoding.Unicode);
            }
            catch
            {
                return false;
            }

            return true;
        }
        private bool CreateStreamReader(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }
                _fileReadStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // The reader is given UTF-8, but by default it switches to the encoding of a byte
                // order mark if the file starts with one.
                _streamReader = new StreamReader(_fileReadStream, Encoding.UTF8);

            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes at most one entry per 50 ms pass. A failed open or write returns from the method
        /// and ends the thread, after which queued entries are no longer written and QuitLog waits
        /// out its full timeout.
        /// </summary>
        private void SaveDataWork(object state)
        {

            while (true)
            {
                Thread.Sleep(50);
                if (_bufferQueue.Count > 0)
                {
                    try
                    {
                        //打开写入流
                        if (CreateStreamWriter())
                        {
                            //写入日志

                            string info;
                            // The lock matches the one the SaveLog overloads take, since they
                            // enqueue from other threads.
                            lock (_bufferQueue) info = _bufferQueue.Dequeue();
                            _streamWriter.WriteLine(info);
                            _streamWriter.Close();
                            _fileWrtieStream.Close();
                        }
                        else
                        {
                            //已经写入失败
                            return;
                        }
                    }
                    catch
                    {
                        return;
                    }
                }
                else
                {
                    //检测是否已经退出
                    if (_quitFlag)
                    {
                        _waitSavingFinishEvent.Set();
                        return;
                    }
                }

            }
        }
        /// <summary>
        /// Builds a framed record with a millisecond timestamp; every missing part is written as
        /// the word null so fields keep their place.
        /// </summary>
        public void SaveLog(Exception e, string cmd, string residual, string received, object arg)
        {
            string strMsg = "\r\nRecord Begin:\r\n" +
                "Record Time: " + DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff") + "\r\n" +
                "Exception: " + (e == null ? "null" : e.ToString()) + "\r\n" +
                "Command: " + ((string.IsNullOrEmpty(cmd)) ? "null" : cmd) + "\r\n" +
                "Residual: " + ((string.IsNullOrEmpty(residual)) ? "null" : residual) + "\r\n" +
                "Received: " + ((string.IsNullOrEmpty(received)) ? "null" : received) + "\r\n" +
                "Other Information: " + ((arg == null) ? "null" : arg.ToString()) + "\r\n" +
                "Record End";
            lock (_bufferQueue) _bufferQueue.Enqueue(strMsg);

        }
        public void SaveLog(Exception e)
        {
            string strMsg = "\r\nRecord Begin:\r\n" +
                "Record Time: " + DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff") + "\r\n" +
                "Exception: " + (e == null ? "null" : e.ToString()) + "\r\n" +
                "Record End";
            lock (_bufferQueue) _bufferQueue.Enqueue(strMsg);
        }
        public void SaveLog(string description)
        {
            string strMsg = "\r\nRecord Begin:\r\n" +
                "Record Time: " + DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff") + "\r\n" +
                "Description: " + ((description == null) ? "null" : description) + "\r\n" +
                "Record End";
            lock (_bufferQueue) _bufferQueue.Enqueue(strMsg);
        }
        /// <summary>
        /// Enqueues the text as given, without the Record Begin and Record End framing.
        /// </summary>
        public void SavepureLog(string info)
        {
            lock (_bufferQueue) _bufferQueue.Enqueue(info);
        }
        public void SaveLog(Exception e, string description)
        {
            string strMsg = "\r\nRecord Begin:\r\n" +
                "Record Time: " + DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff") + "\r\n" +
                "Exception: " + (e == null ? "null" : e.ToString()) + "\r\n" +
                "Description: " + ((string.IsNullOrEmpty(description)) ? "null" : description) + "\r\n" +
                "Record End";
            lock (_bufferQueue) _bufferQueue.Enqueue(strMsg);
        }
        /// <summary>
        /// Returns the whole file as one string, or null when the file is missing or cannot be
        /// opened.
        /// </summary>
        public string LoadLog(string filepath)
        {
            if (CreateStreamReader(filepath))
            {
                string info = _streamReader.ReadToEnd();
                _streamReader.Close();
                _fileReadStream.Close();

                return info;
            }
            else
                return null;
        }
        public void QuitLog()
        {
            // Pending entries are discarded, not written, before the worker is told to stop.
            lock (_bufferQueue) _bufferQueue.Clear();
            _quitFlag = true;
            // Streams are closed only if the worker confirmed within 10000 ms; exceptions while
            // closing are swallowed.
            if (_waitSavingFinishEvent.WaitOne(10000))
            {
                if (null != _streamWriter && null != _fileWrtieStream)
                {
                    try
                    {
                        _streamWriter.Close();
                        _fileWrtieStream.Close();
                    }
                    catch
                    {

                    }
                }

            }
        }
    }
    /// <summary>
    /// 日志工具类
    /// </summary>
    public static class AppLogUtilites
    {

        /// <summary>
        /// Path.IsPathRooted treats C:\Log as rooted on Windows, so the log goes there; elsewhere
        /// it falls back to a Log folder under the user's personal folder.
        /// </summary>
        private static string _defaultDir = Path.IsPathRooted("C:\\Log") ? "C:\\Log" : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Log");
        private const string DefaultLogName = "batteryview_run_log";
        private const string FileExtend = ".txt";
        /// <summary>
        /// The name carries the month, day, hour, minute and second of type initialization; Create
        /// recomputes it only when the directory already exists.
        /// </summary>
        private static string _logFileName = DefaultLogName + DateTime.Now.ToString("_MMddHHmmss") + FileExtend;
        private static string _logFileFullName = _defaultDir + "\\" + _logFileName;
        private static LogUtilities _logUtilities;

        public static void CreateLogUtilites(string path)
        {

        }
        /// <summary>
        /// 日志工具用于写入日志
        /// </summary>
        public static LogUtilities LogUtilities
        {
            get { return AppLogUtilites._logUtilities; }
        }
        /// <summary>
        /// 创建日志工具
        /// </summary>
        public static void Create()
        {
            // 判断路径是否存在
            if (Directory.Exists(_defaultDir))
            {
                _logFileName = DefaultLogName + DateTime.Now.ToString("_MMddHHmmss") + FileExtend;
                _logFileFullName = _defaultDir + "\\" + _logFileName;
            }
            else
            {
                try
                {
                    // 创建目录
                    Directory.CreateDirectory(_defaultDir);
                    _logFileFullName = _defaultDir + "\\" + _logFileName;
                }
                catch
                {
                    // 创建目录失败
                    _defaultDir = String.Empty;
                    throw;
                }
            }
            // Each call builds a new logger with its own thread; any earlier one is replaced
            // without QuitLog.
            _logUtilities = new LogUtilities(_logFileFullName);
        }            
        /// <summary>
        /// 日志默认路径
        /// </summary>
        public static string DefaultDir
        {
            get
            {
                return _defaultDir;
            }
            // The full file name is not rebuilt here; it follows the new directory only on the
            // next Create.
            set
            {
                _defaultDir = value;
            }
        }
    }
}
