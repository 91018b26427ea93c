/*
 * Pairs a history data field type with the column header text used to show it.
 */
namespace BatteryView.Utilities
{
    public struct HistoryDataShowInfo
    {
        public HistoryDataFieldType historyDataType;
        public string colName;//表头列名称

        public HistoryDataShowInfo(HistoryDataFieldType datatype, string colname)
        {
            historyDataType = datatype;
            colName = colname;
        }
    }
}
