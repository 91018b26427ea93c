/*
 * Lists two language choices, EN and CHS, valued 0 and 1.
 */
namespace BatteryView.Utilities
{
    public enum Language
    {
        EN,
        CHS
    }
}
