using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib
{
    /// <summary>
    /// Keeps the program's icons and images by key, with the image lists that controls draw
    /// from. Images added at run time reach the lists at SyncronizeImageLists.
    /// </summary>
    public interface IImageKeeper : dorlafen.Interfaces.Gui.IImageKeeper
    {
        int GetIconIndex(string name);

        int GetIconIndexLarge(string name);

        Icon GetIcon(string name);

        ImageList SmallIconsList { get; }

        ImageList LargeIconsList { get; }

        ImageList CheckBoxesIconsList { get; }

        string AddNativeImage(byte[] imageData, ref bool added);

        void AddNativeIconBig(string key, byte[] imageData);

        void SyncronizeImageLists();
    }
}
