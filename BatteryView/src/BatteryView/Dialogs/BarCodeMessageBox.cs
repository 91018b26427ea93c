/*
 * Tells the user that the device did not accept the barcode. The worker calls UpdateUILanguage and
 * then ShowDialog on its own thread during Connect; Retry (DialogResult.Retry) makes it ask for the
 * barcode again, anything else ends the barcode entry. No owner: on top, centred on the screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BatteryView.Utilities;

namespace BatteryView.Dialogs.BarCodeDialog
{
    public class BarCodeMessageBox : Form
    {
        #region 控件
        private PictureBox pic_Icon;
        private Label lbl_Message;
        private Button btn_Retry;
        private Button btn_Cancel;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public BarCodeMessageBox()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because it writes into the labels and
            // buttons that InitializeComponent creates.
            UpdateUILanguage();
        }

        /// <summary>
        /// 根据当前语言设置界面文字
        /// </summary>
        public void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("barcode_title");
            lbl_Message.Text = MultiLanguages.GetItemName("barcode_write_fail");
            btn_Retry.Text = MultiLanguages.GetItemName("retry");
            btn_Cancel.Text = MultiLanguages.GetItemName("cancel");
        }

        private void BarCodeMessageBox_Shown(object sender, EventArgs e)
        {
            this.Activate();
            // Focus goes to Retry, which is also the AcceptButton, so both Enter and Space retry,
            // while Escape still reaches Cancel through CancelButton.
            btn_Retry.Focus();
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// Each button carries a DialogResult, so a click closes the modal dialog with Retry or
        /// Cancel without any click handler. Closing it from the title bar also returns Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.pic_Icon = new PictureBox();
            this.lbl_Message = new Label();
            this.btn_Retry = new Button();
            this.btn_Cancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Icon)).BeginInit();
            this.SuspendLayout();
            // pic_Icon
            this.pic_Icon.Image = SystemIcons.Warning.ToBitmap();
            this.pic_Icon.Location = new Point(14, 16);
            this.pic_Icon.Name = "pic_Icon";
            this.pic_Icon.Size = new Size(32, 32);
            this.pic_Icon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pic_Icon.TabStop = false;
            // lbl_Message
            this.lbl_Message.Location = new Point(56, 12);
            this.lbl_Message.Name = "lbl_Message";
            this.lbl_Message.Size = new Size(272, 44);
            this.lbl_Message.TextAlign = ContentAlignment.MiddleLeft;
            // btn_Retry
            this.btn_Retry.DialogResult = DialogResult.Retry;
            this.btn_Retry.Location = new Point(160, 68);
            this.btn_Retry.Name = "btn_Retry";
            this.btn_Retry.Size = new Size(80, 26);
            this.btn_Retry.TabIndex = 0;
            // btn_Cancel
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(248, 68);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(80, 26);
            this.btn_Cancel.TabIndex = 1;
            // BarCodeMessageBox
            this.AcceptButton = this.btn_Retry;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new Size(340, 106);
            this.Controls.Add(this.pic_Icon);
            this.Controls.Add(this.lbl_Message);
            this.Controls.Add(this.btn_Retry);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BarCodeMessageBox";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Shown += new EventHandler(this.BarCodeMessageBox_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pic_Icon)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
