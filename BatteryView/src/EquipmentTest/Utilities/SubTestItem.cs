/*
 * Holds one test step (a command, its wait time, prompts and output-parsing patterns) and judges
 * device output for it through static result checks. A step is built either from an attribute
 * dictionary keyed by the ArrSubItemAttrName entries or from six plain values, and is tied to a
 * TestItem through Parent and ParentItemName. GetResult picks a check by PassType: most cases
 * search the buffer for a marker string, while Calc routes to a numeric, time, barcode, percentage
 * or version check chosen by the static PareItemName. Those checks read static state
 * (PareItemName, AmbientTempr and strDeviceName), which must be set before GetResult runs.
 */
using BatteryView.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EquipmentTest.Utilities
{
    public class SubTestItem
    {
        /// <summary>
        /// These are the keys the dictionary constructor reads. Every one must be present, because
        /// the constructor indexes each key directly and a missing key makes the Dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public static string[] ArrSubItemAttrName = new string[]{
            "PassType",
            "Time",
            "Command",
            "WithCommandVal",
            "Pre-Prompt",
            "Post-Prompt",
            "RecPattern",
            "Regex",
            "ParamRegex",
            "ParamFrom"
        };
        /// <summary>
        /// This is the expected ambient temperature in whole units. CompareAmbientTmper scales it
        /// by 1000 before comparing it with the device reading.
        /// </summary>
        public static int AmbientTempr;
        // key attrs
        private const string strPass = "Test result:pass";
        /// <summary>
        /// Along with strPass, these markers decide the Pass, Fail, Complete/TimeoutFail and
        /// NoCommand results by a plain substring search of the buffer.
        /// </summary>
        private const string strFail = "Test result:fail";
        private const string strComplete = "Command completed successfully";
        private const string strNocommand = "ralnovex>";
        private const string strRst = "@";

        private string _parentItemName;
        private PassType _passtype;
        private string _strcommand;
        private Regex _rgx;
        private string _recPattern;
        private Regex _paramRgx;
        private string[] _possible_pre_prompts;
        private string[] _possible_post_prompts;
        private string _pre_prompt;
        private string _post_prompt;


        private int _ntime;

        // user data
        public string Param { get; set; }
        public static string PareItemName;
        /// <summary>
        /// A value of -1 means no ParamFrom was given. The six-value constructor leaves this
        /// default in place.
        /// </summary>
        private int _paramFrom = -1;
        private bool _withCmdVal = false;
        public static string strDeviceName;
        /// <summary>
        /// PassType and Time go through Convert.ToInt32, so a null value becomes 0. Regex,
        /// RecPattern, ParamRegex and ParamFrom stay unset when their value is null. A malformed
        /// pattern string makes the Regex constructor throw.
        /// </summary>
        public SubTestItem(System.Collections.Generic.Dictionary<string, object> dictsubItemsAttrs)
        {
            _passtype = (PassType)Convert.ToInt32(dictsubItemsAttrs["PassType"]);
            _ntime = Convert.ToInt32(dictsubItemsAttrs["Time"]);
            _strcommand = (string)dictsubItemsAttrs["Command"];
            if (dictsubItemsAttrs["Regex"] != null)
            {
                _rgx = new Regex((string)dictsubItemsAttrs["Regex"]);
            }
            if (dictsubItemsAttrs["RecPattern"] != null)
            {
                _recPattern = (string)dictsubItemsAttrs["RecPattern"];
            }
            if (dictsubItemsAttrs["ParamRegex"] != null)
            {
                _paramRgx = new Regex((string)dictsubItemsAttrs["ParamRegex"]);
            }
            if (dictsubItemsAttrs["ParamFrom"] != null)
            {
                _paramFrom = Convert.ToInt32(dictsubItemsAttrs["ParamFrom"]);
            }
            else
            {
                _paramFrom = -1;
            }
            if (dictsubItemsAttrs["WithCommandVal"] == null)
            {
                _withCmdVal = false;
            }
            else
            {
                // Only the exact lowercase string "true" turns this on, so "True" or "1" leave it
                // false. A non-string value makes the cast throw.
                _withCmdVal = (string)dictsubItemsAttrs["WithCommandVal"] == "true";
            }

            // get possible pre_prompts
            if (!string.IsNullOrEmpty((string)dictsubItemsAttrs["Pre-Prompt"]))
            {
                char[] splitstr = new char[] { '#' };

                int maxLan = Enum.GetValues(typeof(Language)).Length;
                // The prompt holds one text per language, separated by '#'. Empty pieces are
                // dropped before counting, so with two Language values "A##" yields one entry and
                // throws, while "A#B" keeps both.
                _possible_pre_prompts = ((string)dictsubItemsAttrs["Pre-Prompt"]).Split(splitstr, StringSplitOptions.RemoveEmptyEntries);
                if (_possible_pre_prompts.Count() < maxLan)
                {
                    throw new Exception("possible label text count is less than multi-language count");
                }
                // This picks the text for the language active at construction. A later language
                // change does not update _pre_prompt.
                _pre_prompt = _possible_pre_prompts[(int)MultiLanguages.Language];
            }

            // Post-Prompt gets the same split, count check and language pick as the pre-prompt.
            if (!string.IsNullOrEmpty((string)dictsubItemsAttrs["Post-Prompt"]))
            {
                char[] splitstr1 = new char[] { '#' };
                int maxLan = Enum.GetValues(typeof(Language)).Length;
                _possible_post_prompts = ((string)dictsubItemsAttrs["Post-Prompt"]).Split(splitstr1, StringSplitOptions.RemoveEmptyEntries);
                if (_possible_post_prompts.Count() < maxLan)
                {
                    throw new Exception("possible label text count is less than multi-language count");
                }
                _post_prompt = _possible_post_prompts[(int)MultiLanguages.Language];
            }
        }

        /// <summary>
        /// Builds a step from explicit values only, so Rgx, RecPattern and ParamRgx stay null and
        /// ParamFrom stays -1. TestItem.Copy uses this constructor.
        /// </summary>
        public SubTestItem(PassType passtype, int time, string strcommand, bool withCmdVal, string pre_prompt, string post_prompt)
        {
            _passtype = passtype;
            _ntime = time;
            _withCmdVal = withCmdVal;
            _strcommand = strcommand;
            _pre_prompt = pre_prompt;
            _post_prompt = post_prompt;
        }

        /// <summary>
        /// GetResult and GetPhantomResult share this signature, so GetResultHandle can hold either
        /// one. The item is passed by ref for checks that need the owning test item.
        /// </summary>
        public delegate bool delegateGetResult(PassType passtype, string buffer, object arg, ref TestItem item);
        public static delegateGetResult GetResultHandle;

        /// <summary>
        /// This is a variant of GetResult. Pass also accepts a voltage-difference report, and Fail,
        /// Calc and NoCommand fall to the default case and return false.
        /// </summary>
        public static bool GetPhantomResult(PassType passtype, string buffer, object arg, ref TestItem item)
        {
            switch (passtype)
            {
                case PassType.Pass:
                    // When the buffer carries both "tvolt" and "Diff", the first digit run after
                    // "Diff:" decides the result. "Diff: 12" passes since 12 ≤ 15, and "Diff: 16"
                    // fails. The [0-9]+ pattern skips a minus sign, and "Diff" without a colon
                    // returns false.
                    if (buffer.Contains("tvolt") && buffer.Contains("Diff"))
                    {
                        int nPos = buffer.IndexOf("Diff:");
                        if (nPos < 0) return false;
                        string sTemp = buffer.Substring(nPos).Trim();
                        Regex r = new Regex("[0-9]+");
                        string strNum = r.Match(sTemp).Value;
                        int nDiff;
                        // No digits gives an empty match value, and a digit run too long for int
                        // fails TryParse; both count as a failure.
                        if (!int.TryParse(strNum, out nDiff)) return false;
                        if (nDiff > 15)
                        {
                            return false;
                        }
                        return true;
                    }
                    return buffer.Contains(strPass);
                case PassType.Complete:
                case PassType.TimeoutFail:
                    return buffer.Contains(strComplete);
                case PassType.None:
                    return true;
                case PassType.Rst:
                    return buffer.Contains("@");
                default:
                    return false;
            }
        }

        /// <summary>
        /// This is the main result check: it returns whether the buffer meets the condition for
        /// passtype. None always passes, and any PassType not listed returns false.
        /// </summary>
        public static bool GetResult(PassType passtype, string buffer, object arg, ref TestItem item)
        {
            switch (passtype)
            {
                case PassType.Pass:
                    return buffer.Contains(strPass);
                case PassType.Complete:
                case PassType.TimeoutFail:
                    return buffer.Contains(strComplete);
                case PassType.None:
                    return true;
                case PassType.Rst:
                    return buffer.Contains("@");
                case PassType.Fail:
                    return buffer.Contains(strFail);
                case PassType.Calc:
                    // Calc picks its check by the static PareItemName, which must equal one of
                    // these names exactly; any other name returns false. The RTC check allows
                    // 300000 ms, which is five minutes, of lag.
                    if (PareItemName == "电池电压采样测试") return Cellvolt(buffer);
                    if (PareItemName == "写入当前时间测试") return CompareTime(buffer);
                    if (PareItemName == "RTC功能测试") return CheckRTC(buffer, 300000);
                    if (PareItemName == "比较条形码测试") return CompareBarCode(buffer, (string)arg);
                    if (PareItemName == "环境温度采样测试") return CompareAmbientTmper(buffer);
                    if (PareItemName == "判断出货容量测试") return CheckCoulomb(buffer);
                    if (PareItemName == "版本测试") return CheckVersion(buffer, ref item);
                    return false;
                case PassType.NoCommand:
                    return buffer.Contains(strNocommand);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds the first "Diff:" and reads the first digit run after it. The check passes when
        /// that value is at most 10: "Diff:10" passes and "Diff:11" fails. A missing marker or no
        /// digits returns false.
        /// </summary>
        private static bool Cellvolt(string buffer)
        {
            int nPos = buffer.IndexOf("Diff:");  // 找到diff：这个位置
            if (nPos < 0) return false;
            string sTemp = buffer.Substring(nPos).Trim();
            Regex r = new Regex("[0-9]+");
            string strNum = r.Match(sTemp).Value;
            int nDiff;
            if (!int.TryParse(strNum, out nDiff)) return false;
            if (nDiff > 10)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes when the buffer mentions "time" and its first yyyy-MM-dd HH:mm:ss stamp lags the
        /// local clock by less than diff milliseconds. A stamp in the future gives a negative lag
        /// and passes. DateTime.Parse reads the stamp with the current culture and throws on values
        /// such as month 13.
        /// </summary>
        private static bool CheckRTC(string buffer, int diff)
        {
            if (buffer.Contains("time"))
            {
                Regex r = new Regex("\\d{4}-\\d{2}-\\d{2}\\s+\\d{2}:\\d{2}:\\d{2}");
                Match m = r.Match(buffer);
                if (m.Success)
                {
                    DateTime dt = DateTime.Parse(m.Value);
                    if (DateTime.Now.Subtract(dt).TotalMilliseconds >= diff)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        private static bool CheckVersion(string buffer, ref TestItem item)
        {
            // Lookbehinds capture the token after each label. The first label spells two spaces
            // between Soft and version. Allowed token characters are letters, digits, '.', '-',
            // '_' and parentheses, so neither capture holds whitespace.
            Regex softVersionregex = new Regex("(?<=(Soft  version\\s+:\\s+))([a-zA-Z0-9\\.\\-_\\(\\)]+)");
            Regex mainSoftVersioregex = new Regex("(?<=(Main Soft version\\s+:\\s+))([a-zA-Z0-9\\.\\-_\\(\\)]+)");
            Match m = softVersionregex.Match(buffer);
            Match m1 = mainSoftVersioregex.Match(buffer);
            if (!m.Success || !m1.Success)
            {
                return false;
            }
            string sVersion = m.Value.Trim();
            string sMainVersion = m1.Value;
            // strDeviceName must be set beforehand; if it is null, Contains throws. For names
            // containing "Plus", the soft version must equal "V1.10" exactly. After that, either
            // the buffer must carry the region marker or the main version must be "B65", depending
            // on the name.
            if (strDeviceName.Contains("Plus"))
            {
                if (sVersion == "V1.10")
                {
                    if (strDeviceName.Contains("南非"))
                    {
                        if (buffer.Contains("SouthAfrica"))
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        if (sMainVersion == "B65")
                            return true;
                        else
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if(strDeviceName.Contains("US2000B"))
            {
                // In this family, both versions are compared case-insensitively through ToLower,
                // and each name variant needs its own pair of main and soft versions. Names
                // matching neither family fail.
                if (strDeviceName.Contains("galderex"))
                {
                    if (sMainVersion.ToLower() == "B63-sysalix01".ToLower() && sVersion.ToLower() == "V1.7".ToLower())
                        return true;
                    else
                        return false;
                }
                else if (strDeviceName.Contains("fenvirex"))
                {
                    if (sMainVersion.ToLower() == "B64-selmevia".ToLower() && sVersion.ToLower() == "V1.8".ToLower())
                        return true;
                    else
                        return false;
                }
                else
                {
                    if (sMainVersion.ToLower() == "B63t".ToLower() && sVersion.ToLower() == "V1.7".ToLower())
                        return true;
                    else
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same stamp parsing as CheckRTC but with a one-second window. A written time
        /// read back 0.5 s old passes, while 1 s or more fails.
        /// </summary>
        private static bool CompareTime(string buffer)
        {
            if (buffer.Contains("time"))
            {
                Regex r = new Regex("\\d{4}-\\d{2}-\\d{2}\\s+\\d{2}:\\d{2}:\\d{2}");
                Match m = r.Match(buffer);
                if (m.Success)
                {
                    DateTime dt = DateTime.Parse(m.Value);
                    if (DateTime.Now.Subtract(dt).TotalMilliseconds >= 1000)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Passes when the buffer contains "tetmp" and its first digit run, found anywhere in the
        /// buffer, lies within 10000 of AmbientTempr × 1000. With AmbientTempr 25, a reading of
        /// 31000 passes (gap 6000) and 35000 fails (gap exactly 10000). Convert.ToInt32 throws on a
        /// digit run beyond int range.
        /// </summary>
        private static bool CompareAmbientTmper(string buffer)
        {
            if (buffer.Contains("tetmp"))   // 包含温度
            {
                Regex r = new Regex("\\d+");
                Match m = r.Match(buffer);
                if (m.Success)
                {
                    int nTemp = Convert.ToInt32(m.Value);
                    if (!(Math.Abs(AmbientTempr * 1000 - nTemp) < 10000))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;     // 不包含温度
        }

        /// <summary>
        /// Reads the token after "Barcode", which needs whitespace on both sides of the colon, and
        /// compares it to barCode exactly, case included. The empty alternative lets the match
        /// succeed with nothing captured, and that returns false. In GetResult, arg must be a
        /// string or the cast throws.
        /// </summary>
        private static bool CompareBarCode(string buffer, string barCode)
        {
            Regex r = new Regex("(?<=(Barcode\\s+:\\s+))(([a-zA-Z+_0-9]+)|)");
            Match m = r.Match(buffer);
            if (m.Success)
            {
                if (!string.IsNullOrEmpty(m.Value.Trim()))
                {
                    if (m.Value.Trim() == barCode)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Treats each run of a number followed by ten whitespace-ended tokens as a table row.
        /// Every row's first one-to-three-digit value before a '%' must lie in 65–75: "70%" passes,
        /// while "64%" or a row without '%' fails. A buffer with no such row returns true.
        /// </summary>
        private static bool CheckCoulomb(string buffer)
        {
            Regex r = new Regex("[0-9]+[\\s]+([0-9a-zA-Z-%]+[\\s]+){10}");
            Regex r1 = new Regex("[0-9]{1,3}(?=%)");
            MatchCollection mc = r.Matches(buffer);
            for (int i = 0; i < mc.Count; i++)
            {
                Match m = r1.Match(mc[i].Value);
                if (m.Success)
                {
                    int nPercent = -1;
                    if (int.TryParse(m.Value, out nPercent))
                    {
                        if (nPercent < 65 || nPercent > 75)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// This is an instance copy of the owner's name. GetResult reads the static PareItemName
        /// instead, which is a separate value.
        /// </summary>
        public string ParentItemName { get { return _parentItemName; } set { _parentItemName = value; } }
        public TestItem Parent { get; set; }
        public PassType PassType { get { return _passtype; } set { _passtype = value; } }
        public string StrCommand { get { return _strcommand; } set { _strcommand = value; } }
        public Regex Rgx { get { return _rgx; } set { _rgx = value; } }
        public string RecPattern { get { return _recPattern; } set { _recPattern = value; } }
        public Regex ParamRgx { get { return _paramRgx; } set { _paramRgx = value; } }
        public int ParamFrom { get { return _paramFrom; } set { _paramFrom = value; } }
        public bool WithCmdVal { get { return _withCmdVal; } set { _withCmdVal = value; } }
        public string Pre_Prompt { get { return _pre_prompt; } set { _pre_prompt = value; } }
        public string Post_Prompt { get { return _post_prompt; } set { _post_prompt = value; } }
        /// <summary>
        /// This is the step's wait value from the attributes. TestItem.GetTotalTime sums it over
        /// the steps.
        /// </summary>
        public int nTime { get { return _ntime; } set { _ntime = value; } }

        public bool IsPause { get; set; }

        public bool IsFinished { get; set; }
    }
}
