/*
 * Static settings for scan logging to .xlsx files: sampling interval, buffer size, rows per file,
 * whether to start a new file each day, whether cell data is saved, and the log path. The setters
 * of Interval, WillSaveCellData and OriginalLogPath raise a matching changed flag when the value
 * differs. The flags stay raised until a caller clears them through their public setters, so
 * consumers can poll and then reset them. The base path is null until InitializeDirectory runs or
 * OriginalLogPath is set, and reading OriginalLogPath before that throws.
 */
using System;
using System.IO;

namespace BatteryView.Utilities
{
    public static class DataLogInfo
    {
        public const string xlsxExtendFlag = ".xlsx";
        /// <summary>
        /// Uses C:\Log when the platform treats that path as rooted; otherwise uses a Log folder
        /// under the user's personal folder.
        /// </summary>
        private static string _defaultDir = Path.IsPathRooted("C:\\Log") ? "C:\\Log" : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Log");
        private static string DefaultFileName = "scanlog";

        public const int MaxRowxlsx = 1048575;
        static private int _interval = 2000;

        static private string _originalLogPath;

        static private bool _isIntervalChanged;
        static private bool _isLogPathChanged;

        static private bool _willSaveCellData = false;
        static private bool _isSaveContentChanged = false;

        /// <summary>
        /// Defaults: a 2000 interval, Buffer and CountPerFile of 3000, and a new file each day. The
        /// three changed flags all start false.
        /// </summary>
        static DataLogInfo()
        {
            _interval = 2000;
            Buffer = 3000;
            CountPerFile = 3000;
            _interval = 2000;
            NewDayCreateFile = true;
            _isLogPathChanged = false;

            _willSaveCellData = false;
            _isSaveContentChanged = false;
        }
        /// <summary>
        /// Setting a different value raises IsIntervalChanged. Setting the same value never lowers
        /// it; only the IsIntervalChanged setter can do that.
        /// </summary>
        static public int Interval
        {
            set
            {
                if (value != _interval)
                {
                    _isIntervalChanged = true;
                }
                _interval = value;
            }
            get
            {
                return _interval;
            }
        }
        static public int Buffer { get; set; }
        static public int CountPerFile { get; set; }
        /// <summary>
        /// Same pattern as Interval: a real change raises IsSaveContentChanged, which stays raised
        /// until it is cleared explicitly.
        /// </summary>
        static public bool WillSaveCellData
        {
            set
            {
                if (_willSaveCellData != value)
                {
                    _isSaveContentChanged = true;
                }
                _willSaveCellData = value;
            }
            get
            {
                return _willSaveCellData;
            }
        }
        static public bool NewDayCreateFile { get; set; }
        static public bool IsIntervalChanged
        {
            get
            {
                return _isIntervalChanged;
            }
            set
            {
                _isIntervalChanged = value;
            }
        }
        static public bool IsSaveContentChanged
        {
            get
            {
                return _isSaveContentChanged;
            }
            set
            {
                _isSaveContentChanged = value;
            }
        }
        static public bool IsLogPathChanged
        {
            get
            {
                return _isLogPathChanged;
            }
            set
            {
                _isLogPathChanged = value;
            }
        }
        static public string LogPath
        {
            get
            {
                // Each read appends "_" plus month, day, hour, minute and second, then .xlsx. A
                // base of C:\Log\scanlog therefore yields a name like
                // C:\Log\scanlog_MMddHHmmss.xlsx. Reads in different seconds give different names,
                // but the year is not part of the name.
                return _originalLogPath + DateTime.Now.ToString("_MMddHHmmss") + xlsxExtendFlag;
            }
        }
        static public string OriginalLogPath
        {
            get
            {
                // The stored base never ends in .xlsx, so the getter appends the extension.
                if (!_originalLogPath.EndsWith(xlsxExtendFlag))
                    return _originalLogPath + xlsxExtendFlag;
                else
                    return _originalLogPath;
            }
            // The setter stores the path without a trailing .xlsx, so "D:\a.xlsx" and "D:\a" both
            // store the base "D:\a". IsLogPathChanged is raised only when the new value differs
            // from both the stored base and the base plus .xlsx. For example, a base of "D:\a" and
            // a new value of "D:\a.xlsx" raise no flag.
            set
            {
                string ouputFilePath = string.Empty;
                if (_originalLogPath != value && _originalLogPath + xlsxExtendFlag != value)
                {
                    _isLogPathChanged = true;
                }
                if (value.EndsWith(xlsxExtendFlag))
                {
                    int endPosition = value.Length - xlsxExtendFlag.Length;
                    _originalLogPath = value.Substring(0, endPosition);
                }
                else
                {
                    _originalLogPath = value;
                }
            }
        }
        public static string DefaultDir
        {
            set
            {
                _defaultDir = value;
            }
            get
            {
                return _defaultDir;
            }
        }
        /// <summary>
        /// Creates the default directory when it is missing. If creation fails, DefaultDir is
        /// cleared to empty and the exception is rethrown, leaving the base path unchanged. On
        /// success, the base path becomes the directory plus "\scanlog" with no extension.
        /// </summary>
        public static void InitializeDirectory()
        {
            if (!Directory.Exists(_defaultDir))
            {
                try
                {
                    Directory.CreateDirectory(_defaultDir);
                }
                catch
                {
                    _defaultDir = string.Empty;
                    throw;
                }
            }
            _originalLogPath = _defaultDir + "\\" + DefaultFileName;
        }
    }

}
