/*
 * Device output pane ("statement/response"): the raw text the battery management system sends back (the
 * serial receive buffer), command echoes and the texts that other windows and the worker's message output
 * write here. Texts are appended as they come, without adding line breaks, because the serial port hands
 * over the stream in arbitrary pieces (the text box and its buffering are TextOutput_Window's).
 */
using System.Text;

namespace BatteryView.ChildWindow
{
    public class StringOutput_Window : TextOutput_Window
    {
        /// <summary>
        /// 上一段文本是否以\r结尾，用于把跨段的\r\n只换一行
        /// </summary>
        private bool m_bLastWasCR = false;

        public StringOutput_Window(MainFrame mf)
            : base(mf, "string_window")
        {
        }

        /// <summary>
        /// 文本框只认\r\n换行：单独的\r或\n都换成\r\n，被分在两段里的\r\n只算一次；\0会截断文本框内容，去掉
        /// </summary>
        protected override string ToTextBoxLines(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length + 16);
            foreach (char c in text)
            {
                if (c == '\r')
                {
                    sb.Append("\r\n");
                    m_bLastWasCR = true;
                    continue;
                }
                if (c == '\n')
                {
                    if (!m_bLastWasCR)
                        sb.Append("\r\n");
                }
                else if (c != '\0')
                {
                    sb.Append(c);
                }
                m_bLastWasCR = false;
            }
            return sb.ToString();
        }

        protected override void SetMenuCheck(bool visible)
        {
            this.m_mf.tlsmi_ConsoleoutWndChk = visible;
        }
    }
}
