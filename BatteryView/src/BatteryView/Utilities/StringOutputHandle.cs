/*
 * Callback signature that takes one string of text and returns nothing.
 */
namespace BatteryView.Utilities
{
    public delegate void StringOutputHandle(string text);
}
