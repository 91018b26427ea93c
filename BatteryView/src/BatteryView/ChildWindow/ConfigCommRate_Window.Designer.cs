namespace BatteryView.ChildWindow
{
    partial class ConfigCommRate_Window
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbl_Rate = new System.Windows.Forms.Label();
            this.cmb_Rate = new System.Windows.Forms.ComboBox();
            this.btn_Set = new System.Windows.Forms.Button();
            this.btn_Close = new System.Windows.Forms.Button();
            this.lbl_Status = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbl_Rate
            // 
            this.lbl_Rate.AutoSize = true;
            this.lbl_Rate.Location = new System.Drawing.Point(16, 22);
            this.lbl_Rate.Name = "lbl_Rate";
            this.lbl_Rate.Size = new System.Drawing.Size(100, 15);
            this.lbl_Rate.TabIndex = 0;
            // 
            // cmb_Rate
            // 
            this.cmb_Rate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Rate.Location = new System.Drawing.Point(150, 18);
            this.cmb_Rate.Name = "cmb_Rate";
            this.cmb_Rate.Size = new System.Drawing.Size(150, 23);
            this.cmb_Rate.TabIndex = 1;
            // 
            // btn_Set
            // 
            this.btn_Set.Location = new System.Drawing.Point(124, 100);
            this.btn_Set.Name = "btn_Set";
            this.btn_Set.Size = new System.Drawing.Size(85, 28);
            this.btn_Set.TabIndex = 2;
            this.btn_Set.UseVisualStyleBackColor = true;
            this.btn_Set.Click += new System.EventHandler(this.btn_Set_Click);
            // 
            // btn_Close
            // 
            this.btn_Close.Location = new System.Drawing.Point(215, 100);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(85, 28);
            this.btn_Close.TabIndex = 3;
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // lbl_Status
            // 
            this.lbl_Status.Location = new System.Drawing.Point(16, 54);
            this.lbl_Status.Name = "lbl_Status";
            this.lbl_Status.Size = new System.Drawing.Size(284, 40);
            this.lbl_Status.TabIndex = 4;
            // 
            // ConfigCommRate_Window
            // 
            this.AcceptButton = this.btn_Set;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(318, 142);
            this.Controls.Add(this.lbl_Status);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.btn_Set);
            this.Controls.Add(this.cmb_Rate);
            this.Controls.Add(this.lbl_Rate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigCommRate_Window";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigCommRate_Window_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_Rate;
        private System.Windows.Forms.ComboBox cmb_Rate;
        private System.Windows.Forms.Button btn_Set;
        private System.Windows.Forms.Button btn_Close;
        private System.Windows.Forms.Label lbl_Status;
    }
}
