/*
 * Declares the parameter-setting step states and two delegate signatures for writing to an Excel
 * file path, one taking an array of DataTable, the other a single DataTable.
 */
using System.Data;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// Unlike ControlSetStep, it adds Empty, ReadOnly and NotSupport states and a BeforeSave and
    /// Save pair.
    /// </summary>
    public enum ParamSetStep
    {
        Ready,

        Empty,
        ReadOnly,

        Invalid,
        NotSupport,

        Disconnect,
        Offline,

        Setting,
        AfterSingleSetting,         //单参数设置后刷新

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

    public delegate void delegate_SavetoExcel(DataTable[] arrDataTable, string strExcelFilePath);
    public delegate void delegate_SavetoExcel_HisData(DataTable DataTable, string strExcelFilePath);
}
