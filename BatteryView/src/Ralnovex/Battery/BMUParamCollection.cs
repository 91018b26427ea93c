/*
 * Holds every BMU parameter group in configuration order and tracks the state of the current
 * parameter operation. InitialBmuParams builds the groups from an XML file through the static
 * XmlUtilities helpers, one group per returned element name, with that element's Item children as
 * parameters. GetParamItem maps a flat position over all groups to one parameter and remembers it
 * as the current setting. OperateResult records success or failure per operation type, keyed by
 * ParamOpType.
 */
using System;
using System.Collections.Generic;
using XmlUtilities;


namespace Ralnovex.Battery
{
    // 参数选择条目的组成


    // 参数组 主要用于参数上位机界面的设计
    public class BMUParamCollection : List<BMUParamItemCollection>
    {
        /// <summary>
        /// Stays -1 until GetParamItem first runs; after that it holds the last flat index
        /// requested.
        /// </summary>
        private int _index = -1; //上一次设置所指向GUI的index
        private bool _isSetAll;
        private bool _isLoaded = false;
        private BMUParamterItem _itemCurrentSetting;
        private ParamOperationType _optype; //指向当前操作的类型
        // 参数操作结果词典，true为成功，false为失败
        private Dictionary<ParamOperationType, bool> _dictParamOperationResult = new Dictionary<ParamOperationType, bool>();

        public int Index => _index;


        public bool IsSetAll
        {
            get
            {
                return _isSetAll;
            }
            set
            {
                _isSetAll = value;
            }
        }

        public bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            set
            {
                _isLoaded = value;
            }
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

        /// <summary>
        /// Reads and writes the entry for the current ParamOpType. The constructor pre-fills one
        /// entry per enum name, but a dictionary assigned through DictParamOperationResult must
        /// hold the key itself, or the getter throws KeyNotFoundException.
        /// </summary>
        public bool OperateResult
        {
            get
            {
                return _dictParamOperationResult[_optype];
            }
            set
            {
                _dictParamOperationResult[_optype] = value;
            }
        }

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

        public BMUParamterItem CurrentSettingParamItem => _itemCurrentSetting;

        public BMUParamCollection()
        {
            InitializeOpDict();
        }

        /// <summary>
        /// 初始化操作词典
        /// </summary>
        private void InitializeOpDict()
        {
            // Each operation type starts as failed (false), so OperateResult can be read before
            // any result is recorded.
            _dictParamOperationResult.Clear();
            foreach (string optype in Enum.GetNames(typeof(ParamOperationType)))
            {
                _dictParamOperationResult.Add((ParamOperationType)Enum.Parse(typeof(ParamOperationType), optype), false);
            }
        }

        /// <summary>
        /// 复制BMU参数数据，深拷贝
        /// </summary>
        /// <returns>拷贝后的参数组</returns>
        public BMUParamCollection Copy()
        {
            // Only the groups are copied; the index, flags, current item and operation type
            // restart at their defaults, and every result is false again.
            BMUParamCollection paramCollection = new BMUParamCollection();
            //初始化组
            paramCollection.Clear();
            for (int i = 0; i < this.Count; ++i)
            {
                paramCollection.Add(this[i].Copy());
            }
            return paramCollection;
        }
        /// <summary>
        /// 初始化BMU参数组，只有配置文件才配置
        /// </summary>
        /// <param name="filename">配置文件</param>
        public void InitialBmuParams(string filename)
        {
            // The lookups below read from the file loaded here through the static helpers, so the
            // load must come first.
            XmlUtilities.XmlUtilities.LoadXmlFile(filename);

            //Console等
            List<string> lstCatName = new List<string>();
            XmlUtilities.XmlUtilities.GetElementNodesName(1, ref lstCatName);
            for (int i = 0; i < lstCatName.Count; ++i)
            {
                string settingitemname = lstCatName[i];
                //设置参数堆属性值并进行存储
                Dictionary<string, string> settingAttrDict = new Dictionary<string, string>();
                XmlUtilities.XmlUtilities.GetNodesAttrInfos(settingitemname, ref settingAttrDict);
                BMUParamItemCollection setting = new BMUParamItemCollection(settingAttrDict);
                //从每个设置中提取参数，参数属性值设置为正则命名组
                List<Dictionary<string, string>> itemAttrDictList = new List<Dictionary<string, string>>();
                XmlUtilities.XmlUtilities.GetNodesAttrInfos(settingitemname, "Item", ref itemAttrDictList);
                // The element name becomes the group's category.
                setting.InitialBmuParamCollection(settingitemname, "", itemAttrDictList);
                Add(setting);
            }
        }


        /// <summary>
        /// 术理方法：后续不要随意修改条目顺序，否则需要联动修改。
        /// </summary>
        /// <param name="index">全部参数中的序号</param>
        /// <returns>对应的参数</returns>
        public BMUParamterItem GetParamItem(int index)
        {
            int subtotal = 0;
            int total = 0;
            int settingindex = 0;
            for (int i = 0; i < this.Count; ++i)
            {
                if (i > 0)
                {
                    subtotal += this[i - 1].Count;
                }
                total += this[i].Count;
                if (index < total)
                {
                    settingindex = i;
                    break;
                }
            }
            // Stored so that Index and CurrentSettingParamItem report the last item fetched.
            _index = index;
            _itemCurrentSetting = this[settingindex][index - subtotal];
            return _itemCurrentSetting;
        }
    }
}
