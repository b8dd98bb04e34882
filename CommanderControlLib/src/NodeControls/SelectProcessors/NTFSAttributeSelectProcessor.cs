/*
 * Adds the hex and text viewers to the list the base storage processor builds. They are added for
 * binary attribute nodes and for any node that is not an NTFSAttributeNode; a non-binary attribute
 * keeps only the base viewers.
 */
using System.Collections.Generic;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// A binary NTFS attribute shows in the hex and text viewers.
    /// </summary>
    public class NTFSAttributeSelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> list = base.GetSelectViewers(node);
            NTFSAttributeNode attributeNode = node as NTFSAttributeNode;
            if (attributeNode == null || attributeNode.IsBinary)
            {
                list.Add(SelectViewer.Hex);
                list.Add(SelectViewer.Text);
            }
            return list;
        }
    }
}
