/*
 * Reads indicator groups from the Config/Indicator section of an XML file, links each indicator to
 * the parsed fields of its command unit, then updates or places the indicators.
 * InitializeInidcatorList must run first: it fills the three lists and checks that dynamic
 * ProtectAlarm indicators sharing a bit offset share no device. InitializeIndicatorDataSource then
 * gives each indicator its field collection and field index from CoreDataUnit's command units.
 * ShowIndicator updates the General and Appendix indicators, and AddOrRemoveIndicator adds or
 * removes the ProtectAlarm labels in a TableLayoutPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using XmlUtilities;

namespace BatteryView.Utilities.DataPresentation
{
    /// <summary>
    /// Holds three indicator lists read from the configuration file. General and Appendix hold
    /// FixedIndicator items, ProtectAlarm holds DynamicIndicator items. A list stays empty until its
    /// group appears in the file.
    /// </summary>
    public class IndicatorDataPresentationUnit : DataPresentationUnit
    {
        #region 字段定义
        /// <summary>
        /// 指示灯模块的配置的xml配置文件的节点路径
        /// </summary>
        protected const string INDICATOR_PATH = "Config/Indicator";
        /// <summary>
        /// 指示灯组的名称属性
        /// </summary>
        protected const string NameofIndicatorGroupAttribute = "Name";

        /// <summary>
        /// 常规项指示灯组
        /// </summary>
        protected const string NameofGeneralIndicatorGroup = "General";
        /// <summary>
        /// 附加项指示灯组
        /// </summary>
        protected const string NameofAppendixIndicatorGroup = "Appendix";
        /// <summary>
        ///保护与报警项指示灯组
        /// </summary>
        protected const string NameofProtectAlarmIndicatorGroup = "ProtectAlarm";


        /// <summary>
        /// 常规项列表
        /// </summary>
        private List<Indicator> _generalIndicatorList = new List<Indicator>();
        /// <summary>
        /// 附加项列表
        /// </summary>
        private List<Indicator> _appendixIndicatorList = new List<Indicator>();
        /// <summary>
        /// 保护与报警项列表
        /// </summary>
        private List<Indicator> _protectAlarmIndicatorList = new List<Indicator>();

        #endregion



        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public IndicatorDataPresentationUnit() : base()
        {
        }
        #endregion


        #region 方法
        /// <summary>
        /// 根据xml配置文件初始化涉及指示灯表达集合的各种指示灯列表
        /// </summary>
        /// <param name="filName">配置文件路径+配置文件名</param>

        public void InitializeInidcatorList(string filName)
        {
            // The node lookup below takes only a path, not a file name, and it runs after this
            // file has been loaded.
            XmlUtilities.XmlUtilities.LoadXmlFile(filName);

            List<XmlUtilities.ElementAttr> listAttr = new List<ElementAttr>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos(INDICATOR_PATH, ref listAttr);

            foreach (var elementAttr in listAttr)
            {
                string indicatorGroupName = string.Empty;
                XmlUtilities.XmlUtilities.CheckAttriVal<string>(elementAttr.AttrValDict, NameofIndicatorGroupAttribute, out indicatorGroupName, string.Empty, false);
                // Group names are compared exactly, so letter case matters, and an element with
                // any other Name is skipped. If the same group appears twice, the later element
                // replaces the earlier list instead of adding to it.
                if (NameofGeneralIndicatorGroup == indicatorGroupName)
                {
                    _generalIndicatorList = new List<Indicator>();
                    foreach (var IndicatorElementAttr in elementAttr.ElementAttrList)
                    {
                        _generalIndicatorList.Add(new FixedIndicator(IndicatorElementAttr));
                    }
                }
                else if (NameofAppendixIndicatorGroup == indicatorGroupName)
                {
                    _appendixIndicatorList = new List<Indicator>();
                    foreach (var IndicatorElementAttr in elementAttr.ElementAttrList)
                    {
                        _appendixIndicatorList.Add(new FixedIndicator(IndicatorElementAttr));
                    }
                }
                else if (NameofProtectAlarmIndicatorGroup == indicatorGroupName)
                {
                    _protectAlarmIndicatorList = new List<Indicator>();
                    foreach (var IndicatorElementAttr in elementAttr.ElementAttrList)
                    {
                        // General and Appendix children are always built as FixedIndicator and
                        // ProtectAlarm children as DynamicIndicator, whatever attributes each
                        // child carries.
                        _protectAlarmIndicatorList.Add(new DynamicIndicator(IndicatorElementAttr));
                    }
                }
                else
                {
                }
            }


            // If the configuration has no ProtectAlarm group, the list is empty and no check runs.
            List<int> bitOffsetList = new List<int>();
            // Offsets are deduplicated below so that the lights of each offset are checked once,
            // however many lights share it.
            List<int> bitOffsetListWithoutDuplicates;
            //获得所有指示灯中所有（动态）指示灯，然后获得所有可能的BitOffset列表
            foreach (var item in _protectAlarmIndicatorList)
            {
                // ProtectAlarm holds only DynamicIndicator items as filled above; the type test
                // guards the cast.
                if (item is DynamicIndicator)
                {
                    var dynIndicator = (DynamicIndicator)item;
                    bitOffsetList.Add(dynIndicator.BitOffset);
                }
            }
            //对bitOffsetList去重
            bitOffsetListWithoutDuplicates = bitOffsetList.Distinct().ToList();
            //按照去重后的bitOffset列表，分别找到动态指示灯中指定bitOffset的灯，分别获得他们的Device集合；然后检查
            //如果有一个bitOffset的多个灯关联的Device相同，或者一个bitOffset的多个灯关联的Device有重复
            //则抛出异常
            foreach (int bitOffset in bitOffsetListWithoutDuplicates)
            {
                // Collects the device arrays of every dynamic light that uses the current bit
                // offset, one array per light. A light without Device has no array to compare.
                List<string[]> deviceListArr = new List<string[]>();
                foreach (var itemDyIndicator in _protectAlarmIndicatorList)
                {
                    if (itemDyIndicator is DynamicIndicator)
                    {
                        var dynIndicator = (DynamicIndicator)itemDyIndicator;
                        if (dynIndicator.BitOffset == bitOffset && null != dynIndicator.Dev)
                        {
                            deviceListArr.Add(dynIndicator.Dev);
                        }
                    }
                }

                // Distinct compares whole device arrays with the given comparer. If it counts any
                // two arrays of this offset as equal, the distinct count drops below the array
                // count and loading fails.
                var retDistinct = deviceListArr.Distinct(new StringComparer());
                //如果同一BitOffset的多个动态指示灯的Device相同，则认为配置文件错误
                if (retDistinct.Count() != deviceListArr.Count)
                {
                    throw new Exception("同一BitOffset的控件的Device相同");
                }
                // Every device of each array is searched for in every other array of the same
                // offset. Example: two lights at offset 3 with devices {A, B} and {B, C} throw and
                // name B, while lights at different offsets may share devices.
                for (int i = 0; i < deviceListArr.Count; i++)
                {
                    var devices = deviceListArr[i];
                    foreach (var item in devices)
                    {
                        for (int j = 0; j < deviceListArr.Count; j++)
                        {
                            if (j != i)
                            {
                                if (deviceListArr[j].Contains(item))
                                {
                                    throw new Exception("同一BitOffset的控件的Device元素有重复:" + item);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// “常规项”指示灯列表
        /// </summary>
        public List<Indicator> GeneralIndicatorList
        {
            // InitializeInidcatorList assigns a new list when it meets the group, so a reference
            // taken before a reload no longer points to the live list.
            get { return _generalIndicatorList; }
        }
        /// <summary>
        /// “附件项”指示灯列表
        /// </summary>
        public List<Indicator> AppendixIndicatorList
        {
            get { return _appendixIndicatorList; }
        }
        /// <summary>
        /// “保护/报警项”指示灯列表
        /// </summary>
        public List<Indicator> ProtectAlarmIndicatorList
        {
            get { return _protectAlarmIndicatorList; }
        }
        /// <summary>
        /// 初始化所有指示灯列表中命令行执行解析集合参数，和每一类列表中指示灯需要的字明名称在对应的参数列表中的位置序号（从0开始）
        /// </summary>
        public void InitializeIndicatorDataSource()
        {
            // A group missing from the file leaves its list empty. Each light's CmdUnitName is
            // looked up by name, and lights with no matching unit are left unchanged.
            foreach (var ind in _generalIndicatorList)
            {
                // FindIndex returns the first command unit with the matching Name, so two units
                // with the same name resolve to the earlier one.
                int idx = CoreDataUnit.ListCmdExeAndExtUnit.FindIndex((CmdExeAndExtUnit cmdUnit) => cmdUnit.Name == ind.CmdUnitName);
                if (-1 != idx)
                {
                    var cmdExeAndExtUnit = CoreDataUnit.ListCmdExeAndExtUnit[idx];
                    // Mess and Row styles take the unit's matching field collection, and Col sets
                    // DfCollection to null, which skips the FieldIdx lookup. Any other style keeps
                    // whatever DfCollection the light already had.
                    switch (ind.Style)
                    {
                        case CmdDispStyle.Mess:
                            ind.DfCollection = cmdExeAndExtUnit.MessRgxDataFieldInfoCollection;
                            break;
                        case CmdDispStyle.Row:
                            ind.DfCollection = cmdExeAndExtUnit.RowRgxDataFieldInfoCollection;
                            break;
                        case CmdDispStyle.Col:
                            ind.DfCollection = null;
                            break;
                        default:
                            break;
                    }

                    if (null != ind.DfCollection)
                    {
                        // FieldIdx becomes the position of the first field whose Key equals
                        // FieldKey, or -1 when no field matches.
                        ind.FieldIdx = ind.DfCollection.FindIndex((DataFieldInfo fieldInfo) => fieldInfo.Key == ind.FieldKey);
                    }
                }
            }

            foreach (var ind in _appendixIndicatorList)
            {
                // This is the same unit and field lookup as for the General list, applied to the
                // Appendix lights.
                int idx = CoreDataUnit.ListCmdExeAndExtUnit.FindIndex((CmdExeAndExtUnit cmdUnit) => cmdUnit.Name == ind.CmdUnitName);
                if (-1 != idx)
                {
                    var cmdExeAndExtUnit = CoreDataUnit.ListCmdExeAndExtUnit[idx];
                    switch (ind.Style)
                    {
                        case CmdDispStyle.Mess:
                            ind.DfCollection = cmdExeAndExtUnit.MessRgxDataFieldInfoCollection;
                            break;
                        case CmdDispStyle.Row:
                            ind.DfCollection = cmdExeAndExtUnit.RowRgxDataFieldInfoCollection;
                            break;
                        case CmdDispStyle.Col:
                            ind.DfCollection = null;
                            break;
                        default:
                            break;
                    }

                    if (null != ind.DfCollection)
                    {
                        ind.FieldIdx = ind.DfCollection.FindIndex((DataFieldInfo fieldInfo) => fieldInfo.Key == ind.FieldKey);
                    }
                }
            }

            foreach (var ind in _protectAlarmIndicatorList)
            {
                // This is the same lookup again for the ProtectAlarm lights, which
                // AddOrRemoveIndicator later shows or hides.
                int idx = CoreDataUnit.ListCmdExeAndExtUnit.FindIndex((CmdExeAndExtUnit cmdUnit) => cmdUnit.Name == ind.CmdUnitName);
                if (-1 != idx)
                {
                    var cmdExeAndExtUnit = CoreDataUnit.ListCmdExeAndExtUnit[idx];
                    switch (ind.Style)
                    {
                        case CmdDispStyle.Mess:
                            ind.DfCollection = cmdExeAndExtUnit.MessRgxDataFieldInfoCollection;
                            break;
                        case CmdDispStyle.Row:
                            ind.DfCollection = cmdExeAndExtUnit.RowRgxDataFieldInfoCollection;
                            break;
                        case CmdDispStyle.Col:
                            ind.DfCollection = null;
                            break;
                        default:
                            break;
                    }

                    if (null != ind.DfCollection)
                    {
                        ind.FieldIdx = ind.DfCollection.FindIndex((DataFieldInfo fieldInfo) => fieldInfo.Key == ind.FieldKey);
                    }
                }
            }
        }
        /// <summary>
        /// 显示固定显示的灯指示灯(如常规项与附加类型指示灯)
        /// 调用该函数之前，应该确保已经将指示灯中需要的字段名在对应数据块数据列表中的位置序号赋值（根据字段序号来确定指示灯的状态）
        /// </summary>
        public void ShowIndicator()
        {
            // The calls require info as an out value; each call overwrites it and it is never read
            // afterwards.
            string info = string.Empty;
            foreach (var item in _generalIndicatorList)
            {
                // Each light is dispatched by its runtime type, testing FixedIndicator first; any
                // other Indicator type is skipped.
                if (item is FixedIndicator)
                {
                    var fixedIndicator = (FixedIndicator)item;
                    fixedIndicator.Show(out info);
                }
                else if (item is DynamicIndicator)
                {
                    var dynIndicator = (DynamicIndicator)item;
                    dynIndicator.Show(out info);
                }
                else
                {

                }
            }
            foreach (var item in _appendixIndicatorList)
            {
                if (item is FixedIndicator)
                {
                    var fixedIndicator = (FixedIndicator)item;
                    fixedIndicator.Show(out info);
                }
                else if (item is DynamicIndicator)
                {
                    var dynIndicator = (DynamicIndicator)item;
                    dynIndicator.Show(out info);
                }
                else
                {

                }
            }
        }
        /// <summary>
        /// 对于“保护/报警”列表中动态显示的指示灯，根据需求，将其添加或者移除显示列表
        /// </summary>
        /// <param name="tlpPanel">指示灯显示控件TableLayoutPanel容器</param>
        public void AddOrRemoveIndicator(TableLayoutPanel tlpPanel)
        {
            // Only ProtectAlarm lights are handled here. On each call, the WillShow result decides
            // whether a light's LblGrd label is added to or removed from the panel's controls.
            string info = string.Empty;
            foreach (var item in _protectAlarmIndicatorList)
            {
                if (item is DynamicIndicator)
                {
                    var dynIndicator = (DynamicIndicator)item;
                    if (dynIndicator.WillShow(out info))
                    {
                        tlpPanel.Controls.Add(dynIndicator.LblGrd);
                    }
                    else
                    {
                        tlpPanel.Controls.Remove(dynIndicator.LblGrd);
                    }
                }
                else
                {

                }
            }
        }
        #endregion
    }
}
