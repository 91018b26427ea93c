/*
 * Builds a window with an LEDIndicator above a status label, then calls the next of five indicator
 * methods each second and shows its name.
 */
using System;
using System.Windows.Forms;
using Indicator;

namespace IndicatorExample
{
    /// <summary>
    /// 示例：一个窗体上放一个LEDIndicator，每秒切换一次灯的状态，标签显示当前状态。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            LEDIndicator led = new LEDIndicator() { Dock = DockStyle.Fill };
            Label state = new Label() { Dock = DockStyle.Bottom, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
            Form form = new Form() { Text = "LEDIndicator", Width = 300, Height = 200 };
            // The indicator is added before the label because WinForms docks the last added
            // control first, so the label takes the bottom strip and the Fill control gets the
            // rest.
            form.Controls.Add(led);
            form.Controls.Add(state);

            // Paired by index with steps, so both arrays must keep the same order and length.
            string[] names = { "SetGreenOn", "SetRedOn", "SetYellowOn", "Setoff", "SetGreenOff" };
            Action[] steps = { led.SetGreenOn, led.SetRedOn, led.SetYellowOn, led.Setoff, led.SetGreenOff };
            int step = 0;
            Timer timer = new Timer() { Interval = 1000 };
            timer.Tick += (s, e) =>
            {
                steps[step]();
                state.Text = names[step];
                step = (step + 1) % steps.Length;
            };
            timer.Start();
            Application.Run(form);
        }
    }
}
