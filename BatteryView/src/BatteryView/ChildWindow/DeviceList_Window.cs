/*
 * Device list: a tree with one node per battery module (one node in single mode, MaxUnit nodes in
 * parallel mode) and, under each module, one child per device-information field
 * (PwrCellInfo.ListDevInfoDataFieldInfo, loaded from the connection configuration). The module images
 * show offline / online / currently scanned, the scanned module is drawn bold.
 * Device-information values are global in PwrCellInfo and always belong to the module the last "info"
 * command asked for, bms.CurrScaningBmu; UpdateDevTreeView copies them into that module's children, so
 * each module keeps the values it was last read with.
 * Selecting another module in real parallel mode points bms.CurrScaningBmu at it, retargets the main
 * frame, raises RaiseNodeSelectEvent (on the UI thread) and queues MsgFlag.DeviceInfo for it; a click on
 * the current module refreshes its information. The context menu also queues MsgFlag.Shift2Dev (move the
 * console to the module in parallel mode) and MsgFlag.Shut (shut the connected device down, after a
 * confirmation). All tasks use the main frame's message template, so their completion is handled by the
 * main frame (DeviceInfo -> UpdateDevTreeView, Shift2Dev and Shut -> connection handling).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BatteryView.Utilities;
using Ralnovex.Battery;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// Holds one tree per connection. Root nodes are battery modules, tagged with their index as an
    /// int. Their children are device-information fields. All tree changes and task sends run on
    /// the UI thread. Methods called from the background worker marshal themselves there with
    /// BeginInvoke.
    /// </summary>
    public class DeviceList_Window : DockContent
    {
        #region   " Fields "

        private MsgBackgroundWorker m_bkgWorker;   // 信息队列消费者
        private MainFrame m_mf;                    // 主窗体
        private RalnovexMessage m_msg;             // 主窗体的消息模板，完成处理由主窗体进行
        private BatManageSystem m_bms;             // 电池组管理系统
        private StringOutput_Window m_ow;          // 信息窗口

        /// <summary>
        /// Keys into imageList1. They are registered by CreateStateImages and reused as ImageKey
        /// and SelectedImageKey, so a node looks the same when it is selected.
        /// </summary>
        private const string ImgOffline = "offline";
        private const string ImgOnline = "online";
        private const string ImgCurrent = "current";
        private const string ImgInfo = "info";

        /// <summary>
        /// 每个模组最近一次读到的设备信息值，下标为[模组序号][设备信息项序号]
        /// </summary>
        private object[][] m_arrDevInfoValues = new object[0][];

        /// <summary>
        /// 程序内部设置选中节点时为true，此时AfterSelect不作为用户操作处理
        /// </summary>
        private bool m_bInternalSelect = false;

        /// <summary>
        /// 本次鼠标点击已经由AfterSelect切换了模组，NodeMouseClick不再刷新信息
        /// </summary>
        private bool m_bJustSwitched = false;

        /// <summary>
        /// 右键菜单所针对的模组序号
        /// </summary>
        private int m_nContextUnit = -1;

        /// <summary>
        /// Starts as EN until the constructor reads MultiLanguages.Language. It is then replaced by
        /// each UpDateLanguage call, and every node text built in RefreshNodes uses it.
        /// </summary>
        private BatteryView.Utilities.Language m_language = BatteryView.Utilities.Language.EN;

        /// <summary>
        /// 正在扫描的模组节点所用的粗体
        /// </summary>
        private Font m_boldFont;

        private TreeView treeView1;
        private ImageList imageList1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tlsmi_RefreshInfo;
        private ToolStripMenuItem tlsmi_Shift2Dev;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tlsmi_Shut;
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// 用户（或SelectDefaultNode）选中某个电池模组后触发，在界面线程中触发
        /// </summary>
        public event EventHandler<NodeSelectedEventArgs> RaiseNodeSelectEvent;

        #region   " Constructor "

        /// <summary>
        /// imageList1 only exists after InitializeComponent, so CreateStateImages must follow it.
        /// UpDateLanguage runs while m_bms is still null and the tree is empty, so its RefreshNodes
        /// call changes no nodes.
        /// </summary>
        public DeviceList_Window()
        {
            InitializeComponent();
            CreateStateImages();
            m_language = MultiLanguages.Language;
            UpDateLanguage(m_language);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls, images and language are
        /// ready before the collaborators are stored.
        /// </summary>
        public DeviceList_Window(MsgBackgroundWorker bkgWorker, MainFrame mf, RalnovexMessage msg, BatManageSystem bms, StringOutput_Window ow)
            : this()
        {
            m_bkgWorker = bkgWorker;
            m_mf = mf;
            m_msg = msg;
            m_bms = bms;
            m_ow = ow;
        }

        /// <summary>
        /// 模组状态图标：离线灰色、在线绿色、正在扫描蓝色，信息项为小圆点
        /// </summary>
        private void CreateStateImages()
        {
            // Sets 16x16 again before adding images, so every generated bitmap matches the list
            // size.
            imageList1.ImageSize = new Size(16, 16);
            imageList1.Images.Add(ImgOffline, CreateDotImage(Color.Gray, 12));
            imageList1.Images.Add(ImgOnline, CreateDotImage(Color.LimeGreen, 12));
            imageList1.Images.Add(ImgCurrent, CreateDotImage(Color.DodgerBlue, 12));
            imageList1.Images.Add(ImgInfo, CreateDotImage(Color.DarkGray, 5));
        }

        private static Bitmap CreateDotImage(Color color, int diameter)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.Clear(Color.Transparent);
                // The dot is centred by integer halving. For diameter 12: offset is (16-12)/2 = 2,
                // and the ellipse spans 11 pixels from x=2. For diameter 5: offset is 11/2 = 5,
                // and the ellipse spans 4 pixels.
                int offset = (16 - diameter) / 2;
                using (SolidBrush brush = new SolidBrush(color))
                {
                    g.FillEllipse(brush, offset, offset, diameter - 1, diameter - 1);
                }
                // Only the module dots (diameter 12) get a dim outline. The small info dot
                // (diameter 5) stays a plain fill.
                if (diameter > 6)
                {
                    g.DrawEllipse(Pens.DimGray, offset, offset, diameter - 1, diameter - 1);
                }
            }
            return bmp;
        }

        #endregion

        #region   " Tree building "

        /// <summary>
        /// 连接前重建设备树：并联时maxUnits个模组节点，否则一个；所有模组离线
        /// </summary>
        public void InitialTreeView(int maxUnits, bool isParallel)
        {
            // Parallel mode with maxUnits 0 still yields one module node. Single mode always
            // yields one, whatever maxUnits is.
            int nUnits = isParallel ? Math.Max(maxUnits, 1) : 1;

            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();
            m_arrDevInfoValues = new object[nUnits][];
            for (int i = 0; i < nUnits; i++)
            {
                TreeNode node = new TreeNode();
                node.Name = "module" + i.ToString();
                // UnitOfNode, RefreshNodes and InitializeInfoTree all read this int Tag as the
                // module index. It also indexes m_arrDevInfoValues, so both must stay in the same
                // order.
                node.Tag = i;
                node.ImageKey = ImgOffline;
                node.SelectedImageKey = ImgOffline;
                treeView1.Nodes.Add(node);
                // An empty value row keeps the invariant that every module node has a row.
                // InitializeInfoTree then widens it to the field count.
                m_arrDevInfoValues[i] = new object[0];
            }
            treeView1.EndUpdate();

            // Builds the info children and texts. The new module nodes have no text until the
            // RefreshNodes call at its end.
            InitializeInfoTree();
        }

        /// <summary>
        /// 为每个模组节点按设备信息项建立子节点，已读到的值保留
        /// </summary>
        public void InitializeInfoTree()
        {
            List<DataFieldInfo> listDevInfo = PwrCellInfo.ListDevInfoDataFieldInfo;

            treeView1.BeginUpdate();
            foreach (TreeNode unitNode in treeView1.Nodes)
            {
                int unit = (int)unitNode.Tag;
                // When the field count changes, the existing values are kept by position. For
                // example, 3 stored values and 5 fields copy 3 and leave 2 null, shown as "--". 5
                // values and 3 fields keep the first 3.
                if (m_arrDevInfoValues[unit].Length != listDevInfo.Count)
                {
                    object[] values = new object[listDevInfo.Count];
                    Array.Copy(m_arrDevInfoValues[unit], values, Math.Min(values.Length, m_arrDevInfoValues[unit].Length));
                    m_arrDevInfoValues[unit] = values;
                }

                // Children are rebuilt in field order, so child k shows field k. RefreshNodes
                // relies on that position match.
                unitNode.Nodes.Clear();
                for (int k = 0; k < listDevInfo.Count; k++)
                {
                    TreeNode infoNode = new TreeNode();
                    infoNode.Name = listDevInfo[k].Key;
                    infoNode.ImageKey = ImgInfo;
                    infoNode.SelectedImageKey = ImgInfo;
                    unitNode.Nodes.Add(infoNode);
                }
            }
            treeView1.EndUpdate();

            RefreshNodes();
        }

        /// <summary>
        /// 信息返回后刷新设备树：把当前设备信息存入正在扫描的模组，更新各模组的在线/当前状态
        /// </summary>
        public void UpdateDevTreeView(BatManageSystem bms)
        {
            // Posts the update asynchronously to the UI thread, so the worker's caller returns
            // before the tree changes. A null bms keeps the previously stored system.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => UpdateDevTreeView(bms)));
                return;
            }
            if (bms != null)
                m_bms = bms;

            // 还没有建立过设备树时按系统当前的模式建立
            if (treeView1.Nodes.Count == 0)
            {
                // Builds the tree from the system's current mode when nothing was built yet. Here
                // m_bms must already be set, either by this call or by the constructor.
                InitialTreeView(m_bms.MaxUnit, m_bms.Parallel);
            }

            int unit = CurrentUnit();
            List<DataFieldInfo> listDevInfo = PwrCellInfo.ListDevInfoDataFieldInfo;
            // Values are stored only for a current module that has a node, and only when at least
            // one field has a value. A reply with every field null leaves the module's last values
            // in place.
            if (unit >= 0 && unit < m_arrDevInfoValues.Length && listDevInfo.Exists(df => df.Value != null))
            {
                object[] values = new object[listDevInfo.Count];
                for (int k = 0; k < listDevInfo.Count; k++)
                {
                    values[k] = listDevInfo[k].Value;
                }
                m_arrDevInfoValues[unit] = values;
                // If the field list changed length, InitializeInfoTree rebuilds the children. It
                // ends in RefreshNodes itself, so returning here avoids a second refresh.
                if (treeView1.Nodes[unit].Nodes.Count != values.Length)
                {
                    InitializeInfoTree();
                    return;
                }
            }

            RefreshNodes();
        }

        /// <summary>
        /// 连接或切换完成后（实际并联）回到主模组节点，不触发选中事件（各窗口此时由主窗体复位）
        /// </summary>
        public void ResetDeviceNode()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(ResetDeviceNode));
                return;
            }
            // The master module becomes the scanned one before the tree is reselected, so
            // CurrentUnit and the images agree with the selection.
            if (m_bms != null && m_bms.Bmus != null && m_bms.Bmus.Length > 0)
            {
                m_bms.CurrScaningBmu = m_bms.Bmus[BatManageUnit.MasterIndex];
            }
            // Selecting internally suppresses AfterSelect, so no switch task or select event
            // follows the reset.
            SelectNodeInternal(BatManageUnit.MasterIndex);
            RefreshNodes();
        }

        /// <summary>
        /// 连接后第一个上线的模组被选为当前模组；由后台线程调用，在界面线程中执行
        /// </summary>
        public void SelectDefaultNode(int nodeIndex)
        {
            // A disposed window is skipped before any Invoke is tried. Without a handle,
            // BeginInvoke cannot post, so the call is dropped.
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                if (this.IsHandleCreated)
                    this.BeginInvoke(new MethodInvoker(() => SelectDefaultNode(nodeIndex)));
                return;
            }
            if (nodeIndex < 0 || nodeIndex >= treeView1.Nodes.Count)
                return;
            // The default node is chosen only in real parallel mode, for a module that has both a
            // node and a Bmus entry. In all other cases the call does nothing.
            if (m_bms == null || !m_bms.RealParallel || m_bms.Bmus == null || nodeIndex >= m_bms.Bmus.Length)
                return;

            m_bms.CurrScaningBmu = m_bms.Bmus[nodeIndex];
            SelectNodeInternal(nodeIndex);
            RefreshNodes();
            OnRaiseNodeSelectEvent(new NodeSelectedEventArgs(nodeIndex));
        }

        /// <summary>
        /// 刷新所有模组节点的文字、图标、提示以及信息子节点的文字
        /// </summary>
        private void RefreshNodes()
        {
            List<DataFieldInfo> listDevInfo = PwrCellInfo.ListDevInfoDataFieldInfo;
            int current = CurrentUnit();

            treeView1.BeginUpdate();
            foreach (TreeNode unitNode in treeView1.Nodes)
            {
                int unit = (int)unitNode.Tag;
                bool online = IsUnitOnline(unit);
                string strState = MultiLanguages.GetItemName(m_language, online ? "online" : "offline");

                unitNode.Text = MultiLanguages.GetItemName(m_language, "battery_module") + " " + (unit + 1).ToString();
                unitNode.ToolTipText = unitNode.Text + " (" + strState + ")\r\n" + MultiLanguages.GetItemName(m_language, "device_list_node_tip");
                // An offline module shows grey even if it is the scanned one. Only an online
                // module that is also current shows blue.
                string img = !online ? ImgOffline : (unit == current ? ImgCurrent : ImgOnline);
                unitNode.ImageKey = img;
                unitNode.SelectedImageKey = img;
                // Bold marks the current module only while the console is connected. The bold font
                // is created once from the tree's font and reused, and Dispose frees it.
                if (unit == current && IsConnected())
                {
                    if (m_boldFont == null)
                        m_boldFont = new Font(treeView1.Font, FontStyle.Bold);
                    unitNode.NodeFont = m_boldFont;
                }
                else
                {
                    unitNode.NodeFont = null;
                }

                for (int k = 0; k < unitNode.Nodes.Count && k < listDevInfo.Count; k++)
                {
                    // A missing or null value shows as "--". For example, field "Serial" with no
                    // value reads "Serial: --".
                    object val = k < m_arrDevInfoValues[unit].Length ? m_arrDevInfoValues[unit][k] : null;
                    string strVal = val == null ? "--" : val.ToString().Trim();
                    unitNode.Nodes[k].Text = listDevInfo[k].ColName + ": " + strVal;
                    unitNode.Nodes[k].ToolTipText = unitNode.Nodes[k].Text;
                }
            }
            treeView1.EndUpdate();

            // 正在扫描的模组展开，并在没有选中节点时选中它
            if (current >= 0 && current < treeView1.Nodes.Count)
            {
                // Expands only a module that has info children, so an empty module node is not
                // expanded.
                if (!treeView1.Nodes[current].IsExpanded && treeView1.Nodes[current].Nodes.Count > 0)
                    treeView1.Nodes[current].Expand();
                // Leaves an existing selection alone and picks the current module only when
                // nothing is selected, through the internal path so no switch is triggered.
                if (treeView1.SelectedNode == null)
                    SelectNodeInternal(current);
            }
        }

        #endregion

        #region   " Unit state "

        private bool IsConnected()
        {
            return m_bms != null && m_bms.ConnectState == ConnectState.ConsoleConnected;
        }

        /// <summary>
        /// 正在扫描（CurrScaningBmu）的模组序号，没有建立模组时为-1
        /// </summary>
        private int CurrentUnit()
        {
            if (m_bms == null || m_bms.CurrScaningBmu == null)
                return -1;
            int unit = m_bms.CurrScaningBmu.DeviceIndex;
            // An index beyond the built nodes counts as no current module. For example, in single
            // mode with one node, DeviceIndex 2 gives -1, and UpdateDevTreeView then stores
            // nothing.
            return unit < treeView1.Nodes.Count ? unit : -1;
        }

        /// <summary>
        /// 控制台所在（已连接）的模组：单机为0，并联时为最后一次连接/切换到的模组
        /// </summary>
        private int ConnectedUnit()
        {
            if (m_bms == null || !m_bms.Parallel)
                return 0;
            // In parallel mode this is the module the console last dwelt on, which may differ from
            // the scanned one (CurrentUnit).
            return m_bms.LastDwellDevice;
        }

        /// <summary>
        /// 模组是否在线：已连接的模组在线；并联时其余模组按pwr扫描得到的在线标志
        /// </summary>
        private bool IsUnitOnline(int unit)
        {
            if (!IsConnected())
                return false;
            // The module holding the console counts as online without checking its flag.
            if (unit == ConnectedUnit())
                return true;
            if (!m_bms.Parallel || m_bms.Bmus == null || unit >= m_bms.Bmus.Length)
                return false;
            return m_bms.Bmus[unit].IsOnline;
        }

        /// <summary>
        /// 节点所属的模组序号（信息子节点返回其模组）
        /// </summary>
        private static int UnitOfNode(TreeNode node)
        {
            if (node == null)
                return -1;
            // Walks up to the root, so an info child resolves to its module's index.
            while (node.Parent != null)
                node = node.Parent;
            return node.Tag is int ? (int)node.Tag : -1;
        }

        private void SelectNodeInternal(int unit)
        {
            if (unit < 0 || unit >= treeView1.Nodes.Count)
                return;
            // Setting SelectedNode raises AfterSelect synchronously, and this flag makes that
            // handler ignore it. The finally block clears the flag even if the assignment throws.
            m_bInternalSelect = true;
            try
            {
                treeView1.SelectedNode = treeView1.Nodes[unit];
            }
            finally
            {
                m_bInternalSelect = false;
            }
        }

        #endregion

        #region   " Node selection "

        /// <summary>
        /// 用户选择节点：实际并联且已连接时切换到该模组；不能切换时选中恢复到当前模组
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_bInternalSelect || m_bms == null)
                return;

            int unit = UnitOfNode(e.Node);
            int current = CurrentUnit();
            // Reselecting the current module, or a node without a module, does nothing here. A
            // click on it is handled by NodeMouseClick.
            if (unit < 0 || unit == current)
                return;

            // A switch needs a connection, real parallel mode and a Bmus entry for the unit. If
            // any of these fails, execution falls through to restoring the selection.
            if (IsConnected() && m_bms.RealParallel && m_bms.Bmus != null && unit < m_bms.Bmus.Length)
            {
                if (IsUnitOnline(unit))
                {
                    // 鼠标切换后紧接着的NodeMouseClick不再重复读取信息
                    m_bJustSwitched = (e.Action == TreeViewAction.ByMouse);
                    // m_bJustSwitched is true only for a mouse selection. A keyboard selection
                    // clears it, so a stale flag cannot swallow a later click.
                    SwitchToUnit(unit);
                    return;
                }
                // After the offline notice, execution falls through to the posted reselect.
                // Posting it lets the current AfterSelect finish before the selection moves back.
                MessageBox.Show(MultiLanguages.GetItemName("module_offline"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // 其它状态下只有当前模组可以操作
            this.BeginInvoke(new MethodInvoker(() => SelectNodeInternal(CurrentUnit())));
        }

        /// <summary>
        /// 单击当前模组节点（文字处）时刷新其设备信息
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // NodeMouseClick follows AfterSelect for the same click. SwitchToUnit already queued
            // an info read, so the flag is consumed here and the click ignored.
            if (m_bJustSwitched)
            {
                m_bJustSwitched = false;
                return;
            }
            // Only a left click on a module node's text refreshes. Clicks on info children, the
            // image or the expander do nothing.
            if (e.Node.Parent != null || !e.Node.Bounds.Contains(e.Location))
                return;
            if (UnitOfNode(e.Node) == CurrentUnit() && IsConnected())
            {
                RefreshDeviceInfo(false);
            }
        }

        /// <summary>
        /// 实际并联时切换当前模组：扫描、参数和控制量都转向该模组，然后通知各窗口并读取它的设备信息
        /// </summary>
        private void SwitchToUnit(int unit)
        {
            // CurrScaningBmu is set first, because RefreshNodes and the select-event subscribers
            // read the current module through it.
            m_bms.CurrScaningBmu = m_bms.Bmus[unit];
            SelectNodeInternal(unit);
            RefreshNodes();
            try
            {
                // A failure of the main frame is only logged. The select event and the info read
                // still follow.
                m_mf.UpdateMainFrameStatus(unit);
            }
            catch (Exception ex)
            {
                SaveLog(ex, "DeviceList_Window: UpdateMainFrameStatus failed for module " + (unit + 1).ToString());
            }
            OnRaiseNodeSelectEvent(new NodeSelectedEventArgs(unit));
            // The info read is queued last, after the module switch. Its completion
            // (UpdateDevTreeView) then stores the values under the new module.
            RefreshDeviceInfo(false);
        }

        /// <summary>
        /// 触发选中事件；某个订阅者出错时记录日志，不影响其它订阅者
        /// </summary>
        protected virtual void OnRaiseNodeSelectEvent(NodeSelectedEventArgs e)
        {
            // The delegate is copied before the null check, so an unsubscribe between the check
            // and the call cannot leave it null.
            EventHandler<NodeSelectedEventArgs> handler = RaiseNodeSelectEvent;
            if (handler == null)
                return;
            // Each subscriber is called separately in invocation order. One that throws is logged
            // and the rest still run.
            foreach (Delegate d in handler.GetInvocationList())
            {
                try
                {
                    ((EventHandler<NodeSelectedEventArgs>)d)(this, e);
                }
                catch (Exception ex)
                {
                    SaveLog(ex, "DeviceList_Window: node select handler " + d.Method.DeclaringType.Name + "." + d.Method.Name + " failed");
                }
            }
        }

        private static void SaveLog(Exception ex, string description)
        {
            // With no logger configured the exception is dropped silently.
            if (AppLogUtilites.LogUtilities != null)
                AppLogUtilites.LogUtilities.SaveLog(ex, description);
        }

        #endregion

        #region   " Tasks "

        /// <summary>
        /// 已连接时返回true，否则提示（bShowMessage）并返回false
        /// </summary>
        private bool CheckConnected(bool bShowMessage)
        {
            if (IsConnected())
                return true;
            if (bShowMessage)
                MessageBox.Show(MultiLanguages.GetItemName("disconnect"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        private bool SendMessage(RalnovexMessage msg, bool bEmergency)
        {
            // A false return means the worker did not take the task. The busy notice is shown and
            // the caller sees false.
            if (!m_bkgWorker.SendMessage(msg, bEmergency))
            {
                MessageBox.Show(MultiLanguages.GetItemName("busy"), MultiLanguages.GetItemName("information"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取当前模组的设备信息（info n），完成后主窗体调用UpdateDevTreeView
        /// </summary>
        private void RefreshDeviceInfo(bool bShowMessage)
        {
            if (!CheckConnected(bShowMessage))
                return;
            // The task carries m_bms, so it reads the module that CurrScaningBmu points to at send
            // time. Switch and click paths pass false and stay silent when disconnected.
            SendMessage(m_msg.CreateMessage(MsgFlag.DeviceInfo, m_bms, MultiLanguages.GetItemName("task_device_info")), false);
        }

        /// <summary>
        /// 并联时把控制台切换到指定模组；完成后主窗体按切换结果重置界面
        /// </summary>
        private void ShiftToUnit(int unit)
        {
            if (!CheckConnected(true))
                return;
            if (m_bms.Bmus == null || unit < 0 || unit >= m_bms.Bmus.Length)
                return;

            // The target module is set on CurrScaningBmu before the task is queued. If the worker
            // refuses it, the previous module is restored, so a refused shift leaves the current
            // module unchanged.
            BatManageUnit previous = m_bms.CurrScaningBmu;
            m_bms.CurrScaningBmu = m_bms.Bmus[unit];
            string strTask = MultiLanguages.GetItemName("task_shift_device") + " " + MultiLanguages.GetItemName("battery_module") + " " + (unit + 1).ToString();
            if (SendMessage(m_msg.CreateMessage(MsgFlag.Shift2Dev, m_bms, strTask), true))
            {
                m_ow.SetText("\r\n" + strTask + "\r\n");
            }
            else
            {
                m_bms.CurrScaningBmu = previous;
            }
        }

        /// <summary>
        /// 确认后关闭所连接的设备；完成后主窗体决定是否重连
        /// </summary>
        private void ShutDevice(int unit)
        {
            if (!CheckConnected(true))
                return;
            string strModule = MultiLanguages.GetItemName("battery_module") + " " + (unit + 1).ToString();
            // The default button is No (Button2), so pressing Enter does not shut the device down.
            // Any answer other than Yes cancels.
            if (MessageBox.Show(MultiLanguages.GetItemName("device_shut_confirm") + "\r\n" + strModule,
                MultiLanguages.GetItemName("information"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            string strTask = MultiLanguages.GetItemName("task_shut_device") + " " + strModule;
            if (SendMessage(m_msg.CreateMessage(MsgFlag.Shut, m_bms, strTask), true))
            {
                m_ow.SetText("\r\n" + strTask + "\r\n");
            }
        }

        #endregion

        #region   " Context menu "

        /// <summary>
        /// 右键菜单针对鼠标下的模组；按连接状态和模式决定各项是否可用
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu targets the module under the cursor. When opened from the keyboard there
            // may be none, and it falls back to the selected node.
            TreeNode node = treeView1.GetNodeAt(treeView1.PointToClient(Cursor.Position));
            if (node == null)
                node = treeView1.SelectedNode;
            m_nContextUnit = UnitOfNode(node);
            if (m_nContextUnit < 0 || m_bms == null)
            {
                e.Cancel = true;
                return;
            }

            bool connected = IsConnected();
            int current = CurrentUnit();
            // Refresh is allowed for the current module, or for any online module in real parallel
            // mode. For example, connected at 0 with current 1, an online module 2 enables Refresh
            // and Shift but not Shut.
            tlsmi_RefreshInfo.Enabled = connected
                && (m_nContextUnit == current || (m_bms.RealParallel && IsUnitOnline(m_nContextUnit)));
            tlsmi_Shift2Dev.Visible = m_bms.Parallel;
            tlsmi_Shift2Dev.Enabled = connected && m_bms.Parallel && m_nContextUnit != ConnectedUnit();
            // Shut is offered only on the module that holds the console. ShutDevice relies on this
            // and uses unit only for its labels.
            tlsmi_Shut.Enabled = connected && m_nContextUnit == ConnectedUnit();
        }

        private void tlsmi_RefreshInfo_Click(object sender, EventArgs e)
        {
            if (m_nContextUnit < 0)
                return;
            // Refresh on another module goes through SwitchToUnit, whose final step queues the
            // info read. The Opening handler has already required that module to be online in real
            // parallel mode.
            if (m_nContextUnit != CurrentUnit())
            {
                // 切换模组时会读取其设备信息
                SwitchToUnit(m_nContextUnit);
            }
            else
            {
                RefreshDeviceInfo(true);
            }
        }

        private void tlsmi_Shift2Dev_Click(object sender, EventArgs e)
        {
            if (m_nContextUnit >= 0)
                ShiftToUnit(m_nContextUnit);
        }

        private void tlsmi_Shut_Click(object sender, EventArgs e)
        {
            if (m_nContextUnit >= 0)
                ShutDevice(m_nContextUnit);
        }

        #endregion

        #region   " Window events "

        private void DeviceList_Window_VisibleChanged(object sender, EventArgs e)
        {
            // With the parameterless constructor there is no main frame, so the menu check is not
            // kept in sync.
            if (m_mf == null)
                return;
            if (!this.Visible)
                this.m_mf.tlsmi_DeviceListWndChk = false;
            else
                this.m_mf.tlsmi_DeviceListWndChk = true;
        }

        public void UpDateLanguage(BatteryView.Utilities.Language language)
        {
            m_language = language;
            this.Text = MultiLanguages.GetItemName(language, "device_list_window");
            this.tlsmi_RefreshInfo.Text = MultiLanguages.GetItemName(language, "device_refresh_info");
            this.tlsmi_Shift2Dev.Text = MultiLanguages.GetItemName(language, "device_shift");
            this.tlsmi_Shut.Text = MultiLanguages.GetItemName(language, "device_shut");
            // Node texts and tooltips are rebuilt in the new language. Module names, the
            // online/offline state and the tooltip hint all come from m_language.
            RefreshNodes();
        }

        #endregion

        #region  Windows 窗体设计器生成的代码

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The bold font is created by RefreshNodes and is not part of components, so it is
            // freed here separately.
            if (disposing && m_boldFont != null)
            {
                m_boldFont.Dispose();
                m_boldFont = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. The images are added afterwards by CreateStateImages,
        /// so index 0 here refers to the first added image, "offline".
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tlsmi_RefreshInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsmi_Shift2Dev = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsmi_Shut = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.ContextMenuStrip = this.contextMenuStrip1;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.Size = new System.Drawing.Size(200, 400);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsmi_RefreshInfo,
            this.tlsmi_Shift2Dev,
            this.toolStripSeparator1,
            this.tlsmi_Shut});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(181, 76);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // tlsmi_RefreshInfo
            // 
            this.tlsmi_RefreshInfo.Name = "tlsmi_RefreshInfo";
            this.tlsmi_RefreshInfo.Size = new System.Drawing.Size(180, 22);
            this.tlsmi_RefreshInfo.Text = "刷新模组信息";
            this.tlsmi_RefreshInfo.Click += new System.EventHandler(this.tlsmi_RefreshInfo_Click);
            // 
            // tlsmi_Shift2Dev
            // 
            this.tlsmi_Shift2Dev.Name = "tlsmi_Shift2Dev";
            this.tlsmi_Shift2Dev.Size = new System.Drawing.Size(180, 22);
            this.tlsmi_Shift2Dev.Text = "切换到该模组";
            this.tlsmi_Shift2Dev.Click += new System.EventHandler(this.tlsmi_Shift2Dev_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
            // 
            // tlsmi_Shut
            // 
            this.tlsmi_Shut.Name = "tlsmi_Shut";
            this.tlsmi_Shut.Size = new System.Drawing.Size(180, 22);
            this.tlsmi_Shut.Text = "关闭设备";
            this.tlsmi_Shut.Click += new System.EventHandler(this.tlsmi_Shut_Click);
            // 
            // DeviceList_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(200, 400);
            this.Controls.Add(this.treeView1);
            this.HideOnClose = true;
            this.Name = "DeviceList_Window";
            this.Text = "设备列表";
            this.VisibleChanged += new System.EventHandler(this.DeviceList_Window_VisibleChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
