/*
 * Declares the shared vocabulary for working with the BMS: connection states, parameter and
 * control codes, event sources, the MsgFlag command set that RalnovexMessage and
 * BkgWorkerTimeoutArgs carry, and delegate signatures for finishing commands and sending text or
 * byte commands. IBms has a single DoNothing member, so delegateCmdFinish can return any type that
 * implements it.
 */
using BatteryView.Utilities;
using System;
using System.IO.Ports;
using WeifenLuo.WinFormsUI.Docking;

namespace Ralnovex.Battery
{
    /// <summary>
    /// Takes an info string and returns an untyped object, so callers must cast the result
    /// themselves.
    /// </summary>
    public delegate object RgxInfo(string strinfo);

    /// <summary>
    /// Console and SmartEnd each have connected and disconnected states, but only the console has a
    /// connecting state; LastUpdataError is first, so it is the default value 0.
    /// </summary>
    public enum ConnectState
    {
        LastUpdataError,
        ConsoleConnecting,
        ConsoleConnected,
        ConsoleDisconnected,
        SmartEndConnected,
        SmartEndDisconnected
    }

  
    /// <summary>
    /// None is 0, so a default ParamType means no parameter; many codes come in pairs where the
    /// second adds a trailing R, such as POV and POVR, and values are implicit, so inserting a
    /// member shifts every later number.
    /// </summary>
    public enum ParamType
    {
        None,
        POV,
        POVR,
        PHV,
        PHVR,
        PLV,
        PLVR,
        PUV,
        PUVR,
        PSLP,
        BOV,
        BOVR,
        BHV,
        BHVR,
        BLV,
        BLVR,
        BUV,
        BUVR,
        BSLP,
        COT,
        COTR,
        CHT,
        CHTR,
        CLT,
        CLTR,
        CUT,
        CUTR,
        DOT,
        DOTR,
        DHT,
        DHTR,
        DLT,
        DLTR,
        DUT,
        DUTR,
        EOT,
        EOTR,
        EHT,
        EHTR,
        ELT,
        ELTR,
        EUT,
        EUTR,
        HOT,
        HOTR,
        HEATT,
        HEATTR,
        CSV,
        CSC,
        ISS,
        ISV,
        VDO,
        VDOR,
        SOHP,
        MOSTemprHT,
        MOSTemprHTR,
        MOSTemprOT,
        MOSTemprOTR,
        COC,
        COCA,
        COCAR,
        DOC,
        DOCA,
        DOCAR,
        OCD,
        OCR,
        COCD,
        COCR,
        COC2,
        DOC2,
        OC2D,
        OC2R,
        SC,
        SCD,
        SCR,
        CLC,
        COC2D,
        COC2R,
        SHUTTIME,
        RECORD,
        RECINV,
        SLEEP,
        SLEEPSW,
        SOCW,
        SOCP,
        TIME,
        UVTIME,
        LCT
    }

    /// <summary>
    /// UnKnown is last and so has the highest value, not 0; a default EventSource is ModuleBasic.
    /// </summary>
    public enum EventSource
    {
        ModuleBasic,
        ModuleCurrent,
        ModuleVoltage,
        ModuleTemperature,
        CellVoltage,
        CellTemperature,
        Sensor,
        CycleAdded,
        OnLine,
        OffLine,
        ModuleSoc,
        CellSoh,
        UnKnown
    }

    /// <summary>
    /// None is explicitly 0, so a default MsgFlag, as in a message built by the parameterless
    /// RalnovexMessage constructor, means no command; the rest count up from SetCoul at 1.
    /// </summary>
    public enum MsgFlag
    {
        None = 0,
        SetCoul,
        SetMosfail,
        SetBarCode,

        PreInitialize,
        Initialize,
        ScanOpt,
        CreateExcel,

        Console,
        Connect,
        Reconnect,
        Shift2Dev,

        Shut,
        Disconnect,

