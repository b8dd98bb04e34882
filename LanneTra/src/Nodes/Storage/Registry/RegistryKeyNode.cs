using System;
using System.Collections.Generic;
using System.Xml.XPath;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.Registry
{
    /// <summary>
    /// Реализует узел раздела реестра в Evidence Tree.
    /// </summary>
    [NodeType("RegistryKey")]
    [NodeType("Registry")]
    public class RegistryKeyNode : StorageNode, IGridNode
    {
		/// <summary>
		/// Делегат добавления дополнительной информации о безопасности в узел раздела реестра при его чтении.
		/// </summary>
		/// <param name="node">Узел раздела реестра.</param>
		public delegate void AddSecurityInfoDelegate(RegistryKeyNode node);
		/// <summary>
		/// Событие добавления дополнительной информации о безопасности к узлу раздела реестра при его чтении.
		/// </summary>
		public event AddSecurityInfoDelegate AddSecurityInfoEvent;

		/// <summary> Список имен столбцов со свойствами ключа </summary>
		List<String> propertiesColumnsNames = new List<String>();
		/// <summary> Смещение в секторе ключей безопасности для раздела реестра </summary>
		String securityKeyOffset = "";
		/// <summary> Хэш раздела реестра </summary>
		String keyHash = "";
		/// <summary> Количество дочерних разделов </summary>
		UInt32 subkeysNumber;
		/// <summary> Узел DACL, содержащий список ACE разного типа. </summary>
		private RegistrySecurityNode daclNode = null;
		/// <summary> Узел SACL, содержащий список ACE разного типа. </summary>
		private RegistrySecurityNode saclNode = null;

		/// <summary> Список имен столбцов со свойствами ключа групп </summary>
		List<String> propertiesHashListColumnsNames = new List<String>();
		/// <summary> Массив имен свойств ключа групп </summary>
		static string[] propertiesHashListNames = new string[] {"key_name", 
																   "key_index", 
																   "key_hash"};
		/// <summary> Группированный ли список </summary>
		private Boolean listHashRet = false;

		/// <summary>
		/// Конструктор .
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="storage">Хранилище.</param>
        /// <param name="_propertiesColumnsNames"></param>
		public RegistryKeyNode(INode parent, StorageWrapper storage, List<string> _propertiesColumnsNames) : base(parent, storage)
		{
			// Header lists for both views are built when the node is created;
			// PropertiesColumnsNames chooses one according to IsHashView.
			foreach (String propertyName in propertiesHashListNames)
			{
				propertiesHashListColumnsNames.Add(BaseContainerNode.resourceManager.GetHeader("Properties.Registry." + propertyName));
			}

			foreach (string columnName in _propertiesColumnsNames)
			{
				propertiesColumnsNames.Add(BaseContainerNode.resourceManager.GetHeader("Properties.Registry." + columnName));
			}
		}

        /// <summary>
        /// 
        /// </summary>
		public override Boolean CanBeIndexed
		{	// Don't show results from indexing. Registry Key are unique for sure.
			get { return false;  }
		}

		/// <summary>
		/// Создает Reader.
		/// </summary>
		/// <returns> Reader.</returns>
		protected override IReader CreateReader()
		{
			return new RegistryKeyNodeReader(this);
		}

		#region Generator

		/// <summary>
		///  Класс RegKeyNodeGenerator.
		/// </summary>
				public class RegKeyNodeGenerator : IStorageNodeGenerator
		{
			// Массив имен столбцов свойств ключа
			private static List<string> propertiesColumnsNames;
			// Массив имен свойств ключа
			private static string[] propertiesNames = new string[] 
																	{
																		"key_name", 
																		"val_type", 
																		"val_data"};
			/// <summary>
			/// Создает RegKeyNodeGenerator.
			/// </summary>
			static RegKeyNodeGenerator()
			{
				propertiesColumnsNames = new List<string>();

				foreach (string propertyName in propertiesNames)
				{
					// The generator stores raw property names; each node turns them into headers
					// through the resource manager.
					propertiesColumnsNames.Add(propertyName);
				}
			}
		
            /// <summary>
            /// 
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="storage"></param>
            /// <returns></returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new RegistryKeyNode(parent, storage, propertiesColumnsNames);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Внутренний класс, реализующий чтение узла в отдельном потоке.
		/// </summary>
		internal class RegistryKeyNodeReader : StorageNodeReader
		{
			public RegistryKeyNodeReader(StorageNode storageNode) : base(storageNode)
			{
			}

			/// <summary>
			/// 
			/// </summary>
			protected override void ReadNodes()
			{
				RegistryKeyNode nodeStorage = (RegistryKeyNode)storageNode;

				// Once the node is marked read, later reads do nothing, so the DACL and SACL
				// search and the event run only once per read.
				if (nodeStorage.nodesReaded)
					return;

				base.ReadNodes();

				lock (node.Nodes)
				{
					// Every child must be a StorageNode, or the foreach cast throws. A child with
					// a DACL or SACL storage type must be a RegistrySecurityNode.
					foreach (StorageNode childNode in node.Nodes)
					{
						// Find nodes with special DACL and SACL type. Will be search only once
						if (childNode.StorageType == "Registry/DACL")
						{
							nodeStorage.daclNode = (RegistrySecurityNode)childNode;
						}
						else if (childNode.StorageType == "Registry/SACL")
						{
							nodeStorage.saclNode = (RegistrySecurityNode)childNode;
						}
					}

					// Raised while the Nodes lock is held, so handlers run with the child list
					// locked.
					if (nodeStorage.AddSecurityInfoEvent != null)
					{
						nodeStorage.AddSecurityInfoEvent(nodeStorage);
					}
				}
			}
		}

        /// <summary>
        /// 
        /// </summary>
		public override string IconName
		{
			get { return "folder"; }
		}

		/// <summary>
		/// Префикс имени ресурса для имен свойств.
		/// </summary>
		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.Registry.";
			}
		}

		/// <summary>
		/// Обработать поток.
		/// </summary>
		/// <param name="stream"></param>
		protected override void ProcessStream(IStreamValue stream)
		{
			switch (stream.Name)
			{
				case "sk_record_offset":
					securityKeyOffset = stream.Value.ToString();
					break;

				case "key_hash":
					keyHash = stream.Value.ToString();
					break;

				case "number_of_subkeys":
					// Throws if the value text is not a non-negative number that fits in 32 bits.
					subkeysNumber = Convert.ToUInt32(stream.Value.ToString());
					break;

				default:
					base.ProcessStream(stream);
					break;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public ISortingValueCreator SortingValueCreator
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Возвращает имена столбцов свойств.
		/// </summary>
		public IEnumerable<String> PropertiesColumnsNames
		{
			get
			{
				return listHashRet ? propertiesHashListColumnsNames : propertiesColumnsNames;
				
			}
		}

		/// <summary>
		/// Возвращает Значение смещения в секторе дескриптора секьюрити для раздела реестра
		/// </summary>
		public String SecurityKeyOffset
		{
			get
			{
				return securityKeyOffset;
			}
		}

		/// <summary>
		/// Возвращает хэш раздела реестра
		/// </summary>
		public String KeyHash
		{
			get
			{
				return keyHash; 
			}
		}

		/// <summary>
		/// Возвращает количество дочерних разделов ключей реестра
		/// </summary>
		public UInt32 NumberOfSubKeys
		{
			get
			{
				return subkeysNumber;
			}
		}

		/// <summary>
		/// Возвращает DACL раздела
		/// </summary>
		public INode DACLNode
		{
			get
			{
				// A missing DACL triggers a synchronous read of the key. The result is null when
				// the key has no DACL child. The child is also read before it is returned.
				if (daclNode == null)
				{
					Read();
					if (daclNode == null)
						return null;
				}

				daclNode.Read();

				return daclNode;
			}
		}

		/// <summary>
		/// Возвращает SACL раздела
		/// </summary>
		public INode SACLNode
		{
			get
			{
				// Behaves the same way as DACLNode, but for the SACL child.
				if (saclNode == null)
				{
					Read();
					if (saclNode == null)
						return null;
				}
				saclNode.Read();
				
				return saclNode;
			}
		}

		/// <summary> Группированный ли список </summary>
		/// <value> true - группированный, false - нет. </value>
		public Boolean IsHashView
		{
			set
			{
				listHashRet = value;
			}
			get
			{
				return this.listHashRet;
			}
		}
	}
}
