/*
 * Shows a lamp state by swapping the image of one docked picture box that stretches to fill the
 * control. Each setter replaces the image outright, so calls may come in any order, and the lamp
 * keeps no state beyond the last image assigned.
 */
using System.Drawing;
using System.Windows.Forms;
using Indicator.Properties;

namespace Indicator
{
    public partial class LEDIndicator : UserControl
    {
        
       #region Constructor
        public LEDIndicator()
        {
            InitializeComponent();
            // Assigns the same noff image the designer sets, so a new lamp looks exactly as it
            // does after SetGreenOff.
            pbox_LEDIndicator.Image = Resources.noff;
        }
       #endregion

       #region Method
        /// <summary>
        /// 设置绿灯,ON
        /// </summary>
        public void SetGreenOn()
        {
            pbox_LEDIndicator.Image = Resources.n1;
        }
        /// <summary>
        ///  设置绿灯,Off
        /// </summary>
        public void SetGreenOff()
        {
            pbox_LEDIndicator.Image = Resources.noff;
        }

        /// <summary>
        /// 设置红灯,ON
        /// </summary>
        public void SetRedOn()
        {
            pbox_LEDIndicator.Image = Resources.p1;
        }
        /// <summary>
        /// 设置黄色的indicator图像
        /// </summary>
        public void SetYellowOn()
        {
            pbox_LEDIndicator.Image = Resources.a1;
        }

        /// <summary>
        /// 设置灰色的indicator图像
        /// </summary>
        public void Setoff()
        {
            // Uses o1, which differs from the noff image that SetGreenOff assigns.
            pbox_LEDIndicator.Image = Resources.o1;
        }
        #endregion
    }
}
