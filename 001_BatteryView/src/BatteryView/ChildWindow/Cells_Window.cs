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
    public class Cells_Window : DockContent
    {
        public Cells_Window(BatManageSystem bms, MainFrame mf, MsgBackgroundWorker bkgWorker) { }
        public void InitializeCellDataGridViewViaCellNum(int cellNum) { }
        public void UpdateUILanguage() { }
    }
}