        //部分数据命令
        DeviceInfo,     //更新响应页信息
        UpdateBatteryModuleData,      //更新对应页代码
        UpdateBatteryData,     //更新数据
        UpdateVersion,  // 更新Version命令
        ReUpdateVersion, //重新获得软件版本

        ConfigRS485Rate,
        //重要参数读取设置指令

        GetBatteryProtectPreferences,
        GetBatteryControl,
        SetBatteryProtectPreference,
        GetProtectionStaus,
        SetProtectEnable,

        GetHistoryData,
        GetHistoryItem,
        GetUnitDataItem,
        GetHistoryDataNumber,
        GetUserDefData,
        GetDetailedHisData,
        GetHistoryTotalCount,
        DeleteAllHistory,

        SendCommandLine,           //下发命令
        ScanModule,          //现场操作菜单

        GetPwrs,            //获取模块数据，用于wizard测试模式
        GetCells,           //获取体数据，用于wizard测试模式

        ReLogin,

        SetParam,   // 批量参数设置

        RefreshConfig,
        SaveConfig,
        Shift2Master,
        SaveHisData,
        DefaultConfig,

        SetProtection,
        RefreshProtection,
        DefaultProtection,
        // 设备校验
        EquipmentTest,
        ShifttoConsole,

        SmartEnd
    }

    /// <summary>
    /// CHG is 0, so a default ControlType is CHG rather than a neutral value; names shared with
    /// ParamType have different numbers, e.g. POV is 5 here and 1 there.
    /// </summary>
    public enum ControlType
    {
        CHG,
        DSG,
        BUZZCTRL,
        HEAT,
        CURRLIMIT,
        POV,
        PHV,
        PUV,
        PLV,
        PSLP,
        POT,
        PHT,
        PLT,
        PUT,
        BOV,
        BHV,
        BUV,
        BLV,
        BSLP,
        CBOT,
        CBHT,
        CBUT,
        CBLT,
        DBOT,
        DBHT,
        DBUT,
        DBLT,
        COC2,
        COC,
        COCA,
        DOC2,
        DOC,
        DOCA,
        SC,
        DRY,
        BUZZ,
        SMARTCHG,
        SOHP,
        CLC,
        SOCALARM
    }

    /// <summary>
    /// Uses an explicit int base, with Refresh 0, Default 1 and Save 2; these match the
    /// ParamOperationType members of the same names by name only, where they are 1, 4 and 3.
    /// </summary>
    public enum SetCommandType : int
    {
        Refresh,
        Default,
        Save
    }

    /// <summary>
    /// Two members, PreB49 at 0 and PostB49 at 1, so the default is PreB49.
    /// </summary>
    public enum VersionID
    {
        PreB49,
        PostB49
    }

    /// <summary>
    /// BMS接口
    /// </summary>
    public interface IBms
    {
        /// <summary>
        /// This is the only member, so a type needs just a parameterless DoNothing method to
        /// implement IBms.
        /// </summary>
        void DoNothing();
    }

    /// <summary>
    /// 命令完成处理函数
    /// </summary>
    public delegate IBms delegateCmdFinish(string strInfo);

    /// <summary>
    /// 更新响应页信息函数
    /// </summary>
    public delegate void delegateCheckUpdataPattern(string strinfo);

    /// <summary>
    /// 命令发送处理函数
    /// </summary>
    public delegate void delegateCmdSend(string str);


    /// <summary>
    /// 命令发送处理函数
    /// </summary>
    public delegate void delegateByteCmdSend(byte[] bytes, int offset, int count);

    /// <summary>
    /// Unlike ParamOperationType, it splits the already-fetched state into CtrlHasGotten and
    /// ProtHasGotten and has no Save member.
    /// </summary>
    public enum ControlOperationType
    {
        CtrlHasGotten,
        ProtHasGotten,
        Refresh,
        Default,
        Set
    }
    /// <summary>
    /// HasGot is 0, so a default ParamOperationType reads as already fetched.
    /// </summary>
    public enum ParamOperationType
    {
        HasGot,
        Refresh,
        Set,
        Save,
        Default
    }

}
