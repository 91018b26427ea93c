/*
 * Drives a docked panel of read-only text boxes that act as indicator lamps for battery pack and
 * cell states. When the form loads, it fills three shared static maps: event text to indicator
 * box, event text to background colour, and event level number to colour. It then disables every
 * indicator, so all of them start switched off. An indicator is switched off by disabling it and
 * restoring the default control colour, either one box at a time or by event source group. The
 * panel keeps the main frame's menu check flag in step with its own visibility, so the frame given
 * to the constructor must be set before the panel is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Ralnovex.Battery;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// The three lookup maps are static, so every instance shares them, and the instance loaded
    /// last decides which text boxes DictEventTxb points at.
    /// </summary>
    public class SystemStatus_Window : DockContent
    {
        // 系统状态窗口
        public SystemStatus_Window()
        {
            // Both constructors run this, so each instance builds its own 27 indicator boxes and
            // wires its Load and VisibleChanged handlers before it can be shown.
            InitializeComponent();
        }

        /// <summary>
        /// m_mf must be non-null, because the visibility handler writes to it on every show and
        /// hide. Clearing DictEventTxb here drops boxes registered by an earlier instance before
        /// this instance's Load fills it again.
        /// </summary>
        public SystemStatus_Window(DeviceList_Window dw, MainFrame mf) : this()
        {
            m_dw = dw;
            // This is the frame whose menu check flag the VisibleChanged handler writes. Only this
            // constructor sets it.
            m_mf = mf;
            DictEventTxb.Clear();
        }
        
        /// <summary>
        /// Switches off every indicator of one event source; for example, EventSource.CellVoltage
        /// resets the four cell voltage boxes. Sensor also covers the input over-voltage and
        /// reverse-connection boxes, and a source with no case here resets nothing.
        /// </summary>
        private void ResetAllIndicator(EventSource eventsrc)
        {
            switch (eventsrc)
            {
                // ModuleBasic, ModuleCurrent and Sensor together reset all 11 boxes of groupBox1
                // (4 + 3 + 4). The two Module voltage and temperature cases cover groupBox2's
                // eight boxes, and the two Cell cases cover groupBox3's eight.
                case EventSource.ModuleBasic:
                    ResetIndicator(tbxChg);
                    ResetIndicator(tbxDischg);
                    ResetIndicator(tbxIdle);
                    ResetIndicator(tbxFault);
                    break;
                // Clearing tbxOCA and tbxOC here switches off the alarm and protection states for
                // both current directions at once, because each box serves a charge text and a
                // discharge text.
                case EventSource.ModuleCurrent:
                    ResetIndicator(tbxOC);
                    ResetIndicator(tbxOCA);
                    ResetIndicator(tbxSC);
                    break;
                case EventSource.ModuleVoltage:
                    ResetIndicator(tbxMdlOV);
                    ResetIndicator(tbxMdlHV);
                    ResetIndicator(tbxMdlLV);
                    ResetIndicator(tbxMdlUV);
                    break;
                case EventSource.ModuleTemperature:
                    ResetIndicator(tbxMdlOT);
                    ResetIndicator(tbxMdlHT);
                    ResetIndicator(tbxMdlLT);
                    ResetIndicator(tbxMdlUT);
                    break;
                // Only the two sensor boxes carry sensor captions. The input over-voltage and
                // reverse boxes sit in the same group and are grouped with them here, so one
                // Sensor reset clears all four.
                case EventSource.Sensor:
                    ResetIndicator(tbxInputOV);
                    ResetIndicator(tbxInputRev);
                    ResetIndicator(tbxVoltSnr);
                    ResetIndicator(tbxTemprSnr);
                    break;
                case EventSource.CellVoltage:
                    ResetIndicator(tbxCellOV);
                    ResetIndicator(tbxCellHV);
                    ResetIndicator(tbxCellLV);
                    ResetIndicator(tbxCellUV);
                    break;
                case EventSource.CellTemperature:
                    ResetIndicator(tbxCellOT);
                    ResetIndicator(tbxCellHT);
                    ResetIndicator(tbxCellLT);
                    ResetIndicator(tbxCellUT);
                    break;
            }

        }

        /// <summary>
        /// Several texts map to null because they have no box, so a lookup result must be checked
        /// for null before use. Both over-current alarm texts share tbxOCA, and both over-current
        /// protection texts share tbxOC.
        /// </summary>
        private static Dictionary<string, TextBox> DictEventTxb = new Dictionary<string, TextBox>();
        /// <summary>
        /// Keyed by event level as the comment in Load states: 0 gives green, 1 yellow and 2 pink.
        /// </summary>
        private static Dictionary<int, Color> DictEventColor = new Dictionary<int, Color>();
        /// <summary>
        /// Keyed by the same texts as DictEventTxb, giving the background a box takes for that
        /// text. Alarm texts get yellow, protection and fault texts pink, running states green, and
        /// most texts without a box the default control colour.
        /// </summary>
        private static Dictionary<string, Color> DictStatusColor = new Dictionary<string, Color>();
        
        /// <summary>
        /// A disabled box is how the panel shows an indicator as off. Lighting it means enabling it
        /// and giving it a colour, such as the one DictStatusColor holds for its text.
        /// </summary>
        private void ResetIndicator(TextBox tbx)
        {
            // 清除当前控件的状态显示
            tbx.Enabled = false;
            // An indicator looks lit only when it is enabled and coloured, so turning it off needs
            // both steps. This default colour is also the one DictStatusColor gives to most texts
            // without a box.
            tbx.BackColor = SystemColors.Control; // 恢复默认的灰色
        }

        /// <summary>
        /// Runs when the form is first loaded, after the constructor's InitializeComponent call has
        /// created the boxes, so the map entries here refer to real controls rather than null
        /// fields.
        /// </summary>
        private void SystemStatus_Window_Load(object sender, EventArgs e)
        {
            // 新建文本框显示的字符与控件对应的词典
            DictEventTxb.Clear();
            // Dictionary.Add throws ArgumentException on a repeated key, so each text may be
            // listed only once, even though one box may serve several texts.
            DictEventTxb.Add("电池组上线", null);
            // Null entries let a lookup with TryGetValue succeed for these texts while signalling
            // that no box should change.
            DictEventTxb.Add("电池组下线", null);
            DictEventTxb.Add("电池组正常", null);
            DictEventTxb.Add("电芯正常", null);

            // Keys are event texts, not box captions. tbxIdle shows "搁置" but is found by "电池组搁置",
            // so a lookup must use the event text.
            DictEventTxb.Add("电池组搁置", tbxIdle); // BmModuleBasicState
            DictEventTxb.Add("电池组充电", tbxChg); // BmModuleBasicState
            DictEventTxb.Add("电池组放电", tbxDischg); // BmModuleBasicState
            DictEventTxb.Add("电池组系统错误", tbxFault); // BmModuleBasicState
            DictEventTxb.Add("电压传感器", tbxVoltSnr); // BmSensorFault
            DictEventTxb.Add("温度传感器", tbxTemprSnr); // BmSensorFault
            DictEventTxb.Add("输入过压", tbxInputOV); // BmInputVoltProt
            DictEventTxb.Add("反接", tbxInputRev); // BmInputVoltProt
            // This text has no box here, yet DictStatusColor gives it LightGreen. A caller can
            // read its colour but has nothing to paint.
            DictEventTxb.Add("系统正常", null);
            DictEventTxb.Add("循环", null);
            DictEventTxb.Add("未知错误", null);
            
            // The charge and discharge directions light the same alarm box, so an alarm in either
            // direction looks alike on the panel.
            DictEventTxb.Add("电池组充电过流告警", tbxOCA); // BmModuleCurrProt
            DictEventTxb.Add("电池组放电过流告警", tbxOCA); // BmModuleCurrProt

            // tbxOC sits on the same row as tbxOCA, on the right (x 151 against 16). Alarm and
            // protection for over-current therefore appear side by side.
            DictEventTxb.Add("电池组充电过流保护", tbxOC); // BmModuleCurrProt
            DictEventTxb.Add("电池组放电过流保护", tbxOC); // BmModuleCurrProt

            // Short circuit has a box of its own, and ModuleCurrent resets it together with the
            // two over-current boxes.
            DictEventTxb.Add("电池组短路保护", tbxSC); // BmModuleCurrProt

            // int BmModuleVoltProt
            DictEventTxb.Add("电池组过压保护", tbxMdlOV);
            DictEventTxb.Add("电池组低压告警", tbxMdlLV);
            DictEventTxb.Add("电池组高压告警", tbxMdlHV);
            DictEventTxb.Add("电池组欠压保护", tbxMdlUV);
            // This text has no box but still has a pink entry in DictStatusColor, which keeps both
            // maps keyed by the same 38 texts.
            DictEventTxb.Add("电池组关机电压", null);

            // int BmModuleTemprProt
            DictEventTxb.Add("电池组过温保护", tbxMdlOT);
            DictEventTxb.Add("电池组高温告警", tbxMdlHT);
            DictEventTxb.Add("电池组低温告警", tbxMdlLT);
            DictEventTxb.Add("电池组欠温保护", tbxMdlUT);
            
            // int BmModuleCellProt
            DictEventTxb.Add("电芯过压保护", tbxCellOV);
            DictEventTxb.Add("电芯高压告警", tbxCellHV);
            DictEventTxb.Add("电芯低压告警", tbxCellLV);
            DictEventTxb.Add("电芯欠压保护", tbxCellUV);
            // As with the pack shutdown text, this one has a pink colour but no box.
            DictEventTxb.Add("电芯关机电压", null);

            // int BmModuleCellTempr
            DictEventTxb.Add("电芯过温保护", tbxCellOT);
            DictEventTxb.Add("电芯高温告警", tbxCellHT);
            DictEventTxb.Add("电芯低温告警", tbxCellLT);
            DictEventTxb.Add("电芯欠温保护", tbxCellUT);

            // 根据事件类型设置控件背景颜色
            // Event type: 0-Good, 1-Args 2-Error
            DictEventColor.Clear();
            // Only levels 0, 1 and 2 have entries. Reading any other level with the indexer throws
            // KeyNotFoundException, so TryGetValue or ContainsKey is needed when the level is not
            // certain to be in range.
            DictEventColor.Add(0, Color.LightGreen);
            DictEventColor.Add(1, Color.Yellow);
            // These are the same three colours DictStatusColor uses. For example, level 1 gives
            // Yellow, the colour every alarm text maps to, so colouring by level or by text gives
            // the same result.
            DictEventColor.Add(2, Color.LightPink);
            
            // 预先设置文本框的背景颜色，添加颜色的时候务必添加上
            // 根据电池组状态设置对应控件的背景颜色，文本框背景颜色预先设置好，触发事件的时候执行比较方便
            // 电池组
            DictStatusColor.Clear();
            // The four connection and normal texts get the same colour ResetIndicator restores, so
            // even if painted they would look switched off. All four also have null boxes.
            DictStatusColor.Add("电池组上线", SystemColors.Control);
            DictStatusColor.Add("电池组下线", SystemColors.Control);
            DictStatusColor.Add("电池组正常", SystemColors.Control);
            DictStatusColor.Add("电芯正常", SystemColors.Control);
            // The three running states are green, so charging, discharging and idle look alike
            // except for their caption. tbxFault, by contrast, is pink.
            DictStatusColor.Add("电池组搁置", Color.LightGreen);
            DictStatusColor.Add("电池组充电", Color.LightGreen);
            DictStatusColor.Add("电池组放电", Color.LightGreen);
            DictStatusColor.Add("电池组系统错误", Color.LightPink);
            DictStatusColor.Add("电压传感器", Color.LightPink);
            DictStatusColor.Add("温度传感器", Color.LightPink);
            DictStatusColor.Add("输入过压", Color.LightPink);
            DictStatusColor.Add("反接", Color.LightPink);
            DictStatusColor.Add("系统正常", Color.LightGreen);
            // These two texts also have null boxes, and their default colour leaves nothing
            // visibly lit.
            DictStatusColor.Add("循环", SystemColors.Control);
            DictStatusColor.Add("未知错误", SystemColors.Control);

            // 根据事件处理参数与对应控件文本框显示文字设置对应控件的背景颜色
            DictStatusColor.Add("电池组充电过流告警", Color.Yellow);
            DictStatusColor.Add("电池组放电过流告警", Color.Yellow);
            // The protection pair is listed discharge first here and charge first in DictEventTxb.
            // Both lead to pink on tbxOC either way.
            DictStatusColor.Add("电池组放电过流保护", Color.LightPink);
            DictStatusColor.Add("电池组充电过流保护", Color.LightPink);
            DictStatusColor.Add("电池组短路保护", Color.LightPink);

            DictStatusColor.Add("电池组过压保护", Color.LightPink);
            DictStatusColor.Add("电池组低压告警", Color.Yellow);
            DictStatusColor.Add("电池组高压告警", Color.Yellow);
            DictStatusColor.Add("电池组欠压保护", Color.LightPink);
            // The pack and cell shutdown texts are the only pink entries whose box is null.
            DictStatusColor.Add("电池组关机电压", Color.LightPink);

            DictStatusColor.Add("电池组过温保护", Color.LightPink);       
            DictStatusColor.Add("电池组高温告警", Color.Yellow);
            DictStatusColor.Add("电池组低温告警", Color.Yellow);                    
            DictStatusColor.Add("电池组欠温保护", Color.LightPink);

            DictStatusColor.Add("电芯过压保护", Color.LightPink);
            DictStatusColor.Add("电芯高压告警", Color.Yellow);
            DictStatusColor.Add("电芯低压告警", Color.Yellow);
            DictStatusColor.Add("电芯欠压保护", Color.LightPink);
            DictStatusColor.Add("电芯关机电压", Color.LightPink);

            DictStatusColor.Add("电芯过温保护", Color.LightPink);
            DictStatusColor.Add("电芯高温告警", Color.Yellow);
            DictStatusColor.Add("电芯低温告警", Color.Yellow);
            DictStatusColor.Add("电芯欠温保护", Color.LightPink);

            // 禁用所有子控件，窗口初始化的时候恢复所有控件为禁用状态
            foreach (Control ctrl in groupBox1.Controls)
            {
                // Only Enabled is cleared here, not BackColor. This matches ResetIndicator for
                // fresh boxes because InitializeComponent sets no BackColor, so they already show
                // the default colour. The type check would leave any non-TextBox child enabled.
                if (ctrl is TextBox)
                    ctrl.Enabled = false;
            }

            // This loop disables groupBox2's eight pack voltage and temperature boxes.
            foreach (Control ctrl in groupBox2.Controls)
            {
                if (ctrl is TextBox)
                    ctrl.Enabled = false;
            }

            // This loop disables groupBox3's eight cell boxes. Together with the two loops before
            // it, this covers all 27 indicators (11 + 8 + 8).
            foreach (Control ctrl in groupBox3.Controls)
            {
                if (ctrl is TextBox)
                    ctrl.Enabled = false;
            }
        }

        /// <summary>
        /// This is set only by the two-argument constructor, so the parameterless one leaves it
        /// null.
        /// </summary>
        private DeviceList_Window m_dw;
        /// <summary>
        /// This is also set only by the two-argument constructor.
        /// </summary>
        private MainFrame m_mf;

        /// <summary>
        /// HideOnClose is set in InitializeComponent, so closing the panel hides it and raises this
        /// event instead of disposing it. The handler copies Visible into the main frame's check
        /// flag in both directions.
        /// </summary>
        private void SystemStatus_Window_VisibleChanged(object sender, EventArgs e)
        {
            // 当状态窗口关闭的时候，将该窗口与主菜单的对应关系恢复为初始化状态
            if (!Visible)
                m_mf.tlsmi_SystemStatusWndChk = false;
            else
                m_mf.tlsmi_SystemStatusWndChk = true;
        }
        
        #region 控件定义
        /// <summary>
        /// InitializeComponent assigns these fields, and they are null until it runs. Their Text
        /// values are display captions and are not used as keys in DictEventTxb.
        /// </summary>
        private TextBox tbxChg;
        /// <summary>
        /// This holds 11 boxes in two columns (x 16 and 151) on six rows. The first five rows hold
        /// pairs, and short circuit sits alone on the last row.
        /// </summary>
        private GroupBox groupBox1;
        private TextBox tbxSC;
        private TextBox tbxOCA;
        private TextBox tbxOC;
        private TextBox tbxInputOV;
        private TextBox tbxInputRev;
        private TextBox tbxVoltSnr;
        private TextBox tbxTemprSnr;
        private TextBox tbxIdle;
        private TextBox tbxFault;
        private TextBox tbxDischg;
        /// <summary>
        /// This holds the pack voltage pairs on the top two rows and the pack temperature pairs on
        /// the bottom two. This matches the ModuleVoltage and ModuleTemperature reset cases.
        /// </summary>
        private GroupBox groupBox2;
        private TextBox tbxMdlUT;
        private TextBox tbxMdlLT;
        private TextBox tbxMdlOT;
        private TextBox tbxMdlHT;
        private TextBox tbxMdlUV;
        private TextBox tbxMdlLV;
        private TextBox tbxMdlOV;
        private TextBox tbxMdlHV;
        /// <summary>
        /// This mirrors groupBox2's layout for single cells, with the same row positions and tab
        /// order.
        /// </summary>
        private GroupBox groupBox3;
        private TextBox tbxCellUT;
        private TextBox tbxCellLT;
        private TextBox tbxCellOT;
        private TextBox tbxCellHT;
        private TextBox tbxCellUV;
        private TextBox tbxCellLV;
        private TextBox tbxCellOV;
        private TextBox tbxCellHV;
        #endregion

        /// <summary>
        /// Stays null because InitializeComponent adds no components to it, so Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose call, not during
            // finalization, following the standard dispose pattern.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call also disposes the child controls, including every indicator box and
            // group box.
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tbxChg = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbxSC = new System.Windows.Forms.TextBox();
            this.tbxOCA = new System.Windows.Forms.TextBox();
            this.tbxOC = new System.Windows.Forms.TextBox();
            this.tbxInputOV = new System.Windows.Forms.TextBox();
            this.tbxInputRev = new System.Windows.Forms.TextBox();
            this.tbxVoltSnr = new System.Windows.Forms.TextBox();
            this.tbxTemprSnr = new System.Windows.Forms.TextBox();
            this.tbxIdle = new System.Windows.Forms.TextBox();
            this.tbxFault = new System.Windows.Forms.TextBox();
            this.tbxDischg = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbxMdlUT = new System.Windows.Forms.TextBox();
            this.tbxMdlLT = new System.Windows.Forms.TextBox();
            this.tbxMdlOT = new System.Windows.Forms.TextBox();
            this.tbxMdlHT = new System.Windows.Forms.TextBox();
            this.tbxMdlUV = new System.Windows.Forms.TextBox();
            this.tbxMdlLV = new System.Windows.Forms.TextBox();
            this.tbxMdlOV = new System.Windows.Forms.TextBox();
            this.tbxMdlHV = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tbxCellUT = new System.Windows.Forms.TextBox();
            this.tbxCellLT = new System.Windows.Forms.TextBox();
            this.tbxCellOT = new System.Windows.Forms.TextBox();
            this.tbxCellHT = new System.Windows.Forms.TextBox();
            this.tbxCellUV = new System.Windows.Forms.TextBox();
            this.tbxCellLV = new System.Windows.Forms.TextBox();
            this.tbxCellOV = new System.Windows.Forms.TextBox();
            this.tbxCellHV = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbxChg
            // 
            this.tbxChg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxChg.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxChg.Location = new System.Drawing.Point(16, 20);
            this.tbxChg.Name = "tbxChg";
            this.tbxChg.ReadOnly = true;
            this.tbxChg.Size = new System.Drawing.Size(100, 21);
            this.tbxChg.TabIndex = 0;
            this.tbxChg.Text = "充电";
            this.tbxChg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbxSC);
            this.groupBox1.Controls.Add(this.tbxOCA);
            this.groupBox1.Controls.Add(this.tbxOC);
            this.groupBox1.Controls.Add(this.tbxInputOV);
            this.groupBox1.Controls.Add(this.tbxInputRev);
            this.groupBox1.Controls.Add(this.tbxVoltSnr);
            this.groupBox1.Controls.Add(this.tbxTemprSnr);
            this.groupBox1.Controls.Add(this.tbxIdle);
            this.groupBox1.Controls.Add(this.tbxFault);
            this.groupBox1.Controls.Add(this.tbxChg);
            this.groupBox1.Controls.Add(this.tbxDischg);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 236);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "系统状态";
            // 
            // tbxSC
            // 
            this.tbxSC.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxSC.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxSC.Location = new System.Drawing.Point(16, 202);
            this.tbxSC.Name = "tbxSC";
            this.tbxSC.ReadOnly = true;
            this.tbxSC.Size = new System.Drawing.Size(100, 21);
            this.tbxSC.TabIndex = 10;
            this.tbxSC.Text = "短路保护";
            this.tbxSC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxOCA
            // 
            this.tbxOCA.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxOCA.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxOCA.Location = new System.Drawing.Point(16, 167);
            this.tbxOCA.Name = "tbxOCA";
            this.tbxOCA.ReadOnly = true;
            this.tbxOCA.Size = new System.Drawing.Size(100, 21);
            this.tbxOCA.TabIndex = 8;
            this.tbxOCA.Text = "过流告警";
            this.tbxOCA.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxOC
            // 
            this.tbxOC.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxOC.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxOC.Location = new System.Drawing.Point(151, 167);
            this.tbxOC.Name = "tbxOC";
            this.tbxOC.ReadOnly = true;
            this.tbxOC.Size = new System.Drawing.Size(100, 21);
            this.tbxOC.TabIndex = 9;
            this.tbxOC.Text = "过流保护";
            this.tbxOC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxInputOV
            // 
            this.tbxInputOV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxInputOV.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxInputOV.Location = new System.Drawing.Point(16, 130);
            this.tbxInputOV.Name = "tbxInputOV";
            this.tbxInputOV.ReadOnly = true;
            this.tbxInputOV.Size = new System.Drawing.Size(100, 21);
            this.tbxInputOV.TabIndex = 6;
            this.tbxInputOV.Text = "输入过压";
            this.tbxInputOV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxInputRev
            // 
            this.tbxInputRev.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxInputRev.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxInputRev.Location = new System.Drawing.Point(151, 130);
            this.tbxInputRev.Name = "tbxInputRev";
            this.tbxInputRev.ReadOnly = true;
            this.tbxInputRev.Size = new System.Drawing.Size(100, 21);
            this.tbxInputRev.TabIndex = 7;
            this.tbxInputRev.Text = "反接";
            this.tbxInputRev.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxVoltSnr
            // 
            this.tbxVoltSnr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxVoltSnr.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxVoltSnr.Location = new System.Drawing.Point(16, 93);
            this.tbxVoltSnr.Name = "tbxVoltSnr";
            this.tbxVoltSnr.ReadOnly = true;
            this.tbxVoltSnr.Size = new System.Drawing.Size(100, 21);
            this.tbxVoltSnr.TabIndex = 4;
            this.tbxVoltSnr.Text = "电压传感器";
            this.tbxVoltSnr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxTemprSnr
            // 
            this.tbxTemprSnr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxTemprSnr.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxTemprSnr.Location = new System.Drawing.Point(151, 93);
            this.tbxTemprSnr.Name = "tbxTemprSnr";
            this.tbxTemprSnr.ReadOnly = true;
            this.tbxTemprSnr.Size = new System.Drawing.Size(100, 21);
            this.tbxTemprSnr.TabIndex = 5;
            this.tbxTemprSnr.Text = "温度传感器";
            this.tbxTemprSnr.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxIdle
            // 
            this.tbxIdle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxIdle.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxIdle.Location = new System.Drawing.Point(16, 56);
            this.tbxIdle.Name = "tbxIdle";
            this.tbxIdle.ReadOnly = true;
            this.tbxIdle.Size = new System.Drawing.Size(100, 21);
            this.tbxIdle.TabIndex = 2;
            this.tbxIdle.Text = "搁置";
            this.tbxIdle.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxFault
            // 
            this.tbxFault.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxFault.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxFault.Location = new System.Drawing.Point(151, 56);
            this.tbxFault.Name = "tbxFault";
            this.tbxFault.ReadOnly = true;
            this.tbxFault.Size = new System.Drawing.Size(100, 21);
            this.tbxFault.TabIndex = 3;
            this.tbxFault.Text = "故障";
            this.tbxFault.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxDischg
            // 
            this.tbxDischg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxDischg.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbxDischg.Location = new System.Drawing.Point(151, 20);
            this.tbxDischg.Name = "tbxDischg";
            this.tbxDischg.ReadOnly = true;
            this.tbxDischg.Size = new System.Drawing.Size(100, 21);
            this.tbxDischg.TabIndex = 1;
            this.tbxDischg.Text = "放电";
            this.tbxDischg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbxMdlUT);
            this.groupBox2.Controls.Add(this.tbxMdlLT);
            this.groupBox2.Controls.Add(this.tbxMdlOT);
            this.groupBox2.Controls.Add(this.tbxMdlHT);
            this.groupBox2.Controls.Add(this.tbxMdlUV);
            this.groupBox2.Controls.Add(this.tbxMdlLV);
            this.groupBox2.Controls.Add(this.tbxMdlOV);
            this.groupBox2.Controls.Add(this.tbxMdlHV);
            this.groupBox2.Location = new System.Drawing.Point(12, 254);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(264, 165);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "电池组状态";
            // 
            // tbxMdlUT
            // 
            this.tbxMdlUT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlUT.Location = new System.Drawing.Point(16, 130);
            this.tbxMdlUT.Name = "tbxMdlUT";
            this.tbxMdlUT.ReadOnly = true;
            this.tbxMdlUT.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlUT.TabIndex = 6;
            this.tbxMdlUT.Text = "电池组欠温保护";
            this.tbxMdlUT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlLT
            // 
            this.tbxMdlLT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlLT.Location = new System.Drawing.Point(151, 130);
            this.tbxMdlLT.Name = "tbxMdlLT";
            this.tbxMdlLT.ReadOnly = true;
            this.tbxMdlLT.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlLT.TabIndex = 7;
            this.tbxMdlLT.Text = "电池组低温报警";
            this.tbxMdlLT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlOT
            // 
            this.tbxMdlOT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlOT.Location = new System.Drawing.Point(16, 93);
            this.tbxMdlOT.Name = "tbxMdlOT";
            this.tbxMdlOT.ReadOnly = true;
            this.tbxMdlOT.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlOT.TabIndex = 4;
            this.tbxMdlOT.Text = "电池组过温保护";
            this.tbxMdlOT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlHT
            // 
            this.tbxMdlHT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlHT.Location = new System.Drawing.Point(151, 93);
            this.tbxMdlHT.Name = "tbxMdlHT";
            this.tbxMdlHT.ReadOnly = true;
            this.tbxMdlHT.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlHT.TabIndex = 5;
            this.tbxMdlHT.Text = "电池组高温告警";
            this.tbxMdlHT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlUV
            // 
            this.tbxMdlUV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlUV.Location = new System.Drawing.Point(16, 56);
            this.tbxMdlUV.Name = "tbxMdlUV";
            this.tbxMdlUV.ReadOnly = true;
            this.tbxMdlUV.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlUV.TabIndex = 2;
            this.tbxMdlUV.Text = "电池组欠压保护";
            this.tbxMdlUV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlLV
            // 
            this.tbxMdlLV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlLV.Location = new System.Drawing.Point(151, 56);
            this.tbxMdlLV.Name = "tbxMdlLV";
            this.tbxMdlLV.ReadOnly = true;
            this.tbxMdlLV.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlLV.TabIndex = 3;
            this.tbxMdlLV.Text = "电池组低压告警";
            this.tbxMdlLV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlOV
            // 
            this.tbxMdlOV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlOV.Location = new System.Drawing.Point(16, 20);
            this.tbxMdlOV.Name = "tbxMdlOV";
            this.tbxMdlOV.ReadOnly = true;
            this.tbxMdlOV.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlOV.TabIndex = 0;
            this.tbxMdlOV.Text = "电池组过压保护";
            this.tbxMdlOV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxMdlHV
            // 
            this.tbxMdlHV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxMdlHV.Location = new System.Drawing.Point(151, 20);
            this.tbxMdlHV.Name = "tbxMdlHV";
            this.tbxMdlHV.ReadOnly = true;
            this.tbxMdlHV.Size = new System.Drawing.Size(100, 21);
            this.tbxMdlHV.TabIndex = 1;
            this.tbxMdlHV.Text = "电池组高压告警";
            this.tbxMdlHV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tbxCellUT);
            this.groupBox3.Controls.Add(this.tbxCellLT);
            this.groupBox3.Controls.Add(this.tbxCellOT);
            this.groupBox3.Controls.Add(this.tbxCellHT);
            this.groupBox3.Controls.Add(this.tbxCellUV);
            this.groupBox3.Controls.Add(this.tbxCellLV);
            this.groupBox3.Controls.Add(this.tbxCellOV);
            this.groupBox3.Controls.Add(this.tbxCellHV);
            this.groupBox3.Location = new System.Drawing.Point(12, 425);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(264, 161);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "单芯状态";
            // 
            // tbxCellUT
            // 
            this.tbxCellUT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellUT.Location = new System.Drawing.Point(16, 130);
            this.tbxCellUT.Name = "tbxCellUT";
            this.tbxCellUT.ReadOnly = true;
            this.tbxCellUT.Size = new System.Drawing.Size(100, 21);
            this.tbxCellUT.TabIndex = 6;
            this.tbxCellUT.Text = "单芯欠温保护";
            this.tbxCellUT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellLT
            // 
            this.tbxCellLT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellLT.Location = new System.Drawing.Point(151, 130);
            this.tbxCellLT.Name = "tbxCellLT";
            this.tbxCellLT.ReadOnly = true;
            this.tbxCellLT.Size = new System.Drawing.Size(100, 21);
            this.tbxCellLT.TabIndex = 7;
            this.tbxCellLT.Text = "单芯低温告警";
            this.tbxCellLT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellOT
            // 
            this.tbxCellOT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellOT.Location = new System.Drawing.Point(16, 93);
            this.tbxCellOT.Name = "tbxCellOT";
            this.tbxCellOT.ReadOnly = true;
            this.tbxCellOT.Size = new System.Drawing.Size(100, 21);
            this.tbxCellOT.TabIndex = 4;
            this.tbxCellOT.Text = "单芯过温保护";
            this.tbxCellOT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellHT
            // 
            this.tbxCellHT.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellHT.Location = new System.Drawing.Point(151, 93);
            this.tbxCellHT.Name = "tbxCellHT";
            this.tbxCellHT.ReadOnly = true;
            this.tbxCellHT.Size = new System.Drawing.Size(100, 21);
            this.tbxCellHT.TabIndex = 5;
            this.tbxCellHT.Text = "单芯高温告警";
            this.tbxCellHT.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellUV
            // 
            this.tbxCellUV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellUV.Location = new System.Drawing.Point(16, 56);
            this.tbxCellUV.Name = "tbxCellUV";
            this.tbxCellUV.ReadOnly = true;
            this.tbxCellUV.Size = new System.Drawing.Size(100, 21);
            this.tbxCellUV.TabIndex = 2;
            this.tbxCellUV.Text = "单芯欠压保护";
            this.tbxCellUV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellLV
            // 
            this.tbxCellLV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellLV.Location = new System.Drawing.Point(151, 56);
            this.tbxCellLV.Name = "tbxCellLV";
            this.tbxCellLV.ReadOnly = true;
            this.tbxCellLV.Size = new System.Drawing.Size(100, 21);
            this.tbxCellLV.TabIndex = 3;
            this.tbxCellLV.Text = "单芯低压告警";
            this.tbxCellLV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellOV
            // 
            this.tbxCellOV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellOV.Location = new System.Drawing.Point(16, 20);
            this.tbxCellOV.Name = "tbxCellOV";
            this.tbxCellOV.ReadOnly = true;
            this.tbxCellOV.Size = new System.Drawing.Size(100, 21);
            this.tbxCellOV.TabIndex = 0;
            this.tbxCellOV.Text = "单芯过压保护";
            this.tbxCellOV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbxCellHV
            // 
            this.tbxCellHV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbxCellHV.Location = new System.Drawing.Point(151, 20);
            this.tbxCellHV.Name = "tbxCellHV";
            this.tbxCellHV.ReadOnly = true;
            this.tbxCellHV.Size = new System.Drawing.Size(100, 21);
            this.tbxCellHV.TabIndex = 1;
            this.tbxCellHV.Text = "单芯高压告警";
            this.tbxCellHV.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // SystemStatus_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(300, 612);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.HideOnClose = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemStatus_Window";
            this.Text = "系统状态窗口";
            this.Load += new System.EventHandler(this.SystemStatus_Window_Load);
            this.VisibleChanged += new System.EventHandler(this.SystemStatus_Window_VisibleChanged);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
