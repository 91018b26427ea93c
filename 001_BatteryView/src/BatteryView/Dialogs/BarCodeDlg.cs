// SKELETON: signatures only, to be replaced by the real class.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
namespace BatteryView.Dialogs.BarCodeDialog
{
    public class BarCodeDlg : Form
    {
        public string SerailNumber { get; }
    }
}
