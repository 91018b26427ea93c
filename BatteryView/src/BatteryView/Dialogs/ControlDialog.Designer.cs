namespace BatteryView.Dialogs.CtrlPane
{
    partial class ControlDialog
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
            this.lv_TestItems = new System.Windows.Forms.ListView();
            this.col_Index = new System.Windows.Forms.ColumnHeader();
            this.col_Name = new System.Windows.Forms.ColumnHeader();
            this.col_Description = new System.Windows.Forms.ColumnHeader();
            this.col_Result = new System.Windows.Forms.ColumnHeader();
            this.lbl_SubResult = new System.Windows.Forms.Label();
            this.lst_SubResult = new System.Windows.Forms.ListBox();
            this.lbl_Status = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btn_Start = new System.Windows.Forms.Button();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_TestItems
            // 
            this.lv_TestItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_TestItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col_Index,
            this.col_Name,
            this.col_Description,
            this.col_Result});
            this.lv_TestItems.FullRowSelect = true;
            this.lv_TestItems.GridLines = true;
            this.lv_TestItems.HideSelection = false;
            this.lv_TestItems.Location = new System.Drawing.Point(12, 12);
            this.lv_TestItems.MultiSelect = false;
            this.lv_TestItems.Name = "lv_TestItems";
            this.lv_TestItems.Size = new System.Drawing.Size(580, 220);
            this.lv_TestItems.TabIndex = 0;
            this.lv_TestItems.UseCompatibleStateImageBehavior = false;
            this.lv_TestItems.View = System.Windows.Forms.View.Details;
            // 
            // col_Index
            // 
            this.col_Index.Width = 50;
            // 
            // col_Name
            // 
            this.col_Name.Width = 180;
            // 
            // col_Description
            // 
            this.col_Description.Width = 260;
            // 
            // col_Result
            // 
            this.col_Result.Width = 80;
            // 
            // lbl_SubResult
            // 
            this.lbl_SubResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbl_SubResult.AutoSize = true;
            this.lbl_SubResult.Location = new System.Drawing.Point(12, 240);
            this.lbl_SubResult.Name = "lbl_SubResult";
            this.lbl_SubResult.Size = new System.Drawing.Size(60, 15);
            this.lbl_SubResult.TabIndex = 1;
            // 
            // lst_SubResult
            // 
            this.lst_SubResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lst_SubResult.HorizontalScrollbar = true;
            this.lst_SubResult.IntegralHeight = false;
            this.lst_SubResult.Location = new System.Drawing.Point(12, 260);
            this.lst_SubResult.Name = "lst_SubResult";
            this.lst_SubResult.Size = new System.Drawing.Size(580, 110);
            this.lst_SubResult.TabIndex = 2;
            // 
            // lbl_Status
            // 
            this.lbl_Status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lbl_Status.Location = new System.Drawing.Point(12, 380);
            this.lbl_Status.Name = "lbl_Status";
            this.lbl_Status.Size = new System.Drawing.Size(580, 18);
            this.lbl_Status.TabIndex = 3;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar1.Location = new System.Drawing.Point(12, 408);
            this.progressBar1.MarqueeAnimationSpeed = 50;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(200, 20);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 4;
            this.progressBar1.Visible = false;
            // 
            // btn_Start
            // 
            this.btn_Start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Start.Location = new System.Drawing.Point(406, 404);
            this.btn_Start.Name = "btn_Start";
            this.btn_Start.Size = new System.Drawing.Size(90, 28);
            this.btn_Start.TabIndex = 5;
            this.btn_Start.UseVisualStyleBackColor = true;
            this.btn_Start.Click += new System.EventHandler(this.btn_Start_Click);
            // 
            // btn_Close
            // 
            this.btn_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Close.Location = new System.Drawing.Point(502, 404);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(90, 28);
            this.btn_Close.TabIndex = 6;
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // ControlDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 444);
            this.Controls.Add(this.btn_Close);
            this.Controls.Add(this.btn_Start);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lbl_Status);
            this.Controls.Add(this.lst_SubResult);
            this.Controls.Add(this.lbl_SubResult);
            this.Controls.Add(this.lv_TestItems);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 360);
            this.Name = "ControlDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ControlDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListView lv_TestItems;
        private System.Windows.Forms.ColumnHeader col_Index;
        private System.Windows.Forms.ColumnHeader col_Name;
        private System.Windows.Forms.ColumnHeader col_Description;
        private System.Windows.Forms.ColumnHeader col_Result;
        private System.Windows.Forms.Label lbl_SubResult;
        private System.Windows.Forms.ListBox lst_SubResult;
        private System.Windows.Forms.Label lbl_Status;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btn_Start;
        private System.Windows.Forms.Button btn_Close;
    }
}
