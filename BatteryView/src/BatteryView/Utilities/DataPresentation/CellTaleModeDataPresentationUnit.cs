/*
 * Builds and refreshes the DataTable behind a table window from the parsed fields of one command
 * unit, in a layout picked by the configured style. The constructor reads the attribute dictionary
 * and, for Mess style, creates the columns. InitializeDataSource must be called next: it looks up
 * the command unit, turns each configured key into a field index and fills the first rows. In Mess
 * style, each key's list is split column-wise into _nGroups side-by-side groups of Index and value
 * columns. In Col style, each parsed record becomes one row, and Refresh later rebuilds or appends
 * rows using the indexes and counts saved by those earlier steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using XmlUtilities;

namespace BatteryView.Utilities.DataPresentation
{
    /// <summary>
    /// 单元格（cell）表达模式数据表达类(继承TableModeDataPresentationUnit)
    /// </summary>
    public class CellTaleModeDataPresentationUnit : TableModeDataPresentationUnit
    {
        #region 字段定义
        /// <summary>
        /// 界面表达数据源对应的命令行执行解析模块的属性
        /// </summary>
        private const string NameofCmdUnitAttribute = "CmdUnit";
        /// <summary>
        /// 界面Table控件的某一列表达的数据源(List<object>类型）在命令行执行解析模块的MessRgxDataFieldCollection中的关键字的属性
        /// </summary>
        private const string NameofColDataSourceKeyAttribute = "ColDataSourceKey";
        /// <summary>
        /// 界面分组的属性
        /// </summary>
        private const string NameofGroupAttribute = "Group";
        /// <summary>
        /// Table表达风格属性(指定显示数据源为Mess型还是Col型)
        /// </summary>
        private const string NameofStyleAttribute = "CmdDispStyle";
        /// <summary>
        /// 界面Window窗口标题属性
        /// </summary>
        private const string NameofWindowTitleAttribute = "WindowTitle";
        /// <summary>
        /// 停靠位置属性
        /// </summary>
        private const string NameofDockAttribute = "Dock";

        /// <summary>
        ///  Table的显示刷新模式属性
        /// </summary>
        private const string NameofRefreshMode = "RefreshMode";


        /// <summary>
        /// Table类型数据显示的的“Index”列名
        /// </summary>
        private const string Index_string = "Index";
        /// <summary>
        /// Table类型数据显示的“Date/Time”列名
        /// </summary>
        private const string dateTime_string = "Date/Time";
        /// <summary>
        /// Table界面控件的数据源所对应的命令行执行解析模块名称
        /// </summary>
        private string _cmdUnitName;

        /// <summary>
        /// 采用“单元格（cell）表达模式”数据源行数除以每行数据分段数求得的单段中行数，如果有余数，则在最后一行的余数对应列的单元格中表达
        /// </summary>
        private int _nRows = -1;
        /// <summary>
        /// 采用“单元格（cell）表达模式”时界面Table控件的行集合的集体分段数
        /// </summary>
        private int _nGroups = 4;

        /// <summary>
        /// Table上显示的总行数（当记录数不能整除时，最后增加一行显示余数记录）
        /// </summary>
        private int _nTotalRows = -1;

        /// <summary>
        /// 求得“单元格（cell）表达模式”Table界面控件中的行集合时，当行数记录数不能整除时，最后剩余的余数记录数
        /// </summary>
        private int _nResidue = -1;

        /// <summary>
        /// Table界面控件对应的命令行执行解析模块
        /// </summary>
        private CmdExeAndExtUnit _cmdUnit = null;
        /// <summary>
        /// Table的表达风格
        /// </summary>
        private CmdDispStyle _style = CmdDispStyle.None;

        /// <summary>
        /// Table所在的WindowTitle上的窗口标题
        /// </summary>
        private string _windowTitle = "Window";
        /// <summary>
        /// Table所在的WindowTitle的停靠位置（默认值为Bottom）
        /// </summary>
        private DockAlignment _dockAlignMent = DockAlignment.Bottom;

        /// <summary>
        /// 界面上Table类型控件关联的命令行执行解析模块中的数据字段集的关键字与数据字段集列表中索引对应的Dictionary
        /// </summary>
        private Dictionary<string, int> _colDataSourceKeyIdxDict = new Dictionary<string, int>();
        /// <summary>
        /// Table控件显示的数据源列名集合（不考虑刷新模式）
        /// </summary>
        private List<string> _colNameList = new List<string>();

        /// <summary>
        /// 数据源总个数
        /// </summary>
        private int _nCellCount = -1;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public CellTaleModeDataPresentationUnit() : base() { }
        /// <summary>
        /// 带一个界面表达数据源属性集合的构造函数
        /// </summary>
        /// <param name="attrDict">界面上Table控件的属性集合</param>
        public CellTaleModeDataPresentationUnit(Dictionary<string, string> attrDict) : this()
        {
            // Initialize must run first, because InitializeMessStyleDataTable reads the _style,
            // _nGroups and key dictionary that it sets. No command unit is looked up here, so the
            // table has columns but no rows until InitializeDataSource is called.
            Initialize(attrDict);
            //如果是采用单元格（cell）模式显示Mess类型数据源，则采用以下函数初始化Table控件需要显示的Datatable的数据源。
            InitializeMessStyleDataTable();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 初始化界面Table控件的数据源
        /// </summary>
        public void InitializeDataSource()
        {
            // The unit is looked up by the name read in Initialize. When none is found, the
            // exception below is thrown and no style branch runs.
            _cmdUnit = CoreDataUnit.RetrieveCmdExeAndExtUnit(_cmdUnitName);
            if (null != _cmdUnit)
            {
                // Mess style needs Check before PreDisplay, because every key index stays -1 until
                // Check replaces it. Col style builds its columns here rather than in the
                // constructor, since they come from the unit's ColRgxDataFieldInfoCollection. Row,
                // None and ColAndMess leave the table as the constructor built it.
                switch (_style)
                {
                    //如果是单元格（cell）模式显示Mess类型数据源
                    case CmdDispStyle.Mess:
                        // Table控件的每一行的数据源List<object>的长度存在，且多行分别展示的每一列数据源的数目想等
                        //如果上述条件满足，则将界面Table控件的数据需求字段，在对应的命令行执行解析模块中的MessRgxDataFieldCollection集合中的索引找到，然后存储
                        Check();
                        // 根据数据源状态不同，显示在界面中分段展示的样式
                        PreDisplay();

                        break;
                    case CmdDispStyle.Col:
                        InitializeColStyleDataTable();
                        ColDataTablePreDisplay();
                        break;
                    case CmdDispStyle.Row:
                        break;
                    case CmdDispStyle.None:
                        break;
                    case CmdDispStyle.ColAndMess:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                throw new Exception("对于CellTaleModeDataPresentationUnit单元，根据配置文件中配置的'" + _cmdUnitName + "'不能找到对应的命令行执行解析模块CmdExeAndExtUnit");
            }
        }
        /// <summary>
        /// 检查数据源：Table控件的每一行的数据源List<object>的长度存在，且多行分别展示的每一列数据源的数目相等
        /// 将界面Table控件的数据需求字段，在对应的命令行执行解析模块中的MessRgxDataFieldCollection集合中的索引找到，然后存储
        /// </summary>
        private void Check()
        {
            // nCollectionCount holds the length of the last list-valued field met, with -1 meaning
            // none yet; sKey holds that field's key for the error message.
            int nLen = -1;
            int nCollectionCount = -1;
            string sKey = string.Empty;
            for (int i = 0; i < _colDataSourceKeyIdxDict.Keys.Count; i++)
            {
                // idx= dic的key获得在dict中的索引
                string key = _colDataSourceKeyIdxDict.Keys.ElementAt<string>(i);
                // Keys are matched on DataFieldInfo.Key, and FindIndex returns the first match, so
                // a key that appears twice in the collection resolves to the earlier field.
                int idx = _cmdUnit.MessRgxDataFieldInfoCollection.FindIndex((DataFieldInfo df) => df.Key == key);
                if (-1 != idx)
                {
                    // PreDisplay and Refresh reach each field through this stored index, so once
                    // Check finishes, every configured key points to a real position.
                    _colDataSourceKeyIdxDict[key] = idx;
                    var item = _cmdUnit.MessRgxDataFieldInfoCollection[idx];
                    // A field whose value is not a List<object> gets its index but is left out of
                    // the length check. Example: key A with 5 items, key B not a list and key C
                    // with 4 items; A and C are compared, 4 against 5, and the exception names C
                    // and A.
                    if (item.Value is List<object>)
                    {
                        var lstData = (List<object>)item.Value;
                        nLen = lstData.Count;
                        if (-1 != nCollectionCount)
                        {
                            if (nLen != nCollectionCount)
                            {
                                throw new Exception("关键字为：'" + key + "'的数据源的数据数目为：" + nLen.ToString() + ",与关键字为：'" + sKey + "'的数据源数目:" + nCollectionCount.ToString() + "不相等");
                            }
                        }
                        nCollectionCount = nLen;
                        sKey = key;
                    }
                }
                else
                {
                    // An unknown key stops the whole check, and the keys before it keep the
                    // indexes already stored.
                    throw new Exception("对于CellTaleModeDataPresentationUnit单元，根据配置文件中配置的'" + key + "'从命令行执行解析模块'" + _cmdUnitName + "'中不能找到'" + key + "'对应的DataFieldInfo");
                }
            }
        }

        /// <summary>
        /// 重载函数，根据指定的显示刷新模式刷新
        /// </summary>
        public override void Refresh()
        {
            // Only overwrite mode handles both styles. Accumulation appends rows for Col style
            // only, and a Mess-style table in accumulation mode is changed only by the Buffer
            // check below.
            if (TableRefreshMode.overwrite == _refreshMode)
            {
                // Clear removes the rows but keeps the columns, so the columns built by
                // InitializeMessStyleDataTable or InitializeColStyleDataTable are reused.
                _dt.Clear();
                //如果是采用分段单元格（cell）形式展现的Mess类型数据源
                if (CmdDispStyle.Mess == _style)
                {
                    // The layout reuses _nRows, _nResidue and _nTotalRows from PreDisplay instead
                    // of recounting. Each list must still hold at least the count PreDisplay saw,
                    // or the indexing below throws, and items past that count are not shown.
                    // Before PreDisplay has run, _nTotalRows is -1 and the table is only cleared.
                    for (int j = 0; j < _nTotalRows; j++)
                    {
                        DataRow dr = _dt.NewRow();
                        for (int i = 1; i <= _nResidue; i++)
                        {
                            // The numbering matches PreDisplay: nValue is a 1-based position in
                            // the lists, and the first _nResidue groups are one row longer than
                            // the rest.
                            int nValue = (i - 1) * (_nRows + 1) + 1 + j;
                            dr[Index_string + (i - 1).ToString()] = nValue;
                            for (int k = 0; k < _colDataSourceKeyIdxDict.Count; k++)
                            {
                                var pair = _colDataSourceKeyIdxDict.ElementAt(k);
                                // The column name is the key plus the 0-based group number, which
                                // is the name InitializeMessStyleDataTable gave that column.
                                dr[pair.Key + (i - 1).ToString()] = ((List<object>)_cmdUnit.MessRgxDataFieldInfoCollection[pair.Value].Value)[nValue - 1];
                            }
                        }

                        for (int i = (_nResidue + 1); i <= _nGroups; i++)
                        {
                            // The shorter groups have no entry on the extra last row, so their
                            // cells on that row stay empty.
                            if (j >= _nRows)
                            {
                                break;
                            }
                            int nValue = (_nRows + 1) * _nResidue + 1 + j + (i - _nResidue - 1) * _nRows;
                            dr[Index_string + (i - 1).ToString()] = nValue;
                            for (int k = 0; k < _colDataSourceKeyIdxDict.Count; k++)
                            {
                                var pair = _colDataSourceKeyIdxDict.ElementAt(k);
                                dr[pair.Key + (i - 1).ToString()] = ((List<object>)_cmdUnit.MessRgxDataFieldInfoCollection[pair.Value].Value)[nValue - 1];

                            }
                        }
                        _dt.Rows.Add(dr);
                    }

                }
                else if (CmdDispStyle.Col == _style)
                {
                    // Each collection in ColRgxDataFieldInfoCollectionList is one parsed record
                    // and becomes one row; empty collections add nothing.
                    for (int nIndex = 0; nIndex < _cmdUnit.ColRgxDataFieldInfoCollectionList.Count; nIndex++)
                    {
                        DataRow dr = _dt.NewRow();
                        DataFieldCollection colDataFieldColl = _cmdUnit.ColRgxDataFieldInfoCollectionList[nIndex];
                        if (colDataFieldColl.Count > 0)
                        {
                            for (int j = 0; j < _colDataSourceKeyIdxDict.Count; j++)
                            {
                                // Each value is read by the index stored for its key, not by name,
                                // so field positions in every record must match those in
                                // ColRgxDataFieldInfoCollection.
                                dr[_colDataSourceKeyIdxDict.ElementAt(j).Key] = colDataFieldColl[_colDataSourceKeyIdxDict.ElementAt(j).Value].Value;
                            }
                            _dt.Rows.Add(dr);
                        }
                    }
                }
                else
                {

                }
            }
            else if (_refreshMode == TableRefreshMode.accumulation)
            {
                if (CmdDispStyle.Col == _style)
                {
                    for (int nIndex = 0; nIndex < _cmdUnit.ColRgxDataFieldInfoCollectionList.Count; nIndex++)
                    {
                        DataRow dr = _dt.NewRow();
                        DataFieldCollection colDataFieldColl = _cmdUnit.ColRgxDataFieldInfoCollectionList[nIndex];
                        if (colDataFieldColl.Count > 0)
                        {
                            // The Index value is the row count before the add plus one, so rows
                            // are numbered 1, 2, 3 in order. Example: with Buffer 100, row 101 is
                            // added, the table is then emptied, and the next refresh starts again
                            // at 1.
                            _rowCount = _dt.Rows.Count;
                            dr[Index_string] = ++_rowCount;
                            // The time is the moment the row is added here, formatted by
                            // DateTime.ToString in the current culture; it is not taken from the
                            // parsed data.
                            dr[dateTime_string] = DateTime.Now.ToString();
                            for (int j = 0; j < _colDataSourceKeyIdxDict.Count; j++)
                            {
                                dr[_colDataSourceKeyIdxDict.ElementAt(j).Key] = colDataFieldColl[_colDataSourceKeyIdxDict.ElementAt(j).Value].Value;
                            }
                            _dt.Rows.Add(dr);
                        }
                    }
                }
                else
                {

                }
                // When the row count reaches Buffer+1 or more, all rows are dropped, also when one
                // call adds several rows and jumps past that count.
                if (DataLogInfo.Buffer + 1 <= _dt.Rows.Count)
                {
                    _dt.Rows.Clear();
                }
            }
            else
            {

            }
        }
        #region 构造函数依赖方法
        /// <summary>
        /// 根据CellTaleModeDataPresentationUnit 构造函数传递的属性集合中的设置，初始化字段
        /// </summary>
        /// <param name="attrDict">CellTaleModeDataPresentationUnit 构造函数传递的属性集合</param>
        internal void Initialize(Dictionary<string, string> attrDict)
        {
            string sourceKey = string.Empty;
            // The two delimiters are the ASCII comma and the full-width comma, so either can
            // separate the keys.
            string[] sArrDelimiter = new string[] { ",", "，" };


            //检查attrDict中的各个属性值是否为空，如果为空则运行异常。否则，赋值变量
            XmlUtilities.XmlUtilities.CheckAttriVal<string>(attrDict, NameofCmdUnitAttribute, out _cmdUnitName, string.Empty, false);

            // 如果界面Table的一列的数据来源的命令行执行解析模块中的数据字段关键字不为空，可能是列表，也可能是单个数据字段
            // 检查获得的关键字可能是由逗号分隔的数据源，去重后，保存在字符串数组中
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, NameofColDataSourceKeyAttribute, out sourceKey, true))
            {
                // Keys are split on either comma and empty pieces are dropped, but spaces are
                // kept, so "A, B" gives the keys "A" and " B".
                string[] sArr = sourceKey.Split(sArrDelimiter, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < sArr.Length; i++)
                {
                    //这里对字符串数组做了去重处理，同时查找是否保存过，如果保存过结合
                    if (!_colDataSourceKeyIdxDict.Keys.Contains(sArr[i]))
                    {
                        // Each new key starts at index -1, which Check (Mess) or
                        // InitializeColStyleDataTable (Col) later replaces. Example: "V,T,V" adds
                        // V and T once each, in that order.
                        _colDataSourceKeyIdxDict.Add(sArr[i], -1);
                    }
                }
            }

            // 对于单元格（cell）模式Table界面控件，如果没有设置分段显示的段数，则默认为4段
            XmlUtilities.XmlUtilities.CheckAttriVal<int>(attrDict, NameofGroupAttribute, out _nGroups, 4, true);
            //界面Table的表达风格
            XmlUtilities.XmlUtilities.CheckAttriVal<CmdDispStyle>(attrDict, NameofStyleAttribute, out _style, CmdDispStyle.None, false);

            //不检查属性是否为空，但是检查后进行赋值处理
            XmlUtilities.XmlUtilities.CheckAttriVal<string>(attrDict, NameofWindowTitleAttribute, out _windowTitle, "Window", true);
            XmlUtilities.XmlUtilities.CheckAttriVal<DockAlignment>(attrDict, NameofDockAttribute, out _dockAlignMent, DockAlignment.Bottom, true);
            // _refreshMode is the base-class field, and InitializeColStyleDataTable,
            // ColDataTablePreDisplay and Refresh all branch on it.
            XmlUtilities.XmlUtilities.CheckAttriVal<TableRefreshMode>(attrDict, NameofRefreshMode, out _refreshMode, TableRefreshMode.overwrite, true);
        }
        /// <summary>
        /// 初始化Datatable
        /// </summary>
        internal void InitializeDataTable()
        {

        }
        /// <summary>
        /// 初始化需要在界面上Table控件上显示的数据源
        /// </summary>
        internal void InitializeMessStyleDataTable()
        {
            // Rows and columns are cleared first so the table is rebuilt from scratch. Only Mess
            // style adds columns, so for any other style the table ends with none.
            _dt.Clear();
            _dt.Columns.Clear();
            _dt.Rows.Clear();
            for (int i = 0; i < this._nGroups; i++)
            {
                if (CmdDispStyle.Mess == _style)
                {
                    //多列的界面显示，先添加Index列
                    _dt.Columns.Add(Index_string + i.ToString());
                    // With keys V and T and 4 groups, the columns are Index0, V0, T0, Index1, V1,
                    // T1 and so on up to T3. PreDisplay and Refresh write to exactly these names.
                    for (int j = 0; j < _colDataSourceKeyIdxDict.Count; j++)
                    {
                        //每一个多列的界面显示，都添加相应的每一列中希望显示的数据源的列名称（Dictionary中的key）
                        _dt.Columns.Add(_colDataSourceKeyIdxDict.ElementAt(j).Key + i.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// 初始化列数据目标格式DataTable
        /// </summary>
        internal void InitializeColStyleDataTable()
        {
            _dt.Clear();
            _dt.Columns.Clear();
            _dt.Rows.Clear();

            // Index and Date/Time exist only in accumulation mode and are not in the key
            // dictionary, so the key-driven loops never write them; Refresh fills them itself.
            if (_refreshMode == TableRefreshMode.accumulation)
            {
                _dt.Columns.Add(Index_string);
                _dt.Columns.Add(dateTime_string);
            }

            // Only fields marked WillShow get columns, in collection order. Each column is named
            // after the field's Name, and the dictionary uses the same Name as its key.
            for (int i = 0; i < _cmdUnit.ColRgxDataFieldInfoCollection.Count; i++)
            {
                var item = _cmdUnit.ColRgxDataFieldInfoCollection[i];
                if (item.WillShow)
                {
                    // Each shown field gets its index and a column the first time its name is met,
                    // whether its key came from the configuration (index still -1) or not.
                    if (false == _dt.Columns.Contains(item.Name))
                    {
                        // Because the dictionary is keyed by Name, a configured key gets an index
                        // here only when it equals the Name of some shown field.
                        _colDataSourceKeyIdxDict[item.Name] = i;
                        _dt.Columns.Add(item.Name);
                    }
                }
            }
        }
        /// <summary>
        /// 初始化行数据目标格式DataTable(暂时省略）
        /// </summary>
        internal void InitializeRowStyleDataTable()
        {

        }
        /// <summary>
        /// 在需要的界面上预显示的界面样式(Mess类型数据源,CellTale展现）
        /// </summary>
        internal void PreDisplay()
        {
            //根据配置文件，假定界面表格需要表达的数据源的理想的数据记录数等于第一个数据源的记录数
            DataFieldInfo field = _cmdUnit.MessRgxDataFieldInfoCollection[_colDataSourceKeyIdxDict.ElementAt(0).Value];
            // The record count comes from the first key alone, since Check has already made every
            // list-valued key the same length. ElementAt(0) above needs at least one configured
            // key. If the field is not ValueValid, _nCellCount keeps its earlier value; while that
            // value is -1, no rows are built.
            if (field.ValueValid)
            {
                // The first key's value must be a List<object> here, or the cast throws.
                List<object> lst = (List<object>)field.Value;
                _nCellCount = lst.Count;
            }
            //如果有数据源，则进行Table类型界面界面表达的分段行数记录数，最后一行记录一般有余数的计算处理

            if (-1 != _nCellCount)
            {
                //求得每段理论上的记录数
                _nRows = _nCellCount / _nGroups;
                //求得如果不能整除，那么余数表述的记录数
                _nResidue = _nCellCount % _nGroups;
                //求得列表显示的理论上总行数
                _nTotalRows = _nRows + (_nResidue == 0 ? 0 : 1);
                //每次显示列表前，清空数据
                _dt.Clear();
                //分别进行
                for (int j = 0; j < _nTotalRows; j++)
                {
                    // Cells fill column-wise across the groups. Example: 10 records in 4 groups
                    // give _nRows 2, _nResidue 2 and _nTotalRows 3. Groups 1 and 2 hold records
                    // 1-3 and 4-6, groups 3 and 4 hold 7-8 and 9-10, and the third row has cells
                    // only in groups 1 and 2. With 8 records the residue is 0, the first loop is
                    // skipped and each group holds 2. A _nGroups of 0 makes the division above
                    // throw.
                    DataRow dr = _dt.NewRow();
                    for (int i = 1; i <= _nResidue; i++)
                    {
                        // Group i (1-based) inside the residue starts at (i-1)*(_nRows+1)+1.
                        // nValue is 1-based, hence the -1 when indexing the list.
                        int nValue = (i - 1) * (_nRows + 1) + 1 + j;
                        dr[Index_string + (i - 1).ToString()] = nValue;
                        // _colNameList is filled only while the first row is built, once per
                        // group: Index, then each key's ColName, in the same order as that group's
                        // columns.
                        if (j == 0)
                        {
                            _colNameList.Add(Index_string);
                        }
                        for (int k = 0; k < _colDataSourceKeyIdxDict.Count; k++)
                        {
                            var pair = _colDataSourceKeyIdxDict.ElementAt(k);
                            dr[pair.Key + (i - 1).ToString()] = ((List<object>)_cmdUnit.MessRgxDataFieldInfoCollection[pair.Value].Value)[nValue - 1];
                            if (j == 0)
                            {
                                _colNameList.Add(_cmdUnit.MessRgxDataFieldInfoCollection[pair.Value].ColName);
                            }
                        }
                    }

                    for (int i = (_nResidue + 1); i <= _nGroups; i++)
                    {
                        // With fewer records than groups, _nRows is 0, so these groups break on
                        // the first row and get neither cells nor names in _colNameList. Example:
                        // 3 records in 4 groups give one row with groups 1 to 3 filled.
                        if (j >= _nRows)
                        {
                            break;
                        }
                        // Groups after the residue start once the (_nRows+1)*_nResidue records of
                        // the longer groups are used, and each holds _nRows records. Example with
                        // 10 records in 4 groups: group 3 starts at 3*2+1+0 = 7 and group 4 at
                        // 6+1+0+2 = 9.
                        int nValue = (_nRows + 1) * _nResidue + 1 + j + (i - _nResidue - 1) * _nRows;
                        dr[Index_string + (i - 1).ToString()] = nValue;
                        if (j == 0)
                        {
                            _colNameList.Add(Index_string);
                        }
                        for (int k = 0; k < _colDataSourceKeyIdxDict.Count; k++)
                        {
                            var pair = _colDataSourceKeyIdxDict.ElementAt(k);
                            dr[pair.Key + (i - 1).ToString()] = ((List<object>)_cmdUnit.MessRgxDataFieldInfoCollection[pair.Value].Value)[nValue - 1];
                            if (j == 0)
                            {
                                _colNameList.Add(_cmdUnit.MessRgxDataFieldInfoCollection[pair.Value].ColName);
                            }
                        }
                    }
                    _dt.Rows.Add(dr);
                }
            }
        }

        internal void ColDataTablePreDisplay()
        {
            // The rows and the name list are rebuilt from scratch, while the columns made by
            // InitializeColStyleDataTable stay.
            _dt.Clear();
            _colNameList.Clear();

            for (int i = 0; i < _cmdUnit.ColRgxDataFieldInfoCollectionList.Count; i++)
            {
                DataFieldCollection eachRecordData = _cmdUnit.ColRgxDataFieldInfoCollectionList[i];
                // A record with fewer fields than there are configured keys is skipped.
                if (eachRecordData.Count >= _colDataSourceKeyIdxDict.Count)
                {
                    DataRow dr = _dt.NewRow();
                    // Header names come only from the first record that passes the count check. In
                    // accumulation mode they start with Index and Date/Time, and later records
                    // only add rows.
                    bool bAdd = (0 == _colNameList.Count);
                    if (TableRefreshMode.accumulation == _refreshMode && bAdd)
                    {
                        _colNameList.Add(Index_string);
                        _colNameList.Add(dateTime_string);
                    }
                    for (int j = 0; j < _colDataSourceKeyIdxDict.Count; j++)
                    {
                        if (bAdd)
                        {
                            _colNameList.Add(eachRecordData[_colDataSourceKeyIdxDict.ElementAt(j).Value].ColName);
                        }
                        // Each cell is read through the index stored for its key and written to
                        // the column named after that key.
                        dr[_colDataSourceKeyIdxDict.ElementAt(j).Key] = eachRecordData[_colDataSourceKeyIdxDict.ElementAt(j).Value].Value;
                    }
                    _dt.Rows.Add(dr);
                }
            }
        }

        #endregion

        /// <summary>
        /// Table控件打开Tab界面的标题
        /// </summary>
        public string WindowTitle
        {
            // Set in Initialize; "Window" is used when the field keeps its initial value.
            get { return _windowTitle; }
        }
        /// <summary>
        /// Table控件打开的Window界面的停靠位置
        /// </summary>
        public DockAlignment Dock
        {
            get { return _dockAlignMent; }
        }
        /// <summary>
        /// Table控件的数据源（DataTable类型）
        /// </summary>
        public DataTable DataSource
        {
            get
            {
                // The live table is returned, so rows that Refresh and the pre-display methods add
                // or clear show through this reference.
                return _dt;
            }
        }
        /// <summary>
        /// Table控件的表格列名集合
        /// </summary>
        public List<string> ColNameList
        {
            // This is the same list instance that PreDisplay or ColDataTablePreDisplay fills.
            get { return _colNameList; }
        }

        /// <summary>
        /// Table控件的属性字段_refreshMode的get方法（判断列表显示刷新方式）
        /// </summary>
        public TableRefreshMode RefreshMode
        {
            get
            {
                return _refreshMode;
            }
        }
        #endregion
    }
}
