/*
 * Builds an XMODEM packet as one byte array, and each read of Frame produces a new array.
 */
using System.Linq;

namespace Ralnovex.Battery
{
    public struct XmodemFrame
    {
        const byte _soh = 0x01;
        public byte _pktNum;
        public byte _pktNumCp;
        public byte[] _pktData;
        public byte chksum;
        public byte[] crc16;

        public byte[] Frame
        {
            get
            {
                // The order is 0x01, _pktNum, _pktNumCp, the data, then chksum if the data is
                // exactly 128 bytes, else crc16 as stored; e.g. 128 data bytes give a 132-byte
                // frame.
                return new[] { _soh }.Concat(new[] { _pktNum }).Concat(new[] { _pktNumCp }).Concat(_pktData).Concat(_pktData.Length == 128 ? new byte[] { chksum } : crc16).ToArray();
            }
        }
    }
}
