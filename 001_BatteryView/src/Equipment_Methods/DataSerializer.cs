// SKELETON: signatures only, to be replaced by the real class.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;
using BatteryView.Utilities;
using BatteryView.ChildWindow;
namespace Equipment_Methods
{
    public class DataSerializer
    {
        public void LoadXmlFileInTestItem(List<EquipmentTest.Utilities.TestItem> testItems, string xmlPath) { }
    }
}
