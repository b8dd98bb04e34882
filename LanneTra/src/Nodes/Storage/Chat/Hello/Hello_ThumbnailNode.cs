/*
 * A leaf file node for Hello thumbnail images, with a nested generator that creates it from
 * storage. It keeps the type detection inherited from DetectingFileNode but turns off the
 * extension check.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Chat.Hello
{
	[NodeType("Acquirable")]
	public class Hello_ThumbnailNode : DetectingFileNode
	{
		public Hello_ThumbnailNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

		#region Metods override & other ...
		public override bool IsContainer { get { return false; } }
		public override string IconName
		{
			get
			{
				// Prefers the icon picked by detection and falls back to the generic "image" icon.
				if (detectedIconName != null) return detectedIconName;
				else return "image";
			}
		}

		/// <summary>
		/// Overload for DetectingFileNode, must return always false
		/// </summary>
		/// <returns>always false</returns>
		public override bool NeedExtensionCheck()
		{
			return false;
		}
		#endregion // end of Metods override & other ...
		internal override string PropertyResourcePrefics { get { return "Properties.Hello.thumbnail_"; } }

		#region node generator
		public class Hello_ThumbnailNodeGenerator : IStorageNodeGenerator
		{
			#region Realization of IStorageNodeGenerator
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new Hello_ThumbnailNode(parent, storage);
			}
			#endregion
		}
		#endregion
	}
}
