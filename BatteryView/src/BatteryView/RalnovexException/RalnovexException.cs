/*
 * Wraps another exception with a description, its creation time, a reconnect flag and the inner
 * exception. It writes a log entry as soon as it is constructed, so each instance is logged
 * whether or not it is ever thrown.
 */
using static BatteryView.Utilities.AppLogUtilites;
using System;
namespace BatteryView.RalnovexException
{
    /// <summary>
    /// description:customized exceptin for most situtation in the programme
    /// </summary>
    public class RalnovexException : Exception
    {
        /// <summary>
        /// Description for exception
        /// </summary>
        protected string _strDescription;

        /// <summary>
        /// 异常产生的时间
        /// </summary>
        protected DateTime _dateTime = DateTime.Now;

        /// <summary>
        /// 异常发生后是否要重新连接的标记
        /// </summary>
        protected bool _willReconnect = false;

        /// <summary>
        /// 原始异常
        /// </summary>
        protected Exception _originalException = new Exception("this is the first place where exception raises");
        /// <summary>
        /// 构造PylonException类实例并保存到日志文件中
        /// </summary>
        /// <param name="e">待处理的异常实例</param>
        /// <param name="description">描述信息</param>
        public RalnovexException(Exception e, string description)
            : base(description, e)
        {
            _dateTime = DateTime.Now;
            // When e is null, the placeholder exception from the field initializer is kept, so
            // logging and OriginalException never receive null.
            if (e != null)
                _originalException = e;
            _strDescription = description;
            string Info = string.Empty;
            // A null or empty description is written as the literal "null", e.g. "Exception
            // Description: null".
            Info = "\r\nRalnovexException:" +
                   "\r\nDate/Time: " + DateTime.Now.ToString("yy-MM-dd HH:mm:ss:fff") +
                   "\r\nException Description: " + (string.IsNullOrEmpty(_strDescription) ? "null" : _strDescription);
            // Derived constructors run after this line, so a subclass that also logs produces two
            // entries per instance.
            LogUtilities.SaveLog(_originalException, Info);
        }

        #region property
        /// <summary>
        /// 获取异常的描述
        /// </summary>
        public string Description
        {
            get
            {
                return this._strDescription;
            }

        }

        /// <summary>
        /// 获取原始异常
        /// </summary>
        public Exception OriginalException
        {
            get
            {
                return this._originalException;
            }
        }

        /// <summary>
        /// 异常是否需要重连标记
        /// </summary>
        public bool WillReconnect
        {
            get
            {
                // Always false in this class; only subclasses that assign _willReconnect can
                // change it.
                return this._willReconnect;
            }

        }
        /// <summary>
        /// 构造异常时间
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                return _dateTime;
            }
        }

        #endregion


    }
}
