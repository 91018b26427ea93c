/*
 * Appends text rows to files on a worker thread. Callers queue rows on a DataSaveElement with
 * EnqueueBuffer and add it with AddElement. The worker wakes every 10 ms, copies the element list
 * under a lock and calls DoSave on each element, which writes and flushes at most one queued row.
 * An element's column header is written when it is constructed, creating the file or appending to
 * an existing one. An element marked WillRemove leaves the list once its queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;

namespace BatteryView.Utilities
{
    public class DataSaveUnit: List<DataSaveUnit.DataSaveElement>
    {
        /// <summary>
        /// DoSave also uses this value as the queue length below which it closes the file after a
        /// write.
        /// </summary>
        private const int interval = 10;        //by mili second
        private Thread _thread = null;
        private ManualResetEvent _thdSyncEvent = null;
        private bool _bQuitFlag = false;
        private bool _bSuspendFlag = false;
        private bool _bResumeFlag = false;

        public DataSaveUnit()
        {
            // A new Thread is a foreground thread by default, and SaveDataWork never leaves its
            // loop, so Abort is what ends it.
            _thread = new Thread(SaveDataWork);
            _thdSyncEvent = new ManualResetEvent(false);

            _thread.Start();
        }

        private void SaveDataWork(object state)
        {
            while(true)
            {
                Thread.Sleep(interval);
                // Iterates a snapshot so elements can be removed from the list while looping.
                // The list is locked while it is copied or changed, as AddElement is called from
                // other threads.
                DataSaveElement[] _dses;
                lock (this)
                {
                    _dses = ToArray();
                }
                foreach (DataSaveElement _dse in _dses)
                {
                    // save _dse
                    _dse.DoSave();
                    // An element flagged for removal stays in the list until its queued rows are
                    // written.
                    if (_dse.IsBufferQueueEmpty)
                    {
                        if (_dse.WillRemove)
                        {
                            lock (this)
                            {
                                Remove(_dse);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This takes the same lock the worker holds while copying or changing the list.
        /// </summary>
        public void AddElement(DataSaveElement dse)
        {
            lock (this)
            {
                Add(dse);
            }
        }

        public void Abort()
        {
            _thread.Abort();
        }

        public enum Format
        {
            TXT,
            CSV
        }


        /// <summary>
        /// Owns one output file and the rows still waiting to be written to it.
        /// </summary>
        public class DataSaveElement
        {
            private Queue<string> _bufferQueue;

            private string _filePath;
            private FileStream _fileWrtieStream;
            private StreamWriter _streamWriter;
            private bool _willRemove = false;
            private bool _isStreamOpened = false;
            private object _streamStateLock = new object();

            /// <summary>
            /// Any failure while opening the file or writing the header, including a read-only
            /// file, is rethrown as an Exception with the cause as its inner exception.
            /// </summary>
            public DataSaveElement(string filepath, string colHeader)
            {
                _filePath = filepath;
                string _ext = Path.GetExtension(filepath);
                _bufferQueue = new Queue<string>();

                try
                {
                    // write column header
                    if (CreateStreamWriter())
                    {
                        _streamWriter.WriteLine(colHeader);
                        _streamWriter.Flush();
                        CloseStreamWriter();
                    }
                    else
                    {
                        throw new Exception("Fail to create StreamWriter for:\r\n " + _filePath);
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("Fail to create save file.", e);
                }
            }

            #region private function

            /// <summary>
            /// Returns true if the writer is already open or has just been opened. Returns false
            /// only when the file exists and is read-only. Other I/O errors are thrown to the
            /// caller.
            /// </summary>
            private bool CreateStreamWriter()
            {
                lock (_streamStateLock)
                {
                    if (!_isStreamOpened)
                    {
                        if (!File.Exists(_filePath))
                        {
                            _fileWrtieStream = new FileStream(_filePath, FileMode.CreateNew, FileAccess.Write);
                        }
                        else
                        {
                            FileInfo _fileInfo = new FileInfo(_filePath);
                            if (!_fileInfo.IsReadOnly)
                            {
                                _fileWrtieStream = new FileStream(_filePath, FileMode.Append, FileAccess.Write);
                            }
                            else
                            {
                                _fileWrtieStream = null;
                                return false;
                            }
                        }
                        _streamWriter = new StreamWriter(_fileWrtieStream, System.Text.Encoding.UTF8);
                        _isStreamOpened = true;
                    }
                    return true;
                }
            }

            /// <summary>
            /// Clears the open flag so that the next CreateStreamWriter call opens the file again.
            /// </summary>
            private void CloseStreamWriter()
            {
                lock (_streamStateLock)
                {
                    try
                    {
                        if (_isStreamOpened)
                        {
                            _streamWriter.Close();
                            _fileWrtieStream.Close();
                        }
                    }
                    catch
                    {
                        _isStreamOpened = true;
                    }
                    _isStreamOpened = false;
                }
            }

            #endregion

            public void DoSave()
            {
                // Opens the file only while rows are queued, so an idle element holds no open file,
                // and reopens it on each such pass when the previous pass closed it. A file that
                // cannot be opened now is tried again on the next pass.
                bool _isOpened = false;
                try
                {
                    _isOpened = !IsBufferQueueEmpty && CreateStreamWriter();
                }
                catch
                {
                }
                if (_isOpened)
                {
                    lock (_bufferQueue)
                    {
                        try
                        {
                            if (_bufferQueue.Count > 0)
                            {
                                // The row leaves the queue only once it is written, so a failed
                                // write keeps it for the next pass.
                                String _content = _bufferQueue.Peek();
                                _streamWriter.WriteLine(_content);
                                _streamWriter.Flush();
                                _bufferQueue.Dequeue();

                                // Example: with 15 rows queued, 14 remain after the write, so the
                                // file stays open for the next pass. With 5 rows queued, 4 remain,
                                // fewer than 10, so the file is closed.
                                if (_bufferQueue.Count < interval)
                                {
                                    CloseStreamWriter();
                                }
                            }
                        }
                        catch
                        {
                            // A failed write closes the file, so the next pass reopens it before
                            // retrying the row still at the head of the queue.
                            CloseStreamWriter();
                        }
                    }
                }
            }

            /// <summary>
            /// Producers may call this from any thread. The queue lock keeps it apart from DoSave.
            /// </summary>
            public void EnqueueBuffer(string buffer)
            {
                lock (_bufferQueue)
                {
                    _bufferQueue.Enqueue(buffer);
                }
            }

            public bool IsBufferQueueEmpty
            {
                get
                {
                    lock (_bufferQueue)
                    {
                        return _bufferQueue.Count == 0;
                    }
                }
            }

            /// <summary>
            /// When set, the worker removes this element from the list after its queue has been
            /// drained.
            /// </summary>
            public bool WillRemove
            {
                set { _willRemove = value; }
                get { return _willRemove; }
            }
            public static DataSaveUnit Parent { set; get; }

        }


        
    }
}
