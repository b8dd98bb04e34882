namespace LanneTra.Nodes.Storage.Chrome
{
	using System.ComponentModel;

	using dorlafen.Interfaces;

	using UtilsLib.PropertyUtils;

	using LanneTra.NativeWrappers;
	using LanneTra.NodesLogic;
	using SessionsWrapper;

	[NodeType("Item")]
	[NodeType("Chrome")]
	public class ChromeKeywordsItemNode : StorageNode, ITextInfoNode
	{
		private string info = "";

		public ChromeKeywordsItemNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

		/// <summary>
		/// Shares the "Properties.Chrome." resource prefix with the other Chrome nodes so property
		/// headers resolve from the same keys.
		/// </summary>
		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.Chrome.";
			}
		}
		
		internal override string DefaultPropertyCategory
		{
			get 
			{
				return resourceManager.GetHeader("Properties.Category.ChromeKeywords");
			}
		}

		public override bool IsContainer
		{
			get
			{
				return false;
			}
		}

		public override string IconName
		{
			get
			{
				return "text";
			}
		}

		public override bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		protected override void ProcessStream(IStreamValue stream) 
		{
			// A "text_info" stream is kept as the node's text; every other stream goes to the base
			// handler, which fills the regular properties.
			if (stream.Name == "text_info") 
			{
				info = (string)stream.Value;
			}
			else 
			{
				base.ProcessStream(stream);
			}
		}

		public string TextInfo
		{
			get
			{ 
				return info;
			} 
		}

		public class ChromeKeywordsItemNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new ChromeKeywordsItemNode(parent, storage);
			}
		}
	}
}
