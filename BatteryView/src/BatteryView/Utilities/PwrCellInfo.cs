/*
 * Static state for parsing the text output of power and cell commands and producing rows for
 * display and logging. Configuration is fed in first: title-row flags, advanced current patterns,
 * index bounds, and the command list from XML. ConfigPwrsDataReg then reads sample output, matches
 * title columns to configured fields and builds PwrsRgxString. VerifyCellDataRgx checks the cell
 * pattern and sets CellCount. InitialiseDict must run after the field lists are filled, so the
 * key-based accessors can find values. The three object arrays come from callers and are cleared
 * by ResetPwrsDataArr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BatteryView.Utilities
{
    public static class PwrCellInfo
    {
        /// <summary>
        /// Text that marks a completed command in the output, exposed as RegEndFlag.
        /// </summary>
        private const string _strRegEndFlag = "Command completed successfully";
        private static List<DataFieldInfo> _listDevInfoDataFieldInfo;
        /// <summary>
        /// Default title-row flags. A title row is the first output line containing any of them.
        /// ConfigPwrTitleRowFlag can replace them.
        /// </summary>
        private static string[] _strPwrsRegStartFlag = new string[] { "No Volt ", "Power Volt " };
        /// <summary>
        /// Configured power fields. ConfigPwrsDataReg marks the ones it matches and reorders them
        /// among their own slots.
        /// </summary>
        private static List<DataFieldInfo> _listConfigedPwrDataFieldInfo;
        /// <summary>
        /// Copies of the configured fields that matched a title column, plus their appendix fields.
        /// This list is rebuilt on each ConfigPwrsDataReg call.
        /// </summary>
        private static List<DataFieldInfo> _listRegedPwrsFieldInfo;
        private static string _strPwrRgx;

        private static int _regPwrEndIndex;

        private static string _advChgRgxString;
        private static string _advDischgRgxString;

        /// <summary>
        /// The three row arrays stay null until a caller sets them through their properties.
        /// </summary>
        private static object[] _arrPwrsScannedData;
        private static object[] _arrDispPwrsData;
        private static object[] _arrConfigedPwrsData;
        private static PwrsDataInfoCollection _pwrsDataInfoCollection;
        private static PwrDataInfoCollection _pwrDataInfoCollection;
        private static int _cellRegStart;
        private static int _cellRegEnd;

        private static int _getpwrStart1 = 0;
        private static int _getpwrEnd1 = 0;
        private static int _getpwrStart2 = 0;
        private static int _getpwrEnd2 = 0;

        /// <summary>
        /// Creates the empty field lists and the PwrsDataInfoCollection. The command list stays
        /// null until InitializeCommandDataInfoListList runs.
        /// </summary>
        static PwrCellInfo()
        {
            IsInitialized = false;
            _listDevInfoDataFieldInfo = new List<DataFieldInfo> { };
            _listConfigedPwrDataFieldInfo = new List<DataFieldInfo> { };
            _listRegedPwrsFieldInfo = new List<DataFieldInfo> { };

            _listConfigedPwrDataFieldInfo = new List<DataFieldInfo> { };
            _listRegedPwrsFieldInfo = new List<DataFieldInfo> { };
            _listConfigedGetPwrSysDataFieldInfo = new List<DataFieldInfo> { };
            _listConfigedCellDataFieldInfo = new List<DataFieldInfo> { };
            _listDictCellScanDataFieldInfo = new List<Dictionary<DataType, object>> { };
            _pwrsDataInfoCollection = new PwrsDataInfoCollection();
        }

        public static string BarCodeSetCmd { get; set; }
        public static bool BarCodeSetResult { get; set; }

        public static bool IsInitialized { get; set; }
        public static string RegEndFlag
        {
            get
            {
                return _strRegEndFlag;
            }
        }

        public static List<DataFieldInfo> ListDevInfoDataFieldInfo
        {
            get
            {
                return _listDevInfoDataFieldInfo;
            }
        }

        public static List<DataFieldInfo> ListConfigedPwrDataFieldInfo
        {
            get
            {
                return _listConfigedPwrDataFieldInfo;
            }
        }

        public static List<DataFieldInfo> ListRegedPwrsDataFieldInfo
        {
            get
            {
                return _listRegedPwrsFieldInfo;
            }
        }

        public static string PwrsRgxString
        {
            get
            {
                return _strPwrRgx;
            }
        }

        public static int RegEndIndex
        {
            get
            {
                return _regPwrEndIndex;
            }
        }

        public static string[] PwrsRegStartFlag
        {
            get
            {
                return _strPwrsRegStartFlag;
            }
        }
        /// <summary>
        /// Set by ConfigPwrsDataReg to the flag that actually matched the title row.
        /// </summary>
        public static string RealPwrsRegStartFlag { get; set; }
        static public object[] ArrPwrsScannedData
        {
            get
            {
                return _arrPwrsScannedData;
            }
            set
            {
                _arrPwrsScannedData = value;
            }
        }
        public static object[] ArrPwrsDisplayData
        {
            get
            {
                return _arrDispPwrsData;
            }
            set
            {
                _arrDispPwrsData = value;
            }
        }
        public static object[] ArrPwrsConfigedData
        {
            get
            {
                return _arrConfigedPwrsData;
            }
            set
            {
                _arrConfigedPwrsData = value;
            }
        }

        public static PwrsDataInfoCollection PwrsDataInfoCollectionCollection
        {
            get
            {
                return _pwrsDataInfoCollection;
            }
        }

        public static double AvgVolt { set; get; }
        public static double TotalCurr { set; get; }
        public static double[] PwrsVolt { set; get; }
        public static double[] PwrsCurr { set; get; }
        private static List<DataFieldInfo> _listConfigedGetPwrSysDataFieldInfo;
        private static List<DataFieldInfo> _listConfigedCellDataFieldInfo;
        private static List<Dictionary<DataType, object>> _listDictCellScanDataFieldInfo;
        public static List<DataFieldInfo> ListConfigedGetPwrSysDataFieldInfo
        {
            get
            {
                return _listConfigedGetPwrSysDataFieldInfo;
            }
        }

        public static List<DataFieldInfo> ListConfigedCellDataFieldInfo
        {
            get
            {
                return _listConfigedCellDataFieldInfo;
            }
        }
        public static List<System.Collections.Generic.Dictionary<DataType, object>> ListDictCellScanDataFieldInfo
        {
            get
            {
                return _listDictCellScanDataFieldInfo;
            }
        }
        public static int CellCount { get; set; }

        static public string AdvChgRgxString
        {
            get
            {
                return _advChgRgxString;
            }
        }
        static public string AdvDischgRgxString
        {
            get
            {
                return _advDischgRgxString;
            }
        }

        static public string InfoCommand { get; set; }

        /// <summary>
        /// Maps from field Key to list index. InitialiseDict fills them for the key-based getters
        /// and setter.
        /// </summary>
        static Dictionary<object, int> _dictGetpwrSysDataKeyIndex = new Dictionary<object, int>();
        static Dictionary<object, int> _dictPwrDataKeyIndex = new Dictionary<object, int>();

        static List<CommandDataFieldListInfo> _commandDataFieldListInfoList;
        static public List<CommandDataFieldListInfo> CommandDataFieldListInfoList
        {
            get
            {
                return _commandDataFieldListInfoList;
            }
        }
        /// <summary>
        /// Nulls every element but keeps each array's length. All three arrays must already be set,
        /// or Count() throws.
        /// </summary>
        public static void ResetPwrsDataArr()
        {
            for (int i = 0; i < _arrPwrsScannedData.Count(); i++)
                _arrPwrsScannedData.SetValue(null, i);
            for (int i = 0; i < _arrDispPwrsData.Count(); i++)
                _arrDispPwrsData.SetValue(null, i);
            for (int i = 0; i < _arrConfigedPwrsData.Count(); i++)
                _arrConfigedPwrsData.SetValue(null, i);
        }
        /// <summary>
        /// Reads both attributes from the reader's current element. A missing attribute throws, and
        /// a pattern read before the failure stays assigned.
        /// </summary>
        public static void ConfigAdvCurrRgxString(System.Xml.XmlReader reader)
        {
            if (reader.MoveToAttribute("AdvChgRgxString"))
            {
                _advChgRgxString = reader.Value;
            }
            else
            {
                throw new Exception("config file contains no 'AdvChgRgxString 'please configurate 'AdvCurrConfig part' in file:@\\Configs\\RegoutConfig.xml");
            }
            if (reader.MoveToAttribute("AdvDischgRgxString"))
            {
                _advDischgRgxString = reader.Value;
            }
            else
            {
                throw new Exception("config file contains no 'AdvDischgRgxString 'please configurate 'AdvCurrConfig part'in file:@\\Configs\\RegoutConfig.xml");
            }
        }

        /// <summary>
        /// Splits the attribute on ASCII or full-width commas and drops empty pieces; pieces are
        /// not trimmed. For example, "No Volt ,Power Volt " gives two flags. A missing or empty
        /// value, or one made only of commas, keeps the previous flags.
        /// </summary>
        public static void ConfigPwrTitleRowFlag(Dictionary<string, string> attrDict)
        {
            string strAttriVal = string.Empty;
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "TitleRowFlag", out strAttriVal, true))
            {
                if (!string.IsNullOrEmpty(strAttriVal))
                {
                    char[] delimiterChars = { ',', '，' };
                    string[] pwrTitleRowFlags = strAttriVal.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    if (pwrTitleRowFlags.Length > 0)
                    {
                        _strPwrsRegStartFlag = new string[pwrTitleRowFlags.Length];
                        pwrTitleRowFlags.CopyTo(_strPwrsRegStartFlag, 0);
                    }
                }

            }
        }
        /// <summary>
        /// Learns the column layout of power output from one sample buffer. It finds the title row,
        /// decides whether the last two title columns are current columns, and matches each
        /// remaining column exactly to a configured field Name. Matched fields are registered and
        /// PwrsRgxString is rebuilt. Any unmatched column throws.
        /// </summary>
        public static void ConfigPwrsDataReg(string buffer)
        {
            int configedPwrDataFieldCount = _listConfigedPwrDataFieldInfo.Count;
            bool hasVolResult = false;
            bool hasCurrResult = false;
            string titleRow = string.Empty;
            string[] lineSeparators = { System.Environment.NewLine, "\n\r", "\n" };
            string[] separators = { " " };
            // Splits on the platform newline, "\n\r" or "\n" and drops empty lines. A lone "\r"
            // therefore stays inside a line.
            string[] bufferLines = buffer.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
            _listRegedPwrsFieldInfo.Clear();
            int nextRowIndex = -1;
            // Flags are tried in order on each line, so the first line containing any flag wins.
            // nextRowIndex stays -1 when the title is the last line.
            for (int i = 0; i < bufferLines.Length; i++)
            {
                for (int j = 0; j < _strPwrsRegStartFlag.Length; j++)
                {
                    if (bufferLines[i].Contains(_strPwrsRegStartFlag[j]))
                    {
                        hasVolResult = true;
                        titleRow = bufferLines[i];
                        RealPwrsRegStartFlag = _strPwrsRegStartFlag[j];
                        if (i + 1 < bufferLines.Length)
                        {
                            nextRowIndex = i + 1;
                        }
                        break;
                    }
                }
                if (hasVolResult)
                {
                    break;
                }
            }

            // Splitting on single spaces with empty entries removed treats any run of spaces as
            // one separator.
            string[] titleCols = titleRow.Trim().Split(separators, StringSplitOptions.RemoveEmptyEntries);

            // No title row leaves titleRow empty, which gives zero columns and triggers this
            // throw.
            if (titleCols.Length == 0)
            {
                throw new Exception("the program can not find a line that contains:\r\n"
                    + string.Join(", ", _strPwrsRegStartFlag) + ", in " + buffer);
            }
            if (-1 != nextRowIndex)
            {
                string[] rowCols = null;
                int headerIndex = -1;
                // Looks for the first row below the title with more than two columns whose last
                // two columns are not "-". This search only gates the current check that follows.
                for (int i = nextRowIndex; i < bufferLines.Length; i++)
                {
                    rowCols = bufferLines[i].Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    int colCount = rowCols.Length;
                    if (colCount > 2)
                    {
                        if (rowCols[colCount - 1].Trim() != "-" && rowCols[colCount - 2].Trim() != "-")
                        {
                            headerIndex = i;
                            break;
                        }
                    }
                }
                if (-1 != headerIndex)
                {
                    // Current columns are assumed when any row has more than three columns, ends
                    // in two "-" columns and has a value third from last. For example, "1 3.30 0.5
                    // - -" sets hasCurrResult.
                    for (int i = nextRowIndex; i < bufferLines.Length; i++)
                    {
                        rowCols = bufferLines[i].Trim().Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        int colCount = rowCols.Length;
                        if (colCount > 3)
                        {
                            if (rowCols[colCount - 1].Trim() == "-" && rowCols[colCount - 2].Trim() == "-" && rowCols[colCount - 3].Trim() != "-")
                            {
                                hasCurrResult = true;
                            }
                        }
                    }
                }
            }

            DataFieldInfo[] arrCfgPwrDataField = new DataFieldInfo[_listConfigedPwrDataFieldInfo.Count];
            _listConfigedPwrDataFieldInfo.CopyTo(arrCfgPwrDataField);
            List<int> matchedIndexList = new List<int>();
            int regedFieldIndex = -1;
            // When current columns are assumed, the last two title columns are excluded from
            // matching. A six-column title then matches only its first four columns.
            for (int i = 0; i < (hasCurrResult ? titleCols.Length - 2 : titleCols.Length); i++)
            {
                bool matched = false;
                for (int j = 0; j < configedPwrDataFieldCount; j++)
                {
                    DataFieldInfo field = arrCfgPwrDataField[j];
                    string dataClmName = field.Name;
                    // Only fields with PartRgx and a non-empty Name can match, and they match by
                    // exact string equality with the column.
                    if (field.PartRgx && !string.IsNullOrEmpty(dataClmName))
                    {
                        if (titleCols[i].Trim() == dataClmName)
                        {
                            matched = true;
                            regedFieldIndex = j;

                            // When a field's Key is already registered, the search moves on to
                            // later fields with the same Name. matched is still true, so no
                            // exception is thrown for that column. The array holds the same
                            // objects as the configured list, so setting IsMatched marks the
                            // configured field. The registered list receives a Copy() instead.
                            if (-1 == _listRegedPwrsFieldInfo.FindIndex(dtFieldInfo => dtFieldInfo.Key == field.Key))
                            {
                                field.IsMatched = true;
                                _listRegedPwrsFieldInfo.Add(field.Copy());
                                matchedIndexList.Add(regedFieldIndex);
                                // From the matched index onward, the first Appendix field whose
                                // Key is not yet registered is added right after the matched
                                // field.
                                for (int k = regedFieldIndex; k < configedPwrDataFieldCount; k++)
                                {
                                    if (arrCfgPwrDataField[k].Appendix)
                                    {
                                        if (-1 == _listRegedPwrsFieldInfo.FindIndex(dtFieldInfo => dtFieldInfo.Key == arrCfgPwrDataField[k].Key))
                                        {
                                            _listRegedPwrsFieldInfo.Add(arrCfgPwrDataField[k].Copy());
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                if (!matched)
                {
                    throw new Exception("the column of  '" + titleCols[i] + " ' of pwr commandline is not contained in config file,\r\nplease configurate file:@\\Configs\\RegoutConfig.xml");
                }
            }

            // Reorders the matched configured fields among their own slots to follow title order.
            // For example, if columns match config indices 3 then 1, arrMatIndex is [3,1] and the
            // sorted list is [1,3]. Slot 1 then receives the field from index 3, and slot 3 the
            // field from index 1. Unmatched fields keep their positions.
            int[] arrMatIndex = new int[matchedIndexList.Count];
            matchedIndexList.CopyTo(arrMatIndex);
            matchedIndexList.Sort();
            for (int i = 0; i < matchedIndexList.Count; i++)
            {
                _listConfigedPwrDataFieldInfo[matchedIndexList[i]] = arrCfgPwrDataField[arrMatIndex[i]];
            }
            ConfigPwrRegex(_listRegedPwrsFieldInfo);
            string configedNames = string.Empty;
            string copiedNames = string.Empty;
            for (int i = 0; i < _listConfigedPwrDataFieldInfo.Count; i++)
            {
                configedNames = configedNames + (i + 1).ToString() + ":" + _listConfigedPwrDataFieldInfo[i].Name + "\r\n";
                copiedNames = copiedNames + (i + 1).ToString() + ":" + arrCfgPwrDataField[i].Name + "\r\n";
            }
        }
        /// <summary>
        /// Joins the RegexStr of each configured cell field with "[ ]+" (one or more spaces). For
        /// example, patterns A and B give "A[ ]+B", and fields with a null pattern are skipped. The
        /// method throws when the whole buffer has no match. With no cell fields, the pattern is
        /// empty and matches at every position.
        /// </summary>
        public static void VerifyCellDataRgx(string buffer)
        {
            string totleCellRgxStr = string.Empty;
            int configedCellDataFieldCount = _listConfigedCellDataFieldInfo.Count;
            for (int i = 0; i < configedCellDataFieldCount; i++)
            {
                if (_listConfigedCellDataFieldInfo[i].RegexStr != null)
                    totleCellRgxStr = totleCellRgxStr + (_listConfigedCellDataFieldInfo[i].RegexStr + (i == configedCellDataFieldCount - 1 ? "" : @"[ ]+"));
            }
            Regex configedCellRegex = new Regex(totleCellRgxStr);

            MatchCollection matchCollection = configedCellRegex.Matches(buffer);
            if (matchCollection.Count == 0)
            {
                throw new Exception("Cell Rgx configuration is invalid,\r\nplease check corresponding configurate file:@\\Configs\\RegoutConfig.xml");
            }
            // When a CELLDATA system field exists and its pattern matches, CellCount becomes the
            // number of cell matches inside that first raw section. Otherwise CellCount keeps its
            // previous value.
            DataFieldInfo fieldInfo = RetrieveGetPwrSysFieldData(DataType.CELLDATA);
            if (fieldInfo != null)
            {
                Regex reCellRawData = new Regex(fieldInfo.RegexStr);
                Match cellRawMatch = reCellRawData.Match(buffer);
                if (cellRawMatch.Success)
                {
                    matchCollection = configedCellRegex.Matches(cellRawMatch.Value);
                    if (matchCollection.Count == 0)
                    {
                        // The raw section is written to the log before throwing, so the unmatched
                        // text can be inspected.
                        AppLogUtilites.LogUtilities.SavepureLog(cellRawMatch.Value);
                        throw new Exception("Cell rgx can not match anything in cell raw data:");
                    }
                    else
                    {
                        CellCount = matchCollection.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Both attributes are required, and a value that is not an integer makes int.Parse throw.
        /// </summary>
        public static void ConfigCellElementIndex(System.Xml.XmlReader reader)
        {
            if (reader.MoveToAttribute("CellRegStart"))
            {
                _cellRegStart = int.Parse(reader.Value);
            }
            else
            {
                throw new Exception("CellRegStart is null");
            }
            if (reader.MoveToAttribute("CellRegEnd"))
            {
                _cellRegEnd = int.Parse(reader.Value);
            }
            else
            {
                throw new Exception("CellRegEnd is null");
            }
        }

        /// <summary>
        /// Each Start/End pair is required and must satisfy Start &lt;= End; equal values are
        /// accepted. Values assigned before a failure stay assigned.
        /// </summary>
        public static void ConfigPwrSysIndex(System.Xml.XmlReader reader)
        {
            if (reader.MoveToAttribute("Start1"))
            {
                _getpwrStart1 = int.Parse(reader.Value);
            }
            else
            {
                throw new Exception("Start1 is null");
            }
            if (reader.MoveToAttribute("End1"))
            {
                _getpwrEnd1 = int.Parse(reader.Value);
            }
            else
            {
                throw new Exception("End1 is null");
            }
            if (_getpwrStart1 > _getpwrEnd1)
            {
                throw new Exception("invalid values of Start1 and End1");
            }

            if (reader.MoveToAttribute("Start2"))
            {
                _getpwrStart2 = int.Parse(reader.Value);
            }
            else
            {
                throw new Exception("Start2 is null");
            }
            if (reader.MoveToAttribute("End2"))
            {
                _getpwrEnd2 = int.Parse(reader.Value);
            }
            else
            {
                throw new Exception("End2 is null");
            }
            if (_getpwrStart2 > _getpwrEnd2)
            {
                throw new Exception("invalid values of Start2 and End2");
            }
        }

        /// <summary>
        /// Joins the RegexStr of PartRgx fields with "\s+". The separator depends on position in
        /// the full list, so a skipped last field leaves a trailing "\s+", which is removed below.
        /// For example, fields A and B (PartRgx) and C (not PartRgx) give "A\s+B\s+", which becomes
        /// "A\s+B".
        /// </summary>
        private static void ConfigPwrRegex(List<DataFieldInfo> list)
        {
            string endStr = @"\s+";
            _strPwrRgx = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                if (list.ElementAt(i).RegexStr != null && list[i].PartRgx)
                    _strPwrRgx = _strPwrRgx + (list.ElementAt(i).RegexStr + (i == list.Count - 1 ? "" : @"\s+"));
            }
            int index = _strPwrRgx.LastIndexOf(endStr);
            if (_strPwrRgx.EndsWith(endStr))
            {
                _strPwrRgx = _strPwrRgx.Remove(index, endStr.Length);
            }
        }

        /// <summary>
        /// Searches only registered fields and returns the first one of the given type, or null
        /// when there is none.
        /// </summary>
        public static DataFieldInfo RetrievePwrFieldData(DataType type)
        {
            return _listRegedPwrsFieldInfo.Find(field => field.DataFieldType == type);
        }

        public static DataFieldInfo RetrieveGetPwrSysFieldData(DataType datatype)
        {
            int iIndex = _listConfigedGetPwrSysDataFieldInfo.FindIndex(field => field.DataFieldType == datatype);
            if (iIndex != -1)
            {
                return _listConfigedGetPwrSysDataFieldInfo[iIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// isTitles : true for titles
        /// disp: true for disp, false for save
        /// </summary>
        /// <param name="isTitles"></param>
        /// <param name="disp"></param>
        /// <returns></returns>
        public static List<object> GetGetpwrDataHeaderTitles(bool isTitles, bool disp)
        {
            int cfgGetpwrFieldCount = _listConfigedGetPwrSysDataFieldInfo.Count;
            List<object> headerTitles = new List<object>();
            for (int i = 0; i < cfgGetpwrFieldCount; i++)
            {
                DataFieldInfo fieldInfo = _listConfigedGetPwrSysDataFieldInfo[i];
                if (disp)
                {
                    if (fieldInfo.WillShow)
                    {
                        if (isTitles)
                        {
                            headerTitles.Add(_listConfigedGetPwrSysDataFieldInfo[i].ColName);
                        }
                        else
                        {
                            headerTitles.Add(_listConfigedGetPwrSysDataFieldInfo[i].Value);
                        }
                    }
                }
                else
                {
                    if (fieldInfo.WillSave)
                    {
                        if (isTitles)
                        {
                            headerTitles.Add(_listConfigedGetPwrSysDataFieldInfo[i].ColName);
                        }
                        else
                        {
                            headerTitles.Add(_listConfigedGetPwrSysDataFieldInfo[i].Value);
                        }
                    }
                }
            }
            return headerTitles;
        }

        /// <summary>
        /// Each non-null element must be a List&lt;object&gt;, or the cast throws. Each row's
        /// values are copied into a new array, so later changes to a scanned list do not alter the
        /// returned rows. Null rows stay null, and _arrPwrsScannedData must be set.
        /// </summary>
        public static object[] GetPwrDataForSave()
        {
            int lenArr = _arrPwrsScannedData.Length;
            object[] pwrRows = new object[lenArr];
            for (int i = 0; i < lenArr; i++)
            {
                object scannedRow = _arrPwrsScannedData[i];
                if (scannedRow != null)
                {
                    object[] rowValues = ((List<object>)scannedRow).ToArray();
                    if (rowValues != null)
                    {
                        object[] rowCopy = new object[rowValues.Length];

                        rowValues.CopyTo(rowCopy, 0);
                        pwrRows[i] = rowCopy;
                    }
                    else
                    {
                        pwrRows[i] = null;
                    }
                }
                else

                    pwrRows[i] = null;
            }
            return pwrRows;
        }

        /// <summary>
        /// Lists the ColName of each configured WillSave field in configured order. PartRgx fields
        /// that never matched a title column are skipped. Fields without PartRgx are always
        /// included when saved.
        /// </summary>
        public static List<object> GetPwrDataHeaderTitles()
        {
            int cfgPwrFieldCount = _listConfigedPwrDataFieldInfo.Count;
            List<object> headerTitles = new List<object>();
            for (int i = 0; i < cfgPwrFieldCount; i++)
            {
                DataFieldInfo dataFieldInfo = _listConfigedPwrDataFieldInfo[i];
                if (dataFieldInfo.WillSave)
                {
                    if (dataFieldInfo.PartRgx && !dataFieldInfo.IsMatched)
                    {
                        continue;
                    }
                    headerTitles.Add(dataFieldInfo.ColName);
                }
            }
            return headerTitles;
        }

        /// <summary>
        /// willSaveCellData: will need to save all cell data or not
        /// </summary>
        /// <param name="willSaveCellData"></param>
        /// <returns></returns>
        public static object[] GetGetpwrDataForSave(bool willSaveCellData)
        {
            int lenSysData = _listConfigedGetPwrSysDataFieldInfo.Count;
            int lenCellData = _listDictCellScanDataFieldInfo.Count;
            object[] saveValues = new object[willSaveCellData ? lenSysData + lenCellData : lenSysData];
            for (int i = 0; i < lenSysData; i++)
            {
                saveValues[i] = _listConfigedGetPwrSysDataFieldInfo[i].Value;
            }
            if (willSaveCellData)
            {
                for (int j = lenSysData; j < lenSysData + lenCellData; j++)
                {
                    Dictionary<DataType, object> cellData = _listDictCellScanDataFieldInfo[j - lenSysData];
                    string cellText = string.Empty;
                    for (int k = 0; k < cellData.Count; k++)
                    {
                        cellText = cellText + (cellData.ElementAt(k).Value.ToString() + (k == cellData.Count - 1 ? "" : "/"));
                    }
                    saveValues[j] = cellText;
                }
            }
            return saveValues;
        }

        /// <summary>
        /// For a duplicated Key, the first index wins. This must be called again after
        /// ConfigPwrsDataReg rebuilds the registered list, or indices may point at other fields.
        /// </summary>
        public static void InitialiseDict()
        {
            _dictGetpwrSysDataKeyIndex.Clear();
            for (int i = 0; i < _listConfigedGetPwrSysDataFieldInfo.Count; i++)
                if (!_dictGetpwrSysDataKeyIndex.ContainsKey(_listConfigedGetPwrSysDataFieldInfo[i].Key))
                    _dictGetpwrSysDataKeyIndex.Add(_listConfigedGetPwrSysDataFieldInfo[i].Key, i);
            _dictPwrDataKeyIndex.Clear();
            for (int i = 0; i < _listRegedPwrsFieldInfo.Count; i++)
                if (!_dictPwrDataKeyIndex.ContainsKey(_listRegedPwrsFieldInfo[i].Key))
                    _dictPwrDataKeyIndex.Add(_listRegedPwrsFieldInfo[i].Key, i);
        }

        /// <summary>
        /// An unknown key is ignored without error.
        /// </summary>
        public static void SetGetpwrFieldVal(object key, object val)
        {
            if (_dictGetpwrSysDataKeyIndex != null)
            {
                if (_dictGetpwrSysDataKeyIndex.Keys.Contains(key))
                {
                    int index = _dictGetpwrSysDataKeyIndex[key];
                    if ((index != -1) && (index < _listConfigedGetPwrSysDataFieldInfo.Count))
                    {
                        DataFieldInfo fieldInfo = _listConfigedGetPwrSysDataFieldInfo[index];
                        if (fieldInfo != null)
                        {
                            fieldInfo.Value = val;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null both for an unknown key and for a stored null value.
        /// </summary>
        public static object GetGetpwrFieldVal(object key)
        {
            if (_dictGetpwrSysDataKeyIndex != null)
            {
                if (_dictGetpwrSysDataKeyIndex.Keys.Contains(key))
                {
                    int index = _dictGetpwrSysDataKeyIndex[key];
                    if ((index != -1) && (index < _listConfigedGetPwrSysDataFieldInfo.Count))
                    {
                        return _listConfigedGetPwrSysDataFieldInfo[index].Value;
                    }
                    else return null;
                }
                else return null;
            }
            else return null;
        }

        /// <summary>
        /// Looks up registered power fields by Key, with the same null rules as GetGetpwrFieldVal.
        /// </summary>
        public static object Get_PwrFieldVal(object key)
        {
            if (_dictPwrDataKeyIndex != null)
            {
                if (_dictPwrDataKeyIndex.Keys.Contains(key))
                {
                    int index = _dictPwrDataKeyIndex[key];
                    if ((index != -1) && (index < _listRegedPwrsFieldInfo.Count))
                    {
                        return _listRegedPwrsFieldInfo[index].Value;
                    }
                    else return null;
                }
                else return null;
            }
            else return null;
        }

        /// <summary>
        /// Replaces the command list and loads the XML file. For each element name that
        /// GetElementNodesName returns for level 1, it reads the element's attributes and its Item
        /// children and builds a CommandDataFieldListInfo, using the name as the category.
        /// </summary>
        public static void InitializeCommandDataInfoListList(string fileName)
        {
            _commandDataFieldListInfoList = new List<CommandDataFieldListInfo>();
            List<string> commandAttrNameList = new List<string>();

            XmlUtilities.XmlUtilities.LoadXmlFile(fileName);
            XmlUtilities.XmlUtilities.GetElementNodesName(1, ref commandAttrNameList);

            for (int i = 0, iLen = commandAttrNameList.Count; i < iLen; i++)
            {
                List<Dictionary<string, string>> cmdDataFieldInfoList = new List<Dictionary<string, string>>();
                Dictionary<string, string> cmdInfoDict = new Dictionary<string, string>();

                XmlUtilities.XmlUtilities.GetNodesAttrInfos(commandAttrNameList[i], ref cmdInfoDict);
                XmlUtilities.XmlUtilities.GetNodesAttrInfos(commandAttrNameList[i], "Item", ref cmdDataFieldInfoList);

                CommandDataFieldListInfo cmdDataFldInfo = new CommandDataFieldListInfo(commandAttrNameList[i], cmdInfoDict, cmdDataFieldInfoList);
                _commandDataFieldListInfoList.Add(cmdDataFldInfo);
            }
        }

    }

}
