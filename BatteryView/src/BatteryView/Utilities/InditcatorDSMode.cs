/*
 * Lists four modes, bothsp, parallel, single and exsingle, valued 0 to 3.
 */
namespace BatteryView.Utilities
{
    public enum InditcatorDSMode
    {
        bothsp,
        parallel,
        single,
        exsingle

    }
}
