/*
 * Narrows a node collection by file extension. Nodes that are not NFS files pass through
 * unchanged, while NFS file nodes are kept only when their FilePath extension matches the filter.
 */
using System;
using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.Reports;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Nodes.Storage.NFS
{
	public class NFSNodesFilter : INodeFilter
	{
		private Parsers.FileFilter fileFilter;
	
		public NFSNodesFilter(Parsers.FileFilter fileFilter)
		{
			this.fileFilter = fileFilter;
		}

		#region INodeFilter Members

		public INodeCollection FilterNodes(INodeCollection nodes)
		{
			INodeCollection nd = new INodeCollection();

			NFSFileNode fileNode;
			foreach(INode node in nodes)
			{
				fileNode = node as NFSFileNode;
				if(fileNode != null)
				{
					try
					{
						System.IO.FileInfo info = new System.IO.FileInfo(fileNode.FilePath);
						// Case-insensitive match with the dot added to the filter, e.g. filter
						// "TXT" and path "a.txt" both give ".txt". A node whose path FileInfo
						// rejects is reported to the model and left out.
						if(info.Extension.ToLower() == "." + fileFilter.Extension.ToLower())
							nd.Add(node);
					}
					catch(Exception ex)
					{
						Model.Model.MainModel.OnProcessException(ex);
					}
				}
				else
					nd.Add(node);
			}
			return nd;
		}

		#endregion

		public override string ToString()
		{
			return fileFilter.ToString();
		}
	}

}
