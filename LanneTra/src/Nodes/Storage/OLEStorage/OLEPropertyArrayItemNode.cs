using System;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.OLEStorage
{
	/// <summary>
	/// Property Array item of OLE structured storage file.
	/// </summary>
	[NodeType("OLE")]
	public class OLEPropertyArrayItemNode : StorageNode
	{
		#region Class Data
		// Переменная, хранящая тип соответствующего массива.
		private string varType = "";
		
		// Переменная хранит значение элемента массива в виде строки.
		private string strValue = "";

		#endregion

		#region Ctor
		/// <summary>
        /// Creates Property Array item of OLE structured storage file.OLE Property Array item.
        /// </summary>
        /// <param name="parent">Ссылка на родительский узел.</param>
        /// <param name="storage">Экземпляр класса StorageWrapper.</param>
		public OLEPropertyArrayItemNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
			// The base constructor has already processed the node's streams, so CheckStrValue
			// converts the streamed value.
			OLEPropertyNode.CheckStrValue(varType, ref strValue);
			// Reads the children at once.
			Read();
        }
		#endregion

		#region Properties
		/// <summary>
        /// Возвращает имя иконки ноды.
        /// </summary>
		public override string IconName
        {
            get { return "property"; }
		}

		/// <summary>
		/// Возвращает признак наличия дочерних нод.
		/// </summary>
		public override bool IsContainer
		{
			get
			{
				lock (nodes)
				{
					// Reads on first access so the child count is known.
					if (!NodesReaded)
					{
						Read();
					}
					return nodes.Count > 0;
				}
			}
		}

		/// <summary>
		/// Возвращает тип соответствующего массива.
		/// </summary>
		public string VarType
		{
			get { return varType; }
		}

		/// <summary>
		/// Возвращает значение элемента массива в виде строки.
		/// </summary>
		public string StrValue
		{
			get { return strValue; }
		}
		#endregion
		
		#region Service Methods
		/// <summary>
        /// Каждый StreamValue полученный с натива обрабатывает в соответствии
		/// со значением его имени.
        /// </summary>
        /// <param name="stream">Значение потока.</param>
        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)

            {
                case "property_var_type":
					// Both stream values must be strings, or the cast throws.
					varType = (string)stream.Value;
            		break;
                case "property_string_value":
                    strValue = (string)stream.Value;
					break;
                default:
                    base.ProcessStream(stream);
                    break;
            }
		}
		#endregion

		#region innerClasses
		public class OLEPropertyArrayItemNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new OLEPropertyArrayItemNode(parent, storage);
            }
        }
        #endregion
    }
}
