/*
 * Defines the two language choices, EN and CHS, as named values.
 */
namespace Ralnovex.Battery
{
    public enum Language
    {
        EN,
        CHS
    }
}
