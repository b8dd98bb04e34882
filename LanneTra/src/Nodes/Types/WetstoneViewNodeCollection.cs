/*
 * Builds a parentless container whose children are all created up front, one WetstoneViewNode per
 * record, and which has no reader, no property bag and a name read once from resources.
 */
using System;

using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using UtilsLib.PropertyUtils;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Types
{
	[NodeType( "Index" )]
	public class WetstoneViewNodeCollection : BaseContainerNode
	{
		/// <summary>
		/// Loaded once by the static initializer and shared by all instances.
		/// </summary>
		private static string strName = resourceManager.GetHeader( "Nodes.ReportResultsNode.Name" );
		private bool hasThumbnails = false;

		public WetstoneViewNodeCollection( System.Collections.ArrayList viewRecords )
			: base( null )
		{
			// Child nodes are numbered from 1 in record order.
			int seqNumber = 0;
			// The foreach casts each item to WetstoneViewRecord, so any other item type throws
			// InvalidCastException.
			foreach( WetstoneViewRecord viewRecord in viewRecords )
				base.nodes.Add( new WetstoneViewNode( this, viewRecord, ++seqNumber ) );
			// Marked as read, so nothing tries to load children through the null reader.
			this.nodesReaded = true;
		}

		public bool HasThumbnails
		{
			get
			{
				return hasThumbnails;
			}
		}

		protected override IReader CreateReader()
		{
			return null;
		}

		public override NodeCategory Category
		{
			get
			{
				return NodeCategory.Types;
			}
		}

		public override String IconName
		{
			get
			{
				return "indexreport";
			}
		}

		public override PropertyBag PropertyBag
		{
			get
			{
				return null;
			}
		}

		public override string Name
		{
			get
			{
				return strName;
			}
		}
	}
}
