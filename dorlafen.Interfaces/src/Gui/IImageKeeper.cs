using System.Drawing;

namespace dorlafen.Interfaces.Gui
{
    /// <summary>
    /// Keeps the images shown by the interface.
    /// </summary>
    public interface IImageKeeper
    {
        /// <summary>
        /// The image kept under name.
        /// </summary>
        Image GetImage(string name);
    }
}
