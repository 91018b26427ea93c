/*
 * A message carries a MsgFlag command, an argument, a description, four callbacks for completion,
 * output, progress and overtime, and a response buffer. WriteBuffer appends text to that buffer
 * and forwards the same fragment to DoOutput, and ClearBuffer empties it. CreateMessage builds a
 * follow-up message that reuses this message's callbacks with a new flag, argument and
 * description.
 */
using System;

namespace Ralnovex.Battery
{
    public class RalnovexMessage
    {
        public MsgFlag MsgFlag;
        public object MsgArg;
        public string strMsgDsc;

        public MsgProcessComplete DoMsgProcessComplete;
        public delegateResponseOutput DoOutput;
        public ReportProgress DoReportProgress;
        public MsgProcessOvertime DoProcessOvertime;
        public DateTime MsgTime;
        private string _buffer;
        public string Response
        {
            get { return _buffer; }
        }
        /// <summary>
        /// Using += on a null field simply assigns, so each callback field ends up holding the
        /// delegate passed in, or null; DoProcessOvertime is null unless given.
        /// </summary>
        public RalnovexMessage(MsgFlag MsgFlag, object MsgArg, string strMsgDsc,
                            MsgProcessComplete DoMsgProcessComplete, delegateResponseOutput DoOutput,
                            ReportProgress DoReportProgress, MsgProcessOvertime DoProcessOvertime = null)
        {
            MsgTime = DateTime.Now;
            this.MsgFlag = MsgFlag;
            this.MsgArg = MsgArg;
            this.strMsgDsc = strMsgDsc;

            this.DoMsgProcessComplete += DoMsgProcessComplete;
            this.DoOutput += DoOutput;
            this.DoReportProgress += DoReportProgress;
            this.DoProcessOvertime += DoProcessOvertime;
            _buffer = string.Empty;
        }
        /// <summary>
        /// Leaves every field at its default: MsgFlag.None, null callbacks, a null buffer, so
        /// Response is null, and a default MsgTime.
        /// </summary>
        public RalnovexMessage()
        {

        }
        /// <summary>
        /// The copy comes from the parameterless constructor, so its MsgTime stays at default and
        /// its buffer at null; the callbacks point at the same delegates, so both messages report
        /// to the same handlers.
        /// </summary>
        public RalnovexMessage CreateMessage(MsgFlag MsgFlag, object MsgArg, string strMsgDsc)
        {
            RalnovexMessage tempMsg = new RalnovexMessage();

            tempMsg.DoMsgProcessComplete += this.DoMsgProcessComplete;
            tempMsg.DoOutput += this.DoOutput;
            tempMsg.DoReportProgress += this.DoReportProgress;
            tempMsg.DoProcessOvertime += this.DoProcessOvertime;
            tempMsg.MsgFlag = MsgFlag;
            tempMsg.MsgArg = MsgArg;
            tempMsg.strMsgDsc = strMsgDsc;
            return tempMsg;
        }

        public void WriteBuffer(string str)
        {
            // Concatenating onto a null string yields just the new text, so this also works on a
            // message built without the buffer set.
            _buffer += str;
            // DoOutput gets only the new fragment, not the whole buffer; if DoOutput is null,
            // Invoke throws after the text has already been appended.
            DoOutput.Invoke(this, str);
        }
        public void ClearBuffer()
        {
            _buffer = string.Empty;
        }



        // Define a new delegate type.

        public delegate void MsgProcessComplete(RalnovexMessage msg);
        public delegate void ReportProgress(RalnovexMessage msg, int progress);
        public delegate void Output(RalnovexMessage msg, string text);
        public delegate void MsgProcessOvertime(object msgArg, RalnovexMessage msg);

    }


}
