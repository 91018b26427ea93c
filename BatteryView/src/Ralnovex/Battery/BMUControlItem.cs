/*
 * Describes one on/off or enable/disable switch of a BMU: how to read its state from device text,
 * how to build the command that sets it, and how to judge the reply. The constructor fills the
 * switch's configuration from an attribute dictionary, and GetParamValue updates the read state
 * from a reply. A requested state placed through Setvalue or SetSetVaule is turned by
 * GetSetCmdString into an "on"/"off" or "en"/"dis" word and a full command. CheckSetResult looks
 * for the success text in the reply, WriteSetVal copies the requested state into the read state,
 * and Copy duplicates the configuration only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BatteryView.Utilities;
using XmlUtilities;


namespace Ralnovex.Battery
{
    /// <summary>
    /// BMU控制项，包括读取与设置
    /// </summary>
    public class BMUControlItem
    {
        public enum CheckType { ONOFF = 0, ENDIS}


        //成功设置，标志
        private const string setSuccessfulFlag = @"Command completed successfully";
        //设置失败，标志
        private const string setFailFlag = @"Invalid command or fail to excute";

        //设置成功标记
        private const string SetSuccessFlag = "Command completed successfully";

        //正则表达式
        private readonly Regex onOffRgx = new Regex(@"o(n|ff)");
        /// <summary>
        /// Neither pattern is anchored, so a match anywhere in the checked text counts.
        /// </summary>
        private readonly Regex endisRgx = new Regex(@"(en)|(dis)");

        //类型
        private ControlType _ctrltype;
        private string _key;


        //可匹配项
        private string[] _possibleItemNames;
        //可匹配注释项
        private string[] _possibleItemNotes;

        private string _regex;                      //抓取值的正则表达式
        private string _cmdHeader;                  //命令头
        private string _cmdBody;                    //命令身体
        private CheckType _checktype;               //开关还是使能禁止
        private bool _setvalue;                     //设置结果
        /// <summary>
        /// Filled by GetSetCmdString from _setvalue, or directly through StrSetValue; CheckPattern
        /// reads it.
        /// </summary>
        private string _strSetValue;                //ON/OFF或EN/DIS
        private bool _itemvalue;                    //读取结果

        public ControlType ControlType => _ctrltype;

        public string CmdHeader { get => _cmdHeader; set => _cmdHeader = value; }
        public string CmdBody { get => _cmdBody; set => _cmdBody = value; }

        public bool Setvalue { get => _setvalue; set => _setvalue = value; }
        public string StrSetValue { get => _strSetValue; set => _strSetValue = value; }
        public bool Itemvalue { get => _itemvalue; set => _itemvalue = value; }

        /// <summary>
        /// 可能命名
        /// </summary>
        public string PossibleItemName
        {
            get
            {
                if (_possibleItemNames != null)
                {

                    // The language enum value is used as a position in the comma-separated name
                    // list, so entries must be listed in enum order. A missing list, or a list too
                    // short for the current language, yields the literal text "null".
                    int index = (int)MultiLanguages.Language;
                    if (_possibleItemNames.Count() > index)
                    {
                        return _possibleItemNames[index];
                    }
                    else return "null";
                }
                else
                    return "null";
            }
        }
        /// <summary>
        /// 可能命名备注
        /// </summary>
        public string PossibleItemNote
        {
            get
            {
                if (_possibleItemNotes != null)
                {
                    // Same lookup as PossibleItemName, over the note list.
                    int index = (int)MultiLanguages.Language;
                    if (_possibleItemNotes.Count() > index)
                    {
                        return _possibleItemNotes[index];
                    }
                    else return "null";
                }
                else
                    return "null";
            }
        }


        public BMUControlItem()
        {
        }

        public BMUControlItem(Dictionary<string, string> attrDict)
        {
            string strvalue = string.Empty;
            //ID Enum类型
            if (attrDict.CheckAttriVal("ID", out strvalue))
            {
                // Enum.Parse throws when the ID is not a ControlType name; when ID is present its
                // name becomes the key and any Key attribute is ignored.
                _ctrltype = (ControlType)Enum.Parse(typeof(ControlType), strvalue);
                _key = _ctrltype.ToString();
            }
            else
            {
                if (attrDict.CheckAttriVal("Key", out strvalue, false))
                    _key = strvalue;
            }
            //Regex
            if (attrDict.CheckAttriVal("Regex", out strvalue, false))
                _regex = strvalue;
            //命令体
            if (attrDict.CheckAttriVal("CmdHeader", out _cmdHeader, false)
                && attrDict.CheckAttriVal("CmdBody", out _cmdBody))
            {
            }
            //检验方式
            if (attrDict.CheckAttriVal("CheckType", out strvalue, false))
                _checktype = (CheckType)Enum.Parse(typeof(CheckType), strvalue);

            //可能命名多语言
            if (attrDict.CheckAttriVal("PossibleItemName", out strvalue))
            {
                // Both the ASCII comma and the full-width comma separate language entries and
                // empty entries are dropped, so "A，B" and "A,,B" both give two names.
                char[] splitChar = { ',', '，' };
                _possibleItemNames = strvalue.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
            }

            //可能命名注释多语言
            if (attrDict.CheckAttriVal("PossibleItemNote", out strvalue))
            {
                char[] splitChar = { ',', '，' };
                _possibleItemNotes = strvalue.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
            }

        }

        /// <summary>
        /// Copies the configuration and fresh name arrays, so the copy never shares arrays with
        /// this item. The set and read values are not copied and start at their defaults.
        /// </summary>
        public BMUControlItem Copy()
        {
            BMUControlItem controlItem = new BMUControlItem();
            controlItem._regex = _regex;
            controlItem._ctrltype = _ctrltype;
            controlItem._key = _key;
            controlItem._checktype = _checktype;
            controlItem._cmdHeader = _cmdHeader;
            controlItem._cmdBody = _cmdBody;

            if (_possibleItemNames != null)
            {
                controlItem._possibleItemNames = new string[_possibleItemNames.Count()];
                _possibleItemNames.CopyTo(controlItem._possibleItemNames, 0);
            }
            if (_possibleItemNotes != null)
            {
                controlItem._possibleItemNotes = new string[_possibleItemNotes.Count()];
                _possibleItemNotes.CopyTo(controlItem._possibleItemNotes, 0);
            }

            return controlItem;
        }

        public void InitializeBMUCtrlItem()
        {
        }

        /// <summary>
        /// Does nothing without a regex. For ENDIS any match means enabled. For ONOFF the matched
        /// text must be exactly upper-case "ON" or "OFF", and any other match leaves the previous
        /// state. No match means off or disabled for both types.
        /// </summary>
        public void GetParamValue(string strInfo)
        {
            if (!string.IsNullOrEmpty(_regex))
            {
                Regex regRes = new Regex(_regex);
                Match mth = regRes.Match(strInfo);
                if (mth.Success)
                {
                    if (_checktype == CheckType.ENDIS)
                    {
                        _itemvalue = true;
                    }
                    else
                    {
                        if (mth.Value == "ON")
                            _itemvalue = true;
                        else if (mth.Value == "OFF")
                            _itemvalue = false;
                    }
                }
                else
                {
                    if (_checktype == CheckType.ENDIS)
                    {
                        _itemvalue = false;
                    }
                    else
                    {
                        _itemvalue = false;
                    }
                }
            }
        }

        public void SetSetVaule(bool val)
        {
            _setvalue = val;
        }



        /// <summary>
        /// Validates _strSetValue against the word expected for the check type, so GetSetCmdString
        /// or StrSetValue must have filled it first. Values outside both cases pass.
        /// </summary>
        public bool CheckPattern()
        {
            switch (_checktype)
            {
                case CheckType.ONOFF:
                    return onOffRgx.Match(_strSetValue).Success;
                case CheckType.ENDIS:
                    return endisRgx.Match(_strSetValue).Success;
                default:
                    break;
            }
            return true;
        }


        /// <summary>
        /// 获取每个BMC单机设置命令字符串
        /// </summary>
        /// <param name="addr">单机地址</param>
        /// <returns>设置命令</returns>
        public string GetSetCmdString(int addr)
        {
            string cmd = string.Empty;
            switch (_checktype)
            {
                case CheckType.ONOFF:
                    _strSetValue = _setvalue ? "on" : "off";
                    break;
                case CheckType.ENDIS:
                    _strSetValue = _setvalue ? "en" : "dis";
                    break;
                default:
                    break;
            }
            if (addr == 1)
            {
                cmd = _cmdHeader + " " + _cmdBody + " " + _strSetValue;
            }
            else
            {
                cmd = _cmdHeader + " " + addr.ToString() + " " + _cmdBody + " " + _strSetValue;
            }
            return cmd;
        }

        /// <summary>
        /// 检查接收到的buffer,判定设置结果
        /// </summary>
        /// <param name="buffer">接收到的内容</param>
        /// <returns>是否设置成功</returns>
        public bool CheckSetResult(string buffer)
        {
            // A plain substring test, so the success text anywhere in a buffer holding several
            // replies counts as success.
            return buffer.Contains(SetSuccessFlag);
        }

        /// <summary>
        /// Makes the read state match the requested one without a new read from the device.
        /// </summary>
        public void WriteSetVal()
        {
            _itemvalue = _setvalue;
        }
    }
}
