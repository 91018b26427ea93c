/*
 * Models one on/off setting of a battery management unit: it reads the setting's state from status
 * text, builds the console command that switches it, and gives its localized name and note.
 * GetParamValue matches the regex in Pattern against status text and stores the result in
 * Itemvalue. GetCommandString joins CmdHeader, a one-based address, CmdBody and a switch word into
 * a command string. The name and note come from the four-entry array passed to the constructor.
 */
using BatteryView.Utilities;
using System.Text.RegularExpressions;

namespace Ralnovex.Battery
{
    public class ControlItem
    {
        private const string SetSuccessFlag = "Command completed successfully";

        private ControlType _ctrltype;
        private string _cmdString;
        private string _itemName;
        private string _pattern;
        private string _cmdHeader;
        private string _cmdBody;
        private bool _setvalue;
        /// <summary>
        /// Current known state of the setting: set by GetParamValue from status text, or by
        /// WriteSetVal with the value being written.
        /// </summary>
        private bool _itemvalue;
        /// <summary>
        /// Expected layout: [0] Chinese name, [1] English name, [2] Chinese note, [3] English note.
        /// A shorter array throws IndexOutOfRangeException when that entry is read.
        /// </summary>
        private string[] _multilanguage;

        public ControlType ControlType => _ctrltype;

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public string Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }

        public string CmdHeader
        {
            get { return _cmdHeader; }
            set { _cmdHeader = value; }
        }

        public string CmdBody
        {
            get { return _cmdBody; }
            set { _cmdBody = value; }
        }

        public bool Setvalue
        {
            get { return _setvalue; }
            set { _setvalue = value; }
        }

        public bool Itemvalue
        {
            get { return _itemvalue; }
            set { _itemvalue = value; }
        }

        public string[] MultiLanguage => _multilanguage;

        /// <summary>
        /// A language other than CHS or EN returns fixed placeholder text instead of reading the
        /// array.
        /// </summary>
        public string GetItemNameString(Language language)
        {
            switch(language)
            {
                case Language.CHS:
                    return _multilanguage[0];
                case Language.EN:
                    return _multilanguage[1];
                default:
                    return "name is null";
            }
        }

        public string GetNoteString(Language language)
        {
            switch(language)
            {
                case Language.CHS:
                    return _multilanguage[2];
                case Language.EN:
                    return _multilanguage[3];
                default:
                    return " note is null";
            }
        }

        public ControlItem(ControlType ctrltype, string itemname, string pattern, string cmdheader, string cmdbody,string[] multilanguage)
        {
            _ctrltype = ctrltype;
            _itemName = itemname;
            _pattern = pattern;
            _cmdHeader = cmdheader;
            _cmdBody = cmdbody;
            _multilanguage = multilanguage;
        }

        /// <summary>
        /// A new Regex is built from _pattern on every call, so an invalid or null pattern throws
        /// here. No match always gives false.
        /// </summary>
        public void GetParamValue(string strInfo)
        {
            var regpattern = new Regex(_pattern);
            var regmatch =  regpattern.Match(strInfo);
            if (regmatch.Success)
            {
                switch(_ctrltype)
                {
                    case ControlType.CHG:
                    case ControlType.DSG:
                    case ControlType.BUZZCTRL:
                    case ControlType.HEAT:
                    case ControlType.CURRLIMIT:
                        // For these types the matched text itself must be exactly "ON" or "OFF".
                        // Any other match, such as "on", leaves _itemvalue unchanged.
                        if(regmatch.Value == "ON") _itemvalue = true;
                        else if(regmatch.Value == "OFF") _itemvalue = false;
                        break;
                    default:
                        // For other types any match counts as on.
                        _itemvalue = true;
                        break;
                }
            }
            else
            {
                switch (_ctrltype)
                {
                    case ControlType.CHG:
                    case ControlType.DSG:
                    case ControlType.BUZZCTRL:
                    case ControlType.HEAT:
                    case ControlType.CURRLIMIT:
                        _itemvalue = false;
                        break;
                    default:
                        _itemvalue = false;
                        break;
                }
            }
        }

        /// <summary>
        /// addr is zero-based, but the command carries addr + 1. For example, header "bmu", addr 0,
        /// body "dsg" and true give "bmu 1 dsg on".
        /// </summary>
        private void GetCommandString(int addr,bool setvalue)
        {
            switch(_ctrltype)
            {
                case ControlType.CHG:
                case ControlType.DSG:
                case ControlType.BUZZCTRL:
                case ControlType.HEAT:
                case ControlType.CURRLIMIT:
                    _cmdString = _cmdHeader + " " + (addr + 1).ToString() + " " + _cmdBody + " " + (setvalue ? "on" : "off");
                    break;
                default:
                    // Types not listed above use "en"/"dis" in place of "on"/"off".
                    _cmdString = _cmdHeader + " " + (addr + 1).ToString() + " " + _cmdBody + " " + (setvalue ? "en" : "dis");
                    break;
            }
        }

        /// <summary>
        /// Only records setvalue as the item's current state.
        /// </summary>
        private void WriteSetVal(BatManageUnit bmu, RalnovexCommandBase cmd, bool setvalue)
        {
                _itemvalue = setvalue;
        }
    }
}
