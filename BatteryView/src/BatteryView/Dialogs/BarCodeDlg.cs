/*
 * Asks for the module's barcode (serial number). The worker opens it with ShowDialog on its own
 * thread when the device reports no barcode during Connect, and after an update that cleared the
 * EEPROM. On OK it sends "tbar " + SerailNumber, so the number must be one word: OK stays disabled
 * while the box is empty or holds white space. The dialog has no owner, so it stays on top and
 * opens in the middle of the screen; it uses no clipboard or other OLE features (worker thread).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BatteryView.Utilities;

namespace BatteryView.Dialogs.BarCodeDialog
{
    public class BarCodeDlg : Form
    {
        #region 控件
        private Label lbl_Input;
        private TextBox txt_SerialNumber;
        private Button btn_OK;
        private Button btn_Cancel;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public BarCodeDlg()
        {
            InitializeComponent();
            this.Text = MultiLanguages.GetItemName("barcode_title");
            lbl_Input.Text = MultiLanguages.GetItemName("barcode_input");
            btn_OK.Text = MultiLanguages.GetItemName("ok");
            btn_Cancel.Text = MultiLanguages.GetItemName("cancel");
        }

        /// <summary>
        /// 输入的条形码（序列号），已去掉首尾空白
        /// </summary>
        public string SerailNumber
        {
            get { return txt_SerialNumber.Text.Trim(); }
        }

        /// <summary>
        /// True when the text is one non-empty word.
        /// </summary>
        private bool IsValidSerialNumber(string sn)
        {
            if (string.IsNullOrEmpty(sn))
                return false;
            foreach (char c in sn)
            {
                if (char.IsWhiteSpace(c) || char.IsControl(c))
                    return false;
            }
            return true;
        }

        private void txt_SerialNumber_TextChanged(object sender, EventArgs e)
        {
            btn_OK.Enabled = IsValidSerialNumber(SerailNumber);
        }

        private void BarCodeDlg_Shown(object sender, EventArgs e)
        {
            // 无所有者窗口，显示后激活并把焦点放到输入框
            this.Activate();
            txt_SerialNumber.Focus();
        }

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lbl_Input = new Label();
            this.txt_SerialNumber = new TextBox();
            this.btn_OK = new Button();
            this.btn_Cancel = new Button();
            this.SuspendLayout();
            // lbl_Input
            this.lbl_Input.Location = new Point(12, 12);
            this.lbl_Input.Name = "lbl_Input";
            this.lbl_Input.Size = new Size(316, 22);
            this.lbl_Input.TextAlign = ContentAlignment.MiddleLeft;
            // txt_SerialNumber
            this.txt_SerialNumber.Location = new Point(12, 40);
            this.txt_SerialNumber.MaxLength = 64;
            this.txt_SerialNumber.Name = "txt_SerialNumber";
            this.txt_SerialNumber.Size = new Size(316, 20);
            this.txt_SerialNumber.TabIndex = 0;
            this.txt_SerialNumber.TextChanged += new EventHandler(this.txt_SerialNumber_TextChanged);
            // btn_OK
            this.btn_OK.DialogResult = DialogResult.OK;
            this.btn_OK.Enabled = false;
            this.btn_OK.Location = new Point(160, 74);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new Size(80, 26);
            this.btn_OK.TabIndex = 1;
            // btn_Cancel
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(248, 74);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(80, 26);
            this.btn_Cancel.TabIndex = 2;
            // BarCodeDlg
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new Size(340, 112);
            this.Controls.Add(this.lbl_Input);
            this.Controls.Add(this.txt_SerialNumber);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BarCodeDlg";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Shown += new EventHandler(this.BarCodeDlg_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
