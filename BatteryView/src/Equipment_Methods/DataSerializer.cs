/*
 * Reads a test script (Script.xml) into TestItem / SubTestItem objects. The history window runs the
 * first TestItem as "user defined data": the worker sends each SubTestItem's command and saves the
 * replies to a text file.
 *
 * Format (three levels, as NodeType names them: DeviceName, TestItem, SubTestItem):
 *
 *   <Script>
 *     <Device Name="RB48100">
 *       <TestItem Name="Export user data#导出用户数据" Description="...#...">
 *         <SubTestItem PassType="4" Time="5" Command="info" />
 *         <SubTestItem PassType="4" Time="10" Command="datalist history "
 *                      Regex="Press \[Enter\] to be continued" />
 *       </TestItem>
 *     </Device>
 *   </Script>
 *
 * TestItem: Name (required) and Description (optional, defaults to Name) hold the English and
 * Chinese texts separated by '#'.
 * SubTestItem attributes are the names in SubTestItem.ArrSubItemAttrName: PassType (int value of
 * PassType, or its name), Time (int seconds), Command (required), WithCommandVal ("true"),
 * Pre-Prompt / Post-Prompt ('#'-separated EN and CHS), RecPattern (end suffix), Regex (end regex),
 * ParamRegex (extracts Param), ParamFrom (index of the item whose Param is appended). An absent or
 * empty attribute is passed as null; an absent PassType is PassType.None.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EquipmentTest.Utilities;

namespace Equipment_Methods
{
    public class DataSerializer
    {
        #region Script.xml
        /// <summary>
        /// 读取脚本文件中的测试项
        /// Appends to testItems one TestItem per &lt;TestItem&gt; element of the script, in file order,
        /// each filled with its &lt;SubTestItem&gt; children.
        /// </summary>
        /// <param name="testItems">List the test items are added to</param>
        /// <param name="xmlPath">Path of the script file</param>
        public void LoadXmlFileInTestItem(List<TestItem> testItems, string xmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);

            XmlNodeList testItemNodes = doc.SelectNodes("//TestItem");
            foreach (XmlElement testItemNode in testItemNodes)
            {
                string name = testItemNode.GetAttribute("Name");
                if (string.IsNullOrEmpty(name))
                {
                    throw new Exception(xmlPath + ": a TestItem has no Name attribute");
                }
                string description = testItemNode.GetAttribute("Description");
                if (string.IsNullOrEmpty(description))
                {
                    description = name;
                }

                TestItem testItem = new TestItem(name, description);
                testItem.Index = testItems.Count;

                // The device level is optional; when present it names the device the script is for.
                XmlElement deviceNode = testItemNode.ParentNode as XmlElement;
                if (deviceNode != null && deviceNode.Name == "Device")
                {
                    testItem.DeviceName = deviceNode.GetAttribute("Name");
                    SubTestItem.strDeviceName = testItem.DeviceName;
                }

                foreach (XmlNode child in testItemNode.ChildNodes)
                {
                    XmlElement subNode = child as XmlElement;
                    if (subNode == null || subNode.Name != "SubTestItem") continue;
                    testItem.AddSubTestItem(new SubTestItem(ReadSubTestItemAttrs(subNode, xmlPath)));
                }

                testItems.Add(testItem);
            }
        }

        /// <summary>
        /// SubTestItem's constructor indexes every key of ArrSubItemAttrName, so each one is added,
        /// with null when the attribute is absent or empty.
        /// </summary>
        private static Dictionary<string, object> ReadSubTestItemAttrs(XmlElement subNode, string xmlPath)
        {
            Dictionary<string, object> attrs = new Dictionary<string, object>();
            foreach (string attrName in SubTestItem.ArrSubItemAttrName)
            {
                string val = subNode.GetAttribute(attrName);
                attrs[attrName] = string.IsNullOrEmpty(val) ? null : val;
            }

            if (attrs["Command"] == null)
            {
                throw new Exception(xmlPath + ": a SubTestItem has no Command attribute");
            }

            // PassType goes through Convert.ToInt32: store it as an int; a name such as "None" is
            // accepted too.
            string passType = (string)attrs["PassType"];
            int nPassType;
            if (passType == null)
            {
                nPassType = (int)PassType.None;
            }
            else if (!int.TryParse(passType, out nPassType))
            {
                nPassType = (int)(PassType)Enum.Parse(typeof(PassType), passType, true);
            }
            attrs["PassType"] = nPassType;

            // Time in seconds, 0 when absent.
            string time = (string)attrs["Time"];
            attrs["Time"] = time == null ? 0 : int.Parse(time);

            return attrs;
        }
        #endregion
    }
}
