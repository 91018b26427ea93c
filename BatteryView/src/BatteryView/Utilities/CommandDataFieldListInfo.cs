/*
 * Holds one command entry read from configuration. The constructor takes the command element's
 * attribute dictionary and a list of attribute dictionaries for its data items. It parses Command,
 * Timeout, TryTime, AssociatedAddr and Enabled when they are present, and builds one DataFieldInfo
 * per item. All state is set in the constructor and exposed through read-only properties.
 * PwrCellInfo.InitializeCommandDataInfoListList creates one instance per element name it reads
 * from the XML file.
 */
using System.Collections.Generic;

namespace BatteryView.Utilities
{
    public class CommandDataFieldListInfo
    {        
        /// <summary>
        /// This constructor leaves every field at its default: null strings, zero numbers, false
        /// flags and a null field list, so DataFieldInfoList returns null for such an instance.
        /// </summary>
        public CommandDataFieldListInfo()
        {

        }

        string _category;
        string _command;
        int _trytime;
        int _timeout;
        bool _associatedAddr;
        bool _enabled;
        List<DataFieldInfo> _dataFieldInfoList;
        /// <summary>
        /// An attribute that CheckAttriVal does not report leaves its field at the default (0 or
        /// false). A present Timeout or TryTime that is not an integer makes int.Parse throw. A
        /// present AssociatedAddr or Enabled other than true or false (case ignored) makes
        /// bool.Parse throw.
        /// </summary>
        public CommandDataFieldListInfo(string category, Dictionary<string, string> cmdAttrDict, List<Dictionary<string, string>> dataFieldAttrDictList)
        {
            _category = category;
            string strAttriVal = string.Empty;
            _dataFieldInfoList = new List<DataFieldInfo>();

            if (XmlUtilities.XmlUtilities.CheckAttriVal(cmdAttrDict, "Command", out strAttriVal, false))
            {
                _command = strAttriVal;
            }
            if (XmlUtilities.XmlUtilities.CheckAttriVal(cmdAttrDict, "Timeout", out strAttriVal, false))
            {
                _timeout = int.Parse(strAttriVal);
            }
            if (XmlUtilities.XmlUtilities.CheckAttriVal(cmdAttrDict, "TryTime", out strAttriVal, false))
            {
                _trytime = int.Parse(strAttriVal);
            }
            if (XmlUtilities.XmlUtilities.CheckAttriVal(cmdAttrDict, "AssociatedAddr", out strAttriVal, false))
            {
                _associatedAddr = bool.Parse(strAttriVal);
            }
            if (XmlUtilities.XmlUtilities.CheckAttriVal(cmdAttrDict, "Enabled", out strAttriVal, false))
            {
                _enabled = bool.Parse(strAttriVal);
            }

            // A null item list gives an empty field list. Otherwise there is one DataFieldInfo per
            // dictionary, in input order.
            if (dataFieldAttrDictList != null)
            {
                for (int i = 0; i < dataFieldAttrDictList.Count; i++)
                {
                    DataFieldInfo dataFieldInfo = new DataFieldInfo(dataFieldAttrDictList[i]);
                    _dataFieldInfoList.Add(dataFieldInfo);
                }
            }
            // For the category "Pwrn" (exact, case-sensitive match), an extra default field with
            // Key "soh" is appended after the configured items, so it always comes last.
            if ("Pwrn" == _category)
            {
                DataFieldInfo dataFieldInfo = new DataFieldInfo();
                dataFieldInfo.Key = "soh";
                _dataFieldInfoList.Add(dataFieldInfo);
            }
        }
        /// <summary>
        /// Enabled: here means the specified command whether or not need to issue
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
        }
        /// <summary>
        /// Associated addr:if need to judge the address after issusing command
        /// </summary>
        public bool AssociatedAddr
        {
            get
            {
                return _associatedAddr;
            }
        }
        public string Command
        {
            get
            {
                return _command;
            }
        }
        public int TryTime
        {
            get
            {
                return _trytime;
            }
        }
        public string Category
        {
            get
            {
                return _category;
            }
        }
        public int Timeout
        {
            get
            {
                return _timeout;
            }
        }
        /// <summary>
        /// Returns the live list rather than a copy, so a caller that adds or removes items changes
        /// this command's fields.
        /// </summary>
        public List<DataFieldInfo> DataFieldInfoList
        {
            get
            {
                return _dataFieldInfoList;
            }
        }
    }
}
