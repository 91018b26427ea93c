/*
 * Holds a regular expression together with the type its match should become, an accuracy setting
 * and the last stored value.
 */
using System;
using System.Text.RegularExpressions;

namespace BatteryView.Utilities
{
    public class DataTypeRgxSave
    {
        public Regex Rgx;
        /// <summary>
        /// 准确值类型，int是对应数据类型，2类型对应精度
        /// </summary>
        public Type DataType;
        public int Accuracy;        //Type为精度，参考BatteryViewAccuracy参考
        private object _value;

        public DataTypeRgxSave(Regex rgx, Type dataType, int accuracy)
        {
            Rgx = rgx;
            DataType = dataType;
            Accuracy = accuracy;
        }
        /// <summary>
        /// Accuracy is set to 1 here, while the parameterless constructor leaves Rgx and DataType
        /// null and Accuracy 0.
        /// </summary>
        public DataTypeRgxSave(Regex rgx, Type dataType)
        {
            Rgx = rgx;
            DataType = dataType;
            Accuracy = 1;
        }
        public DataTypeRgxSave()
        {
        }
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }

        }
    }
}
