// Stand-in for the battery management unit device, not a rebuilt firmware.
// The state of one unit of the (parallel) system; the answers are formatted from it in Terminal.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BmsDevice
{
    public class Record
    {
        public int Index;
        public DateTime Time;
        public int Volt;        // mV
        public int Curr;        // mA
        public int Tempr;       // 1/1000 C
        public int Soc;         // %
        public string Status;
    }

    public class Unit
    {
        public static readonly string[] ParamNames = { "POV", "BOV", "BUV", "COT", "COC" };
        static readonly double[] ParamDefaults = { 58500, 3650, 2800, 55, 100000 };
        public static readonly string[] CtrlNames = { "CFET", "DFET", "BUZZ", "MOSTEST" };
        static readonly bool[] CtrlDefaults = { true, true, false, false };
        public static readonly string[] ProtNames = { "POV", "BOV", "BUV", "COC", "DOC" };
        static readonly string[] EventNames = { "CellOV", "CellUV", "COC", "DOC", "OT" };

        public int Address;                 // 1-based
        public string Barcode;
        public int[] CellVolt;              // mV
        public int[] CellTempr;             // 1/1000 C
        public int Curr;                    // mA, > 0 charging
        public int Tempr;                   // module temperature, 1/1000 C
        public int Soc;                     // %
        public int TotalCoul;               // mAh; -1: none written since the EEPROM was erased
        public int Cycle;
        public bool LoggedIn;
        public bool EepromErased;
        public Dictionary<string, double> Params = new Dictionary<string, double>();
        public Dictionary<string, bool> Ctrls = new Dictionary<string, bool>();
        public Dictionary<string, bool> Prots = new Dictionary<string, bool>();
        public List<Record> History = new List<Record>();
        public List<Record> Events = new List<Record>();
        public List<Record> Misc = new List<Record>();

        public Unit(int address, int cells)
        {
            int u = address - 1;
            Address = address;
            Barcode = "RN" + address.ToString("D10");
            CellVolt = new int[cells];
            CellTempr = new int[cells];
            for (int i = 0; i < cells; i++)
            {
                CellVolt[i] = 3300 + i + 10 * u;
                CellTempr[i] = 25000 + 100 * (i % 4);
            }
            Curr = 2000 - 100 * u;
            Tempr = 25000;
            Soc = 85 - u;
            TotalCoul = 100000;
            Cycle = 12;
            SetDefaults();

            DateTime t0 = new DateTime(2024, 1, 1, 0, 0, 0);
            for (int k = 0; k < 40; k++)
                History.Add(MakeRecord(k, t0, k % 2 == 0 ? "Charge" : "Discharge"));
            for (int k = 0; k < 20; k++)
                Events.Add(MakeRecord(k, t0, EventNames[k % EventNames.Length]));
            for (int k = 0; k < 5; k++)
                Misc.Add(MakeRecord(k, t0, "PowerOn"));
        }

        Record MakeRecord(int k, DateTime t0, string status)
        {
            return new Record
            {
                Index = k,
                Time = t0.AddMinutes(5 * k),
                Volt = 49000 + 10 * (k % 50) + 10 * (Address - 1),
                Curr = status == "Discharge" ? -1500 : 2000,
                Tempr = 25000 + 100 * (k % 5),
                Soc = 50 + k % 50,
                Status = status
            };
        }

        public void SetDefaults()
        {
            SetParamDefaults();
            SetCtrlDefaults();
            SetProtDefaults();
        }

        public void SetParamDefaults()
        {
            for (int i = 0; i < ParamNames.Length; i++) Params[ParamNames[i]] = ParamDefaults[i];
        }

        public void SetCtrlDefaults()
        {
            for (int i = 0; i < CtrlNames.Length; i++) Ctrls[CtrlNames[i]] = CtrlDefaults[i];
        }

        public void SetProtDefaults()
        {
            foreach (string p in ProtNames) Prots[p] = true;
        }

        // The current that flows: a switched-off charge (discharge) MOSFET stops charging (discharging).
        public int ActualCurr
        {
            get
            {
                if (Curr > 0 && !Ctrls["CFET"]) return 0;
                if (Curr < 0 && !Ctrls["DFET"]) return 0;
                return Curr;
            }
        }

        public int ModuleVolt { get { return CellVolt.Sum(); } }

        public string BasicStatus
        {
            get
            {
                int c = ActualCurr;
                return c > 0 ? "Charge" : c < 0 ? "Discharge" : "Idle";
            }
        }

        public int RemainCoul { get { return (int)((long)Math.Max(0, TotalCoul) * Soc / 100); } }

        public List<Record> Records(string type)
        {
            switch (type)
            {
                case "history": return History;
                case "event": return Events;
                case "misc": return Misc;
                default: return null;
            }
        }
    }
}
