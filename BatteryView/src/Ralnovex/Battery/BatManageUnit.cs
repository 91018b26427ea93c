/*
 * Parses the text replies of one battery management unit into field tables held by PwrCellInfo and
 * HistoryGetInfo, and into its own parameter and control groups. Most parsers walk a configured
 * list of fields in order, start each regex search where the last match ended, and divide numeric
 * matches by the field's Accuracy. The getpwr parser also numbers and timestamps each scan, splits
 * the cell block into one dictionary per cell and records the highest and lowest cell voltages and
 * temperatures. The history parsers keep the record total, the list of records and the details of
 * one item in HistoryGetInfo. Setting DeviceIndex keeps the control group's address in step, so
 * command text names the same device.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using BatteryView.Utilities;

namespace Ralnovex.Battery
{

    public class BatManageUnit : IBms
    {
        public const int MasterIndex = 0;
        private const int nGeneralInfoCount = 8;
        private const int nDispColumnsCount = 4;
        /// <summary>
        /// IsReceiveInvalidStr treats a reply containing any of these four substrings as invalid.
        /// </summary>
        private const string strError1 = "target power was removed or poweroff";
        private const string strError2 = "not present";
        private const string strError3 = "Target device is Busy";
        private const string strError4 = "not target device";
        private int _nDeviceIndex = 0;
        public ConnectState ConnectState = ConnectState.ConsoleDisconnected;
        public DeviceInfo _deviceInfo = new DeviceInfo();
        private BMUParamCollection _bmuParams = new BMUParamCollection();
        private BMUControlCollection _bmuControls = new BMUControlCollection();
        public bool bGroupSet;
        private BatManageSystem _bms;
        /// <summary>
        /// Raised by one at each getpwr parse and set back to 0 by ResetScanIndex, so the first
        /// scan after a reset is numbered 1.
        /// </summary>
        private int _scanIndex = 0;
        private VersionID _version;

        private bool _isOnline;


        public BMUControlCollection BmuControls
        {
            get { return this._bmuControls; }
            set { this._bmuControls = value; }
        }
        public BMUParamCollection BmuParams
        {
            get { return this._bmuParams; }
            set { this._bmuParams = value; }
        }
        public int ScanIndex
        {
            get { return _scanIndex; }
        }
        /// <summary>
        /// The control collection's Addr follows this value; a collection assigned to BmuControls
        /// afterwards keeps its own Addr until DeviceIndex is set again.
        /// </summary>
        public int DeviceIndex
        {
            get { return this._nDeviceIndex; }
            set
            {
                this._nDeviceIndex = value;
                this._bmuControls.Addr = value;
            }
        }
        public bool IsOnline
        {
            get { return _isOnline; }
            set { _isOnline = value; }
        }
        public bool IsLogin{get;set;}
        public bool IsShifted{get;set;}
        public BatManageSystem BMS
        {
            get { return this._bms; }
            set
            {
                this._bms = value;
            }
        }
        /// <summary>
        /// Static, so every instance shares one value.
        /// </summary>
        public static string DevName { get; set; }
        /// <summary>
        /// The checks use Contains, so they are case-sensitive and match anywhere in the reply.
        /// </summary>
        private bool IsReceiveInvalidStr(string strInfo)
        {
            if ((strInfo.Contains(strError1)
                || strInfo.Contains(strError2)
                || strInfo.Contains(strError3)) || strInfo.Contains(strError4))
                return true;
            else
                return false;
        }
        public void ResetScanIndex()
        {
            _scanIndex = 0;
        }
        /// <summary>
        /// Each field's Value is first reset to null, so a field whose pattern is not found stays
        /// null. A miss does not move matchStart, so the next field is searched from the same
        /// place, while a hit moves the search past the matched text; the field list must therefore
        /// follow the order of the reply.
        /// </summary>
        public void RegoutDeviceInfo(string strInfo)
        {
            int matchStart = 0;
            for (int i = 0; i < PwrCellInfo.ListDevInfoDataFieldInfo.Count; i++)
            {
                DataFieldInfo info = PwrCellInfo.ListDevInfoDataFieldInfo[i];
                info.Value = null;
                Regex re = new Regex(info.RegexStr);
                Match m = re.Match(strInfo, matchStart);
                if (m.Success)
                {
                    matchStart = m.Index + m.Length;

                    info.Value = m.Value;
                }
            }
        }
        public void InitializeListRegedPwrData(string strInfo)
        {
            PwrCellInfo.ConfigPwrsDataReg(strInfo);
        }
        public void InitializeRgxCellData(string strInfo)
        {
            PwrCellInfo.VerifyCellDataRgx(strInfo);
        }

        /// <summary>
        /// The method to parse system information like advchg current and avddischg current.
        /// </summary>
        /// <param name="strInfo"> received text to parse.</param>
        /// <returns>this unit</returns>
        public BatManageUnit RegoutSysInfoData(string strInfo)
        {
           
            //get two advsor current objects reference.
            DataFieldInfo advchgCuurFieldData = PwrCellInfo.RetrievePwrFieldData(DataType.ADVCHGCURR);
            DataFieldInfo advdischgCurrFieldData = PwrCellInfo.RetrievePwrFieldData(DataType.ADVDISCHGCURR);

            // The same two fields in the getpwr system table get the same values, when that table
            // has them.
            DataFieldInfo advchgCurrGetpwrData = PwrCellInfo.RetrieveGetPwrSysFieldData(DataType.ADVCHGCURR);
            DataFieldInfo advdischgCurrGetpwrData = PwrCellInfo.RetrieveGetPwrSysFieldData(DataType.ADVDISCHGCURR);

            // If either field is missing from the power table, nothing is parsed and both keep
            // their earlier values.
            if (advchgCuurFieldData != null && advdischgCurrFieldData != null)
            {
                Regex reAdvchgCurr = new Regex(PwrCellInfo.AdvChgRgxString);
                Regex reAdvDischgCurr = new Regex(PwrCellInfo.AdvDischgRgxString);
                Match mAdvchgCurr = reAdvchgCurr.Match(strInfo);
                Match mAdvdischgCurr = reAdvDischgCurr.Match(strInfo);
                //catch advchg current.
                if (mAdvchgCurr.Success)
                {
                    string valueAdvchgCurr = mAdvchgCurr.Value;
                    double valueTemp = 0;
                    // The number read is divided by 1000, so a reply of 2500 gives 2.5; text that
                    // does not parse shows "--".
                    if (Double.TryParse(valueAdvchgCurr, out valueTemp))
                    {
                        advchgCuurFieldData.Value = valueTemp / 1000;
                    }
                    else
                    {
                        advchgCuurFieldData.Value = "--";
                    }
                    // The getpwr copy is updated only when the pattern matched, so a missing value
                    // shows "--" here but leaves the copy at its earlier value.
                    if(advchgCurrGetpwrData!=null)
                    advchgCurrGetpwrData.Value = advchgCuurFieldData.Value;
                }
                else {
                    advchgCuurFieldData.Value = "--";
                }

                //cach advdischg current
                if (mAdvdischgCurr.Success)
                {
                    double valueParaAccuracy = advdischgCurrFieldData.Accuracy;

                    string valueAdvDischgCurr = mAdvdischgCurr.Value;
                    double valueTemp = 0;
                    if (Double.TryParse(valueAdvDischgCurr, out valueTemp))
                    {
                        advdischgCurrFieldData.Value = valueTemp / 1000;
                    }
                    else 
                    {
                        advdischgCurrFieldData.Value= "--";
                    }
                    if (advdischgCurrGetpwrData != null)
                        advdischgCurrGetpwrData.Value = advdischgCurrFieldData.Value;
                }
                else{
                    advdischgCurrFieldData.Value= "--";
                }

            }

            // Returns this unit so calls can be chained.
            return this;
        }

        public void RegoutGetpwrData(string strInfo)
        {
            // The reply must contain this marker: IndexOf gives -1 without it, and Substring then
            // throws ArgumentOutOfRangeException.
            int parameterInfoIndicator = strInfo.IndexOf("Command completed successfully");

            //inorder to parse other variables,ignored all charateristics behind the "Command completed successfully", because
            //Command complatted successfully rows adds millions of cells.
            strInfo = strInfo.Substring(0, parameterInfoIndicator);

            string strCellInfo = String.Empty;
            int matchStart = 0;
            // Each match is a run of letters, digits, hyphens and whitespace that is followed,
            // after optional spaces, by '#'; every such run is one cell token.
            Regex reCellIndex = new Regex(@"[a-zA-Z0-9-\s]{1,}(?=((\s+)?#))");
            MatchCollection cellIndexes;
            // Number of configured fields per cell, which is also the size of each cell's block of
            // tokens.
            int orgCellVolateCount = PwrCellInfo.ListConfigedCellDataFieldInfo.Count;

            //trace number of curr queried.
            //for getpwr, always use " PwrCellInfo.RetrieveGetPwrSysFieldData"!!!
            PwrCellInfo.ListDictCellScanDataFieldInfo.Clear();
            DataFieldInfo getpwrFieldDataInfoScanIndex = PwrCellInfo.RetrieveGetPwrSysFieldData(DataType.SCANINDEX);
            getpwrFieldDataInfoScanIndex.Value=++_scanIndex;
            DataFieldInfo getpwrFieldDataInfoScanTime = PwrCellInfo.RetrieveGetPwrSysFieldData(DataType.SCANTIME);
            getpwrFieldDataInfoScanTime.Value = DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff");
            matchStart = 0;
            for (int i = 0; i < PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.Count; i++)
            {
                DataFieldInfo info = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo[i];
                // Fields marked Appendix are not matched against the text and keep the values they
                // already have.
                if (!info.Appendix)
                {
                    Regex re = new Regex(info.RegexStr);
                    Match m;

                    m = re.Match(strInfo, matchStart);

                    if (m.Success)
                    {
                        matchStart = m.Index + m.Length;
                        string matchValue = m.Value;
                        if (info.Type == typeof(double) || info.Type == typeof(int))
                        {
                            // double.Parse throws FormatException when a numeric field matched
                            // non-numeric text; a match of 3300 with Accuracy 1000 gives 3.3.
                            double valueFromMatch = double.Parse(matchValue);
                            double valueAccuracy = info.Accuracy;
                            info.Value = valueFromMatch / valueAccuracy;

                        }
                        else
                        {
                            info.Value = matchValue;
                            //catch the cell information that be identified as Cell voltage.
                            if (info.DataFieldType == DataType.CELLDATA)
                            {
                                // The raw block, still holding its '#' marks, is kept for cutting
                                // into tokens below, while the displayed Value has '#' and line
                                // breaks turned into spaces. If no cell field matched, this stays
                                // empty, no tokens are found and the method returns before setting
                                // any extremes.
                                strCellInfo = matchValue;
                                //replace # with blank
                                matchValue = matchValue.Replace('#', ' ');
                                //replace \r\n with blank
                                Regex reRN = new Regex(@"[\r\n]+");
                                matchValue = reRN.Replace(matchValue, " ");
                                info.Value = matchValue;
                            }
                        }
                    }
                }
            }

            cellIndexes = reCellIndex.Matches(strCellInfo);
            int countIndex = cellIndexes.Count;
            // The tokens must fill whole cells: with 3 fields per cell, 12 tokens give 4 cells and
            // 13 throw. The cell field list must not be empty, since integer division by a zero
            // count throws DivideByZeroException.
            if (countIndex > 0 && (countIndex % orgCellVolateCount != 0))
            {
                throw new Exception("Cell number is invalid,\r\nPlease check configuration file:@\\Configs\\RegoutConfig.xml");
            }

            int cellCount = countIndex / orgCellVolateCount;
            double[] cellVolt = new double[cellCount];
            double[] cellTemper = new double[cellCount];

            for (int indexGroup = 0; indexGroup < cellCount; indexGroup++)
            {
                Dictionary<DataType, object> dictTempCellData = new Dictionary<DataType, object>();
                for (int j = 0; j < orgCellVolateCount; j++)
                {
                    DataFieldInfo cellField = PwrCellInfo.ListConfigedCellDataFieldInfo[j];
                    // The token is picked by the field's configured Index, not by its place in the
                    // list; with 3 fields per cell, the field with Index 1 in cell 2 reads token 2
                    // * 3 + 1 = 7.
                    string regValueStr = cellIndexes[indexGroup * orgCellVolateCount + cellField.Index].Value;
                    if (cellField.Type == typeof(double) || cellField.Type == typeof(int))
                    {
                        // int.TryParse sets the value to 0 when it fails, so a token that does not
                        // parse ends as 0 divided by Accuracy.
                        int valueFromMatch = int.MaxValue;//special
                        double valueAccuracy = cellField.Accuracy;
                        int.TryParse(regValueStr, out valueFromMatch);
                        cellField.Value = valueFromMatch / valueAccuracy;
                    }
                    else
                    {
                        cellField.Value = regValueStr.Trim();
                    }
                    // Add throws ArgumentException if two cell fields share a DataFieldType, and
                    // the two lookups below throw KeyNotFoundException unless both VOLT and TEMPR
                    // are configured.
                    dictTempCellData.Add(cellField.DataFieldType, cellField.Value);
                }
                cellVolt[indexGroup] = Convert.ToDouble(dictTempCellData[DataType.VOLT]);
                cellTemper[indexGroup] = Convert.ToDouble(dictTempCellData[DataType.TEMPR]);
                // The values are kept in this per-cell dictionary because cellField.Value is
                // overwritten by each following cell and ends holding only the last cell's values.
                PwrCellInfo.ListDictCellScanDataFieldInfo.Add(dictTempCellData);
            }

            //no cell rows: no highest or lowest cell to set
            if (cellCount == 0) { return; }
            // cellCount is above zero here, so Max and Min always have values to work on.
            double hVolt = cellVolt.Max();
            double lVolt = cellVolt.Min();

            PwrCellInfo.SetGetpwrFieldVal("HIGHVOLT", hVolt);
            PwrCellInfo.SetGetpwrFieldVal("LOWVOLT", lVolt);
            PwrCellInfo.SetGetpwrFieldVal("HIGHTEMPR", cellTemper.Max());
            PwrCellInfo.SetGetpwrFieldVal("LOWTEMPR", cellTemper.Min());
            string high ="";
            string low ="";
            // Cell numbers start at 0 and every cell sharing the extreme is listed: voltages 3.2,
            // 3.4, 3.2 give a low list of "0 2" and a high list of "1". Exact comparison works
            // because the extremes were taken from this same array.
            for (int i = 0; i < cellVolt.Count(); i++)
            {
                if (cellVolt[i] == hVolt) { high += " " + i; }
                if (cellVolt[i] == lVolt) { low += " " + i; }
            }
            PwrCellInfo.SetGetpwrFieldVal("LOWVOLTINDEX", low.Trim());
            PwrCellInfo.SetGetpwrFieldVal("HIGHVOLTINDEX", high.Trim());
        }

        /// <summary>
        /// Takes the first number after "Item Index :" and adds one, so a reported index of 41
        /// gives a total of 42 records; with no match the total is 0.
        /// </summary>
        public void RegoutHistoyDataNumber(string strInfo)
        {
            Regex reNum = new Regex(@"(?<=(Item Index[\s]+:[\s]+))+[0-9]{1,}");
            Match mNum = reNum.Match(strInfo);
            if (mNum.Success)
            {
                HistoryGetInfo.TotalCount = Convert.ToInt32(mNum.Value) + 1;
            }
            else
                HistoryGetInfo.TotalCount = 0;


        }
        /// <summary>
        /// An unknown or invalid command switches details mode off and sets ChangeMode. In details
        /// mode the text is not parsed, and CountGotten only grows by nOnceGetCount. Otherwise the
        /// paging and completion prompts are removed, so that they cannot join record matches, and
        /// each record becomes one array of field values.
        /// </summary>
        public void RegoutHistoryData(string strInfo)
        {

            string strBreakHints = "Press [Enter] to be continued,other key to exit";
            string strEndHints = "Command completed successfully";
            string strWrongCommand = "Unknown command";
            string strWrongCommand1 = "Invalid command";

            if (strInfo.Contains(strWrongCommand) || strInfo.Contains(strWrongCommand1))
            {
                HistoryGetInfo.DtlsMode = false;
                HistoryGetInfo.ChangeMode = true;
            }
            else if (HistoryGetInfo.DtlsMode)
            {
                HistoryGetInfo.CountGotten += HistoryGetInfo.nOnceGetCount;
            }
            else 
            {
                if (strInfo.Contains(strBreakHints))
                {
                    strInfo = strInfo.Replace(strBreakHints, "");
                }
                if (strInfo.Contains(strEndHints))
                {
                    strInfo = strInfo.Replace(strEndHints, "");
                }

                // The field list is built from the first reply only and reused for every later
                // one.
                if (HistoryGetInfo.ListRegedHisDataFieldInfo.Count <= 0)
                {
                    HistoryGetInfo.ConfigHisDataRegList(strInfo);
                }

                Regex re = new Regex(HistoryGetInfo.HisRgxString);
                MatchCollection ms = re.Matches(strInfo);
                int numMatchRecord = ms.Count;
                int numDataList = HistoryGetInfo.ListRegedHisDataFieldInfo.Count;
                if (numMatchRecord > 0)
                {
                    for (int i = 0; i < numMatchRecord; i++)
                    {
                        Object[] arrHD = new Object[numDataList];

                        int index = 0;
                        for (int j = 0; j < numDataList; j++)
                        {
                            // Each field is copied so that the shared template fields are not
                            // overwritten record by record.
                            DataFieldInfo info = HistoryGetInfo.ListRegedHisDataFieldInfo.ElementAt(j).Copy();
                            Regex reSub = new Regex(info.RegexStr);
                            // Each field is searched after the end of the last match in the
                            // record; a miss stores "" and leaves the position where it was.
                            Match mSub = reSub.Match(ms[i].Value, index);
                            if (mSub.Success)
                            {
                                index = mSub.Index + mSub.Length;
                                if (info.Type == typeof(double) || info.Type == typeof(int))
                                {
                                    double tempVol = 0;
                                    double tempAccuracy = info.Accuracy;
                                    // double.TryParse gives 0 when it fails, so an unparsable
                                    // number is stored as 0.
                                    double.TryParse(mSub.Value, out tempVol);
                                    info.Value = tempVol / tempAccuracy;
                                }
                                else
                                {
                                    info.Value = mSub.Value;
                                }
                            }
                            else info.Value = "";
                            arrHD[j] = info.Value;
                        }
                        HistoryGetInfo.ListArrHistoryData.Add(arrHD);
                    }
                    // Counts only the records actually matched in this reply.
                    HistoryGetInfo.CountGotten += numMatchRecord;
                }
            }

        }

        /// <summary>
        /// The history item table is cleared first. Entry 0 is not parsed from the text; it takes
        /// the total set earlier by RegoutHistoyDataNumber, and the others are matched in order
        /// after it.
        /// </summary>
        public void RegoutHistoryDataItem(string strInfo)
        {
            HistoryGetInfo.ClearHisDataItem();

            HistoryGetInfo.ListHisDataItemInfo[0].Value = HistoryGetInfo.TotalCount;
            //Get item information.
            int countInfoToGet = HistoryGetInfo.ListHisDataItemInfo.Count;
            int indexMove = 0;

            for (int i = 1; i < countInfoToGet; i++)
            {
                DataFieldInfo tempInfo = HistoryGetInfo.ListHisDataItemInfo[i];
                Regex re = new Regex(tempInfo.RegexStr);
                Match m = re.Match(strInfo, indexMove);
                // The position is taken before Success is checked; a failed Match has Index and
                // Length 0, so after a miss the next field is searched from the start of the text.
                indexMove = m.Index + m.Length;

                if (m.Success)
                {

                    // Only int-typed fields are scaled, to three decimals: 3312 with Accuracy 1000
                    // gives 3.312; other types keep the matched text.
                    if (tempInfo.Type == typeof(int))
                    {
                        double volNum = double.MaxValue;
                        double tempAccuracy = tempInfo.Accuracy;
                        double.TryParse(m.Value, out volNum);
                        tempInfo.Value = Math.Round(volNum / tempAccuracy,3);
                    }
                    else
                    {
                        tempInfo.Value = m.Value;
                    }
                }  
            }

            //Get every cell information.
            HistoryGetInfo.ListHisDataCellsInfo.Clear();
            Regex reRecordCells = new Regex(HistoryGetInfo.StrgHisDataItemCellRegex);
            MatchCollection msRecordCells = reRecordCells.Matches(strInfo);
            int countDataItemCellToGet = HistoryGetInfo.ListHisDataItemCellInfo.Count;
            int countRecordCellsInfo = msRecordCells.Count;

            if (countRecordCellsInfo > 0)
            {
                for (int i = 0; i < countRecordCellsInfo; i++)
                {
                    
                    Object[] arrHistoryDetailRecord = new Object[countDataItemCellToGet];

                    // The search restarts at the start of each record; a field that is not found
                    // stores "fail to get" and sends the next field's search back to the start of
                    // the record.
                    int cellMatchStart = 0;
                    for (int j = 0; j < countDataItemCellToGet; j++)
                    {
                        DataFieldInfo tempInfo = HistoryGetInfo.ListHisDataItemCellInfo[j];
                        Regex re = new Regex(tempInfo.RegexStr);
                        Match m = re.Match(msRecordCells[i].Value, cellMatchStart);
                        cellMatchStart = m.Index + m.Length;
                        Object cellValue = null;
                        if (m.Success)
                        {
                            if (tempInfo.Type == typeof(int))
                            {
                                double volNum = double.MaxValue;
                                double tempAccur = tempInfo.Accuracy;
                                double.TryParse(m.Value, out volNum);
                                cellValue = Math.Round(volNum / tempAccur,3);
                            }
                            else
                            {
                                cellValue = m.Value;
                            }
                        }
                        else 
                        {
                            cellValue = "fail to get";
                        }
                        // The shared field ends holding the last record's value, while each
                        // record's own values stay in its array.
                        tempInfo.Value = cellValue;
                        arrHistoryDetailRecord[j] = cellValue;
                    }
                    HistoryGetInfo.ListHisDataCellsInfo.Add(arrHistoryDetailRecord);
                }
            }
        }
        /// <summary>
        /// category picks one parameter group, and each item in it reads its own value from the
        /// text; an index outside the groups throws ArgumentOutOfRangeException.
        /// </summary>
        public BatManageUnit RegoutParamters(string strInfo, int category)
        {
            BMUParamItemCollection paramCollection = this._bmuParams[category];
            for (int i = 0; i < paramCollection.Count; i++)
                paramCollection[i].RegoutParamValue(strInfo);
            return this;
        }
        /// <summary>
        /// Reads a limit of the form max(a,b) or min(a,b), or a plain word. A numeric operand is
        /// used as it is; an operand that is not a number becomes paramitem.OriginalItemValue,
        /// negated if it starts with '-'. For "min(5,-abc)" with OriginalItemValue 4, the operands
        /// are 5 and -4 and the result is -4. A missing second operand stays double.MaxValue, so
        /// max gives MaxValue and min gives the first operand. A plain limit returns
        /// OriginalItemValue, and a limit with no word characters returns double.MaxValue.
        /// </summary>
        private double GetParamThreshold(string strlimit, BMUParamterItem paramitem)
        {
            Regex reMax = new Regex(@"(?<=(((max)|(min))(\s+)?\())[0-9-a-zA-Z\s]+(?=,)");
            Regex reMin = new Regex(@"(?<=,)[0-9-a-zA-Z\s]+(?=\))");
            Regex reSimple = new Regex(@"\w+");
            bool beNegtive = false;
            ParamType paramType = ParamType.None;

            Match resultMax = reMax.Match(strlimit);
            Match resultMin = reMin.Match(strlimit);
            Match resultSimple = reSimple.Match(strlimit);

            double threshold = double.MaxValue;
            double firstThreshold = double.MaxValue;
            double secondThreshold = double.MaxValue;
            if (resultMax.Success)
            {
                string strvalue = resultMax.Value;
                if (!double.TryParse(strvalue, out firstThreshold))
                {
                    beNegtive = strvalue.StartsWith("-");
                    if (beNegtive) strvalue = strvalue.Remove(0, 1);
                    Enum.TryParse<ParamType>(strvalue, true, out paramType);
                    firstThreshold = paramitem.OriginalItemValue;
                    if (beNegtive) firstThreshold = -firstThreshold;
                }
                if (resultMin.Success)
                {
                    string strvalue2 = resultMin.Value;
                    if (!double.TryParse(strvalue2, out secondThreshold))
                    {
                        beNegtive = strvalue2.StartsWith("-");
                        if (beNegtive) strvalue2 = strvalue2.Remove(0, 1);
                        Enum.TryParse<ParamType>(strvalue2, true, out paramType);
                        secondThreshold = paramitem.OriginalItemValue;
                        if (beNegtive) secondThreshold = -secondThreshold;
                    }
                }
                // "max" is tested first, anywhere in the string, so it wins when both words
                // appear.
                if (strlimit.Contains("max"))
                {
                    return Math.Max(firstThreshold, secondThreshold);
                }
                else if (strlimit.Contains("min"))
                {
                    return Math.Min(firstThreshold, secondThreshold);
                }
                else
                    return double.MaxValue;
            }
            else if (resultSimple.Success)
            {
                string str = resultSimple.Value;
                beNegtive = str.StartsWith("-");
                if (beNegtive) str = str.Remove(0, 1);
                Enum.TryParse<ParamType>(str, true, out paramType);

                threshold = paramitem.OriginalItemValue;
                if (beNegtive) threshold = -threshold;
                return threshold;
            }
            else
                return double.MaxValue;

        }
        /// <summary>
        /// Works like RegoutParamters, but each control item in the chosen group reads its value
        /// from the text.
        /// </summary>
        public BatManageUnit RegoutControls(string strInfo, int category)
        {
            BMUContorlItemCollection controlCollection = this._bmuControls[category];
            for (int i = 0; i < controlCollection.Count; i++)
                controlCollection[i].GetParamValue(strInfo);
            return this;
        }
        public void DoNothing()
        { }
    }
}
