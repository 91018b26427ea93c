/*
 * Treats two string arrays as equal when they have the same elements in the same order, for use as
 * an IEqualityComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatteryView.Utilities
{
    class StringComparer : IEqualityComparer<string[]>
    {  
       public bool Equals(string[] x, string[] y)
        {
            if (x.SequenceEqual(y))
            {
                return true;
            }

            return false;
        }
       /// <summary>
       /// Every array gets the same hash code, so equal arrays always have equal hashes.
       /// </summary>
       public int GetHashCode(string[] x)
       {
           return 0;
       }
    }
}
