/*
 * Holds the switchable ctrl and prot items of a BMU, keyed by ControlType, together with result
 * flags for control operations, and builds the command text and status notes around them. One item
 * is picked by position: Index selects the entry in the item dictionary's enumeration order.
 * Setvalue holds the target state. SetValueString and GetCmdString turn Setvalue and Addr into
 * command text, and WriteParamValue copies Setvalue into the selected item. Setting VersionID
 * rebuilds the whole item table. GetSetNote records the current step in SetStep and returns a
 * Chinese or English message, reading the shared result flags and, for group steps, the BMS
 * reference.
 */
using BatteryView.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralnovex.Battery
{
    public class BMUControls
    {
        #region private members
        /// <summary>
        /// Only GetSetNote reads this: when true, most notes name the module by number; when false,
        /// they use the same sentence without a number.
        /// </summary>
        private bool _bParallel;
        /// <summary>
        /// Items are also reached by position through ElementAt(_index), so Index depends on this
        /// dictionary's enumeration order; SetValueString's 0-to-3 rule relies on CHG, DSG,
        /// BUZZCTRL and HEAT being added first.
        /// </summary>
        private Dictionary<ControlType, ControlItem> _dictControlItems = new Dictionary<ControlType, ControlItem>();

        /// <summary>
        /// Written only by the VersionID setter; the constructor builds the PostB49 table without
        /// touching it, so it keeps VersionID's default value until the setter runs.
        /// </summary>
        private VersionID _versionid;
        /// <summary>
        /// Zero-based address; every command and note shows it plus one, so Addr 2 appears as
        /// module 3.
        /// </summary>
        private int _addr;
        /// <summary>
        /// Position into _dictControlItems with no bounds check: ElementAt throws
        /// ArgumentOutOfRangeException when it is out of range, and with the empty PreB49 table
        /// every position is out of range.
        /// </summary>
        private int _index;
        /// <summary>
        /// Target on/off state for the selected item, used by SetValueString for text and by
        /// WriteParamValue for storage.
        /// </summary>
        private bool _setvalue;
        /// <summary>
        /// Last command built; GetCmdString leaves it untouched for ControlSetType.Setting, so that
        /// call returns whatever was here before, null if nothing was ever set.
        /// </summary>
        private string _cmdString;

        /// <summary>
        /// Success flags read by GetSetNote (Set, Refresh, Default); this class only resets them to
        /// false, and other code changes them through DictControlOperationResult.
        /// </summary>
        private Dictionary<ControlOperationType, bool> _dictControlOperationResult = new Dictionary<ControlOperationType, bool>();
        #endregion

        #region public members
        /// <summary>
        /// Steps passed to GetSetNote, numbered from Ready = 0 in declaration order; Invalid yields
        /// an empty note.
        /// </summary>
        public enum ControlSetStep
        {
            Ready = 0,
            Invalid,
            Setting,
            GroupSetting,
            Finished,
            BeforeRefresh,
            Refresh,
            BeforeLoad,
            Load,
            BeforeDefault,
            Default,
            CurrLoad,
            Disconnected,
            GroupSetted,
        }

        /// <summary>
        /// Kinds of command for GetCmdString; only ProtDefault, Prot and Ctrl produce new text.
        /// </summary>
        public enum ControlSetType
        {
            Setting,
            ProtDefault,
            Ctrl,
            Prot,
        }

        /// <summary>
        /// Read by GetSetNote without a null check for GroupSetted, and for GroupSetting when
        /// Parallel is true, so it must be assigned before those steps are requested.
        /// </summary>
        public BatManageSystem BMS;
        #endregion

        #region getter and setter
        /// <summary>
        /// The setter rebuilds the item table on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public VersionID VersionID
        {
            get
            {
                return _versionid;
            }
            set
            {
                _versionid = value;
                // Rebuilding creates new ControlItem objects, so values stored earlier by
                // WriteParamValue are lost and ControlItem references taken before are no longer
                // in the table.
                InitializeBmuControls(_versionid);
            }
        }

        /// <summary>
        /// Positional lookup; with the PostB49 table in its Add order, Index 0 is CHG and Index 4
        /// is POV.
        /// </summary>
        public ControlItem CtrlItem
        {
            get
            {
                return _dictControlItems.ElementAt(_index).Value;
            }
        }

        /// <summary>
        /// Zero-based; shown one-based in commands and notes.
        /// </summary>
        public int Addr
        {
            get
            {
                return _addr;
            }
            set
            {
                _addr = value;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        /// <summary>
        /// Changes only the wording of GetSetNote messages, not the commands.
        /// </summary>
        public bool Parallel
        {
            get
            {
                return _bParallel;
            }
            set
            {
                _bParallel = value;
            }
        }

        /// <summary>
        /// Target state for the item at Index; nothing is stored until WriteParamValue is called.
        /// </summary>
        public bool Setvalue
        {
            get
            {
                return _setvalue;
            }
            set
            {
                _setvalue = value;
            }
        }

        /// <summary>
        /// The value text depends on the version. Under PostB49, positions 0 to 3 (CHG, DSG,
        /// BUZZCTRL, HEAT) give "on" or "off", and later positions give "en" or "dis". Under
        /// PreB49 the text is "1" or "0". Any other version gives an empty string.
        /// </summary>
        public string SetValueString
        {
            get
            {              
                string strValue = string.Empty;

                // Switches on the VersionID property, not a parameter, so the text follows the
                // last assigned version; under PostB49, Index 5 with Setvalue true gives "en".
                switch (VersionID)
                {
                    case VersionID.PostB49:
                        // Example: Index 3 (HEAT) with Setvalue false gives "off", while Index 4
                        // (POV) gives "dis".
                        if (_index <= 3)
                        {
                            strValue = _setvalue ? "on" : "off";
                        }
                        else
                        {
                            strValue = _setvalue ? "en" : "dis";
                        }
                        break;
                    case VersionID.PreB49:
                        strValue = _setvalue ? "1" : "0";
                        break;
                }

                return strValue;
            }
        }

        /// <summary>
        /// Can be assigned directly, but any GetCmdString call with ProtDefault, Prot or Ctrl
        /// overwrites it.
        /// </summary>
        public string CmdString
        {
            get
            {
                return _cmdString;
            }
            set
            {
                _cmdString = value;
            }
        }

        /// <summary>
        /// Returns the live dictionary itself, so changes made through it shift what Index and
        /// CtrlItem point at.
        /// </summary>
        public Dictionary<ControlType, ControlItem> DictControlItems
        {
            get
            {
                return _dictControlItems;
            }
        }

        /// <summary>
        /// Returns the live flag dictionary; callers write results here for GetSetNote to read.
        /// </summary>
        public Dictionary<ControlOperationType, bool> DictControlOperationResult
        {
            get
            {
                return _dictControlOperationResult;
            }
        }

        /// <summary>
        /// Written by GetSetNote at the start of every call, whatever the step or language.
        /// </summary>
        public ControlSetStep SetStep { get; set; }
        #endregion

        /// <summary>
        /// Builds the PostB49 table and adds all five result flags as false, so the flag indexer
        /// lookups in GetSetNote find their keys.
        /// </summary>
        public BMUControls()
        {
            InitializeBmuControls(VersionID.PostB49);
            InitializeBmuControlOperations();
        }

        /// <summary>
        /// Each item gets its key, a Chinese name, a regex pattern, a command group ("ctrl" or
        /// "prot"), a lowercase keyword, and four strings: a Chinese and an English name, then a
        /// Chinese and an English description; versions other than PostB49 leave the table empty.
        /// </summary>
        public void InitializeBmuControls(VersionID versionid)
        {
            // Clearing first is required because Dictionary.Add throws ArgumentException on a key
            // that is already present.
            _dictControlItems.Clear();


            switch (versionid)
            {
                // The four ctrl items match the ON or OFF text after a label such as "CFET : ";
                // the lookbehind keeps the label out of the match, and [ONF]{2,3} takes two or
                // three of those letters.
                case VersionID.PostB49:
                    _dictControlItems.Add(ControlType.CHG, new ControlItem(ControlType.CHG, "电池组充电", @"(?<=(CFET\s+:\s+))[ONF]{2,3}", "ctrl", "cfet", new string[] { "电池组充电", "Module CHG ON/OFF", "启动或取消电池组充电", "Turn ON/OFF Module CHG" }));
                    _dictControlItems.Add(ControlType.DSG, new ControlItem(ControlType.DSG, "电池组放电", @"(?<=(DFET\s+:\s+))[ONF]{2,3}", "ctrl", "dfet", new string[] { "电池组放电", "Module DSG ON/OFF", "启动或取消电池组放电", "Turn ON/OFF Module DSG" }));
                    _dictControlItems.Add(ControlType.BUZZCTRL, new ControlItem(ControlType.BUZZCTRL, "蜂鸣器开关", @"(?<=(BUZZ\s+:\s+))[ONF]{2,3}", "ctrl", "buzz", new string[] { "蜂鸣器开关", "Buzz ON/OFF", "启动或关闭蜂鸣器鸣叫", "Turn ON/OFF Buzz" }));
                    _dictControlItems.Add(ControlType.HEAT, new ControlItem(ControlType.HEAT, "电池组加热", @"(?<=(HEAT\s+:\s+))[ONF]{2,3}", "ctrl", "heat", new string[] { "电池组加热", "Heat ON/OFF", "启动或取消电池组加热功能", "Turn ON/OFF Heat" }));
                    // Protection items match the bare token with whitespace on both sides: in "
                    // POV " the match is "POV", but in "POVX" nothing matches.
                    _dictControlItems.Add(ControlType.POV, new ControlItem(ControlType.POV, "电池组过压保护", @"(?<=(\s+))POV(?=(\s+))", "prot", "pov", new string[] { "电池组过压保护", "Module OV Protection Enable", "使能或取消电池组过压保护功能", "Enable or disable Module OV Protection" }));
                    _dictControlItems.Add(ControlType.PHV, new ControlItem(ControlType.PHV, "电池组高压告警", @"(?<=(\s+))PHV(?=(\s+))", "prot", "phv", new string[] { "电池组高压告警", "Module HV Alm Enable", "使能或取消电池组高压告警功能", "Enable or disable Module HV Alarm" }));
                    _dictControlItems.Add(ControlType.PUV, new ControlItem(ControlType.PUV, "电池组欠压保护", @"(?<=(\s+))PUV(?=(\s+))", "prot", "puv", new string[] { "电池组欠压保护", "Module UV Protection Enable", "使能或取消电池组欠压保护功能", "Enable or disable Module UV Protection" }));
                    _dictControlItems.Add(ControlType.PLV, new ControlItem(ControlType.PLV, "电池组低压告警", @"(?<=(\s+))PLV(?=(\s+))", "prot", "plv", new string[] { "电池组低压告警", "Module LV Alm Enable", "使能或取消电池组低压告警功能", "Enable or disable Module LV Alarm" }));
                    _dictControlItems.Add(ControlType.POT, new ControlItem(ControlType.POT, "电池组过温保护", @"(?<=(\s+))POT(?=(\s+))", "prot", "pot", new string[] { "电池组过温保护", "Module OT Protection Enable", "使能或取消电池组过温保护功能", "Enable or disable Module OT protection" }));
                    _dictControlItems.Add(ControlType.PHT, new ControlItem(ControlType.PHT, "电池组高温告警", @"(?<=(\s+))PHT(?=(\s+))", "prot", "pht", new string[] { "电池组高温告警", "Module HT Alm Enable", "使能或取消电池组高温告警功能", "Enable or disable Module HT Alarm" }));
                    _dictControlItems.Add(ControlType.PUT, new ControlItem(ControlType.PUT, "电池组欠温保护", @"(?<=(\s+))PUT(?=(\s+))", "prot", "put", new string[] { "电池组欠温保护", "Module UT Protection Enable", "使能或取消电池组欠温保护功能", "Enable or disable Module UT protection" }));
                    _dictControlItems.Add(ControlType.PLT, new ControlItem(ControlType.PLT, "电池组低温告警", @"(?<=(\s+))PLT(?=(\s+))", "prot", "plt", new string[] { "电池组低温告警", "Module LT Alm Enable", "使能或取消电池组低温告警功能", "Enable or disable Module LT Alm" }));
                    _dictControlItems.Add(ControlType.BOV, new ControlItem(ControlType.BOV, "电芯过压保护", @"(?<=(\s+))BOV(?=(\s+))", "prot", "bov", new string[] { "电芯过压保护", "Cell OV Protection Enable", "使能或取消电芯过压保护功能", "Enable or disable Cell OV protection" }));
                    _dictControlItems.Add(ControlType.BHV, new ControlItem(ControlType.BHV, "电芯高压告警", @"(?<=(\s+))BHV(?=(\s+))", "prot", "bhv", new string[] { "电芯高压告警", "Cell HV Alm Enable", "使能或取消电芯高压告警功能", "Enable or disable Cell OV alarm" }));
                    _dictControlItems.Add(ControlType.BUV, new ControlItem(ControlType.BUV, "电芯欠压保护", @"(?<=(\s+))BUV(?=(\s+))", "prot", "buv", new string[] { "电芯欠压保护", "Cell UV Protection Enable", "使能或取消电芯欠压保护功能", "Enable or disable Cell UV protection" }));
                    _dictControlItems.Add(ControlType.BLV, new ControlItem(ControlType.BLV, "电芯低压告警", @"(?<=(\s+))BLV(?=(\s+))", "prot", "blv", new string[] { "电芯低压告警", "Cell LV Alm Enable", "使能或取消电芯低压告警功能", "Enable or disable Cell LV alarm" }));
                    _dictControlItems.Add(ControlType.CBOT, new ControlItem(ControlType.CBOT, "充电过温保护", @"(?<=(\s+))CBOT(?=(\s+))", "prot", "cbot", new string[] { "充电过温保护", "Charge OT Protection Enable", "使能或取消充电过温保护功能", "Enable or disable Charge OT protection" }));
                    _dictControlItems.Add(ControlType.CBHT, new ControlItem(ControlType.CBHT, "充电高温告警", @"(?<=(\s+))CBHT(?=(\s+))", "prot", "cbht", new string[] { "充电高温告警", "Charge HT Alm Enable", "使能或取消充电高温告警功能", "Enable or disable Charge HT alarm" }));
                    _dictControlItems.Add(ControlType.CBUT, new ControlItem(ControlType.CBUT, "充电欠温保护", @"(?<=(\s+))CBUT(?=(\s+))", "prot", "cbut", new string[] { "充电欠温保护", "Charge UT Protection Enable", "使能或取消充电欠温保护功能", "Enable or disable Charge UT alarm" }));
                    _dictControlItems.Add(ControlType.CBLT, new ControlItem(ControlType.CBLT, "充电低温告警", @"(?<=(\s+))CBLT(?=(\s+))", "prot", "cblt", new string[] { "充电低温告警", "Charge LT Alm Enable", "使能或取消充电低温告警功能", "Enable or disable Charge LT alarm" }));
                    _dictControlItems.Add(ControlType.DBOT, new ControlItem(ControlType.DBOT, "放电过温保护", @"(?<=(\s+))DBOT(?=(\s+))", "prot", "dbot", new string[] { "放电过温保护", "Discharge OT Protection Enable", "使能或取消f电过温保护功能", "Enable or disable Discharge OT protection" }));
                    _dictControlItems.Add(ControlType.DBHT, new ControlItem(ControlType.DBHT, "放电高温告警", @"(?<=(\s+))DBHT(?=(\s+))", "prot", "dbht", new string[] { "放电高温告警", "Discharge HT Alm Enable", "使能或取消放电高温告警功能", "Enable or disable Discharge HT alarm" }));
                    _dictControlItems.Add(ControlType.DBUT, new ControlItem(ControlType.DBUT, "放电欠温保护", @"(?<=(\s+))DBUT(?=(\s+))", "prot", "dbut", new string[] { "放电欠温保护", "Discharge UT Protection Enable", "使能或取消放电欠温保护功能", "Enable or disable Discharge UT alarm" }));
                    _dictControlItems.Add(ControlType.DBLT, new ControlItem(ControlType.DBLT, "放电低温告警", @"(?<=(\s+))DBLT(?=(\s+))", "prot", "dblt", new string[] { "放电低温告警", "Discharge LT Alm Enable", "使能或取消放电低温告警功能", "Enable or disable Discharge LT alarm" }));
                    _dictControlItems.Add(ControlType.COC, new ControlItem(ControlType.COC, "充电过流保护", @"(?<=(\s+))COC(?=(\s+))", "prot", "coc", new string[] { "充电过流保护", "CHG OC Protection Enable", "使能或取消充电过流保护功能", "Enable or disable CHG OC protection" }));
                    _dictControlItems.Add(ControlType.COCA, new ControlItem(ControlType.COCA, "充电过流告警", @"(?<=(\s+))COCA(?=(\s+))", "prot", "coca", new string[] { "充电过流告警", "CHG OC Alm Enable", "使能或取消充电过流告警功能", "Enable or disable CHG OC alarm" }));
                    _dictControlItems.Add(ControlType.DOC, new ControlItem(ControlType.DOC, "放电过流保护", @"(?<=(\s+))DOC(?=(\s+))", "prot", "doc", new string[] { "放电过流保护", "DSG OC Protection Enable", "使能或取消放电过流保护功能", "Enable or disable DSG OC protection" }));
                    _dictControlItems.Add(ControlType.DOCA, new ControlItem(ControlType.DOCA, "放电过流告警", @"(?<=(\s+))DOCA(?=(\s+))", "prot", "doca", new string[] { "放电过流告警", "DSG OC Alm Enable", "使能或取消放电过流告警功能", "Enable or disable DSG OC alarm" }));
                    // BUZZ uses the same "buzz" keyword as BUZZCTRL; the two differ only in group,
                    // "prot" here and "ctrl" there.
                    _dictControlItems.Add(ControlType.BUZZ, new ControlItem(ControlType.BUZZ, "蜂鸣器告警", @"(?<=(\s+))BUZZ(?=(\s+))", "prot", "buzz", new string[] { "蜂鸣器告警", "Buzz Alm Enable", "使能或取消蜂鸣器告警功能", "Enable or disable Buzz Alarm" }));
                    _dictControlItems.Add(ControlType.DRY, new ControlItem(ControlType.DRY, "干结点开关", @"(?<=(\s+))DRY(?=(\s+))", "prot", "dry", new string[] { "干结点使能", "Dry Point Enable", "使能或取消干结点输出功能", "Enable or disable Dry Point" }));
                    _dictControlItems.Add(ControlType.SMARTCHG, new ControlItem(ControlType.SMARTCHG, "智能间歇充电", @"(?<=(\s+))SMARTCHG(?=(\s+))", "prot", "smartchg", new string[] { "智能间歇充电", "Smart CHG Enable", "使能或取消智能间歇充电功能", "Enable or disable Smart CHG" }));

                    // SOCALARM's token and keyword are LCOUL and "lcoul", not its enum name.
                    _dictControlItems.Add(ControlType.SOCALARM, new ControlItem(ControlType.SOCALARM, "电池组容量低告警", @"(?<=(\s+))LCOUL(?=(\s+))", "prot", "lcoul", new string[] { "电池组容量低告警", "Low Capacity Alm Enable", "使能或取消电池组容量低告警功能", "Enable or disable Low Capacity Alm Enable" }));
                    break;
                // Adds nothing, so under PreB49 CtrlItem and WriteParamValue throw for every
                // Index.
                case VersionID.PreB49:
                    break;
            }
        }

        /// <summary>
        /// Resets all five flags to false; Clear comes first for the same duplicate-key reason as
        /// in InitializeBmuControls.
        /// </summary>
        private void InitializeBmuControlOperations()
        {
            _dictControlOperationResult.Clear();

            _dictControlOperationResult.Add(ControlOperationType.CtrlHasGotten, false);
            _dictControlOperationResult.Add(ControlOperationType.ProtHasGotten, false);
            _dictControlOperationResult.Add(ControlOperationType.Default, false);
            _dictControlOperationResult.Add(ControlOperationType.Set, false);
            _dictControlOperationResult.Add(ControlOperationType.Refresh, false);
        }

        /// <summary>
        /// Stores the result in CmdString and also returns it; the address is shown one-based: Addr
        /// 0 with ProtDefault gives "prot 1 default", and Addr 2 with Ctrl gives "ctrl 3".
        /// </summary>
        public string GetCmdString(ControlSetType step)
        {
            switch (step)
            {
                case ControlSetType.ProtDefault:
                    _cmdString = "prot " + (_addr + 1).ToString() + " default";
                    break;
                case ControlSetType.Prot:
                    _cmdString = "prot " + (_addr + 1).ToString();
                    break;
                case ControlSetType.Ctrl:
                    _cmdString = "ctrl " + (_addr + 1).ToString();
                    break;
            }
            return _cmdString;
        }
       
        /// <summary>
        /// Only stores Setvalue in the selected ControlItem and sends nothing; a later VersionID
        /// assignment discards it.
        /// </summary>
        public void WriteParamValue()
        {
            _dictControlItems.ElementAt(_index).Value.Itemvalue = _setvalue;
        }

        /// <summary>
        /// Picks the text by step, then by language; any language other than CHS or EN, and the
        /// Invalid step, give an empty string.
        /// </summary>
        public string GetSetNote(Language language, ControlSetStep step)
        {
            // Set before anything else, so SetStep changes even when the returned note is empty.
            SetStep = step;
            string strNote = string.Empty;
            switch (step)
            {
                case ControlSetStep.Disconnected:
                    switch (language)
                    {
                        case Language.CHS:
                            strNote = "设备未连接.";
                            break;
                        case Language.EN:
                            strNote = "The device is disconnected.";
                            break;
                    }
                    break;
                case ControlSetStep.Ready:
                    switch (language)
                    {
                        case Language.CHS:
                            strNote = "就绪.";
                            break;
                        case Language.EN:
                            strNote = "Ready.";
                            break;
                    }
                    break;
                case ControlSetStep.Invalid:
                    break;
                case ControlSetStep.Setting:
                    switch (language)
                    {
                        case Language.CHS:
                            // With Parallel true and Addr 0, the EN branch gives "Battery Module1:
                            // is setting control value..."; note there is no space before the
                            // number.
                            strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 正设置开关量..." : "电池组单元正设置开关量...";
                            break;
                        case Language.EN:
                            strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": is setting control value..." : "Battery Module is setting control value...";
                            break;
                    }
                    break;
                case ControlSetStep.GroupSetting:
                    switch (language)
                    {
                        case Language.CHS:
                            // Group steps number the module from BMS.CurrSettingDevice plus one,
                            // not from Addr.
                            strNote = _bParallel ? "电池组单元" + (BMS.CurrSettingDevice+ 1).ToString() + ": 正设置开关量..." : "电池组单元正设置开关量...";
                            break;
                        case Language.EN:
                            strNote = _bParallel ? "Battery Module" + (BMS.CurrSettingDevice + 1).ToString() + ": is setting control value..." : "Battery Module is setting control value...";
                            break;
                    }
                    break;
                case ControlSetStep.Finished:
                    switch (language)
                    {
                        case Language.CHS:
                            // Success or failure wording follows the Set flag; it reports whatever
                            // another part of the program wrote there.
                            if (_dictControlOperationResult[ControlOperationType.Set])
                                strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 设置开关量成功." : "电池组单元设置开关量成功.";
                            else
                                strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 设置开关量失败." : "电池组单元设置开关量失败.";
                            break;
                        case Language.EN:
                            if (_dictControlOperationResult[ControlOperationType.Set])
                                strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": sets control value successfully." : "Battery Module sets control value successfully.";
                            else
                                strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": failed to set control value." : "Battery Module failed to set control value.";
                            break;
                    }
                    break;
                case ControlSetStep.BeforeRefresh:
                    switch (language)
                    {
                        case Language.CHS:
                            strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 正刷新开关量..." : "电池组单元正刷新开关量...";
                            break;
                        case Language.EN:
                            strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": is refreshing control value..." : "Battery Module is refreshing control value...";
                            break;
                    }
                    break;
                case ControlSetStep.Refresh:
                    switch (language)
                    {
                        case Language.CHS:
                            // Wording follows the Refresh flag in the same way.
                            if (_dictControlOperationResult[ControlOperationType.Refresh])
                                strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 刷新开关量成功." : "电池组单元刷新开关量成功.";
                            else
                                strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 刷新开关量失败." : "电池组单元刷新开关量失败.";
                            break;
                        case Language.EN:
                            if (_dictControlOperationResult[ControlOperationType.Refresh])
                                strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": refreshed control value successfully." : "Battery Module  refreshed control value successfully.";
                            else
                                strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": failed to refresh control value." : "Battery Module  failed to refresh control value.";
                            break;
                    }
                    break;
                case ControlSetStep.BeforeDefault:
                    switch (language)
                    {
                        case Language.CHS:
                            strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 正恢复默认开关量..." : "电池组单元正恢复默认开关量...";
                            break;
                        case Language.EN:
                            strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": is restoring control value..." : "Battery Module is restoring control value...";
                            break;
                    }
                    break;
                case ControlSetStep.Default:
                    switch (language)
                    {
                        case Language.CHS:
                            // Wording follows the Default flag.
                            if (_dictControlOperationResult[ControlOperationType.Default])
                                strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ":恢复默认开关量成功." : "电池组单元恢复默认开关量成功.";
                            else
                                strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ":恢复默认开关量失败" : "电池组单元恢复默认开关量失败.";
                            break;
                        case Language.EN:
                            if (_dictControlOperationResult[ControlOperationType.Default])
                                strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": restore control value successfully." : "Battery Module restore control value successfully.";
                            else
                                strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": failed to restore control value." : "Battery Module failed to restore control value.";
                            break;
                    }
                    break;
                case ControlSetStep.BeforeLoad:
                    switch (language)
                    {
                        case Language.CHS:
                            strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 正获取开关量..." : "电池组单元正获取开关量...";
                            break;
                        case Language.EN:
                            strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": is getting control value..." : "Battery Module is getting control value...";
                            break;
                    }
                    break;
                case ControlSetStep.Load:
                    switch (language)
                    {
                        case Language.CHS:
                            // Load has no failure wording; it always reports success.
                            strNote = _bParallel ? "电池组单元" + (_addr + 1).ToString() + ": 获取开关量成功." : "电池组单元获取开关量成功.";
                            break;
                        case Language.EN:
                            strNote = _bParallel ? "Battery Module" + (_addr + 1).ToString() + ": gets control value successfully." : "Battery Module gets control value successfully.";
                            break;
                    }
                    break;
                case ControlSetStep.CurrLoad:
                    switch (language)
                    {
                        case Language.CHS:
                            // CurrLoad ignores Parallel and always includes the module number.
                            strNote = "电池组单元" + (_addr + 1).ToString() + ": 开关量信息.";
                            break;
                        case Language.EN:
                            strNote = "Battery Module" + (_addr + 1).ToString() + ": control value information.";
                            break;
                    }
                    break;
                case ControlSetStep.GroupSetted:
                    switch (language)
                    {
                        case Language.CHS:
                            // Ignores Parallel; on failure, BMS.ProtSetFailDevice is placed
                            // directly into the message text.
                            strNote = BMS.AllProtectionSetSuccess ? "所有电池组单元开关量设置成功." : "电池组单元: " + BMS.ProtSetFailDevice + " 设置失败.";
                            break;
                        case Language.EN:
                            strNote = BMS.AllProtectionSetSuccess ? " All Battery Module set control value successfully." : "Battery Module: " + BMS.ProtSetFailDevice + " Fail to set.";
                            break;
                    }
                    break;
            }
            return strNote;
        }
    }
}
