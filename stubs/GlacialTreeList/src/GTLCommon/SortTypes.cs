// Stand-in for GlacialComponents' GTLCommon sort kinds: only what the code calls.
namespace GlacialComponents.Controls.GTLCommon
{
    /// <summary>
    /// How a column sorts its nodes; the tree keeps the order the nodes were added in.
    /// </summary>
    public enum SortTypes
    {
        None
    }
}
