/*
 * Wraps a failure during a serial-port exchange together with the command, the reply, the leftover
 * data and the matched response pattern, and writes a timestamped entry to the application log as
 * soon as it is built. The short constructor logs only the header and time.
 */
using System;
using static BatteryView.Utilities.AppLogUtilites;
using BatteryView.RalnovexPort;

namespace BatteryView.RalnovexException
{
    public class RalnovexSerailPortException : RalnovexException
    {
        private string _strcmd = string.Empty;
        private SendResult _sendResult = SendResult.Send_Success;
        /// <summary>
        /// Stays at None, like the other fields keep their initial values, when the three-argument
        /// constructor is used.
        /// </summary>
        private BatteryView.RalnovexPort.RalnovexSerialPort.ResponsePattern _pattern = BatteryView.RalnovexPort.RalnovexSerialPort.ResponsePattern.None;
        private string _response = string.Empty;
        private string _residual = string.Empty;


        public RalnovexSerailPortException(Exception e, SendResult result, bool willReconnect, BatteryView.RalnovexPort.RalnovexSerialPort.ResponsePattern pattern, string strCmd, string response, string residual, string description)
            :base(e,description)
        {
            _sendResult = result;
            _willReconnect = willReconnect;
            _strcmd = strCmd;
            _pattern = pattern;
            _response = response;
            _residual = residual;

            string strlog = string.Empty;
            // Null or empty command, residual and response are each written as the text "null", so
            // every entry keeps the same labelled lines. The result and the pattern are not
            // logged.
            strlog = "\r\nRalnovexSerailPortException:" +
                "\r\nDate/Time: " + System.DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff") +
                "\r\nCommand: " + ((string.IsNullOrEmpty(_strcmd)) ? "null" : _strcmd) +
                "\r\nResidual: " + ((string.IsNullOrEmpty(_residual)) ? "null" : _residual) +
                "\r\nResponse: " + ((string.IsNullOrEmpty(_response)) ? "null" : _response);

            LogUtilities.SaveLog(strlog);
        }

        public RalnovexSerailPortException(Exception e, bool willReconnect, string description)
            : base(e, description)
        {
            _willReconnect = willReconnect;

            string strlog = string.Empty;
            // Only the header and the millisecond time are logged here, because this constructor
            // sets no command details.
            strlog = "\r\nRalnovexSerailPortException:" +
                "\r\nDate/Time: " + System.DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff");

            LogUtilities.SaveLog(strlog);
        }

        /// <summary>
        /// Neither constructor sets this, so it reads false unless code that handles the exception
        /// sets it.
        /// </summary>
        public bool WillRaiseTimeout { set; get; }

        public string Response
        {
            get
            {
                // Empty after the three-argument constructor, and whatever the caller passed, null
                // included, after the full one.
                return _response;
            }
        }

        public string Residual
        {
            get
            {
                return _residual;
            }
        }

        public BatteryView.RalnovexPort.RalnovexSerialPort.ResponsePattern Pattern
        {
            get
            {
                return _pattern;
            }
        }
    }
}
