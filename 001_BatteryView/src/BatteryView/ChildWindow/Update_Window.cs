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
    public class Update_Window : Form
    {
        public Update_Window(MainFrame mf, BatManageSystem bms, MsgBackgroundWorker bkgWorker, StringOutput_Window ow) { }
        public void SetUpdateButtonName() { }
        public void UpdateUILanguage() { }
    }
}
