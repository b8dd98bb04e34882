// Stand-in for the DockPanelSuite.ThemeVS2005 package's VS2005Theme: not a renderer of its own; plain text tabs and
// captions (PlainPaneParts.cs), and the panel's built-in plain parts (indicators, splitters, auto-hide strip) handed to
// DockPanelSuite 3, which refuses to dock without a theme.
namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// A dock panel theme made of the parts DockPanelSuite's own default theme holds.
    /// </summary>
    public class VS2005Theme : ThemeBase
    {
        public VS2005Theme()
        {
            DockPanelExtender parts;
            using (DockPanel panel = new DockPanel())
            {
                parts = panel.Theme.Extender;
            }
            Extender.DockPaneStripFactory = new PlainPaneStripFactory();
            Extender.DockPaneCaptionFactory = new PlainPaneCaptionFactory();
            Extender.AutoHideStripFactory = parts.AutoHideStripFactory;
            Extender.AutoHideWindowFactory = parts.AutoHideWindowFactory;
            Extender.DockIndicatorFactory = parts.DockIndicatorFactory;
            Extender.PaneIndicatorFactory = parts.PaneIndicatorFactory;
            Extender.PanelIndicatorFactory = parts.PanelIndicatorFactory;
            Extender.DockOutlineFactory = parts.DockOutlineFactory;
            Extender.DockPaneSplitterControlFactory = parts.DockPaneSplitterControlFactory;
            Extender.WindowSplitterControlFactory = parts.WindowSplitterControlFactory;
            Extender.DockWindowFactory = parts.DockWindowFactory;
        }
    }
}
