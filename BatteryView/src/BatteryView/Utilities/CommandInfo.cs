/*
 * Bundles a command string with its end flag and timeout; the fields are set only in the
 * constructor and exposed through getter-only properties, so each instance stays fixed after
 * creation.
 */
using System;

namespace BatteryView.Utilities
{
    // 通信命令
    public class CommandInfo
    {
        private String _endFlag;
        private String _strCmd;
        private Int32 _nTimeout;

        /// <summary>
        /// No argument is checked, so null strings or any timeout value are stored exactly as
        /// given.
        /// </summary>
        public CommandInfo(String endflag,
            String strcmd,
            Int32 ntimeout)
        {
            _endFlag = endflag;
            _strCmd = strcmd;
            _nTimeout = ntimeout;
        }

        public String EndFlag
        {
            get { return _endFlag; }
        }

        public String Cmd
        {
            get { return _strCmd; }
        }

        public Int32 Timeout
        {
            get { return _nTimeout; }
        }
    }
}
