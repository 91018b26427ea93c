/*
 * Holds one device command with its settings and turns the command's text responses into typed
 * field values, then writes chosen fields out as comma-separated rows. A caller fills the Row, Col
 * or Mess configured collections through their setters and calls InitializeCmdExeAndExtUnit with a
 * first response. That call builds working copies of the fields the response actually contains
 * and, for Col style, one regex covering a whole data line, then parses the response. Each later
 * response goes to CmdUnitDoExt, which refills the same working fields in place. For saving,
 * InitializeDataSaveElement builds a header and registers a save element, DoSave queues one row
 * per call, and CreateNewDataSaveElement switches between two elements so a fresh one can start
 * while the other's queue is still pending.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Linq;
using XmlUtilities;

namespace BatteryView.Utilities
{
    /// <summary>
    /// Parse state lives in the instance between calls: the working collections are built once
    /// during initialization and then overwritten by every extraction, so the Rgx collection
    /// properties show the results of the latest buffer parsed.
    /// </summary>
    public class CmdExeAndExtUnit
    {
        #region 字段和属性

        // 常数字段
        private const string NameOfNameAttribute        = "Name";
        /// <summary>
        /// Key strings looked up in the attribute dictionary given to the dictionary constructor;
        /// each maps one configuration attribute onto the field of matching purpose below.
        /// </summary>
        private const string NameOfCommandAttribute     = "Command";
        private const string NameOfTimeoutAttribute     = "Timeout";
        private const string NameOfTryCountAttribute    = "TryCount";
        private const string NameOfCmdDispStyletAttribute = "CmdDispStyle";
        private const string NameOfRegextAttribute      = "Regex";
        private const string NameOfScanbleAttribute     = "Scan";
        private const string NameOfSaveAttribute        = "Save";

        // 配置字段
        private string _name;
        private string _cmd;
        /// <summary>
        /// Both constructors assign these two fields, so the initializer values only show through
        /// when CheckAttriVal falls back to its default argument, which is the same 10 and 3.
        /// </summary>
        private int _timout = 10;
        private int _tryCount = 3;
        /// <summary>
        /// Counters kept for callers; this class changes them only through the TimeoutCount and
        /// ResolveFailCount setters.
        /// </summary>
        private int _timeoutCount;
        private int _resolveFailCount;
        /// <summary>
        /// Treated as a bit set: Row and Col are tested with bitwise AND and may be combined, while
        /// Mess must stand alone (see InitializeDataFieldInfoforCommand).
        /// </summary>
        private CmdDispStyle _dispStyle = CmdDispStyle.None;
        private string _rgxString = null;
        /// <summary>
        /// Compiled from the Regex attribute and exposed through Rgx; none of the parsing methods
        /// here read it.
        /// </summary>
        private Regex _recvRgx = null;
        private string _description;
        private bool _scan = false;
        private bool _save = false;
        /// <summary>
        /// Set only after InitializeCmdExeAndExtUnit returns without an exception.
        /// </summary>
        private bool _isInitialize = false;

        // 列表字段
        private DataFieldCollection _rowConfigedDataFieldInfoColletion = null;
        private DataFieldCollection _colConfigedDataFieldInfoColletion = null;
        private DataFieldCollection _messConfigedDataFieldInfoColletion = null;

        // 命令解析字段
        private DataFieldCollection _rowRgxDataFieldInfoCollection = null;
        private DataFieldCollection _colRgxDataFieldInfoCollection = null;
        private DataFieldCollection _messRgxDataFieldInfoCollection = null;
        /// <summary>
        /// Col style result: one DataFieldCollection per response line, in line order.
        /// </summary>
        private List<DataFieldCollection> _colRgxDataFieldInfoCollectionList = null;
        /// <summary>
        /// Built during Col initialization by joining every working column's RegexStr with \s+, so
        /// it matches a whole data line.
        /// </summary>
        private Regex _colDataRgx = null;

        // 数据保存字段
        private List<DataFieldInfo> _listSavedDataFieldInfo = null;
        private DataSaveUnit.DataSaveElement _dataSaveElement;
        private DataSaveUnit.DataSaveElement _dataSaveElementBackup;
        /// <summary>
        /// Points at either _dataSaveElement or _dataSaveElementBackup; DoSave always writes here.
        /// </summary>
        private DataSaveUnit.DataSaveElement _dataSaveElementUsing;
        /// <summary>
        /// Header built by InitializeDataSaveElement and reused for every element
        /// CreateNewDataSaveElement creates.
        /// </summary>
        private string _colHeader = string.Empty;

        #endregion

        #region 方法（构造函数）

        /// <summary>
        /// Direct setup: only command, regex, timeout and try count are set, so the name stays null
        /// and the display style keeps its field default.
        /// </summary>
        public CmdExeAndExtUnit(string strCmd, Regex rgx, int timeout, int timeoutTryCount)
        {
            _cmd = strCmd;
            _recvRgx = rgx;
            _timout = timeout;
            _tryCount = timeoutTryCount;
        }
        
        /// <summary>
        /// Reads each setting from the attribute dictionary through CheckAttriVal, falling back to
        /// the defaults given here, such as the name "UnConfiguredCmdUnit", a timeout of 10 and a
        /// try count of 3.
        /// </summary>
        public CmdExeAndExtUnit(Dictionary<string, string> cmdAttributeDict)
        {
            XmlUtilities.XmlUtilities.CheckAttriVal<string>(cmdAttributeDict, NameOfNameAttribute, out _name, "UnConfiguredCmdUnit", false);
            XmlUtilities.XmlUtilities.CheckAttriVal<string>(cmdAttributeDict, NameOfCommandAttribute, out _cmd, "UnConfiguredCommand", false);
            XmlUtilities.XmlUtilities.CheckAttriVal<int>(cmdAttributeDict, NameOfTimeoutAttribute, out _timout, 10, true);
            XmlUtilities.XmlUtilities.CheckAttriVal<string>(cmdAttributeDict, NameOfRegextAttribute, out _rgxString, null, true);
            // A pattern is compiled only when the attribute is non-empty; an invalid pattern makes
            // the Regex constructor throw ArgumentException and the constructor fails.
            if (!string.IsNullOrEmpty(_rgxString))
            {
                _recvRgx = new Regex(_rgxString);
            }
            XmlUtilities.XmlUtilities.CheckAttriVal<int>(cmdAttributeDict, NameOfTryCountAttribute, out _tryCount, 3, true);
            XmlUtilities.XmlUtilities.CheckAttriVal<CmdDispStyle>(cmdAttributeDict, NameOfCmdDispStyletAttribute, out _dispStyle, CmdDispStyle.None, false);
            XmlUtilities.XmlUtilities.CheckAttriVal<bool>(cmdAttributeDict, NameOfSaveAttribute, out _save, false, true);
            XmlUtilities.XmlUtilities.CheckAttriVal<bool>(cmdAttributeDict, NameOfScanbleAttribute, out _scan, false, true);
        }

        #endregion

        #region 方法（私有方法DataFieldInfo的拷贝）
        /// <summary>
        /// Discards whatever target held and refills it with Copy() of each source item in source
        /// order, so the working set never holds the source's own items.
        /// </summary>
        private void ListDataFieldCopy(DataFieldCollection targetList, DataFieldCollection sourceList)
        {
            targetList.Clear();
            foreach(DataFieldInfo df_s in sourceList)
            {
                DataFieldInfo df_t = df_s.Copy();
                targetList.Add(df_t);
            }
        }
        #endregion

        #region 方法（私有方法，解析命令）

        /// <summary>
        /// 整条命令解析，用于命令结果显示样式标志为整条的情况
        /// </summary>
        /// <param name="dataFieldCollection">配置的数据项集合</param>
        private void InitializeDataFieldInfoforMessStyleCommand(DataFieldCollection dataFieldCollection)
        {
            // The collection name is the unit name plus a suffix; with a null _name the
            // concatenation still yields just the suffix.
            _messRgxDataFieldInfoCollection = new DataFieldCollection(_name + " MessRgxDataFieldInfoCollection");
            ListDataFieldCopy(_messRgxDataFieldInfoCollection, dataFieldCollection);
        }
        /// <summary>
        /// Walks the Mess fields in configured order with one shared cursor into buffer, so each
        /// field is searched only after the text consumed by the previous single-value field.
        /// Fields without a regex are skipped, and a field whose pattern finds nothing keeps its
        /// value and validity from the previous buffer.
        /// </summary>
        private void ExtractDataFieldInfoforMessStyleCommand(string buffer)
        {
            // Cursor into buffer; starts at 0 on every call.
            int idxMatch = 0;
            for (int i = 0; i < _messRgxDataFieldInfoCollection.Count; i++)
            {
                DataFieldInfo df = _messRgxDataFieldInfoCollection[i];
                Regex rgx = df.Rgx;
                if (null != df.Rgx)
                {
                    if (false == df.IsCollection)
                    {
                        string subBuffer = buffer.Substring(idxMatch);
                        // Match(buffer, idxMatch) searches from the cursor onward while keeping
                        // Index relative to the whole buffer, which is why the next line can add
                        // Index and Length directly.
                        Match m = rgx.Match(buffer, idxMatch);                      
                        if (m.Success)
                        {
                            // Moves the cursor past this match, e.g. a match at 12 with length 4
                            // sets the cursor to 16.
                            idxMatch = m.Index + m.Length;
                            string strVal = m.Value;
                            AssignValueForField(df, strVal);
                        }
                        else
                        {
                        }                       
                    }
                    else
                    {
                        // Collects every match from the cursor to the end of the buffer.
                        MatchCollection mc = rgx.Matches(buffer, idxMatch);
                        if (mc.Count > 0)
                        {
                            // The cursor moves past the last match only when the next field is a
                            // single value; consecutive collection fields therefore all search the
                            // same region, and a collection that is the last field leaves the
                            // cursor alone.
                            if (i + 1 < _messRgxDataFieldInfoCollection.Count)
                            {
                                if (false == _messRgxDataFieldInfoCollection[i + 1].IsCollection)
                                {
                                    idxMatch = mc[mc.Count - 1].Index + mc[mc.Count - 1].Length;
                                }
                            }
                            // Numeric collections become a List<object> of doubles, each match
                            // divided by Accuracy; int fields are also stored as double.
                            if (df.Type == typeof(double) || df.Type == typeof(int))
                            {
                                List<Object> oList = new List<Object>();
                                for (int j = 0; j < mc.Count; j++)
                                {
                                    // double.Parse throws FormatException when the regex matched
                                    // text that is not a number, and the exception leaves this
                                    // method.
                                    double dataTmp = double.Parse(mc[j].Value);
                                    double accTmp = df.Accuracy;
                                    oList.Add(dataTmp / accTmp);
                                }
                                df.Value = oList;
                                df.ValueValid = true;
                            }
                            else if (df.Type == typeof(string))
                            {
                                List<Object> oList = new List<Object>();
                                for (int j = 0; j < mc.Count; j++)
                                {
                                    oList.Add(mc[j].Value);
                                }
                                df.Value = oList;
                                df.ValueValid = true;
                            }
                            else
                            {
                                // For any other type the field is marked invalid and given a fixed
                                // text value instead of the list.
                                df.ValueValid = false;
                                df.Value = "未知类型".ToString();
                            }
                        }
                        else
                        {

                        }                    
                    }
                }
            }
        }
        /// <summary>
        /// Stores one matched string into a field: numbers are parsed and divided by Accuracy, e.g.
        /// "3275" with Accuracy 1000 gives 3.275; strings are stored as matched.
        /// </summary>
        private static void AssignValueForField(DataFieldInfo df, string strVal)
        {
            // Validity is cleared first, so a field whose type is neither number nor string ends
            // up invalid with its old Value.
            df.ValueValid = false;
            if (df.Type == typeof(double) || df.Type == typeof(int))
            {
                double dataTmp          =           double.Parse(strVal);
                double accTmp           =           df.Accuracy;
                            df.Value    =           dataTmp / accTmp;
                            df.ValueValid = true;                
            }
            else if (df.Type == typeof(string))
            {
                                        df.Value    =   strVal;
                                        df.ValueValid = true;
            }
            else
            {

            }
        }
        /// <summary>
        /// Same conversion as AssignValueForField but returns the value instead of writing it into
        /// the field, leaving df untouched.
        /// </summary>
        private static object ExtractValueForField(DataFieldInfo df, string strVal)
        {
            // An unsupported type returns this plain object rather than null.
            object val = new object();
            if (df.Type == typeof(double) || df.Type == typeof(int))
            {
                double dataTmp          =           double.Parse(strVal);
                double accTmp           =           df.Accuracy;
                            val         =           dataTmp / accTmp;
            }
            else if (df.Type == typeof(string))
            {
                                        val         =   strVal;
            }
            else
            {

            }
            return val;
        }
        /// <summary>
        /// 使用正则表达式解析每条命令的行风格
        /// </summary>
        /// <param name="buffer"></param>
        private void InitializeDataFieldInfoforRowStyleCommand(string buffer)
        {
            // Builds the Row working set by keeping only configured fields whose pattern occurs in
            // the first response.
            _rowRgxDataFieldInfoCollection = new DataFieldCollection("");
            {
                // idxRegex is never advanced, so each pattern is tried against the whole buffer
                // and configured order does not limit where a field may appear.
                for (int idxRegex = 0, idxRom = 0; idxRom < _rowConfigedDataFieldInfoColletion.Count; idxRom++)
                {
                    DataFieldInfo df = _rowConfigedDataFieldInfoColletion[idxRom];
                    Regex rgx = df.Rgx;
                    if (null != df.Rgx)
                    {
                        Match m = rgx.Match(buffer, idxRegex);
                        if (m.Success)
                        {
                            string strVal = m.Value;
                            // Fields are deduplicated by Key, so a second configured field with
                            // the same Key is dropped even if its regex differs.
                            if (-1 == _rowRgxDataFieldInfoCollection.FindIndex(delegate(DataFieldInfo dfSource) { return (dfSource.Key == df.Key); }))
                            {
                                _rowRgxDataFieldInfoCollection.Add(df.Copy());
                            }
                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Fills the Row working set from a new buffer, searching field patterns in order with a
        /// cursor that moves past each match, so fields must appear in the response in the same
        /// order as in the working set.
        /// </summary>
        private void ExtractDataFieldInfoforRowStyleCommand(string buffer)
        {
            int idxRegex = 0;
            for (int idxRom = 0; idxRom < _rowRgxDataFieldInfoCollection.Count; idxRom++)
            {
                DataFieldInfo df =                  _rowRgxDataFieldInfoCollection[idxRom];
                                // Cleared before matching, so a field whose pattern fails this
                                // time is reported as invalid rather than keeping an old value.
                                df.ValueValid =     false;
                Regex rgx = df.Rgx;
                if (null != df.Rgx)
                {

                    Match m = rgx.Match(buffer, idxRegex);
                    if (m.Success)
                    {
                        // Only a successful match moves the cursor; a missed field lets the next
                        // field search from the same position.
                        idxRegex = m.Index + m.Length;
                        string strVal = m.Value;
                        // Row doubles use TryParse and are not divided by Accuracy, unlike Mess
                        // and Col; unparsable text leaves the field invalid.
                        if (typeof(double) == df.Type)
                        {
                            double dataTmp = 0;
                            if (double.TryParse(strVal, out dataTmp))
                            {
                                df.Value = dataTmp;
                                df.ValueValid = true;
                            }
                            else
                            {

                            }
                        }
                        else
                        if (typeof(string) == df.Type)
                        {
                            df.Value = strVal;
                            df.ValueValid = true;
                        }
                        else
                        {
                            // Any type other than double or string is stored as the raw matched
                            // text and marked valid.
                            df.Value = strVal;
                            df.ValueValid = true;
                        }                        
                    }
                }
            }
        }

        
        /// <summary>
        /// Picks the title line of a Col response: the first non-empty line holding the most
        /// whitespace-separated tokens equal to a configured Col field Name.
        /// </summary>
        private int FindTitleLineforColStyleCommand(string buffer)
        {
            int idxTitleLine = -1;
            // Returns -1 only when the Col bit is not set in the display style.
            if(((int)CmdDispStyle.Col & (int)_dispStyle) == (int)CmdDispStyle.Col)
            {                
                string[] arrrowBuffer = { "\r\n", "\n\r", "\n" };
                string[] arrsplit = { " " };
                // Empty lines are removed, so the returned index counts non-empty lines only;
                // callers must split the same way before using it.
                string[] arrLines = buffer.Split(arrrowBuffer, StringSplitOptions.RemoveEmptyEntries);
                int lineCount = arrLines.Length;
                int[] arrItmeCount = new int[lineCount];

                // 数组置0
                for(int i = 0; i < lineCount; i++)
                {
                    arrItmeCount.SetValue(0, i);
                }

                // 找到包含colConfigDataFieldInfo的最多行
                for(int i = 0; i < lineCount; i++)
                {
                    string[] arrbufItem = arrLines[i].Trim().Split(arrsplit, StringSplitOptions.RemoveEmptyEntries);
                    for(int j = 0; j < arrbufItem.Length; j++)
                    {
                        for(int n=_colConfigedDataFieldInfoColletion.Count, idx = 0; idx < n; idx++)
                        {
                            string strCfgTmp = _colConfigedDataFieldInfoColletion[idx].Name;
                            string strRespTmp = arrbufItem[j].Trim();
                            // Names must match token exactly, including case; the break makes each
                            // token count at most once even if several configured fields share its
                            // name.
                            if(strCfgTmp == strRespTmp)
                            {
                                arrItmeCount[i]++;
                                break;
                            }
                        }
                    }                                                          
                }
                // On a buffer with no non-empty lines the array is empty and Max throws
                // InvalidOperationException.
                int maxFindCount = arrItmeCount.Max();
                idxTitleLine = arrItmeCount.ToList().FindIndex(delegate(int m) { return (m == maxFindCount); });
            }
            else
            {
                
            }
            return idxTitleLine;
        }
        /// <summary>
        /// Builds the Col working set from the title line of the first response: one field per
        /// title column in title order, configured fields where the name is known and generic
        /// placeholders elsewhere, then compiles _colDataRgx and checks that some data line fits
        /// it, throwing with details when none does.
        /// </summary>
        private void InitializeDataFieldInfoforColStyleCommand(string buffer)
        {
            _colRgxDataFieldInfoCollection = new DataFieldCollection("");
            if ((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)_dispStyle))
            {
                string[] arrRowTmp = { "\r\n", "\n\r", "\n" };
                string[] arrSpace = { " " };
                string[] arrStrRow = buffer.Split(arrRowTmp, StringSplitOptions.RemoveEmptyEntries);
                string strTitle = string.Empty, strTitleUpper = string.Empty;

                // 找到第一个包含标题的最长的行
                int idxTitle = FindTitleLineforColStyleCommand(buffer);
                // One entry per title column: [insert position, column name], with -1 meaning no
                // placeholder is needed.
                List<object[]> listInsert = new List<object[]>();
                if (-1 != idxTitle)
                {
                    // Guards the index, since the title index came from a separate split of the
                    // same buffer.
                    if (idxTitle < arrStrRow.Length)
                    {
                        strTitle = arrStrRow[idxTitle];
                        string[] arrStrTitle = strTitle.Trim().Split(arrSpace, StringSplitOptions.RemoveEmptyEntries);
                        int col = arrStrTitle.Length;
                        string[] arrStrTitleUpper = null;
                        if (string.IsNullOrEmpty(strTitleUpper))
                        {
                            arrStrTitleUpper =     strTitleUpper.Trim().Split(arrSpace, StringSplitOptions.RemoveEmptyEntries);
                            if (arrStrTitle.Length == arrStrTitleUpper.Length)
                            {

                            }
                            else
                            if (arrStrTitle.Length > arrStrTitleUpper.Length)
                            {

                            }
                            else
                            if (arrStrTitle.Length < arrStrTitleUpper.Length)
                            {

                            }
                            else
                            {

                            }
                        }

                        bool[] flgFindInCfg = new bool[col];          // 配置列表中是否存在该项

                        for (int i = 0; i < col; i++)
                        {
                            // Starts as "no insert"; replaced below only when no configured field
                            // carries this column name.
                            listInsert.Add(new object[] { -1, null });

                            bool flgFindTmp = false, flgFind = false;
                            flgFindInCfg[i] = false;
                            string strRespTmp = arrStrTitle[i].Trim();
                            for (int n = _colConfigedDataFieldInfoColletion.Count, idxCfg = 0; idxCfg < n; idxCfg++)
                            {
                                string strCfgTmp = _colConfigedDataFieldInfoColletion[idxCfg].Name;
                                if (strCfgTmp == strRespTmp)
                                {
                                    flgFindTmp = true;
                                    flgFind = true;
                                    flgFindInCfg[i] = true;
                                    DataFieldInfo df = _colConfigedDataFieldInfoColletion[idxCfg];

                                    // 插入查找到的项到_colRgxDataFieldInfoCollection中
                                    {
                                        // A configured field without a regex is not added, yet its
                                        // column still counts as found, so it gets no placeholder
                                        // either.
                                        if (null != df.Regex)
                                        {
                                            // A name already present is not added twice; the break
                                            // only follows a successful add, so the search
                                            // otherwise continues over the rest of the configured
                                            // list.
                                            if (-1 == _colRgxDataFieldInfoCollection.FindIndex(delegate(DataFieldInfo dfSource) { return (df.Name == dfSource.Name); }))
                                            {
                                                _colRgxDataFieldInfoCollection.Add(df.Copy());
                                                break;                      // 已经查找到，后续不需要查找
                                            }
                                        }
                                    }
                                }
                            }
                            // Unknown column: record where it belongs, which is the current
                            // working count, i.e. after the configured fields found so far.
                            if (false == flgFindTmp)
                            {
                                listInsert[i][0] = _colRgxDataFieldInfoCollection.Count;
                                listInsert[i][1] = strRespTmp;
                            }
                        }

                        // 若某些列在确定基本属性时，不能找到配置的内容，则需要向 _colRgxdataFieldInfoCollection插入一些DataFieldInfo结构
                        int iteCount = 0;
                        for (int i = 0; i < listInsert.Count; i++)
                        {
                            int indexInsert = Convert.ToInt32(listInsert[i][0]);                                // 需要插入的位置
                            if (-1 != indexInsert)
                            {
                                string column = listInsert[i][1].ToString();                                                // 需要插入的列名
                                // Positions were recorded before any placeholder existed, so each
                                // earlier insertion shifts later ones by one. Example: title "X A
                                // Y B" with A and B configured gives [A,B] and entries (0,X),
                                // (1,Y); X goes to 0, then Y to 1+1=2, giving [X,A,Y,B].
                                int index = indexInsert + (iteCount++);                                         // 已经插入的个数的影响
                                // A placeholder accepts any single word-character run.
                                DataFieldInfo dataFieldInfoT = new DataFieldInfo(column, "Unknown", @"\w+");   // 插入列结构的定义
                                _colRgxDataFieldInfoCollection.Insert(index, dataFieldInfoT);
                            }
                        }

                        string strRegex = string.Empty;     // 构造处col 各列组成的regex语法
                        for (int i = 0; i < _colRgxDataFieldInfoCollection.Count; i++)
                        {
                            // Example: columns with patterns \d+ and [\d.]+ give \d+\s+[\d.]+; no
                            // separator is added after the last column.
                            strRegex +=     _colRgxDataFieldInfoCollection[i].RegexStr + 
                                            ((i != (_colRgxDataFieldInfoCollection.Count - 1)) ? @"\s+" : string.Empty);
                        }
                        _colDataRgx =       new Regex(strRegex);


                        bool flgMatch = false;          // 标志有行能匹配Regex――用于判定串口回传不正确的情况
                        // Only lines after the title are tested, and a single matching line is
                        // enough to accept the layout.
                        for (int i = idxTitle + 1; i < arrStrRow.Length; i++)
                        {
                            string strCol = arrStrRow[i].Trim();
                            if (_colDataRgx.Match(strCol).Success)
                            {
                                flgMatch = true;
                                break;
                            }
                        }
                        
                        //  当不能找到匹配的Regex时候，寻找此列信息失败
                        if (false == flgMatch)
                        {
                            // Diagnostic pass when no line fits: for every line after the title,
                            // fields are matched one after another from a cursor to find how far
                            // the line gets and which field stops it.
                            int[] arrFindCount = new int[arrStrRow.Length];                 // 行颗粒度，记录每行匹配的项数
                            DataFieldInfo[] arrFindedFly = new DataFieldInfo[arrStrRow.Length];  // 行颗粒度，记录匹配中断的第一项，为NULL则表示全部匹配
                            for (int i = 0; i < arrFindCount.Length; i++)
                            {
                                // -1 marks the title line and the lines above it, which the loop
                                // below does not visit.
                                arrFindCount.SetValue(-1, i);
                                arrFindedFly.SetValue(null, i);
                            }
                            for (int i = idxTitle + 1; i < arrStrRow.Length; i++)
                            {
                                string strRow = arrStrRow[i].Trim();
                                arrFindCount[i] = 0;
                                List<object> listFinded = new List<object>();
                                for (int j = 0; j < _colRgxDataFieldInfoCollection.Count; j++)
                                { 
                                    DataFieldInfo df =  _colRgxDataFieldInfoCollection[j];
                                    Regex rgx =         _colRgxDataFieldInfoCollection[j].Regex;
                                    if (null != rgx)
                                    {
                                        string strFinding = string.Empty;           // 剩余没有进行匹配的字符串

                                        // 如果没有匹配的字符串还有剩余，则该列未被匹配
                                        if (arrFindCount[i] < strRow.Length)
                                        {
                                            // Fields are tried only while unmatched text remains;
                                            // once the cursor reaches the end, the remaining
                                            // fields are skipped without being marked as failed.
                                            strFinding = strRow.Substring(arrFindCount[i]);

                                            listFinded.Add(j.ToString() + ":" + df.Name + ":" + strFinding);
                                            // Searches from the cursor within the trimmed line, so
                                            // a success moves the cursor to the end of this
                                            // field's match.
                                            Match m = rgx.Match(strRow, arrFindCount[i]);
                                            if (m.Success)
                                            {
                                                arrFindCount[i] = m.Index + m.Length;               // 更新该行匹配的长度
                                            }
                                            else
                                            {
                                                // Remembers the first field that failed on this line
                                                // and stops that line.
                                                arrFindedFly[i] = _colRgxDataFieldInfoCollection[j];// 匹配中断，记录中断位置
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {

                                    }
                                }
                            }

                            // The line that got furthest is taken as the one closest to the
                            // expected layout.
                            int findMax = arrFindCount.Max();
                            for (int i = 0; i < arrFindCount.Length; i++)
                            {
                                if (arrFindCount[i] == findMax)
                                {
                                    // Only a best line that still has unmatched text raises the
                                    // error; it carries the unit name, the first unmatched field
                                    // name (empty if none failed) and the unmatched rest of the
                                    // line.
                                    if (findMax < arrStrRow[i].Length)
                                    {
                                        string dataFldFirstFld = arrStrRow[i].Trim().Substring(findMax);
                                        string dataFldFirstNoMatch = string.Empty;
                                        if (null != arrFindedFly[i])
                                        {
                                            dataFldFirstNoMatch = string.IsNullOrEmpty(arrFindedFly[i].Name) ? "" : arrFindedFly[i].Name;
                                        }
                                        else
                                        {

                                        }
                                        throw new Exception("\r\nThe CmdExeAndExtUnit is:" + _name +"\r\nThe first DataFieldInfo element can not be matched is:\r\n" + dataFldFirstNoMatch + "\r\nand the buffer postion is:\r\n" + dataFldFirstFld);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {

                    }
                }
                else
                {

                }

            }
            else
            {

            }
        }
        /// <summary>
        /// Parses a Col response line by line with _colDataRgx: lines from the title down are kept,
        /// and each line gets its own copy of the working columns filled from that line's match.
        /// </summary>
        private void ExtractDataFieldInfoforColStyleCommand(string buffer)
        {
            if ((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)_dispStyle))
            {
                int idxTitle = FindTitleLineforColStyleCommand(buffer);
                if (-1 != idxTitle)
                {
                    // idxTitle counts non-empty lines, so the lines before the title are dropped.
                    buffer = string.Join("\n", buffer.Split(new string[] { "\r\n", "\n\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).Skip(idxTitle));
                    // Nothing is parsed until Col initialization has built the combined regex.
                    if (null != _colDataRgx)
                    {
                        string[] arrRowTmp = { "\r\n", "\n\r", "\n" };
                        string[] arrStrRow = buffer.Split(arrRowTmp, StringSplitOptions.RemoveEmptyEntries);
                        // The list is replaced on every call, so it holds only the lines of the
                        // latest buffer.
                        _colRgxDataFieldInfoCollectionList = new List<DataFieldCollection>(arrStrRow.Length);
                        for (int i = 0; i < arrStrRow.Length; i++)
                        {
                            Match m = _colDataRgx.Match(arrStrRow[i]);
                            DataFieldCollection rgxDataField = new DataFieldCollection("colDataRow" + i.ToString());
                            if (m.Success)
                            {
                                // Each matching line gets fresh copies of the working columns, so
                                // line results do not share field items.
                                ListDataFieldCopy(rgxDataField, _colRgxDataFieldInfoCollection);
                                string strData = m.Value;
                                int idxRegex = 0;
                                for (int j = 0; j < rgxDataField.Count; j++)
                                {
                                    DataFieldInfo df = rgxDataField[j];
                                    // Column patterns run inside the matched text with a moving
                                    // cursor, splitting the line match back into its columns in
                                    // order.
                                    Match m_sub = df.Regex.Match(strData, idxRegex);
                                    if (m_sub.Success)
                                    {
                                        idxRegex = m_sub.Index + m_sub.Length;
                                        if (df.Type == typeof(double))
                                        {
                                            double val = 0;
                                            double accuracy = df.Accuracy;
                                            // A failed TryParse leaves 0, and the field is still
                                            // marked valid below. Example: "3250" with Accuracy
                                            // 1000 stores 3.25; with Accuracy 1 the value is kept
                                            // as is.
                                            double.TryParse(m_sub.Value, out val);
                                            if (accuracy != 1)
                                            {
                                                val /= accuracy;
                                            }
                                            df.Value = val;
                                        }
                                        else
                                        {
                                            df.Value = m_sub.Value;
                                        }
                                        df.ValueValid = true;
                                    }
                                    else
                                    {
                                        // A column whose own pattern fails inside the line match
                                        // shows "-" and is marked invalid.
                                        df.Value = "-";
                                        df.ValueValid = false;
                                    }
                                }
                            }
                            else
                            {

                            }
                            // Lines that do not match are still added as empty collections, so
                            // list index i stays aligned with line i of the title-onward text.
                            _colRgxDataFieldInfoCollectionList.Add(rgxDataField);
                        }
                    }
                    else
                    {

                    }
                }
                else
                {

                }
            }
            else 
            {

            }
        }
        /// <summary>
        /// Same per-line parse as ExtractDataFieldInfoforColStyleCommand, but over every non-empty
        /// line of the buffer without looking for or cutting at the title line.
        /// </summary>
        private void PreExtractDataFieldInfoforColStyleCommand(string buffer)
        {
            if ((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)_dispStyle))
            {
                // 使用空格将新获取到的内容 分割成行
                if (null != _colDataRgx)
                {
                    string[] arrRowTmp = { "\r\n", "\n\r", "\n" };
                    string[] arrStrRow = buffer.Split(arrRowTmp, StringSplitOptions.RemoveEmptyEntries);                    
                    _colRgxDataFieldInfoCollectionList = new List<DataFieldCollection>(arrStrRow.Length);
                    for (int i = 0; i < arrStrRow.Length; i++)
                    {
                        Match m = _colDataRgx.Match(arrStrRow[i]);
                        DataFieldCollection rgxDataField = new DataFieldCollection("colDataRow" + i.ToString());
                        if (m.Success)
                        {
                            ListDataFieldCopy(rgxDataField, _colRgxDataFieldInfoCollection);
                            string strData = m.Value;
                            int idxRegex = 0;
                            for (int j = 0; j < rgxDataField.Count; j++)
                            {
                                DataFieldInfo df = rgxDataField[j];
                                Match m_sub = df.Regex.Match(strData, idxRegex);
                                if (m_sub.Success)
                                {
                                    idxRegex = m_sub.Index + m_sub.Length;
                                    if (df.Type == typeof(double))
                                    {
                                        double val = 0;
                                        double accuracy = df.Accuracy;
                                        double.TryParse(m_sub.Value, out val);
                                        if (accuracy != 1)
                                        {
                                            val /= accuracy;
                                        }
                                        df.Value = val;
                                    }
                                    else
                                    {
                                        df.Value = m_sub.Value;
                                    }
                                    df.ValueValid = true;
                                }
                                else
                                {
                                    df.Value = "-";
                                    df.ValueValid = false;
                                }
                            }
                        }
                        else
                        {

                        }
                        _colRgxDataFieldInfoCollectionList.Add(rgxDataField);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the working sets for the configured style and parses the first buffer. Mess style
        /// builds its set from the configured Mess fields and extracts right away; otherwise the
        /// Row and Col sets are built as their bits require and the full
        /// ExtractDataFieldInfoforCommand runs on the same buffer.
        /// </summary>
        private void InitializeDataFieldInfoforCommand(string buffer)
        {
            if((int)CmdDispStyle.Mess == ((int)CmdDispStyle.Mess & (int)_dispStyle))
            {
                // Rejects a display style that carries any bit of mask 6 alongside Mess, by
                // throwing with the unit name.
                if((6 & (int)_dispStyle) != 0)
                {
                    throw new Exception("CmdDispStyle.Mess can not be used with other display style in CmdExeAndExtUnit:" + _name);
                }

                InitializeDataFieldInfoforMessStyleCommand(_messConfigedDataFieldInfoColletion);
                ExtractDataFieldInfoforMessStyleCommand(buffer);
            }
            else
            {                
                // 行颗粒度美化
                if ((int)CmdDispStyle.Row == ((int)CmdDispStyle.Row & (int)_dispStyle))
                {
                    InitializeDataFieldInfoforRowStyleCommand(buffer);
                }

                // 列颗粒度美化
                if ((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)_dispStyle))
                {
                    InitializeDataFieldInfoforColStyleCommand(buffer);
                }
                // Runs after both builders, so a buffer that failed Col validation never reaches
                // extraction because the exception has already left.
                ExtractDataFieldInfoforCommand(buffer);
            }
        }


        /// <summary>
        /// Dispatch used for every later response. Mess is chosen only when the style equals Mess
        /// exactly, while Row and Col are bit tests, so a style with both bits runs both
        /// extractions on the same buffer.
        /// </summary>
        public void ExtractDataFieldInfoforCommand(string buffer)
        {
            if (CmdDispStyle.Mess == _dispStyle)
            {
                ExtractDataFieldInfoforMessStyleCommand(buffer);
            }
            else
            {
                // 行颗粒度美化
                if ((int)CmdDispStyle.Row == ((int)CmdDispStyle.Row & (int)_dispStyle))
                {
                    ExtractDataFieldInfoforRowStyleCommand(buffer);
                }

                // 列颗粒度美化
                if ((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)_dispStyle))
                {
                    ExtractDataFieldInfoforColStyleCommand(buffer);
                }
            }
        }
        /// <summary>
        /// 与ExtractDataFieldInfoforCommand是一样的
        /// </summary>
        /// <param name="buffer"></param>
        public void PreExtractDataFieldInfoforCommand(string buffer)
        {
            // Calls the same extractors in the same order as ExtractDataFieldInfoforCommand,
            // including the title-cutting Col extraction rather than
            // PreExtractDataFieldInfoforColStyleCommand.
            if(CmdDispStyle.Mess == _dispStyle)
            {
                ExtractDataFieldInfoforMessStyleCommand(buffer);
            }
            else
            {
                // 行颗粒度美化
                if((int)CmdDispStyle.Row == ((int)CmdDispStyle.Row & (int)_dispStyle))
                {
                    ExtractDataFieldInfoforRowStyleCommand(buffer);
                }

                // 列颗粒度美化
                if((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)_dispStyle))
                {
                    ExtractDataFieldInfoforColStyleCommand(buffer);
                }
            }
        }

        #endregion

        #region 方法（公有方法）

        /// <summary>
        /// Must run before CmdUnitDoExt, since extraction reads the working sets and the combined
        /// regex built here.
        /// </summary>
        public void InitializeCmdExeAndExtUnit(string buffer)
        {
            InitializeDataFieldInfoforCommand(buffer);
            // Not reached when initialization throws, so IsInitialize stays false after a failed
            // first response.
            _isInitialize = true;
        }
        /// <summary>
        /// 解析函数，由外部调用，该函数应该在该单元已经调用InitializeCmdExeAndExtUnit，并返回成功后，才能调用，否则可能出现后果
        /// </summary>
        /// <param name="buffer"></param>
        public void CmdUnitDoExt(string buffer)
        {
            // Does not check IsInitialize; before initialization the working sets are null and
            // extraction fails on them.
            ExtractDataFieldInfoforCommand(buffer);
        }
        #endregion

        #region 属性
        
        /// <summary>
        /// 该命令行是否初始化了，只有初始化了才能被调用
        /// </summary>
        public bool IsInitialize                                    { get { return _isInitialize;} }

        public string Name                                          { get { return _name; } }

        public string Command                                       { get { return _cmd; } }

        public Regex Rgx                                            { get { return _recvRgx; } }

        public int Timeout                                          { get { return _timout; } }

        /// <summary>
        /// TimeoutTryCount and ResolveTryCount both return the same _tryCount value.
        /// </summary>
        public int TimeoutTryCount                                  { get { return _tryCount; } }


        /// <summary>
        /// 指令的响应显示风格属性
        /// </summary>
        public CmdDispStyle DispStyle                               { get { return _dispStyle; } }


        /// <summary>
        /// 行显示风格下，配置的数据项，用来构造正则表达式
        /// </summary>
        public DataFieldCollection RowConfiguredDataFieldCollection
        {
            // Replacing a configured set does not rebuild the working sets; the change takes
            // effect only at the next InitializeCmdExeAndExtUnit.
            get { return _rowConfigedDataFieldInfoColletion; }
            set { _rowConfigedDataFieldInfoColletion = value; }
        }

        /// <summary>
        /// 列显示风格下，配置的数据项，用来构造正则表达式
        /// </summary>
        public DataFieldCollection ColConfiguredDataFieldCollection
        {
            get { return _colConfigedDataFieldInfoColletion; }
            set { _colConfigedDataFieldInfoColletion = value; }
        }

        /// <summary>
        /// 指令响应为一整条的指令的显示风格下，配置的数据项
        /// </summary>
        public DataFieldCollection MessConfiguredDataFieldCollection
        {
            get { return _messConfigedDataFieldInfoColletion; }
            set { _messConfigedDataFieldInfoColletion = value; }
        }

        public DataFieldCollection RowRgxDataFieldInfoCollection    { get { return _rowRgxDataFieldInfoCollection; } }

        public DataFieldCollection ColRgxDataFieldInfoCollection    { get { return _colRgxDataFieldInfoCollection; } }

        public DataFieldCollection MessRgxDataFieldInfoCollection   { get { return _messRgxDataFieldInfoCollection; } }

        /// <summary>
        /// Null until the first Col extraction; afterwards replaced, not appended to, on every Col
        /// extraction.
        /// </summary>
        public List<DataFieldCollection>    ColRgxDataFieldInfoCollectionList { get { return _colRgxDataFieldInfoCollectionList; } }

        /// <summary>
        /// 发送命令的次数
        /// </summary>
        public int      TimeoutCount
        {
            get { return _timeoutCount; }
            set { _timeoutCount = value; }
        }
        
        public int      ResolveTryCount                             { get { return _tryCount; } }

        /// <summary>
        /// 命令执行失败的次数
        /// </summary>
        public int      ResolveFailCount
        {
            get { return _resolveFailCount; }
            set { _resolveFailCount = value; }
        }

        public bool     Scan                                        { get { return _scan; } }

        public bool     Save                                        { get { return _save; } }

        #endregion

        /// <summary>
        /// 获取该命令对显示缓冲的解析结果
        /// </summary>
        /// <returns>解析结果</returns>
        public string   GetDataFieldInfoString()
        {
            // Formats the Row results as "Name:value" lines for display; any other style yields an
            // empty string.
            string strInfo = string.Empty;
            DataFieldCollection dataFieldCollection = null;
            
            // Equality, not a bit test, so a style combining Row with Col also returns an empty
            // string.
            if (CmdDispStyle.Row == DispStyle)
            {
                dataFieldCollection = _rowRgxDataFieldInfoCollection;
            }

            try
            {
                if (null != dataFieldCollection)
                {
                    for (int i = 0; i < dataFieldCollection.Count; i++)
                    {
                        DataFieldInfo df = dataFieldCollection[i];
                        // Only valid fields flagged WillShow whose value is a string or a double
                        // are listed; other value types are silently skipped.
                        if (df.ValueValid && df.WillShow)
                        {
                            if (df.Value is string || df.Value is double)
                                strInfo += df.Name + @":" + df.Value.ToString() + "\r\n";
                        }
                    }
                    // A trailing blank line is added after the listed fields, even when none
                    // qualified.
                    strInfo += "\r\n";
                }
            }
            catch
            {
                // Any exception while formatting replaces the partial text with this fixed
                // message.
                strInfo = "error when get info";
            }
            return strInfo;
        }

       

        /// <summary>
        /// Builds the CSV header from the saved fields and registers the first save element.
        /// Collection fields get one numbered column per element of their current list, so call
        /// this after a parse has filled them: ColName "Cell" with three values gives
        /// "Cell1,Cell2,Cell3,".
        /// </summary>
        public void InitializeDataSaveElement(string filName)
        {
            _colHeader = string.Empty;
            foreach (DataFieldInfo df in _listSavedDataFieldInfo)
            {
                if(true == df.IsCollection)
                {
                    // A collection whose value is not a list adds no header columns.
                    if (df.Value is IList)
                    {
                        IList dfCollection = (IList)df.Value;
                        for(int n = dfCollection.Count, i = 0; i < n; i++)
                        {
                            _colHeader += (df.ColName + (i + 1).ToString() + ",");
                        }
                    }                        
                    else
                    {

                    }
                }
                else
                {
                    // Single-value fields add their ColName once; every column ends with a comma,
                    // matching the trailing comma in each DoSave row.
                    _colHeader += df.ColName + ",";
                }
            }
            // The new element becomes both the primary and the one in use, and is handed to the
            // shared DataSaveUnit list.
            _dataSaveElement = new DataSaveUnit.DataSaveElement(filName, _colHeader);
            _dataSaveElementUsing = _dataSaveElement;
            CoreDataUnit.DataSaveUnit.AddElement(_dataSaveElement);    
        }

        /// <summary>
        /// 创建一个用于保存数据新的保存列表保护号，_dataSaveElementUsing == _dataSaveElement时才创建新
        /// </summary>
        /// <param name="filName"></param>
        public void CreateNewDataSaveElement(string filName)
        {
            // Switches DoSave to a fresh element with the same header. The element in use is
            // compared with object.Equals against the primary, then the backup, and the other slot
            // is the fallback when the current one still has queued rows.
            if (object.Equals(_dataSaveElementUsing, _dataSaveElement))
            {
                // An empty queue means nothing is pending, so the primary is flagged WillRemove
                // and replaced by a new primary in place of the old reference.
                if (true == _dataSaveElement.IsBufferQueueEmpty)
                {
                    _dataSaveElement.WillRemove = true;
                    _dataSaveElement = new DataSaveUnit.DataSaveElement(filName, _colHeader);
                    _dataSaveElementUsing = _dataSaveElement;
                    CoreDataUnit.DataSaveUnit.AddElement(_dataSaveElement);
                }
                else
                {
                    // The primary still has queued rows: it is flagged for removal, and then
                    // either the flag is reverted or a backup takes over.
                    _dataSaveElement.WillRemove = true;
                    // While the backup is still registered, nothing is created and the active
                    // element stays in use, so its rows are still saved.
                    if (CoreDataUnit.DataSaveUnit.Contains(_dataSaveElementBackup))
                    {
                        _dataSaveElement.WillRemove = false;
                    }
                    else
                    {
                        // The backup receives new rows from now on, while the flagged primary
                        // keeps its queued rows.
                        _dataSaveElementBackup = new DataSaveUnit.DataSaveElement(filName, _colHeader);
                        _dataSaveElementUsing = _dataSaveElementBackup;
                        CoreDataUnit.DataSaveUnit.AddElement(_dataSaveElementBackup);
                    }

                }
            }
            else
            if (object.Equals(_dataSaveElementUsing, _dataSaveElementBackup))
            {
                // Mirror of the primary branch with the roles swapped: an empty backup is replaced
                // directly by a new backup.
                if (true == _dataSaveElementBackup.IsBufferQueueEmpty)
                {
                    _dataSaveElementBackup.WillRemove = true;
                    _dataSaveElementBackup = new DataSaveUnit.DataSaveElement(filName, _colHeader);
                    _dataSaveElementUsing = _dataSaveElementBackup;
                    CoreDataUnit.DataSaveUnit.AddElement(_dataSaveElementBackup);
                }
                else
                {
                    _dataSaveElementBackup.WillRemove = true;
                    // If the primary is still registered, the backup's flag is reverted and it
                    // stays in use; otherwise a new primary is created and takes over.
                    if (CoreDataUnit.DataSaveUnit.Contains(_dataSaveElement))
                    {
                        _dataSaveElementBackup.WillRemove = false;
                    }
                    else
                    {
                        _dataSaveElement = new DataSaveUnit.DataSaveElement(filName, _colHeader);
                        _dataSaveElementUsing = _dataSaveElement;
                        CoreDataUnit.DataSaveUnit.AddElement(_dataSaveElement);
                    }
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Builds one CSV row from the saved fields in header order and queues it on the element
        /// currently in use.
        /// </summary>
        public void DoSave()
        {
            string strRow = string.Empty;
            foreach (DataFieldInfo df in _listSavedDataFieldInfo)
            {
                if (true == df.IsCollection)
                {
                    // List<double> values are written as numbers, any other list (such as the
                    // List<object> of a Mess field) value by value.
                    if (df.Value is List<double>)
                    {
                        List<double> dfCollection = (List<double>)df.Value;
                        foreach(double v in dfCollection)
                        {
                            // Each element is written with double.ToString() under the current
                            // culture, followed by a comma.
                            strRow += (v.ToString() + ",");
                        }
                    }
                    else if(df.Value is IList)
                    {
                        IList dfCollection = (IList)df.Value;  
                        foreach(object v in dfCollection)
                        {
                            strRow += (v + ",");
                        }
                    }
                }
                else
                {
                    // Single-value fields are written with ToString; a null Value throws
                    // NullReferenceException here and no row is queued.
                    strRow += df.Value.ToString() + ",";
                }
            }
            // Rows go to whichever element CreateNewDataSaveElement last made current, primary or
            // backup.
            _dataSaveElementUsing.EnqueueBuffer(strRow);
        }
    }
}
