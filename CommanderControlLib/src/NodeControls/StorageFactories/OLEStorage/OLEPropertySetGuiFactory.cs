/*
 * Opens OLE property-set nodes in a PropertySetView, building a new view for each call.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.Views;

namespace CommanderControlLib.NodeControls.StorageFactories.OLEStorage
{
  public class OLEPropertySetGuiFactory : StorageGuiFactory
  {
    public override BaseView CreateView(INode node)
    {
      return new PropertySetView(node);
    }
  }
}
