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
    public class NodeSelectedEventArgs : EventArgs
    {
        public int nNodeIndex;
    }
    public class DeviceList_Window : DockContent
    {
        public event EventHandler<NodeSelectedEventArgs> RaiseNodeSelectEvent;
        public DeviceList_Window(MsgBackgroundWorker bkgWorker, MainFrame mf, RalnovexMessage msg, BatManageSystem bms, StringOutput_Window ow) { }
        public void InitialTreeView(int maxUnits, bool isParallel) { }
        public void InitializeInfoTree() { }
        public void UpdateDevTreeView(BatManageSystem bms) { }
        public void ResetDeviceNode() { }
        public void SelectDefaultNode(int nodeIndex) { }
        public void UpDateLanguage(BatteryView.Utilities.Language language) { }
    }
}
