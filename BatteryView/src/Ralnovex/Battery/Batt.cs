/*
 * Holds display records for power cabinets, modules and cells, and builds the BMU parameter set
 * from an XML file embedded in the assembly. The BMUParameter constructor parses that file once.
 * It creates one BMUParamterItem per child element of the root and keys each item by ParamType.
 * Callers pick an item by position with GetParamItem(int), which also stores that position for
 * GetParamType and the parameterless GetParamItem to reuse. A second dictionary records a success
 * flag for each operation type, read and written through the currently selected ParamOpType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

//综合数据

namespace Ralnovex.Battery
{
    /// <summary>
    /// Every field is text, so a reading that has not been filled in shows the placeholder "-".
    /// </summary>
    public class PwrsData
    {
        public string nIndex = "-";         // 功率柜索引
        public string Voltage = "-";        //    6：  电压值(mV)
        public string Current = "-";        //    7：  电流值(mA)
        public string Temperature = "-";    //    8:   室内温度(℃)
        public string TempLow = "-";        //    9:   温度最小值(℃)
        public string TempHigh = "-";       //    10:  温度最大值(℃)
        public string VolLow = "-";         //    11:  本设备电压 - 从设备电压最小值（只有主控模块生效） (mV)
        public string VolHigh = "-";        //    12:  本设备电压 - 从设备电压最大值（只有主控模块生效）
        /// <summary>
        /// Unlike the other fields, the base status starts as "Absent" rather than "-".
        /// </summary>
        public string BaseStatus = "Absent";
        public string VolStatus = "-";      //    14:  电压报警状态
        public string CurrStatus = "-";     //    15:  电流报警状态
        public string TempStatus = "-";     //    16:  温度报警状态
        public string Percent = "-";        //    17:  充电进度百分比
        public string CurrLimit = "-";      //    18： 当前允许充电电流（A）
        public string Time = "-";           //    19： 预计T时间（min）
        // 0X8020参数
        public string B_V_St = "-";         //    20. 电池簇电压高压/低压告警
        public string B_T_St1 = "-";        //    21. 电池簇温度高告警
        public string B_T_St2 = "-";        //    22. 电池簇温度低告警

        public PwrsData()
        {
        }
    }

    public class ModuleData
    {
        public int Voltage;
        public int Current;
        public int Temperature;
        public int Capacity;
        public string strBasicState;
        public string strVoltageState;
        public string strCurrentState;
        public string strTemperatureState;
    }

    public class SystemAuxiInfo
    {
        public SystemAuxiInfo()
        { }
    }

    /// <summary>
    /// Unlike ModuleData, Capacity is text here while the other readings are integers.
    /// </summary>
    public class CellData
    {
        public int Voltage;
        public int Current;
        public int Temperature;
        public string Capacity;
        public int Soc;
        public string strVoltageState;
        public string strTemperatureState;
    }

    public class BMUParameter
    {
        #region 私有变量
        private int _index;
        /// <summary>
        /// Only InitialBmuParams fills this dictionary. An entry's position in its enumeration is
        /// the index that GetParamItem and GetParamType use.
        /// </summary>
        private Dictionary<ParamType, BMUParamterItem> _dictParamItems = new Dictionary<ParamType, BMUParamterItem>();
        /// <summary>
        /// Holds one success flag per operation type. Entries appear only when OperateResult is
        /// assigned or the whole dictionary is replaced through its setter.
        /// </summary>
        private Dictionary<ParamOperationType, bool> _dictParamOperationResult = new Dictionary<ParamOperationType, bool>();
        #endregion

        #region 迭代属性
        /// <summary>
        /// 参数索引
        /// </summary>
        public int Index
        {
            get { return _index; }
        }
        private bool _isSetAll;
        /// <summary>
        /// 参数设置所有
        /// </summary>
        public bool IsSetAll
        {
            get { return _isSetAll; }
            set { _isSetAll = value; }
        }
        public Dictionary<ParamType, BMUParamterItem> DictParamItems
        {
            get { return _dictParamItems; }
        }
        public Dictionary<ParamOperationType, bool> DictParamOperationResult
        {
            get
            {
                return _dictParamOperationResult;
            }

            set
            {
                _dictParamOperationResult = value;
            }
        }
        private ParamOperationType _optype=new ParamOperationType();
        /// <summary>
        /// 参数操作类型
        /// </summary>
        public ParamOperationType ParamOpType
        {
            get
            {
                return _optype;
            }

            set
            {
                _optype = value;
            }
        }
        /// <summary>
        /// Reads or writes the flag for the current ParamOpType, so set ParamOpType first. Reading
        /// before any flag was stored for that type throws KeyNotFoundException, while writing adds
        /// the entry if it is absent.
        /// </summary>
        public bool OperateResult
        {
            get {
                return _dictParamOperationResult[_optype];
            }

            set {
                _dictParamOperationResult[_optype] = value;
            }
        }
        #endregion

        /// <summary>
        /// Parsing runs on every construction, so each instance builds its own item set from the
        /// same embedded XML.
        /// </summary>
        public BMUParameter()
        {
            InitialBmuParams();
        }


        #region 私有方法
        /// <summary>
        /// 初始化Bmu从机的所有参数
        /// </summary>
        private void InitialBmuParams()
        {
            // The embedded resource must exist under exactly this name for parsing to proceed.
            System.IO.Stream resourceStream = GetType().Assembly.GetManifestResourceStream("BatteryView.ParameterConfig.xml");
            XmlTextReader xmlReader = new XmlTextReader(resourceStream);
            xmlReader.XmlResolver = null;
            // Disposing the reader at the end, or when parsing throws, also closes the stream.
            using (xmlReader)
            while (xmlReader.Read())
            {
                int depth = xmlReader.Depth;
                XmlNodeType nType = xmlReader.NodeType;
                switch (depth)
                {
                    default:
                        break;
                    case 0:
                        break;
                    // Only depth-1 nodes, the children of the root element, become parameters; the
                    // root and anything nested deeper is skipped.
                    case 1:
                        BMUParamterItem paramItem = new BMUParamterItem();
                        if (nType == XmlNodeType.Element)
                        {
                           
                            xmlReader.MoveToContent();
                            string curValue = xmlReader.Value;
                            int count = xmlReader.AttributeCount;
                            string[] attrArray = new string[count];

                            // Attributes go into the shared static DictTempParamAttr, which
                            // InitializeBMUParamterItem presumably reads from, so that dictionary
                            // has to be filled before the call below. An attribute missing from
                            // one element keeps the value left by the previous element.
                            foreach (string key in BMUParamterItem.ParamItemAttr)
                            {
                                if (xmlReader.MoveToAttribute(key))
                                    BMUParamterItem.DictTempParamAttr[key] = xmlReader.Value;
                            }
                            // The key comes from the first entry in DictTempParamAttr's
                            // enumeration. Its value must match a ParamType member name, or
                            // Enum.Parse throws and the constructor fails.
                            ParamType pType = (ParamType)Enum.Parse(typeof(ParamType),
                                     BMUParamterItem.DictTempParamAttr.First().Value.ToString());

                            paramItem.InitializeBMUParamterItem();
                            // Add throws ArgumentException if two elements resolve to the same
                            // ParamType, so each type may appear only once in the XML.
                            _dictParamItems.Add(pType, paramItem);
                        }
                        break;
                }
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Stores the position so that later GetParamType and GetParamItem() calls refer to the
        /// same entry. An index outside 0 to Count-1 makes ElementAt throw
        /// ArgumentOutOfRangeException. For example, GetParamItem(2) followed by GetParamType()
        /// returns the key of the third entry.
        /// </summary>
        public BMUParamterItem GetParamItem(int index)
        {
            _index = index;
            return _dictParamItems.ElementAt(index).Value;
        }
        /// <summary>
        /// Uses the position stored by the last GetParamItem(int) call. Before any such call that
        /// position is 0, the first entry.
        /// </summary>
        public ParamType GetParamType()
        {
            return _dictParamItems.ElementAt(_index).Key;
        }
        /// <summary>
        /// Returns the same item as the last GetParamItem(int) call without changing the stored
        /// position.
        /// </summary>
        public BMUParamterItem GetParamItem()
        {
            return _dictParamItems.ElementAt(_index).Value;
        }


        #endregion
    }

}
