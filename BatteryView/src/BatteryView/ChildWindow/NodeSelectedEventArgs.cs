/*
 * Carries the index of the battery module node picked in the device list to the handlers of that
 * selection event.
 */
using System;

namespace BatteryView.ChildWindow
{
    /// <summary>
    /// 设备列表选中电池模组节点时传递的参数
    /// </summary>
    public class NodeSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// 选中的模组序号，从0开始，等于BatManageUnit.DeviceIndex
        /// </summary>
        public int nNodeIndex;

        public NodeSelectedEventArgs(int nodeIndex)
        {
            this.nNodeIndex = nodeIndex;
        }
    }
}
