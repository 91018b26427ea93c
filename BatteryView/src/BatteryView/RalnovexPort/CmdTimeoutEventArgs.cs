/*
 * Carries the details of a command timeout: when it happened, the command text, any leftover
 * received text, the related exception and a send result.
 */
using System;
namespace BatteryView.RalnovexPort
{
    public class CmdTimeoutEventArgs : EventArgs
    {
        public DateTime m_dtEvent;
        public string strCmd;       
        public string strResidue;
        public Exception EventArgs;
        /// <summary>
        /// Stays Send_Success unless the four-argument constructor supplies another value.
        /// </summary>
        public SendResult SendRlt = SendResult.Send_Success;
        public CmdTimeoutEventArgs(Exception eventArgs, string strCmd, string residue, SendResult sendRlt)
        {
            m_dtEvent = DateTime.Now;
            EventArgs = eventArgs;
            this.strCmd = strCmd;             
            this.strResidue = residue;
            SendRlt = sendRlt;
        }

        public CmdTimeoutEventArgs(Exception eventArgs, string strCmd, string residue)
        {
            m_dtEvent = DateTime.Now;
            EventArgs = eventArgs;
            this.strCmd = strCmd;           
            this.strResidue = residue;
        }


        /// <summary>
        /// An exception that is not a RalnovexException is wrapped with a null description, and the
        /// wrapper logs itself immediately. A null argument stays null.
        /// </summary>
        public CmdTimeoutEventArgs(Exception e)
        {
            m_dtEvent = DateTime.Now;
            if (e != null)
            {
                if (e is RalnovexException.RalnovexException)
                    EventArgs = e;
                else
                    EventArgs = new RalnovexException.RalnovexException(e, null);
            }
            else
                EventArgs = e;
        }
    }
}
