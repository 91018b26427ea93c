using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using NPOI.HSSF.UserModel;
using NPOI.HPSF;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Ralnovex.Battery;

namespace BatteryView.Utilities
{
    /// <summary>
    /// Pairs an HVPwrDataType value with the column name under which it is shown; the constructor
    /// sets both fields at once.
    /// </summary>
    public struct HVPwrDataShowInfoStruct
    {
        public HVPwrDataType hvPwrDataType; public string colName;
        public HVPwrDataShowInfoStruct(HVPwrDataType datatype, string colname)
        {
            hvPwrDataType = datatype; colName = colname;
        }
    };

    /// <summary>
    /// All members are static, so there is one shared set of layouts per process, and each Config
    /// call replaces or rebuilds what the previous call of the same kind left.
    /// </summary>
    public static class PwrUnitCellInfo
    {
        
#region CMU3 Info;

        // CMU3 configuration file root path;
        public const string str_CMU3_Config_xml = @"\Configs\RegoutConfig_CMU3.xml";
        // CMU2 configuration file root path;
        public const string str_CMU2_Config_xml = @"\Configs\RegoutConfig_CMU2.xml";
        /// <summary>
        /// Like the CMU2 and CMU3 paths, this begins with a backslash, so it is a relative tail
        /// that only becomes a full path once joined after a directory.
        /// </summary>
        public const string str_BMU_Config_xml = @"\Configs\RegoutConfig_BMU.xml";
        // end flag of reading cmu3 sys result;
        private const string _strHVRegEndFlag = "Command completed successfully";
        /// <summary>
        /// Text that marks the end of a command reply; it is only exposed here and not used by the
        /// parsing methods in this class.
        /// </summary>
        public static string HVRegEndFlag { get { return _strHVRegEndFlag; } }
        // 解析的列表 Syss 解析指定Key的数据时使用；
        private static List<DataFieldInfo> _listCMU3RegedSyssSumDataFieldInfo = new List<DataFieldInfo>();
        /// <summary>
        /// List searched for CMU_3 by InitializeDictIndexofKey, RetrievePwrFieldData,
        /// RetrieveGetPwrSysFieldData and RetrieveSavedDataInfo; no method in this class adds to
        /// it.
        /// </summary>
        public static List<DataFieldInfo> ListCMU3SyssSumDataFieldInfo { get { return _listCMU3RegedSyssSumDataFieldInfo; } }
        // 配置文件中SysSpec 部分的正则表达式，根据需要依据xml文档中内容进行创建；
        private static string _strCMU3SysRgx;
        /// <summary>
        /// Null until ConfigHVCMU3SyssDataReg has run, then the joined Syss column patterns.
        /// </summary>
        public static string CMU3SyssRgxString{ get{ return _strCMU3SysRgx; } }
        /// <summary>
        /// Command text and header marker read from the Syss element by ConfigSyssInfo. The marker
        /// must be set before ConfigHVCMU3SyssDataReg runs, because that method passes it to
        /// Contains, which throws on null.
        /// </summary>
        private static string _syssCmd;
        public static string SyssCommand { get { return _syssCmd; } }
        private static string _syssStartFlg;
        public static string SyssStartFlg { get { return _syssStartFlg; } }
        /// <summary>
        /// Configured Syss columns, matched by Name against the reply header; each match adds the
        /// result of Copy() to the registered list.
        /// </summary>
        private static List<DataFieldInfo> _listConfigedSyssDataFieldInfo = new List<DataFieldInfo>();
        public static List<DataFieldInfo> ListCMU3SyssDataFieldInfo { get { return _listConfigedSyssDataFieldInfo; } }
        // 通过配置文件解析的此栏内容初始化此字段，用于显示解析数据；
        private static List<DataFieldInfo> _listRegedSyssDataFieldInfo = new List<DataFieldInfo>();
        /// <summary>
        /// Rebuilt by ConfigHVCMU3SyssDataReg in the order the columns appear in the reply header.
        /// </summary>
        public static List<DataFieldInfo> ListCMU3RegedSyssDataFieldInfo { get { return _listRegedSyssDataFieldInfo; } }
        // Syss circuit Pack 部分结构的存储，用于显示toolstripwmlementdisplay 及 flowLayout的配置；a pair of strs contains ABtext and NameStr 
#endregion
        private static List<object[]> _listArrPackDataFieldInfo = new List<object[]>();
        public static List<object[]> ListArrCMU3PackDataFieldInfo { get { return _listArrPackDataFieldInfo; } }

#region Cmu2 Info;
        // 配置文件解析的内容，依据PwrDataInfo栏的配置创建的列表；
        private static List<DataFieldInfo> _listConfigedPwrDataFieldInfo = new List<DataFieldInfo>();
        /// <summary>
        /// Configured pwr columns. The same Name may appear in several entries with different
        /// DataFieldType values, so repeated header columns can be mapped to different types.
        /// </summary>
        public static List<DataFieldInfo> ListPwrDataFieldInfo { get { return _listConfigedPwrDataFieldInfo; } }
        // 通过配置文件并解析的下发pwr命令内容中的数据栏，得到的列表，下载数据时使用；
        private static List<DataFieldInfo> _listRegedPwrFieldInfo = new List<DataFieldInfo>();
        /// <summary>
        /// Holds reply columns in header order, followed by the index, advise charge and advise
        /// discharge fields appended by ConfigHVPwrDataReg. GetPwrDataHeaderTitles, GetPwrData and
        /// the CMU_2/BMU lookups read it.
        /// </summary>
        public static List<DataFieldInfo> ListRegedPwrDataFieldInfo { get { return _listRegedPwrFieldInfo; } }
        // 配置文件中的数据创建的正则表达式；
        private static string _strHVpwrRgx;
        public static string PwrRgxString { get { return _strHVpwrRgx; } }
        // 解析终止结束的编号；
        static int _regEndIndex;
        /// <summary>
        /// Highest position in the registered pwr list that ConfigPwrRegex includes in the pattern.
        /// </summary>
        public static int RegEndIndex { get { return _regEndIndex; } }
#endregion
// pwr 的起始字符串暂时未设置到xml文件中，暂时保留，为提高本段落代码的重用程度，还用，单元cell不用设置起始字符串；
        //the HV Syss location start flag; 
        private const string _strHVPwrRegStartFlag = "Volt   Curr";
        /// <summary>
        /// Substring, including its exact three spaces, that identifies the header line of a pwr
        /// reply.
        /// </summary>
        public static string HVPwrRegStartFlag { get { return _strHVPwrRegStartFlag; } }


#region 使用exprie 指令所需；
        // 配置文件中关于advise charge, advise discharge 的相应正则表达式,匹配后对匹配的命令进行备份，供后续检查；
        private static string _advChgRgxString;
        /// <summary>
        /// Both advise patterns stay null until ConfigAdvCurrRgxString reads them.
        /// </summary>
        public static string AdvChgRgxString { get { return _advChgRgxString; } }
        private static string _advDischgRgxString;
        public static string AdvDischgRgxString { get { return _advDischgRgxString; } }
#endregion 

