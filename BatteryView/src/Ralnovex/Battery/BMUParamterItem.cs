/*
 * Describes one BMU parameter: where its value sits in device text, which format and range a new
 * value needs, and how the set command for a unit address is built. The dictionary constructor
 * fills this configuration, using defaults for missing attributes. SetSetVaule must come before
 * the checks and the command build, which all read its value, and CheckPattern must come before
 * CheckLimit, which parses it as a number. CheckSetResult judges the reply, and WriteSetVal or
 * RegoutParamValue fill the displayed Itemvalue. Numeric values with limits are multiplied by the
 * accuracy factor when sent and divided by it when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmlUtilities;
using System.Text.RegularExpressions;
using BatteryView.Utilities;
using BatteryView;


namespace Ralnovex.Battery
{
    public class BMUParamterItem
    {
        public enum CheckType { NUMBER = 0, ONOFF = 1, TIME=2}

        //正则表达式
        private static readonly Regex numRgx = new Regex(@"^(-?\d+)(\.\d+)?$");
        private static readonly Regex dateRgx = new Regex(@"(day|week|month)\s+([0-9]{1,2}\s+){3,}[0-9]{1,2}");
        /// <summary>
        /// Matches five digit runs, each followed by whitespace, and then one or two digits, as in
        /// "22 21 3 2 10 0". It is not anchored, so extra text around such a run is accepted.
        /// </summary>
        private static readonly Regex timeRgx = new Regex(@"([0-9]{1,}\s+){5}[0-9]{1,2}");
        /// <summary>
        /// Not anchored; any text containing "on" or "off" passes.
        /// </summary>
        private static readonly Regex onOffRgx = new Regex(@"o(n|ff)");



        //成功设置，标志
        private const string setSuccessfulFlag = @"Command completed successfully";
        //设置失败，标志
        private const string setFailFlag = @"Invalid command or fail to excute";



        //字段
        private ParamType _paramtype;               //参数类型
        private string _regex;                      //字符串提取
        private CheckType _checktype;               //检验类型
        private bool _isReadonly;                   //是否仅可读
        private bool _isSupportUnit;                //是否支持多机设置
        private string _setPattern;                 //设置选项类型
        /// <summary>
        /// Factor between the user value and the device value: sent values are multiplied by it and
        /// read values are divided by it.
        /// </summary>
        private double _acurracy = 1.0;             //精度
        //设置命令构成
        private bool _isCombineCmd;     //命令组成
        private bool _needCalcHighLimit = false;
        private bool _needCalcLowLimit = false;
        private string _cmdHeader;      //指令头
        private string _cmdBody;        //指令身体
        private string _cmdString =string.Empty; //组成指令

        //字段 设置值
        private string _setvalue;

        //Number类型的设置值，用于set limit和debug parameter操作
        private double _numsetvalue;

        private string _itemvalue; //选项值，显示选项值
        /// <summary>
        /// Besides enabling CheckLimit, this flag together with the NUMBER check type turns on
        /// accuracy scaling when sending and reading.
        /// </summary>
        private bool _hasLimits;
        private double _lowLimit;
        private double _highLimit;

        private string _strLowLimit;
        private string _strHighLimit;


        public double HighLimit => _highLimit;

        public double LowLimit => _lowLimit;

        //选项可能命名
        private string[] _possibleItemNames;
        //选项可能功能注释
        private string[] _possibleItemNotes;
        private string _enName;     //英文标注
        private string _chsName;    //中文命名
        private string _enNote;     //英文注释
        private string _chsNote;    //中文注释


        /// <summary>
        /// Sets the defaults used by Copy: an empty displayed value, _numsetvalue at
        /// double.MaxValue and no parameter type. The dictionary constructor does not run these and
        /// leaves _numsetvalue at 0.
        /// </summary>
        public BMUParamterItem()
        {
            _itemvalue = string.Empty;
            _numsetvalue = Double.MaxValue;
            _paramtype = ParamType.None;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BMUParamterItem(ParamType paramtype, string itemname, bool isReadonly,
            string strResolveRgx, string setPattern,
            double acurracy, string cmdheader, string cmdbody, bool haslimits, int lowlimit,
            int highlimit, string[] multilanguage)
        {
        }
        /// <summary>
        /// 构造函数，参数由属性字典构造
        /// </summary>
        /// <param name="attrDict">属性字典</param>
        public BMUParamterItem(Dictionary<string, string> attrDict)
        {
            // Defaults for missing attributes are an empty regex, limits on, writable, accuracy
            // 1.0, a combined command and multi-unit support on. Enum.Parse, bool.Parse and
            // Boolean.Parse throw on values they cannot read.
            string strvalue = string.Empty;
            //ID number
            if (attrDict.CheckAttriVal("ID", out strvalue))
                _paramtype = (ParamType)Enum.Parse(typeof(ParamType), strvalue);
            if (attrDict.CheckAttriVal("Regex", out strvalue))
                _regex = strvalue;
            else
                _regex = "";

            if (attrDict.CheckAttriVal("HasLimit", out strvalue)) _hasLimits = bool.Parse(strvalue);
            else _hasLimits = true;

            //是否仅可读
            if (attrDict.CheckAttriVal("IsReadOnly", out strvalue))
                _isReadonly = Boolean.Parse(strvalue);
            else
                _isReadonly = false;

            if (_hasLimits)
            {
                string strHigh = string.Empty;
                string strLow = string.Empty;
                // Limits are read only when both are present. Each field is assigned only when
                // TryParse succeeds, so a missing or unreadable limit stays at 0.
                if (attrDict.CheckAttriVal("HighLimit", out strHigh)
                    && attrDict.CheckAttriVal("LowLimit", out strLow))
                {
                    double high = double.MaxValue;
                    double low = double.MinValue;
                    if(double.TryParse(strHigh, out high)) _highLimit = high;
                    if(double.TryParse(strLow, out low)) _lowLimit = low;
                }
            }



            //是否有精度
            if (attrDict.CheckAttriVal("Accuracy", out strvalue))
            {
                _acurracy = 1.0;
                // An Accuracy attribute that is present but not a number stops construction with
                // an exception instead of falling back to 1.0.
                if(!double.TryParse(strvalue, out _acurracy))
                {
                    throw new Exception("Acurracy string can not be parsed to double");
                }
            }
            else
                _acurracy = 1.0;
            //设置方式
            if (attrDict.CheckAttriVal("CheckType", out strvalue))
                _checktype = (CheckType)Enum.Parse(typeof(CheckType), strvalue);
            if (attrDict.CheckAttriVal("IsCombineCmd", out strvalue))
                _isCombineCmd = Boolean.Parse(strvalue);
            else
                _isCombineCmd = true;

            //是否通过组合命令完成
            if (_isCombineCmd&&_isReadonly==false)
            {
                if (attrDict.CheckAttriVal("CmdHeader", out _cmdHeader, false)
                    && attrDict.CheckAttriVal("CmdBody", out _cmdBody, false))
                {
                }
                else
                {
                    throw new Exception("parameter is combined, but CmdHeader or CmdBody is not set");
                }
            }
            else if(_isCombineCmd==false)
            {
                attrDict.CheckAttriVal("CmdHeader", out _cmdHeader, false);
            }

            if (attrDict.CheckAttriVal("IsSupportUnit", out strvalue))
                _isSupportUnit = Boolean.Parse(strvalue);
            else
                _isSupportUnit = true;


            //可能命名多语言
            if (attrDict.CheckAttriVal("PossibleItemName", out strvalue))
            {
                char[] splitChar = { ',', '，' };
                _possibleItemNames = strvalue.Split(splitChar,StringSplitOptions.RemoveEmptyEntries);
                // ElementAtOrDefault gives null when the list is too short for that language's
                // position.
                _enName = _possibleItemNames.ElementAtOrDefault((int)Language.EN);
                _chsName = _possibleItemNames.ElementAtOrDefault((int)Language.CHS);
            }

            //可能命名注释多语言
            if (attrDict.CheckAttriVal("PossibleItemNote", out strvalue))
            {
                char[] splitChar = { ',', '，' };
                _possibleItemNotes = strvalue.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                _enNote = _possibleItemNotes.ElementAtOrDefault((int)Language.EN);
                _chsNote = _possibleItemNotes.ElementAtOrDefault((int)Language.CHS);
            }
        }

        /// <summary>
        /// 拷贝自身不做深拷贝
        /// </summary>
        public BMUParamterItem Copy()
        {
            // Starts from the parameterless constructor, so the copy's set value is null, its
            // displayed value is empty and OriginalItemValue is double.MaxValue. Configuration,
            // limits and names are copied, and the name arrays are duplicated.
            BMUParamterItem paramterItem = new BMUParamterItem();
            paramterItem._paramtype = _paramtype;
            paramterItem._regex = _regex;
            paramterItem._checktype = _checktype;
            paramterItem._isReadonly = _isReadonly;
            paramterItem._isSupportUnit = _isSupportUnit;
            paramterItem._setPattern = _setPattern;
            paramterItem._acurracy = _acurracy;
            paramterItem._isCombineCmd = _isCombineCmd;
            paramterItem._cmdHeader = _cmdHeader;
            paramterItem._cmdBody = _cmdBody;
            paramterItem._hasLimits = _hasLimits;
            paramterItem._lowLimit = _lowLimit;
            paramterItem._highLimit = _highLimit;
            paramterItem._strLowLimit = _strLowLimit;
            paramterItem._strHighLimit = StrHighLimit;
            paramterItem._needCalcHighLimit = _needCalcHighLimit;
            paramterItem._needCalcLowLimit = _needCalcLowLimit;

            paramterItem._enName = _enName;
            paramterItem._chsName = _chsName;
            paramterItem._enNote = _enNote;
            paramterItem._chsNote = _chsNote;

            if (_possibleItemNames != null)
            {
                paramterItem._possibleItemNames = new string[_possibleItemNames.Count()];
                _possibleItemNames.CopyTo(paramterItem._possibleItemNames, 0);
            }
            if (_possibleItemNotes != null)
            {
                paramterItem._possibleItemNotes = new string[_possibleItemNotes.Count()];
                _possibleItemNotes.CopyTo(paramterItem._possibleItemNotes, 0);
            }


            return paramterItem;
        }

        /// <summary>
        /// Check types outside the three cases pass. Regex.Match throws ArgumentNullException when
        /// no value has been set.
        /// </summary>
        public bool CheckPattern()
        {
            switch (_checktype)
            {
                case CheckType.NUMBER:
                    return numRgx.Match(_setvalue).Success;
                case CheckType.ONOFF:
                    return onOffRgx.Match(_setvalue).Success;
                case CheckType.TIME:
                    return timeRgx.Match(_setvalue).Success;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Only NUMBER parameters with limits are checked, and both bounds are inclusive: with
        /// limits 0 and 100, "100" passes and "100.5" fails. double.Parse throws on text that is
        /// not a number, so CheckPattern should pass first. The parsed value is kept in
        /// _numsetvalue.
        /// </summary>
        public bool CheckLimit()
        {
            if (_hasLimits && _checktype == CheckType.NUMBER)
            {
                _numsetvalue = double.Parse(_setvalue);
                if (_numsetvalue > _highLimit || _numsetvalue < _lowLimit)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        public void SetSetVaule(string val)
        {
            _setvalue = val;
        }

        /// <summary>
        /// 获取每个BMC单机设置命令字符串
        /// </summary>
        /// <param name="addr">单机地址</param>
        /// <returns>设置命令</returns>
        public string GetSetCmdString(int addr)
        {
            // Address 1 takes no address number and ignores IsSupportUnit and IsCombineCmd; a TIME
            // parameter there sends only the header and the value. Scaled example: header "set",
            // body "cur", value "25" and accuracy 10 give "set cur 250" for addr 1 and "set 3 cur
            // 250" for addr 3.
            string cmd = string.Empty;
            //强制主机设置
            if (addr == 1)
            {
                if(_paramtype== ParamType.TIME)
                {
                    cmd = _cmdHeader + " " + _setvalue;
                }
                else
                {
                    if (_hasLimits && _checktype == CheckType.NUMBER)
                        cmd = _cmdHeader + " " + _cmdBody + " " + (double.Parse(_setvalue) * _acurracy).ToString();
                    else
                        cmd = _cmdHeader + " " + _cmdBody + " " + _setvalue;
                }
            }
            //非强制主机设置
            else
            {
                // Without unit support, no command is built for other addresses and the empty
                // string is returned.
                if (_isSupportUnit)
                {                    
                    if (_isCombineCmd)
                    {
                        if(_hasLimits && _checktype == CheckType.NUMBER)
                            cmd = _cmdHeader + " " + addr.ToString() + " " + _cmdBody + " " + (double.Parse(_setvalue) * _acurracy).ToString();
                        else
                            cmd = _cmdHeader + " " + addr.ToString() + " " + _cmdBody + " " + _setvalue;
                    }
                    else
                    {
                        // Non-combined commands have no body; the address follows the header
                        // directly, as in "set 3 250".
                        if (_hasLimits && _checktype == CheckType.NUMBER)
                            cmd = _cmdHeader + " " + addr.ToString() + " " + (double.Parse(_setvalue) * _acurracy).ToString();
                        else
                            cmd = _cmdHeader + " " + addr.ToString() + " " + _setvalue;
                    }
                }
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
            // A substring test on the reply; any reply lacking the success text counts as failure.
            return buffer.Contains(setSuccessfulFlag);
        }


        public string StrHighLimit => _strHighLimit;

        public string StrLowLimit => _strLowLimit;

        /// <summary>
        /// Holds double.MaxValue after Copy and 0 after the dictionary constructor, until
        /// CheckLimit or a scaled read sets it.
        /// </summary>
        public double OriginalItemValue => _numsetvalue;


        public bool NeedCalcHighLimit => _needCalcHighLimit;

        public bool NeedCalcLowLimit => _needCalcLowLimit;

        public void WriteSetVal()
        {
            // TIME values are split on single spaces. Exactly six pieces are shown as "22-21-3
            // 2:10:0" for "22 21 3 2 10 0". Any other count, including extra empty pieces from
            // doubled spaces, shows the raw text.
            if(_paramtype== ParamType.TIME)
            {
                //将时间split为一组ui显示字段 例:22 21 3 2 10 0
                string[] arrVals = _setvalue.Split(new string[]{ " " },StringSplitOptions.None);
                if (arrVals.Length == 6)
                {
                    _itemvalue = arrVals[0] + "-" + arrVals[1] + "-" + arrVals[2] + " "+ arrVals[3] + ":" + arrVals[4] + ":" + arrVals[5];
                }
                else
                {
                    _itemvalue = _setvalue;
                }
            }
            else
                _itemvalue = _setvalue;
        }

        /// <summary>
        /// Overwrites the bound CheckLimit compares against; HighLimit reports the new value at
        /// once.
        /// </summary>
        public void UpdateHighLimit(double val)
        {
            _highLimit = val;
        }

        public void UpdateLowLimit(double val)
        {
            _lowLimit = val;
        }

        /// <summary>
        /// 通过正则式读取参数值.
        /// 读取后此Item会直接被更新.
        /// </summary>
        /// <param name="strInfo">接收到的内容</param>
        public void RegoutParamValue(string strInfo)
        {
            // Without a regex, the displayed value becomes "fail to get" and an exception naming
            // the English name is thrown. With one, a failed match gives "fail to get" without
            // throwing.
            if (!string.IsNullOrEmpty(_regex))
            {
                Regex regRes = new Regex(_regex);
                Match mth = regRes.Match(strInfo);
                if (mth.Success)
                {
                    _itemvalue = mth.Value;
                    // NUMBER parameters with limits are divided by the accuracy, so a read of
                    // "250" with accuracy 10 shows "25" and sets OriginalItemValue to 25. RECINV
                    // keeps the raw text and leaves _numsetvalue unchanged. double.Parse throws if
                    // the matched text is not a number.
                    if (_hasLimits && _checktype == CheckType.NUMBER)
                    {
                        if (_paramtype != ParamType.RECINV)
                        {
                            double scaledValue = double.Parse(_itemvalue) / _acurracy;
                            _numsetvalue = scaledValue;
                            _itemvalue = scaledValue.ToString();
                        }
                    }
                }
                else
                {
                    _itemvalue = "fail to get";
                }
            }
            else
            {
                _itemvalue = @"fail to get";
                throw new Exception("can not get the value of parameter:\r\n" + _enName + "its regex string is null or empty");
            }
        }

        public string Itemvalue
        {
            get
            {
                return _itemvalue;
            }
            set
            {
                _itemvalue = value;
            }
        }



        /// <summary>
        /// 参数显示名字
        /// </summary>
        public string ItemName
        {
            get
            {
                // Languages other than EN and CHS fall back to the English name.
                switch (MultiLanguages.Language)
                {
                    case Language.EN:
                        return _enName;
                    case Language.CHS:
                        return _chsName;
                }
                return _enName;
            }
        }

        /// <summary>
        /// 参数备注
        /// </summary>
        public string ItemNote
        {
            get
            {
                switch (MultiLanguages.Language)
                {
                    case Language.EN:
                        return _enNote;
                    case Language.CHS:
                        return _chsNote;
                }
                return _enNote;
            }
        }

        public bool IsSupportUnit => _isSupportUnit;

        public bool IsReadOnly => _isReadonly;

        public ParamType ParamType => _paramtype;

        /// <summary>
        /// 可能命名
        /// </summary>
        public string PossibleItemName
        {
            get
            {
                if (_possibleItemNames != null)
                {

                    // The language value is used as a position in the raw comma-split list. A
                    // missing or too-short list gives the literal text "null", unlike ItemName,
                    // which gives null.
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
    }
}
