/*
 * Declares enums that tag data sources, reading kinds, module and cell status codes and system
 * fault flags, and their numbers come from member order.
 */
namespace BatteryView.Utilities
{
    /// <summary>
    /// Names stay lower case as they stand; getpwr is first, so a default DataSource is getpwr, and
    /// notdefined is last.
    /// </summary>
    public enum DataSource
    {
        getpwr,
        celldata,
        pwrs,
        extendcmd,
        notdefined
    }

    /// <summary>
    /// TOLCOUNT and NONE come first, at 0 and 1, so a default DataType is TOLCOUNT rather than
    /// NONE.
    /// </summary>
    public enum DataType
    {
        TOLCOUNT,
        NONE,

        INDEX,
        SCANINDEX,
        SCANTIME,
        ADDRINDEX,

        DATETIME,

        VOLT,
        CURR,
        TEMPR,
        CELLDATA,
        LOWTEMPR,
        HIGHTEMPR,
        LOWVOLT,
        HIGHVOLT,
        LOWVOLTINDEX,
        HIGHVOLTINDEX,

        BASICSTATE,
        VOLTSTATE,
        CURRSTATE,
        TEMPRSTATE,
        CAPA,
        BVSTATE,
        BTSTATE,
        COULSTATE,
        PWREVENT,

        BATEVENT,
        SYSFAULT,

        EVENT,

        ERRORCODE,

        CYCLE,
        ADVCHGCURR,
        ADVDISCHGCURR,
        BAL
    }
    /// <summary>
    /// Values follow prefix groups in fixed order: Basic_ 0 to 7, Curr_ 8 to 15, Volt_ 16 to 22,
    /// Tempr_ 23 to 28, CellVolt_ 29 to 35 and CellTempr_ 36 to 41, so inserting a member shifts
    /// every later group.
    /// </summary>
    public enum StatusID
    {
        Basic_Idle,
        Basic_Charge,
        Basic_Discharge,
        Basic_Syserror,
        Basic_Poweroff,
        Basic_Sleep,
        Basic_Unknown,
        Basic_Permanentprot,
        Curr_Normal,
        Curr_COCAlm,
        Curr_COC,
        Curr_COC2,
        Curr_DOCAlm,
        Curr_DOC,
        Curr_DOC2,
        Curr_SC,
        Volt_Normal,
        Volt_OV,
        Volt_High,
        Volt_Low,
        Volt_UV,
        Volt_Sleep,
        Volt_Unknown,
        Tempr_Normal,
        Tempr_OT,
        Tempr_High,
        Tempr_Low,
        Tempr_UT,
        Tempr_Unknown,
        CellVolt_Normal,
        CellVolt_OV,
        CellVolt_High,
        CellVolt_Low,
        CellVolt_UV,
        CellVolt_Sleep,
        CellVolt_Unknown,
        CellTempr_Normal,
        CellTempr_OT,
        CellTempr_High,
        CellTempr_Low,
        CellTempr_UT,
        CellTempr_Unknown,
    }

    /// <summary>
    /// The Cell and Module blocks list the same nine conditions in the same order, so a module code
    /// is its cell code plus 9, e.g. CellOT 5 and ModuleOT 14; the Sys flags run from 18 to 27.
    /// </summary>
    public enum SysStatusType : int
    {
        CellOV = 0,
        CellHV,
        CellLV,
        CellUV,
        CellSlp,
        CellOT,
        CellHT,
        CellLT,
        CellUT,
        ModuleOV,
        ModuleHV,
        ModuleLV,
        ModuleUV,
        ModuleSlp,
        ModuleOT,
        ModuleHT,
        ModuleLT,
        ModuleUT,
        SysDCOV,
        SysRV,
        SysCMosFail,
        SysDMosFail,
        SysComm,
        SysAddr,
        SysVoltSensor,
        SysCurrSensor,
        SysIIC,
        SysBmic
    }
}
