using System;
using System.Windows.Forms;

namespace BatteryView
{
    /// <summary>
    /// Static helpers that pop up a MessageEx window without blocking the caller. Every entry point
    /// swallows exceptions, so a failing pop-up never reaches the caller.
    /// </summary>
    public class BvMessageBox
    {
        /// <summary>
        /// Show the MessageBox
        /// </summary>
        /// <param name="message">Message need show</param>
        /// <param name="title">The tile of message box</param>
        /// <param name="ico">The icon of messages</param>
        /// <param name="autoCloseTime">Time need to close automatic or not</param>
        public static void Show(string message, string title = "Message", MessageBoxIcon ico = MessageBoxIcon.Hand, int autoCloseTime=0)
        {
            try
            {
                // TopMost keeps the pop-up above other windows, and ShowInTaskbar false keeps it
                // out of the taskbar.
                MessageEx msgEx = new MessageEx() { TopMost = true, ShowInTaskbar = false };
                msgEx.Ico = ico;
                msgEx.Text = title;
                msgEx.Message = message;
                // An autoCloseTime of 0, the default, passes through unchanged to MessageEx.
                msgEx.AutoCloseTime = autoCloseTime;
                // Show rather than ShowDialog, so this returns at once and the caller keeps
                // running while the window is open.
                msgEx.Show();                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Show the error information to message box
        /// </summary>
        /// <param name="message">The message which need show</param>
        /// <param name="title">The title of message box</param>
        /// <param name="autoCloseTime">Time need to close automatic or not</param>
        public static void ShowError(string message, string title, int autoCloseTime=0)
        {
            try
            {
                // The error variant always uses the Hand icon, the same as the default in Show.
                Show(message, title, MessageBoxIcon.Hand, autoCloseTime);
            }
            catch(Exception)
            {
            }            
        }

        /// <summary>
        /// Show the information to message box
        /// </summary>
        /// <param name="message">The message which need show</param>
        /// <param name="title">The title of message box</param>
        public static void ShowInfo(string message, string title, int autoCloseTime=0)
        {
            try
            {
                // The info variant always uses the Asterisk icon.
                Show(message, title, MessageBoxIcon.Asterisk, autoCloseTime);
            }
            catch (Exception)
            {
            }
        }
    }
}
