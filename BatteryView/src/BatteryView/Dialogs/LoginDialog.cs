/*
 * The administrator login. MainFrame keeps one instance for the whole session (field initializer)
 * and reads Isuser0/Isuser1 after ShowDialog: user 0 unlocks the parameter and control windows,
 * user 1 also the console, device output and debug windows. Login, Quituser0 and Quituser1 are the
 * texts MainFrame puts on its login menu item (log in, or log out for the user who is logged in).
 * No user name or password is written in the code: the accounts are read on OK from the <Login>
 * element of Configs\ConnConfig.xml, one <Item User="..." Password="..." Level="0|1"/> per account.
 * A wrong name or password, or a missing account list, leaves both flags false with a message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BatteryView.Utilities;

namespace BatteryView
{
    public class LoginDialog : Form
    {
        #region 常量
        /// <summary>
        /// Element of ConnConfig.xml that holds the accounts, and the attributes of each Item.
        /// </summary>
        private const string LoginNode = "Login";
        private const string LoginItemNode = "Item";
        private const string UserAttr = "User";
        private const string PasswordAttr = "Password";
        private const string LevelAttr = "Level";
        #endregion

        #region 登录状态
        private bool _isuser0 = false; //一级用户（参数、控制量窗口）
        private bool _isuser1 = false; //二级用户（另有控制台、输出、调试窗口）
        #endregion

        #region 控件
        private Label lbl_User;
        private TextBox txt_User;
        private Label lbl_Password;
        private TextBox txt_Password;
        private Button btn_OK;
        private Button btn_Cancel;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginDialog()
        {
            InitializeComponent();
            UpdateUILanguage();
        }

        #region 公共属性
        /// <summary>
        /// True after a successful level-0 login; MainFrame clears it on logout.
        /// </summary>
        public bool Isuser0
        {
            get { return _isuser0; }
            set { _isuser0 = value; }
        }
        /// <summary>
        /// True after a successful level-1 login; MainFrame clears it on logout.
        /// </summary>
        public bool Isuser1
        {
            get { return _isuser1; }
            set { _isuser1 = value; }
        }
        /// <summary>
        /// 登录菜单文字（未登录时）
        /// </summary>
        public string Login
        {
            get { return MultiLanguages.GetItemName("login"); }
        }
        /// <summary>
        /// 一级用户的注销菜单文字
        /// </summary>
        public string Quituser0
        {
            get { return MultiLanguages.GetItemName("logout_user"); }
        }
        /// <summary>
        /// 二级用户的注销菜单文字
        /// </summary>
        public string Quituser1
        {
            get { return MultiLanguages.GetItemName("logout_admin"); }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 清空密码框（每次登录前调用）
        /// </summary>
        public void ClearPassword()
        {
            txt_Password.Text = string.Empty;
        }

        /// <summary>
        /// 根据当前语言设置界面文字
        /// </summary>
        public void UpdateUILanguage()
        {
            this.Text = MultiLanguages.GetItemName("login");
            lbl_User.Text = MultiLanguages.GetItemName("login_user");
            lbl_Password.Text = MultiLanguages.GetItemName("login_password");
            btn_OK.Text = MultiLanguages.GetItemName("ok");
            btn_Cancel.Text = MultiLanguages.GetItemName("cancel");
        }
        #endregion

        #region 账户校验
        /// <summary>
        /// Reads the accounts from ConnConfig.xml and returns the level of the matching one:
        /// 0 or 1, or -1 when none matches. User names are compared without case, passwords exactly.
        /// Throws when the file cannot be read or lists no account.
        /// </summary>
        private int CheckAccount(string user, string password)
        {
            string filename = MainFrame.Startpath + "ConnConfig.xml";
            XmlUtilities.XmlUtilities.LoadXmlFile(filename);
            List<Dictionary<string, string>> listDict = new List<Dictionary<string, string>>();
            XmlUtilities.XmlUtilities.GetNodesAttrInfos(LoginNode, LoginItemNode, ref listDict);
            if (listDict.Count == 0)
                throw new InvalidOperationException("No <" + LoginNode + "> accounts in " + filename);
            foreach (Dictionary<string, string> item in listDict)
            {
                string cfgUser, cfgPassword, cfgLevel;
                if (!XmlUtilities.XmlUtilities.CheckAttriVal(item, UserAttr, out cfgUser, false)
                    || !XmlUtilities.XmlUtilities.CheckAttriVal(item, PasswordAttr, out cfgPassword, false))
                    continue;
                if (!string.Equals(cfgUser, user, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(cfgPassword, password, StringComparison.Ordinal))
                    continue;
                // Level 1 is the higher user; an absent or unknown level counts as user 0.
                int level = 0;
                if (XmlUtilities.XmlUtilities.CheckAttriVal(item, LevelAttr, out cfgLevel, true))
                    int.TryParse(cfgLevel.Trim(), out level);
                return level == 1 ? 1 : 0;
            }
            return -1;
        }
        #endregion

        #region 事件处理
        private void LoginDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                return;
            UpdateUILanguage();
            if (txt_User.Text.Length == 0)
                txt_User.Focus();
            else
                txt_Password.Focus();
        }

        /// <summary>
        /// A matching account sets its flag and closes with OK. Otherwise both flags stay false, a
        /// message is shown and the dialog stays open for another try or Cancel.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            _isuser0 = false;
            _isuser1 = false;
            int level;
            try
            {
                level = CheckAccount(txt_User.Text.Trim(), txt_Password.Text);
            }
            catch (Exception ex)
            {
                AppLogUtilites.LogUtilities?.SaveLog("读取登录配置失败: " + ex.Message);
                MessageBox.Show(this, MultiLanguages.GetItemName("login_config_fail") + "\r\n" + MainFrame.Startpath + "ConnConfig.xml",
                    MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (level < 0)
            {
                MessageBox.Show(this, MultiLanguages.GetItemName("login_fail"),
                    MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ClearPassword();
                txt_Password.Focus();
                return;
            }
            if (level == 1)
                _isuser1 = true;
            else
                _isuser0 = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.lbl_User = new Label();
            this.txt_User = new TextBox();
            this.lbl_Password = new Label();
            this.txt_Password = new TextBox();
            this.btn_OK = new Button();
            this.btn_Cancel = new Button();
            this.SuspendLayout();
            // lbl_User
            this.lbl_User.Location = new Point(12, 16);
            this.lbl_User.Name = "lbl_User";
            this.lbl_User.Size = new Size(90, 23);
            this.lbl_User.TextAlign = ContentAlignment.MiddleLeft;
            // txt_User
            this.txt_User.Location = new Point(108, 17);
            this.txt_User.Name = "txt_User";
            this.txt_User.Size = new Size(180, 20);
            this.txt_User.TabIndex = 0;
            // lbl_Password
            this.lbl_Password.Location = new Point(12, 48);
            this.lbl_Password.Name = "lbl_Password";
            this.lbl_Password.Size = new Size(90, 23);
            this.lbl_Password.TextAlign = ContentAlignment.MiddleLeft;
            // txt_Password
            this.txt_Password.Location = new Point(108, 49);
            this.txt_Password.Name = "txt_Password";
            this.txt_Password.PasswordChar = '*';
            this.txt_Password.Size = new Size(180, 20);
            this.txt_Password.TabIndex = 1;
            // btn_OK
            this.btn_OK.Location = new Point(120, 86);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new Size(80, 26);
            this.btn_OK.TabIndex = 2;
            this.btn_OK.Click += new EventHandler(this.btn_OK_Click);
            // btn_Cancel
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(208, 86);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(80, 26);
            this.btn_Cancel.TabIndex = 3;
            // LoginDialog
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new Size(300, 124);
            this.Controls.Add(this.lbl_User);
            this.Controls.Add(this.txt_User);
            this.Controls.Add(this.lbl_Password);
            this.Controls.Add(this.txt_Password);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.VisibleChanged += new EventHandler(this.LoginDialog_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
