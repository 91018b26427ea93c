/*
 * Names four status groups, Baisc, Current, Voltage and Temprature, valued 0 to 3.
 */
namespace BatteryView.Utilities
{
    public enum StatusType : int
    {
        Baisc = 0,
        Current,
        Voltage,
        Temprature
    }
}
