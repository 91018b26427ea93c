using System;
using System.Windows.Forms;
using Ralnovex.Battery;


namespace BatteryView.Utilities {
    public enum HVPwrDataType {
        Index,          //索引
        AvgTempr,       //平均温度 
        Volt,           //当前电压值
        Curr,           //当前电流值
        Tempr,          //BatteryTemperature值
        BTlow,          //BatteryTemperatureLow/Reason的值
        BThigh,         //BatteryTemperatureHigh/Reason 的值
        BVlow,          //BatteryVoltageLow/Reason的值
        BVhigh,         //BatteryVoltageHigh/Reason的值
        UTlow,          //UnitTemperatureLow/Reason的值
        UThigh,         //UnitTemperatureHigh/Reason的值
        UVlow,          //UnitVoltageLow/Reason的值
        UVhigh,         //UnitVoltageHigh/Reason的值
        BaseStat,       //整体状态
        VoltStat,       //电压栏状态
        CurrStat,       //电流栏状态
        TemprStat,      //温度栏状态
        CoulPercent,    //BatteryCoulombState的值
        CoulAH,         //BatteryCoulombState的值
        WHPercent,      //BatteryWhState的值
        CoulWH,         //BatteryWhState的值
        DateTime,       //当前时间
        BVStat,         //BatteryVoltage状态
        BTStat,         //CoulombTemper状态  
        UVStat,         //Unit Voltage状态
        UTStat,         //Unit Temper状态
        ErrCode,        //ErrCode状态
        ADVCHGCURR,     //建议充电电流
        ADVDISCHGCURR,  //建议放电电流
    }
}
