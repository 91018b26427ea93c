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
    public class DebugOut_Window : DockContent
    {
        public DebugOut_Window(MainFrame mf) { }
        public void SetText(string text) { }
        public void UpdateLanguage() { }
    }
}
