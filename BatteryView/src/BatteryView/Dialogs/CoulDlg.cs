/*
 * Asks for the module's total coulomb (capacity) in A·h. The worker opens it with ShowDialog on its
 * own thread at the end of a firmware update when the count read before the update is unknown; on
 * OK it sends "totalcoul " + DevCoul, on Cancel it reports that writing the coulomb was cancelled.
 * DevCoul is a whole number of A·h, the unit the worker keeps the pre-update count in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BatteryView.Utilities;

namespace BatteryView.Dialogs.CoulDialog
{
    public class CoulDlg : Form
    {
        /// <summary>
        /// Largest A·h value whose mA·h count (the device's unit) still fits in an Int32.
        /// </summary>
        private const int MaxCoul = int.MaxValue / 1000;

        #region 控件
        private Label lbl_Input;
        private NumericUpDown nud_Coul;
        private Button btn_OK;
        private Button btn_Cancel;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CoulDlg()
        {
            InitializeComponent();
            this.Text = MultiLanguages.GetItemName("coul_title");
            lbl_Input.Text = MultiLanguages.GetItemName("coul_input");
            btn_OK.Text = MultiLanguages.GetItemName("ok");
            btn_Cancel.Text = MultiLanguages.GetItemName("cancel");
        }

        /// <summary>
        /// 输入的总电量 (A·h)
        /// </summary>
        public int DevCoul
        {
            get { return (int)nud_Coul.Value; }
        }

        /// <summary>
        /// On OK, takes over a number typed into the box but not yet confirmed (OK pressed with Enter).
        /// </summary>
        private void CoulDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
                return;
            decimal coul;
            if (decimal.TryParse(nud_Coul.Text, out coul))
                nud_Coul.Value = Math.Max(nud_Coul.Minimum, Math.Min(nud_Coul.Maximum, Math.Truncate(coul)));
        }

        private void CoulDlg_Shown(object sender, EventArgs e)
        {
            this.Activate();
            nud_Coul.Focus();
            nud_Coul.Select(0, nud_Coul.Text.Length);
        }

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lbl_Input = new Label();
            this.nud_Coul = new NumericUpDown();
            this.btn_OK = new Button();
            this.btn_Cancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Coul)).BeginInit();
            this.SuspendLayout();
            // lbl_Input
            this.lbl_Input.Location = new Point(12, 12);
            this.lbl_Input.Name = "lbl_Input";
            this.lbl_Input.Size = new Size(316, 22);
            this.lbl_Input.TextAlign = ContentAlignment.MiddleLeft;
            // nud_Coul
            this.nud_Coul.Location = new Point(12, 40);
            this.nud_Coul.Maximum = MaxCoul;
            this.nud_Coul.Minimum = 0;
            this.nud_Coul.Name = "nud_Coul";
            this.nud_Coul.Size = new Size(160, 20);
            this.nud_Coul.TabIndex = 0;
            this.nud_Coul.ThousandsSeparator = false;
            // btn_OK
            this.btn_OK.DialogResult = DialogResult.OK;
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
            // CoulDlg
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new Size(340, 112);
            this.Controls.Add(this.lbl_Input);
            this.Controls.Add(this.nud_Coul);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CoulDlg";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Shown += new EventHandler(this.CoulDlg_Shown);
            this.FormClosing += new FormClosingEventHandler(this.CoulDlg_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.nud_Coul)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
