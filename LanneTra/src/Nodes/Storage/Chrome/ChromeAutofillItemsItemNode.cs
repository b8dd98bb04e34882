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
	public class ChromeAutofillItemsItemNode : StorageNode, ITextInfoNode
	{
		/// <summary>
		/// Starts empty so TextInfo never returns null when the storage has no "text_info" stream.
		/// </summary>
		private string info = "";

		public ChromeAutofillItemsItemNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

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
				return resourceManager.GetHeader("Properties.Category.ChromeAutofillItems");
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
			// A "text_info" stream becomes the autofill text; all other streams go to the base
			// handler as ordinary properties.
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

		public class ChromeAutofillItemsItemNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new ChromeAutofillItemsItemNode(parent, storage);
			}
		}
	}
}
