/*
 * Translates status codes and numeric identifiers into display text, severity levels and event
 * sources through fixed lookup tables. The static constructor builds every table from inline
 * two-column arrays before any member is used. Each public getter is a single TryGetValue call
 * against one table. String getters return their input unchanged when the key is missing, while
 * the other lookups fall back to -1, EventSource.UnKnown or a fixed text. Keys match exactly and
 * case-sensitively, and a null string passed to a string getter makes the lookup throw
 * ArgumentNullException.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralnovex.Battery
{
    static public class BatDictionary
    {
        /// <summary>
        /// Maps each basic status code, plus the weekday and day/week/month codes, to its Chinese
        /// display text; filled from basicState.
        /// </summary>
        private static Dictionary<string, string> _batDictChsName;
        private static Dictionary<string, string> _batDictSoc;
        /// <summary>
        /// Maps temperature status codes to display text; filled from temprState.
        /// </summary>
        private static Dictionary<string, string> _batDictTmepr;
        /// <summary>
        /// Holds the level number for each status code, from eventLevel. Stored values are only 0,
        /// 1 or 2, so the -1 that GetEventLevel returns for a miss never collides with a real
        /// entry.
        /// </summary>
        private static Dictionary<string, int> _batDictEventLevel;
        /// <summary>
        /// Holds the module event source for each integer key 0 to 4.
        /// </summary>
        private static Dictionary<int, EventSource> _batDictEventSource;
        /// <summary>
        /// Keyed by the decimal string form of a code ("0", "32", ...), not by an int, so callers
        /// must pass that exact string; "032" would miss.
        /// </summary>
        private static Dictionary<string, string> _batDictEventSensor;
        private static Dictionary<int, string> _batDictchsSource;
        /// <summary>
        /// Runs once, before the first access to any member, and fills all seven dictionaries. Add
        /// throws ArgumentException on a repeated key, so a duplicate row in any table below would
        /// make the type initializer fail, and every later call on BatDictionary would then throw
        /// TypeInitializationException.
        /// </summary>
        static BatDictionary()
        {
            _batDictChsName = new Dictionary<string, string>();
            _batDictSoc = new Dictionary<string, string>();
            _batDictTmepr = new Dictionary<string, string>();
            _batDictEventLevel = new Dictionary<string, int>();
            _batDictEventSource = new Dictionary<int, EventSource>();
            _batDictEventSensor = new Dictionary<string, string>();
            _batDictchsSource = new Dictionary<int, string>();

            // Each row is { code, display text }: column 0 becomes the key and column 1 the value
            // in _batDictChsName.
            string[,] basicState = new string[,]
            {
                { "Idle",      "搁置"           },
                { "Charge",    "充电"           },
                { "Dischg",    "放电"           },
                { "SysError",  "系统错误"       },
                { "Normal",    "正常"           },
                { "OV",        "过压保护"       },
                { "High",      "高压告警"       },
                { "Low",       "低压告警"       },
                { "UV",        "欠压保护"       },
                { "Sleep",     "关机电压"       },
                { "SC",        "短路保护"       },
                { "DOC",       "放电过流保护"   },
                { "DOCAlm",    "放电过流告警"   },
                { "COC",       "充电过流保护"   },
                { "COCAlm",    "充电过流告警"   },
                { "ON",        "开"             },
                { "OFF",       "关"             },
                { "Unknown",   "未知状态"       },
                { "Mon",       "周一"           },
                { "Tue",       "周二"           },
                { "Wed",       "周三"           },
                { "Thu",       "周四"           },
                { "Fri",       "周五"           },
                { "Sat",       "周六"           },
                { "Sun",       "周日"           },
                { "day",       "按天"           },
                { "week",      "按周"           },
                { "month",     "按月"           },
            };

            string[,] socState = new string[,]
            {
                { "Normal", "容量正常" },
                { "Low",    "容量低告警" },
                { "Full",   "容量正常" },
                { "Unknown", "未知状态" },
            };

            string[,] temprState = new string[,]
            {
                { "OT",   "过温保护" },
                { "UT",   "欠温保护" },
                { "High", "高温告警" },
                { "Low",  "低温告警" },
                { "Normal",  "正常"  },
                { "Unknown", "未知状态" },
            };

            // The object[,] holds boxed values, and the loop unboxes column 1 with (int). Any
            // numeric literal of another type would throw InvalidCastException there. Keys include
            // codes from both basicState and temprState, so one lookup covers both kinds.
            object[,] eventLevel = new object[,]
            {
                { "Idle",       0 },
                { "Charge",     0 },
                { "Dischg",     0 },
                { "SysError",   2 },
                { "Normal",     0 },
                { "OV",         2 },
                { "High",       1 },
                { "Low",        1 },
                { "UV",         2 },
                { "Sleep",      2 },
                { "SC",         2 },
                { "DOC",        2 },
                { "DOCAlm",     1 },
                { "COC",        2 },
                { "COCAlm",     1 },
                { "OT",         2 },
                { "UT",         2 },
                { "LT",         1 },
                { "HT",         1 },
                { "Unknown" ,   2 },
            };

            // Holds integer key and enum value pairs. The keys are unboxed with (int), so they
            // must stay int literals.
            object[,] source = new object[,]
            {
                { 0,  EventSource.ModuleSoc },
                { 1,  EventSource.ModuleBasic },
                { 2,  EventSource.ModuleCurrent },
                { 3,  EventSource.ModuleVoltage },
                { 4,  EventSource.ModuleTemperature },
            };

            string[,] sensor = new string[,]
            {
                {"0"  ,"Normal"},
                {"1"  ,"Input reverse"},
                {"2"  ,"Input over voltage"},
                {"32" ,"temperature sensor"},
                {"64" ,"voltage sensor"},
            };

            object[,] chsSource = new object[,]
            {
                {0, "basic state"},
                {1, "voltage state"},
                {2, "current state"},
                {3, "temperature state"},
            };

            _batDictChsName.Clear();
            // GetLength(0) is the row count of the 2-D array, 28 for basicState, so each row is
            // added exactly once.
            for (int i = 0; i < basicState.GetLength(0); i++)
            {
                _batDictChsName.Add(basicState[i, 0], basicState[i, 1]);
            }

            _batDictSoc.Clear();
            for (int i = 0; i < socState.GetLength(0); i++)
            {
                _batDictSoc.Add(socState[i, 0], socState[i, 1]);
            }

            _batDictTmepr.Clear();
            for (int i = 0; i < temprState.GetLength(0); i++)
            {
                _batDictTmepr.Add(temprState[i, 0], temprState[i, 1]);
            }

            _batDictEventLevel.Clear();
            for (int i = 0; i < eventLevel.GetLength(0); i++)
            {
                _batDictEventLevel.Add((string)eventLevel[i, 0], (int)eventLevel[i, 1]);
            }

            _batDictEventSource.Clear();
            for (int i = 0; i < source.GetLength(0); i++)
            {
                _batDictEventSource.Add((int)source[i, 0], (EventSource)source[i, 1]);
            }

            for (int i = 0; i < sensor.GetLength(0); i++)
            {
                _batDictEventSensor.Add(sensor[i, 0], sensor[i, 1]);
            }

            for (int i = 0; i < chsSource.GetLength(0); i++)
            {
                _batDictchsSource.Add((int)chsSource[i, 0], (string)chsSource[i, 1]);
            }
        }

        /// <summary>
        /// Returns the display text for a basic status code, or the code itself when it is not in
        /// the table; e.g. "Charge" gives its mapped text, while "Foo" comes back as "Foo".
        /// </summary>
        static public string GetChsName(string str)
        {
            string result = str;
            // TryGetValue overwrites result with null on a miss, which is why the ternary returns
            // str, not result, for unmapped codes.
            return _batDictChsName.TryGetValue(str, out result) ? result : str;
        }

        /// <summary>
        /// Uses the same fallback pattern against the SOC table; "Normal" and "Full" both map to
        /// the same text.
        /// </summary>
        static public string GetChsSocState(string str)
        {
            string result = str;
            return _batDictSoc.TryGetValue(str, out result) ? result : str;
        }

        static public string GetChsTemprName(string str)
        {
            string result = str;
            return _batDictTmepr.TryGetValue(str, out result) ? result : str;
        }

        /// <summary>
        /// Returns the stored level (0 to 2) for a known code and -1 otherwise. The match is
        /// case-sensitive, so "normal" gives -1.
        /// </summary>
        static public int GetEventLevel(string str)
        {
            int level = 0;
            return _batDictEventLevel.TryGetValue(str, out level) ? level : -1;
        }

        /// <summary>
        /// Maps 0 to 4 onto EventSource members; e.g. 3 gives ModuleVoltage, while 5 or -1 gives
        /// EventSource.UnKnown.
        /// </summary>
        static public EventSource GetMdlEventSource(int n)
        {
            EventSource source = EventSource.UnKnown;
            return _batDictEventSource.TryGetValue(n, out source) ? source : EventSource.UnKnown;
        }

        /// <summary>
        /// Returns the text for a sensor code string, or the input string itself when it is
        /// unmapped.
        /// </summary>
        static public string GetEventSensor(string str)
        {
            string result = str;
            return _batDictEventSensor.TryGetValue(str, out result) ? result : str;
        }

        /// <summary>
        /// An integer from 0 to 3 gives its source text; any other value gives the fixed fallback
        /// text, which is also the initial value.
        /// </summary>
        static public string GetEventChsSource(int n)
        {
            string source = "未知";
            return _batDictchsSource.TryGetValue(n, out source) ? source : "未知";
        }
    }
}
