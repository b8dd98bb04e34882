using LanneTra.Nodes.Hashes;

namespace CommanderControlLib.Views
{
    /// <summary>
    /// Shows the properties of a Wetstone group: its name, description, version and count.
    /// </summary>
    public class WetstoneView : PropertySetView
    {
        public WetstoneView(WetstoneNode node)
            : base(node)
        {
        }
    }
}
