/*
 * Builds a status light from an XML element's attributes and decides, on each refresh, whether it
 * should appear. The constructor resolves the named command unit through CoreDataUnit, picks the
 * display style and then reads the field key, StatusKey or BitOffset, color, device list and
 * column name. It rejects duplicate devices and rejects StatusKey and BitOffset being set
 * together. WillShow first filters by the static device name that all instances share, then tests
 * the reading at _fieldIndex in _dfCollection, neither of which the constructor sets.
 */
using System;
using System.Drawing;
using System.Linq;
using BatteryView.Utilities;
using System.Windows.Forms;
using static BatteryView.Utilities.XmlUtilities.XmlUtilities;
using BatteryView.Utilities.CoreData;

namespace BatteryView.Utilities.DataPresentation
{
    public class DynamicIndicator : Indicator
    {
        public DynamicIndicator(
            XmlUtilities.ElementAttr eleAttr)
        {
            string devStr = string.Empty;

            // The command unit name is read first because the display style below depends on the
            // unit it resolves to.
            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofCmdUnitNameAttribute,
                out this._cmdUnitName, string.Empty, false);
            // A name that resolves to no unit ends construction with the exception in the else
            // branch.
            CmdExeAndExtUnit cmdExeAndExtUnit = CoreDataUnit.RetrieveCmdExeAndExtUnit(this._cmdUnitName);
            if (null != cmdExeAndExtUnit)
            {
                CmdDispStyle dispStyle = cmdExeAndExtUnit.DispStyle;
                // The unit's own style wins when it is Mess, Row or Col; any other value falls
                // back to the element's attribute, with None as the default.
                if ((dispStyle == CmdDispStyle.Mess) ||
                    (dispStyle == CmdDispStyle.Row) ||
                    (dispStyle == CmdDispStyle.Col))
                {
                    this._cmdDispStype = dispStyle;
                }
                else
                {
                    XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofCmdDispStyleAttribute,
                        out this._cmdDispStype, CmdDispStyle.None, false);
                }
            }
            else
            {
                throw new Exception(string.Format("The CmdExeAndExtUnit {0} referenced by the indicator is null",
                    this._cmdUnitName));
            }

            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict,
                NameofFieldKeyAttribute, out this._fieldKey, string.Empty, false);
            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict,
                NameofStatusKeyAttribute, out this._statuskey, string.Empty, true);
            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict,
                NameofBitOffsetAttribute, out this._bitOffset, -1, true);
            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict,
                NameofColorAttribute, out this._colorStr, string.Empty, false);
            // The match is exact and lower-case, so "Red" or any other text keeps the green set by
            // the _color initializer.
            switch (this._colorStr)
            {
                case "red":
                    this._color = Color.Red;
                    break;
                case "yellow":
                    this._color = Color.Yellow;
                    break;
                default:
                    break;
            }

            
            /**
             * Dev可能为空，要单独判断
             */
            if (XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofDeviceAttribute,
                out devStr, string.Empty, false))
            {
                // A missing or empty Device leaves _dev null, which makes WillShow hide the
                // control on every device.
                if (!string.IsNullOrEmpty(devStr))
                {
                    // Splits on spaces, ASCII commas and full-width commas and drops empty pieces,
                    // so "A, B" gives ["A", "B"].
                    string[] separator = { " ", ",", "，" };
                    this._dev = devStr.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                    // Distinct compares case-sensitively, so "A,A" throws here while "A,a" is
                    // accepted.
                    if (this._dev.Length != this._dev.Distinct().Count())
                    {
                        throw new Exception("属性 Device 包含重复的元素");
                    }
                }
            }

            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofColNameAttribute,
                out this._colName, string.Empty, false);

            // A bit offset of -1 means unset, so this rejects a configuration that gives both a
            // status text and a bit to test.
            if (!string.IsNullOrEmpty(this._statuskey) &&
                this._bitOffset != -1)
            {
                throw new Exception("属性 StatusKey 和 BitOffset 都有设置，不确定用哪一个设置控件显示");
            }
        }

        /**
         * 根据数据统一给控制的属性
         * */
        public bool WillShow(out string info)
        {
            bool bWillShow = false;
            info = string.Empty;

            // _devName is shared by all indicators; the first call that finds it empty asks
            // CoreDataUnit. Once it holds a name, it changes only through the DevName setter.
            if (string.IsNullOrEmpty(_devName))
            {
                _devName = CoreDataUnit.GetDevName();
            }

            /**
             * 每个控件都有一个属性 Device, 它有几个字符串构成，其中有些字符串对应设备名，有些字符串对应设备型号名
             * 如果Device中包含设备名或者设备型号名和当前显示界面对应的设备名或者设备型号名相同，那么这个控件就会显示，否则不显示
             */
            if (!string.IsNullOrEmpty(_devName))
            {
                // Membership is an exact, case-sensitive match against the tokens from Device. If
                // Device was missing or empty, _dev is still null and the control is hidden.
                if (null == _dev || !_dev.Contains(_devName))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // A null data collection, or a _fieldIndex of -1, puts the invalid text in the label
            // and leaves the result false.
            if (null != _dfCollection)
            {
                // 对于状态灯，出现匹配失败，终止这个状态灯的配置
                if (-1 != _fieldIndex)
                {
                    // An index past the end of the collection also marks the label invalid and
                    // returns false.
                    if (_fieldIndex >= _dfCollection.Count)
                    {
                        this._lblGrd.Text = _invalidStr;
                        info = "_fieldIndex的值为 -1，检查此控件配置的属性：Key，Key的当前值为:" + this._fieldKey;
                    }
                    else
                    {
                        object fieldVal = _dfCollection[_fieldIndex].Value;
                        if (fieldVal != null)
                        {
                            // The bit test takes precedence over the status text; the constructor
                            // makes sure that at most one of the two is set.
                            if (-1 != _bitOffset)
                            {
                                // Only double readings are bit-tested. Convert.ToInt64 rounds to
                                // the nearest integer, with halves going to the even one, so 5.6
                                // gives 6 and 2.5 gives 2.
                                if (fieldVal is double)
                                {
                                    Int64 intVal = Convert.ToInt64(fieldVal);

                                    // Tests bit _bitOffset of the reading; for example, with a
                                    // reading of 5.0 and an offset of 2, 5 & (1 << 2) = 4, so the
                                    // indicator shows. An offset of 64 or more wraps, because C#
                                    // masks a long shift count to six bits.
                                    if (0 != (intVal & (1L << this._bitOffset)))
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(this._statuskey))
                            {
                                // With StatusKey set, the indicator shows while the reading's text
                                // equals it, for example "Charge".
                                if (fieldVal.ToString() == this._statuskey)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                this._lblGrd.Text = _invalidStr;
                                info = "从数据源获取的数据是null，检查此控件配置的属性：CmdUnit 对应的命令行是否正确执行和解析";
                            }
                        }
                        else
                        {
                            this._lblGrd.Text = _invalidStr;
                            info = "从数据源获取的数据是null，检查此控件配置的属性：CmdUnit 对应的命令行是否正确执行和解析";
                        }
                    }
                }
                else
                {
                    // Here the label is marked invalid, but info stays empty.
                    this._lblGrd.Text = _invalidStr;
                }
            }
            else
            {
                this._lblGrd.Text = _invalidStr;
                info = "获得dataSource为空, 请检查控件配置的属性CmdDispStype，CmdDispStype的当前值为：" + this._cmdDispStype.ToString();
            }
            // Reaching this line means no match was found, so the control is hidden; only the bit
            // test and the status comparison return true.
            return bWillShow;
        }

        #region 选择性显示控件既有公共属性和私有属性，也有公共方法


        /// <summary>
        /// Returns -1 when BitOffset was not configured.
        /// </summary>
        public int BitOffset
        {
            get { return _bitOffset; }
        }

        /// <summary>
        /// Null when the Device attribute was missing or empty; otherwise it holds the split,
        /// duplicate-free tokens.
        /// </summary>
        public string[] Dev
        {
            get { return _dev; }
        }

        /// <summary>
        /// The setter is write-only and static, so one assignment changes the device that every
        /// indicator compares against on its next WillShow.
        /// </summary>
        public static string DevName
        {
            set { _devName = value; }
        }

        public string ColName
        {
            get { return this._colName; }
        }

        /// <summary>
        /// Yellow or red only when the Color attribute is exactly "yellow" or "red"; otherwise
        /// green.
        /// </summary>
        public Color Color
        {
            get { return this._color; }
        }

        #endregion

        #region 选择性显示控件的私有属性
        /// <summary>
        /// Null until it is set through DevName or filled lazily by WillShow.
        /// </summary>
        private static string _devName = null;
        private const string NameofColorAttribute       = "Color";
        private const string NameofStatusKeyAttribute   = "StatusKey";
        private const string NameofBitOffsetAttribute   = "BitOffset";
        private const string NameofColNameAttribute     = "ColName";
        private const string NameofDeviceAttribute      = "Device";

        /**
         * 控制显示颜色的字符串
         * */
        private string _colorStr;
        /**
         * 控制显示颜色的键值
         */
        private string _statuskey;
        /**
         * 这几个变量和_fieldkey组合而成控制显示颜色的依赖值
         */
        private int _bitOffset = -1;

        /**
         * 当前数据所属表格控件的名称
         * */
        private string _colName = null;

        /**
         * 此控件应该在哪些设备型号上显示
         * */
        private string[] _dev = null;
        /**
         * 根据不同的条件控制的颜色
         */
        private Color _color = Color.Green;

        int i = 0;
        #endregion
    }
}
