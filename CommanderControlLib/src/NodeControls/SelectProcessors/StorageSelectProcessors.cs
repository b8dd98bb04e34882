/*
 * Select processors that extend their base processor's viewer list. Registry security adds a
 * security viewer, and registry values add a hex or value viewer depending on whether the data is
 * binary. Email attachments add an email viewer on top of the file-stream viewers.
 */
using System.Collections.Generic;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
  public class RegSecuritySelectProcessor : StorageSelectProcessor
  {
    public override List<SelectViewer> GetSelectViewers(INode node)
    {
      List<SelectViewer> list = base.GetSelectViewers(node);
      list.Add(SelectViewer.RegSecurity);
      return list; 
    }
  }

  public class RegistryValueSelectProcessor : StorageSelectProcessor
  {
    public override List<SelectViewer> GetSelectViewers(INode node)
    {
      // The cast throws if this processor is given a node that is not a RegistryValueNode.
      RegistryValueNode valueNode = (RegistryValueNode)node;
      List<SelectViewer> list = base.GetSelectViewers(node);
      // Binary data gets the hex viewer and every other value gets the registry value viewer,
      // never both.
      if (valueNode.IsBinary)
        list.Add(SelectViewer.Hex);
      else
        list.Add(SelectViewer.RegValue);
      return list;
    }
  }

	public class EmailAttachmentSelectProcessor : FileStreamSelectProcessor
	{
		public override List<SelectViewer> GetSelectViewers(INode node)
		{
			List<SelectViewer> list = base.GetSelectViewers(node);
			list.Add(SelectViewer.Email);
			return list;
		}
	}
}
