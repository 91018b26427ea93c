/*
 * Keeps shared static state for reading event, history or misc records from a device in blocks of
 * 15, and builds the command text for each step. The counters only add up if DataType, StartIndex
 * and TotalCount are set and ResetIndex is called before block commands are built. Each block then
 * takes a datalist command, advances with IncreaseBlockIndex and may queue single-record commands
 * with CreateCmdforEachDataItem and GetCmdforDataItem. A reply holding the title row goes to
 * ConfigHisDataRegList, which keeps the configured fields named by its columns and joins their
 * patterns into HisRgxString. No member takes a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BatteryView.Utilities
{
    public class HistoryGetInfo
    {
        #region 变量

        /// <summary>
        /// Selects the command family in every switch below; a value matching none of the three
        /// cases leaves the built command empty.
        /// </summary>
        static HistoryDataType _dataType;
        static string _strHisRgx;       //数据匹配的正则字符串

        /// <summary>
        /// Zero-based block number, advanced only by IncreaseBlockIndex and reset to 0 by
        /// ResetIndex.
        /// </summary>
        static int _index;                         //数据块索引，每十五数据划分一个数据块，那么index可以表示数据块索引，或者获取的组数

        static bool _isFinished = false;               //标识是否完成
        /// <summary>
        /// Set through TotalCount; IsOutRange and Progress both read it, so it must be set before
        /// either is used.
        /// </summary>
        static int _totalCount = 0;                //记录从设备中获取的事件、历史数据的总数
        static int _gottenCount = 0;               //已经获取的数据比的数目
        /// <summary>
        /// Block size used in every index calculation: block n starts at StartIndex + 15 * n.
        /// </summary>
        public const int nOnceGetCount = 15;            //datalist命令每次可以获得的事件或历史数据个数                   


        static int _startIndex = 0;                     //历史数据开始的索引值，默认为0
        /// <summary>
        /// Recomputed by both datalist builders; with StartIndex 10 and block 2 it becomes 10 + 15
        /// * 2 = 40.
        /// </summary>
        static int _blockIndex = 0;                     //数据块的数据开始位置值，linedat = nBlockIndex+Index, nBlockIndex = startIndex + index*nOnceGetcount;
        /// <summary>
        /// Substring that marks the title row in a reply; ConfigHisDataTitleRowFlag may replace it
        /// from configuration.
        /// </summary>
        static string _strHisDataTitleRowFlag = "Item  Time ";    //data命令返回正确的列名标识，受设备影响 "Item" "Alarms Time" "Protection Time"  "Miscalls Time" "Miscellanes Time"
        static string _unitHisdataItemCmd = string.Empty;  //获得历史数据细节时，每个history item 的command
        static string endFlg = "Command completed successfully";
        /// <summary>
        /// A reply containing this text is rejected by ConfigHisDataRegList.
        /// </summary>
        static string invalidFlg = "Invalid command or fail to excute";
        
        #region 属性Field


        static List<DataFieldInfo> _listHisDataFieldInfo = new List<DataFieldInfo>();//历史数据对应的DataFieldInfo


        /// <summary>
        /// Exposed by QuHisDataFieldInfo as this same queue instance, so callers fill and drain it
        /// directly.
        /// </summary>
        static Queue<DataFieldInfo> _quHisFieldInfo = new Queue<DataFieldInfo>();//用于存储历史数据，存储真正获取到的历史数据如alarm显示\r\n id:3 14:45:51 2015/01/27 \r\n ACKF&FIRST

        static List<DataFieldInfo> _listHisDataItemInfo = new List<DataFieldInfo>();//存储历史数据细节对应的列field
       
        #region 存储历史细节预处理每个cell单元用到临时变量
        /// <summary>
        /// Built by ConfigHisDataItemCellRegex from _listHisDataItemCellInfo.
        /// </summary>
        static string _strHisDataItemCellRgx;//用于数据的历史数据的cell单元匹配正则字符串，如"BattCapacity \t 100%" 是一个cell
        static List<DataFieldInfo> _listHisDataItemCellInfo = new List<DataFieldInfo>();//存储历史细节的cell单元正则字符串，如"BattCapacity \t 100%" 是一个cell
        static List<object> _listHisDataCellsInfo = new List<object>();
        #endregion
        
        /// <summary>
        /// Filled by callers through ListConfigHisDataFieldInfo, which hands out this same list
        /// instance; ConfigHisDataRegList matches column names against it.
        /// </summary>
        static List<DataFieldInfo> _listConfigedHisDataFieldInfo = new List<DataFieldInfo>();//历史数据command返回值的列field（不区分是数据还是文本），由配置文件配置而来
        /// <summary>
        /// Rebuilt by ConfigHisDataRegList and cleared by ResetIndex; its order fixes the order of
        /// groups in HisRgxString.
        /// </summary>
        static List<DataFieldInfo> _listRegoutedHisDataFieldInfo = new List<DataFieldInfo>();//_listConfigedHisDataFieldInfo 经过匹配，排除掉没有existed的Field
        static List<object[]> _listArrHistoryData = new List<object[]>();//存储datalist获取的历史数据，用于显示
        #region 获取情况细节用到变量

        /// <summary>
        /// Stays null until CreateCmdforEachDataItem runs, so GetCmdforDataItem must not be called
        /// before it.
        /// </summary>
        static Queue<string> _quItemCmd;//存储细节获取时的item command
        #endregion

        #region  filepath properties，   
        public static string DetailInfoPath
        {
            get;
            set;
        }
        public static bool WillGetDetail
        {
            get;
            set;
        }
        public static string UserDefDataPath
        {
            get;
            set;
        }
        public static string DetailHisDataPath
        {
            get;
            set;
        }
        public static string HisDataXlsxPath
        {
            get;
            set;
        }
        public static string HisDataTxtPath
        {
            get;
            set;
        }
        public static bool WillGetScript
        {
            get;
            set;
        }
        /// <summary>
        /// 指定起始位置
        /// </summary>
        public static int StartIndex
        {
            get
            {
                return _startIndex;
            }
            set
            {
                _startIndex = value;
            }
        }
        /// <summary>
        /// 用于标识数据是否已经超界限
        /// </summary>
        public static bool IsOutRange
        {
            get
            {
                // StartIndex is a zero-based record index: with 5 records, 4 is in range, while 5
                // gives 5 + 1 > 5 and is out.
                return (StartIndex + 1) > _totalCount;
            }
        }
        public static string HisDataPath
        {
            get;
            set;
        }
        public static bool DtlsMode
        {
            get;
            set;
        }
        public static bool ChangeMode
        {
            get;
            set;
        }
        #endregion
        #endregion

        #endregion
        static HistoryGetInfo()
        {
        }
        #region 首次检测到u3500开始的显示标志时的方法
        //初始化获得每段数据的获取方式包括：获得数目
        /// <summary>
        /// 通过history、event、misc的command来直接获得总的数据条数
        /// </summary>
        public static string GetCmdForTotalHistoryCount()
        {
            // Gives the base data command with no index for the current type, such as "data
            // event"; it differs from CreateUnitHisDataItemTotalCountCmd only in lacking the
            // device number.
            string strCmd = string.Empty;
            switch (_dataType)
            {
                case HistoryDataType.Event:
                    strCmd = "data event";
                    break;
                case HistoryDataType.History:
                    strCmd = "data history";
                    break;
                case HistoryDataType.Misc:
                    strCmd = "data misc";
                    break;
            }
            return strCmd;
        }
        //初始化获得每段数据的获取方式包括：获得数目
        /// <summary>
        /// 配置初始化，重置数据索引，显示已经获得的次数
        /// </summary>
        public static void ResetIndex()
        {
            // StartIndex, TotalCount and the rows in ListArrHistoryData are left as they are; only
            // the block position, the gotten count, the finished flag and the matched field list
            // start over.
            _index = 0;
            _gottenCount = 0;
            _isFinished = false;
            _listRegoutedHisDataFieldInfo.Clear();
        }
        #endregion
        /// <summary>
        /// Must be called after each block, otherwise the next builder call repeats the same start
        /// index.
        /// </summary>
        public static void IncreaseBlockIndex()
        {
            _index = _index + 1;
        }
        /// <summary>
        /// 获得每15条记录的细节命令
        /// </summary>
        public static string CreateCmdForEveryDetailsFifteen()
        {
            string strCmd = string.Empty;
            _blockIndex = _startIndex + nOnceGetCount*_index;
            string strIndex = (_startIndex + nOnceGetCount*_index).ToString();
            switch (_dataType)
            {
                case HistoryDataType.Event:
                    strCmd = "datalist event dtls " + strIndex;
                    break;
                case HistoryDataType.History:
                    strCmd = "datalist history dtls " + strIndex;
                    break;
                case HistoryDataType.Misc:
                    // Misc has no dtls form here, so this gives the same text as
                    // CreateCmdForEveryFifteen.
                    strCmd = "datalist misc " + strIndex;
                    break;
            }
            return strCmd;
        }
        /// <summary>
        /// datalist命令每命令可以15个
        /// </summary>
        public static string CreateCmdForEveryFifteen()
        {
            string strCmd = String.Empty;
            _blockIndex = _startIndex + nOnceGetCount*_index;
            string strIndex = (_startIndex + nOnceGetCount*_index).ToString();
            switch (_dataType)
            {
                case HistoryDataType.Event:
                    strCmd = "datalist event " + strIndex;
                    break;

                case HistoryDataType.History:
                    strCmd = "datalist history " + strIndex;
                    break;

                case HistoryDataType.Misc:
                    strCmd = "datalist misc " + strIndex;
                    break;
            }
            return strCmd;
        }
        public static int BlockIndex
        {
            get
            {
                return _blockIndex;
            }
        }
        /// <summary>
        /// Replaces the item queue with 15 single-record commands for the current block; with
        /// StartIndex 10, block 1 and History it queues "data history 25" through "data history
        /// 39".
        /// </summary>
        public static void CreateCmdforEachDataItem()
        {
            _quItemCmd = new Queue<string>();
            string strCmd = string.Empty;
            switch (_dataType)
            {
                case HistoryDataType.Event:
                    strCmd = "data event ";
                    break;
                case HistoryDataType.History:
                    strCmd = "data history ";
                    break;
                case HistoryDataType.Misc:
                    strCmd = "data misc ";
                    break;
            }
            //创建前15条历史详细信息需要获取的command，每发完一次command之后会删去一条
            //以后每获取一次历史信息时应该再产生出一队cmd列表
            //因为每一次全部发送出去的命令可能较多，所以需要分批发送命令
            for (int i = _index*nOnceGetCount; i < (_index + 1)*nOnceGetCount; i++)
            {
                // The prefix already ends in a space, so the record number follows it directly.
                string strItemCmd = strCmd + (_startIndex + i);
                _quItemCmd.Enqueue(strItemCmd);
            }
        }
        /// <summary>
        /// Hands out queued commands in order; null means the current batch is used up and a new
        /// one must be created.
        /// </summary>
        public static string GetCmdforDataItem()
        {
            if (_quItemCmd.Count > 0)
                return _quItemCmd.Dequeue();
            else
                return null;
        }

        #region 数据显示进度属性和方法


        public static bool IsFinished
        {
            get
            {
                return _isFinished;
            }
            set
            {
                _isFinished = value;
            }
        }
        public static bool AllFinished
        {
            get;
            set;
        }
        /// <summary>
        /// 用于判断数据获取是否
        /// </summary>
        public static bool IsGetHisItemsFinished
        {
            get;
            set;
        }
        /// <summary>
        /// 标识已经获取数据条数，可以同index有区别的统计，index可能会有重复次数，同时可能需要根据时间去重，而gottenCount不能
        /// </summary>
        public static int CountGotten
        {
            get
            {
                return _gottenCount;
            }
            set
            {
                _gottenCount = value;
            }
        }
        public static int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
            }
        }


        /// <summary>
        /// 计算百分比之前，需要初始化TotalCount
        /// </summary>
        public static int Progress
        {
            get
            {
                int nPercentage = 0;
                //分母值不可以为0
                if (!_isFinished && _totalCount != 0 && (_totalCount - _startIndex) > 0)
                {
                    // Percentage of records gotten out of those from StartIndex on, truncated by
                    // integer division: total 100, start 20 and 40 gotten give 40 * 100 / 80 = 50.
                    nPercentage = _gottenCount*100/(_totalCount - _startIndex);
                    // Held at 99 while not finished, so 100 is reported only once IsFinished is
                    // set or the counts leave no records to fetch.
                    if (!(nPercentage < 100))
                    {
                        nPercentage = 99;
                    }
                    return nPercentage;
                }
                return 100;
            }
        }

        #endregion

        public static HistoryDataType DataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
            }
        }
        #region 历史数据field属性

        /// <summary>
        /// Returns the list ConfigHisDataRegList fills, not a copy.
        /// </summary>
        public static List<DataFieldInfo> ListRegedHisDataFieldInfo
        {
            get
            {
                return _listRegoutedHisDataFieldInfo;
            }
        }
        public static List<DataFieldInfo> ListConfigHisDataFieldInfo
        {
            get
            {
                return _listConfigedHisDataFieldInfo;
            }
        }
        /// <summary>
        /// The same list instance is returned, so rows added by callers persist until
        /// ResetListHistoryData clears them.
        /// </summary>
        public static List<object[]> ListArrHistoryData
        {
            get
            {
                return _listArrHistoryData;
            }
        }

        public static void ResetListHistoryData()
        {
            _listArrHistoryData.Clear();
        }

        #endregion

        #region 配置 细节细神奇匹配和首次获取之后创建的属性
        public static Queue<DataFieldInfo> QuHisDataFieldInfo
        {
            get
            {
                return _quHisFieldInfo;
            }
        }
        /// <summary>
        /// 获得命令的各项数据匹配字符
        /// </summary>
        public static string HisRgxString
        {
            get { return _strHisRgx; }
        }

        #region UintHistoryItemInfo

        /// <summary>
        /// 创建命令
        /// </summary>
        public static void CreateUnitHisDataItemCmd(int devindex, int index)
        {
            // Turns the zero-based device index into the one-based number the command uses: device
            // 0, record 7 and History give "data 1 history 7"; the text is stored for
            // UnitHisDataItemCmd rather than returned.
            string strCmd = string.Empty;
            //第一个历史信息详细记录的输入是"data devIndex hisdataType Index"
            string strIndexCmd = "data " + (devindex + 1) + " ";
            switch (_dataType)
            {
                case HistoryDataType.Event:
                    strCmd = strIndexCmd + "event";
                    break;
                case HistoryDataType.History:
                    strCmd = strIndexCmd + "history";
                     break;
                case HistoryDataType.Misc:
                    strCmd = strIndexCmd + "misc";
                    break;
            }
            _unitHisdataItemCmd = strCmd + " " + index;
        }
        /// <summary>
        /// 获取对应dev的个历史信息总条数
        /// </summary>
        /// <param name="devindex"></param>
        public static string CreateUnitHisDataItemTotalCountCmd(int devindex)
        {
            // Same prefix as CreateUnitHisDataItemCmd without a record number, so device 2 with
            // Event gives "data 3 event".
            string strCmd = string.Empty;
            string strIndexCmd = "data " + (devindex + 1) + " ";
            switch (_dataType)
            {
                case HistoryDataType.Event:
                    strCmd = strIndexCmd + "event";
                    break;
                case HistoryDataType.History:
                    strCmd = strIndexCmd + "history";
                    break;
                case HistoryDataType.Misc:
                    strCmd = strIndexCmd + "misc";
                    break;
            }

            return strCmd;
        }
        /// <summary>
        /// 获取数据块内容的命令
        /// </summary>
        public static string UnitHisDataItemCmd
        {
            get { return _unitHisdataItemCmd; }
        }

        /// <summary>
        /// 历史数据对应的配置Item列表,没有的话视为na
        /// </summary>
        public static List<DataFieldInfo> ListHisDataItemInfo
        {
            get
            {
                return _listHisDataItemInfo;
            }
        }
        #endregion

        #region 细节细神奇临时变量       
        public static List<DataFieldInfo> ListHisDataItemCellInfo
        {
            get
            {
                return _listHisDataItemCellInfo;

            }
        }
        public static void ConfigHisDataItemCellRegex()
        {
            // Joins the patterns of entries whose RegexStr is not null, adding a \s+ separator
            // after each entry except the last index, so cells in a row may be separated by any
            // run of whitespace.
            _strHisDataItemCellRgx = string.Empty;
            for (int i = 0; i < _listHisDataItemCellInfo.Count; i++)
            {
                if (null != _listHisDataItemCellInfo[i].RegexStr)
                    _strHisDataItemCellRgx = _strHisDataItemCellRgx + _listHisDataItemCellInfo[i].RegexStr +
                                             (i == _listHisDataItemCellInfo.Count - 1 ? "" : "\\s+");
            }
        }
        public static string StrgHisDataItemCellRegex
        {
            get { return _strHisDataItemCellRgx; }
        }

        public static List<object> ListHisDataCellsInfo
        {
            get
            {
                return _listHisDataCellsInfo;
            }
        }



        #endregion

        #region 非标和格式匹配的字符串匹配
        /// <summary>
        /// Only the values are cleared; the field list itself is kept for the next record.
        /// </summary>
        public static void ClearHisDataItem()
        {
            foreach (DataFieldInfo item in _listHisDataItemInfo)
            {
                item.Value = null;
            }
        }     
        /// <summary>
        /// Returns the value of the first field of the given type, or null when no field has that
        /// type or its value was cleared.
        /// </summary>
        public static object RetrieveHisDataItemVal(DataType type)
        {
            DataFieldInfo info = _listHisDataItemInfo.Find(field => field.DataFieldType == type);
            return info == null ? null : info.Value;
        }
        #endregion
        #endregion
        #region Xml配置
        /// <summary>
        /// Keeps the current flag when the TitleRowFlag attribute is absent or empty.
        /// </summary>
        public static void ConfigHisDataTitleRowFlag(Dictionary<string, string> attrDict)
        {
            string flag = string.Empty;
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "TitleRowFlag", out flag, true))
            {
                if (!string.IsNullOrEmpty(flag))
                {
                    _strHisDataTitleRowFlag = flag;
                }
            }
        }   
        #endregion
        #region Method

        #region 配置历史数据的field数组，并匹配
        /// <summary>
        /// 配置历史数据表头和数据字段的过滤数组
        /// </summary>
        /// <param name="buffer"></param>
        public static void ConfigHisDataRegList(string buffer)
        {
            #region test
            // Fails fast when the device reports an invalid command or the reply lacks the title
            // row marker.
            if (buffer.Contains(invalidFlg) || !buffer.Contains(_strHisDataTitleRowFlag))
            {
                throw new Exception("buffer:\r\n" + buffer + "\r\n" + " contains no title row");
            }
            #endregion

            #region field
            string sTitleRow = string.Empty;
            // \r\n comes first, so Split treats a Windows line end as one separator rather than
            // two.
            string[] arrDeli = new string[] {"\r\n", "\n\r", "\n"};
            string[] arrColDeli = new string[] {" "};


            string[] arrBuf = buffer.Split(arrDeli, StringSplitOptions.RemoveEmptyEntries);
            _listRegoutedHisDataFieldInfo.Clear(); //清除上一次设备配置的匹配

            #endregion
            #region 对应设备datatype，获取列名标题
            //需要对应varies条件，获取要求的title头，titlerow的信息之中会有如下 : 
            //1，"Item  Time"" はデバッガーに非常に便利です、 1352622212  \033[?25h"
            //2，"Protection Time 1" 
            //3，"Miscellanes Time Code"
            //4，"Alarms Time" 
            //5，"Item  Time 1" 
            //7, "nes Time Code"
            //8，"        Time Code"
            //9，"Item Time Code"
            for (int i = 0; i < arrBuf.Length; i++)
            {
                // The first line that contains the flag is taken as the title row.
                if (arrBuf[i].Contains(_strHisDataTitleRowFlag))
                {
                    sTitleRow = arrBuf[i];
                    break;
                }
            }
            //去掉每一行的行尾可能的\r\n
            string[] arrTitleCols = sTitleRow.Trim(new char[] {'\r', '\n'}).Split(arrColDeli, StringSplitOptions.RemoveEmptyEntries);
            #endregion
            #region 检测标题各项是否存在，暂时默认设置成不同的if判断，有别于配置文件的处理
            int nRegedFieldCnts = _listConfigedHisDataFieldInfo.Count;
            for (int i = 0; i < arrTitleCols.Length; i++)
            {
                bool isContain = false;
                //列名只可以在配置文件更改
                for (int j = 0; j < nRegedFieldCnts; j++)
                {
                    DataFieldInfo field = _listConfigedHisDataFieldInfo[j];
                    // One column may match several configured fields; each match is checked.
                    if (arrTitleCols[i].Trim() == field.Name)
                    {
                        isContain = true;
                        //过滤出获取所需要的历史列
                        if (field.DataFieldType == BatteryView.Utilities.DataType.NONE ||
                            -1 == _listRegoutedHisDataFieldInfo.FindIndex(
                                dtFieldInfo => dtFieldInfo.DataFieldType == field.DataFieldType))
                        {
                            _listRegoutedHisDataFieldInfo.Add(field.Copy());
                        }
                    }
                }
                // An unknown column empties the matched list before throwing, so no partial match
                // is left behind.
                if (!isContain)
                {
                    _listRegoutedHisDataFieldInfo.Clear();
                    throw new Exception("the column of  '" + arrTitleCols[i] +
                                        " ' of datalist  commandline is not contained in config file,\r\n" +
                                        "please configurate file:@\\Configs\\RegoutConfig.xml"
                        );
                }
            }
            #endregion


            //"配置终端所提供的历史数据field匹配，比如是否包括（BattCapacity, ottemp,battCurrent，BattVolt,Item,Time,ID,Type）"           
            #region 匹配行内数据字段去除空格字符
            ConfigHisDataRegex();
            #endregion
        }
        /// <summary>
        /// Joins the matched fields' patterns with \s+ in list order: patterns (\d+) and (\S+) give
        /// (\d+)\s+(\S+).
        /// </summary>
        private static void ConfigHisDataRegex()
        {
            _strHisRgx = string.Empty;
            for (int i = 0; i < _listRegoutedHisDataFieldInfo.Count; i++)
            {
                _strHisRgx = _strHisRgx + _listRegoutedHisDataFieldInfo.ElementAt(i).RegexStr +
                                             (i == _listRegoutedHisDataFieldInfo.Count - 1 ? "" : @"\s+");
            }
        }
        #endregion
        #endregion
    }
}
