// SKELETON: signatures only, to be replaced by the real class.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
namespace BatteryView.ChildWindow
{
    public class Options_Window : Form
    {
        public Options_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker) { }
        public void UpdateUILanguage() { }
    }
}
