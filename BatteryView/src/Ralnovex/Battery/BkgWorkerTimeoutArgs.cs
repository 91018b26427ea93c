/*
 * Event arguments that pair a MsgFlag with a description and record the local time, DateTime.Now,
 * when they are built.
 */
using System;

namespace Ralnovex.Battery
{
    public class BkgWorkerTimeoutArgs : EventArgs
    {
        public MsgFlag MsgFlag;
        public string strDescrib;
        public DateTime dt;

        public BkgWorkerTimeoutArgs(MsgFlag MsgFlag, string strDescrib)
        {
            this.MsgFlag = MsgFlag;
            this.strDescrib = strDescrib;
            this.dt = DateTime.Now;
        }
    }

}
