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
    public class ConfigCommRate_Window : Form
    {
        public ConfigCommRate_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, StringOutput_Window ow) { }
        public void UpdateUILanguage(BatteryView.Utilities.Language language) { }
        public void ResetConfigrateWindow() { }
    }
}
