/*
 * Text output pane shared by the debug output (DebugOut_Window) and the device output (StringOutput_Window):
 * a read-only text box with Select all / Copy / Clear. SetText is called from the worker thread and from
 * the serial port's receive thread, so texts are first collected in a locked buffer and the text box
 * is filled on the UI thread through BeginInvoke (never Invoke: a blocking call from the serial
 * DataReceived thread can deadlock SerialPort.Close running on the UI thread). Texts that arrive
 * before the window has a handle stay in the buffer until the handle is created.
 * While a dialog that the worker opens on its own thread (barcode, coulomb) is open, the texts wait in
 * the buffer: on Mono's X11 driver a text box that scrolls then can wait forever for an X event that
 * the dialog's message loop has taken, and the program stops answering.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BatteryView.Utilities;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// Subclasses give the caption key and SetMenuCheck, and may override ToTextBoxLines and
    /// AppendPending; the buffer, the lock and the posting of flushes live here.
    /// </summary>
    public abstract class TextOutput_Window : DockContent
    {
        #region   " Fields "

        protected MainFrame m_mf;   // 主窗体

        /// <summary>
        /// 窗口标题在语言表中的键
        /// </summary>
        private string m_captionKey;

        /// <summary>
        /// 尚未显示到文本框中的文本（跨线程写入，用m_lock保护）
        /// </summary>
        private StringBuilder m_pendingText = new StringBuilder();
        /// <summary>
        /// Guards both m_pendingText and m_bFlushPosted. SetText changes them on any thread, and
        /// FlushPendingText and OnHandleCreated change them on the UI thread.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// 已投递但尚未执行的刷新请求，避免每条信息都投递一次BeginInvoke
        /// </summary>
        private bool m_bFlushPosted = false;

        /// <summary>
        /// 其他线程的对话框打开期间，定时再试刷新
        /// </summary>
        private Timer m_flushRetry = new Timer { Interval = 200 };

        private TextBox txt_Out;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tlsmi_SelectAll;
        private ToolStripMenuItem tlsmi_Copy;
        private ToolStripMenuItem tlsmi_Clear;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region   " Constructor "

        /// <summary>
        /// 构造函数：主窗体在其构造函数中创建本窗口，此时还没有任何窗口句柄
        /// </summary>
        protected TextOutput_Window(MainFrame mf, string captionKey)
        {
            m_mf = mf;
            m_captionKey = captionKey;
            InitializeComponent();
            UpdateLanguage();
            // The timer stops itself before flushing. If a form of another thread is still open,
            // FlushPendingText starts it again, so the flush is retried every 200 ms until that
            // dialog closes.
            m_flushRetry.Tick += (s, e) => { m_flushRetry.Stop(); FlushPendingText(); };
        }

        #endregion

        #region   " Text output "

        /// <summary>
        /// 追加一段文本，可在任意线程调用
        /// </summary>
        public void SetText(string text)
        {
            if (text == null || this.IsDisposed)
                return;

            bool bPost = false;
            lock (m_lock)
            {
                AppendPending(m_pendingText, text);
                // At most one flush is outstanding: 50 pieces arriving before the UI thread runs
                // it cause one BeginInvoke, and that flush shows all 50. With no handle yet,
                // nothing is posted and OnHandleCreated takes over.
                if (!m_bFlushPosted && this.IsHandleCreated)
                {
                    m_bFlushPosted = true;
                    bPost = true;
                }
            }

            // Posting happens outside the lock, so m_lock is held only while the buffer and flag
            // change.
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
                // On the UI thread the text is shown at once instead of waiting for a posted call.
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
                    // With the flag cleared, a later SetText or a new handle can post again; the
                    // buffered text is kept.
                    m_bFlushPosted = false;
                }
            }
        }

        /// <summary>
        /// 在UI线程中把缓冲的信息追加到文本框
        /// </summary>
        private void FlushPendingText()
        {
            // m_bFlushPosted stays true while waiting, so SetText only adds to the buffer, and the
            // retry timer is what resumes the flush.
            if (OtherThreadHasForm())
            {
                m_flushRetry.Start();
                return;
            }

            string text;
            lock (m_lock)
            {
                // Taking the text and clearing the flag in one locked step means a piece that
                // arrives afterwards posts a new flush instead of being left behind.
                text = m_pendingText.ToString();
                m_pendingText.Length = 0;
                m_bFlushPosted = false;
            }
            if (text.Length == 0 || this.IsDisposed || this.txt_Out.IsDisposed)
                return;

            // Conversion runs only here on the UI thread, one piece per flush in arrival order, so
            // an override may carry state from one piece to the next.
            this.txt_Out.AppendText(ToTextBoxLines(text));
        }

        /// <summary>
        /// 是否有别的线程（后台任务）打开的窗体
        /// </summary>
        private static bool OtherThreadHasForm()
        {
            try
            {
                // A form created on another thread reports InvokeRequired as true from this
                // thread.
                return Application.OpenForms.Cast<Form>().Any(f => f.InvokeRequired);
            }
            catch (InvalidOperationException)
            {
                // Treated as busy, so the timer tries again later.
                return true;   // 窗体列表正被别的线程改变
            }
        }

        /// <summary>
        /// 把一段文本放进缓冲（在m_lock内调用）
        /// </summary>
        protected virtual void AppendPending(StringBuilder pending, string text)
        {
            pending.Append(text);
        }

        /// <summary>
        /// 换成文本框认得的\r\n换行（在UI线程调用）
        /// </summary>
        protected virtual string ToTextBoxLines(string text)
        {
            // Every line break form becomes \r\n: "a\r\nb\rc\n" goes to "a\nb\rc\n", then
            // "a\nb\nc\n", then "a\r\nb\r\nc\r\n". Each piece is converted on its own, so a \r\n
            // split across two pieces gives two line breaks.
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n").Replace("\0", "");
        }

        /// <summary>
        /// 窗口显示或隐藏时更新主窗体中对应菜单项的勾选
        /// </summary>
        protected abstract void SetMenuCheck(bool visible);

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
                // A flush posted to the old handle may never run; if the flag were left true, it
                // would stop every later SetText from posting.
                m_bFlushPosted = false;
                if (m_pendingText.Length > 0)
                {
                    m_bFlushPosted = true;
                    bPost = true;
                }
            }
            // Posted rather than run here, so the flush comes after handle creation has finished.
            if (bPost)
                this.BeginInvoke(new MethodInvoker(FlushPendingText));
        }

        #endregion

        #region   " Window events "

        private void TextOutput_Window_VisibleChanged(object sender, EventArgs e)
        {
            if (m_mf == null)
                return;
            // HideOnClose is set, so closing the pane hides it and this unchecks the main frame's
            // menu item; the window and its buffer live on.
            SetMenuCheck(this.Visible);
        }

        public void UpdateLanguage()
        {
            this.Text = MultiLanguages.GetItemName(m_captionKey);
            this.tlsmi_SelectAll.Text = MultiLanguages.GetItemName("select_all");
            this.tlsmi_Copy.Text = MultiLanguages.GetItemName("copy");
            this.tlsmi_Clear.Text = MultiLanguages.GetItemName("clear");
        }

        #endregion

        #region contentMenuStrip click

        private void tlsmi_SelectAll_Click(object sender, EventArgs e)
        {
            this.txt_Out.SelectAll();
        }

        private void tlsmi_Copy_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText rejects an empty string, so nothing is copied when no text is
            // selected.
            if (!string.IsNullOrEmpty(this.txt_Out.SelectedText))
                Clipboard.SetText(this.txt_Out.SelectedText);
        }

        private void tlsmi_Clear_Click(object sender, EventArgs e)
        {
            // Only the text box is emptied; buffered text not yet shown still appears at the next
            // flush.
            this.txt_Out.Clear();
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

        /// <summary>
        /// MaxLength 0 lifts the text box's default length limit, and WordWrap off keeps each
        /// device line on one row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txt_Out = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tlsmi_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txt_Out
            // 
            this.txt_Out.BackColor = System.Drawing.SystemColors.Window;
            this.txt_Out.ContextMenuStrip = this.contextMenuStrip1;
            this.txt_Out.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_Out.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_Out.Location = new System.Drawing.Point(0, 0);
            this.txt_Out.MaxLength = 0;
            this.txt_Out.Multiline = true;
            this.txt_Out.Name = "txt_Out";
            this.txt_Out.ReadOnly = true;
            this.txt_Out.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txt_Out.Size = new System.Drawing.Size(594, 200);
            this.txt_Out.TabIndex = 0;
            this.txt_Out.WordWrap = false;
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
            // TextOutput_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 200);
            this.Controls.Add(this.txt_Out);
            this.HideOnClose = true;
            this.Name = "TextOutput_Window";
            this.VisibleChanged += new System.EventHandler(this.TextOutput_Window_VisibleChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