        //地址unit 情况；
        //the unit status return result start flag;
        private const string _strHVUnitRegStartFlag = "Index  Volt";
        /// <summary>
        /// Substring, including its two spaces, that identifies the header line of a unit reply.
        /// </summary>
        public static string HVUnitRegStartFlag { get { return _strHVUnitRegStartFlag; } }


        // configure File 的解析产生的列表；
        private static List<DataFieldInfo> _listConfigUnitDataFieldInfo = new List<DataFieldInfo>();
        /// <summary>
        /// Configured unit columns, matched by Name in ConfigHVUnitDataReg.
        /// </summary>
        public static List<DataFieldInfo> ListUnitDataFieldInfo { get { return _listConfigUnitDataFieldInfo; } }
        // 通过配置文件并解析的下发unit命令内容中的数据栏，得到的列表；
        private static List<DataFieldInfo> _listRegedUnitFieldInfo = new List<DataFieldInfo>();
        public static List<DataFieldInfo> ListRegedUnitDataFieldInfo { get { return _listRegedUnitFieldInfo; } }
        // 配置文件中的数据创建的正则表达式；
        private static string _strHVUnitRgx;
        /// <summary>
        /// Set by ConfigUnitRegex from the registered unit columns.
        /// </summary>
        public static string UnitRgxString { get { return _strHVUnitRgx; } }
        private static List<object[]> _listArrUnitScanDataFieldInfo = new List<object[]>();
        public static List<object[]> ListArrUnitScanDataFieldInfo { get { return _listArrUnitScanDataFieldInfo; } }

        // Cell Parse info;
        // Get Pwr header info 获得pwr 命令相应数据 ，虽然其实际内容暂时已经不在xml中创建，但因为其下载的内容需要，还保留；
        private static List<DataFieldInfo> _listConfigedGetPwrSysDataFieldInfo = new List<DataFieldInfo>();
        /// <summary>
        /// Only VerifyCellDataRgx adds to this list, with four fixed fields, and it is never
        /// cleared here. It is read as the system part of CMU_2/BMU save rows and by
        /// RetrieveGetPwrSysFieldData.
        /// </summary>
        public static List<DataFieldInfo> ListConfigedGetPwrSysDataFieldInfo { get { return _listConfigedGetPwrSysDataFieldInfo; } }
        // Get Cell header info,从xml文档中读取的部分，产生的列表;
        private static List<DataFieldInfo> _listConfigedCellDataFieldInfo = new List<DataFieldInfo>();
		/// <summary>
		/// Configured per-cell columns. VerifyCellDataRgx builds its test pattern from them, and
		/// RetrieveSavedDataInfo uses their ColName by position as the parts of a cell header.
		/// </summary>
		public static List<DataFieldInfo> ListConfigedCellDataFieldInfo { get { return _listConfigedCellDataFieldInfo; } }
        // Test 一个unit的cell检索结果，调试用；
        private static List<Dictionary<DataType, object>> _listDictCellScanDataFieldInfo = new List<Dictionary<DataType, object>>();
        /// <summary>
        /// Its Count sets how many cell columns the CMU_2/BMU save methods add, and each dictionary
        /// becomes one slash-joined cell text.
        /// </summary>
        public static List<Dictionary<DataType, object>> ListDictCellScanDataFieldInfo { get { return _listDictCellScanDataFieldInfo; } }
        // Scan Cell SCan,每个单体要读取的数对应的配置文件中的索引区间；从xml文件中读取的部分
        static int _cellRegStart;
        /// <summary>
        /// Defaults to 0 from the static constructor and is changed by ConfigCellElementIndex or
        /// the setters.
        /// </summary>
        public static int CellRegStart { get { return _cellRegStart; } set { _cellRegStart = value; } }
        static int _cellRegEnd;
        public static int CellRegEnd { get { return _cellRegEnd; } set { _cellRegEnd = value; } }

