/*
 * Embeds an index query report as a borderless child form inside a user control, with a top panel
 * that toggles between expanded and collapsed. The types-group filter is filled from the active
 * node: a types root, a types group or, when neither is given, a new root for the active case.
 * Enter and a change to the hashes database both run the query again. OnClose must be called to
 * detach from the model event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TarpanNET.Controls;

namespace CommanderControlLib.Controls
{
	public class IndexViewControl : IndexReportControl
	{
		private LanneTra.NodesLogic.BaseContainerNode activeNode = null;
		SizeStateContext sizeStateContext = new SizeStateContext();
		private System.ComponentModel.IContainer components;
		public IndexViewControl()
			: this(null, false)
		{
		}
		public IndexViewControl(LanneTra.NodesLogic.StorageNode storageNodeToFilter, bool visibleBrowseTypes)
			: base(storageNodeToFilter)
		{
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.None;
			TopLevel = false;
			// KeyPreview lets Enter pressed in any child control reach IndexViewControl_KeyDown.
			KeyPreview = true;
			Dock = DockStyle.Fill;
			tabControl.Dock = DockStyle.None;
			panelTop.Dock = DockStyle.Top;
			panelSizeBtn.Visible = true;
			buttonBrowseTypes.Visible = visibleBrowseTypes;
			textBoxFilename.HintText = Common.Model.ResourceManager.GetHeader("IndexViewControl.textBoxFilename.Hint");
			textBoxMD5.HintText = Common.Model.ResourceManager.GetHeader("IndexViewControl.textBoxMD5.Hint");
			// Both heights are taken from the designer layout before CollapseTab first changes it.
			sizeStateContext.CollapsedHeight = textBoxFilename.Bounds.Top;
			sizeStateContext.ExpandedHeight = panelTop.Height;
			sizeStateContext.TabControlExpandedTop = 0;
			// The negative screen Y moves the tab control up by its on-screen offset when
			// collapsed.
			sizeStateContext.TabControlCollapsedTop = -tabControl.PointToScreen(System.Drawing.Point.Empty).Y;
			panelTop.Resize += new EventHandler(panelTop_Resize);
			buttonSize.Click += new EventHandler(buttonSize_Click);
			panelQueryControl.Resize += new EventHandler(panelQueryControl_Resize);
			this.KeyDown += new KeyEventHandler(IndexViewControl_KeyDown);
			LanneTra.Model.Model.MainModel.HashesDatabaseChanged += new LanneTra.Model.HashesDatabaseChangedDelegate(OnHashesDatabaseChanged);
			CollapseTab();
		}
		public void PlaceSelfToParentControl(UserControl parent)
		{
			parent.SuspendLayout();
			parent.Controls.Add(this);
			parent.ResumeLayout();
			Visible = true;
			this.BringToFront();
		}
		public void PlaceSelfToParentControl(UserControl parent, LanneTra.NodesLogic.BaseContainerNode activeNode)
		{
			this.activeNode = activeNode;
			BuildTypesGroups(this.activeNode);
			PlaceSelfToParentControl(parent);
		}

		/// <summary>
		/// Names that share an id are listed once, using whichever comes first when the dictionary
		/// is enumerated. For example, {Images:5, Pics:5, Docs:7} gives "Images; Docs" with ids [5,
		/// 7].
		/// </summary>
		private void BuildTypesGroups(LanneTra.NodesLogic.BaseContainerNode activeNode)
		{
			Dictionary<string, int> nodeList = new Dictionary<string, int>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			List<int> typeIDs = new List<int>();
			string delimitter = string.Empty;

			LanneTra.Nodes.Types.TypesRootNode trn = activeNode as LanneTra.Nodes.Types.TypesRootNode;
			LanneTra.Nodes.Types.TypesGroupNode tgn = activeNode as LanneTra.Nodes.Types.TypesGroupNode;
			if (trn != null)
			{
				nodeList = BuildNodesList(trn);
			}
			else
				if (tgn != null)
				{
					// A group with no children contributes only itself.
					if (tgn.Nodes.Count > 0)
					{
						nodeList = BuildNodesList(tgn);
					}
					else
					{
						nodeList = new Dictionary<string, int>();
						nodeList.Add(tgn.Name, tgn.Id);
					}
				}
				else
				{
					// With no types node given, a temporary root for the active case supplies the
					// groups and is disposed afterwards.
					using (LanneTra.Nodes.Types.TypesRootNode trn2 = new LanneTra.Nodes.Types.TypesRootNode(LanneTra.Model.Model.MainModel.ActiveCase.CaseNode))
					{
						nodeList = BuildNodesList(trn2);
					}
				}
			foreach (string name in nodeList.Keys)
			{
				int id = nodeList[name];
				if (!typeIDs.Contains(id))
				{
					sb.Append(delimitter + name);
					typeIDs.Add(id);
					delimitter = "; ";
				}
			}
			SetTypesGroups(sb.ToString(), typeIDs);
			// Every entry is checked only when the filter comes from the types root.
			if (trn != null)
			{
				SetCheckedAll(true);
			}
		}

		public void OpenThumbnails()
		{
			indexQueryControl.OpenThumbnails();
		}
		public void OnClose()
		{
			LanneTra.Model.Model.MainModel.HashesDatabaseChanged -= new LanneTra.Model.HashesDatabaseChangedDelegate(OnHashesDatabaseChanged);
			this.FormClosingActions();
		}

		private void IndexViewControl_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				Keys k = e.KeyCode;
				if (k == Keys.Enter)
				{
					QueryClick();
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void panelQueryControl_Resize(object sender, EventArgs e)
		{
			try
			{
				panelSizeBtn.Top = panelSizeBtn.Margin.Top;
				panelSizeBtn.Left = panelQueryControl.Width - panelSizeBtn.Width - panelSizeBtn.Margin.Right;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void panelTop_Resize(object sender, EventArgs e)
		{
			try
			{
				tabControl.Width = panelTop.Width;
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		void buttonSize_Click(object sender, EventArgs e)
		{
			try
			{
				// Flips between the two layouts, and each one records the new state in
				// sizeStateContext.
				switch (sizeStateContext.CurrentState)
				{
					case SizeState.Expanded:
						CollapseTab();
						break;
					case SizeState.Collapsed:
						ExpandTab();
						break;
				}
			}
			catch (Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}
		public void QueryClick()
		{
			indexQueryControl.QueryClick();
		}
		public IndexQueryControl InternalIndexQueryControl
		{
			get
			{
				return indexQueryControl;
			}
		}
		private void OnHashesDatabaseChanged(bool needUpdate)
		{
			if (InvokeRequired)
			{
				Invoke(new LanneTra.Model.HashesDatabaseChangedDelegate(Inv_OnHashesDatabaseChanged), new object[] { needUpdate });
			}
			else
			{
				Inv_OnHashesDatabaseChanged(needUpdate);
			}
		}
		private void Inv_OnHashesDatabaseChanged(bool needUpdate)
		{
			QueryClick();
		}
		private void CollapseTab()
		{
			sizeStateContext.CurrentState = SizeState.Collapsed;
			panelTop.Height = sizeStateContext.CollapsedHeight;
			// The collapsed layout always shows the first tab.
			tabControl.SelectedIndex = 0;
			tabControl.Top = sizeStateContext.TabControlCollapsedTop;
			tabControl.Appearance = TabAppearance.FlatButtons;
			buttonSize.Image = Common.ImageKeeper.GetImage("buttonDn.png");
		}
		private void ExpandTab()
		{
			sizeStateContext.CurrentState = SizeState.Expanded;
			panelTop.Height = sizeStateContext.ExpandedHeight;
			tabControl.Appearance = TabAppearance.Normal;
			tabControl.Top = sizeStateContext.TabControlExpandedTop;
			buttonSize.Image = Common.ImageKeeper.GetImage("buttonUp.png");
		}
		private Dictionary<string, int> BuildNodesList(LanneTra.NodesLogic.INode rootNode)
		{
			Dictionary<string, int> nodeList = new Dictionary<string, int>();
			BuildNodesListRec(rootNode.Nodes, ref nodeList);
			return nodeList;
		}
		/// <summary>
		/// Walks the tree depth first. A repeated name overwrites the earlier id. Nodes with Id
		/// 1000 are skipped together with their subtrees. The foreach casts each child to
		/// TypesGroupNode, so any other node type throws.
		/// </summary>
		private void BuildNodesListRec(LanneTra.NodesLogic.INodeCollection nodes, ref Dictionary<string, int> res)
		{
			foreach (LanneTra.Nodes.Types.TypesGroupNode node in nodes)
			{
				if (node.Id != 1000)
				{
					res[node.Name] = node.Id;
					BuildNodesListRec(node.Nodes, ref res);
				}
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

		enum SizeState
		{
			Expanded,
			Collapsed
		}
		/// <summary>
		/// A struct used as a field, so assignments through sizeStateContext change the stored copy
		/// in place.
		/// </summary>
		struct SizeStateContext
		{
			public int ExpandedHeight;
			public int CollapsedHeight;
			public int TabControlCollapsedTop;
			public int TabControlExpandedTop;
			public SizeState CurrentState;
		}
	}
}
