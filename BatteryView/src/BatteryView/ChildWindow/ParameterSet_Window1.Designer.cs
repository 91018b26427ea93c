namespace BatteryView.ChildWindow
{
    partial class ParameterSet_Window1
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
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlsbn_refresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsbn_recover = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsbn_save = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tlslbl_Status = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.dataGridViewButtonColumn1 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsbn_refresh,
            this.toolStripSeparator1,
            this.tlsbn_recover,
            this.toolStripSeparator2,
            this.tlsbn_save});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(891, 40);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tlsbn_refresh
            // 
            this.tlsbn_refresh.Image = global::BatteryView.Properties.Resources.refresh;
            this.tlsbn_refresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsbn_refresh.Name = "tlsbn_refresh";
            this.tlsbn_refresh.Size = new System.Drawing.Size(53, 37);
            this.tlsbn_refresh.Text = "refresh";
            this.tlsbn_refresh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tlsbn_refresh.Click += new System.EventHandler(this.tlsbn_refresh_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 40);
            // 
            // tlsbn_recover
            // 
            this.tlsbn_recover.Image = global::BatteryView.Properties.Resources.recover1;
            this.tlsbn_recover.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsbn_recover.Name = "tlsbn_recover";
            this.tlsbn_recover.Size = new System.Drawing.Size(52, 37);
            this.tlsbn_recover.Text = "default";
            this.tlsbn_recover.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tlsbn_recover.ToolTipText = "default the paramter";
            this.tlsbn_recover.Click += new System.EventHandler(this.tlsbn_recover_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 40);
            // 
            // tlsbn_save
            // 
            this.tlsbn_save.Image = global::BatteryView.Properties.Resources.setting_active;
            this.tlsbn_save.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsbn_save.Name = "tlsbn_save";
            this.tlsbn_save.Size = new System.Drawing.Size(38, 37);
            this.tlsbn_save.Text = "save";
            this.tlsbn_save.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tlsbn_save.ToolTipText = "save the paramters to make the paramters active event after restart";
            this.tlsbn_save.Click += new System.EventHandler(this.tlsbn_save_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlslbl_Status,
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new System.Drawing.Point(0, 331);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(891, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tlslbl_Status
            // 
            this.tlslbl_Status.Name = "tlslbl_Status";
            this.tlslbl_Status.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(876, 17);
            this.toolStripStatusLabel2.Spring = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 40);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(891, 291);
            this.dataGridView1.TabIndex = 2;
            // 
            // dataGridViewButtonColumn1
            // 
            this.dataGridViewButtonColumn1.HeaderText = "Set";
            this.dataGridViewButtonColumn1.Name = "dataGridViewButtonColumn1";
            this.dataGridViewButtonColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewButtonColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ParameterSet_Window1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(891, 353);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "ParameterSet_Window1";
            this.Text = "ParameterSet_Window1";
            this.Load += new System.EventHandler(this.ParameterSet_Window1_Load);
            this.VisibleChanged += new System.EventHandler(this.ParameterSet_Window1_VisibleChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewButtonColumn dataGridViewButtonColumn1;
        private System.Windows.Forms.ToolStripStatusLabel tlslbl_Status;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripButton tlsbn_refresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tlsbn_recover;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tlsbn_save;
    }
}
