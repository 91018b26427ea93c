/*
 * A value type that pairs a SysStatusType with a display Color, two name strings and a bit mask.
 */
using System.Windows.Forms;
using System.Drawing;

namespace BatteryView.Utilities
{
    public struct SysStatusInfo
    {
        public SysStatusType id;
        public Color color;
        public string chsName;
        public string enName;
        public int bitmask;

        /// <summary>
        /// The constructor takes no mask argument, so bitmask always starts at 0 and must be
        /// assigned separately.
        /// </summary>
        public SysStatusInfo(SysStatusType id, Color color, string chsname, string enname)
        {
            this.id = id;
            this.color = color;
            this.chsName = chsname;
            this.enName = enname;
            this.bitmask = 0;
        }

        static public SysStatusInfo GetSysError(int bitwise)
        {
            SysStatusInfo sysError = new SysStatusInfo();

            return sysError;
        }
        static public void Show(int errorcode)
        {
            bool boolean = true;
        }
    }
}
