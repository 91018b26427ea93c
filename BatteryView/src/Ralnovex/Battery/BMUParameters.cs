/*
 * Keeps the parameter table of one battery module slave, plus a cursor made of a zero-based slave
 * address, a table position and a pending value. It turns that cursor into serial command strings
 * and status texts. A caller sets Addr, Index and Setvalue, calls GetCmdString with a
 * ParamSetType, and sends CmdString elsewhere. The caller then stores the outcome in
 * DictParamOperationResult, may copy the value into the item with WriteParamValue, and calls
 * GetSetNote with the matching ParamSetStep, which reads that stored outcome and pops a message
 * box on failure. Index is a position, not a key, so it depends on the order InitialBmuParams adds
 * items, and assigning VersionID rebuilds the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralnovex.Battery
{
    /// <summary>
    /// Holds mutable state shared by GetCmdString, WriteParamValue and GetSetNote. None of them
    /// take the item or address as arguments, so every call works on whatever Addr and Index hold
    /// at that moment.
    /// </summary>
    public class BMUParameters
    {
        /// <summary>
        /// Selects the kind of command GetCmdString builds. Setting appends the item body and the
        /// value, Refresh and Load both produce only header plus address, and Save and Default
        /// append a fixed keyword.
        /// </summary>
        public enum ParamSetType
        {
           Setting,
           Refresh,
           Load,
           Save, 
            Default
        }

        /// <summary>
        /// Step passed to GetSetNote to pick a status text, and stored in CurrSetStep. Before-steps
        /// give progress texts, plain result steps read the matching entry of
        /// DictParamOperationResult, and Invalid gives an empty string.
        /// </summary>
        public enum ParamSetStep
        {
            Ready,
            Invalid,
            Disconnect,
            Offline,
            Setting,
            AfterSetting,
            BeforeRefresh,
            Refresh,
            BeforeLoad,
            Load,
            BeforeSave,
            Save,
            BeforeDefault,
            Default,
            CurrLoad,
            GroupSetting,
            AfterGroupSet                       
        }

        /// <summary>
        /// Zero-based: every command and message prints it plus one, so slave 0 appears as 1.
        /// </summary>
        private int _addr; //此参数项对应的从机addr
        /// <summary>
        /// Used as a position into _dictParamItems through ElementAt, so 0 is the first item added
        /// by InitialBmuParams (POV for PostB49). A value at or beyond the item count makes
        /// ParamItem, GetCmdString, WriteParamValue and GetSetNote throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private int _index; //此参数项对应的服务器端参数项索引 
        /// <summary>
        /// Kept as text and inserted verbatim into the Setting command; this class does no range
        /// check against the item.
        /// </summary>
        private string _setvalue; //设定的参数值
        /// <summary>
        /// Built by GetCmdString or assigned through the setter; it keeps the last command until
        /// the next call.
        /// </summary>
        private string _cmdString; //给从机发送的指令字符串
        /// <summary>
        /// When true, messages name the module number (Addr + 1); when false, they use a generic
        /// module wording.
        /// </summary>
        private bool _bparallel;//是否并机check  
        //pov,povr,phv,phvr,plv,plvr,puv,puvr,pslp 电池组参数
        //bov,bovr,bhv,bhvr,blv,blvr,buv,buvr,bslp  电池参数类型
        private Dictionary<ParamType, ParameterItem> _dictParamItems = new Dictionary<ParamType, ParameterItem>(); //参数项 
        /// <summary>
        /// GetSetNote reads the keys Set, Refresh, Save and Default to choose between success and
        /// failure texts. All five start false, so a result step requested before any outcome is
        /// stored shows the failure text and its message box.
        /// </summary>
        private Dictionary<ParamOperationType, bool> _dictParamOperationResult = new Dictionary<ParamOperationType, bool>(); //保存每一次操作的成功或失败的结果
        /// <summary>
        /// Backing field for VersionID. The constructor does not assign it, so it keeps the enum's
        /// default value until the property is set.
        /// </summary>
        private VersionID _versionID;

        public VersionID VersionID
        {
            get { return _versionID; }
            set
            {
                _versionID = value;
                // Every assignment, even of the same value, clears and recreates all items. Any
                // Itemvalue written earlier is lost, and Index now refers to the new table.
                InitialBmuParams(_versionID);
            }
        }

        /// <summary>
        /// The setter swaps in another dictionary, which must still hold Set, Refresh, Save and
        /// Default, or the matching GetSetNote branches throw KeyNotFoundException.
        /// </summary>
        public Dictionary<ParamOperationType, bool> DictParamOperationResult
        {
            get { return _dictParamOperationResult;}
            set { _dictParamOperationResult = value;}
        }
        /// <summary>
        /// Callers cannot replace the table through this property, but they can read and change the
        /// items it holds.
        /// </summary>
        public Dictionary<ParamType, ParameterItem> DictParamItems
        {
            get { return _dictParamItems; }
        }
        //当前操作步骤
        public ParamSetStep CurrSetStep { get; set; }
        /// <summary>
        /// Usually filled by GetCmdString; assigning it directly skips the format built there.
        /// </summary>
        public string CmdString
        {
            set { _cmdString = value; }
            get { return _cmdString; }
        }

        public int Addr
        {
            set { _addr = value; }
            get { return _addr; }

        }

        public int Index
        {
            set { _index = value; }
            get { return _index; }

        }

        public string Setvalue
        {
            set { _setvalue = value; }
            get { return _setvalue; }

        } 

        /// <summary>
        /// Returns the item selected by Index, found by walking the dictionary in insertion order,
        /// so each read costs a linear scan.
        /// </summary>
        public ParameterItem ParamItem //当前项
        {
            get
            {
               return _dictParamItems.ElementAt(_index).Value;              
            }
        }

        /// <summary>
        /// Read only by the BeforeRefresh text, and only when Parallel is true.
        /// </summary>
        public bool IsOnline { get; set; }

        public bool Parallel
        {
            set { _bparallel = value; }
            get { return _bparallel; }
        }

        //与数据文件交互类BatManageSystem关联
        public BatManageSystem BMS { get; set; }

        /// <summary>
        /// Prepares all five result flags as false and loads the PostB49 table. It calls
        /// InitialBmuParams directly instead of through the VersionID setter.
        /// </summary>
        public BMUParameters()
        {
            InitializeBmuParamOperation();
            InitialBmuParams(VersionID.PostB49); 
        }

        //初始化 维护每一次操作的结果的字典
        private void InitializeBmuParamOperation()
        {
            // Clear must come before Add, because Dictionary.Add throws ArgumentException for a
            // key that is already present; rerunning without it would fail.
            _dictParamOperationResult.Clear();
            // HasGot is created here, but GetSetNote never reads it.
            _dictParamOperationResult.Add(ParamOperationType.Default, false);
            _dictParamOperationResult.Add(ParamOperationType.HasGot, false);
            _dictParamOperationResult.Add(ParamOperationType.Refresh, false);
            _dictParamOperationResult.Add(ParamOperationType.Save, false);
            _dictParamOperationResult.Add(ParamOperationType.Set, false);
        }

        //初始化从机参数
        public void InitialBmuParams(VersionID versionid)
        {
            // Clearing first lets the method run again for a new version without Add throwing on
            // duplicate keys. The insertion order below defines what each Index value points to.
            _dictParamItems.Clear();
            switch (versionid)
            {
                // Order matters: POV is position 0, POVR 1, and so on up to SOCW, the last one.
                // Moving a line shifts the meaning of every later Index.
                case VersionID.PostB49:    
                    // The two numbers after the flag match the range quoted in the notes, here
                    // 57600 to 60000 mV. The string array holds Chinese name, English name,
                    // Chinese note and English note, and GetSetNote uses entry 0 or 1 as its
                    // message box title.
                    _dictParamItems.Add(ParamType.POV, new ParameterItem(ParamType.POV, "电池组过压保护(mV)", "config", "pov", true, 57600, 60000, new string[] { "电池组过压保护(mV)", "Module CHG OV THR(mV)", "设置范围57600mV~60000mV，如参数冲突，参见范围：MAX(电池组高压告警值，电池组过压保护解除值)~70000mV", "setting range: 57600mV~60000mV,if conflict,refer to range: MAX(Module CHG HV Alm,Module CHG OV Release)~70000mV" }));
                    _dictParamItems.Add(ParamType.POVR, new ParameterItem(ParamType.POVR, "电池组过压保护解除(mV)", "config", "povr", true, 57600, 60000, new string[]{ "电池组过压保护解除(mV)","Module CHG OV Release(mV)","设置范围57600mV~60000mV，如参数冲突，参见范围：MAX(电池组高压告警值，电池组过压保护解除值)~70000mV","setting range: 57600mV~60000mV,if conflict,refer to range: MAX(Module CHG HV Alm,Module CHG OV Release)~70000mV"}));
                    _dictParamItems.Add(ParamType.PHV, new ParameterItem(ParamType.PHV, "电池组高压告警(mV)","config","phv",true,57600,60000,new string[]{ "电池组高压告警(mV)","Module CHG HV Alm(mV)","设置范围57600mV~60000mV，如参数冲突，参见范围：MAX(电池组低压告警值，电池组高压告警解除值)~电池组过压保护值","setting range: 57600mV~60000mV,if conflict,refer to range: MAX(Module DSG LV Alm,Module CHG HV Alm Release)~70000mV"}));
                    _dictParamItems.Add(ParamType.PHVR, new ParameterItem(ParamType.PHVR, "电池组高压告警解除(mV)","config","phvr",true,52000,57600,new string[]{ "电池组高压告警解除(mV)","Module CHG HV Alm Release(mV)","设置范围52000mV~57600mV，如参数冲突，参见范围：10000mV~电池组高压告警值","setting range: 52000mV~57600mV,if conflict,refer to range: MAX(10000mV,Module CHG HV Alm)"}));
                    _dictParamItems.Add(ParamType.PLV, new ParameterItem(ParamType.PLV, "电池组低压告警(mV)","config","plv",true,36000,50000,new string[]{ "电池组低压告警(mV)","Module DSG LV Alm(mV)","设置范围36000mV~50000mV，如参数冲突，参见范围：电池组欠压保护值~MIN(电池组高压告警值,电池组低压告警解除值)","setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG UV THR~MIN(Module CHG HV Alm,Module DSG LV Alm Release)"}));
                    _dictParamItems.Add(ParamType.PLVR, new ParameterItem(ParamType.PLVR, "电池组低压告警解除(mV)","config","plvr",true,36000,50000,new string[]{ "电池组低压告警解除(mV)","Module DSG LV Release(mV)","设置范围36000mV~50000mV，如参数冲突，参见范围：电池组低压告警值~70000mV","setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG LV Alm~70000mV"}));
                    _dictParamItems.Add(ParamType.PUV, new ParameterItem(ParamType.PUV, "电池组欠压保护(mV)","config","puv",true,36000,50000,new string[]{ "电池组欠压保护(mV)","Module DSG UV THR(mV)","设置范围36000mV~50000mV，如参数冲突，参见范围：电池组关机电压值~MIN(电池组低压告警值，电池组欠压保护解除值)","setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG Shut Volt~MIN(Module DSG LV Alm,Module DSG UV Release)"}));
                    _dictParamItems.Add(ParamType.PUVR, new ParameterItem(ParamType.PUVR, "电池组欠压保护解除(mV)","config","puvr",true,36000,50000,new string[]{ "电池组欠压保护解除(mV)","Module DSG UV Release(mV)","设置范围36000mV~50000mV，如参数冲突，参见范围：电池组欠压保护值~70000mV","setting range: 36000mV~50000mV,if conflict,refer to range: Module DSG UV THR~70000mV"}));
                    // Items whose flag is false carry 0, 0 instead of a numeric pair. Their notes
                    // give a range that depends on other parameters, here 1000 mV up to the pack
                    // under-voltage value.
                    _dictParamItems.Add(ParamType.PSLP, new ParameterItem(ParamType.PSLP, "电池组关机电压(mV))","config","pslp",false,0,0,new string[]{ "电池组关机电压(mV)","Module DSG Shut Volt(mV)","设置范围1000mV~电池组欠压保护值","setting range: 1000mV~Module DSG UV THR"}));
                    // The B-prefixed items repeat the P-prefixed pattern at cell level, with
                    // ranges in single-cell millivolts rather than pack millivolts.
                    _dictParamItems.Add(ParamType.BOV, new ParameterItem(ParamType.BOV, "电芯过压保护(mV)","config","bov",true,3500,6000,new string[]{ "电芯过压保护(mV)","Cell CHG OV THR(mV)","设置范围3500mV~6000mV，如参数冲突，参见范围：MAX(电芯高压告警值，电芯过压保护解除值)~7000mV","setting range: 3500mV~6000mV,if conflict,refer to range: MAX(Cell CHG HV Alm，Cell CHG OV Release)~7000mV"}));
                    _dictParamItems.Add(ParamType.BOVR, new ParameterItem(ParamType.BOVR, "电芯过压保护解除(mV)","config","bovr",true,3000,3900,new string[]{ "电芯过压保护解除(mV)","Cell CHG OV Release(mV)","设置范围3000mV~3900mV，如参数冲突，参见范围：1mV~电芯过压保护值","setting range: 3000mV~3900mV,if conflict,refer to range: 1mV~Cell CHG OV THR"}));
                    _dictParamItems.Add(ParamType.BHV, new ParameterItem(ParamType.BHV, "电芯高压告警(mV)","config","bhv",true,3500,6000,new string[]{ "电芯高压告警(mV)","Cell CHG HV Alm(mV)","设置范围3500mV~6000mV，如参数冲突，参见范围：MAX(电芯低压告警值，电芯高压告警解除值)~电芯过压保护值","setting range: 3500mV~6000mV,if conflict,refer to range: MAX(Cell DSG LV Alm，Cell CHG HV Alm Release)~Cell CHG OV THR"}));
                    _dictParamItems.Add(ParamType.BHVR, new ParameterItem(ParamType.BHVR, "电芯高压告警解除(mV)","config","bhvr",true,3000,3900,new string[]{ "电芯高压告警解除(mV)","Cell CHG HV Alm Release(mV)","设置范围3000mV~3900mV，如参数冲突，参见范围：1mV~电芯高压告警值","setting range: 3000mV~3900mV,if conflict,refer to range: 1mV~Cell CHG HV Alm"}));
                    _dictParamItems.Add(ParamType.BLV, new ParameterItem(ParamType.BLV, "电芯低压告警(mV)","config","blv",true,100,2900,new string[]{ "电芯低压告警(mV)","Cell DSG LV Alm(mV)","设置范围100mV~2900mV，如参数冲突，参见范围：电芯欠压保护值~MIN(电芯高压告警值,电芯低压告警解除值)","setting range: 100mV~2900mV,if conflict,refer to range: Cell DSG UV THR~MIN(Cell CHG HV,Cell DSG LV Release)"}));
                    _dictParamItems.Add(ParamType.BLVR, new ParameterItem(ParamType.BLVR, "电芯低压告警解除(mV)","config","blvr",true,1500,3600,new string[]{ "电芯低压告警解除(mV)","Cell DSG LV Alm Release(mV)","设置范围1500mV~3600mV，如参数冲突，参见范围：电芯低压告警值~电芯高压告警值","setting range: 1500mV~3600mV,if conflict,refer to range: MAX(Cell DSG LV Alm,Cell CHG HV Alm)"}));
                    _dictParamItems.Add(ParamType.BUV, new ParameterItem(ParamType.BUV, "电芯欠压保护(mV)","config","buv",true,100,2900,new string[]{ "电芯欠压保护(mV)","Cell DSG UV THR(mV)","设置范围100mV~2900mV，如参数冲突，参见范围：电芯关机电压~MIN(电芯欠压保护解除值，电芯低压告警值)","setting range: 100mV~2900mV,if conflict,refer to range: Cell DSG Shut Volt~MIN(Cell DSG UV Release,Cell DSG LV Alm)"}));
                    _dictParamItems.Add(ParamType.BUVR, new ParameterItem(ParamType.BUVR, "电芯欠压保护保护解除(mV)","config","buvr",true,1500,3600,new string[]{ "电芯欠压保护保护解除(mV)","Cell DSG UV Release(mV)","设置范围1500mV~3600mV，如参数冲突，参见范围：电芯欠压保护值~7000mV","setting range: 1500mV~3600mV,if conflict,refer to range: Cell DSG UV THR~70000mV"}));
                    _dictParamItems.Add(ParamType.BSLP, new ParameterItem(ParamType.BSLP, "电芯关机电压(mV)","config","bslp",false,0,0,new string[]{ "电芯关机电压(mV)","Cell DSG Shut Volt(mV)","设置范围1mV~电芯欠压保护值","setting range: 1mV~Cell DSG UV THR"}));
                    // Temperature items are in degrees Celsius. Lower bounds can be negative, as
                    // in -40 to 0 for the low-temperature alarm and protection items further down.
                    _dictParamItems.Add(ParamType.COT, new ParameterItem(ParamType.COT, "充电过温保护(℃)", "config", "cot", true, 35, 60, new string[] { "充电过温保护(℃)", "CHG OT THR(℃)", "设置范围35℃~60℃，如参数冲突，参见范围：MAX(充电高温告警值,充电过温保护解除值) ~ 100℃", "setting range: 35℃~60℃,if conflict,refer to range: MAX(CHG OT THR,CHG OT Release)~100℃" }));
                    _dictParamItems.Add(ParamType.COTR, new ParameterItem(ParamType.COTR, "充电过温保护解除(℃)", "config", "cotr", true, 25, 40, new string[] { "充电过温保护解除(℃)", "CHG OT Release(℃)", "设置范围25℃~40℃，如参数冲突，参见范围：-40℃~充电过温保护值", "setting range: 25℃~40℃,if conflict,refer to range: -40℃~CHG OT THR" }));
                    _dictParamItems.Add(ParamType.CHT, new ParameterItem(ParamType.CHT, "充电高温告警(℃)", "config", "cht", true, 35, 60, new string[] { "充电高温告警(℃)", "CHG HT Alm(℃)", "设置范围35℃~60℃，如参数冲突，参见范围：MAX(充电低温告警值，充电高温告警解除值)~充电过温保护值", "setting range: 35℃~60℃,if conflict,refer to range: MAX(CHG LT Alm，CHG HT Alm Release)~CHG OT THR" }));
                    _dictParamItems.Add(ParamType.CHTR, new ParameterItem(ParamType.CHTR, "充电高温告警解除(℃)", "config", "chtr", true, 25, 40, new string[] { "充电高温告警解除(℃)", "CHG HT Alm Release(℃)", "设置范围25℃~40℃，如参数冲突，参见范围：-40℃~充电高温告警值", "setting range: 25℃~40℃,if conflict,refer to range: -40℃~CHG HT Alm" }));
                    _dictParamItems.Add(ParamType.CLT, new ParameterItem(ParamType.CLT, "充电低温告警(℃)", "config", "clt", true, -40, 0, new string[] { "充电低温告警(℃)", "CHG LT Alm(℃)", "设置范围-40℃~0℃，如参数冲突，参见范围：充电欠温保护值~MIN(充电高温告警值，充电低温告警解除值)", "setting range: -40℃~0℃,if conflict,refer to range: CHG UT THR~MIN(CHG HT Alm~CHG LT Alm Release)" }));
                    _dictParamItems.Add(ParamType.CLTR, new ParameterItem(ParamType.CLTR, "充电低温告警解除(℃)", "config", "cltr", true, 0, 10, new string[] { "充电低温告警解除(℃)", "CHG LT Alm Release(℃)", "设置范围0℃~10℃，如参数冲突，参见范围：充电低温告警值~100℃", "setting range: 0℃~10℃,if conflict,refer to range: CHG LV Alm~100℃" }));
                    _dictParamItems.Add(ParamType.CUT, new ParameterItem(ParamType.CUT, "充电欠温保护(℃)", "config", "cut", true, -40, 0, new string[] { "充电欠温保护(℃)", "CHG UT THR(℃)", "设置范围-40℃~0℃，如参数冲突，参见范围：-40℃ ~ MIN(充电欠温解除值，充电低温告警值)", "setting range: -40℃~0℃,if conflict,refer to range: -40℃~MIN(CHG UT Release,CHG LT Alm)" }));
                    _dictParamItems.Add(ParamType.CUTR, new ParameterItem(ParamType.CUTR, "充电欠温保护保护解除(℃)", "config", "cutr", true, 0, 10, new string[] { "充电欠温保护保护解除(℃)", "CHG UT Release(℃)", "设置范围0℃~10℃，如参数冲突，参见范围：充电欠温保护值 ~ 100℃", "setting range: 0℃~10℃,if conflict,refer to range: CHG UT THR~100℃" }));
                    _dictParamItems.Add(ParamType.DOT, new ParameterItem(ParamType.DOT, "放电过温保护(℃)", "config", "dot", true, 35, 60, new string[] { "放电过温保护(℃)", "DSG OT THR(℃)", "设置范围35℃~60℃，如参数冲突，参见范围：MAX(放电高温告警值,放电过温保护解除值) ~ 100℃", "setting range: 35℃~60℃,if conflict,refer to range: MAX(DSG HT Alm,DSG OT Release)~70000mV" }));
                    _dictParamItems.Add(ParamType.DOTR, new ParameterItem(ParamType.DOTR, "放电过温保护解除(℃)", "config", "dotr", true, 25, 40, new string[] { "放电过温保护解除(℃)", "DSG OT Release(℃)", "设置范围25℃~40℃，如参数冲突，参见范围：-40℃ ~ 放电过温保护值", "setting range: 25℃~40℃,if conflict,refer to range: -40℃ ~ DSG OT THR" }));
                    _dictParamItems.Add(ParamType.DHT, new ParameterItem(ParamType.DHT, "放电高温告警(℃)", "config", "dht", true, 35, 60, new string[] { "放电高温告警(℃)", "DSG HT Alm(℃)", "设置范围35℃~60℃，如参数冲突，参见范围：MAX(放电低温告警值，放电高温告警恢复值) ~ 放电过温保护值", "setting range: 35℃~60℃,if conflict,refer to range: MAX(DSG LT Alm，DSG HT Alm Release)" }));
                    _dictParamItems.Add(ParamType.DHTR, new ParameterItem(ParamType.DHTR, "放电高温告警解除(℃)", "config", "dhtr", true, 25, 40, new string[] { "放电高温告警解除(℃)", "DSG HT Alm Release(℃)", "设置范围25℃~40℃，如参数冲突，参见范围：-40℃ ~ 放电高温告警值", "setting range 25℃~40℃,if conflict,refer to range: -40℃~DSG HT Alm" }));
                    _dictParamItems.Add(ParamType.DLT, new ParameterItem(ParamType.DLT, "放电低温告警(℃)", "config", "dlt", true, -40, 0, new string[] { "放电低温告警(℃)", "DSG LT Alm(℃)", "设置范围-40℃~0℃，如参数冲突，参见范围：放电欠温保护值 ~ MIN(放电高温告警值，放电低温告警解除值)", "setting range: -40℃~0℃,if conflict,refer to range: DSG UT THR~MIN(DSG HT Alm,DSG LT Alm Release)" }));
                    _dictParamItems.Add(ParamType.DLTR, new ParameterItem(ParamType.DLTR, "放电低温告警解除(℃)", "config", "dltr", true, 0, 10, new string[] { "放电低温告警解除(℃)", "DSG LT Alm Release(℃)", "设置范围0℃~10℃，如参数冲突，参见范围：放电低温告警值 ~ 100℃", "setting range: 0℃~10℃mV,if conflict,refer to range: DSG LT Alm~100℃" }));
                    _dictParamItems.Add(ParamType.DUT, new ParameterItem(ParamType.DUT, "放电欠温保护(℃)", "config", "dut", true, -40, 0, new string[] { "放电欠温保护(℃)", "DSG UT THR(℃)", "设置范围-40℃~0℃，如参数冲突，参见范围：-40℃ ~ MIN(放电欠温保护解除值，放电低温告警值)", "setting range: -40℃~0℃,if conflict,refer to range: -40℃~MIN(DSG UT Release,DSG LT Alm)" }));
                    _dictParamItems.Add(ParamType.DUTR, new ParameterItem(ParamType.DUTR, "放电欠温保护解除(℃)", "config", "dutr", true, 0, 10, new string[] { "放电欠温保护解除(℃)", "DSG UT Release(℃)", "设置范围0℃~10℃，如参数冲突，参见范围：放电欠温保护值 ~ 100℃", "setting range: 0℃~10℃,if conflict,refer to range:DSG UT THR~100℃" }));
                    // Current limits are in mA and carry no fixed numeric pair. Discharge values
                    // are negative, as the MAX(-150000, ...) note on DOC shows.
                    _dictParamItems.Add(ParamType.COC, new ParameterItem(ParamType.COC, "充电过流保护(mA)", "config", "coc", false, 0, 0, new string[] { "充电过流保护(mA)", "CHG COC THR(mA)", "设置范围充电过流告警值~MAX(150000,-短路保护值)", "setting range: CHG COCA~MAX(150000,-SC Protection THR)" }));
                    _dictParamItems.Add(ParamType.COCA, new ParameterItem(ParamType.COCA, "充电过流告警(mA)", "config", "coca", false, 0, 0, new string[] { "充电过流告警(mA)", "CHG COCAlm", "设置范围充电过流告警解除值~充电过流保护值", "setting range: CHG COCA Release~CHG COC THR" }));
                    _dictParamItems.Add(ParamType.COCAR, new ParameterItem(ParamType.COCAR, "充电过流告警解除(mA)", "config", "cocar", false, 0, 0, new string[] { "充电过流告警解除(mA)", "CHG COCAlm Release(mA)", "设置范围0mA~充电过流告警值", "setting range: 0mA~CHG COC Alm Release" }));
                    _dictParamItems.Add(ParamType.DOC, new ParameterItem(ParamType.DOC, "放电过流保护(mA)", "config", "doc", false, 0, 0, new string[] { "放电过流保护(mA)", "DSG DOC THR(mA)", "设置范围MAX(-150000, 短路保护值) ~ 放电过流告警值", "setting range: MAX(-150000,SC Protection THR)~DSG DOC Alm" }));
                    _dictParamItems.Add(ParamType.DOCA, new ParameterItem(ParamType.DOCA, "放电过流告警(mA)", "config", "doca", false, 0, 0, new string[] { "放电过流告警(mA)", "DSG DOC Alm(mA)", "设置范围放电过流值 ~ 放电过流告警解除值", "setting range: DSG DOC THR~DSG DOC Alm Release" }));
                    _dictParamItems.Add(ParamType.DOCAR, new ParameterItem(ParamType.DOCAR, "放电过流告警解除(mA)", "config", "docar", false, 0, 0, new string[] { "放电过流告警解除(mA)", "DSG DOC Alm Release(mA)", "设置范围0mA~放电过流告警值", "setting range: 0mA~DSG DOC Alm" }));
                    // Time items are in ms; OCD and OCR share the range 2000 to 300000.
                    _dictParamItems.Add(ParamType.OCD, new ParameterItem(ParamType.OCD, "过流确认时间(ms)", "config", "ocd", true, 2000, 300000, new string[] { "过流确认时间(ms)", "OC  Delay Time(ms)", "设置范围2000ms ~ 300000 ms", "setting range: 2000ms ~ 300000 ms" }));
                    _dictParamItems.Add(ParamType.OCR, new ParameterItem(ParamType.OCR, "过流保护持续时间(ms)", "config", "ocr", true, 2000, 300000, new string[] { "过流保护持续时间(ms)", "OC Protection Release Time(ms)", "设置范围2000ms~300000ms", "setting range: 2000ms~300000ms" }));
                    // These four secondary over-current items have an empty command header and
                    // body, and a note marking them read only.
                    _dictParamItems.Add(ParamType.COC2, new ParameterItem(ParamType.COC2, "充电过流二级保护(mA)","","",false,0,0,new string[]{"充电过流二级保护(mA)","CHG COC Secondary THR(mA)","此项为只读值","Read only"}));
                    _dictParamItems.Add(ParamType.DOC2, new ParameterItem(ParamType.DOC2, "放电过流二级保护(mA)","","",false,0,0,new string[]{"放电过流二级保护(mA)","DSG DOC Secondary THR(mA)","此项为只读值","Read only"}));
                    _dictParamItems.Add(ParamType.OC2D, new ParameterItem(ParamType.OC2D, "过流二级保护确认时间(ms)","","",false,0,0,new string[]{"过流二级保护确认时间(ms)","Secondary OC  Delay Time(ms)","此项为只读值","Read only"}));
                    _dictParamItems.Add(ParamType.OC2R, new ParameterItem(ParamType.OC2R, "过流二级保护持续时间(ms)","","",false,0,0,new string[]{"过流二级保护持续时间(ms)","Secondary OC  Release Time(ms)","此项为只读值","Read only"}));
                    // The short-circuit threshold is bounded by both current limits: its note caps
                    // it at the smaller of the discharge limit and the negated charge limit.
                    _dictParamItems.Add(ParamType.SC, new ParameterItem(ParamType.SC, "短路保护(mA)","config","sc",false,0,0,new string[]{"短路保护(mA)","SC THR(mA)","设置范围-300000mA ~ MIN(放电过流值, -充电过流值)","setting range: -300000mA ~ MIN(DSG DOC THR, -CHG COC THR)"}));
                    // SCD has the smallest numeric range of the time items, 0 to 31 ms.
                    _dictParamItems.Add(ParamType.SCD, new ParameterItem(ParamType.SCD, "短路确认时间(ms)","config","scd",true,0,31,new string[]{"短路确认时间(ms)","SC Delay Time(ms)","设置范围0ms~31ms","setting range 0ms~31ms"}));
                    _dictParamItems.Add(ParamType.SCR, new ParameterItem(ParamType.SCR, "短路保护持续时间(ms)","config","scr",true,2000,300000,new string[]{"短路保护持续时间(ms)","SC Release Time(ms)","设置范围0ms~31ms","setting range: 0ms~31ms"}));
                    _dictParamItems.Add(ParamType.CLC, new ParameterItem(ParamType.CLC, "最大限流充电电流(mA)","config","clc",true,0,10000,new string[]{"最大限流充电电流(mA)","MAX Limited Current(mA)","设置范围0~10000mA","setting range: 0~10000mA"}));
                    _dictParamItems.Add(ParamType.SHUTTIME, new ParameterItem(ParamType.SHUTTIME, "关机时间(H)","config","shuttime",true,0,3600,new string[]{"关机时间(H)","Shut Time(H)","设置范围0~3600","setting range: 0~3600"}));
                    // RECORD and SLEEP take a schedule text rather than a number, in one of the
                    // day, week or month formats listed in their notes.
                    _dictParamItems.Add(ParamType.RECORD, new ParameterItem(ParamType.RECORD, "数据保存时段(按月、周、天)","config","record",false,0,0,new string[]{"数据保存时段(按月、周、天)","Data Record Duration(Month,Week,Day)","参数格式:按天day hh mm hh mm,按周week w hh mm w hh mm,按月month dd hh mm dd hh mm","Parameter format: by day:day hh mm hh mm,by week:week w hh mm w hh mm,by month:month dd hh mm dd hh mm"}));
                    // RECINV is in seconds, from 1 to 65536.
                    _dictParamItems.Add(ParamType.RECINV, new ParameterItem(ParamType.RECINV, "数据保存间隔(s)","config","recinv",true,1,65536,new string[]{"数据保存间隔(s)","Data Record Interval(s)","设置范围1~65536","setting range: 1-65536"}));
                    _dictParamItems.Add(ParamType.SLEEP, new ParameterItem(ParamType.SLEEP, "设备休眠时段(按月、周、天)","config","sleep",false,0,0,new string[]{"设备休眠时段(按月、周、天)","Sleep Duration(Month,Week,Day)","参数格式:按天day hh mm hh mm,按周week w hh mm w hh mm,按月month dd hh mm dd hh mm","Parameter format: by day:day hh mm hh mm,by week:week w hh mm w hh mm,by month:month dd hh mm dd hh mm"}));
                    // SLEEPSW shares the command body sleep with SLEEP, so their Setting commands
                    // differ only in the value: on or off versus a schedule.
                    _dictParamItems.Add(ParamType.SLEEPSW, new ParameterItem(ParamType.SLEEPSW, "设备休眠开启状态","config","sleep",false,0,0,new string[]{"设备休眠开启状态","Sleep ON/OFF ","参数格式：开启休眠：on，取消休眠：off","Parameter format：turn on:on,turn off:off"}));
                    // SOCW is a percentage from 0 to 90; the break after it ends the PostB49
                    // table.
                    _dictParamItems.Add(ParamType.SOCW, new ParameterItem(ParamType.SOCW, "设备容量低告警值(%)", "config", "socw", true, 0, 90, new string[] { "设备容量低告警值(%)", "Capacity Low Alm(%)", "电池组容量低于此值时容量低告警，设置范围0~90", "Alarm when capacity is lower than the value,0~90" }));
                    break;
                case VersionID.PreB49:
                    
                    break;
            }
        }

 
        //生成“保存/设置/恢复/刷新”串口指令字符串
        //index是指当前参数项在参数列表中的位置， addr是指对应的从机地址
        public void GetCmdString(ParamSetType paramsettype)
        {
           // Every branch reads the item at _index and adds the one-based address. For an item
           // with CmdHeader config and CmdBody pov, Addr 0 and Setvalue 58000, Setting gives
           // config 1 pov 58000.
           switch (paramsettype)
            {
                case ParamSetType.Setting:
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1).ToString() + " " +
                                 _dictParamItems.ElementAt(_index).Value.CmdBody + " " + _setvalue;
                    break;
                // Refresh and Load share one format, header and address only, so the same example
                // gives config 1; nothing from the item besides its header is used.
                case ParamSetType.Refresh:
                case ParamSetType.Load:
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1).ToString();
                    break;
                // Save and Default use the item only for its header, so any index with the same
                // header gives the same command, such as config 1 save or config 1 default.
                case ParamSetType.Save:
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1).ToString() + " " + "save";
                    break;
                case ParamSetType.Default:
                    _cmdString = _dictParamItems.ElementAt(_index).Value.CmdHeader + " " + (_addr + 1).ToString() + " " + "default";
                    break;
            } 
 
        }


        /// <summary>
        /// Copies _setvalue into the item at _index without checking DictParamOperationResult, so
        /// the caller decides when a value counts as accepted.
        /// </summary>
        public void WriteParamValue()
        { 
            _dictParamItems.ElementAt(_index).Value.Itemvalue = _setvalue;
            //更新参数值
        }

        /// <summary>
        /// Works like the overload above, but takes the value from the caller and leaves Setvalue
        /// unchanged.
        /// </summary>
        public void WriteParamValue(string setvalue)
        {
            _dictParamItems.ElementAt(_index).Value.Itemvalue = setvalue;
            //更新参数值
        }

        //固定文字信息,这里用了简便方法处理，把弹出消息设计在这个方法里了
        public string GetSetNote(Language language, ParamSetStep step)
        {
            // Records the step as CurrSetStep before anything else, so the property reflects the
            // last note requested even when the returned text is empty.
            CurrSetStep = step;
            // Only CHS and EN are handled. Any other language leaves titleIndex at 0, and since
            // every inner switch covers only those two, the result stays empty.
            int titleIndex = 0;
            switch (language)
            {
                case Language.CHS:
                    titleIndex = 0;
                    break;
                case Language.EN:
                    titleIndex = 1;
                    break;
            }
            // The title comes from MultiLanguage entry 0 or 1 of the current item and is read for
            // every step. So _index must be valid even for steps whose text does not use it.
            string title = _dictParamItems.ElementAt(_index).Value.MultiLanguage[titleIndex];
            string res = string.Empty;
            switch (step)
            {
                case ParamSetStep.Ready:
                    switch (language)
                    {
                        case Language.CHS:
                            res = "就绪.";
                            break;
                        case Language.EN:
                            res = "Ready.";
                            break;
                    }
                    break;
                case ParamSetStep.Disconnect:
                    switch (language)
                    {
                        case Language.CHS:
                            res = "设备未连接.";
                            break;
                        case Language.EN:
                            res = "The device is disconnected.";
                            break;
                    }
                    break;
                case ParamSetStep.Offline:
                    switch (language)
                    {
                        case Language.CHS:
                            res = "所选设备未在线.";
                            break;
                        case Language.EN:
                            res = "The device selected is offline.";
                            break;
                    }
                    break;
                // Invalid returns the empty string set above.
                case ParamSetStep.Invalid:
                    break;
                // Progress text only; it reads no result flag and shows no dialog.
                case ParamSetStep.Setting:
                    switch (language)
                    {
                        case Language.CHS:
                            res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 正设置参数..." : "电池组单元正设置参数...";
                            break;
                        case Language.EN:
                            res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": is setting parameter..." : "Battery Module is setting parameter...";
                            break;
                    }
                    break;
                // GroupSetting and AfterGroupSet read BMS rather than _addr, so BMS must be set
                // before they are requested. CurrSettingDevice is shown plus one, like _addr.
                case ParamSetStep.GroupSetting:
                    switch (language)
                    {
                        case Language.CHS:
                            res = "电池组单元" + (BMS.CurrSettingDevice+1).ToString() + ": 正设置参数...";
                            break;
                        case Language.EN:
                            res = "Battery Module" + (BMS.CurrSettingDevice+1).ToString() + ": is setting parameter...";
                            break;
                    }
                    break;
                case ParamSetStep.AfterSetting:
                    switch (language)
                    {
                        case Language.CHS:
                            // Reads the Set flag stored by the caller. On failure the text is also
                            // shown in a modal message box titled with the item name, and the
                            // method returns only after the user closes it.
                            if (_dictParamOperationResult[ParamOperationType.Set])
                            {
                                res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 设置参数设置成功." : "电池组单元参数设置成功.";
                            }
                            else
                            {
                                res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 设置参数设置失败." : "电池组单元参数设置失败.";
                                System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                            }
                            break;
                        case Language.EN:
                            if (_dictParamOperationResult[ParamOperationType.Set])
                            {
                                res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": Parameter setting is succcessful." : "Parameter setting is successful.";
                            }
                            else
                            {
                                res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": Parameter setting is failed." : "Parameter setting is failed.";
                                System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                            }
                            break;
                    }

                    break;
                // Reports on the whole group from BMS: AllParameterSetSuccess chooses the branch,
                // and ParaSetFailDevice is inserted as is into the failure text.
                case ParamSetStep.AfterGroupSet:
                    switch (language)
                    {
                        case Language.CHS:
                            if (BMS.AllParameterSetSuccess)
                            {
                                res ="所有电池组单元参数设置成功.";
                            }
                            else
                            {
                                res = "电池组单元: " + BMS.ParaSetFailDevice + " 参数设置失败.";
                                System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                            }
                            break;
                        case Language.EN:
                            if (BMS.AllParameterSetSuccess)
                            {
                                res = "All Battery Modules Parameter setting is successful.";
                            }
                            else
                            {
                                res = "Battery Module: " + BMS.ParaSetFailDevice + " Parameter setting is failed.";
                                System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                            }
                            break;
                    }

                    break;
                // With Parallel true, IsOnline decides between a refreshing text and an offline
                // text. With Parallel false, the refreshing text is returned whatever IsOnline
                // holds.
                case ParamSetStep.BeforeRefresh:
                    switch (language)
                    {
                        case Language.CHS:
                            res = _bparallel ? IsOnline ? "电池组单元" + (_addr + 1).ToString() + ": 正刷新参数列表..." : "电池组单元" + (_addr + 1).ToString() + ":不在线." : "电池组单元正刷新参数列表...";
                            break;
                        case Language.EN:
                            res = _bparallel ? IsOnline ? "Battery Module" + (_addr + 1).ToString() + ":parameter list is refreshing..." : "Battery Module" + (_addr + 1).ToString() + ": is offline." : "Parameter list is refreshing...";
                            break;
                    }
                    break;
                // Follows the AfterSetting pattern with the Refresh flag, with separate wordings
                // for parallel and single mode; only failures open a message box.
                case ParamSetStep.Refresh:
                    switch (language)
                    {
                        case Language.CHS:
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    res = "电池组单元" + (_addr + 1).ToString() + ":参数列表刷新成功.";
                                }
                                else
                                {
                                    res = "电池组单元" + (_addr + 1).ToString() + ":参数列表刷新失败.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    res = "电池组单元刷新参数列表成功.";
                                }
                                else
                                {
                                    res = "电池组单元刷新参数列表失败.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    res = "Battery Module" + (_addr + 1).ToString() + ": Parameter list refreshes successfully.";
                                }
                                else
                                {
                                    res = "Battery Module" + (_addr + 1).ToString() + ": Fail to refresh parameter list.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Refresh])
                                {
                                    res = "Parameter list refresh successfully.";
                                }
                                else
                                {
                                    res = "Fail to refresh parameter list.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                    }

                    break;
                // Progress text before a save, with the module number included only in parallel
                // mode.
                case ParamSetStep.BeforeSave:
                    switch (language)
                    {
                        case Language.CHS:
                            res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 正保存当前参数列表值..." : "电池组单元正保存当前参数列表值...";
                            break;
                        case Language.EN:
                            res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": is saving current parameter list value..." : "Battery Module is saving current parameter list value......";
                            break;
                    }
                    break;
                // Reads the Save flag; failure texts also go to a message box, as in the other
                // result steps.
                case ParamSetStep.Save:
                    switch (language)
                    {
                        case Language.CHS:
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    res = "电池组单元" + (_addr + 1).ToString() + ": 已保存当前参数列表值.";
                                }
                                else
                                {
                                    res = "电池组单元" + (_addr + 1).ToString() + ": 保存当前参数列表值失败.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    res = "电池组单元已保存当前参数列表值.";
                                }
                                else
                                {
                                    res = "电池组单元保存当前参数列表值失败.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    res = "Battery Module" + (_addr + 1).ToString() + ": has saved current parameter list value.";
                                }
                                else
                                {
                                    res = "Battery Module" + (_addr + 1).ToString() + "Fail to save current parameter list value.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Save])
                                {
                                    res = "Battery Module has saved current parameter list value.";
                                }
                                else
                                {
                                    res = "Battery Module fail to save current parameter list value";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                    }
                    break;
                // Progress text before restoring defaults, with the module number included only in
                // parallel mode.
                case ParamSetStep.BeforeDefault:
                    switch (language)
                    {
                        case Language.CHS:
                            res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 正恢复默认参数列表..." : "电池组单元正恢复默认参数列表...";
                            break;
                        case Language.EN:
                            res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": is restoring parameter list value..." : "Battery Module is restoring parameter list value...";
                            break;
                    }
                    break;
                // Reads the Default flag, with the same success and failure handling as Save.
                case ParamSetStep.Default:
                    switch (language)
                    {
                        case Language.CHS:
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    res = "电池组单元" + (_addr + 1).ToString() + ": 恢复默认参数成功.";
                                }
                                else
                                {
                                    res = "电池组单元" + (_addr + 1).ToString() + ": 恢复默认参数失败.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    res = "电池组单元恢复默认参数成功.";
                                }
                                else
                                {
                                    res = "电池组单元恢复默认参数失败.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                        case Language.EN:
                            if (_bparallel)
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    res = "Battery Module" + (_addr + 1).ToString() + ": restores parameter list successful.";
                                }
                                else
                                {
                                    res = "Battery Module" + (_addr + 1).ToString() + "fail to restore parameter list.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            else
                            {
                                if (_dictParamOperationResult[ParamOperationType.Default])
                                {
                                    res = "Battery Module restores parameter list successful.";
                                }
                                else
                                {
                                    res = "Battery Module fail to restore parameter list.";
                                    System.Windows.Forms.MessageBox.Show(res, title, System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                                }
                            }
                            break;
                    }

                    break;
                // Progress text before a load.
                case ParamSetStep.BeforeLoad:
                    switch (language)
                    {
                        case Language.CHS:
                            res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 正获取参数列表..." : "电池组单元正获取参数列表...";
                            break;
                        case Language.EN:
                            res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": is getting parameter list..." : "Battery Module is getting parameter list...";
                            break;
                    }
                    break;
                // Load reads no result flag, so it always returns a success text and never opens a
                // dialog.
                case ParamSetStep.Load:
                    switch (language)
                    {
                        case Language.CHS:
                            res = _bparallel ? "电池组单元" + (_addr + 1).ToString() + ": 获取参数列表成功." : "电池组单元获取参数列表成功.";
                            break;
                        case Language.EN:
                            res = _bparallel ? "Battery Module" + (_addr + 1).ToString() + ": gets parameter list successfully." : "Battery Module gets parameter list successfully.";
                            break;
                    }
                    break;
                // CurrLoad always includes the module number, whatever Parallel holds.
                case ParamSetStep.CurrLoad:
                    switch (language)
                    {
                        case Language.CHS:
                            res = "电池组单元" + (_addr + 1).ToString() + ": 参数列表信息.";
                            break;
                        case Language.EN:
                            res = "Battery Module" + (_addr + 1).ToString() + ": parameter list information.";
                            break;
                    }
                    break;
            }
            // On failure the returned text is the same one the dialog showed, so the caller gets
            // it in both cases.
            return res;
        }



    }
}
