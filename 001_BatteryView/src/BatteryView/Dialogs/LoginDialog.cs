// SKELETON: signatures only, to be replaced by the real class.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
namespace BatteryView
{
    public class LoginDialog : Form
    {
        public bool Isuser0 { get; set; }
        public bool Isuser1 { get; set; }
        public string Login { get; }
        public string Quituser0 { get; }
        public string Quituser1 { get; }
        public void ClearPassword() { }
        public void UpdateUILanguage() { }
    }
}
