/*
 * Debug output pane: the background worker's trace (_debugout) and the serial port's debug channel,
 * one text per line (the text box and its buffering are TextOutput_Window's).
 */
using System.Text;

namespace BatteryView.ChildWindow
{
    public class DebugOut_Window : TextOutput_Window
    {
        public DebugOut_Window(MainFrame mf)
            : base(mf, "debug_window")
        {
        }

        /// <summary>
        /// 每条调试信息占一行
        /// </summary>
        protected override void AppendPending(StringBuilder pending, string text)
        {
            pending.Append(text);
            if (!text.EndsWith("\n"))
                pending.Append("\r\n");
        }

        protected override void SetMenuCheck(bool visible)
        {
            this.m_mf.tlsmi_DebugOutWndChk = visible;
        }
    }
}
