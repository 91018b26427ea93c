/*
 * The connect dialog. MainFrame keeps one instance for the whole session and opens it modally on
 * every Connect. The user picks or types the serial port (any device path is accepted, not only the
 * names the system lists), picks the baud rate, chooses a single module (series) or a cascaded
 * parallel system, and for parallel the number of modules. OK copies the controls into PortName,
 * BaudRate, IsParallel and nMaxUnits, which MainFrame then hands to the battery management system.
 * MainFrame may set the four properties before ShowDialog; the controls show them when the dialog
 * opens. The dialog has no UpdateUILanguage, so it takes its texts each time it is shown.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using BatteryView.Utilities;

namespace BatteryView.Dialogs.ConnectDialog
{
    public class ConnectDialog : Form
    {
        #region 常量
        /// <summary>
        /// Baud rates offered in the list. A rate set by MainFrame that is not here is added.
        /// </summary>
        private static readonly int[] CommonBaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        /// <summary>
        /// Rate shown until MainFrame sets another one.
        /// </summary>
        private const int DefaultBaudRate = 115200;
        /// <summary>
        /// BatManageSystem keeps login flags for 20 units, so a parallel system has at most 20.
        /// </summary>
        private const int MaxUnitCount = 20;
        private const int DefaultUnitCount = 8;
        #endregion

        #region 属性值
        private string _portName = string.Empty;      //串口名称
        private int _baudRate = DefaultBaudRate;      //波特率
        private bool _isParallel = false;             //是否并联
        private int _nMaxUnits = DefaultUnitCount;    //模组数量
        #endregion

        #region 控件
        private Label lbl_Port;
        private ComboBox cmb_Port;
        private Label lbl_BaudRate;
        private ComboBox cmb_BaudRate;
        private GroupBox grp_Mode;
        private RadioButton rdo_Series;
        private RadioButton rdo_Parallel;
        private Label lbl_Units;
        private NumericUpDown nud_Units;
        private Button btn_OK;
        private Button btn_Cancel;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConnectDialog()
        {
            InitializeComponent();
            UpdateUILanguage();
        }

        #region 公共属性
        /// <summary>
        /// Serial port name or device path, e.g. COM3 or ./ttyBMS.
        /// </summary>
        public string PortName
        {
            get { return _portName; }
            set { _portName = value ?? string.Empty; }
        }
        /// <summary>
        /// Baud rate of the serial port.
        /// </summary>
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value > 0 ? value : DefaultBaudRate; }
        }
        /// <summary>
        /// True for a cascaded (parallel) system, false for a single module.
        /// </summary>
        public bool IsParallel
        {
            get { return _isParallel; }
            set { _isParallel = value; }
        }
        /// <summary>
        /// Number of modules, 1 to 20.
        /// </summary>
        public int nMaxUnits
        {
            get { return _nMaxUnits; }
            set { _nMaxUnits = Math.Max(1, Math.Min(MaxUnitCount, value)); }
        }
        #endregion

        #region 界面语言
        /// <summary>
        /// 根据当前语言设置界面文字
        /// </summary>
        private void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("menu_connect");
            lbl_Port.Text = MultiLanguages.GetItemName("serial_port");
            lbl_BaudRate.Text = MultiLanguages.GetItemName("baud_rate");
            grp_Mode.Text = MultiLanguages.GetItemName("connect_mode");
            rdo_Series.Text = MultiLanguages.GetItemName("connect_series");
            rdo_Parallel.Text = MultiLanguages.GetItemName("connect_parallel");
            lbl_Units.Text = MultiLanguages.GetItemName("connect_module_count");
            btn_OK.Text = MultiLanguages.GetItemName("ok");
            btn_Cancel.Text = MultiLanguages.GetItemName("cancel");
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Each time the dialog opens: texts in the current language, the port list read again, and
        /// the controls set from the properties.
        /// </summary>
        private void ConnectDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                return;
            UpdateUILanguage();
            FillPortList();
            FillBaudRateList();
            rdo_Parallel.Checked = _isParallel;
            rdo_Series.Checked = !_isParallel;
            nud_Units.Value = _nMaxUnits;
            nud_Units.Enabled = _isParallel;
            cmb_Port.Focus();
        }

        /// <summary>
        /// 列出系统串口；已输入的端口名（例如设备路径）保留在编辑框中
        /// </summary>
        private void FillPortList()
        {
            cmb_Port.Items.Clear();
            string[] ports;
            try
            {
                ports = SerialPort.GetPortNames();
            }
            catch (Exception)
            {
                ports = new string[0];
            }
            Array.Sort(ports, System.StringComparer.OrdinalIgnoreCase);
            foreach (string p in ports)
            {
                if (!cmb_Port.Items.Contains(p))
                    cmb_Port.Items.Add(p);
            }
            if (!string.IsNullOrEmpty(_portName))
                cmb_Port.Text = _portName;
            else if (cmb_Port.Items.Count > 0)
                cmb_Port.SelectedIndex = 0;
            else
                cmb_Port.Text = string.Empty;
        }

        /// <summary>
        /// 波特率列表，选中当前波特率
        /// </summary>
        private void FillBaudRateList()
        {
            cmb_BaudRate.Items.Clear();
            foreach (int rate in CommonBaudRates)
                cmb_BaudRate.Items.Add(rate);
            if (!cmb_BaudRate.Items.Contains(_baudRate))
            {
                // A rate outside the list goes in its sorted place.
                int i = 0;
                while (i < cmb_BaudRate.Items.Count && (int)cmb_BaudRate.Items[i] < _baudRate)
                    i++;
                cmb_BaudRate.Items.Insert(i, _baudRate);
            }
            cmb_BaudRate.SelectedItem = _baudRate;
        }

        private void rdo_Parallel_CheckedChanged(object sender, EventArgs e)
        {
            // 只有并联时需要输入模组数量
            nud_Units.Enabled = rdo_Parallel.Checked;
        }

        /// <summary>
        /// Keeps the dialog open while no port is given; otherwise copies the controls into the
        /// properties and closes with OK.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            string port = cmb_Port.Text.Trim();
            if (string.IsNullOrEmpty(port))
            {
                MessageBox.Show(this, MultiLanguages.GetItemName("connect_no_port"),
                    MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cmb_Port.Focus();
                return;
            }
            _portName = port;
            if (cmb_BaudRate.SelectedItem != null)
                _baudRate = (int)cmb_BaudRate.SelectedItem;
            _isParallel = rdo_Parallel.Checked;
            // A number typed but not yet confirmed (OK pressed with Enter) is taken over too.
            decimal units;
            if (decimal.TryParse(nud_Units.Text, out units))
                nud_Units.Value = Math.Max(nud_Units.Minimum, Math.Min(nud_Units.Maximum, Math.Truncate(units)));
            _nMaxUnits = (int)nud_Units.Value;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lbl_Port = new Label();
            this.cmb_Port = new ComboBox();
            this.lbl_BaudRate = new Label();
            this.cmb_BaudRate = new ComboBox();
            this.grp_Mode = new GroupBox();
            this.rdo_Series = new RadioButton();
            this.rdo_Parallel = new RadioButton();
            this.lbl_Units = new Label();
            this.nud_Units = new NumericUpDown();
            this.btn_OK = new Button();
            this.btn_Cancel = new Button();
            this.grp_Mode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Units)).BeginInit();
            this.SuspendLayout();
            // lbl_Port
            this.lbl_Port.Location = new Point(12, 15);
            this.lbl_Port.Name = "lbl_Port";
            this.lbl_Port.Size = new Size(120, 23);
            this.lbl_Port.TextAlign = ContentAlignment.MiddleLeft;
            // cmb_Port: editable, so a device path that the system does not list can be typed
            this.cmb_Port.DropDownStyle = ComboBoxStyle.DropDown;
            this.cmb_Port.Location = new Point(138, 16);
            this.cmb_Port.Name = "cmb_Port";
            this.cmb_Port.Size = new Size(170, 21);
            this.cmb_Port.TabIndex = 0;
            // lbl_BaudRate
            this.lbl_BaudRate.Location = new Point(12, 46);
            this.lbl_BaudRate.Name = "lbl_BaudRate";
            this.lbl_BaudRate.Size = new Size(120, 23);
            this.lbl_BaudRate.TextAlign = ContentAlignment.MiddleLeft;
            // cmb_BaudRate
            this.cmb_BaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmb_BaudRate.Location = new Point(138, 47);
            this.cmb_BaudRate.Name = "cmb_BaudRate";
            this.cmb_BaudRate.Size = new Size(170, 21);
            this.cmb_BaudRate.TabIndex = 1;
            // grp_Mode
            this.grp_Mode.Controls.Add(this.rdo_Series);
            this.grp_Mode.Controls.Add(this.rdo_Parallel);
            this.grp_Mode.Controls.Add(this.lbl_Units);
            this.grp_Mode.Controls.Add(this.nud_Units);
            this.grp_Mode.Location = new Point(12, 80);
            this.grp_Mode.Name = "grp_Mode";
            this.grp_Mode.Size = new Size(296, 110);
            this.grp_Mode.TabIndex = 2;
            this.grp_Mode.TabStop = false;
            // rdo_Series
            this.rdo_Series.Checked = true;
            this.rdo_Series.Location = new Point(12, 20);
            this.rdo_Series.Name = "rdo_Series";
            this.rdo_Series.Size = new Size(276, 22);
            this.rdo_Series.TabIndex = 0;
            this.rdo_Series.TabStop = true;
            // rdo_Parallel
            this.rdo_Parallel.Location = new Point(12, 46);
            this.rdo_Parallel.Name = "rdo_Parallel";
            this.rdo_Parallel.Size = new Size(276, 22);
            this.rdo_Parallel.TabIndex = 1;
            this.rdo_Parallel.CheckedChanged += new EventHandler(this.rdo_Parallel_CheckedChanged);
            // lbl_Units
            this.lbl_Units.Location = new Point(30, 74);
            this.lbl_Units.Name = "lbl_Units";
            this.lbl_Units.Size = new Size(150, 23);
            this.lbl_Units.TextAlign = ContentAlignment.MiddleLeft;
            // nud_Units
            this.nud_Units.Enabled = false;
            this.nud_Units.Location = new Point(186, 76);
            this.nud_Units.Maximum = MaxUnitCount;
            this.nud_Units.Minimum = 1;
            this.nud_Units.Name = "nud_Units";
            this.nud_Units.Size = new Size(98, 20);
            this.nud_Units.TabIndex = 2;
            this.nud_Units.Value = DefaultUnitCount;
            // btn_OK
            this.btn_OK.Location = new Point(140, 202);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new Size(80, 26);
            this.btn_OK.TabIndex = 3;
            this.btn_OK.Click += new EventHandler(this.btn_OK_Click);
            // btn_Cancel
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(228, 202);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(80, 26);
            this.btn_Cancel.TabIndex = 4;
            // ConnectDialog
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new Size(320, 240);
            this.Controls.Add(this.lbl_Port);
            this.Controls.Add(this.cmb_Port);
            this.Controls.Add(this.lbl_BaudRate);
            this.Controls.Add(this.cmb_BaudRate);
            this.Controls.Add(this.grp_Mode);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.VisibleChanged += new EventHandler(this.ConnectDialog_VisibleChanged);
            this.grp_Mode.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nud_Units)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
