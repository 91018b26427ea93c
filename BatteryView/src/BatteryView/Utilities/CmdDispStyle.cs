/*
 * Display style values, each a distinct power of two: 1, 2, 4 and 8.
 */
namespace BatteryView.Utilities
{
    public enum CmdDispStyle
    {
        None = 1,
        Col = 2,
        Row = 4,
        Mess = 8,
    }
}
