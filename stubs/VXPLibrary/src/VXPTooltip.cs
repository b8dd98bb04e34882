// Stand-in for the VXPLibrary ActiveX tooltip interface (VXPTooltip): only what the code calls.
namespace VXPLibrary
{
    /// <summary>
    /// Tooltip window that shows an HTML text at a screen point.
    /// </summary>
    public interface VXPTooltip
    {
        VXPTooltipTheme Theme { get; set; }
        /// <summary>
        /// Fade-out time; 0 hides at once.
        /// </summary>
        int FadeHide { get; set; }
        /// <summary>
        /// Fade-in time; 0 shows at once.
        /// </summary>
        int FadeShow { get; set; }
        /// <summary>
        /// When false the tooltip stays until Hide is called.
        /// </summary>
        bool Autohide { get; set; }
        VXPHtml html { get; }
        void ShowAt(short x, short y);
        void Hide(bool immediately);
        void Destroy();
    }

    /// <summary>
    /// Look of the tooltip window.
    /// </summary>
    public enum VXPTooltipTheme
    {
        vttThemeNorton
    }
}
