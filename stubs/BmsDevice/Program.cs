// Stand-in for the battery management unit device, not a rebuilt firmware.
// Reads the serial bytes from stdin and writes the device's answers to stdout, e.g. on a pseudo-terminal:
//   socat PTY,link=ttyBMS,raw,echo=0 EXEC:"mono stubs/BmsDevice/bin/Debug/net48/BmsDevice.exe"
// Arguments (optional): [units in the parallel system, default 2] [cells per unit, default 15]
// A unit's barcode field holds 20 characters (Terminal.BarcodeLength): tbar refuses a longer barcode.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;

namespace BmsDevice
{
    public static class Program
    {
        const byte SOH = 0x01, STX = 0x02, EOT = 0x04, ACK = 0x06, NAK = 0x15, CAN = 0x18;
        const int ShutSeconds = 5;          // "shut": the device is off (answers nothing) this long
        const int BootIdleSeconds = 60;     // a bootloader that got no block gives up and goes back to the console
        const int StallSeconds = 3;         // a transfer that stops this long after a block is broken off

        enum Mode { Console, Off, Boot }

        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        static Stream _out;
        static Terminal _term;
        static Mode _mode = Mode.Console;
        static DateTime _modeUntil;
        static readonly StringBuilder _line = new StringBuilder();
        static bool _lastWasCr;
        static readonly MemoryStream _frame = new MemoryStream();
        static DateTime _lastByte = DateTime.Now;
        static DateTime _lastNak = DateTime.Now;
        static int _expectedBlock = 1;      // of the transfer that runs; 1 when none runs
        static int _frames;                 // blocks received since the bootloader started

        public static int Main(string[] args)
        {
            int units = 2, cells = 15;
            if ((args.Length > 0 && !int.TryParse(args[0], out units)) || (args.Length > 1 && !int.TryParse(args[1], out cells))
                || units < 1 || cells < 1)
            {
                Console.Error.WriteLine("usage: BmsDevice [units] [cells]");
                return 2;
            }
            _term = new Terminal(units, cells);
            _out = Console.OpenStandardOutput();
            Stream input = Console.OpenStandardInput();
            BlockingCollection<byte> queue = new BlockingCollection<byte>();
            Thread reader = new Thread(() =>
            {
                byte[] buf = new byte[4096];
                int n;
                while ((n = input.Read(buf, 0, buf.Length)) > 0)
                    for (int i = 0; i < n; i++) queue.Add(buf[i]);
                queue.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            while (!queue.IsCompleted)
            {
                byte b;
                if (queue.TryTake(out b, 20))
                    OnByte(b);
                else
                    OnIdle();
            }
            return 0;
        }

        static void Write(string text)
        {
            Write(Latin1.GetBytes(text));
        }

        static void Write(params byte[] bytes)
        {
            _out.Write(bytes, 0, bytes.Length);
            _out.Flush();
        }

        static void OnByte(byte b)
        {
            DateTime now = DateTime.Now;
            _lastByte = now;
            if (_mode == Mode.Off)
            {
                if (now < _modeUntil) return;
                _mode = Mode.Console;
                _lastWasCr = false;
            }
            if (_mode == Mode.Boot)
            {
                OnBootByte(b);
                return;
            }

            // CR, LF or CR LF ends a line.
            if (b == '\n' && _lastWasCr)
            {
                _lastWasCr = false;
                return;
            }
            _lastWasCr = b == '\r';
            if (b == '\r' || b == '\n')
            {
                string line = _line.ToString();
                _line.Clear();
                Write(_term.Execute(line));
                if (_term.Shutdown)
                {
                    _term.Shutdown = false;
                    _mode = Mode.Off;
                    _modeUntil = now.AddSeconds(ShutSeconds);
                }
                if (_term.StartUpdate)
                {
                    _term.StartUpdate = false;
                    _mode = Mode.Boot;
                    _frame.SetLength(0);
                    _expectedBlock = 1;
                    _frames = 0;
                    _lastNak = now;
                }
            }
            else if (b == 0x08 || b == 0x7F)
            {
                if (_line.Length > 0) _line.Length--;
            }
            else if (b >= 0x20)
                _line.Append((char)b);
        }

        static void OnIdle()
        {
            if (_mode != Mode.Boot) return;
            DateTime now = DateTime.Now;
            double idle = (now - _lastByte).TotalSeconds;
            // A 128/1024-byte block with a one-byte sum is complete when no second check byte follows.
            if (_frame.Length > 0 && idle >= 0.05 && _frame.Length == 3 + DataLength() + 1)
                FinishFrame();
            else if (_frames == 0 && idle >= BootIdleSeconds)
            {
                _frame.SetLength(0);
                _mode = Mode.Console;
                Console.Error.WriteLine("bootloader: no frames, back to the console");
            }
            else if (idle >= (_expectedBlock == 1 ? 1 : StallSeconds) && (now - _lastNak).TotalSeconds >= 1)
            {
                // No transfer runs (none began, or one broke off): ask for a file from block 1.
                _frame.SetLength(0);
                _expectedBlock = 1;
                _lastNak = now;
                Write(NAK);
            }
        }

        static int DataLength()
        {
            return _frame.GetBuffer()[0] == STX ? 1024 : 128;
        }

        // XModem receiver: SOH|STX, block, 255-block, data, then an 8-bit sum or a CRC-16.
        static void OnBootByte(byte b)
        {
            if (_frame.Length == 0)
            {
                if (b == SOH || b == STX)
                    _frame.WriteByte(b);
                else if (b == EOT && _frames > 0 && _expectedBlock == 1)
                    Write(NAK);             // a transfer broke off and no whole file has come since
                else if (b == EOT)
                {
                    Write(ACK);
                    Console.Error.WriteLine("bootloader: " + (_expectedBlock - 1) + " blocks received, restarting");
                    _mode = Mode.Console;
                    _term.Debug = false;
                }
                else if (b == CAN && _frames == 0)
                    _mode = Mode.Console;
                else if (b == CAN)
                    _expectedBlock = 1;     // the transfer breaks off
                else if ((b == '\r' || b == '\n') && _expectedBlock == 1 && _line.ToString() == "info")
                {
                    _line.Clear();
                    Write(_term.Execute("info"));   // while it waits for a file the bootloader tells what it is
                }
                else if (b >= 0x20 && _expectedBlock == 1)
                    _line.Append((char)b);
                else if (b == '\r' || b == '\n')
                    _line.Clear();
                return;
            }
            _frame.WriteByte(b);
            if (_frame.Length == 3 + DataLength() + 2)
                FinishFrame();
        }

        static void FinishFrame()
        {
            byte[] f = _frame.ToArray();
            _frame.SetLength(0);
            int len = f[0] == STX ? 1024 : 128;
            bool ok = (byte)(f[1] + f[2]) == 0xFF;
            if (ok)
            {
                if (f.Length == 3 + len + 1)
                {
                    byte sum = 0;
                    for (int i = 3; i < 3 + len; i++) sum += f[i];
                    ok = sum == f[3 + len];
                }
                else
                    ok = Crc16(f, 3, len) == ((f[3 + len] << 8) | f[4 + len]);
            }
            if (ok && f[1] == (byte)_expectedBlock)
            {
                _expectedBlock++;
                _frames++;
            }
            else if (ok && f[1] != (byte)(_expectedBlock - 1))
                ok = false;             // neither the next block nor a repeat of the last one
            Write(ok ? ACK : NAK);
        }

        static int Crc16(byte[] data, int offset, int count)
        {
            int crc = 0;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i] << 8;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return crc;
        }
    }
}
