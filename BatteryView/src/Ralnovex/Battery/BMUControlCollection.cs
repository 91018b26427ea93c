/*
 * Holds the control items of one battery management unit as a list of groups, filled from an XML
 * file where each node name the XML helper returns for argument 1 becomes one group built from
 * that node's attributes and its Item children. GetControlItem maps one flat index across all
 * groups to a single item and remembers it as the current setting item. The constructor seeds a
 * table of results per operation type, which OperateResult then reads or writes for whatever
 * ControlOpType is set at that moment. GetCmdString turns the zero-based Addr into the one-based
 * number used in prot and ctrl command text.
 */
using System;
using System.Collections.Generic;
using XmlUtilities;
namespace Ralnovex.Battery
{
    public class BMUControlCollection : List<BMUContorlItemCollection>
    {
        private bool _bParallel;
        private bool _isSetAll;
        private VersionID _versionid;
        private int _addr;
        /// <summary>
        /// Set only by GetControlItem, so it is null until the first lookup.
        /// </summary>
        private BMUControlItem _currentSettingItem; 
        private bool _setvalue;
        private string _cmdString;
        public BatManageSystem BMS;
        /// <summary>
        /// The constructor fills this with five operation types, all false.
        /// </summary>
        private Dictionary<ControlOperationType, bool> _dictControlOperationResult = new Dictionary<ControlOperationType, bool>();//used to record settings result for valuable changed.
        /// <summary>
        /// Stays -1 until GetControlItem stores the flat index it was asked for.
        /// </summary>
        private int _index = -1;
        private ControlOperationType _controlOpType = ControlOperationType.Set;
        private bool _opResult = false;//true: control op success;false: control op fail;
        public bool IsSetAll // used to distinguish whether set BMU control value for all.
        {
            get { return _isSetAll; }
            set { _isSetAll = value; }
        }
        public ControlOperationType ControlOpType
        {
            get { return _controlOpType; }
            set { _controlOpType = value; }
        }
        /// <summary>
        /// Replacing the dictionary here also changes what DictControlOperationResult and
        /// OperateResult use, since all three share the one field.
        /// </summary>
        public Dictionary<ControlOperationType, bool> DictParamOperationResult
        {
            get { return _dictControlOperationResult; }
            set { _dictControlOperationResult = value; }
        }
        /// <summary>
        /// Reading throws KeyNotFoundException when the current ControlOpType has no entry, while
        /// writing adds or overwrites that entry.
        /// </summary>
        public bool OperateResult
        {
            get { return _dictControlOperationResult[_controlOpType]; }
            set { _dictControlOperationResult[_controlOpType] = value; }
        }
        public int Addr
        {
            get { return _addr; }
            set { _addr = value; }
        }
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        public bool Parallel
        {
            get { return _bParallel; }
            set { _bParallel = value; }
        }

