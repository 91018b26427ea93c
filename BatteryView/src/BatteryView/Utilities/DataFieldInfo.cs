/*
 * Describes one data field: its column text for each language, regex, value type, accuracy, key
 * and show/save flags, plus a settable value. It is built either from a data type and a single
 * column name or from an attribute dictionary, and Copy duplicates it. The attribute constructor
 * reads each attribute through CheckAttriVal, and some calls take a fourth argument computed from
 * fields read earlier, so the order of reads matters. Key depends on DataType, Regex depends on
 * Appendix and PartRgx, and Accuracy depends on Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmlUtilities;

namespace BatteryView.Utilities
{
    /// <summary>
    /// Data field information
    /// </summary>
    public class DataFieldInfo
    {
        private DataType _dataType;
        private string _name;
        private string _strRgx;
        private string _type;
        private bool _appendix = false;
        /// <summary>
        /// Starts true, but the two-argument constructor sets it false, and the attribute
        /// constructor sets it explicitly either way.
        /// </summary>
        private bool _partRgx = true;

        private bool _isMatched = false;
        /// <summary>
        /// Default of 1.0 is kept for string fields and wherever no Accuracy attribute is read.
        /// </summary>
        private double _accuracy = 1.0;

        private bool _willShow;
        private bool _willSave;
        /// <summary>
        /// Indexed by the integer value of a Language member, so entry n is the text for the
        /// language whose value is n.
        /// </summary>
        private string[] _multiLanguageColTexts;

        private object _value;

        private int _index;
        private int _reverseIndex;

        /// <summary>
        /// Defaults to the DataType member name and can be replaced by a Key attribute or the
        /// setter.
        /// </summary>
        private string _key;

        /// <summary>
        /// Construct
        /// </summary>
        public DataFieldInfo() 
        {
            _dataType = DataType.NONE;
        }
        /// <summary>
        /// Construct with data type and column name
        /// </summary>
        /// <param name="type">Data field type</param>
        /// <param name="colname">Data field column name</param>
        public DataFieldInfo(DataType type, string colname, bool willshow)
        {
            this.DataFieldType = type;
            _willShow = willshow;
            // Unlike the attribute constructor, this path leaves PartRgx false.
            _partRgx = false;
            _willSave = true;
            _key = type.ToString();
            // Produces one entry per Language name, each holding colname, so ColName gives the
            // same text whatever language is selected; with three languages the array is three
            // copies of colname.
            _multiLanguageColTexts = Enum.GetNames(typeof(Language)).Select(name => colname).ToArray();
        }
        /// <summary>
        /// Construct with attribute dictionary
        /// </summary>
        /// <param name="attrDict">Attribute dictionary</param>
        public DataFieldInfo(Dictionary<string, string> attrDict) 
        {
            string attrVal;
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Appendix", out attrVal, true))
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws
                // FormatException on anything else; the same holds for PartRgx, WillShow and
                // WillSave below.
                _appendix = bool.Parse(attrVal);
            }
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Name", out attrVal, true)) 
            {
                _name = attrVal;
            }

            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "DataType", out attrVal, true))
            {
                // Enum.Parse is case-insensitive here and throws ArgumentException for a name that
                // is not a DataType member.
                _dataType = (DataType)Enum.Parse(typeof(DataType), attrVal, true);
                _key = _dataType.ToString();
            }
            else 
            {
                _dataType = DataType.NONE;
            }
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Index", out attrVal, true))
            {
                // int.Parse throws FormatException if the attribute is not an integer.
                _index = int.Parse(attrVal);
            }

            // Runs after DataType so that its fourth argument reflects whether a data type was
            // found; when Key is read it overrides the key taken from the enum name.
            if(XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Key", out attrVal, _dataType != DataType.NONE))
            {
                _key = attrVal;
            }

            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Type", out attrVal, false))
            {
                _type = attrVal;
            }

            // When the attribute is absent, PartRgx falls back to true.
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "PartRgx", out attrVal, true))
                _partRgx = bool.Parse(attrVal);
            else
                _partRgx = true;

            // The fourth argument uses _appendix and _partRgx, so both must already be set by the
            // reads above.
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Regex", out attrVal, _appendix || !_partRgx))
            {
                _strRgx = attrVal;
            }

            // A field whose type is "string" never reads Accuracy and keeps 1.0. When Type was
            // absent, _type is null, so Accuracy is still read; double.Parse uses the current
            // culture.
            if (_type != "string" && (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Accuracy", out attrVal, true)))
            {
                _accuracy = double.Parse(attrVal);
            }
            else
                _accuracy = 1.0;

            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "Multilanguage", out attrVal, false))
            {
                // Accepts both the ASCII comma and the full-width comma as separators, and empty
                // pieces are dropped.
                char[] charSeparator = new char[] { ',' , '，' };
                string[] colTexts = attrVal.Split(charSeparator, StringSplitOptions.RemoveEmptyEntries);
                // There must be more texts than the largest Language value so that ColName can
                // index any language; if that value is 2, at least three texts are needed, and
                // extra texts are allowed.
                int largestEnumValue = Enum.GetValues(typeof(Language)).Cast<int>().Max();
                if (colTexts.Count() <= largestEnumValue)
                {
                    throw new Exception(attrVal + ": possible label text count is less than multi-language count");
                }

                _multiLanguageColTexts = colTexts;
            }

            // When the attribute is absent the field is shown.
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "WillShow", out attrVal, true))
            {
                _willShow = bool.Parse(attrVal);
            }
            else 
            {
                _willShow = true;
            }

            // When the attribute is absent the field is saved.
            if (XmlUtilities.XmlUtilities.CheckAttriVal(attrDict, "WillSave", out attrVal, true))
            {
                _willSave = bool.Parse(attrVal);
            }
            else 
            {
                _willSave = true;
            }

        }

        /// <summary>
        /// Copy data field information
        /// </summary>
        /// <returns>Data field information copy</returns>
        public DataFieldInfo Copy() 
        {
            // Starts from the parameterless constructor and then overwrites the listed fields one
            // by one.
            DataFieldInfo copy = new DataFieldInfo();
            copy._name = this._name;
            copy._dataType = _dataType;
            copy._strRgx = this._strRgx;
            copy._type = this._type;
            copy._accuracy = this._accuracy;
            // The column texts go into a new array, so changing one instance's texts does not
            // change the other's.
            if (_multiLanguageColTexts != null)
            {
                copy._multiLanguageColTexts = new string[_multiLanguageColTexts.Length];
                _multiLanguageColTexts.CopyTo(copy._multiLanguageColTexts, 0);
            }
            copy._willSave = this._willSave;
            copy._willShow = this._willShow;
            copy._key = this._key;
            copy._partRgx = this._partRgx;
            copy._isMatched = this._isMatched;
            return copy;
        }
        /// <summary>
        /// Gets the data field name
        /// </summary>
        public string Name 
        {
            get { return _name; }
        }
        /// <summary>
        /// Gets whether it's an appendix
        /// </summary>
        public bool Appendix { get { return _appendix; } }
        /// <summary>
        /// Gets the data type
        /// </summary>
        public System.Type Type
        {
            get 
            {
                // Maps "int" and "double" to their CLR types; any other text, including null,
                // gives string.
                switch (_type)
                {
                    case "int":
                        return typeof(int);
                    case "double":
                        return typeof(double);
                    default:
                        return typeof(string);
                }
                
            }
        }
        /// <summary>
        /// Gets the accuracy
        /// </summary>
        public double Accuracy { get { return _accuracy; } }
        /// <summary>
        /// Gets the data field type
        /// </summary>
        public DataType DataFieldType 
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        /// <summary>
        /// Gets the regex string
        /// </summary>
        public string RegexStr 
        {
            get { return _strRgx; }
        }
        /// <summary>
        /// Gets the data value
        /// </summary>
        public object Value 
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// Gets the column name
        /// </summary>
        public string ColName
        {
            // Uses the currently selected language as an index into the per-language texts.
            get { return _multiLanguageColTexts[(int)MultiLanguages.Language]; }
        }
        /// <summary>
        /// Gets whether it will be shown in the grid
        /// </summary>
        public bool WillShow
        {
            get { return _willShow; }
        }
        /// <summary>
        /// Gets whether it will be saved
        /// </summary>
        public bool WillSave
        {
            get { return _willSave; }
        }
        /// <summary>
        /// Gets the index in the complete string
        /// </summary>
        public int Index 
        {
            get { return _index; }
        }
        /// <summary>
        /// Gets the revers index
        /// </summary>
        public int ReverseIndex 
        {
            get { return _reverseIndex; }
        }
        /// <summary>
        /// Gets the data field key
        /// </summary>
        public string Key 
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Gets or sets whether it's a part of filename
        /// </summary>
        public bool PartRgx 
        {
            get { return _partRgx; }
            set { _partRgx = value; }
        }

        /// <summary>
        /// Starts false and is carried over by Copy.
        /// </summary>
        public bool IsMatched 
        {
            get { return _isMatched; }
            set { _isMatched = value; }
        }
    }
}
