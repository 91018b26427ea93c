/*
 * Keeps, in static fields shared by every caller, the command units and presentation units built
 * from one XML configuration file. LoadConfiguration must run first: it reads the Config/CmdUnit
 * nodes into command units and sorts each unit's child field definitions into message, row or
 * column collections, then builds the indicator unit and the Config/TableInfo table units.
 * PreInitConfiguration then sets up data sources on those presentation units. Lookups find a
 * command unit by exact name, and the device name and barcode getters read fields from the unit
 * named "DeviceInfo".
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;


using BatteryView.Utilities.DataPresentation;

namespace BatteryView.Utilities
{
    public static class CoreDataUnit
    {
        private const string CMDUNITPATH = "Config/CmdUnit";
        private const string TABLEPRESENTPATH = "Config/TableInfo";
        private const string MODULENAME = "CmdUnit";
        private static List<CmdExeAndExtUnit> _listCmdExeAndExtUnit=null;
        private static string _defaultDir;
        private static DataSaveUnit _dataSaveUnit=null;
        private static IndicatorDataPresentationUnit _indicatorDataPresentationUnit=null;
        private static List<CellTaleModeDataPresentationUnit> _tableDataPresentationUnitList=null;
        /// <summary>
        /// Leaves every collection null until LoadConfiguration runs, so getters before that return
        /// null.
        /// </summary>
        static CoreDataUnit()
        {
            _listCmdExeAndExtUnit = null;
            _defaultDir = Application.StartupPath + @"\Log";//Get the path of log   
            _dataSaveUnit = null;
            _indicatorDataPresentationUnit = null;
            _tableDataPresentationUnitList = null;
        }

        public static void LoadConfiguration(string filPath)
        {
            // Each call builds a new list rather than appending to the old one, so reloading drops
            // all units from the previous load.
            _listCmdExeAndExtUnit = new List<CmdExeAndExtUnit>();

            //Initialize commandUnitList
            XmlUtilities.XmlUtilities.LoadXmlFile(filPath);
            List<XmlUtilities.ElementAttr> elementAttrList = new List<XmlUtilities.ElementAttr>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos(CoreDataUnit.CMDUNITPATH, ref elementAttrList);
            foreach (XmlUtilities.ElementAttr cmdEltAttr in elementAttrList)
            {
                CmdExeAndExtUnit cmdUnit = new CmdExeAndExtUnit(cmdEltAttr.AttrValDict);
                // Duplicates are judged by CmdExeAndExtUnit's own equality, so a repeated
                // definition is kept only once in the list.
                if (!_listCmdExeAndExtUnit.Contains(cmdUnit))
                {
                    _listCmdExeAndExtUnit.Add(cmdUnit);
                }
                // These collections are assigned even when the unit was skipped as a duplicate;
                // only the message collection gets a name, built as "mess_of_" plus the unit name.
                cmdUnit.MessConfiguredDataFieldCollection = new DataFieldCollection("mess_of_" + cmdUnit.Name);
                cmdUnit.RowConfiguredDataFieldCollection = new DataFieldCollection("");
                cmdUnit.ColConfiguredDataFieldCollection = new DataFieldCollection("");
                foreach (XmlUtilities.ElementAttr cfgEltAttr in cmdEltAttr.ElementAttrList)
                {
                    DataFieldInfo dataFieldInfo = new DataFieldInfo(cmdUnit, cfgEltAttr.AttrValDict);
                    // A unit shown as a message puts every field into the message collection,
                    // whatever style the field itself has.
                    if (CmdDispStyle.Mess == cmdUnit.DispStyle)
                    {
                        cmdUnit.MessConfiguredDataFieldCollection.Add(dataFieldInfo);
                    }
                    else
                    {//Col<->Row
                        // Masking the unit's style with each flag tests that both the Col and Row
                        // bits are set; in that case each field goes by its own style, and a field
                        // whose style equals neither Col nor Row is dropped.
                        if ((int)CmdDispStyle.Col == ((int)CmdDispStyle.Col & (int)cmdUnit.DispStyle) && (int)CmdDispStyle.Row == ((int)CmdDispStyle.Row & (int)cmdUnit.DispStyle))
                        {
                            if (CmdDispStyle.Col == dataFieldInfo.DispStyle)
                            {
                                cmdUnit.ColConfiguredDataFieldCollection.Add(dataFieldInfo);
                            }
                            if (CmdDispStyle.Row == dataFieldInfo.DispStyle)
                            {
                                cmdUnit.RowConfiguredDataFieldCollection.Add(dataFieldInfo);
                            }
                        }
                        else if (CmdDispStyle.Col == cmdUnit.DispStyle)
                        {
                            cmdUnit.ColConfiguredDataFieldCollection.Add(dataFieldInfo);
                        }
                        else if (CmdDispStyle.Row == cmdUnit.DispStyle)
                        {
                            cmdUnit.RowConfiguredDataFieldCollection.Add(dataFieldInfo);
                        }
                        else
                        {

                        }


                    }
                }
            }

            //Initialize IndicatorDataPresentationUnit
            _indicatorDataPresentationUnit = new IndicatorDataPresentationUnit();
            // The indicator unit reads the same file path on its own.
            _indicatorDataPresentationUnit.InitializeInidcatorList(filPath);

            //Initalize CellTaleModeDataPresentationUnitList
            _tableDataPresentationUnitList = new List<CellTaleModeDataPresentationUnit>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos(CoreDataUnit.TABLEPRESENTPATH, ref elementAttrList);
            foreach (XmlUtilities.ElementAttr cellModeDataEltAttr in elementAttrList)
            {
                CellTaleModeDataPresentationUnit cellModeDataPresentationUnit = new CellTaleModeDataPresentationUnit(cellModeDataEltAttr.AttrValDict);
                if (!_tableDataPresentationUnitList.Contains(cellModeDataPresentationUnit))
                {
                    _tableDataPresentationUnitList.Add(cellModeDataPresentationUnit);
                }
            }
        }

        /// <summary>
        /// Returns the first unit whose Name exactly matches cmdBlock (ordinal, case-sensitive), or
        /// null when nothing is loaded or no name matches.
        /// </summary>
        public static CmdExeAndExtUnit RetrieveCmdExeAndExtUnit(string cmdBlock)
        {
            CmdExeAndExtUnit cmdExeAndExtUnit = null;
            int cmdExeAndExtUnitItemIndx = -1;
            if (_listCmdExeAndExtUnit != null)
            {
                cmdExeAndExtUnitItemIndx = _listCmdExeAndExtUnit.FindIndex(cmdUnit => cmdUnit.Name == cmdBlock);
                if (-1 != cmdExeAndExtUnitItemIndx)
                {
                    cmdExeAndExtUnit = _listCmdExeAndExtUnit[cmdExeAndExtUnitItemIndx];
                }
            }
            return cmdExeAndExtUnit;
        }

        /// <summary>
        /// Must follow LoadConfiguration, since before it both the indicator unit and the table
        /// list are null.
        /// </summary>
        public static void PreInitConfiguration()
        {
            //Indicator data source
            CoreDataUnit.IndicatorDataPresentationUnit.InitializeIndicatorDataSource();

            //Table data sources
            foreach(CellTaleModeDataPresentationUnit cellTableModeDPUnit in _tableDataPresentationUnitList)
            {
                cellTableModeDPUnit.InitializeDataSource();
            }
        }

        /// <summary>
        /// Needs a loaded unit named "DeviceInfo": when the lookup returns null, reading its
        /// collection throws. Returns null when no field is keyed "Device name".
        /// </summary>
        public static string GetDevName()
        {
            CmdExeAndExtUnit cmdExeAndExtUnit = RetrieveCmdExeAndExtUnit("DeviceInfo");
            int rowDataFieldInfoIndex = cmdExeAndExtUnit.RowRgxDataFieldInfoCollection.FindIndex(df => df.Key == "Device name");
            if (-1 != rowDataFieldInfoIndex)
            {
                return cmdExeAndExtUnit.RowRgxDataFieldInfoCollection[rowDataFieldInfoIndex].Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetDevName, keyed on "Barcode"; returns null when that field is absent.
        /// </summary>
        public static string GetBarCode()
        {
            CmdExeAndExtUnit cmdExeAndExtUnit = RetrieveCmdExeAndExtUnit("DeviceInfo");
            int rowDataFieldInfoIndex = cmdExeAndExtUnit.RowRgxDataFieldInfoCollection.FindIndex(df => df.Key == "Barcode");
            if (-1 != rowDataFieldInfoIndex)
            {
                return cmdExeAndExtUnit.RowRgxDataFieldInfoCollection[rowDataFieldInfoIndex].Value.ToString();
            }
            return null;
        }

        #region Properties
        /// <summary>
        /// Hands out the live list itself, so changes made by a caller are seen by every other
        /// user.
        /// </summary>
        public static List<CmdExeAndExtUnit> ListCmdExeAndExtUnit
        {
            get { return CoreDataUnit._listCmdExeAndExtUnit; }
        }

        public static List<CellTaleModeDataPresentationUnit> TableModeDataPresentationUnitList
        {
            get { return CoreDataUnit._tableDataPresentationUnitList; }
        }

        public static IndicatorDataPresentationUnit IndicatorDataPresentationUnit
        {
            get { return CoreDataUnit._indicatorDataPresentationUnit; }
        }

        public static DataSaveUnit DataSaveUnit
        {
            get { return _dataSaveUnit; }
        }
        #endregion
    }
}
