/*
 * A storage file node that differs from its base only by showing the "text" icon; the nested
 * generator implements IStorageNodeGenerator so a parent and storage wrapper can be turned into
 * such a node.
 */
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Converted
{
  public class ConvertedTextFileNode : StorageFileNode
  {
    public ConvertedTextFileNode(NodesLogic.INode parent, StorageWrapper storage)
      : base(parent, storage)
    {
    }

    public override string IconName
    {
      get
      {
        return "text";
      }
    }

    public class ConvertedTextFileNodeGenerator : NodesLogic.IStorageNodeGenerator
    {
      #region IStorageNodeGenerator Members

      public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
      {
        return new ConvertedTextFileNode(parent, storage);
      }

      #endregion
    }
  }
}