        // 解析配置文件，是否起作用，配置文件地址需要从外部传入，参考以下方法；
        public static void ConfigSyssInfo(XmlReader reader, string filename)
        {
            // Both attributes are required. Command is stored before Start is checked, so a
            // missing Start throws with the new command already kept.
            if (reader.MoveToAttribute("Command"))
            {
                _syssCmd = reader.Value;
            }
            else
            {
                throw new Exception("config file contains no 'syss Command'please configurate 'Syss/Command part' in file:@" + filename);
            }
            if (reader.MoveToAttribute("Start"))
            {
                _syssStartFlg = reader.Value;
            }
            else
            {
                throw new Exception("config file contains no 'syss Command'please configurate 'Syss/Start part' in file:@" + filename);
            }
        }

        // 用于检测怠速功能中电池状态，2013
        public static void ConfigAdvCurrRgxString(XmlReader reader)
        {

            // Both patterns are required. AdvChgRgxString is stored before AdvDischgRgxString is
            // checked, so a missing second attribute throws with the first already updated.
            if (reader.MoveToAttribute("AdvChgRgxString"))
            {
                _advChgRgxString = reader.Value;
            }
            else
            {
                throw new Exception("config file contains no 'AdvChgRgxString 'please configurate 'AdvCurrConfig part' in file:@" + @"\Configs\RegoutConfig.xml");
            }
            if (reader.MoveToAttribute("AdvDischgRgxString"))
            {
                _advDischgRgxString = reader.Value;
            }
            else
            {
                throw new Exception("config file contains no 'AdvDischgRgxString 'please configurate 'AdvCurrConfig part'in file:@" + @"\Configs\RegoutConfig.xml");
            }
        }
        public static void ConfigHVCMU3SyssDataReg(string buffer)
        {
            int count = _listConfigedSyssDataFieldInfo.Count;
            string firstlinestr = string.Empty;
            bool done = false;
            // 去除命令提示符后的分号内容和开始命令内容；
            string[] separator = { "\r\n", "\n\r", "\n" };
            string[] separator2 = { " " };
            // Blank lines are dropped, so only lines with text are searched for the header.
            string[] totalstrs = buffer.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            // The list is cleared before parsing, so if a later column throws, it holds only the
            // columns matched before that column.
            _listRegedSyssDataFieldInfo.Clear();
            // 进行分割，获得第一行数据；
            for (int i = 0; i < totalstrs.Length; i++)
            {
                // Only the first line containing the start marker is used as the header.
                if (totalstrs[i].Contains(_syssStartFlg))
                {
                    done = true;
                    firstlinestr = totalstrs[i];
                    break;
                }
            }
            // Unlike the pwr and unit variants, this parse rejects a reply without the header
            // marker.
            if (!done)
            {
                throw new Exception("Command response:\r\n" + buffer + "\r\ndoes not contains the start string flag:\r\n" + _syssStartFlg + "\r\nPlease check corresponding xml configurate file ");
            }
            // Splitting on single spaces with empty entries removed treats any run of spaces as
            // one gap; for example "Volt   Curr" gives the two tokens Volt and Curr, so column
            // names cannot contain spaces.
            string[] strs = firstlinestr.Trim().Split(separator2,StringSplitOptions.RemoveEmptyEntries); 
            for (int z = 0; z < strs.Length; z++)
            {
                // 分割成第一行字符串，遍历判断每个字符串是否为已定义DataFieldInfo；
                //Is the str defined in config xml;
                bool isContainedInConfig = false;
                // The first configured entry whose Name equals the token wins, and a token that
                // matches no entry aborts the whole parse.
                for (int j = 0; j < count; j++)
                {
                    string colname = _listConfigedSyssDataFieldInfo[j].Name;
                    if (strs[z].Trim() == colname)
                    {
                        isContainedInConfig = true;
                        _listRegedSyssDataFieldInfo.Add(_listConfigedSyssDataFieldInfo[j].Copy());
                        break;
                    }
                }
                if (!isContainedInConfig)
                {
                    // 发现不存在于配置文件中的字符串，则抛出异常；
                    throw new Exception("the column of  '" + strs[z] + " ' of syss commandline is not contained in config file,\r\nplease configurate file:@\\Configs\\RegoutConfig.xml");
                }
            }
            // Patterns are joined in header order with \s+ between them, so A, B and C give
            // "A\s+B\s+C". An entry with a null pattern adds nothing, and an empty pattern adds
            // only its separator.
            _strCMU3SysRgx = string.Empty;
                for (int i = 0; i < _listRegedSyssDataFieldInfo.Count; i++)
                {
                    if (_listRegedSyssDataFieldInfo.ElementAt(i).RegexStr != null)
                        _strCMU3SysRgx += _listRegedSyssDataFieldInfo.ElementAt(i).RegexStr + (i == (_listRegedSyssDataFieldInfo.Count - 1) ? "" : "\\s+");
                }           
        }

