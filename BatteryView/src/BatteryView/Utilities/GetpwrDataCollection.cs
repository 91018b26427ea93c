/*
 * A list of DataFieldInfo items that adds no members to List.
 */
using System.Collections.Generic;

namespace BatteryView.Utilities
{
    public class GetpwrDataCollection : List<DataFieldInfo>
    {
        public GetpwrDataCollection()
            : base() { }
    }
}
