// SKELETON: signatures only, to be replaced by the real class.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
namespace BatteryView.Dialogs.ConnectDialog
{
    public class ConnectDialog : Form
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public bool IsParallel { get; set; }
        public int nMaxUnits { get; set; }
    }
}
