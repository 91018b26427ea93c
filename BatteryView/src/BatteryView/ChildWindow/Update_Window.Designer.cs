namespace BatteryView.ChildWindow
{
    partial class Update_Window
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
            this.lbl_BinFile = new System.Windows.Forms.Label();
            this.txt_BinPath = new System.Windows.Forms.TextBox();
            this.btn_Browse = new System.Windows.Forms.Button();
            this.chk_ClearEEprom = new System.Windows.Forms.CheckBox();
            this.lbl_Progress = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lbl_Percent = new System.Windows.Forms.Label();
            this.lbl_Step = new System.Windows.Forms.Label();
            this.lst_Log = new System.Windows.Forms.ListBox();
            this.btn_Update = new System.Windows.Forms.Button();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_BinFile
            // 
            this.lbl_BinFile.AutoSize = true;
            this.lbl_BinFile.Location = new System.Drawing.Point(12, 15);
            this.lbl_BinFile.Name = "lbl_BinFile";
            this.lbl_BinFile.Size = new System.Drawing.Size(120, 15);
            this.lbl_BinFile.TabIndex = 0;
            // 
            // txt_BinPath
            // 
            this.txt_BinPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txt_BinPath.Location = new System.Drawing.Point(12, 36);
            this.txt_BinPath.Name = "txt_BinPath";
            this.txt_BinPath.ReadOnly = true;
            this.txt_BinPath.Size = new System.Drawing.Size(400, 23);
            this.txt_BinPath.TabIndex = 1;
            // 
            // btn_Browse
            // 
            this.btn_Browse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Browse.Location = new System.Drawing.Point(420, 34);
            this.btn_Browse.Name = "btn_Browse";
            this.btn_Browse.Size = new System.Drawing.Size(90, 27);
            this.btn_Browse.TabIndex = 2;
            this.btn_Browse.UseVisualStyleBackColor = true;
            this.btn_Browse.Click += new System.EventHandler(this.btn_Browse_Click);
            // 
            // chk_ClearEEprom
            // 
            this.chk_ClearEEprom.AutoSize = true;
            this.chk_ClearEEprom.Location = new System.Drawing.Point(12, 68);
            this.chk_ClearEEprom.Name = "chk_ClearEEprom";
            this.chk_ClearEEprom.Size = new System.Drawing.Size(120, 19);
            this.chk_ClearEEprom.TabIndex = 3;
            this.chk_ClearEEprom.UseVisualStyleBackColor = true;
            // 
            // lbl_Progress
            // 
            this.lbl_Progress.AutoSize = true;
            this.lbl_Progress.Location = new System.Drawing.Point(12, 100);
            this.lbl_Progress.Name = "lbl_Progress";
            this.lbl_Progress.Size = new System.Drawing.Size(60, 15);
            this.lbl_Progress.TabIndex = 4;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(90, 96);
            this.progressBar1.Maximum = 100;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(370, 23);
            this.progressBar1.TabIndex = 5;
            // 
            // lbl_Percent
            // 
            this.lbl_Percent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_Percent.Location = new System.Drawing.Point(466, 100);
            this.lbl_Percent.Name = "lbl_Percent";
            this.lbl_Percent.Size = new System.Drawing.Size(44, 15);
            this.lbl_Percent.TabIndex = 6;
            this.lbl_Percent.Text = "0%";
            // 
            // lbl_Step
            // 
            this.lbl_Step.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_Step.Location = new System.Drawing.Point(12, 128);
            this.lbl_Step.Name = "lbl_Step";
            this.lbl_Step.Size = new System.Drawing.Size(498, 18);
            this.lbl_Step.TabIndex = 7;
            // 
            // lst_Log
            // 
            this.lst_Log.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lst_Log.HorizontalScrollbar = true;
            this.lst_Log.IntegralHeight = false;
            this.lst_Log.Location = new System.Drawing.Point(12, 150);
            this.lst_Log.Name = "lst_Log";
            this.lst_Log.Size = new System.Drawing.Size(498, 170);
            this.lst_Log.TabIndex = 8;
            // 
            // btn_Update
            // 
            this.btn_Update.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Update.Location = new System.Drawing.Point(324, 330);
            this.btn_Update.Name = "btn_Update";
            this.btn_Update.Size = new System.Drawing.Size(90, 28);
            this.btn_Update.TabIndex = 9;
            this.btn_Update.UseVisualStyleBackColor = true;
            this.btn_Update.Click += new System.EventHandler(this.btn_Update_Click);
            // 
            // btn_Close
            // 
            this.btn_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Close.Location = new System.Drawing.Point(420, 330);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(90, 28);
            this.btn_Close.TabIndex = 10;
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // Update_Window
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(522, 370);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.btn_Update);
            this.Controls.Add(this.lst_Log);
            this.Controls.Add(this.lbl_Step);
            this.Controls.Add(this.lbl_Percent);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lbl_Progress);
            this.Controls.Add(this.chk_ClearEEprom);
            this.Controls.Add(this.btn_Browse);
            this.Controls.Add(this.txt_BinPath);
            this.Controls.Add(this.lbl_BinFile);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "Update_Window";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Update_Window_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_BinFile;
        private System.Windows.Forms.TextBox txt_BinPath;
        private System.Windows.Forms.Button btn_Browse;
        private System.Windows.Forms.CheckBox chk_ClearEEprom;
        private System.Windows.Forms.Label lbl_Progress;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lbl_Percent;
        private System.Windows.Forms.Label lbl_Step;
        private System.Windows.Forms.ListBox lst_Log;
        private System.Windows.Forms.Button btn_Update;
        private System.Windows.Forms.Button btn_Close;
    }
}
