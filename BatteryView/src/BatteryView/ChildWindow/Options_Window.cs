/*
 * The scan and logging options, opened modally by MainFrame (Options > Scan options, or the
 * toolbar) as a new window each time. The controls start from the static DataLogInfo and OK
 * writes them back; Cancel leaves everything as it was. A new scan interval is applied to a running
 * scan at once by queueing ScanModule, which restarts the worker's scan timer with it (if the queue
 * is full, the IsIntervalChanged flag the Interval setter raised makes the next GetPwrs tick do
 * it). The rest is picked up by the scan itself: a new log folder (IsLogPathChanged) or a change of the cell-data
 * choice (IsSaveContentChanged) makes the next tick start a new Excel file; Buffer, CountPerFile and
 * NewDayCreateFile are read on every tick. When no console is connected there is no log file yet:
 * the next Initialize creates it with these settings, so the two new-file flags are cleared.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralnovex.Battery;
using BatteryView.Utilities;

namespace BatteryView.ChildWindow
{
    public class Options_Window : Form
    {
        #region 取值范围
        private const int MinInterval = 200;          //扫描间隔下限 (ms)
        private const int MaxInterval = 3600000;      //扫描间隔上限 (ms)
        private const int MinBuffer = 10;             //扫描数据表最少行数
        private const int MaxBuffer = 1000000;
        private const int MinCountPerFile = 10;       //每个文件最少行数
        #endregion

        /// <summary>
        /// Its ConnectState tells whether a scan log file is open, ScanEnable whether the scan runs.
        /// </summary>
        private BatManageSystem m_bms;
        /// <summary>
        /// Receives the ScanModule message that restarts a running scan with a new interval.
        /// </summary>
        private MsgBackgroundWorker m_bkgWorker;

        #region 控件
        private GroupBox grp_Scan;
        private Label lbl_Interval;
        private NumericUpDown nud_Interval;
        private Label lbl_Buffer;
        private NumericUpDown nud_Buffer;
        private GroupBox grp_Log;
        private Label lbl_LogPath;
        private TextBox txt_LogPath;
        private Button btn_Browse;
        private Label lbl_CountPerFile;
        private NumericUpDown nud_CountPerFile;
        private CheckBox chk_NewDayFile;
        private CheckBox chk_SaveCellData;
        private Button btn_OK;
        private Button btn_Cancel;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bms">电池组管理系统</param>
        /// <param name="bkgWorker">后台工作队列</param>
        public Options_Window(BatManageSystem bms, MsgBackgroundWorker bkgWorker)
        {
            // The fields are set before InitializeComponent, and the controls exist before
            // UpdateUILanguage and LoadOptions touch them. LoadOptions then overwrites the
            // designer's start values of 2000 and 3000.
            m_bms = bms;
            m_bkgWorker = bkgWorker;
            InitializeComponent();
            UpdateUILanguage();
            LoadOptions();
        }

        /// <summary>
        /// 根据当前语言设置界面文字
        /// </summary>
        public void UpdateUILanguage()
        {
            // Needs the controls made by InitializeComponent; calling it again refreshes all
            // captions in the current language.
            this.Text = MultiLanguages.GetItemName("option_scan");
            grp_Scan.Text = MultiLanguages.GetItemName("option_scan_group");
            lbl_Interval.Text = MultiLanguages.GetItemName("option_scan_interval");
            lbl_Buffer.Text = MultiLanguages.GetItemName("option_buffer_rows");
            grp_Log.Text = MultiLanguages.GetItemName("option_log");
            lbl_LogPath.Text = MultiLanguages.GetItemName("option_log_path");
            btn_Browse.Text = MultiLanguages.GetItemName("browse");
            lbl_CountPerFile.Text = MultiLanguages.GetItemName("option_rows_per_file");
            chk_NewDayFile.Text = MultiLanguages.GetItemName("option_new_day_file");
            chk_SaveCellData.Text = MultiLanguages.GetItemName("option_save_cell_data");
            btn_OK.Text = MultiLanguages.GetItemName("ok");
            btn_Cancel.Text = MultiLanguages.GetItemName("cancel");
        }

        #region 读取与应用
        /// <summary>
        /// 从DataLogInfo读取当前设置
        /// </summary>
        private void LoadOptions()
        {
            // Setting NumericUpDown.Value outside Minimum..Maximum throws, so a stored value out
            // of range is pulled to the nearest bound. For example, an Interval of 100 shows as
            // 200, and OK would then store 200.
            nud_Interval.Value = Clamp(DataLogInfo.Interval, nud_Interval);
            nud_Buffer.Value = Clamp(DataLogInfo.Buffer, nud_Buffer);
            nud_CountPerFile.Value = Clamp(DataLogInfo.CountPerFile, nud_CountPerFile);
            chk_NewDayFile.Checked = DataLogInfo.NewDayCreateFile;
            chk_SaveCellData.Checked = DataLogInfo.WillSaveCellData;
            // The text box is read-only, so the folder shown here changes only through Browse.
            txt_LogPath.Text = DataLogInfo.DefaultDir;
        }

        private static decimal Clamp(decimal value, NumericUpDown nud)
        {
            // Takes the smaller of value and Maximum, then the larger of that and Minimum: 5000000
            // against 200..3600000 gives 3600000, and 50 gives 200.
            return Math.Max(nud.Minimum, Math.Min(nud.Maximum, value));
        }

        /// <summary>
        /// Takes over a number typed into the box but not yet confirmed (OK pressed with Enter).
        /// </summary>
        private static int ReadNumeric(NumericUpDown nud)
        {
            decimal d;
            // The box's Text can hold digits that are typed but not yet committed to Value, as
            // when Enter fires the AcceptButton at once; parsing it here keeps that entry.
            // Fractions are cut (2500.7 becomes 2500) and the result is clamped. Text that does
            // not parse leaves Value as it was.
            if (decimal.TryParse(nud.Text, out d))
                nud.Value = Clamp(Math.Truncate(d), nud);
            // Value holds a whole number within the box's range here, so the cast takes it
            // unchanged.
            return (int)nud.Value;
        }

        /// <summary>
        /// Writes the controls into DataLogInfo. A new log folder is created first; when that fails
        /// nothing is applied and false is returned.
        /// </summary>
        private bool ApplyOptions()
        {
            string newDir = txt_LogPath.Text.Trim();
            // An empty or whitespace-only path keeps the current folder, and the same folder
            // counts as no change, so nothing is created or flagged.
            bool dirChanged = !string.IsNullOrEmpty(newDir) && newDir != DataLogInfo.DefaultDir;
            if (dirChanged)
            {
                try
                {
                    // The folder is made before any setting is written, so a failure returns with
                    // DataLogInfo exactly as it was.
                    if (!Directory.Exists(newDir))
                        Directory.CreateDirectory(newDir);
                }
                catch (Exception ex)
                {
                    AppLogUtilites.LogUtilities?.SaveLog(ex, "创建扫描日志目录失败: " + newDir);
                    MessageBox.Show(this, MultiLanguages.GetItemName("option_log_path_fail") + "\r\n" + newDir,
                        MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // btn_OK_Click sees false and keeps the dialog open, so another folder can be
                    // chosen.
                    return false;
                }
            }

            // Kept so that only a real change of the interval restarts a running scan.
            int oldInterval = DataLogInfo.Interval;
            DataLogInfo.Interval = ReadNumeric(nud_Interval);
            DataLogInfo.Buffer = ReadNumeric(nud_Buffer);
            DataLogInfo.CountPerFile = ReadNumeric(nud_CountPerFile);
            DataLogInfo.NewDayCreateFile = chk_NewDayFile.Checked;
            DataLogInfo.WillSaveCellData = chk_SaveCellData.Checked;
            if (dirChanged)
            {
                // InitializeDirectory sets the log file base (folder + file name) for the new folder;
                // it writes the field directly, so the change is flagged here.
                DataLogInfo.DefaultDir = newDir;
                DataLogInfo.InitializeDirectory();
                DataLogInfo.IsLogPathChanged = true;
            }
            // With no console connected, or no system at all, the two new-file flags are dropped
            // whether they were set above or by earlier changes; the interval flag is left as it
            // is.
            if (m_bms == null || m_bms.ConnectState != ConnectState.ConsoleConnected)
            {
                // 未连接时没有打开的日志文件，初始化时按新设置创建
                DataLogInfo.IsLogPathChanged = false;
                DataLogInfo.IsSaveContentChanged = false;
            }
            else if (m_bms.ScanEnable && oldInterval != DataLogInfo.Interval && m_bkgWorker != null)
            {
                // 正在扫描：立即以新的间隔重新启动扫描定时器
                RalnovexMessage msg = new RalnovexMessage(MsgFlag.ScanModule, m_bms,
                    MultiLanguages.GetItemName("scanning"), ScanRestarted, null, null);
                // Only a message the worker accepted clears IsIntervalChanged, so the next GetPwrs
                // tick does not restart the timer a second time. When the queue refuses it, the
                // flag stays set and that tick applies the interval.
                if (m_bkgWorker.SendMessage(msg, true))
                    DataLogInfo.IsIntervalChanged = false;
            }
            // The logged values are those left after ReadNumeric's clamping, which are what the
            // scan will read.
            AppLogUtilites.LogUtilities?.SaveLog("扫描选项: Interval=" + DataLogInfo.Interval + ", Buffer=" + DataLogInfo.Buffer
                + ", CountPerFile=" + DataLogInfo.CountPerFile + ", NewDayCreateFile=" + DataLogInfo.NewDayCreateFile
                + ", WillSaveCellData=" + DataLogInfo.WillSaveCellData + ", DefaultDir=" + DataLogInfo.DefaultDir);
            return true;
        }

        /// <summary>
        /// Completion of the queued ScanModule (worker thread): records the period now in use.
        /// </summary>
        private void ScanRestarted(RalnovexMessage msg)
        {
            // Runs on the worker thread, so it only writes the log and touches no control.
            AppLogUtilites.LogUtilities?.SaveLog("扫描定时器已按新间隔重新启动: " + DataLogInfo.Interval + " ms");
        }
        #endregion

        #region 事件处理
        private void btn_Browse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderDlg = new FolderBrowserDialog())
            {
                folderDlg.ShowNewFolderButton = true;
                folderDlg.Description = MultiLanguages.GetItemName("option_log_path");
                // A folder that no longer exists is not preset, and the dialog opens at its own
                // default.
                if (Directory.Exists(txt_LogPath.Text))
                    folderDlg.SelectedPath = txt_LogPath.Text;
                // Cancelling the folder dialog leaves the shown path, and nothing is applied until
                // OK.
                if (folderDlg.ShowDialog(this) == DialogResult.OK)
                    txt_LogPath.Text = folderDlg.SelectedPath;
            }
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            // On failure DialogResult stays None, so the window stays open with the user's
            // entries.
            if (!ApplyOptions())
                return;
            // Cancel needs no handler: btn_Cancel's DialogResult and the form's CancelButton close
            // the form without ApplyOptions.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// nud_CountPerFile's upper bound is DataLogInfo.MaxRowxlsx, not a constant of this class.
        /// AcceptButton makes Enter run btn_OK_Click, and CancelButton makes Esc close the form
        /// without applying anything.
        /// </summary>
        private void InitializeComponent()
        {
            this.grp_Scan = new GroupBox();
            this.lbl_Interval = new Label();
            this.nud_Interval = new NumericUpDown();
            this.lbl_Buffer = new Label();
            this.nud_Buffer = new NumericUpDown();
            this.grp_Log = new GroupBox();
            this.lbl_LogPath = new Label();
            this.txt_LogPath = new TextBox();
            this.btn_Browse = new Button();
            this.lbl_CountPerFile = new Label();
            this.nud_CountPerFile = new NumericUpDown();
            this.chk_NewDayFile = new CheckBox();
            this.chk_SaveCellData = new CheckBox();
            this.btn_OK = new Button();
            this.btn_Cancel = new Button();
            this.grp_Scan.SuspendLayout();
            this.grp_Log.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Interval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Buffer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_CountPerFile)).BeginInit();
            this.SuspendLayout();
            // grp_Scan
            this.grp_Scan.Controls.Add(this.lbl_Interval);
            this.grp_Scan.Controls.Add(this.nud_Interval);
            this.grp_Scan.Controls.Add(this.lbl_Buffer);
            this.grp_Scan.Controls.Add(this.nud_Buffer);
            this.grp_Scan.Location = new Point(12, 10);
            this.grp_Scan.Name = "grp_Scan";
            this.grp_Scan.Size = new Size(416, 84);
            this.grp_Scan.TabIndex = 0;
            this.grp_Scan.TabStop = false;
            // lbl_Interval
            this.lbl_Interval.Location = new Point(12, 20);
            this.lbl_Interval.Name = "lbl_Interval";
            this.lbl_Interval.Size = new Size(240, 23);
            this.lbl_Interval.TextAlign = ContentAlignment.MiddleLeft;
            // nud_Interval
            this.nud_Interval.Increment = 100;
            this.nud_Interval.Location = new Point(270, 22);
            this.nud_Interval.Maximum = MaxInterval;
            this.nud_Interval.Minimum = MinInterval;
            this.nud_Interval.Name = "nud_Interval";
            this.nud_Interval.Size = new Size(134, 20);
            this.nud_Interval.TabIndex = 0;
            this.nud_Interval.Value = 2000;
            // lbl_Buffer
            this.lbl_Buffer.Location = new Point(12, 50);
            this.lbl_Buffer.Name = "lbl_Buffer";
            this.lbl_Buffer.Size = new Size(240, 23);
            this.lbl_Buffer.TextAlign = ContentAlignment.MiddleLeft;
            // nud_Buffer
            this.nud_Buffer.Increment = 100;
            this.nud_Buffer.Location = new Point(270, 52);
            this.nud_Buffer.Maximum = MaxBuffer;
            this.nud_Buffer.Minimum = MinBuffer;
            this.nud_Buffer.Name = "nud_Buffer";
            this.nud_Buffer.Size = new Size(134, 20);
            this.nud_Buffer.TabIndex = 1;
            this.nud_Buffer.Value = 3000;
            // grp_Log
            this.grp_Log.Controls.Add(this.lbl_LogPath);
            this.grp_Log.Controls.Add(this.txt_LogPath);
            this.grp_Log.Controls.Add(this.btn_Browse);
            this.grp_Log.Controls.Add(this.lbl_CountPerFile);
            this.grp_Log.Controls.Add(this.nud_CountPerFile);
            this.grp_Log.Controls.Add(this.chk_NewDayFile);
            this.grp_Log.Controls.Add(this.chk_SaveCellData);
            this.grp_Log.Location = new Point(12, 102);
            this.grp_Log.Name = "grp_Log";
            this.grp_Log.Size = new Size(416, 164);
            this.grp_Log.TabIndex = 1;
            this.grp_Log.TabStop = false;
            // lbl_LogPath
            this.lbl_LogPath.Location = new Point(12, 20);
            this.lbl_LogPath.Name = "lbl_LogPath";
            this.lbl_LogPath.Size = new Size(390, 20);
            this.lbl_LogPath.TextAlign = ContentAlignment.MiddleLeft;
            // txt_LogPath
            this.txt_LogPath.Location = new Point(12, 44);
            this.txt_LogPath.Name = "txt_LogPath";
            this.txt_LogPath.ReadOnly = true;
            this.txt_LogPath.Size = new Size(300, 20);
            this.txt_LogPath.TabIndex = 0;
            // btn_Browse
            this.btn_Browse.Location = new Point(318, 42);
            this.btn_Browse.Name = "btn_Browse";
            this.btn_Browse.Size = new Size(86, 24);
            this.btn_Browse.TabIndex = 1;
            this.btn_Browse.Click += new EventHandler(this.btn_Browse_Click);
            // lbl_CountPerFile
            this.lbl_CountPerFile.Location = new Point(12, 74);
            this.lbl_CountPerFile.Name = "lbl_CountPerFile";
            this.lbl_CountPerFile.Size = new Size(240, 23);
            this.lbl_CountPerFile.TextAlign = ContentAlignment.MiddleLeft;
            // nud_CountPerFile
            this.nud_CountPerFile.Increment = 100;
            this.nud_CountPerFile.Location = new Point(270, 76);
            this.nud_CountPerFile.Maximum = DataLogInfo.MaxRowxlsx;
            this.nud_CountPerFile.Minimum = MinCountPerFile;
            this.nud_CountPerFile.Name = "nud_CountPerFile";
            this.nud_CountPerFile.Size = new Size(134, 20);
            this.nud_CountPerFile.TabIndex = 2;
            this.nud_CountPerFile.Value = 3000;
            // chk_NewDayFile
            this.chk_NewDayFile.Location = new Point(12, 104);
            this.chk_NewDayFile.Name = "chk_NewDayFile";
            this.chk_NewDayFile.Size = new Size(390, 22);
            this.chk_NewDayFile.TabIndex = 3;
            // chk_SaveCellData
            this.chk_SaveCellData.Location = new Point(12, 132);
            this.chk_SaveCellData.Name = "chk_SaveCellData";
            this.chk_SaveCellData.Size = new Size(390, 22);
            this.chk_SaveCellData.TabIndex = 4;
            // btn_OK
            this.btn_OK.Location = new Point(260, 278);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new Size(80, 26);
            this.btn_OK.TabIndex = 2;
            this.btn_OK.Click += new EventHandler(this.btn_OK_Click);
            // btn_Cancel
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(348, 278);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(80, 26);
            this.btn_Cancel.TabIndex = 3;
            // Options_Window
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new Size(440, 316);
            this.Controls.Add(this.grp_Scan);
            this.Controls.Add(this.grp_Log);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options_Window";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.grp_Scan.ResumeLayout(false);
            this.grp_Log.ResumeLayout(false);
            this.grp_Log.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Interval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Buffer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_CountPerFile)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
