/*
 * Shows one value from a data field collection on a gradient label, and writes "--" plus, in most
 * failure cases, a diagnostic text when the value can't be shown. Indicator holds the shared state
 * and the display logic, while FixedIndicator fills that state from an XML element's attributes
 * and from the command unit they name. The field index starts at -1 and the collection at null.
 * Both must therefore be set through FieldIdx and DfCollection before Show can put a real value on
 * the label.
 */
using System;
using System.Windows.Forms;
using Ralnovex.Battery;
using LabelGradient;


namespace BatteryView.Utilities.DataPresentation
{
    public class Indicator
    {
        protected const string _invalidStr = "--";
        protected string _cmdUnitName;
        protected string _fieldKey;

        protected const string NameofCmdUnitNameAttribute = "CmdUnit";
        protected const string NameofCmdDispStyleAttribute = "CmdDispStyle";
        protected const string NameofFieldKeyAttribute = "Key";

        protected LabelGradient.LabelGradient _lblGrd = new LabelGradient.LabelGradient();
        protected CmdDispStyle _cmdDispStype = CmdDispStyle.None;

        protected DataFieldCollection _dfCollection = null;
        /// <summary>
        /// -1 means no field has been matched; Show then shows "--" and leaves info empty.
        /// </summary>
        protected int _fieldIndex = -1;


        public Indicator()
        {

        }

        /// <summary>
        /// Empty hook for derived classes; Indicator itself ignores the address.
        /// </summary>
        public virtual void Show(int addr)
        {
        }

        public string CmdUnitName
        {
            get { return _cmdUnitName; }
        }

        public string FieldKey
        {
            get { return _fieldKey; }
        }

        public int FieldIdx
        {
            get { return _fieldIndex; }
            set { _fieldIndex = value; }
        }

        public DataFieldCollection DfCollection
        {
            get { return _dfCollection; }
            set { _dfCollection = value; }
        }

        public CmdDispStyle Style
        {
            get { return _cmdDispStype; }
        }

        public LabelGradient.LabelGradient LblGrd
        {
            get { return _lblGrd; }
        }

        /// <summary>
        /// Checks, in order, that the collection exists, that an index was set, that the index is
        /// in range and that the value is non-null; only when all of these pass does the label get
        /// the value's text. For example, with FieldIdx 3 and a collection of 3 fields, the range
        /// check fails and info names the Key attribute and its current value.
        /// </summary>
        public virtual void Show(out string info)
        {
            info = string.Empty;

            if (_dfCollection != null)
            {
                if (_fieldIndex != -1)
                {
                    if (_fieldIndex < _dfCollection.Count)
                    {
                        object field = _dfCollection[_fieldIndex].Value;
                        if (field != null)
                        {
                            this._lblGrd.Text = field.ToString();
                        }
                        else
                        {
                            _lblGrd.Text = _invalidStr;
                            info = "从数据源获取的数据是null，检查此控件配置的属性：CmdUnit 对应的命令行是否正确执行和解析";
                        }
                    }
                    else
                    {
                        _lblGrd.Text = _invalidStr;
                        info = "_fieldIndex的值为 -1，检查此控件配置的属性：Key，Key的当前值为:" + _fieldKey;
                    }
                }
                else
                {
                    _lblGrd.Text = _invalidStr;
                }
            }
            else
            {
                _lblGrd.Text = _invalidStr;
                info = "获得dataSource为空, 请检查控件配置的属性CmdDispStype，CmdDispStype的当前值为：" + _cmdDispStype.ToString();
            }
        }

    }

    public class FixedIndicator : Indicator
    {
        protected string _labeText;

        protected const string NameofLabelTextAttribute = "LabelText";

        /// <summary>
        /// Reads the CmdUnit attribute first because the display style depends on the command unit
        /// it names. A unit whose style is Mess, Row or Col sets the style. Any other style falls
        /// back to the CmdDispStyle attribute, which defaults to None. An unknown unit name throws,
        /// so Key and LabelText are read only for resolvable units.
        /// </summary>
        public FixedIndicator(XmlUtilities.ElementAttr eleAttr)
        {
            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofCmdUnitNameAttribute, out _cmdUnitName, string.Empty, false);

            CmdExeAndExtUnit cmdUnit = CoreDataUnit.RetrieveCmdExeAndExtUnit(_cmdUnitName);
            if (cmdUnit != null)
            {
                CmdDispStyle dispModeIndeed = cmdUnit.DispStyle;
                if (dispModeIndeed == CmdDispStyle.Mess || dispModeIndeed == CmdDispStyle.Row || dispModeIndeed == CmdDispStyle.Col)
                {
                    _cmdDispStype = dispModeIndeed;
                }
                else
                {
                    XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofCmdDispStyleAttribute, out _cmdDispStype, CmdDispStyle.None, false);
                }
            }
            else
            {
                throw new Exception("The CmdExeAndExtUnit " + _cmdUnitName + " referenced by the indicator is null");
            }

            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofFieldKeyAttribute, out _fieldKey, string.Empty, false);
            XmlUtilities.XmlUtilities.CheckAttriVal(eleAttr.AttrValDict, NameofLabelTextAttribute, out _labeText, string.Empty, false);


        }

        public string LabelText
        {
            get { return _labeText; }
        }
    }

}
