/*
 * Holds an argument string for a process call, empty until it is set, next to an enum of operation
 * kinds. The shown class does not use the enum.
 */
using System;

namespace BatteryView.Utilities
{
    public class ProcessCallInfo
    {
        public enum OperationType
        {
            Operation_Update = 0x00,
            Operation_ParamSet = 0x01,
            /// <summary>
            /// This member has no explicit value, so it takes the next value, 0x02.
            /// </summary>
            Operation_HisGet
        }


        public string Args
        {
            set { _args = value; }
            get { return _args; }
        }

        //************** private, read/write *************
        private String _args = String.Empty;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ProcessCallInfo()
        {
        }
    }
}