        // 用于对配置文件中cmu2配置信息，基于字段及其所依赖条目进行解析，并创建正则表达式；
        public static void ConfigHVPwrDataReg(string buffer)
        {
            int count = _listConfigedPwrDataFieldInfo.Count;
            string firstlinestr = string.Empty;
            // 去除命令提示符后的分号内容和开始命令内容；
            string[] separator = { "\r\n","\n\r","\n" };
            string[] separator2 = { " " };
            string[] totalstrs = buffer.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            _listRegedPwrFieldInfo.Clear();
            // 进行分割，获得第一行数据；
            for (int i = 0; i < totalstrs.Length; i++)
            {
                if (totalstrs[i].Contains(_strHVPwrRegStartFlag))
                {
                    firstlinestr = totalstrs[i];
                    break;
                }
            }
            // If no line contains the pwr start marker, firstlinestr stays empty, no tokens are
            // produced, and only the three fixed fields appended below end up registered.
            string[] strs = firstlinestr.Trim().Split(separator2,StringSplitOptions.RemoveEmptyEntries);
            for (int z = 0; z < strs.Length; z++)
            {
                // 分割成第一行字符串，遍历判断每个字符串是否为已定义DataFieldInfo；
                //Is the str defined in config xml;
                bool isContainedInConfig = false;
                for (int j = 0; j < count; j++)
                {
                    string colname = _listConfigedPwrDataFieldInfo[j].Name;
                    if (strs[z].Trim() == colname)
                    {
                        isContainedInConfig = true;
                        // 此处需要考虑如果是TENPERATURE,2 时会报错，事实上是由于cmu2 返回的数据中包含重复内容tempreature 均值和cell 温度，故需要进行特殊处理
                        // 数据类型通过与index 指向参数进行比较，不再从cmu2 的返回结果中进行比较，这样才能匹配CMU3的结果；
                        DataFieldInfo df = _listConfigedPwrDataFieldInfo[j];
                        // A token may match several configured entries with the same Name. The
                        // first entry whose type is EMPTY or not yet registered is added;
                        // otherwise the search goes on. With two temperature columns and two
                        // same-named entries of different types, the first column takes the first
                        // type, and the second column finds that type taken and falls through to
                        // the second entry. If every same-named type is already used,
                        // isContainedInConfig is still true, so the column is skipped without an
                        // error.
                        if (df.DataFieldType == DataType.EMPTY 
                            || -1 == _listRegedPwrFieldInfo.FindIndex(dtFieldInfo => dtFieldInfo.DataFieldType == df.DataFieldType))
                        {
                            _listRegedPwrFieldInfo.Add(df.Copy());
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                if (!isContainedInConfig)
                {
                    // 发现不存在于配置文件中的字符串，则抛出异常；
                    throw new Exception("the column of  '" + strs[z] + " ' of pwr commandline is not contained in config file,\r\nplease configurate file:@\\Configs\\RegoutConfig.xml");
                }
            }
            // 确定Pwr 指令中的数据栏，反序最后有数据的index;以此结束Cell 数据扫描；
            int rgxFieldCount = 0;
                // This counts columns with a non-empty pattern, and the count then serves as a
                // position bound: ConfigPwrRegex covers positions 0 to count−1. Five pattern
                // columns give _regEndIndex 4, and none gives 0.
                for (int i = 0; i < _listRegedPwrFieldInfo.Count; i++)
                {
                    if (!string.IsNullOrEmpty(_listRegedPwrFieldInfo[i].RegexStr))
                    {
                        rgxFieldCount++;
                        continue;
                    }
                }   
            // 结束时间，与扫描出的数据编号关系；
            _regEndIndex = rgxFieldCount > 0 ? rgxFieldCount - 1 :  0;  
            // 配置Index 项；
            _listRegedPwrFieldInfo.Add(new DataFieldInfo (DataType.INDEX,"index",false));
            // 2013配置充电电流状态;
            _listRegedPwrFieldInfo.Add(new DataFieldInfo(DataType.ADVCHGCURR, "advise charge current", true));
            _listRegedPwrFieldInfo.Add(new DataFieldInfo(DataType.ADVDISCCURR, "advise discharge current", true));
 
            // This must run after the list and _regEndIndex are final, since it reads the list by
            // position.
            ConfigPwrRegex();
        }
        // 用于对CMU2 配置文件的内容进行解析及正则表达式；
        public static void ConfigHVUnitDataReg(string buffer)
        {
             // Same header matching as the Syss parse, but a missing start marker is not checked:
             // the header text is then empty, the registered list stays empty, and the pattern
             // becomes an empty string.
             int count = _listConfigUnitDataFieldInfo.Count;
            string firstlinestr = string.Empty;
            // 去除命令提示符后的分号内容和开始命令内容；
            string[] separator = { "\r\n","\n\r","\n" };
            string[] separator2 = { " " };
            string[] totalstrs = buffer.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            _listRegedUnitFieldInfo.Clear();
            // 进行分割，获得第一行数据；
            for (int i = 0; i < totalstrs.Length; i++)
            {
                if (totalstrs[i].Contains(_strHVUnitRegStartFlag))
                {
                    firstlinestr = totalstrs[i];
                    break;
                }
            }
            string[] strs = firstlinestr.Trim().Split(separator2, StringSplitOptions.RemoveEmptyEntries);
            for (int z = 0; z < strs.Length; z++)
            {
                // 分割成第一行字符串，遍历判断每个字符串是否为已定义DataFieldInfo；
                //Is the str defined in config xml;
                bool isContainedInConfig = false;
                for (int j = 0; j < count; j++)
                {
                    string colname = _listConfigUnitDataFieldInfo[j].Name;
                    if (strs[z].Trim() == colname)
                    {
                        isContainedInConfig = true;
                        // Unlike the pwr parse, a repeated column name always maps to the first
                        // configured entry with that name.
                        _listRegedUnitFieldInfo.Add(_listConfigUnitDataFieldInfo[j].Copy());
                        break;
                    }
                }
                if (!isContainedInConfig)
                {
                    // 发现不存在于配置文件中的字符串，则抛出异常；
                    throw new Exception("the column of  '" + strs[z] + " ' of unit commandline is not contained in config file,\r\nplease configurate file:@\\Configs\\RegoutConfig.xml");
                }
            }
            ConfigUnitRegex();
        }
        
        // 检查scan cell 时对扫描数据构建的正则表达式是否有效；
        public static void VerifyCellDataRgx(string buffer)
        {
            // 据unit数据创建的正则表达式是否会捕获到数据，依据此对构建cell 扫描时的结果进行确认；
            string regString = string.Empty;
            // 从读取到的DataFieldInfo 栏目中创建正则表达式，以备处理；
            int count = _listConfigedCellDataFieldInfo.Count;
            // The test pattern is built from every configured cell entry in the same way as the
            // Syss pattern.
            for (int i = 0; i < count; i++)
            {
                if (_listConfigedCellDataFieldInfo[i].RegexStr != null)
                    regString += _listConfigedCellDataFieldInfo[i].RegexStr + (i == (count - 1) ? "" : "\\s+");
            }
            // If every pattern is null, the string is empty, which matches at every position, so
            // the check below passes.
            Regex regex = new Regex(regString);

            // 判断实际捕获情况，如果正则表达式没有起作用，则抛出异常；
            MatchCollection matches = regex.Matches(buffer);
            // The check only requires that a match exists; it does not check how many cells
            // matched.
            if (matches.Count == 0)
            {
                throw new Exception("Cell configuration is not invalid,\r\nplease configurate file:@\\Configs\\RegoutConfig.xml");
            }

            // 构建getpwr中的头信息，提前配置好，后续扫描Unit中的内容时，也可使用，无需比重复配置这些头信息；
           _listConfigedGetPwrSysDataFieldInfo.Add(new DataFieldInfo (DataType.SCANINDEX,"scan index",false));
           // Together with the scan index above and the two advise fields below, four entries are
           // appended each time this method succeeds. The list is not cleared, so repeated calls
           // keep widening the CMU_2/BMU save rows.
           _listConfigedGetPwrSysDataFieldInfo.Add(new DataFieldInfo(DataType.SCANTIME, "scan datetime", false));

           // 存储相同格式数据时需要的标题内容，字符串内容与headertitle相同即可 2013
           _listConfigedGetPwrSysDataFieldInfo.Add(new DataFieldInfo(DataType.ADVCHGCURR, "advise charge current(A)", false));
           _listConfigedGetPwrSysDataFieldInfo.Add(new DataFieldInfo(DataType.ADVDISCCURR, "advise discharge current(A)", false));

        }

		// 解析xml配置文件中的cell信息
        public static void ConfigCellElementIndex(XmlReader reader)
		{
            // Each attribute is optional; when it is absent, the previous value stays, which is 0
            // from the static constructor. A present but non-numeric value makes Int32.Parse throw
            // FormatException.
            if (reader.MoveToAttribute("CellRegStart"))
            {
                _cellRegStart = Int32.Parse(reader.Value);
            }
            else
            {
                // 如果xml文件中没有此属性，不做任何动作；
            }

            if (reader.MoveToAttribute("CellRegEnd"))
            {
                _cellRegEnd = Int32.Parse(reader.Value);
            }
            else
            {
                // 如果xml文件中没有此属性，不做任何动作；
            }
		}

        // 基于regex字段创建正则表达式
        static void ConfigPwrRegex()
        {
            // Walks positions 0 to _regEndIndex inclusive and leaves out the separator only at
            // _regEndIndex. For example, patterns A, B and C at positions 0 to 2 with _regEndIndex
            // 2 give "A\s+B\s+C", and an empty pattern at a position adds nothing.
            _strHVpwrRgx = string.Empty;
                for (int i = 0; i <= _regEndIndex; i++)
                {
                    if (!string.IsNullOrEmpty(_listRegedPwrFieldInfo.ElementAt(i).RegexStr))
                        _strHVpwrRgx += _listRegedPwrFieldInfo.ElementAt(i).RegexStr + (i == _regEndIndex ? "" : "\\s+");
                           
                }
        }
        static void ConfigUnitRegex()
        {
            // Joins every registered unit pattern. Only null is skipped, so an empty pattern still
            // adds its separator.
            _strHVUnitRgx = string.Empty;
            for (int i = 0; i < _listRegedUnitFieldInfo.Count; i++)
            {
                if (_listRegedUnitFieldInfo.ElementAt(i).RegexStr != null)
                    _strHVUnitRgx += _listRegedUnitFieldInfo.ElementAt(i).RegexStr + (i == (_listRegedUnitFieldInfo.Count - 1) ? "" : "\\s+");
            }
        }

        /// <summary>
        /// Titles and GetPwrData values share one order: position i in each refers to the same
        /// registered field, and the three fixed fields come last.
        /// </summary>
        public static string[] GetPwrDataHeaderTitles()
        {
            int fieldCount = _listRegedPwrFieldInfo.Count;
            string[] titles = new string[fieldCount];
            for (int i = 0; i < fieldCount; i++)
            {
                titles[i] = _listRegedPwrFieldInfo.ElementAt(i).ColName;
            }
            return titles;
        }
        /// <summary>
        /// Same length and order as GetPwrDataHeaderTitles, with each Value read at call time.
        /// </summary>
        public static object[] GetPwrData()
        {
            int fieldCount = _listRegedPwrFieldInfo.Count;
            object[] values = new object[fieldCount];
            for(int i = 0;i < fieldCount;i++ )
            {
                values[i] = _listRegedPwrFieldInfo.ElementAt(i).Value;
            }
            return values;
        }

        // 通过Index 属性直接获得相应的DataFieldInfo 实例，可以通过修改编号的属性值就实现数据指针的位置的迁移。
        public static object RetrieveSyssFieldData(List<DataFieldInfo> listDataFieldInfo, string key)
        {
            // Returns the Value of the first field with this key, or null when none matches; a
            // matching field whose Value is null gives the same result.
            DataFieldInfo datafield = listDataFieldInfo.Find(field => field.Key == key);
            if (datafield == null)
            {
                return null;
            }
            return datafield.Value;
        }
        //初始化检索Key 的列表，便于后续快速检索；
        public static void InitializeDictIndexofKey(TargetType targType)
        {
            // Every key already in DictKeyIndex gets the position of the first field with that Key
            // in the list for the target type, and no keys are added. The first key without a
            // match throws, leaving earlier keys already updated. Target types not listed leave
            // the dictionary untouched.
            switch (targType)
            {
                case TargetType.CMU_3:
                    for (int i = 0; i < MainWinShowInfo.DictKeyIndex.Keys.Count; i++)
                    {
                        string key = MainWinShowInfo.DictKeyIndex.Keys.ElementAt(i);
                        int indexofList = _listCMU3RegedSyssSumDataFieldInfo.FindIndex(field => field.Key == key);
                        if (indexofList != -1)
                        {
                            MainWinShowInfo.DictKeyIndex[key] = indexofList;
                        }
                        else
                        {
                            throw new Exception("_listCMU3RegedSyssSumDataFieldInfo does not cotains 'DataFieldInfo' whose Key string is " + key);
                        }
                    }
                    break;
                case TargetType.CMU_2:
                case TargetType.BMU:
                    for (int i = 0; i < MainWinShowInfo.DictKeyIndex.Keys.Count; i++)
                    {
                        string key = MainWinShowInfo.DictKeyIndex.Keys.ElementAt(i);
                        int indexofList = _listRegedPwrFieldInfo.FindIndex(field => field.Key == key);
                        if (indexofList != -1)
                        {
                            MainWinShowInfo.DictKeyIndex[key] = indexofList;
                        }
                        else
                        {
                            throw new Exception("_listRegedPwrFieldInfo does not cotains 'DataFieldInfo' whose Key string is " + key);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public static DataFieldInfo RetrievePwrFieldData(TargetType targetType, DataType type)
        {
            DataFieldInfo retdatafield = null;
            // Returns the first field of this DataType from the list for the target type, or null
            // when none matches or the target type is not handled.
            switch (targetType)
            {
                case TargetType.CMU_2:
                case TargetType.BMU:
                    retdatafield = _listRegedPwrFieldInfo.Find(field => field.DataFieldType == type);
                    break;
                case TargetType.CMU_3:
                    retdatafield = _listCMU3RegedSyssSumDataFieldInfo.Find(field => field.DataFieldType == type);
                    break;
                default:
                    break;
            }

            if (retdatafield == null)
            {
                return null;
            }
            return retdatafield;
        }

        // 单独获取pwr 命令中的状态；查询pwr 命令中的DataFieldInfo 实例，此方法被ChangeUnitPwrMainWinShowInfoKey 调用；
        public static DataFieldInfo RetrieveGetPwrSysFieldData(TargetType targetType,DataType datatype)
        {
            // For CMU_2 and BMU, this searches the four fields added by VerifyCellDataRgx rather
            // than the registered pwr list, so it returns null before that method has run.
            int indexofList = -1 ;
            switch (targetType)
            {
                case TargetType.CMU_2:
                case TargetType.BMU:
                    // 根据需要考虑增加sys 类型资料，属于Unit对外输出，不作为配置项暂时不考虑增加；
                    indexofList = _listConfigedGetPwrSysDataFieldInfo.FindIndex(field => field.DataFieldType == datatype);
                    if (indexofList != -1)
                    {
                        return _listConfigedGetPwrSysDataFieldInfo[indexofList];
                    }
                    return null;
                case TargetType.CMU_3:
                    indexofList = _listCMU3RegedSyssSumDataFieldInfo.FindIndex(field => field.DataFieldType == datatype);
                    if (indexofList != -1)
                    {
                        return _listCMU3RegedSyssSumDataFieldInfo[indexofList];
                    }
                    return null;
                default:
                    return null;
            }
        }

        // 返回保存时需要的标题，为确保与数据个数一致，输入参数需与实际保存时一致；
        // 获取标题时调用此方法，另外有获取数据时的调用方法；
        public static string[] RetrieveSavedGetPwrSysFieldDataTitles(bool willSaveCellData)
        {
            // The cell count is read from _listDictCellScanDataFieldInfo at call time, so these
            // titles line up with a later RetrieveSavedDataInfo row only if that list has not
            // changed in between. For example, 4 system fields and 3 cells with willSaveCellData
            // give 7 titles, the last three starting "Cell 0", "Cell 1" and "Cell 2".
            int count = _listConfigedGetPwrSysDataFieldInfo.Count;
            int cellNum = _listDictCellScanDataFieldInfo.Count;
            string[] titlesArr = new string[count + (willSaveCellData ? cellNum : 0 )];
            for (int i = 0; i < count; i++)
            {
                titlesArr[i] = _listConfigedGetPwrSysDataFieldInfo[i].ColName;
            }
            if (willSaveCellData)
            {
                for (int i = count; i < count + cellNum; i++)
                {
                    titlesArr[i] = "Cell " + (i - count).ToString() + "Volt/Tempr/Volt.Stat/Tempr.Stat";
                }
            }
            return titlesArr;
        }

        // 通过设备类型分类，设备不同时，返回的结果数量不同；
        public static object[] RetrieveSavedDataInfo(BatManageSystem bms, bool willSaveCellData, bool willGetHeader)
        {
            // willGetHeader picks ColName instead of Value for every entry, so a header row and a
            // data row built with the same flags have equal length. For CMU_3, willSaveCellData is
            // ignored and only the summary fields are returned; other target types return null.
            object[] retObjArr = null;
            switch (bms.TargetType)
            {
                case TargetType.CMU_3:
                    int count = _listCMU3RegedSyssSumDataFieldInfo.Count;
                    retObjArr = new object[count];
                    for (int i = 0; i < count; i++)
                    {

                        retObjArr[i] = willGetHeader ? _listCMU3RegedSyssSumDataFieldInfo[i].ColName : _listCMU3RegedSyssSumDataFieldInfo[i].Value;

                    }
                    break;
                case TargetType.CMU_2:
                case TargetType.BMU:
                    int count2 = _listConfigedGetPwrSysDataFieldInfo.Count;
                    int cellnum = _listDictCellScanDataFieldInfo.Count;
                    retObjArr = new object[count2 + (willSaveCellData ? cellnum : 0)];
                    for (int i = 0; i < count2; i++)
                    {
                        retObjArr[i] = willGetHeader? _listConfigedGetPwrSysDataFieldInfo[i].ColName : _listConfigedGetPwrSysDataFieldInfo[i].Value;
                    }
                    if (willSaveCellData)
                    {
                        // Cell columns follow the system fields: cell i of the scan list lands at
                        // position count2 + i.
                        for (int i = count2; i < count2 + cellnum; i++)
                        {
                            // 拼接一个单体对应的几栏内容如 Volt/Tempr/VoltStat/TemperStat的Key组成的string类数据；
                            Dictionary<DataType, object> dictCellData = _listDictCellScanDataFieldInfo[i - count2];
                            string cellText = string.Empty;
                            // Each cell dictionary is joined with "/" in its enumeration order, so
                            // four entries 3.3, 25, 0 and 0 give "3.3/25/0/0". For a header, the
                            // m-th configured cell ColName stands for the m-th entry, so the
                            // configured cell list needs at least as many entries as the
                            // dictionary.
                            for (int m = 0; m < dictCellData.Count; m++)
                            {
                                cellText += (willGetHeader ? _listConfigedCellDataFieldInfo[m].ColName + (m == dictCellData.Count - 1 ? "" : "/") : dictCellData.ElementAt(m).Value.ToString() + (m == dictCellData.Count - 1 ? "" : "/")); 
                            }
                            retObjArr[i] = cellText;
                        }
                    }
                    break;
                default:
                    break;
            }
            return retObjArr;
        }
        static PwrUnitCellInfo()
        {
            // 单元cell数据起始值不进行配置，由后续方法决定，置0起始值；
            _cellRegStart = 0;
            _cellRegEnd = 0; // 默认情况；
        }
    }

    // 查询PWR 时相关信息集合类，记录config文件中配置的关于返回数据构建的查询索引相关信息；
    public class GetPwrInfo :List<DataFieldInfo>
    {
        /// <summary>
        /// Points to the most recently constructed GetPwrInfo, which GetGetpwrFieldInfo searches.
        /// It stays null until the first instance exists, and each new instance replaces the
        /// previous one.
        /// </summary>
        static List<DataFieldInfo> _listGetPwrFieldInfo;
        private List<DataFieldInfo> _listCellDataFieldInfo;
        public List<DataFieldInfo> ListCellDataFieldInfo { get { return _listCellDataFieldInfo; } }
        private List<object> _listCellData ;
        public List<object> ListCellData { get { return _listCellData; } }
        /// <summary>
        /// Sets how many cell columns the save arrays get; it only changes through SetCellNum.
        /// </summary>
        int _cellNum;
        public int CellNum {get{ return _cellNum;}}
        
        // Pwr 命令中满足要求的数据个数；
        // 每次配置PwrInfo后，应同时更新此字段；在配置文件中，索引和逆反顺序索引都是以1 或-1 开始累加的，没有从零开始的情况；
        public int PwrDataFieldCount
        {
            get
            {
                    // A field counts when either Index or ReverseIndex is set, with -1 meaning
                    // unset; for example, five fields of which two have both at -1 give 3. The
                    // count is recomputed on every access.
                    int iRealCount = 0;
                    int iCount = this.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        if (this[i].Index != -1 || this[i].ReverseIndex != -1)
                        {
                            iRealCount++;
                        }
                    }
                    return iRealCount;
            }
        }
        // PwrData可用信息的计数，从１开始的时候要加１
        int _cellDataIndex;
        public int CellDataIndex { get { return _cellDataIndex; } }
        // GetCell 命令中IndexCount和Cell中IndexCount一定会有一个，据此将单元中的信息显示到主界面中，方便刷新一个cell的信息；
        public int CellDataPerLine { get { return _listCellDataFieldInfo.Count; } }
        /// <summary>
        /// Constructing an instance also makes it the target of the static GetGetpwrFieldInfo
        /// lookup.
        /// </summary>
        public GetPwrInfo()
        {
            _listCellDataFieldInfo = new List<DataFieldInfo>();
            _listCellData = new List<object>();
            // 静态方法 GetGetpwrFieldInfo 在最近创建的实例中检索；
            _listGetPwrFieldInfo = this;
            
        }
        /// <summary>
        /// Gives the position just past the highest Index, so Indexes 1, 2 and 5 give 6. Max throws
        /// on an empty list, so fields must be added before this is called.
        /// </summary>
        public void SetCellDataIndex()
        {
            // BUG FIXED 2012-3-9 不能在数据配置提前确定，防止指向错误情况，现在改为动态确定；

            _cellDataIndex = this.Max(field => field.Index)  + 1;  // modify here at 2013-1-2,change start count fromd 0 to 1;
        }
        /// <summary>
        /// Must be called before the save methods, since they size their arrays from this count.
        /// </summary>
        public void SetCellNum(int num)
        {
            _cellNum = num;
        }
        public string[] GetSaveHeadertitles()
        {
            // For example, 10 fields and 3 cells give 13 titles, the last three built from the
            // localized cell and voltage names with indexes 0, 1 and 2.
            string[] titles = new string[this.Count + _cellNum];
            for (int i = 0; i < this.Count; i++)
            {
                titles[i] = this[i].ColName;
            }
            for (int i = this.Count; i < titles.Count(); i++)
            {
                titles[i] = MultiLanguages.GetItemName("cell") +" " + (i - this.Count).ToString()  + " "+ MultiLanguages.GetItemName("voltage");
            }
            return titles;
        }
        public object[] GetSaveGetpwrData()
        {

            // Each of the first _cellNum entries of _listCellData must be a Dictionary<DataType,
            // object> holding a VOLT key; otherwise the list index, the cast or the key lookup
            // throws. Only each cell's voltage is saved, matching the titles from
            // GetSaveHeadertitles.
            object[] dataarray = new object[this.Count + _cellNum];
            for (int i = 0; i < this.Count ; i++)
            {
                dataarray[i] = this[i].Value;
            }
            for (int i = this.Count; i < dataarray.Count(); i++)
            {
                dataarray[i] = ((Dictionary<DataType, object>)_listCellData[i - this.Count])[DataType.VOLT];
            }
            return dataarray;
     
        }

        // 查询已配置的DataFieldInfo 字段，第一次出现的相同类型的字段。
        public DataFieldInfo GetPwrDataVal(DataType datatype)
        {
            // Returns the first field of this type, or null when none matches.
            int index = this.FindIndex(field => field.DataFieldType == datatype);
            if (index != -1)
            {
                return this[index];
            }
            else
            {
                return null;
            }
        }
        // 通过枚举类型快速查找相应的DataFieldInfo 实例；
        public static DataFieldInfo GetGetpwrFieldInfo(DataType type)
        {
            // Searches only the latest constructed instance, which may differ from the one a
            // caller holds.
            return _listGetPwrFieldInfo.Find(field => field.DataFieldType == type);
        }
    }
}
