/*
 * A user-interface variant of RalnovexException that sets the reconnect flag to false. After the
 * base constructor's log entry, it writes a second, shorter entry with its own timestamp.
 */
using static BatteryView.Utilities.AppLogUtilites;
using System;
namespace BatteryView.RalnovexException
{
    /// <summary>
    /// 描述：用户界面类型异常，不需要重连机制异常
    /// </summary>
    public class RalnovexFrontException : RalnovexException
    {
        public RalnovexFrontException(Exception e, string description)
            : base(e, description)
        {
            _willReconnect = false;
            string Info = string.Empty;
            Info = "\r\nRalnovexFrontException:" +
                   "\r\nDate/Time: " + DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff");
            LogUtilities.SaveLog(Info);
        }

    }
}
