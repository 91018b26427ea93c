/*
 * Base class for table-style presentation units. It holds the DataTable, the refresh mode and the
 * row count that CellTaleModeDataPresentationUnit sets and fills, plus empty virtual
 * InitilizeDataTable and Refresh methods for subclasses to override.
 */
using System.Data;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using XmlUtilities;

namespace BatteryView.Utilities.DataPresentation
{
    /// <summary>
    /// Refresh here does nothing, so an instance of this base class never changes its table.
    /// </summary>
    public class TableModeDataPresentationUnit : DataPresentationUnit
    {
        #region 字段定义
        /// <summary>
        /// Table显示时两种刷新模式（全部覆盖，累加后覆盖旧值）
        /// </summary>
        protected TableRefreshMode _refreshMode;
        /// <summary>
        /// 界面需要显示的数据源（Datatable类型）
        /// </summary>
        protected DataTable _dt = new DataTable();
        /// <summary>
        /// Table的行数（如果每次是覆盖原行数旧数据，固定为相同的行数）
        /// </summary>
        protected int _rowCount = 0;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public TableModeDataPresentationUnit() : base() { }
        /// <summary>
        /// 初始化Datatable的虚方法，由子类去实现
        /// </summary>
        protected virtual void InitilizeDataTable() { }
        /// <summary>
        /// 刷新界面Table显示内容的虚方法，由子类去实现
        /// </summary>
        public virtual void Refresh() { }
        #endregion


    }
}
