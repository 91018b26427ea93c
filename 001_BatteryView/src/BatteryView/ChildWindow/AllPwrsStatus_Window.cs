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
    public class AllPwrsStatus_Window : DockContent
    {
        public AllPwrsStatus_Window(MainFrame mf, MsgBackgroundWorker bkgWorker) { }
        public void InitialTables() { }
        public void UpdateLanguage() { }
    }
}
