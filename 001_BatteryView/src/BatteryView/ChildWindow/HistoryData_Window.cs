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
    public class HistoryData_Window : DockContent
    {
        public HistoryData_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, DeviceList_Window dw, MainFrame mf, StringOutput_Window ow) { }
        public void InitializeHisDataView() { }
        public void UpdateUILanguage() { }
    }
}
