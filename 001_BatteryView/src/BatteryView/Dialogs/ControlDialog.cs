// SKELETON: signatures only, to be replaced by the real class.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
namespace BatteryView.Dialogs.CtrlPane
{
    public class ControlDialog : Form
    {
        public ControlDialog(BatManageSystem bms, string xmlPath, MsgBackgroundWorker bkgWorker, MainFrame mf, StringOutput_Window ow) { }
        public DialogResult MessageBoxShow(string text, MessageBoxButtons buttons) { return DialogResult.OK; }
    }
}
