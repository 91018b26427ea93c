/*
 * Extends the standard grid with a fixed look: double-buffered user painting, no border, fixed row
 * heights and a 25-pixel header row. Header cells are painted by hand with a vertical gradient and
 * a silver outline, and row headers show 1-based row numbers. Selected cells keep their normal
 * colours, so no selection highlight appears. Most constructor settings are applied again when the
 * control is created.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    [ToolboxBitmap(typeof(System.Windows.Forms.DataGridView)), ToolboxItem(true)]
    public class DataGridViewEx : DataGridView
    {
        private IContainer components = null;
        #region dispose function

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer Only Properties changed
        /// <summary>
        /// Runs when the control is first created, so these values replace any that were set on the
        /// instance before then.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Any exception from these settings is swallowed, so creating the control is not
            // interrupted.
            try
            {
                ColumnHeadersHeight = 25;
                SelectionMode = DataGridViewSelectionMode.CellSelect;
                MultiSelect = false;
                BackgroundColor = Color.White;
                //Set GridLine's color
                GridColor = Color.FromKnownColor(KnownColor.ActiveBorder);
                //Set up our alignment of our column header text -- Left/Middle
                ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                //Disable the ability to resize heights of rows
                AllowUserToResizeRows = false;
                AllowDrop = false;
                // A new tooltip is made on each creation. It shows even when the form is inactive
                // and carries one fixed text for the whole grid.
                ToolTip toolTip = new ToolTip();
                toolTip.ShowAlways = true;
                toolTip.SetToolTip(this,"支持数据拖动");

            }
            catch
            {
            }
        }
        #endregion

        #region

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // Copying the normal colours into the selection colours makes a selected cell look
            // like an unselected one; for example, a white cell with black text stays white and
            // black when selected.
            e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor;  //Restore the foreground
            e.CellStyle.SelectionBackColor = e.CellStyle.BackColor;  //Restore the backcolor

            base.OnCellFormatting(e);
        }
        #endregion

        
        public DataGridViewEx() : base()
        {
            // These three styles make the grid draw off-screen in a single pass, which reduces
            // flicker from the custom header painting.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            BorderStyle = BorderStyle.None;
            AllowUserToResizeRows = false;

            ColumnHeadersHeight = 25;
            AllowDrop = false;
        }

        //Down below are functions that paint the grid.  RowPostPaint is the key

        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            try
            {
                if (RowHeadersVisible)
                {
                    // The top is centred using the font Size as the text height. A row at Y 50
                    // with height 22 and a 9-point font gives 50 + (22 - 9) / 2 = 56.5, which
                    // Convert.ToInt32 rounds to 56. A width of RowHeadersWidth - 2 keeps the
                    // right-aligned digits 2 pixels from the header edge.
                    Rectangle rect = new Rectangle(e.RowBounds.Location.X,
                    Convert.ToInt32(e.RowBounds.Location.Y + (e.RowBounds.Height - this.Font.Size) / 2.0f),
                    RowHeadersWidth - 2,
                    e.RowBounds.Height);
                    // RowIndex is zero-based, so the first row shows 1.
                    TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), this.Font, rect, System.Drawing.Color.Black, TextFormatFlags.Right);
                }
            }
            catch (Exception)
            {

            }
        }
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // Base runs first, so CellPainting handlers get the event before the custom header
            // painting below.
            base.OnCellPainting(e);

            System.Drawing.Color ColorTop = System.Drawing.Color.FromArgb(234, 234, 234);
            System.Drawing.Color ColorBottom = System.Drawing.Color.FromKnownColor(KnownColor.Control);
            try
            {
                //RowHead
                Rectangle cellRect = new Rectangle(e.CellBounds.X - 1, e.CellBounds.Y - 1, e.CellBounds.Width, e.CellBounds.Height);
                // Handles row-header cells (ColumnIndex -1). The cellRect above is shifted one
                // pixel up and left so the outlines of adjacent headers overlap.
                if (e.ColumnIndex == -1)
                {
                    // The vertical gradient runs from the Control colour at the top to the light
                    // gray 234,234,234 at the bottom.
                    using (Brush GradientBrushfont = new System.Drawing.Drawing2D.LinearGradientBrush(e.CellBounds, ColorBottom, ColorTop, LinearGradientMode.Vertical))
                    {
                        e.Graphics.FillRectangle(GradientBrushfont, e.CellBounds);
                        e.Graphics.DrawRectangle(Pens.Silver, cellRect);
                    }

                    // Background is left out of these parts, so the gradient just drawn stays and
                    // only the content, border, focus, error icon and selection background are
                    // drawn over it. Handled then stops the default painting from covering it.
                    var PaintPart = DataGridViewPaintParts.Border
                    | DataGridViewPaintParts.ContentBackground
                    | DataGridViewPaintParts.ContentForeground
                    | DataGridViewPaintParts.ErrorIcon
                    | DataGridViewPaintParts.Focus
                    | DataGridViewPaintParts.SelectionBackground;

                    e.Paint(e.ClipBounds, PaintPart);
                    e.Handled = true;
                }
                //ColumnHead
                if (e.RowIndex == -1)
                {
                    using (Brush GradientBrushfont = new System.Drawing.Drawing2D.LinearGradientBrush(e.CellBounds, ColorBottom, ColorTop, LinearGradientMode.Vertical))
                    {
                        e.Graphics.FillRectangle(GradientBrushfont, e.CellBounds);
                        e.Graphics.DrawRectangle(Pens.Silver, cellRect);
                    }

                    var PaintPart = DataGridViewPaintParts.Border
                    | DataGridViewPaintParts.ContentBackground
                    | DataGridViewPaintParts.ContentForeground
                    | DataGridViewPaintParts.ErrorIcon
                    | DataGridViewPaintParts.Focus
                    | DataGridViewPaintParts.SelectionBackground;

                    e.Paint(e.ClipBounds, PaintPart);
                    e.Handled = true;
                }
                // The top-left corner cell matches both conditions above, so it has already
                // received the gradient and outline twice.
                if (e.ColumnIndex == -1 && e.RowIndex == -1)
                {
                    using (Brush GradientBrushfont = new System.Drawing.Drawing2D.LinearGradientBrush(e.CellBounds, System.Drawing.Color.Black, System.Drawing.Color.Black, LinearGradientMode.Vertical))
                    {
                        int leftpos = e.CellBounds.Left + 3;
                        int toppos = (e.CellBounds.Top + e.CellBounds.Height - 8) / 2;
                        Rectangle rect = new Rectangle(e.CellBounds.Location.X,
                        Convert.ToInt32(e.CellBounds.Location.Y + (e.CellBounds.Height - this.Font.Size) / 2.0f) - 1,
                        RowHeadersWidth - 1,
                        e.CellBounds.Height);
                        TextRenderer.DrawText(e.Graphics, "", this.Font, rect, System.Drawing.Color.Black, TextFormatFlags.Right);
                    }
                }
            }
            catch
            {

            }
        }
    }
}
