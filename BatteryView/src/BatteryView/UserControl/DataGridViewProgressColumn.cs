using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BatteryView.UserControl
{
    /// <summary>
    /// 进度条列：单元格的值为 0~100 的整数，显示为进度条加百分比文字。
    /// A grid column whose cells hold an int percentage (0..100) and paint it as a progress bar
    /// with the percentage written over it. Used by the parameter and control grids
    /// (set-progress column), which write the worker's progress straight into the cell.
    /// </summary>
    public class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        /// <summary>
        /// The cell template must be set here, or Rows.Add(n) throws because the column has no
        /// cell template.
        /// </summary>
        public DataGridViewProgressColumn()
        {
            CellTemplate = new DataGridViewProgressCell();
        }
    }

    /// <summary>
    /// 进度条单元格
    /// Cell of DataGridViewProgressColumn. Value is an int (0..100); a null or unreadable value
    /// paints as 0%.
    /// </summary>
    public class DataGridViewProgressCell : DataGridViewImageCell
    {
        #region Fields
        // An image cell formats its value into an Image; a 1x1 empty image stands in for it,
        // because the bar is drawn in Paint.
        private static readonly Image s_emptyImage = new Bitmap(1, 1);
        #endregion

        public DataGridViewProgressCell()
        {
            this.ValueType = typeof(int);
        }

        /// <summary>
        /// The int value is not an image: hand the base class an empty image so its formatting
        /// does not fail, and let Paint draw the bar.
        /// </summary>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return s_emptyImage;
        }

        /// <summary>
        /// New rows start at 0%.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get { return 0; }
        }

        /// <summary>
        /// Reads the cell value as a percentage in the range 0..100.
        /// </summary>
        private static int ToPercent(object value)
        {
            if (value == null || value == DBNull.Value) return 0;
            int percent;
            try
            {
                percent = Convert.ToInt32(value);
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (InvalidCastException)
            {
                return 0;
            }
            catch (OverflowException)
            {
                return 0;
            }
            if (percent < 0) percent = 0;
            if (percent > 100) percent = 100;
            return percent;
        }

        /// <summary>
        /// 绘制背景、边框，然后绘制进度条和百分比。
        /// Paints the background and border as usual, then the bar and the "n%" text.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Background, selection and border come from the base cell; the empty image is not drawn.
            DataGridViewPaintParts baseParts = paintParts & ~(DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ErrorIcon);
            base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, baseParts);

            if ((paintParts & DataGridViewPaintParts.ContentForeground) == 0) return;

            int percent = ToPercent(value);

            // Bar area: the cell less its border and a small margin.
            Rectangle bar = new Rectangle(cellBounds.X + 3, cellBounds.Y + 3,
                cellBounds.Width - 7, cellBounds.Height - 7);
            if (bar.Width <= 0 || bar.Height <= 0) return;

            using (Brush backBrush = new SolidBrush(Color.WhiteSmoke))
            {
                g.FillRectangle(backBrush, bar);
            }
            int fillWidth = (int)Math.Round(bar.Width * percent / 100.0);
            if (fillWidth > 0)
            {
                using (Brush fillBrush = new SolidBrush(Color.FromArgb(6, 176, 37)))
                {
                    g.FillRectangle(fillBrush, bar.X, bar.Y, fillWidth, bar.Height);
                }
            }
            using (Pen framePen = new Pen(Color.DarkGray))
            {
                g.DrawRectangle(framePen, bar);
            }

            // 百分比文字居中
            Font font = cellStyle.Font ?? (DataGridView != null ? DataGridView.Font : Control.DefaultFont);
            TextRenderer.DrawText(g, percent.ToString() + "%", font, bar, Color.Black,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }
}
