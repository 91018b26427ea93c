using BatteryView.Utilities;

namespace BatteryView.ChildWindow
{
    using Ralnovex.Battery;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;

    public class ConsoleInput_Window : DockContent
    {
        #region   " Fields "

        private string m_strInput = string.Empty;
       
        private BatManageSystem m_bms = null;
        private RalnovexMessage msg = null;
        private MsgBackgroundWorker m_bkgWorker;
        private MainFrame m_mf;   // 主窗体
        private TextBox textBox5;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tlsmi_Clear;
        private ToolStripMenuItem tlsmi_FontSet;
        private ToolStripMenuItem tlsmi_BackGrd;
        private ToolStripMenuItem tlsmi_SelectAll;
        private ToolStripMenuItem tlsmi_Copy;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region   " Constructor "

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConsoleInput_Window()
        {
            InitializeComponent();

            this.Text = MultiLanguages.GetItemName("console_window");
        }

        public ConsoleInput_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker, MainFrame mf)
            : this()
        {
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            m_mf = mf;
            this.ContextMenuStrip = null;
            this.textBox5.Cursor = Cursors.IBeam;
            msg = new RalnovexMessage(
                MsgFlag.Console,                                     // 对应的消息命名
                this.m_bms,                                          // 正在操作的Battery管理系统
                MultiLanguages.GetItemName("user_input"),                          // 输出信息
                new RalnovexMessage.MsgProcessComplete(ConsoleFinish),                           // 完成处理
                new delegateResponseOutput(GetConsoleOutput),                            // 输出响应
                null,                                     // 报告进度
                null);                                // 超时处理
        }
        #endregion

        private void ConsoleFinish(RalnovexMessage msg)
        {

        }

        private void GetConsoleOutput(RalnovexMessage msg, string text)
        {
            SetText(text);
        }

        private void SetText(string text)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this.textBox5.AppendText(text);
            }));
        }

        private void ConsoleDialog_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                this.m_mf.tlsmi_ConsoleInterWndChk = false;
            else
                this.m_mf.tlsmi_ConsoleInterWndChk = true;
        }

         /// <summary>
         /// 在输入缓冲区输入字符
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>
        private void textBox5_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\b') // 如果是退格键，退格不叠加
            {
                m_strInput += e.KeyChar.ToString();
            }
            else   // 退格控制
            {
                if (!string.IsNullOrEmpty(m_strInput))
                {
                    m_strInput = m_strInput.Remove(m_strInput.Length - 1, 1);
                }
            }

            if (e.KeyChar == '\r')   // 如果是回车键
            {
                if (!(ConnectState.ConsoleConnected == this.m_bms.ConnectState))
                {
                    MessageBox.Show(MultiLanguages.GetItemName("disconnect"), "information", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                    m_strInput = string.Empty;  //  清空缓存
                    return;
                }
                m_bms.strCommand = m_strInput.Trim(new char[]{' ', '\r', '\n'});

                if (!m_bkgWorker.SendMessage(msg, false))
                {
                    MessageBox.Show(MultiLanguages.GetItemName("busy"), "information", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                }
                m_strInput = string.Empty;  //  清空缓存  
                
            }
            else
            {
                if (e.KeyChar == '\b' && m_strInput.Length > 1)  // 退格处理
                {
                    m_strInput.Remove(m_strInput.Length - 1, 1);
                    return;
                }
            }      
        }

        #region contentMenuStrip clcik
        private void tlsmi_Clear_Click(object sender, EventArgs e)
        {
            this.textBox5.Clear();
        }

        private void tlsmi_BackGrd_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            if (DialogResult.OK == cd.ShowDialog())
                this.textBox5.BackColor = cd.Color;
        }

        private void tlsmi_FontSet_Click(object sender, EventArgs e)
        {
            FontDialog ft = new FontDialog();
            if (DialogResult.OK == ft.ShowDialog())
                this.textBox5.Font = ft.Font;
        }

        #endregion

        public void UpdateLanguage()
        {
            this.Text = MultiLanguages.GetItemName("console_window");
        }

        private void tlsmi_SelectAll_Click(object sender, EventArgs e)
        {
            this.textBox5.SelectAll();
        }

        private void tlsmi_Copy_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.textBox5.SelectedText))
                Clipboard.SetText(this.textBox5.SelectedText);
        }
        #region  Windows 窗体设计器生成的代码

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tlsmi_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_FontSet = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_BackGrd = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox5
            // 
            this.textBox5.BackColor = System.Drawing.Color.Aquamarine;
            this.textBox5.ContextMenuStrip = this.contextMenuStrip1;
            this.textBox5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox5.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.textBox5.Location = new System.Drawing.Point(0, 0);
            this.textBox5.Multiline = true;
            this.textBox5.Name = "textBox5";
            this.textBox5.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox5.Size = new System.Drawing.Size(594, 340);
            this.textBox5.TabIndex = 0;
            this.textBox5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox5_KeyPress);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_SelectAll,
            this.tlsmi_Copy,
            this.tlsmi_Clear,
            this.tlsmi_FontSet,
            this.tlsmi_BackGrd});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 136);
            // 
            // tlsmi_Clear
            // 
            this.tlsmi_Clear.Name = "tlsmi_Clear";
            this.tlsmi_Clear.Size = new System.Drawing.Size(152, 22);
            this.tlsmi_Clear.Text = "清除";
            this.tlsmi_Clear.Click += new System.EventHandler(this.tlsmi_Clear_Click);
            // 
            // tlsmi_FontSet
            // 
            this.tlsmi_FontSet.Name = "tlsmi_FontSet";
            this.tlsmi_FontSet.Size = new System.Drawing.Size(152, 22);
            this.tlsmi_FontSet.Text = "字体";
            this.tlsmi_FontSet.Click += new System.EventHandler(this.tlsmi_FontSet_Click);
            // 
            // tlsmi_BackGrd
            // 
            this.tlsmi_BackGrd.Name = "tlsmi_BackGrd";
            this.tlsmi_BackGrd.Size = new System.Drawing.Size(152, 22);
            this.tlsmi_BackGrd.Text = "背景";
            this.tlsmi_BackGrd.Click += new System.EventHandler(this.tlsmi_BackGrd_Click);
            // 
            // tlsmi_SelectAll
            // 
            this.tlsmi_SelectAll.Name = "tlsmi_SelectAll";
            this.tlsmi_SelectAll.Size = new System.Drawing.Size(152, 22);
            this.tlsmi_SelectAll.Text = "全选";
            this.tlsmi_SelectAll.Click += new System.EventHandler(this.tlsmi_SelectAll_Click);
            // 
            // tlsmi_Copy
            // 
            this.tlsmi_Copy.Name = "tlsmi_Copy";
            this.tlsmi_Copy.Size = new System.Drawing.Size(152, 22);
            this.tlsmi_Copy.Text = "复制";
            this.tlsmi_Copy.Click += new System.EventHandler(this.tlsmi_Copy_Click);
            // 
            // ConsoleInput_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 340);
            this.Controls.Add(this.textBox5);
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.HideOnClose = true;
            this.Name = "ConsoleInput_Window";
            this.Text = "控制台对话窗口";
            this.VisibleChanged += new System.EventHandler(this.ConsoleDialog_Window_VisibleChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
