// Stand-in for the third-party LabelGradient control, which no package registry serves: a label that
// paints a linear gradient from GradientColorOne to GradientColorTwo behind its text. Only the members
// the program uses are here.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LabelGradient
{
    public class LabelGradient : Label
    {
        private Color _gradientColorOne = Color.White;
        private Color _gradientColorTwo = Color.White;

        public Color GradientColorOne
        {
            get { return _gradientColorOne; }
            set { _gradientColorOne = value; Invalidate(); }
        }

        public Color GradientColorTwo
        {
            get { return _gradientColorTwo; }
            set { _gradientColorTwo = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, _gradientColorOne, _gradientColorTwo, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
