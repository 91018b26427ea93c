/*
 * Builds and refreshes a three-area battery status view from an indicator layout file.
 * InitialIndicators loads the file and fills three lists: basic indicators, auxiliary (appendix)
 * indicators and status indicators. Each basic or auxiliary indicator becomes a name label and a
 * value label in a two-column table. Status labels are only styled at that point, and each
 * completed scan adds or removes them from the three-column alarm/protection table. EditIndicator
 * re-maps basic and auxiliary indicators to single or parallel data sources, resolves each key to
 * a field position, then rebuilds those two tables. All UI updates run through Invoke on the
 * window's own thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
        
using Ralnovex.Battery;
using System.Resources;
using BatteryView.Utilities;
using LabelGradient;
using BatteryView.RalnovexPort;
using static Ralnovex.Battery.BatManageSystem;

namespace BatteryView.ChildWindow
{
    public partial class Main_Window : DockContent
    {

        /// <summary>
        /// Pixel height and width of each basic or auxiliary name label and value label.
        /// </summary>
        const int nIndicatorHeight = 45;
        const int nIndicatorWidth = 150;

        ResourceManager rm;

        private BatManageSystem m_bm;

        /// <summary>
        /// Used only to report exceptions raised while refreshing values after a scan.
        /// </summary>
        private MainFrame m_mf;

        /// <summary>
        /// Hosts the basic-information tab in splitContainer1.Panel1, the left area of the window.
        /// </summary>
        private TabControl m_tableControl_0;

        /// <summary>
        /// Hosts the alarm/protection tab in splitContainer2.Panel2; splitContainer2 itself sits in
        /// splitContainer1.Panel2.
        /// </summary>
        private TabControl m_tableControl_1;

        /// <summary>
        /// Hosts the auxiliary-information tab in splitContainer2.Panel1.
        /// </summary>
        private TabControl m_tableControl_2;

        private TableLayoutPanel tlp_GeneralInfoPanel = new TableLayoutPanel();
        private TableLayoutPanel tlp_AlmProtPanel = new TableLayoutPanel();
        private TableLayoutPanel tlp_AppendixInfo = new TableLayoutPanel();


        private LabelGradient.LabelGradient lblGdt_BasicState = new LabelGradient.LabelGradient();
        private LabelGradient.LabelGradient lblgdt_CurrStatus = new LabelGradient.LabelGradient();
        private LabelGradient.LabelGradient lblgdt_VoltStatus = new LabelGradient.LabelGradient();
        private LabelGradient.LabelGradient lblgdt_TemprStatus = new LabelGradient.LabelGradient();

        /// <summary>
        /// Basic and auxiliary indicators are laid out once per rebuild; keys must be unique within
        /// each list, otherwise ListAddFieldInfo throws.
        /// </summary>
        private List<MainWinShowInfo> m_listGeneralIndtrs = new List<MainWinShowInfo>();
        private List<MainWinShowInfo> m_listAppendixIndtrs = new List<MainWinShowInfo>();

        /// <summary>
        /// Status indicators are never laid out in bulk; each scan toggles whether their gradient
        /// labels sit in tlp_AlmProtPanel.
        /// </summary>
        private List<DynStatusShow> m_listSysStatIndtrs = new List<DynStatusShow>();

        /// <summary>
        /// Parameterless constructor, also chained by the working constructor so designer controls
        /// exist before the tabs are added to them.
        /// </summary>
        public Main_Window()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        /// <summary>
        /// Wires the scan-finished event that drives all value refreshes, then builds the three tab
        /// controls with placeholder titles that the Load handler replaces with localized text.
        /// </summary>
        public Main_Window(BatManageSystem bms, MainFrame mf,MsgBackgroundWorker bkgWorker): this()
        {
            m_bm = bms;
            m_mf = mf;
            rm = new ResourceManager(typeof(Main_Window));
            bkgWorker.RaiseScanFinishEvent += m_mf_RaiseScanFinishEvent;
            bkgWorker.RaiseShiftEvent += BkgWorker_RaiseShiftEvent;

            // Hides the close button; the designer also sets HideOnClose, so closing only hides
            // the window.
            this.CloseButtonVisible = false;
            this.CloseButton = false;

            // Both splitters are set to one third of this window's width at the time the
            // constructor runs, in pixels.
            splitContainer1.SplitterDistance = this.Width / 3;
            splitContainer2.SplitterDistance = this.Width / 3;
            m_tableControl_0 = new TabControl();
            m_tableControl_0.TabPages.Add("Baisc Information");
            this.splitContainer1.Panel1.Controls.Add(m_tableControl_0);
            m_tableControl_0.Dock = DockStyle.Fill;
            m_tableControl_0.TabPages[0].Controls.Add(tlp_GeneralInfoPanel);
            tlp_GeneralInfoPanel.Dock = DockStyle.Fill;

            m_tableControl_1 = new TabControl();
            m_tableControl_1.TabPages.Add("Alarm and Protection Information");
            splitContainer2.Panel2.Controls.Add(m_tableControl_1);
            m_tableControl_1.Dock = DockStyle.Fill;
            m_tableControl_1.TabPages[0].Controls.Add(tlp_AlmProtPanel);
            tlp_AlmProtPanel.Dock = DockStyle.Fill;
            
            m_tableControl_2 = new TabControl();
            m_tableControl_2.TabPages.Add("Appendix Information");
            splitContainer2.Panel1.Controls.Add(m_tableControl_2);
            m_tableControl_2.Dock = DockStyle.Fill;
            m_tableControl_2.TabPages[0].Controls.Add(tlp_AppendixInfo);
            tlp_AppendixInfo.Dock = DockStyle.Fill;
        

            lblGdt_BasicState.TextAlign = ContentAlignment.MiddleCenter;
            lblgdt_CurrStatus.Height = nIndicatorHeight;
            lblgdt_CurrStatus.Width = nIndicatorWidth;
            lblgdt_CurrStatus.TextAlign = ContentAlignment.MiddleCenter;

            lblgdt_VoltStatus.Height = nIndicatorHeight;
            lblgdt_VoltStatus.Width = nIndicatorWidth;
            lblgdt_VoltStatus.TextAlign = ContentAlignment.MiddleCenter;

            lblgdt_TemprStatus.Height = nIndicatorHeight;
            lblgdt_TemprStatus.Width = nIndicatorWidth;
            lblgdt_TemprStatus.TextAlign = ContentAlignment.MiddleCenter;
        }

        private void BkgWorker_RaiseShiftEvent(object sender, ShiftEventArgs e)
        {
        }

        /// <summary>
        /// Applies localized titles, enables scrolling, and builds indicators from the layout file.
        /// It passes beforeInit as true, so field positions are not resolved here;
        /// InitializeIndicatorList or EditIndicator must run before values can be looked up.
        /// </summary>
        private void Main_Window_Load(object sender, EventArgs e)
        {
            this.Text = MultiLanguages.GetItemName("main_window");
            m_tableControl_0.TabPages[0].Text = MultiLanguages.GetItemName("basic_information");
            m_tableControl_2.TabPages[0].Text = MultiLanguages.GetItemName("auxiliary_information");
            m_tableControl_1.TabPages[0].Text = MultiLanguages.GetItemName("alarm_protection_information");

            m_tableControl_0.TabPages[0].AutoScroll = true;
            m_tableControl_1.TabPages[0].AutoScroll = true;
            m_tableControl_2.TabPages[0].AutoScroll = true;
            m_tableControl_0.TabPages[0].VerticalScroll.Visible = true;

            splitContainer1.Panel1.AutoScroll = true;
            splitContainer1.Panel1.VerticalScroll.Visible = true;
            tlp_GeneralInfoPanel.AutoScroll = true;
            tlp_AlmProtPanel.AutoScroll = true;

            tlp_AppendixInfo.AutoScroll = true;

            // Startpath is joined without a separator, so it must already end with one for the
            // file to be found inside that folder.
            string pathToConfigFile = MainFrame.Startpath + "Indicator.xml";
            InitialIndicators(pathToConfigFile, false,true);

        }

        /// <summary>
        /// Sets up a two-column 40%/60% grid with every row a fixed 60 pixels. The styles of an
        /// earlier layout are cleared first: Mono shares the width among all column styles.
        /// </summary>
        private void SetTableLayoutPanelStyle(TableLayoutPanel tableLayoutPanel, int rows)
        {
            tableLayoutPanel.ColumnStyles.Clear();
            tableLayoutPanel.RowStyles.Clear();
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            tableLayoutPanel.RowCount = rows;

            for (int i = 0; i < tableLayoutPanel.RowCount; i++)
            {
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            }
        }
        /// <summary>
        /// Clears the panel's controls, then sets up three equal 33% columns and fixed 60-pixel
        /// rows for the status labels.
        /// </summary>
        private void Set_ProtAlmTableLayoutPanelStyle(TableLayoutPanel tableLayoutPanel, int rows)
        {
            tableLayoutPanel.Controls.Clear();
            tableLayoutPanel.ColumnStyles.Clear();
            tableLayoutPanel.RowStyles.Clear();
            tableLayoutPanel.ColumnCount = 3;

            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            tableLayoutPanel.RowCount = rows;

            for (int i = 0; i < tableLayoutPanel.RowCount; i++)
            {
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            }
        }
        /// <summary>
        /// Adds the control at most once per Name. Value labels are named by list position, so the
        /// Name must be unique within the panel. Dock is reset to None and the control is anchored
        /// bottom-left in its cell.
        /// </summary>
        private void TableLayoutPanel_Add_Control(TableLayoutPanel tableLayoutPanel, Control control)
        {
            control.Dock = DockStyle.None;
            control.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            if (tableLayoutPanel.Controls.ContainsKey(control.Name) == false)
                tableLayoutPanel.Controls.Add(control);
        }

        private void TableLayoutPanel_Remove_Control(TableLayoutPanel tableLayoutPanel, string strkey)
        {
            if (tableLayoutPanel.Controls.ContainsKey(strkey))
                tableLayoutPanel.Controls.RemoveByKey(strkey);
        }

        /// <summary>
        /// Name labels always get MiddleRight alignment and Fill docking here. Compatible (GDI+)
        /// text rendering is switched on for them.
        /// </summary>
        private void SetLabelStyle(Label label, string name, string text, Font font, ContentAlignment contentalignment, int height, int width)
        {
            label.Name = name; label.Text = text; label.Font = font;
            label.Height = height; label.Width = width; label.TextAlign = ContentAlignment.MiddleRight;
            label.Dock = DockStyle.Fill;
            label.UseCompatibleTextRendering = true;
        }
        /// <summary>
        /// Applies the size, name, text, font, alignment and the two gradient colours to a gradient
        /// label. Two equal colours give a flat fill.
        /// </summary>
        private void SetGradientStyle(LabelGradient.LabelGradient gradilabel, string name, string text, Font font, ContentAlignment contentalignment, int height, int width, Color color1, Color color2)
        {
            gradilabel.Height = height;
            gradilabel.Width = width;
            gradilabel.Name = name; gradilabel.Text = text; gradilabel.Font = font;
            gradilabel.TextAlign = contentalignment;
            gradilabel.GradientColorOne = color1;
            gradilabel.GradientColorTwo = color2;
        }

        private void Initialize_Status_Panel()
        {
            SetTableLayoutPanelStyle(tlp_AlmProtPanel, 30);
            tlp_AlmProtPanel.AutoScroll = true;
        }

        /// <summary>
        /// Handles a completed scan. The event object must be a BatManageSystem, otherwise the cast
        /// throws. A failed scan returns early and leaves every displayed value and status label as
        /// it was.
        /// </summary>
        private void m_mf_RaiseScanFinishEvent(object sender, ScanFinishEventArgs e)
        {

            BatManageSystem bms = (BatManageSystem)e.obj;
            BatManageUnit bmu = bms.CurrScaningBmu;
            
            if (e.IsScanSuccessful == false)
            {
                return;
            }
            
            
            // Invoke runs the refresh synchronously on the thread that owns this window's handle,
            // whichever thread raised the event. The raising thread waits until the update
            // finishes.
            this.Invoke(new MethodInvoker(() =>
            {
                UpdateSystemStatus(bmu, bms.RealParallel);
            }));
        }

        

        /// <summary>
        /// Pushes the scanned unit's DeviceIndex to every basic and auxiliary indicator, including
        /// disabled ones that are not on a panel. It then shows each status label whose WillShow is
        /// true and removes the rest.
        /// </summary>
        private void UpdateSystemStatus(BatManageUnit bmu, bool bParallel)
        {
            try
            {
                for (int i = 0; i < m_listGeneralIndtrs.Count; i++)
                {
                    m_listGeneralIndtrs[i].ShowVal(bmu.DeviceIndex);
                }
                for (int i = 0; i < m_listAppendixIndtrs.Count; i++)
                {
                    m_listAppendixIndtrs[i].ShowVal(bmu.DeviceIndex);
                }
                
                for (int i = 0; i < m_listSysStatIndtrs.Count; i++)
                {
                    DynStatusShow sStatInd = m_listSysStatIndtrs[i];
                    Control ctrCurr = sStatInd.LblGrd;
                    if (sStatInd.WillShow())
                    {
                        // Only LabelGradient controls are expected here; the casts throw for any
                        // other control type.
                        AddSysStatus((LabelGradient.LabelGradient)ctrCurr);

                    }
                    else
                    {
                        RemoveSysStatus((LabelGradient.LabelGradient)ctrCurr);
                    }
                }   

            }
            catch (Exception ex)
            {
                // Any exception during the refresh is wrapped and passed to the main frame instead
                // of escaping from Invoke back to the caller.
                m_mf.SysTimeoutFunc(new CmdTimeoutEventArgs(ex), null);
            }

        }

        /// <summary>
        /// Skips the add when the label is already inside the panel, so repeated scans with the
        /// same state leave the layout unchanged.
        /// </summary>
        private void AddSysStatus(LabelGradient.LabelGradient lblgdt)
        {
            if (!tlp_AlmProtPanel.Contains(lblgdt))
                TableLayoutPanel_Add_Control(tlp_AlmProtPanel, lblgdt);
        }

        /// <summary>
        /// Removing an absent label is a no-op, so hiding an already hidden status is harmless.
        /// </summary>
        private void RemoveSysStatus(LabelGradient.LabelGradient lblgdt)
        {
            if (tlp_AlmProtPanel.Controls.Contains(lblgdt))
                tlp_AlmProtPanel.Controls.Remove(lblgdt);
        }



        /// <summary>
        /// Rebuilds everything from the layout file in a fixed order: clear the lists and all three
        /// panels, load the file, read the three categories, then lay out the panels. Duplicate
        /// basic or auxiliary keys throw out of here. Field positions are resolved at the end only
        /// when beforeInit is false.
        /// </summary>
        public void InitialIndicators(string filename, bool bParallel, bool beforeInit)
        {
            {
                m_listGeneralIndtrs.Clear();
                m_listAppendixIndtrs.Clear();

                m_listSysStatIndtrs.Clear();
                
                this.tlp_GeneralInfoPanel.Controls.Clear();
                this.tlp_AppendixInfo.Controls.Clear();
                this.tlp_AlmProtPanel.Controls.Clear();

                // The reads below take no file name, so they work on what this call loaded; this
                // call must come first.
                XmlUtilities.XmlUtilities.LoadXmlFile(filename);
                InitalIndicatorList("MainWinGeneral", "Item", m_listGeneralIndtrs);
                InitalIndicatorList("MainWinAppen", "Item", m_listAppendixIndtrs);
                InitalIndicatorList("MainWinSysStat", "Item", m_listSysStatIndtrs);

                AddIndicatorToPanel(m_listGeneralIndtrs, this.tlp_GeneralInfoPanel);
                AddIndicatorToPanel(m_listAppendixIndtrs, this.tlp_AppendixInfo);
                // Status labels are only named and styled here; they enter the panel on the first
                // successful scan whose WillShow is true.
                SetIndicatorStyle(this.tlp_AlmProtPanel);

                if (!beforeInit)
                    InitializeIndicatorList();
            }   
        }

        /// <summary>
        /// the value string will be set index:
        /// 1. Eg: the pc value, which text is "current", will be shown in the main_window panel.
        /// the value string will be set as -1, when the pc key string is not found.
        /// </summary>
        /// <param name="listGeneralIndtrs"></param>
        private void InitializeIndicatorValueIndex(List<MainWinShowInfo> listGeneralIndtrs)
        {
            // Resolves each indicator's key against the field list chosen by its DataSource. For
            // example, a getpwr indicator whose key matches the third configured field gets Index
            // 2. A celldata indicator keeps whatever Index it already had.
            foreach (MainWinShowInfo indicator in listGeneralIndtrs)
            {

                string key = indicator.Key;
                int fieldIndex = -1, categoryIndex = -1;
                switch (indicator.DataSource)
                {
                    case DataSource.getpwr:
                        fieldIndex = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.FindIndex(field => field.Key == key);
                        if (-1 != fieldIndex)
                        {
                            indicator.Index = fieldIndex;
                        }
                        else
                        {
                            indicator.Index = -1;
                        }
                        break;
                    case DataSource.celldata:
                        break;
                    case DataSource.extendcmd:
                        // extendcmd lookups take two steps: first the command category, then the
                        // key within that category's field list. With a category at position 1 and
                        // a key at position 3, CommandCategoryIndex becomes 1 and Index 3; a
                        // missing category sets both to -1.
                        categoryIndex = PwrCellInfo.CommandDataFieldListInfoList.FindIndex(cmdField => cmdField.Category == indicator.CommandCategory);
                        if (-1 != categoryIndex)
                        {
                            indicator.CommandCategoryIndex = categoryIndex;
                            CommandDataFieldListInfo cmdFieldListInfo = PwrCellInfo.CommandDataFieldListInfoList[categoryIndex];
                            fieldIndex = cmdFieldListInfo.DataFieldInfoList.FindIndex(field => field.Key == key);
                            if (-1 != fieldIndex)
                            {
                                indicator.Index = fieldIndex;
                            }
                            else
                            {
                                indicator.Index = -1;
                            }
                        }
                        else
                        {
                            indicator.CommandCategoryIndex = -1;
                            indicator.Index = -1;
                        }
                        break;
                    case DataSource.pwrs:
                        fieldIndex = PwrCellInfo.ListConfigedPwrDataFieldInfo.FindIndex(field => field.Key == key);
                        if (-1 != fieldIndex)
                        {
                            indicator.Index = fieldIndex;
                        }
                        else
                        {
                            indicator.Index = -1;
                        }
                        break;
                    default:
                        break;
                }


            }
        }

        /// <summary>
        /// Same lookup for status indicators, with two differences. A missing extendcmd category
        /// sets only CommandCategoryIndex to -1 and leaves Index as it was. A pwrs key that is not
        /// found throws instead of storing -1.
        /// </summary>
        private void InitializeIndicatorValueIndex(List<DynStatusShow> listSysStatIndtrs)
        {
            foreach (MainWinShowInfo indicator in listSysStatIndtrs)
            {

                string key = indicator.Key;
                int fieldIndex = -1, categoryIndex = -1;
                switch (indicator.DataSource)
                {
                    case DataSource.getpwr:
                        fieldIndex = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.FindIndex(field => field.Key == key);
                        if (-1 != fieldIndex)
                        {
                            indicator.Index = fieldIndex;
                        }
                        else
                        {
                            indicator.Index = -1;
                        }
                        break;
                    case DataSource.celldata:
                        break;
                    case DataSource.extendcmd:
                        categoryIndex = PwrCellInfo.CommandDataFieldListInfoList.FindIndex(cmdField => cmdField.Category == indicator.CommandCategory);
                        if (-1 != categoryIndex)
                        {
                            indicator.CommandCategoryIndex = categoryIndex;
                            CommandDataFieldListInfo cmdFieldListInfo = PwrCellInfo.CommandDataFieldListInfoList[categoryIndex];
                            fieldIndex = cmdFieldListInfo.DataFieldInfoList.FindIndex(field => field.Key == key);
                            if (-1 != fieldIndex)
                            {
                                indicator.Index = fieldIndex;
                            }
                            else
                            {
                                indicator.Index = -1;
                            }
                        }
                        else
                        {
                            indicator.CommandCategoryIndex = -1;
                        }
                        break;
                    case DataSource.pwrs:
                        fieldIndex = PwrCellInfo.ListConfigedPwrDataFieldInfo.FindIndex(field => field.Key == key);
                        if (-1 != fieldIndex)
                        {
                            indicator.Index = fieldIndex;
                        }
                        else
                        {
                            // This exception is not caught on the way out of
                            // InitializeIndicatorList or EditIndicator.
                            throw new Exception("the indicator whose key is：" + key + " can not find a DataFieldInfo that has the same key.");
                        }
                        break;
                    default:
                        break;
                }


            }
        }


        /// <summary>
        /// Resolves field positions for all three lists. It must run after InitialIndicators has
        /// filled the lists, and whenever data sources change.
        /// </summary>
        public void InitializeIndicatorList()
        {
            InitializeIndicatorValueIndex(m_listGeneralIndtrs);
            InitializeIndicatorValueIndex(m_listAppendixIndtrs);

            InitializeIndicatorValueIndex(m_listSysStatIndtrs);
            
        }

        /// <summary>
        /// Switches basic and auxiliary indicators between single and parallel sources, re-resolves
        /// their positions, and rebuilds both tables so only enabled indicators appear. Status
        /// indicators keep their sources and are only re-resolved.
        /// </summary>
        public void EditIndicator(bool bParallel, bool bRealParallel)
        {

            SetIndicatorsDataSource(bParallel, bRealParallel, m_listGeneralIndtrs);
            SetIndicatorsDataSource(bParallel, bRealParallel, m_listAppendixIndtrs);
            InitializeIndicatorList();
            AddIndicatorToPanel(m_listGeneralIndtrs, tlp_GeneralInfoPanel);
            AddIndicatorToPanel(m_listAppendixIndtrs, tlp_AppendixInfo);
        }

        /// <summary>
        /// Maps each indicator's IndicatorDSMode to a data source and an Enable flag. With
        /// bParallel false, every mode except parallel reads getpwr and parallel is disabled. With
        /// bParallel true, exsingle reads getpwr. single reads getpwr unless bRealParallel, in
        /// which case it is disabled. bothsp reads pwrs when bRealParallel and getpwr otherwise.
        /// parallel reads pwrs when bRealParallel and is disabled otherwise. For example, bParallel
        /// true with bRealParallel false gives bothsp getpwr and parallel disabled.
        /// </summary>
        private void SetIndicatorsDataSource(bool bParallel, bool bRealParallel, List<MainWinShowInfo> listIndtrs)
        {
            foreach (MainWinShowInfo indicator in listIndtrs)
            {
                if (DataSource.extendcmd == indicator.DataSource)
                    continue;
                if (bParallel)
                {
                    switch (indicator.IndicatorDSMode)
                    {
                        case InditcatorDSMode.exsingle:
                            indicator.DataSource = DataSource.getpwr;
                            indicator.Enable = true;
                            break;
                        case InditcatorDSMode.single:
                            if (!bRealParallel)
                            {
                                indicator.DataSource = DataSource.getpwr;
                                indicator.Enable = true;
                            }
                            else
                            {
                                indicator.DataSource = DataSource.notdefined;
                                indicator.Enable = false;
                            }
                            break;
                        case InditcatorDSMode.bothsp:
                            if (bRealParallel)
                            {
                                indicator.Enable = true;
                                indicator.DataSource = DataSource.pwrs;
                            }
                            else
                            {
                                indicator.Enable = true;
                                indicator.DataSource = DataSource.getpwr;
                            }
                            break;
                        case InditcatorDSMode.parallel:
                            if (bRealParallel)
                            {
                                indicator.Enable = true;
                                indicator.DataSource = DataSource.pwrs;
                            }
                            else
                            {
                                indicator.DataSource = DataSource.notdefined;
                                indicator.Enable = false;
                            }
                            break;
                        default:
                            break;
                    }
                    
                }
                else
                {
                    switch (indicator.IndicatorDSMode)
                    {
                        case InditcatorDSMode.exsingle:
                            indicator.DataSource = DataSource.getpwr;
                            indicator.Enable = true;
                            break;
                        case InditcatorDSMode.single:
                            indicator.DataSource = DataSource.getpwr;
                            indicator.Enable = true;
                            break;
                        case InditcatorDSMode.bothsp:
                            indicator.Enable = true;
                            indicator.DataSource = DataSource.getpwr;
                            break;
                        case InditcatorDSMode.parallel:
                            indicator.DataSource = DataSource.notdefined;
                            indicator.Enable = false;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the attribute dictionary of every item node under the given category. Each
        /// non-null dictionary becomes one indicator, and a repeated key throws.
        /// </summary>
        private void InitalIndicatorList(string cate, string item, List<MainWinShowInfo> indicatorList)
        {
            List<Dictionary<string, string>> listAttrInfos = new List<Dictionary<string, string>>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos(cate, item, ref listAttrInfos);

            if (listAttrInfos != null)
            {
                foreach (Dictionary<string, string> dicAttInfo in listAttrInfos)
                {
                    if (null != dicAttInfo)
                    {
                        ListAddFieldInfo(indicatorList, new MainWinShowInfo(dicAttInfo));
                    }
                }
            }
        }

        /// <summary>
        /// Status variant: every non-null dictionary becomes a DynStatusShow, and duplicate keys
        /// are accepted.
        /// </summary>
        private void InitalIndicatorList(string cate, string item, List<DynStatusShow> indicatorList)
        {
            List<Dictionary<string, string>> listAttrInfos = new List<Dictionary<string, string>>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos(cate, item, ref listAttrInfos);

            if (listAttrInfos != null)
            {
                foreach (Dictionary<string, string> dicAttInfo in listAttrInfos)
                {
                    if (null != dicAttInfo)
                    {
                        ListAddSysStatIndicators(indicatorList, new DynStatusShow(dicAttInfo));
                    }
                }
            }
        }
        private void ListAddFieldInfo(List<MainWinShowInfo> listDataFieldInfo, MainWinShowInfo field)
        {
            // 该列表中有相同键的数据，输出异常信息，以便在配置页面排查问题
            if ((listDataFieldInfo.Count > 0) && (-1 != listDataFieldInfo.FindIndex(fieldpara => fieldpara.Key == field.Key)))
            {
                // The exception propagates out of InitialIndicators, so a duplicate key stops the
                // whole layout build, including the window's Load.
                throw new Exception(listDataFieldInfo.ToString() + "has contained a data field whose Key string is " + field.Key + "\r\nPlease check the config file");
            }
            listDataFieldInfo.Add(field);
        }
        private void ListAddSysStatIndicators(List<DynStatusShow> indicatorList, DynStatusShow field)
        {
            indicatorList.Add(field);
        }

        private void SysErrListAddFieldInfo(List<DynStatusShow> listDataFieldInfo, DynStatusShow field)
        {
          
        }
        private void SysStatListAddFieldInfo(List<DynStatusShow> listDataFieldInfo, DynStatusShow field)
        {
            
        }

        /// <summary>
        /// the value string will be set index:
        /// 1. Eg: the pc value, which text is "current", will be shown in the main_window panel.
        /// </summary>
        /// <param name="listMainWinShowInfo"></param>
        private void InitializeDictKeyIndex(List<MainWinShowInfo> listMainWinShowInfo, bool bParallel, bool beforeInit)
        {
            
            foreach (MainWinShowInfo mainWinShowInfo in listMainWinShowInfo)
            {
                mainWinShowInfo.Enable = true;
                if (!bParallel)
                {
                    if (mainWinShowInfo.OnlyForParallel)
                    {
                        mainWinShowInfo.Enable = false;
                    }
                    else
                    {
                        string key = mainWinShowInfo.Key;
                        int fieldIndex = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.FindIndex(dfi => dfi.Key == key);
                        if (fieldIndex != -1)
                        {
                            mainWinShowInfo.Index = fieldIndex;
                        }
                        else
                        {
                            if(!beforeInit)
                                   throw new Exception("ListConfigedGetPwrSysDataFieldInfo中未找到Key值为: " + key + "的DataFieldInfo");
                        }
                    }
                }
                else
                {
                    if (mainWinShowInfo.RealForSingle)
                    {
                        mainWinShowInfo.Enable = false;
                    }
                    if (mainWinShowInfo.OnlyForSingle)
                    {
                        string key = mainWinShowInfo.Key;
                        int fieldIndex = PwrCellInfo.ListConfigedGetPwrSysDataFieldInfo.FindIndex(dfi => dfi.Key == key);
                        if (fieldIndex != -1)
                        {
                            mainWinShowInfo.Index = fieldIndex;
                        }
                        else
                        {
                            if (!beforeInit)
                                throw new Exception("ListConfigedGetPwrSysDataFieldInfo中未找到Key值为: " + key + "的DataFieldInfo");
                        }
                    }
                    else
                    {
                        string key = mainWinShowInfo.Key;
                        int fieldIndex = PwrCellInfo.ListRegedPwrsDataFieldInfo.FindIndex(dfi => dfi.Key == key);
                        if (fieldIndex != -1)
                        {
                            mainWinShowInfo.Index = fieldIndex;
                        }
                        else
                        {
                            if (!beforeInit)
                                throw new Exception("ListRegedPwrsDataFieldInfo中未找到Key值为: " + key + "的DataFieldInfo");
                        }
                    }
                }
                
            }
        }
        /// <summary>
        /// Sizes the alarm grid to the status count plus two rows. Each status label gets empty
        /// text, a flat grey fill and a 60×180 size. Names start at the list count, so three status
        /// indicators are named "3", "4" and "5".
        /// </summary>
        private void SetIndicatorStyle(TableLayoutPanel panel)
        {
            Set_ProtAlmTableLayoutPanelStyle(panel, m_listSysStatIndtrs.Count + 2);
            Font rsfont = new Font("宋体", 12, FontStyle.Bold | FontStyle.Italic); ContentAlignment rsAlign = ContentAlignment.MiddleCenter;
            for (int i = 0; i < m_listSysStatIndtrs.Count; i++)
            {
                DynStatusShow sStatInd = m_listSysStatIndtrs[i];
                sStatInd.LblGrd.Name = (i + m_listSysStatIndtrs.Count).ToString();
                SetGradientStyle(sStatInd.LblGrd, sStatInd.LblGrd.Name, "", rsfont, rsAlign, 
                    60, 180, Color.Gray, Color.Gray);
            }
        }

        /// <summary>
        /// Rebuilds one two-column table from scratch. Each enabled indicator adds its name label
        /// and then its value label, which flow into the two cells of one row in list order. With
        /// five indicators the grid gets ten 60-pixel rows, and at most five are filled.
        /// </summary>
        private void AddIndicatorToPanel(List<MainWinShowInfo> listIndicators, TableLayoutPanel panel)
        {
            SetTableLayoutPanelStyle(panel, listIndicators.Count * 2);
            Font labelFont = new Font("宋体", 10, FontStyle.Regular); 
            ContentAlignment labelAlign = ContentAlignment.MiddleCenter;

            Font gFont = new Font("宋体", 12, FontStyle.Bold | FontStyle.Italic); 
            ContentAlignment gAlign = ContentAlignment.MiddleCenter;

            panel.Controls.Clear();

            for (int i = 0; i < listIndicators.Count; i++)
            {
                MainWinShowInfo indicator = listIndicators[i];
                if (indicator.Enable)
                {
                    // The Fill docking set here is replaced by TableLayoutPanel_Add_Control, so
                    // the label keeps its 45×150 size anchored bottom-left in its cell.
                    SetLabelStyle(indicator.LabelIndtr, indicator.LabelIndtr.Name, indicator.PossibleLableText, labelFont, labelAlign, nIndicatorHeight, nIndicatorWidth);

                    TableLayoutPanel_Add_Control(panel, indicator.LabelIndtr);

                    // The value label is named by list position, including skipped disabled
                    // entries. If only indicators 0 and 2 are enabled, the names are "0" and "2",
                    // which keeps the name-based duplicate check in TableLayoutPanel_Add_Control
                    // from rejecting them.
                    indicator.LblGrd.Name = i.ToString();
                    // Shows "0.000" on a green gradient until the first successful scan calls
                    // ShowVal.
                    SetGradientStyle(indicator.LblGrd, indicator.LblGrd.Name, "0.000", gFont, gAlign, 
                        nIndicatorHeight, nIndicatorWidth, Color.LightGreen, Color.Green);
                    TableLayoutPanel_Add_Control(panel, indicator.LblGrd);
                }
            }
            
        }

        /// <summary>
        /// Re-reads tab and window titles from MultiLanguages and resets name-label texts from each
        /// indicator's PossibleLableText, including disabled ones. Status labels get their
        /// PossibleIndicatorText, while value labels keep their current readings.
        /// </summary>
        public void UpdateLanguage()
        {
            this.Text = MultiLanguages.GetItemName("main_window");
            m_tableControl_0.TabPages[0].Text = MultiLanguages.GetItemName("basic_information");
            m_tableControl_2.TabPages[0].Text = MultiLanguages.GetItemName("auxiliary_information");
            m_tableControl_1.TabPages[0].Text = MultiLanguages.GetItemName("alarm_protection_information");

            for(int i = 0; i < m_listGeneralIndtrs.Count; i++)
            {
                m_listGeneralIndtrs[i].LabelIndtr.Text = m_listGeneralIndtrs[i].PossibleLableText;
            }
            
            
            for (int i = 0; i < m_listAppendixIndtrs.Count; i++)
            {
                m_listAppendixIndtrs[i].LabelIndtr.Text = m_listAppendixIndtrs[i].PossibleLableText;
            }
            
            for (int i = 0; i < m_listSysStatIndtrs.Count; i++)
            {
                m_listSysStatIndtrs[i].LblGrd.Text = m_listSysStatIndtrs[i].PossibleIndicatorText;
            }
        }
    }
}
