/*
 * Loads connection settings from an XML configuration file into static properties shared by the
 * whole program, so InitializeConnectInfo must run before any of them are read. It uses the first
 * Item under ConnInfo. For each attribute it parses the value when CheckAttriVal returns true, and
 * otherwise falls back to a fixed default. The shift baud rate and byte sequence are read only
 * when IsNeedShift is true, and a missing sequence then aborts with an exception. The device name
 * key comes from a separate attribute dictionary read from the DevRef node.
 */
using BatteryView.Utilities;
using System;
using System.Collections.Generic;
using XmlUtilities;

namespace BatteryView.Utilities
{
    public static class ConnectInfo
    {
        public static bool IsNeedShift { get; set; }
        public static int ShiftBaud { get; set; }
        public static byte[] ShiftSeq { get; set; }
        public static string NameKeyString { get; set; }

        public static bool IsNeedCmdQuit { get; set; }
        public static string ConnectedFlag { get; set; }
        
        //配置通讯端口或者连接的设置信息

        public static void InitializeConnectInfo(string filename)
        {

            //加载配置文件，
            XmlUtilities.XmlUtilities.LoadXmlFile(filename);
            List<Dictionary<string, string>> listConnInfoAttrs = new List<Dictionary<string, string>>();
            //分析ConnInfo节点信息
            XmlUtilities.XmlUtilities.GetNodesAttrInfos("ConnInfo", "Item", ref listConnInfoAttrs);
            // Only the first ConnInfo Item counts; if none was found, indexing the empty list
            // throws.
            Dictionary<string, string> connInfoAttrs = listConnInfoAttrs[0];
            string tempStr = string.Empty;
            //通过字典去匹配各项属性，想属性字段写入预设系统配置对象
            if (XmlUtilities.XmlUtilities.CheckAttriVal(connInfoAttrs, "IsNeedCmdQuit", out tempStr, true))
                IsNeedCmdQuit = bool.Parse(tempStr);
            else
                IsNeedCmdQuit = true;
            #region 波特率转换、需要发送的数据
            if (XmlUtilities.XmlUtilities.CheckAttriVal(connInfoAttrs, "IsNeedShift", out tempStr, true))
                IsNeedShift = bool.Parse(tempStr);
            else
                IsNeedShift = false;
            // When IsNeedShift is false, ShiftBaud keeps whatever value it already had.
            if (IsNeedShift)//如果需要发送MII形式转换并设置波特率为
            {
                if (XmlUtilities.XmlUtilities.CheckAttriVal(connInfoAttrs, "ShiftBaud", out tempStr, true))
                    ShiftBaud = int.Parse(tempStr);
                else
                    ShiftBaud = 1200;

                if (XmlUtilities.XmlUtilities.CheckAttriVal(connInfoAttrs, "ShiftSeq", out tempStr, true))
                {
                    // Tokens are hex bytes separated by spaces, so "1B 02" gives {0x1B, 0x02}; a
                    // token that is not hex or is above FF makes Convert.ToByte throw.
                    string[] arrSeq = tempStr.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    ShiftSeq = new byte[arrSeq.Length];
                    for (int i = 0; i < arrSeq.Length; i++)
                    {
                        ShiftSeq[i] = Convert.ToByte(arrSeq[i], 16);
                    }
                }
                else
                    throw new Exception("The device is need to shift to console mode, but the shift sequence is null");
            }
            else//不需要发送shift情况下，设置的数据
            {
                ShiftSeq = null;
            }
            #endregion

            #region 
            //设备状态连接成功之后会返回特定的标识
            if (XmlUtilities.XmlUtilities.CheckAttriVal(connInfoAttrs, "ConnectedFlag", out tempStr, true))
                ConnectedFlag = (tempStr);
            else
                ConnectedFlag = "ralnovex";
            #endregion

            #region DevRef
            {
                Dictionary<string, string> devRefAttrs = new Dictionary<string, string>();
                //到<DevRef>   </DevRef>中查找<Item>中的属性
                XmlUtilities.XmlUtilities.GetNodesAttrInfos("DevRef", ref devRefAttrs);

                //获得设备名称的关键字匹配
                string strNameKey = string.Empty;
                if (XmlUtilities.XmlUtilities.CheckAttriVal(devRefAttrs, "NameKey", out strNameKey, true))
                    NameKeyString = strNameKey;
                else
                    NameKeyString = "Device name";
            }
            #endregion
        }
    }
}
