/*
 * Parameter categories numbered from zero, plus two internal delegates that turn an info string
 * into a BatManageSystem or a BatManageUnit.
 */
using BatteryView.Utilities;

namespace Ralnovex.Battery
{
    #region Parameter Category
    public enum ParamCategory
    {
        VoltCate = 0,
        TemprCate,
        CurCate,
        TimeCate,
        OtherCate,
    }
    #endregion


    #region define delegates

    internal delegate BatManageSystem RegexBmsInfo(string strInfo);
    internal delegate BatManageUnit RegexBmuInfo(string strInfo);
    #endregion
}
