/*
 * Names each kind of task a TaskMessage can carry in its MsgFlag field, covering connection,
 * device and battery data, version updates, protection settings, history records, configuration
 * and console commands.
 */
using System;

namespace Ralnovex.Battery
{
    /// <summary>
    /// Members take implicit sequential values from zero, so adding a member before ReLogin shifts
    /// its value of 22 and every later value.
    /// </summary>
    public enum TaskFlag
    {
        Console,
        Connect,
        Disconnect,
        DeviceInfo,
        UpdateBatteryModuleData,
        UpdateBatteryData,
        UpdateVersion,
        ReUpdateVersion,
        ConfigRS485Rate,
        GetBatteryProtectPreferences,
        GetBatteryControl,
        SetBatteryProtectPreference,
        GetProtectionStaus,
        SetProtectEnable,
        GetHistoryData,
        GetHistoryItem,
        GetHistoryDataNumber,
        DeleteAllHistory,
        SendCommandLine,
        ScanModule,
        GetPwrs,
        GetCells,
        ReLogin,//22
        SetParam,
        RefreshConfig,
        SaveConfig,
        DefaultConfig,
        SetProtection,
        RefreshProtection,
        DefaultProtection,
        EquipmentTest,
        ShifttoConsole,
        SmartEnd
    }
}
