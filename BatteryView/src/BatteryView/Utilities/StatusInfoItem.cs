/*
 * Holds two display names (chsName and enName), a display color and a StatusID for one status.
 * GetName returns chsName for CHS and enName for EN or any other language. WillShow is true for
 * any value except exactly "Normal", including null.
 */
using System.Drawing;


namespace BatteryView.Utilities
{
    /// <summary>
    /// 用于存储状态的名称，比如alarm,protection...
    /// 当其对应的值（enum）匹配的时候返回其对应名称
    /// </summary>
    public class StatusInfoItem
    {
        public string chsName;
        public string enName;
        /// <summary>
        /// Not set by the constructor, so WillShow returns true until a caller assigns it.
        /// </summary>
        public string value;
        public Color Color;
        public StatusID StatusId;
        public StatusInfoItem(StatusID statusId, Color color,string chsname, string enname)
        {
            StatusId = statusId;
            this.chsName = chsname;
            this.enName = enname;
            this.Color = color;

        }
        public string GetName(Language language)
        {
            switch (language)
            {
                case Language.CHS:
                    return this.chsName;
                case Language.EN:
                    return this.enName;               
            }
            return this.enName;
        }
        public bool WillShow()
        {           
            return (this.value != "Normal");            
        }
    }
}
