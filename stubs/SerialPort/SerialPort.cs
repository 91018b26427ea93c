// Stand-in for System.IO.Ports.SerialPort, compiled into BatteryView only when it is not built on
// Windows: Mono's SerialPort cannot set ReceivedBytesThreshold, never raises DataReceived and cannot open
// a pseudo-terminal. This one opens the tty device named by PortName through libc, sets it raw at
// BaudRate, and raises DataReceived from a reader thread. Only the members the program calls are here.
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public class SerialDataReceivedEventArgs : EventArgs
    {
        public SerialDataReceivedEventArgs(SerialData eventType)
        {
            EventType = eventType;
        }

        public SerialData EventType { get; private set; }
    }

    public class SerialPort : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, TCSANOW = 0;
        private int _fd = -1;
        private Thread _reader;
        private volatile bool _open;
        private readonly MemoryStream _received = new MemoryStream();

        public SerialPort(string portName)
        {
            PortName = portName;
            BaudRate = 9600;
            DataBits = 8;
            StopBits = StopBits.One;
            Encoding = new ASCIIEncoding();
            ReadBufferSize = 4096;
            WriteBufferSize = 2048;
            ReceivedBytesThreshold = 1;
        }

        public event SerialDataReceivedEventHandler DataReceived;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Encoding Encoding { get; set; }
        public int ReadBufferSize { get; set; }
        public int WriteBufferSize { get; set; }
        /// <summary>
        /// ReadBufferSize, WriteBufferSize and ReceivedBytesThreshold are only stored here.
        /// DataReceived fires after every read that returns any bytes, even one, whereas the real
        /// class waits until the threshold count is buffered.
        /// </summary>
        public int ReceivedBytesThreshold { get; set; }

        public bool IsOpen
        {
            get { return _open; }
        }

        public void Open()
        {
            if (_open)
            {
                throw new InvalidOperationException("The port is already open.");
            }
            int fd = open(PortName, O_RDWR | O_NOCTTY);
            if (fd < 0)
            {
                throw new IOException("Cannot open " + PortName + " (errno " + Marshal.GetLastWin32Error() + ")");
            }
            byte[] termios = new byte[256];
            if (tcgetattr(fd, termios) == 0)
            {
                // Only raw mode and the speed are applied, unlike the real class, which sets
                // DataBits and StopBits on Open. A failed tcgetattr or tcsetattr leaves the device
                // as it was and raises no error.
                cfmakeraw(termios);
                cfsetspeed(termios, SpeedCode(BaudRate));
                tcsetattr(fd, TCSANOW, termios);
            }
            _fd = fd;
            _open = true;
            _reader = new Thread(ReadLoop) { IsBackground = true, Name = "SerialPort " + PortName };
            _reader.Start();
        }

        public void Close()
        {
            if (!_open)
            {
                return;
            }
            _open = false;
            if (_reader != null && _reader != Thread.CurrentThread)
            {
                _reader.Join(1000);
            }
            close(_fd);
            _fd = -1;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>The serial device files of this machine (USB, ACM and on-board ports).</summary>
        public static string[] GetPortNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (string pattern in new string[] { "ttyUSB*", "ttyACM*", "ttyS*" })
            {
                names.AddRange(Directory.GetFiles("/dev", pattern));
            }
            return names.ToArray();
        }

        /// <summary>
        /// This returns the buffered text even after Close, where the real class throws
        /// InvalidOperationException on a closed port.
        /// </summary>
        public string ReadExisting()
        {
            lock (_received)
            {
                string text = Encoding.GetString(_received.GetBuffer(), 0, (int)_received.Length);
                _received.SetLength(0);
                return text;
            }
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.GetBytes(text);
            Write(bytes, 0, bytes.Length);
        }

        public void WriteLine(string text)
        {
            Write(text + "\n");
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (!_open)
            {
                throw new InvalidOperationException("The port is closed.");
            }
            while (count > 0)
            {
                byte[] chunk = new byte[count];
                Array.Copy(buffer, offset, chunk, 0, count);
                int n = write(_fd, chunk, (IntPtr)count).ToInt32();
                if (n < 0)
                {
                    throw new IOException("Write to " + PortName + " failed (errno " + Marshal.GetLastWin32Error() + ")");
                }
                offset += n;
                count -= n;
            }
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            PollFd[] fds = new PollFd[] { new PollFd { fd = _fd, events = POLLIN } };
            while (_open)
            {
                fds[0].revents = 0;
                if (poll(fds, 1, 100) <= 0 || (fds[0].revents & POLLIN) == 0)
                {
                    if (fds[0].revents != 0)
                    {
                        Thread.Sleep(100); // the other side is gone (hang-up); wait for Close
                    }
                    continue;
                }
                int n = read(_fd, buffer, (IntPtr)buffer.Length).ToInt32();
                if (n <= 0)
                {
                    continue;
                }
                lock (_received)
                {
                    _received.Write(buffer, 0, n);
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                {
                    // This always reports SerialData.Chars, whereas the real class reports Eof
                    // when its end-of-file character arrives.
                    handler(this, new SerialDataReceivedEventArgs(SerialData.Chars));
                }
            }
        }

        private static uint SpeedCode(int baud)
        {
            switch (baud)
            {
                case 1200: return 9;
                case 2400: return 11;
                case 4800: return 12;
                case 9600: return 13;
                case 19200: return 14;
                case 38400: return 15;
                case 57600: return 0x1001;
                case 115200: return 0x1002;
                case 230400: return 0x1003;
                // Any rate not listed silently opens at 9600, whereas the real class passes the
                // requested rate to the driver.
                default: return 13;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);
        [DllImport("libc")]
        private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")]
        private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);
        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")]
        private static extern int cfsetspeed(byte[] termios, uint speed);
    }
}
