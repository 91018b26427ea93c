namespace BatteryView.ChildWindow
{
    partial class ParameterSet_Window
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterSet_Window));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlsBn_Refresh = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_Default = new System.Windows.Forms.ToolStripButton();
            this.tlsBn_Save = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.tlsmi_DefaultRange = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Ralnovex = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tlslbl_ParaStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.Table_ParameterSet = new XPTable.Models.Table();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Table_ParameterSet)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsBn_Refresh,
            this.tlsBn_Default,
            this.tlsBn_Save,
            this.toolStripDropDownButton1});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tlsBn_Refresh
            // 
            this.tlsBn_Refresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsBn_Refresh.Image = global::BatteryView.Properties.Resources.refresh;
            resources.ApplyResources(this.tlsBn_Refresh, "tlsBn_Refresh");
            this.tlsBn_Refresh.Name = "tlsBn_Refresh";
            this.tlsBn_Refresh.Click += new System.EventHandler(this.tlsBn_Refresh_Click);
            // 
            // tlsBn_Default
            // 
            this.tlsBn_Default.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsBn_Default.Image = global::BatteryView.Properties.Resources.recover;
            resources.ApplyResources(this.tlsBn_Default, "tlsBn_Default");
            this.tlsBn_Default.Name = "tlsBn_Default";
            this.tlsBn_Default.Click += new System.EventHandler(this.tlsBn_Default_Click);
            // 
            // tlsBn_Save
            // 
            this.tlsBn_Save.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tlsBn_Save, "tlsBn_Save");
            this.tlsBn_Save.Name = "tlsBn_Save";
            this.tlsBn_Save.Click += new System.EventHandler(this.tlsBn_Save_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_DefaultRange,
            this.tlsmi_Ralnovex});
            this.toolStripDropDownButton1.Image = global::BatteryView.Properties.Resources.range_option;
            resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // tlsmi_DefaultRange
            // 
            this.tlsmi_DefaultRange.Name = "tlsmi_DefaultRange";
            resources.ApplyResources(this.tlsmi_DefaultRange, "tlsmi_DefaultRange");
            this.tlsmi_DefaultRange.Click += new System.EventHandler(this.tlsmi_DefaultRange_Click);
            // 
            // tlsmi_Ralnovex
            // 
            this.tlsmi_Ralnovex.Name = "tlsmi_Ralnovex";
            resources.ApplyResources(this.tlsmi_Ralnovex, "tlsmi_Ralnovex");
            this.tlsmi_Ralnovex.Click += new System.EventHandler(this.tlsmi_Ralnovex_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlslbl_ParaStatus});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // tlslbl_ParaStatus
            // 
            this.tlslbl_ParaStatus.Name = "tlslbl_ParaStatus";
            resources.ApplyResources(this.tlslbl_ParaStatus, "tlslbl_ParaStatus");
            // 
            // Table_ParameterSet
            // 
            resources.ApplyResources(this.Table_ParameterSet, "Table_ParameterSet");
            this.Table_ParameterSet.EditStartAction = XPTable.Editors.EditStartAction.CustomKey;
            this.Table_ParameterSet.HeaderFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Table_ParameterSet.Name = "Table_ParameterSet";
            this.Table_ParameterSet.NoItemsText = "连接后显示";
            this.Table_ParameterSet.VisibleChanged += new System.EventHandler(this.Table_ParameterSet_VisibleChanged);
            // 
            // ParameterSet_Window
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Table_ParameterSet);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.HideOnClose = true;
            this.Name = "ParameterSet_Window";
            this.Load += new System.EventHandler(this.ParameterSet_Window_Load);
            this.VisibleChanged += new System.EventHandler(this.ParameterSet_Window_VisibleChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Table_ParameterSet)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tlsBn_Refresh;
        private System.Windows.Forms.ToolStripButton tlsBn_Default;
        private System.Windows.Forms.ToolStripButton tlsBn_Save;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_DefaultRange;
        private System.Windows.Forms.ToolStripMenuItem tlsmi_Ralnovex;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tlslbl_ParaStatus;
        private XPTable.Models.Table Table_ParameterSet;
    }
}
