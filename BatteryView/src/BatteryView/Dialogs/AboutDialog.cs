/*
 * The About box. MainFrame builds a new one on each click of the About menu and shows it modeless.
 * The program name and version come from the main frame's title ("<name> <version>"), which is
 * where MainFrame keeps the version; without an open main frame the assembly's product name and
 * version are shown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BatteryView.Utilities;

namespace BatteryView
{
    public class AboutDialog : Form
    {
        #region 控件
        private PictureBox pic_Icon;
        private Label lbl_Product;
        private Label lbl_Version;
        private Label lbl_Description;
        private Button btn_OK;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public AboutDialog()
        {
            InitializeComponent();

            string name, version;
            GetProductNameAndVersion(out name, out version);
            this.Text = MultiLanguages.GetItemName("menu_about") + " " + name;
            lbl_Product.Text = name;
            lbl_Version.Text = MultiLanguages.GetItemName("about_version") + " " + version;
            lbl_Description.Text = MultiLanguages.GetItemName("about_description");
            btn_OK.Text = MultiLanguages.GetItemName("ok");
        }

        /// <summary>
        /// Splits the main frame's title at its last space: the part after it is the version when
        /// it reads as one (e.g. "BatteryView 3.0.29"). Falls back to the assembly's values.
        /// </summary>
        private static void GetProductNameAndVersion(out string name, out string version)
        {
            name = Application.ProductName;
            version = Application.ProductVersion;
            MainFrame mf = Application.OpenForms.OfType<MainFrame>().FirstOrDefault();
            if (mf == null || string.IsNullOrEmpty(mf.Text))
                return;
            string title = mf.Text.Trim();
            int pos = title.LastIndexOf(' ');
            Version v;
            if (pos > 0 && Version.TryParse(title.Substring(pos + 1), out v))
            {
                name = title.Substring(0, pos).Trim();
                version = title.Substring(pos + 1);
            }
            else
            {
                name = title;
            }
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.pic_Icon = new PictureBox();
            this.lbl_Product = new Label();
            this.lbl_Version = new Label();
            this.lbl_Description = new Label();
            this.btn_OK = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Icon)).BeginInit();
            this.SuspendLayout();
            // pic_Icon
            this.pic_Icon.Image = SystemIcons.Information.ToBitmap();
            this.pic_Icon.Location = new Point(16, 18);
            this.pic_Icon.Name = "pic_Icon";
            this.pic_Icon.Size = new Size(32, 32);
            this.pic_Icon.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pic_Icon.TabStop = false;
            // lbl_Product
            this.lbl_Product.Font = new Font(SystemFonts.DefaultFont.FontFamily, 12F, FontStyle.Bold);
            this.lbl_Product.Location = new Point(62, 16);
            this.lbl_Product.Name = "lbl_Product";
            this.lbl_Product.Size = new Size(260, 24);
            // lbl_Version
            this.lbl_Version.Location = new Point(62, 44);
            this.lbl_Version.Name = "lbl_Version";
            this.lbl_Version.Size = new Size(260, 20);
            // lbl_Description
            this.lbl_Description.Location = new Point(62, 68);
            this.lbl_Description.Name = "lbl_Description";
            this.lbl_Description.Size = new Size(260, 40);
            // btn_OK
            this.btn_OK.Location = new Point(242, 118);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new Size(80, 26);
            this.btn_OK.TabIndex = 0;
            this.btn_OK.Click += new EventHandler(this.btn_OK_Click);
            // AboutDialog
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_OK;
            this.ClientSize = new Size(336, 156);
            this.Controls.Add(this.pic_Icon);
            this.Controls.Add(this.lbl_Product);
            this.Controls.Add(this.lbl_Version);
            this.Controls.Add(this.lbl_Description);
            this.Controls.Add(this.btn_OK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.pic_Icon)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
