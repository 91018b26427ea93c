using System.Windows.Forms;

namespace Indicator
{
    partial class LEDIndicator
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

            this.pbox_LEDIndicator = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbox_LEDIndicator)).BeginInit();
            this.SuspendLayout();
            // 
            // pbox_LEDIndicator
            // 
            this.pbox_LEDIndicator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbox_LEDIndicator.Image = global::Indicator.Properties.Resources.noff;
            this.pbox_LEDIndicator.Location = new System.Drawing.Point(0, 0);
            this.pbox_LEDIndicator.Name = "pbox_LEDIndicator";
            this.pbox_LEDIndicator.Size = new System.Drawing.Size(258, 111);
            this.pbox_LEDIndicator.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbox_LEDIndicator.TabIndex = 4;
            this.pbox_LEDIndicator.TabStop = false;
            // 
            // LEDIndicator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbox_LEDIndicator);
            this.Name = "LEDIndicator";
            this.Size = new System.Drawing.Size(258, 111);
            ((System.ComponentModel.ISupportInitialize)(this.pbox_LEDIndicator)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pbox_LEDIndicator;
    }

}
