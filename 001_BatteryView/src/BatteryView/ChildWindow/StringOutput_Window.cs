/*
 * Device output pane ("statement/response"): a read-only text box that shows the raw text the battery
 * management system sends back (the serial receive buffer), command echoes and the texts that other
 * windows and the worker's message output write here. Texts are appended as they come, without adding
 * line breaks, because the serial port hands over the stream in arbitrary pieces. SetText is called from the worker thread and from
 * the serial port's receive thread, so texts are first collected in a locked buffer and the text box
 * is filled on the UI thread through BeginInvoke (never Invoke: a blocking call from the serial
 * DataReceived thread can deadlock SerialPort.Close running on the UI thread). Texts that arrive
 * before the window has a handle stay in the buffer until the handle is created.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BatteryView.Utilities;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.ChildWindow
{
    public class StringOutput_Window : DockContent
    {
        #region   " Fields "

        private MainFrame m_mf;   // 主窗体

        /// <summary>
        /// 上一段文本是否以\r结尾，用于把跨段的\r\n只换一行
        /// </summary>
        private bool m_bLastWasCR = false;

        /// <summary>
        /// 尚未显示到文本框中的设备输出（跨线程写入，用m_lock保护）
        /// </summary>
        private StringBuilder m_pendingText = new StringBuilder();
        private readonly object m_lock = new object();

        /// <summary>
        /// 已投递但尚未执行的刷新请求，避免每条信息都投递一次BeginInvoke
        /// </summary>
        private bool m_bFlushPosted = false;

        private TextBox txt_StringOut;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tlsmi_SelectAll;
        private ToolStripMenuItem tlsmi_Copy;
        private ToolStripMenuItem tlsmi_Clear;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region   " Constructor "

        public StringOutput_Window()
        {
            InitializeComponent();
            UpdateLanguage();
        }

        /// <summary>
        /// 构造函数：主窗体在其构造函数中创建本窗口，此时还没有任何窗口句柄
        /// </summary>
        public StringOutput_Window(MainFrame mf)
            : this()
        {
            m_mf = mf;
        }

        #endregion

        #region   " Text output "

        /// <summary>
        /// 原样追加一段设备输出，可在任意线程调用
        /// </summary>
        public void SetText(string text)
        {
            if (text == null || this.IsDisposed)
                return;

            bool bPost = false;
            lock (m_lock)
            {
                m_pendingText.Append(text);
                if (!m_bFlushPosted && this.IsHandleCreated)
                {
                    m_bFlushPosted = true;
                    bPost = true;
                }
            }

            if (bPost)
                PostFlush();
        }

        /// <summary>
        /// 把刷新请求投递到UI线程；窗口在此期间被关闭销毁时忽略
        /// </summary>
        private void PostFlush()
        {
            try
            {
                if (this.InvokeRequired)
                    this.BeginInvoke(new MethodInvoker(FlushPendingText));
                else
                    FlushPendingText();
            }
            catch (InvalidOperationException)
            {
                // 句柄已销毁（程序退出中），丢弃
                lock (m_lock)
                {
                    m_bFlushPosted = false;
                }
            }
        }

        /// <summary>
        /// 在UI线程中把缓冲的信息追加到文本框
        /// </summary>
        private void FlushPendingText()
        {
            string text;
            lock (m_lock)
            {
                text = m_pendingText.ToString();
                m_pendingText.Length = 0;
                m_bFlushPosted = false;
            }
            if (text.Length == 0 || this.IsDisposed || this.txt_StringOut.IsDisposed)
                return;

            // 文本框只认\r\n换行：单独的\r或\n都换成\r\n，被分在两段里的\r\n只算一次；\0会截断文本框内容，去掉
            StringBuilder sb = new StringBuilder(text.Length + 16);
            foreach (char c in text)
            {
                if (c == '\r')
                {
                    sb.Append("\r\n");
                    m_bLastWasCR = true;
                    continue;
                }
                if (c == '\n')
                {
                    if (!m_bLastWasCR)
                        sb.Append("\r\n");
                }
                else if (c != '\0')
                {
                    sb.Append(c);
                }
                m_bLastWasCR = false;
            }
            this.txt_StringOut.AppendText(sb.ToString());
        }

        /// <summary>
        /// 句柄创建（或停靠时重建）后显示在此之前收到的信息；
        /// 旧句柄上未执行的刷新请求可能已丢失，所以这里重新投递
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            bool bPost = false;
            lock (m_lock)
            {
                m_bFlushPosted = false;
                if (m_pendingText.Length > 0)
                {
                    m_bFlushPosted = true;
                    bPost = true;
                }
            }
            if (bPost)
                this.BeginInvoke(new MethodInvoker(FlushPendingText));
        }

        #endregion

        #region   " Window events "

        private void StringOutput_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (m_mf == null)
                return;
            if (!this.Visible)
                this.m_mf.tlsmi_ConsoleoutWndChk = false;
            else
                this.m_mf.tlsmi_ConsoleoutWndChk = true;
        }

        public void UpdateLanguage()
        {
            this.Text = MultiLanguages.GetItemName("string_window");
            this.tlsmi_SelectAll.Text = MultiLanguages.GetItemName("select_all");
            this.tlsmi_Copy.Text = MultiLanguages.GetItemName("copy");
            this.tlsmi_Clear.Text = MultiLanguages.GetItemName("clear");
        }

        #endregion

        #region contentMenuStrip click

        private void tlsmi_SelectAll_Click(object sender, EventArgs e)
        {
            this.txt_StringOut.SelectAll();
        }

        private void tlsmi_Copy_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txt_StringOut.SelectedText))
                Clipboard.SetText(this.txt_StringOut.SelectedText);
        }

        private void tlsmi_Clear_Click(object sender, EventArgs e)
        {
            this.txt_StringOut.Clear();
        }

        #endregion

        #region  Windows 窗体设计器生成的代码

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txt_StringOut = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tlsmi_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txt_StringOut
            // 
            this.txt_StringOut.BackColor = System.Drawing.SystemColors.Window;
            this.txt_StringOut.ContextMenuStrip = this.contextMenuStrip1;
            this.txt_StringOut.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_StringOut.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_StringOut.Location = new System.Drawing.Point(0, 0);
            this.txt_StringOut.MaxLength = 0;
            this.txt_StringOut.Multiline = true;
            this.txt_StringOut.Name = "txt_StringOut";
            this.txt_StringOut.ReadOnly = true;
            this.txt_StringOut.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txt_StringOut.Size = new System.Drawing.Size(594, 200);
            this.txt_StringOut.TabIndex = 0;
            this.txt_StringOut.WordWrap = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_SelectAll,
            this.tlsmi_Copy,
            this.tlsmi_Clear});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 70);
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
            // tlsmi_Clear
            // 
            this.tlsmi_Clear.Name = "tlsmi_Clear";
            this.tlsmi_Clear.Size = new System.Drawing.Size(152, 22);
            this.tlsmi_Clear.Text = "清除";
            this.tlsmi_Clear.Click += new System.EventHandler(this.tlsmi_Clear_Click);
            // 
            // StringOutput_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 200);
            this.Controls.Add(this.txt_StringOut);
            this.HideOnClose = true;
            this.Name = "StringOutput_Window";
            this.Text = "设备输出";
            this.VisibleChanged += new System.EventHandler(this.StringOutput_Window_VisibleChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
