/*
 * Declares the categories of history data and the field kinds a history record is built from, such
 * as index, time, readings, status and percent.
 */
using System;

namespace BatteryView.Utilities
{
    public enum HistoryDataType
    {
        Event,
        History,
        Misc,
    }

    public enum HistoryDataFieldType
    {
        Index,
        DateTime,
        Voltage,
        Current,
        Temperature,
        LowTempr,
        HighTempr,
        LowVolt,
        HighVolt,
        BasicStat,
        VoltStat,
        CurrStat,
        TemprStat,
        Percent,
        Event,
    }
}
