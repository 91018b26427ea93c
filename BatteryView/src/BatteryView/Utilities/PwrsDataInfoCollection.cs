/*
 * A list of arbitrary objects that adds no members to List.
 */
using System.Collections.Generic;

namespace BatteryView.Utilities
{
    public class PwrsDataInfoCollection : List<object>
    {
        public PwrsDataInfoCollection()
            : base() { }
    }
}
