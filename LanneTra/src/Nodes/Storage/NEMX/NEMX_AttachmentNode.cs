/*
 * Represents an NEMX attachment as a file node with its own reader and its own property handling.
 * A nested generator creates these nodes for storage. When the attachment turns out to have
 * children, the reader marks the owning message as a container. The no_content stream is stored in
 * a flag that NoContent exposes, and the numeric attach_method property is replaced by a localized
 * label before it reaches the base property code.
 */
namespace LanneTra.Nodes.Storage.NEMX
{
	using UtilsLib.PropertyUtils;
	using LanneTra.Nodes.Storage;
	using LanneTra.NodesLogic;
	using LanneTra.NativeWrappers;

	/// <summary>
	/// Класс NEMX_AttachmentNode
	/// </summary>
	[NodeType("Acquirable")]
	[NodeType("NEMX")]
	public class NEMX_AttachmentNode : DetectingFileNode
	{
		/// <summary>
		/// Set only from the no_content stream in ProcessStream; it stays false if that stream
		/// never arrives.
		/// </summary>
		private bool noContent;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		/// <param name="parent">родитель</param>
		/// <param name="storage">сторедж</param>
		public NEMX_AttachmentNode(INode parent, StorageWrapper storage) 
			: base(parent, storage)
		{
		}

		/// <summary>
		/// Создание читателя
		/// </summary>
		/// <returns>читатель</returns>
		protected override IReader CreateReader()
		{
			return new NEMX_AttachmentNodeReader(this);
		}

        internal override string PropertyResourcePrefics
        {
            get { return @"Properties.NEMX."; }
        }

        internal override string DefaultPropertyCategory
        {
            get { return resourceManager.GetHeader("Properties.Category.NEMX.Attachment"); }
        }

		#region StorageNodeGenerator

		/// <summary>
		/// Создатель узла
		/// </summary>
		public class NEMX_AttachmentNodeGenerator : IStorageNodeGenerator
		{
			/// <summary>
			/// Создание узла
			/// </summary>
			/// <param name="parent">родитель</param>
			/// <param name="storage">сторедж</param>
			/// <returns>узел</returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
                return new NEMX_AttachmentNode(parent, storage);
			}
		}

		#endregion StorageNodeGenerator

		/// <summary>
		/// Читатель
		/// </summary>
		internal class NEMX_AttachmentNodeReader : DetectingFileNodeReader
		{
			/// <summary>
			/// Конструктор по умолчанию
			/// </summary>
			/// <param name="storageNode">узел</param>
			public NEMX_AttachmentNodeReader(StorageNode storageNode) 
				: base(storageNode)
			{
			}

			/// <summary>
			/// Чтение дочерних узлов
			/// </summary>
			protected override void ReadNodes()
			{
				base.ReadNodes();

				lock (node.Nodes)
				{
					// Runs after the base class has filled the children. The attachment's
					// grandparent must be an NEMX_MessageNode, or the cast throws
					// InvalidCastException. With zero children the message is left unchanged.
					if (node.Nodes.Count > 0)
					{
						((NEMX_MessageNode)node.Parent.Parent).SetMessageAsContainer();
					}
				}
			}
		}

        protected override void ProcessStream(IStreamValue stream)
        {
            if (stream.Name == @"no_content")
            {
                // The stream value must be a boxed bool, or the cast throws. This stream is kept
                // from the base handling.
                noContent = (bool)stream.Value;
            }
            else
            {
                base.ProcessStream(stream);
            }
        }

        protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object prop = val;
            switch (propertyName)
            {
                case @"attach_method":
                    // Unboxes to uint, so the value must be a boxed uint or the cast throws. Codes
                    // 1 to 6 map to localized headers, so 5 gives the embedded_message label. Any
                    // other code, such as 7, becomes the text Unknown(7).
                    uint m = (uint)val;
                    switch (m)
                    {
                        case 1:
                            prop = resourceManager.GetHeader(@"Properties.NEMX.attach_method.by_value"); break;
                        case 2:
                            prop = resourceManager.GetHeader(@"Properties.NEMX.attach_method.by_reference"); break;
                        case 3:
                            prop = resourceManager.GetHeader(@"Properties.NEMX.attach_method.by_reference_resolve"); break;
                        case 4:
                            prop = resourceManager.GetHeader(@"Properties.NEMX.attach_method.by_reference_only"); break;
                        case 5:
                            prop = resourceManager.GetHeader(@"Properties.NEMX.attach_method.embedded_message"); break;
                        case 6:
                            prop = resourceManager.GetHeader(@"Properties.NEMX.attach_method.OLE"); break;
                        default:
                            prop = string.Format(@"Unknown({0})", m); break;
                    }
                    break;
            }

            // Every property goes through the base method; only attach_method has its value
            // replaced.
            return base.CreatePropertySpec(propertyName, category, prop);
        }
        
        public bool NoContent
        {
            get { return noContent; }
        }
    } // public class NEMX_AttachmentNode : DetectingFileNode
}
