/*
 * Describes one kind of device information: an enum tag, a Regex, a show flag, Chinese and English
 * names, and a value string. GetName chooses between the two names using the current
 * MultiLanguages.Language setting.
 */
using System;
/*
 class DeviceInfoItem to store
 1. data type
 2. regex
 3. if will show in table or excel
 4. EN and CHS description of data type
 5. value
     */
using System.Text.RegularExpressions;

namespace BatteryView.Utilities
{
    public enum DevieInfoDataType
    {
        ADDR,
        MANUFACTURER,
        NAME,
        BOARDVER,
        MAINSOFTVER,
        SOFTVER,
        BOOTVER,
        COMMVER,
        RLSDATE,
        BARCODE,
        SPEC,
        CELLNUM,
        MAXCHG,
        MAXDISCHG,
        EPONRATE,
        CONSOLERATE
    }
    public class DeviceInfoItem
    {
        public string  chsName;
        public string  enName;
        public string value;
        public DevieInfoDataType dataType;
        public Regex Regex;
        public bool willShow = true;
        public DeviceInfoItem(DevieInfoDataType datatype, bool willshow, Regex rgx , string chsname, string enname)
        {
            dataType = datatype;
            Regex = rgx;
            willShow = willshow;
            chsName = chsname;
            enName = enname;
            // The value starts as an empty string, so it is not null right after construction.
            value = String.Empty;
        }

        public string GetName()
        {
            switch (MultiLanguages.Language)
            {
                case Language.CHS:
                    return chsName;
                case Language.EN:
                    return enName;
            }
            // Any Language value not matched by the switch falls back to the English name.
            return enName;
        }
    }
}
