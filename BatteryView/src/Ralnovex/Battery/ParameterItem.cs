/*
 * Holds one parameter's type, name, command header and body strings, current value text, optional
 * integer limits and a per-language string array. GetItemNameString and GetNoteString choose
 * entries from that array by Language. Every field except the type and the array can be changed
 * after construction through its property.
 */
namespace Ralnovex.Battery
{
    public class ParameterItem
    {
        private ParamType _paramtype;
        private string _itemName;
        private string _cmdHeader;
        private string _cmdBody;
        private string _itemvalue;
        private bool _hasLimits;
        private int _lowLimit;
        private int _highLimit;
        /// <summary>
        /// Must hold at least four strings: positions 0 and 1 are read as names and 2 and 3 as
        /// notes. A shorter array makes those getters throw IndexOutOfRangeException.
        /// </summary>
        private string[] _multilanguage;


        public ParameterItem(ParamType paramtype, string itemname, string cmdheader, string cmdbody, bool haslimits, int lowlimit, int highlimit, string[] multilanguage)
        {
            _paramtype = paramtype;
            _itemName = itemname;
            _cmdHeader = cmdheader;
            _cmdBody = cmdbody;
            // The value text starts empty, not null, until a caller assigns Itemvalue.
            _itemvalue = string.Empty;
            _hasLimits = haslimits;
            // Limits are stored as given even when haslimits is false. Nothing in this class
            // checks that lowlimit is below highlimit or that Itemvalue falls inside them.
            _lowLimit = lowlimit;
            _highLimit = highlimit;
            _multilanguage = multilanguage;
        }

        public string Itemvalue
        {
            get { return _itemvalue; }
            set { _itemvalue = value; }
        }

        public string CmdHeader
        {
            get { return _cmdHeader; }
            set { _cmdHeader = value; }
        }

        public string CmdBody
        {
            get { return _cmdBody; }
            set { _cmdBody = value; }
        }

        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public bool HasLimits
        {
            get { return _hasLimits; }
            set { _hasLimits = value; }
        }

        public int LowLimit
        {
            get { return _lowLimit; }
            set { _lowLimit = value; }
        }

        public int HighLimit
        {
            get { return _highLimit; }
            set { _highLimit = value; }
        }

        public string[] MultiLanguage
        {
            // Returns the stored array itself, so element changes made through it show up in the
            // name and note getters.
            get { return _multilanguage; }
        }

        public string GetItemNameString(Language language)
        {
            // Chooses by named enum member, not by the enum's numeric value: CHS reads position 0
            // and EN reads position 1.
            switch (language)
            {
                case Language.CHS: return _multilanguage[0];
                case Language.EN:  return _multilanguage[1];
            }
            // Any other Language value gets this fixed text.
            return "name is null";
        }

        public string GetNoteString(Language language)
        {
            switch (language)
            {
                // Notes sit at positions 2 and 3, after the two names, and any other Language
                // value gets the fixed text below.
                case Language.CHS: return _multilanguage[2];
                case Language.EN:  return _multilanguage[3];
            }

            return " note is null";
        }
    }
}
