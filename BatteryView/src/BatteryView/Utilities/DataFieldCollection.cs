/*
 * Holds an ordered list of data field definitions under a name, and gives back as an array the
 * values of the fields flagged to be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BatteryView.Utilities
{
    public class DataFieldCollection : List<DataFieldInfo>
    {
        String _name;
        public DataFieldCollection(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Builds a new array on every read, holding the values of the fields whose WillShow is
        /// true in list order; it is empty when no field is shown.
        /// </summary>
        public object[] VisibleItemArray
        {
            get
            {
                List<object> objList = new List<object>();
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].WillShow)
                    {
                        objList.Add(this[i].Value);
                    }
                }
                return objList.ToArray();
            }
        }
    }    
}
