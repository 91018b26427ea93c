namespace BatteryView.Dialogs.CoulMosFailDialog
{
    partial class CoulMosFailDialog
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
            this.grp_Coul = new System.Windows.Forms.GroupBox();
            this.lbl_Coul = new System.Windows.Forms.Label();
            this.txt_Coul = new System.Windows.Forms.TextBox();
            this.btn_WriteCoul = new System.Windows.Forms.Button();
            this.grp_Mos = new System.Windows.Forms.GroupBox();
            this.btn_MosFail = new System.Windows.Forms.Button();
            this.lbl_Result = new System.Windows.Forms.Label();
            this.txt_Result = new System.Windows.Forms.TextBox();
            this.btn_Close = new System.Windows.Forms.Button();
            this.grp_Coul.SuspendLayout();
            this.grp_Mos.SuspendLayout();
            this.SuspendLayout();
            // 
            // grp_Coul
            // 
            this.grp_Coul.Controls.Add(this.lbl_Coul);
            this.grp_Coul.Controls.Add(this.txt_Coul);
            this.grp_Coul.Controls.Add(this.btn_WriteCoul);
            this.grp_Coul.Location = new System.Drawing.Point(12, 10);
            this.grp_Coul.Name = "grp_Coul";
            this.grp_Coul.Size = new System.Drawing.Size(420, 88);
            this.grp_Coul.TabIndex = 0;
            this.grp_Coul.TabStop = false;
            // 
            // lbl_Coul
            // 
            this.lbl_Coul.AutoSize = true;
            this.lbl_Coul.Location = new System.Drawing.Point(12, 24);
            this.lbl_Coul.Name = "lbl_Coul";
            this.lbl_Coul.Size = new System.Drawing.Size(200, 15);
            this.lbl_Coul.TabIndex = 0;
            // 
            // txt_Coul
            // 
            this.txt_Coul.Location = new System.Drawing.Point(12, 48);
            this.txt_Coul.MaxLength = 9;
            this.txt_Coul.Name = "txt_Coul";
            this.txt_Coul.Size = new System.Drawing.Size(200, 23);
            this.txt_Coul.TabIndex = 1;
            // 
            // btn_WriteCoul
            // 
            this.btn_WriteCoul.Location = new System.Drawing.Point(280, 45);
            this.btn_WriteCoul.Name = "btn_WriteCoul";
            this.btn_WriteCoul.Size = new System.Drawing.Size(126, 28);
            this.btn_WriteCoul.TabIndex = 2;
            this.btn_WriteCoul.UseVisualStyleBackColor = true;
            this.btn_WriteCoul.Click += new System.EventHandler(this.btn_WriteCoul_Click);
            // 
            // grp_Mos
            // 
            this.grp_Mos.Controls.Add(this.btn_MosFail);
            this.grp_Mos.Location = new System.Drawing.Point(12, 104);
            this.grp_Mos.Name = "grp_Mos";
            this.grp_Mos.Size = new System.Drawing.Size(420, 64);
            this.grp_Mos.TabIndex = 1;
            this.grp_Mos.TabStop = false;
            // 
            // btn_MosFail
            // 
            this.btn_MosFail.Location = new System.Drawing.Point(280, 22);
            this.btn_MosFail.Name = "btn_MosFail";
            this.btn_MosFail.Size = new System.Drawing.Size(126, 28);
            this.btn_MosFail.TabIndex = 0;
            this.btn_MosFail.UseVisualStyleBackColor = true;
            this.btn_MosFail.Click += new System.EventHandler(this.btn_MosFail_Click);
            // 
            // lbl_Result
            // 
            this.lbl_Result.AutoSize = true;
            this.lbl_Result.Location = new System.Drawing.Point(12, 178);
            this.lbl_Result.Name = "lbl_Result";
            this.lbl_Result.Size = new System.Drawing.Size(60, 15);
            this.lbl_Result.TabIndex = 2;
            // 
            // txt_Result
            // 
            this.txt_Result.Location = new System.Drawing.Point(12, 198);
            this.txt_Result.Multiline = true;
            this.txt_Result.Name = "txt_Result";
            this.txt_Result.ReadOnly = true;
            this.txt_Result.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txt_Result.Size = new System.Drawing.Size(420, 90);
            this.txt_Result.TabIndex = 3;
            // 
            // btn_Close
            // 
            this.btn_Close.Location = new System.Drawing.Point(342, 298);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(90, 28);
            this.btn_Close.TabIndex = 4;
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // CoulMosFailDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(444, 338);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.txt_Result);
            this.Controls.Add(this.lbl_Result);
            this.Controls.Add(this.grp_Mos);
            this.Controls.Add(this.grp_Coul);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CoulMosFailDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CoulMosFailDialog_FormClosing);
            this.grp_Coul.ResumeLayout(false);
            this.grp_Coul.PerformLayout();
            this.grp_Mos.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox grp_Coul;
        private System.Windows.Forms.Label lbl_Coul;
        private System.Windows.Forms.TextBox txt_Coul;
        private System.Windows.Forms.Button btn_WriteCoul;
        private System.Windows.Forms.GroupBox grp_Mos;
        private System.Windows.Forms.Button btn_MosFail;
        private System.Windows.Forms.Label lbl_Result;
        private System.Windows.Forms.TextBox txt_Result;
        private System.Windows.Forms.Button btn_Close;
    }
}
