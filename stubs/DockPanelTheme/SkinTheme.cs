// Stand-in for a DockPanelSuite theme package, which no registry serves for DockPanelSuite 3.1.1: a theme
// that carries the skin built in MainFrame.Designer.cs and borrows the factories, palette, images and
// painting of the dock panel's built-in default theme, so that windows dock and show. Tab strips are not
// drawn by it, nor auto-hide tabs; that is this stand-in's limit.
using System.Reflection;
using WeifenLuo.WinFormsUI.Docking;

namespace BatteryView.Stubs
{
    public class SkinTheme : ThemeBase
    {
        public SkinTheme(DockPanelSkin skin)
        {
            ThemeBase defaultTheme = new DockPanel().Theme;
            Skin = skin;
            ColorPalette = defaultTheme.ColorPalette;
            ImageService = defaultTheme.ImageService;
            PaintingService = defaultTheme.PaintingService;
            foreach (PropertyInfo property in typeof(DockPanelExtender).GetProperties())
            {
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(Extender, property.GetValue(defaultTheme.Extender, null), null);
                }
            }
            Extender.AutoHideStripFactory = new HiddenAutoHideStripFactory(defaultTheme.Extender.AutoHideStripFactory);
        }

        /// <summary>
        /// The default theme's auto-hide strip covers the whole panel and, on Mono, paints over the
        /// side and bottom windows; this stand-in keeps the strip hidden (it draws no auto-hide tabs).
        /// </summary>
        private class HiddenAutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            private readonly DockPanelExtender.IAutoHideStripFactory _factory;

            public HiddenAutoHideStripFactory(DockPanelExtender.IAutoHideStripFactory factory)
            {
                _factory = factory;
            }

            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                AutoHideStripBase strip = _factory.CreateAutoHideStrip(panel);
                strip.Visible = false;
                strip.VisibleChanged += (s, e) => strip.Visible = false;
                return strip;
            }
        }
    }
}
