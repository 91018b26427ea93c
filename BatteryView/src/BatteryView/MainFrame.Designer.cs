namespace BatteryView
{
    partial class MainFrame
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient2 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Connect = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Disconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Quit = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_run = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_StartScan = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_PauseScan = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Wnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Toolbar = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsmi_DeviceListWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_PwrsInfoWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_SysStatusWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_cellsWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_EventReportWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_ScanDataWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_HistoryDataWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_ParameterSetWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_CtrlSetWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_VolCurWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_totalVolCurWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_ConsoleInterWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsmi_DebugoutWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_StringoutWnd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Options = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_AdmLogin = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_ScanOption = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Update = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Rateset = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_CtrlPane = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_language = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_CHS = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_EN = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_About = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlsBn_Connect = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_Disconnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsBn_StartScan = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_PauseScan = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_Save = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_OptionSet = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_importReport = new System.Windows.Forms.ToolStripButton();
            this.dockPanel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.SystemTimer = new System.Windows.Forms.Timer(this.components);
            this.tlslblTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tls_FrameStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tlslbl_CurrentDev = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tlsmi_wcmfc_Window = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.文件ToolStripMenuItem,
            this.tlsmi_run,
            this.tlsmi_Wnd,
            this.tlsmi_Options,
            this.tlsmi_language,
            this.tlsmi_About});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // 文件ToolStripMenuItem
            // 
            this.文件ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_Connect,
            this.tlsmi_Disconnect,
            this.tlsmi_Quit});
            this.文件ToolStripMenuItem.Name = "文件ToolStripMenuItem";
            resources.ApplyResources(this.文件ToolStripMenuItem, "文件ToolStripMenuItem");
            // 
            // tlsmi_Connect
            // 
            this.tlsmi_Connect.Name = "tlsmi_Connect";
            resources.ApplyResources(this.tlsmi_Connect, "tlsmi_Connect");
            this.tlsmi_Connect.Click += new System.EventHandler(this.tlsmi_Connect_Click);
            // 
            // tlsmi_Disconnect
            // 
            this.tlsmi_Disconnect.Name = "tlsmi_Disconnect";
            resources.ApplyResources(this.tlsmi_Disconnect, "tlsmi_Disconnect");
            this.tlsmi_Disconnect.Click += new System.EventHandler(this.tlsmi_Disconnect_Click);
            // 
            // tlsmi_Quit
            // 
            this.tlsmi_Quit.Name = "tlsmi_Quit";
            resources.ApplyResources(this.tlsmi_Quit, "tlsmi_Quit");
            this.tlsmi_Quit.Click += new System.EventHandler(this.tlsmi_Quit_Click);
            // 
            // tlsmi_run
            // 
            this.tlsmi_run.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_StartScan,
            this.tlsmi_PauseScan});
            this.tlsmi_run.Name = "tlsmi_run";
            resources.ApplyResources(this.tlsmi_run, "tlsmi_run");
            // 
            // tlsmi_StartScan
            // 
            this.tlsmi_StartScan.Name = "tlsmi_StartScan";
            resources.ApplyResources(this.tlsmi_StartScan, "tlsmi_StartScan");
            this.tlsmi_StartScan.Click += new System.EventHandler(this.tlsmi_StartScan_Click);
            // 
            // tlsmi_PauseScan
            // 
            this.tlsmi_PauseScan.Name = "tlsmi_PauseScan";
            resources.ApplyResources(this.tlsmi_PauseScan, "tlsmi_PauseScan");
            this.tlsmi_PauseScan.Click += new System.EventHandler(this.tlsmi_PauseScan_Click);
            // 
            // tlsmi_Wnd
            // 
            this.tlsmi_Wnd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_Toolbar,
            this.toolStripSeparator3,
            this.tlsmi_DeviceListWnd,
            this.tlsmi_PwrsInfoWnd,
            this.tlsmi_SysStatusWnd,
            this.tlsmi_cellsWnd,
            this.tlsmi_EventReportWnd,
            this.tlsmi_ScanDataWnd,
            this.tlsmi_HistoryDataWnd,
            this.tlsmi_ParameterSetWnd,
            this.tlsmi_CtrlSetWnd,
            this.tlsmi_VolCurWnd,
            this.tlsmi_totalVolCurWnd,
            this.tlsmi_ConsoleInterWnd,
            this.toolStripSeparator2,
            this.tlsmi_DebugoutWnd,
            this.tlsmi_StringoutWnd});
            this.tlsmi_Wnd.Name = "tlsmi_Wnd";
            resources.ApplyResources(this.tlsmi_Wnd, "tlsmi_Wnd");
            // 
            // tlsmi_Toolbar
            // 
            this.tlsmi_Toolbar.Name = "tlsmi_Toolbar";
            resources.ApplyResources(this.tlsmi_Toolbar, "tlsmi_Toolbar");
            this.tlsmi_Toolbar.Click += new System.EventHandler(this.tlsmi_Toolbar_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // tlsmi_DeviceListWnd
            // 
            this.tlsmi_DeviceListWnd.Name = "tlsmi_DeviceListWnd";
            resources.ApplyResources(this.tlsmi_DeviceListWnd, "tlsmi_DeviceListWnd");
            this.tlsmi_DeviceListWnd.Click += new System.EventHandler(this.tlsmi_DeviceListWnd_Click);
            // 
            // tlsmi_PwrsInfoWnd
            // 
            this.tlsmi_PwrsInfoWnd.Name = "tlsmi_PwrsInfoWnd";
            resources.ApplyResources(this.tlsmi_PwrsInfoWnd, "tlsmi_PwrsInfoWnd");
            this.tlsmi_PwrsInfoWnd.Click += new System.EventHandler(this.tlsmi_PwrsInfoWnd_Click);
            // 
            // tlsmi_SysStatusWnd
            // 
            this.tlsmi_SysStatusWnd.Name = "tlsmi_SysStatusWnd";
            resources.ApplyResources(this.tlsmi_SysStatusWnd, "tlsmi_SysStatusWnd");
            this.tlsmi_SysStatusWnd.Click += new System.EventHandler(this.tlsmi_SysStatusWnd_Click);
            // 
            // tlsmi_cellsWnd
            // 
            this.tlsmi_cellsWnd.Name = "tlsmi_cellsWnd";
            resources.ApplyResources(this.tlsmi_cellsWnd, "tlsmi_cellsWnd");
            this.tlsmi_cellsWnd.Click += new System.EventHandler(this.tlsmi_cellsWnd_Click);
            // 
            // tlsmi_EventReportWnd
            // 
            resources.ApplyResources(this.tlsmi_EventReportWnd, "tlsmi_EventReportWnd");
            this.tlsmi_EventReportWnd.Name = "tlsmi_EventReportWnd";
            this.tlsmi_EventReportWnd.Click += new System.EventHandler(this.tlsmi_EventReportWnd_Click);
            // 
            // tlsmi_ScanDataWnd
            // 
            this.tlsmi_ScanDataWnd.Name = "tlsmi_ScanDataWnd";
            resources.ApplyResources(this.tlsmi_ScanDataWnd, "tlsmi_ScanDataWnd");
            this.tlsmi_ScanDataWnd.Click += new System.EventHandler(this.tlsmi_ScanDataWnd_Click);
            // 
            // tlsmi_HistoryDataWnd
            // 
            this.tlsmi_HistoryDataWnd.Name = "tlsmi_HistoryDataWnd";
            resources.ApplyResources(this.tlsmi_HistoryDataWnd, "tlsmi_HistoryDataWnd");
            this.tlsmi_HistoryDataWnd.Click += new System.EventHandler(this.tlsmi_HistoryDataWnd_Click);
            // 
            // tlsmi_ParameterSetWnd
            // 
            this.tlsmi_ParameterSetWnd.Name = "tlsmi_ParameterSetWnd";
            resources.ApplyResources(this.tlsmi_ParameterSetWnd, "tlsmi_ParameterSetWnd");
            this.tlsmi_ParameterSetWnd.Click += new System.EventHandler(this.tlsmi_ParameterSetWnd_Click);
            // 
            // tlsmi_CtrlSetWnd
            // 
            this.tlsmi_CtrlSetWnd.Name = "tlsmi_CtrlSetWnd";
            resources.ApplyResources(this.tlsmi_CtrlSetWnd, "tlsmi_CtrlSetWnd");
            this.tlsmi_CtrlSetWnd.Click += new System.EventHandler(this.tlsmi_CtrlSetWnd_Click);
            // 
            // tlsmi_VolCurWnd
            // 
            this.tlsmi_VolCurWnd.Name = "tlsmi_VolCurWnd";
            resources.ApplyResources(this.tlsmi_VolCurWnd, "tlsmi_VolCurWnd");
            this.tlsmi_VolCurWnd.Click += new System.EventHandler(this.tlsmi_VolCurWnd_Click);
            // 
            // tlsmi_totalVolCurWnd
            // 
            this.tlsmi_totalVolCurWnd.Name = "tlsmi_totalVolCurWnd";
            resources.ApplyResources(this.tlsmi_totalVolCurWnd, "tlsmi_totalVolCurWnd");
            this.tlsmi_totalVolCurWnd.Click += new System.EventHandler(this.tlsmi_totalVolCurWnd_Click);
            // 
            // tlsmi_ConsoleInterWnd
            // 
            this.tlsmi_ConsoleInterWnd.Name = "tlsmi_ConsoleInterWnd";
            resources.ApplyResources(this.tlsmi_ConsoleInterWnd, "tlsmi_ConsoleInterWnd");
            this.tlsmi_ConsoleInterWnd.Click += new System.EventHandler(this.tlsmi_ConsoleInterWnd_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // tlsmi_DebugoutWnd
            // 
            resources.ApplyResources(this.tlsmi_DebugoutWnd, "tlsmi_DebugoutWnd");
            this.tlsmi_DebugoutWnd.Name = "tlsmi_DebugoutWnd";
            this.tlsmi_DebugoutWnd.Click += new System.EventHandler(this.tlsmi_DebugoutWnd_Click);
            // 
            // tlsmi_StringoutWnd
            // 
            resources.ApplyResources(this.tlsmi_StringoutWnd, "tlsmi_StringoutWnd");
            this.tlsmi_StringoutWnd.Name = "tlsmi_StringoutWnd";
            this.tlsmi_StringoutWnd.Click += new System.EventHandler(this.tlsmi_ConsoleoutWnd_Click);
            // 
            // tlsmi_Options
            // 
            this.tlsmi_Options.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_AdmLogin,
            this.tlsmi_ScanOption,
            this.tlsmi_Update,
            this.tlsmi_Rateset,
            this.tlsmi_CtrlPane,
            this.tlsmi_wcmfc_Window});
            this.tlsmi_Options.Name = "tlsmi_Options";
            resources.ApplyResources(this.tlsmi_Options, "tlsmi_Options");
            // 
            // tlsmi_AdmLogin
            // 
            this.tlsmi_AdmLogin.Name = "tlsmi_AdmLogin";
            resources.ApplyResources(this.tlsmi_AdmLogin, "tlsmi_AdmLogin");
            this.tlsmi_AdmLogin.Click += new System.EventHandler(this.tlsmi_AdmLogin_Click);
            // 
            // tlsmi_ScanOption
            // 
            this.tlsmi_ScanOption.Name = "tlsmi_ScanOption";
            resources.ApplyResources(this.tlsmi_ScanOption, "tlsmi_ScanOption");
            this.tlsmi_ScanOption.Click += new System.EventHandler(this.tlsmi_ScanOption_Click);
            // 
            // tlsmi_Update
            // 
            this.tlsmi_Update.Name = "tlsmi_Update";
            resources.ApplyResources(this.tlsmi_Update, "tlsmi_Update");
            this.tlsmi_Update.Click += new System.EventHandler(this.tlsmi_Update_Click);
            // 
            // tlsmi_Rateset
            // 
            resources.ApplyResources(this.tlsmi_Rateset, "tlsmi_Rateset");
            this.tlsmi_Rateset.Name = "tlsmi_Rateset";
            this.tlsmi_Rateset.Click += new System.EventHandler(this.tlsmi_Rateset_Click);
            // 
            // tlsmi_CtrlPane
            // 
            this.tlsmi_CtrlPane.Name = "tlsmi_CtrlPane";
            resources.ApplyResources(this.tlsmi_CtrlPane, "tlsmi_CtrlPane");
            this.tlsmi_CtrlPane.Click += new System.EventHandler(this.tlsmi_CtrlPane_Click);
            // 
            // tlsmi_language
            // 
            this.tlsmi_language.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_CHS,
            this.tlsmi_EN});
            this.tlsmi_language.Name = "tlsmi_language";
            resources.ApplyResources(this.tlsmi_language, "tlsmi_language");
            // 
            // tlsmi_CHS
            // 
            this.tlsmi_CHS.Name = "tlsmi_CHS";
            resources.ApplyResources(this.tlsmi_CHS, "tlsmi_CHS");
            this.tlsmi_CHS.Click += new System.EventHandler(this.tlsmi_CHS_Click);
            // 
            // tlsmi_EN
            // 
            this.tlsmi_EN.Checked = true;
            this.tlsmi_EN.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tlsmi_EN.Name = "tlsmi_EN";
            resources.ApplyResources(this.tlsmi_EN, "tlsmi_EN");
            this.tlsmi_EN.Click += new System.EventHandler(this.tlsmi_EN_Click);
            // 
            // tlsmi_About
            // 
            this.tlsmi_About.Name = "tlsmi_About";
            resources.ApplyResources(this.tlsmi_About, "tlsmi_About");
            this.tlsmi_About.Click += new System.EventHandler(this.tlsmi_About_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsBn_Connect,
            this.tlsBn_Disconnect,
            this.toolStripSeparator1,
            this.tlsBn_StartScan,
            this.tlsBn_PauseScan,
            this.tlsBn_Save,
            this.tlsBn_OptionSet,
            this.tlsBn_importReport});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tlsBn_Connect
            // 
            resources.ApplyResources(this.tlsBn_Connect, "tlsBn_Connect");
            this.tlsBn_Connect.Name = "tlsBn_Connect";
            this.tlsBn_Connect.Click += new System.EventHandler(this.tlsBn_Connect_Click);
            // 
            // tlsBn_Disconnect
            // 
            resources.ApplyResources(this.tlsBn_Disconnect, "tlsBn_Disconnect");
            this.tlsBn_Disconnect.Name = "tlsBn_Disconnect";
            this.tlsBn_Disconnect.Click += new System.EventHandler(this.tlsBn_Disconnect_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tlsBn_StartScan
            // 
            resources.ApplyResources(this.tlsBn_StartScan, "tlsBn_StartScan");
            this.tlsBn_StartScan.Name = "tlsBn_StartScan";
            this.tlsBn_StartScan.Click += new System.EventHandler(this.tlsBn_StartScan_Click);
            // 
            // tlsBn_PauseScan
            // 
            resources.ApplyResources(this.tlsBn_PauseScan, "tlsBn_PauseScan");
            this.tlsBn_PauseScan.Name = "tlsBn_PauseScan";
            this.tlsBn_PauseScan.Click += new System.EventHandler(this.tlsBn_PauseScan_Click);
            // 
            // tlsBn_Save
            // 
            resources.ApplyResources(this.tlsBn_Save, "tlsBn_Save");
            this.tlsBn_Save.Name = "tlsBn_Save";
            // 
            // tlsBn_OptionSet
            // 
            this.tlsBn_OptionSet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tlsBn_OptionSet, "tlsBn_OptionSet");
            this.tlsBn_OptionSet.Name = "tlsBn_OptionSet";
            this.tlsBn_OptionSet.Click += new System.EventHandler(this.tlsBn_OptionSet_Click);
            // 
            // tlsBn_importReport
            // 
            this.tlsBn_importReport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tlsBn_importReport, "tlsBn_importReport");
            this.tlsBn_importReport.Image = global::BatteryView.Properties.Resources._20140623092800656_easyicon_net_32;
            this.tlsBn_importReport.Name = "tlsBn_importReport";
            // 
            // dockPanel1
            // 
            this.dockPanel1.ActiveAutoHideContent = null;
            this.dockPanel1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.dockPanel1, "dockPanel1");
            this.dockPanel1.DockBackColor = System.Drawing.SystemColors.ControlDark;
            this.dockPanel1.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel1.Name = "dockPanel1";
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dockPanel1.Theme = new BatteryView.Stubs.SkinTheme(dockPanelSkin1);
            // 
            // SystemTimer
            // 
            this.SystemTimer.Enabled = true;
            this.SystemTimer.Interval = 1000;
            this.SystemTimer.Tick += new System.EventHandler(this.CellScanTimer_Tick);
            // 
            // tlslblTime
            // 
            this.tlslblTime.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.tlslblTime.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
            this.tlslblTime.Name = "tlslblTime";
            resources.ApplyResources(this.tlslblTime, "tlslblTime");
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tls_FrameStatus,
            this.tlslbl_CurrentDev,
            this.toolStripStatusLabel1,
            this.tlslblTime});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // tls_FrameStatus
            // 
            this.tls_FrameStatus.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.tls_FrameStatus.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
            this.tls_FrameStatus.Name = "tls_FrameStatus";
            resources.ApplyResources(this.tls_FrameStatus, "tls_FrameStatus");
            // 
            // tlslbl_CurrentDev
            // 
            this.tlslbl_CurrentDev.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.tlslbl_CurrentDev.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
            this.tlslbl_CurrentDev.Name = "tlslbl_CurrentDev";
            resources.ApplyResources(this.tlslbl_CurrentDev, "tlslbl_CurrentDev");
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.toolStripStatusLabel1.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Spring = true;
            // 
            // tlsmi_wcmfc_Window
            // 
            this.tlsmi_wcmfc_Window.Name = "tlsmi_wcmfc_Window";
            resources.ApplyResources(this.tlsmi_wcmfc_Window, "tlsmi_wcmfc_Window");
            this.tlsmi_wcmfc_Window.Click += new System.EventHandler(this.tlsmi_wcmfc_Window_Click);
            // 
            // MainFrame
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dockPanel1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainFrame";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrame_FormClosing);
            this.Load += new System.EventHandler(this.MainFrame_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Connect;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_run;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_StartScan;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_PauseScan;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Wnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_DeviceListWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Options;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_ScanOption;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Disconnect;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Quit;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel1;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_About;
        private System.Windows.Forms.ToolStripButton tlsBn_Connect;
        private System.Windows.Forms.ToolStripButton tlsBn_Disconnect;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tlsBn_StartScan;
        private System.Windows.Forms.ToolStripButton tlsBn_PauseScan;
        private System.Windows.Forms.ToolStripButton tlsBn_Save;
        private System.Windows.Forms.ToolStripButton tlsBn_OptionSet;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_PwrsInfoWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_HistoryDataWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_ParameterSetWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_CtrlSetWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_ConsoleInterWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Toolbar;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_DebugoutWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_StringoutWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_ScanDataWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_VolCurWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_totalVolCurWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_EventReportWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_AdmLogin;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_SysStatusWnd;
        private System.Windows.Forms.Timer SystemTimer;
        private System.Windows.Forms.ToolStripStatusLabel tlslblTime;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tls_FrameStatus;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Update;
        private System.Windows.Forms.ToolStripButton tlsBn_importReport;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Rateset;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_language;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_CHS;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_EN;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_cellsWnd;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_CtrlPane;
        private System.Windows.Forms.ToolStripStatusLabel tlslbl_CurrentDev;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_wcmfc_Window;
    }
}