        public bool Setvalue
        {
            get { return _setvalue; }
            set { _setvalue = value; }
        }
        public string CmdString
        {
            get { return _cmdString; }
            set { _cmdString = value; }
        }
        public bool IsLoaded { get; set; }
        public Dictionary<ControlOperationType, bool> DictControlOperationResult
        {
            get { return _dictControlOperationResult; }
        }
        public BMUControlItem CurrentSettingItem
        {
            get
            {
                return _currentSettingItem;
            }
        }
        /// <summary>
        /// Only the groups are copied, each through its own Copy, so Addr, Index, the flags,
        /// CmdString and the result table start again at their defaults in the new collection.
        /// </summary>
        public BMUControlCollection Copy()
        {
            BMUControlCollection tempBmucollection = new BMUControlCollection();
            tempBmucollection.Clear();//Very important!!! Delete all default elements
            for (int i = 0; i < this.Count; i++)
            {
                tempBmucollection.Add(this[i].Copy());
            }
            return tempBmucollection;
        }
        /// <summary>
        /// Groups are appended without clearing first, so loading a second file adds its groups
        /// after the existing ones.
        /// </summary>
        public void InitialBmuControls(string filename)
        {
            XmlUtilities.XmlUtilities.LoadXmlFile(filename);

            List<string> listBmuName = new List<string>();
            XmlUtilities.XmlUtilities.GetElementNodesName(1, ref listBmuName);
            for (int i = 0; i < listBmuName.Count; i++)
            {
                string nodeBmuName = listBmuName[i];
                Dictionary<string, string> dictBmuInfo = new Dictionary<string, string>();
                XmlUtilities.XmlUtilities.GetNodesAttrInfos(nodeBmuName, ref dictBmuInfo);
                BMUContorlItemCollection bmuControlCollection = new BMUContorlItemCollection(dictBmuInfo);
                List<Dictionary<string, string>> listBmuItem = new List<Dictionary<string, string>>();
                XmlUtilities.XmlUtilities.GetNodesAttrInfos(nodeBmuName, "Item", ref listBmuItem);
                bmuControlCollection.InitializeBmuControlItemCollection(listBmuItem);
                this.Add(bmuControlCollection);
            }
        }

        /// <summary>
        /// Walks the groups adding up their sizes until the running total passes the index. For
        /// example, with groups of 3 and 4 items, index 5 fails the first total of 3, reaches a
        /// total of 7 in group 1 and gives item 5 - 3 = 2 there. An index at or past the total item
        /// count, or a negative one, leaves an invalid item position, and the list indexer then
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public BMUControlItem GetControlItem(int index)
        {
            int groupIndex = 0, indexlength = 0;
            int j = 0;
            int subindex = 0;
            int itemIndex = -1;
            for (; j < this.Count; j++)
            {
                indexlength += this[j].Count;
                if (j != 0)
                    subindex += this[j - 1].Count;
                if (index < indexlength)
                {
                    groupIndex = j; itemIndex = index - subindex;
                    break;
                }
            }
            this._index = index;
            this._currentSettingItem = this[groupIndex][itemIndex];
            return this._currentSettingItem;
        }
        /// <summary>
        /// Clearing first means that calling this again leaves exactly these five keys, each reset
        /// to false.
        /// </summary>
        private void InitializeBmuControlOperations()//used to record the control operations successful or not. 
        {
            _dictControlOperationResult.Clear();
            _dictControlOperationResult.Add(ControlOperationType.CtrlHasGotten, false);
            _dictControlOperationResult.Add(ControlOperationType.ProtHasGotten, false);
            _dictControlOperationResult.Add(ControlOperationType.Default, false);
            _dictControlOperationResult.Add(ControlOperationType.Set, false);
            _dictControlOperationResult.Add(ControlOperationType.Refresh, false);
        }
        public BMUControlCollection()
        {
            InitializeBmuControlOperations();

        }
        public ControlType GetControlType()
        {
            return ControlType.BHV;
        }
        /// <summary>
        /// With Addr 0, Prot gives "prot 1" and ProtDefault gives "prot 1 default". For Setting no
        /// case matches, so the previous CmdString is returned unchanged, or null if none was ever
        /// built.
        /// </summary>
        public string GetCmdString(ControlSetType step)
        {
            switch (step)
            {
                case ControlSetType.ProtDefault:
                    {
                        _cmdString = "prot " + (_addr + 1).ToString() + " default";
                        break;
                    }
                case ControlSetType.Prot:
                    {
                        _cmdString = "prot " + (_addr + 1).ToString();
                        break;
                    }
                case ControlSetType.Ctrl:
                    {
                        _cmdString = "ctrl " + (_addr + 1).ToString();
                        break;
                    }
            }
            return _cmdString;
        }

        public void WriteParamValue()
        {

        }
        public enum ControlSetType
        {
            Setting = 0,
            ProtDefault,
            Ctrl,
            Prot
        }
    }
}
