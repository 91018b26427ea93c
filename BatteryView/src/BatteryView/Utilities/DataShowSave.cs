/*
 * Static class whose only member is a static constructor, run once before the type is first used,
 * wrapping an empty try block.
 */
using BatteryView.Utilities;
using System;
using XmlUtilities;

namespace BatteryView.Utilities
{
    public static class DataShowSave
    {       
        static DataShowSave()
        {                        
            try
            {
            }
            catch (Exception e)
            {
                string s = e.ToString();
            }
        }
    }
}
