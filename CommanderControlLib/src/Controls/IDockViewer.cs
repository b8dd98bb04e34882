using WeifenLuo.WinFormsUI.Docking;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// A docked viewer of the selected node, such as the hex, text, file or thumbnail viewer; the
    /// dock view processor brings the one the user chose last to the front.
    /// </summary>
    public interface IDockViewer : IDockContent
    {
    }
}
