using System;
using System.Collections.Generic;
using System.Windows.Forms;

using dorlafen.Interfaces.CaseDB;
using GlacialComponents.Controls.GlacialTreeList;
using LanneTra.Tasks.Helpers;
using CommanderControlLib.Controls.Search.Nodes;

namespace CommanderControlLib.Controls.Search
{
	/// <summary>
	/// Shows one page of the results of a search processor as a tree: a node per found item,
	/// under it the streams with hits, under them the hit positions.
	/// </summary>
	public class SearchResultsControl : UserControl
	{
		/// <summary>
		/// Carries the text of the hits count label
		/// </summary>
		public class HitsCountChangedEventArgs : EventArgs
		{
			private string text;

			public HitsCountChangedEventArgs( string text )
			{
				this.text = text;
			}

			public string Text
			{
				get { return text; }
			}
		}

		private GlacialTreeList treeList = new GlacialTreeList();
		private ContextMenuStrip contextMenu = new ContextMenuStrip();
		private ToolStripMenuItem menuExport;
		private ISearchProcessor searchProcessor;
		private int itemsOnPage = 100;
		private bool emailExportEnabled;
		private List<Type> usedSearchParamsTypes = new List<Type>();

		public event EventHandler<HitsCountChangedEventArgs> HitsCountChanged;

		public SearchResultsControl()
		{
			treeList.Dock = DockStyle.Fill;
			// One column holds each node's text; a tree list with no column shows no rows.
			treeList.Columns.Add( new GTLColumn() );
			treeList.Columns[0].Width = 600;
			treeList.HeaderVisible = false;
			treeList.BeforeExpand += new GTLEventHandler( treeList_BeforeExpand );
			menuExport = new ToolStripMenuItem( Common.ResourceManager.GetHeader( "SearchControl.Export" ), null, new EventHandler( menuExport_Click ) );
			contextMenu.Items.Add( menuExport );
			treeList.ContextMenuStrip = contextMenu;
			Controls.Add( treeList );
		}

		#region Properties

		public int ItemsOnPage
		{
			get { return itemsOnPage; }
			set { itemsOnPage = value; }
		}

		public SelectedGTLTreeNodeCollection SelectedNodes
		{
			get { return treeList.SelectedNodes; }
		}

		/// <summary>
		/// The selected found items; a selected stream or position counts as its item.
		/// </summary>
		public List<SearchResultTreeNode> SelectedResultNodes
		{
			get
			{
				List<SearchResultTreeNode> result = new List<SearchResultTreeNode>();
				foreach( GTLTreeNode node in treeList.SelectedNodes )
				{
					GTLTreeNode n = node;
					while( n != null && !( n is SearchResultTreeNode ) )
						n = n.ParentNode;
					if( n != null && !result.Contains( (SearchResultTreeNode)n ) )
						result.Add( (SearchResultTreeNode)n );
				}
				return result;
			}
		}

		/// <summary>
		/// Filled by SearchControl with the parameter types of the shown search tabs.
		/// </summary>
		public List<Type> UsedSearchParamsTypes
		{
			get { return usedSearchParamsTypes; }
		}

		public bool ExportEnabled
		{
			get { return menuExport.Enabled; }
			set { menuExport.Enabled = value; }
		}

		/// <summary>
		/// True while the searched node holds e-mail databases, whose results can go to the e-mail
		/// export.
		/// </summary>
		public bool EmailExportEnabled
		{
			get { return emailExportEnabled; }
			set { emailExportEnabled = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows the results of searchProcessor from the first page; null clears the list.
		/// </summary>
		public void SetSearchProcessor( ISearchProcessor searchProcessor )
		{
			if( this.searchProcessor != null )
				this.searchProcessor.SearchResultsAdded -= new SearchResultDelegate( searchProcessor_SearchResultsAdded );
			this.searchProcessor = searchProcessor;
			if( searchProcessor != null )
				searchProcessor.SearchResultsAdded += new SearchResultDelegate( searchProcessor_SearchResultsAdded );
			ShowSearchResultsPage( 0 );
		}

		/// <summary>
		/// Shows the results pageNumber * ItemsOnPage .. (pageNumber + 1) * ItemsOnPage - 1.
		/// </summary>
		public void ShowSearchResultsPage( int pageNumber )
		{
			ClearNodes();
			if( searchProcessor != null )
			{
				List<SearchResultData> page = new List<SearchResultData>();
				int lastId = 0;
				for( int i = 0; i <= pageNumber; ++i )
				{
					page.Clear();
					searchProcessor.GetResults( lastId, itemsOnPage, delegate( object arg )
					{
						TaskData data = (TaskData)arg;
						lastId = data.Id;
						page.Add( SearchResultData.Deserialize( data.Data ) );
					} );
					if( page.Count == 0 )
						break;
				}
				foreach( SearchResultData srd in page )
					treeList.Nodes.Add( new SearchResultTreeNode( srd ) );
			}
			OnHitsCountChanged();
		}

		private void ClearNodes()
		{
			foreach( GTLTreeNode node in treeList.Nodes )
			{
				ICleanableNode cleanable = node as ICleanableNode;
				if( cleanable != null )
					cleanable.ClearResources();
			}
			treeList.Nodes.Clear();
		}

		private void OnHitsCountChanged()
		{
			if( HitsCountChanged != null )
				HitsCountChanged( this, new HitsCountChangedEventArgs( searchProcessor == null ? "" : searchProcessor.HitsCount.ToString() ) );
		}

		#endregion

		#region Event handling

		/// <summary>
		/// Results arrive on the search's thread; they fill the first page as they come.
		/// </summary>
		private void searchProcessor_SearchResultsAdded( List<SearchResultData> addedResults )
		{
			BeginInvoke( new MethodInvoker( delegate
			{
				foreach( SearchResultData srd in addedResults )
					if( treeList.Nodes.Count < itemsOnPage )
						treeList.Nodes.Add( new SearchResultTreeNode( srd ) );
				OnHitsCountChanged();
			} ) );
		}

		private void treeList_BeforeExpand( object source, GTLEventArgs args )
		{
			try
			{
				SubUrlTreeNode subUrlNode = args.TreeNode as SubUrlTreeNode;
				if( subUrlNode != null )
					subUrlNode.FillInChilds();
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex );
			}
		}

		private void menuExport_Click( object sender, EventArgs e )
		{
			try
			{
				List<SearchResultData> data = new List<SearchResultData>();
				foreach( SearchResultTreeNode node in SelectedResultNodes )
					data.Add( node.Data );
				Common.ExplorerManager.OnExportSearchResults( data );
			}
			catch( Exception ex )
			{
				Common.ExplorerManager.OnProcessException( ex );
			}
		}

		#endregion
	}
}
