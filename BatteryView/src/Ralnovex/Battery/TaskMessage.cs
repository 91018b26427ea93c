/*
 * Holds one task's TaskFlag, argument, description and creation time, plus the callbacks it uses
 * to report output, progress, completion and timeout. The constructor stamps MsgTime and attaches
 * the given delegates. WriteBuffer appends text to a private buffer and passes the same text to
 * DoOutput. GetBuffer and Response read that buffer, and ClearBuffer empties it.
 */
using System;

namespace Ralnovex.Battery
{
    public class TaskMessage
    {
        public TaskFlag MsgFlag;
        public RgxInfo RgxBatInfo;
        public object MsgArg;
        public string strMsgDsc;
        public MsgProcessComplete DoMsgProcessComplete = null;
        public Output DoOutput = null;
        public ReportProgress DoReportProgress = null;
        public MsgProcessOvertime DoProcessOvertime = null;
        public DateTime MsgTime;
        private string _buffer;
        private string _response;

        /// <summary>
        /// Returns the accumulated buffer text, the same value GetBuffer returns.
        /// </summary>
        public string Response
        {
            get { return _buffer; }
        }
        public TaskMessage(TaskFlag MsgFlag, object MsgArg, string strMsgDsc,
            MsgProcessComplete DoMsgProcessComplete, Output DoOutput, ReportProgress DoReportProgress, MsgProcessOvertime DoProcessOvertime)
        {
            MsgTime = DateTime.Now;
            this.MsgFlag = MsgFlag;
            this.MsgArg = MsgArg;
            this.strMsgDsc = strMsgDsc;
            // These fields start null, so += simply stores the passed delegate, and a null
            // argument leaves the field null.
            this.DoMsgProcessComplete += DoMsgProcessComplete;
            this.DoOutput += DoOutput;
            this.DoReportProgress += DoReportProgress;
            this.DoProcessOvertime += DoProcessOvertime;
            _buffer = string.Empty;
        }

        public void WriteBuffer(string str)
        {
            _buffer += str;
            // This requires a non-null Output callback. With a null one, the text is appended
            // first and then this call throws NullReferenceException.
            DoOutput(this, str);
        }

        public string GetBuffer()
        {
            return _buffer;
        }

        public void ClearBuffer()
        {
            _buffer = String.Empty;
        }
        public delegate void MsgProcessComplete(TaskMessage msg);
        public delegate void MsgProcessOvertime(object msgArg, TaskMessage msg);
        public delegate void Output(TaskMessage msg, string text);
        public delegate void ReportProgress(TaskMessage msg, int progress);
    }
}
