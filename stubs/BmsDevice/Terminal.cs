// Stand-in for the battery management unit device, not a rebuilt firmware.
// The text console: one command line in, the echo and the answer out, formatted from the units' state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BmsDevice
{
    public class Terminal
    {
        public const string Prompt = "ralnovex>";
        public const string DebugPrompt = "ralnovex_debug>";
        public const string Success = "Command completed successfully";
        public const string Fail = "Invalid command or fail to excute";
        public const string Unknown = "Unknown command";
        public const string Pager = "Press [Enter] to be continued,other key to exit";
        public const int PageSize = 15;
        public const int BarcodeLength = 20;    // characters of a unit's barcode field
        static readonly int[] Rs485Rates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly Unit[] _units;
        readonly int _slots;            // addresses listed by pwr
        bool _debug;
        Queue<string> _pages = new Queue<string>();

        public int Rs485Rate = 9600;

        // Set by a command for Program: enter the bootloader, or power off for a while.
        public bool StartUpdate;
        public bool Shutdown;

        public Terminal(int units, int cells)
        {
            _units = new Unit[units];
            for (int i = 0; i < units; i++) _units[i] = new Unit(i + 1, cells);
            _slots = Math.Max(units, 8);
        }

        public bool Debug { get { return _debug; } set { _debug = value; } }

        string Ending { get { return _debug ? "$$\r\n" + DebugPrompt : Prompt; } }

        static string Line(string label, object value)
        {
            return label.PadRight(20) + ": " + Convert.ToString(value, Inv) + "\r\n";
        }

        static string Num(double v)
        {
            return v.ToString("0.###", Inv);
        }

        static bool IsInt(string s, out int n)
        {
            return int.TryParse(s, NumberStyles.Integer, Inv, out n);
        }

        // Splits a leading unit address off the arguments: "ctrl 2 cfet on" -> unit 2, "cfet on".
        Unit TakeUnit(ref string[] args, out bool bad)
        {
            bad = false;
            int n;
            if (args.Length > 0 && IsInt(args[0], out n))
            {
                args = args.Skip(1).ToArray();
                if (n < 1 || n > _units.Length) { bad = true; return null; }
                return _units[n - 1];
            }
            return _units[0];
        }

        /// <summary>Runs one line (without its end of line) and returns all bytes to write back.</summary>
        public string Execute(string line)
        {
            string cmd = line.Trim();
            if (cmd.Length == 0)
            {
                if (_pages.Count > 0)
                    return "\r\n" + NextPage();
                return "\r\n" + (_debug ? DebugPrompt : Prompt);
            }
            // Any other key leaves the pager; the line is then run as a command.
            _pages.Clear();

            string echo = cmd + "\r\n";
            string[] words = cmd.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0].ToLowerInvariant();
            string[] args = words.Skip(1).Select(w => w.ToLowerInvariant()).ToArray();
            string[] rawArgs = words.Skip(1).ToArray();
            string body;
            switch (verb)
            {
                case "login": body = Login(args); break;
                case "info": body = Info(args); break;
                case "getpwr": body = Getpwr(args); break;
                case "pwr": body = Pwr(); break;
                case "bat": body = Bat(args); break;
                case "totalcoul": body = TotalCoul(args); break;
                case "stat": body = Stat(args); break;
                case "data": body = Data(args); break;
                case "datalist": return echo + Datalist(args);
                case "config": body = Config(args); break;
                case "ctrl": body = Ctrl(args); break;
                case "prot": body = Prot(args); break;
                case "tbar": body = Tbar(rawArgs); break;
                case "eepe": body = Eepe(args); break;
                case "rs485": body = Rs485(args); break;
                case "cmdquit":
                    _debug = false;
                    return echo + Prompt;
                case "trst":
                    _debug = false;
                    return echo + "@\r\n" + Prompt;
                case "shut":
                    _debug = false;
                    Shutdown = true;
                    return echo + "Shut down\r\n";
                case "updata":
                    _debug = false;
                    StartUpdate = true;
                    return echo + "C";
                default: body = Unknown + "\r\n"; break;
            }
            return echo + body + Ending;
        }

        string Login(string[] args)
        {
            if (args.Length == 1 && args[0] == "debug")
            {
                _debug = true;
                return string.Empty;
            }
            int n;
            if (args.Length == 2 && args[1] == "debug" && IsInt(args[0], out n) && n >= 1 && n <= _units.Length)
            {
                _units[n - 1].LoggedIn = true;
                _debug = true;
                return string.Empty;
            }
            return Fail + "\r\n";
        }

        string Info(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad || args.Length > 0) return Fail + "\r\n";
            StringBuilder sb = new StringBuilder();
            sb.Append(Line("Device address", u.Address));
            sb.Append(Line("Manufacturer", "Ralnovex"));
            sb.Append(Line("Device name", "RB48100"));
            sb.Append(Line("Board version", "RB48100-V1"));
            sb.Append(Line("Main Soft version", "V1.0"));
            sb.Append(Line("Barcode", u.Barcode));
            sb.Append(Line("Cell Number", u.CellVolt.Length));
            sb.Append(Success + "\r\n");
            return sb.ToString();
        }

        string Getpwr(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad || args.Length > 0) return Fail + "\r\n";
            StringBuilder sb = new StringBuilder();
            sb.Append(Line("Voltage", u.ModuleVolt));
            sb.Append(Line("Current", u.ActualCurr));
            sb.Append(Line("Temperature", u.Tempr));
            sb.Append(Line("Basic Status", u.BasicStatus));
            sb.Append(Line("Coulomb", u.Soc + "%"));
            sb.Append("Battery  Volt   Tempr\r\n");
            for (int i = 0; i < u.CellVolt.Length; i++)
                sb.Append(string.Format(Inv, "{0} # {1} # {2} #\r\n", i, u.CellVolt[i], u.CellTempr[i]));
            sb.Append(Success + "\r\n");
            return sb.ToString();
        }

        string Pwr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Power Volt   Curr   Tempr  Base.St  Coulomb\r\n");
            for (int a = 1; a <= _slots; a++)
            {
                if (a <= _units.Length)
                {
                    Unit u = _units[a - 1];
                    sb.Append(string.Format(Inv, "{0,-5} {1,-6} {2,-6} {3,-6} {4,-9} {5}%\r\n",
                        a, u.ModuleVolt, u.ActualCurr, u.Tempr, u.BasicStatus, u.Soc));
                }
                else
                    sb.Append(string.Format(Inv, "{0,-5} {1,-6} {2,-6} {3,-6} {4,-9} {5}\r\n", a, "-", "-", "-", "Absent", "-"));
            }
            sb.Append(Success + "\r\n");
            return sb.ToString();
        }

        string Bat(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad || args.Length > 0) return Fail + "\r\n";
            StringBuilder sb = new StringBuilder();
            sb.Append("Battery  Volt   Curr   Tempr  Base.St  Volt.St  Curr.St  Temp.St  SOC   Coulomb  BAL\r\n");
            for (int i = 0; i < u.CellVolt.Length; i++)
                sb.Append(string.Format(Inv, "{0,-8} {1,-6} {2,-6} {3,-6} {4,-9} {5,-8} {6,-8} {7,-8} {8,-5} {9,-8} {10}\r\n",
                    i, u.CellVolt[i], u.ActualCurr, u.CellTempr[i], u.BasicStatus, "Normal", "Normal", "Normal",
                    u.Soc + "%", u.RemainCoul, "N"));
            sb.Append(Success + "\r\n");
            return sb.ToString();
        }

        // "totalcoul" shows mAh, or "none" after eepe 0 until one is written; "totalcoul <Ah>" sets it
        // (the program sends A.h).
        string TotalCoul(string[] args)
        {
            Unit u = _units[0];
            if (args.Length == 0)
                return Line("Total Coul", u.TotalCoul < 0 ? "none" : Convert.ToString(u.TotalCoul, Inv)) + Success + "\r\n";
            double ah;
            if (args.Length == 1 && double.TryParse(args[0].Replace(',', '.'), NumberStyles.Float, Inv, out ah) && ah >= 0)
            {
                u.TotalCoul = (int)Math.Round(ah * 1000);
                return "Test result:pass\r\n";
            }
            return "Test result:fail\r\n";
        }

        string Stat(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad || args.Length > 0) return Fail + "\r\n";
            return Line("Cycle Times", u.Cycle) + Line("Data Items", u.Events.Count)
                + Line("HisData Items", u.History.Count) + Success + "\r\n";
        }

        static string RecordDetail(Record r)
        {
            return Line("Item Index", r.Index) + Line("Time", r.Time.ToString("yy-MM-dd HH:mm:ss", Inv))
                + Line("Voltage", r.Volt) + Line("Current", r.Curr) + Line("Temperature", r.Tempr)
                + Line("Coulomb", r.Soc + "%") + Line("Status", r.Status);
        }

        static string RecordRow(Record r)
        {
            return string.Format(Inv, "{0,-5} {1,-20} {2,-7} {3,-7} {4,-7} {5,-7} {6}\r\n",
                r.Index, r.Time.ToString("yy-MM-dd HH:mm:ss", Inv), r.Volt, r.Curr, r.Tempr, r.Soc + "%", r.Status);
        }

        // data <type> | data <type> <i> | data <N> <type> | data <N> <type> <i>
        string Data(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad || args.Length < 1 || args.Length > 2) return Fail + "\r\n";
            List<Record> list = u.Records(args[0]);
            if (list == null) return Fail + "\r\n";
            if (args.Length == 1)
            {
                if (list.Count == 0) return "No data\r\n" + Success + "\r\n";
                return RecordDetail(list[list.Count - 1]) + Success + "\r\n";
            }
            int i;
            if (!IsInt(args[1], out i) || i < 0 || i >= list.Count) return Fail + "\r\n";
            return RecordDetail(list[i]) + Success + "\r\n";
        }

        // datalist <type> [dtls] [start]: pages of 15 records; Enter shows the next page.
        string Datalist(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad || args.Length < 1) return Fail + "\r\n" + Ending;
            List<Record> list = u.Records(args[0]);
            bool dtls = args.Length > 1 && args[1] == "dtls";
            int argStart = dtls ? 2 : 1;
            int start = 0;
            if (list == null || (dtls && args[0] == "misc") || args.Length > argStart + 1
                || (args.Length == argStart + 1 && (!IsInt(args[argStart], out start) || start < 0)))
                return Fail + "\r\n" + Ending;

            _pages.Clear();
            StringBuilder page = new StringBuilder();
            if (!dtls) page.Append("Item  Time                 Volt    Curr    Tempr   Coulomb Status\r\n");
            int onPage = 0;
            for (int i = start; i < list.Count; i++)
            {
                if (onPage == PageSize)
                {
                    _pages.Enqueue(page.ToString());
                    page.Clear();
                    onPage = 0;
                }
                page.Append(dtls ? RecordDetail(list[i]) + "\r\n" : RecordRow(list[i]));
                onPage++;
            }
            _pages.Enqueue(page.ToString());
            return NextPage();
        }

        string NextPage()
        {
            string text = _pages.Dequeue();
            if (_pages.Count > 0)
                return text + Pager;
            return text + Success + "\r\n" + Ending;
        }

        // config [N] | config [N] default | config [N] save | config [N] <name> <value>
        string Config(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad) return Fail + "\r\n";
            if (args.Length == 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string p in Unit.ParamNames) sb.Append(Line(p, Num(u.Params[p])));
                return sb.ToString() + Success + "\r\n";
            }
            if (args.Length == 1 && args[0] == "default")
            {
                u.SetParamDefaults();
                return Success + "\r\n";
            }
            if (args.Length == 1 && args[0] == "save")
                return Success + "\r\n";
            double v;
            string name = args.Length == 2 ? args[0].ToUpperInvariant() : null;
            if (name != null && u.Params.ContainsKey(name)
                && double.TryParse(args[1], NumberStyles.Float, Inv, out v))
            {
                u.Params[name] = v;
                return Success + "\r\n";
            }
            return Fail + "\r\n";
        }

        // ctrl [N] | ctrl [N] default | ctrl [N] <name> | ctrl [N] <name> on|off
        string Ctrl(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad) return Fail + "\r\n";
            if (args.Length == 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string c in Unit.CtrlNames) sb.Append(Line(c, u.Ctrls[c] ? "ON" : "OFF"));
                return sb.ToString() + Success + "\r\n";
            }
            if (args.Length == 1 && args[0] == "default")
            {
                u.SetCtrlDefaults();
                return Success + "\r\n";
            }
            string name = args[0].ToUpperInvariant();
            if (!u.Ctrls.ContainsKey(name)) return Fail + "\r\n";
            if (args.Length == 1)
                return Line(name, u.Ctrls[name] ? "ON" : "OFF") + Success + "\r\n";
            if (args.Length == 2 && (args[1] == "on" || args[1] == "off"))
            {
                u.Ctrls[name] = args[1] == "on";
                return Success + "\r\n";
            }
            return Fail + "\r\n";
        }

        // prot [N] | prot [N] default | prot [N] <name> en|dis
        string Prot(string[] args)
        {
            bool bad;
            Unit u = TakeUnit(ref args, out bad);
            if (bad) return Fail + "\r\n";
            if (args.Length == 0)
            {
                StringBuilder sb = new StringBuilder("Enabled".PadRight(20) + ": ");
                foreach (string p in Unit.ProtNames)
                    if (u.Prots[p]) sb.Append(p + " ");
                return sb.ToString() + "\r\n" + Success + "\r\n";
            }
            if (args.Length == 1 && args[0] == "default")
            {
                u.SetProtDefaults();
                return Success + "\r\n";
            }
            string name = args[0].ToUpperInvariant();
            if (args.Length == 2 && u.Prots.ContainsKey(name) && (args[1] == "en" || args[1] == "dis"))
            {
                u.Prots[name] = args[1] == "en";
                return Success + "\r\n";
            }
            return Fail + "\r\n";
        }

        string Tbar(string[] rawArgs)
        {
            if (rawArgs.Length != 1 || rawArgs[0].Length > BarcodeLength) return "Test result:fail\r\n";
            _units[0].Barcode = rawArgs[0];
            return "Test result:pass\r\n";
        }

        // eepe 0 erases the EEPROM (barcode, total coulomb, parameters, controls); eepe shows it.
        string Eepe(string[] args)
        {
            Unit u = _units[0];
            if (args.Length == 0)
                return Line("EEPROM", u.EepromErased ? "erased" : "written") + Success + "\r\n";
            if (args.Length == 1 && args[0] == "0")
            {
                u.Barcode = string.Empty;
                u.TotalCoul = -1;
                u.SetDefaults();
                u.EepromErased = true;
                return Success + "\r\n";
            }
            return Fail + "\r\n";
        }

        // rs485 shows the RS485 baud rate; rs485 <baud> sets it.
        string Rs485(string[] args)
        {
            int baud;
            if (args.Length == 0)
                return Line("RS485 baudrate", Rs485Rate) + Success + "\r\n";
            if (args.Length == 1 && IsInt(args[0], out baud) && Rs485Rates.Contains(baud))
            {
                Rs485Rate = baud;
                return Success + "\r\n";
            }
            return Fail + "\r\n";
        }
    }
}
