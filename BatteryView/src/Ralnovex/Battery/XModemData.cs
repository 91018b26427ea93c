/*
 * Checks a firmware .bin file and cuts it into XModem frames. Fill reads a version number and a
 * board text from the fixed offsets set in UpdateInfo, stores both in UpdateInfo's static fields,
 * and lets UpdateInfo.VerifyBinFile accept or reject them. Only then is the whole file split into
 * numbered 128-byte frames with a checksum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BatteryView.Utilities;

namespace Ralnovex.Battery
{
    /// <summary>
    /// 升级文件的XModem数据：检查.bin文件的版型和版本信息，并把文件切成128字节的校验和帧。
    /// </summary>
    public class XModemData
    {
        private const int BlockSize = 128;
        private const byte PadByte = 0x1A;
        private List<XmodemFrame> _xmodem = new List<XmodemFrame>();

        public List<XmodemFrame> Xmodem
        {
            get { return _xmodem; }
        }

        /// <summary>
        /// Reads the .bin file, checks it against the update config (UpdateInfo.VerifyBinFile), and
        /// fills the frames; false with errorInfo when the file cannot be used.
        /// </summary>
        public bool Fill(string binFilePath, string boardName, string devName, ref string errorInfo)
        {
            // Cleared first, so a failed call leaves Xmodem empty.
            _xmodem.Clear();
            if (!File.Exists(binFilePath))
            {
                errorInfo = "Bin file not found: " + binFilePath;
                return false;
            }
            byte[] content = File.ReadAllBytes(binFilePath);
            // Both fields must lie inside the file, or the Array.Copy and GetString below would
            // throw.
            if (content.Length < UpdateInfo.BinBoardInfoOffset + UpdateInfo.BinBoardInfoLen
                || content.Length < UpdateInfo.BinVersionOffset + UpdateInfo.BinVersionLen)
            {
                errorInfo = "Bin file too short: " + binFilePath;
                return false;
            }
            byte[] version = new byte[4];
            // At most 4 bytes are copied into a zeroed buffer, so a shorter version field leaves
            // the upper bytes zero.
            Array.Copy(content, UpdateInfo.BinVersionOffset, version, 0, Math.Min(4, UpdateInfo.BinVersionLen));
            UpdateInfo.BinVersion = BitConverter.ToInt32(version, 0);
            UpdateInfo.BinBoardInfo = Encoding.ASCII.GetString(content, UpdateInfo.BinBoardInfoOffset, UpdateInfo.BinBoardInfoLen).Trim(new char[] { '\0', '\n', '\r', ' ' });
            if (!UpdateInfo.VerifyBinFile(devName, boardName, UpdateInfo.BinVersion, UpdateInfo.BinBoardInfo, ref errorInfo))
            {
                if (string.IsNullOrEmpty(errorInfo))
                {
                    errorInfo = "Bin file " + UpdateInfo.BinBoardInfo + " does not fit " + devName + " " + boardName;
                }
                return false;
            }
            // A 300-byte file gives 3 frames, the last holding 44 file bytes and 84 pad bytes. The
            // byte cast wraps packet 256 to 0.
            for (int offset = 0, packetNumber = 1; offset < content.Length; offset += BlockSize, packetNumber++)
            {
                byte[] data = Enumerable.Repeat(PadByte, BlockSize).ToArray();
                Array.Copy(content, offset, data, 0, Math.Min(BlockSize, content.Length - offset));
                XmodemFrame frame = new XmodemFrame();
                frame._pktNum = (byte)packetNumber;
                // Packet 1 gives 254.
                frame._pktNumCp = (byte)(255 - (byte)packetNumber);
                frame._pktData = data;
                // Sum of the 128 bytes, keeping only its low 8 bits (sum mod 256).
                frame.chksum = (byte)data.Sum(b => b);
                _xmodem.Add(frame);
            }
            return true;
        }
    }
}
