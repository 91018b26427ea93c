/*
 * Plain value record for one history row: an index, time text, high and low voltage and
 * temperature, current, three unsigned counters, four status strings and an event string.
 */
namespace Ralnovex.Battery
{
    public struct HistoryData
    {
        public int nIndex;
        public string strTime;
        public int VoltHigh;
        public int VoltLow;
        public int Curr;
        public int TemprHigh;
        public int TemprLow;
        public uint SurpCop;
        public uint LoopCount;
        public uint FullCop;

        public string BaseStatus;
        public string VolStatus;
        public string CurrStatus;
        public string TempStatus;

        public string strEvent; 
    }   
}
