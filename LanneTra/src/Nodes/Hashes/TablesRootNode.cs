/*
 * A tree node for one attached hash database: it opens a data provider for the database path,
 * lists the provider's groups as child TableNode nodes, shows read-only properties, and passes
 * group and MD5 commands on to the provider. The constructor derives the display name from the
 * path and hooks the property bag. It then calls UpdateProvider, which opens the provider unless
 * the parent denies the hash, and reads children only if that worked. The fields provider,
 * hashProperties and nodesReaded are kept in step by UpdateProvider, DisableProvider and Dispose.
 * The command methods use provider directly, so they need a connected node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using dorlafen.Interfaces.CaseDB;
using UtilsLib.PropertyUtils;
using LanneTra.Tasks;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Model;

namespace LanneTra.Nodes.Hashes
{
	public class TablesRootNode : DatabaseRootNode
	{
		private IDataProvider provider;
		private string name;
		private string urlName;
		private DatabaseType type;

		public TablesRootNode(INode parentNode, AttachedHash attachedHash,DatabaseType type)
			: base(parentNode, attachedHash)
		{
			this.type = type;
			// The file name is the text after the last backslash (or slash, as this system's paths
			// have). A path with neither, or one ending in one, is rejected.
			int index = attachedHash.Path.LastIndexOfAny(new char[] { '\\', '/' });

			if ((index == -1) || (index >= (attachedHash.Path.Length - 1)))
				throw new Exception("Invalid hashes database path : " + attachedHash.Path);

			// The pre-increment skips the separator: for "C:\db\hashes.db" index is 5, so
			// Substring(6) gives "hashes.db".
			name = attachedHash.Path.Substring(++index);
			// For example, an attached hash with Id 3 gets "Hash3".
			urlName = "Hash" + attachedHash.Id;

			// Property values are served by propertyBag_GetValue, and Dispose unhooks it again.
			propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);

			this.UpdateProvider();
			// Children are read at construction only when a provider was opened.
			if (provider != null)
				Read();
		}

		protected override IReader CreateReader()
		{
			return new TablesRootNodeReader(this);
		}

		internal class TablesRootNodeReader : BaseContainerNode.BaseContainerNodeReader
		{
			public TablesRootNodeReader(BaseContainerNode node) : base(node)
			{
			}
			
			protected override void ReadNodes()
			{
				TablesRootNode rootHNode = (TablesRootNode)this.node;
				// Clearing first keeps a re-read from listing the groups twice.
				node.Nodes.Clear();
				if (rootHNode.provider != null)
				{
					// Each group becomes a TableNode that shares this node's provider; with no
					// provider the node has no children.
					foreach (string tableName in rootHNode.provider.GetGroups())
					{
						node.Nodes.Add(new TableNode(node, tableName,rootHNode.provider));
					}
				}
			}
		}

		#region Properties
		/// <summary>
		/// Headers are looked up once for the type, not for each node.
		/// </summary>
		static string strCategory = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Category");
		static string strCategoryStored = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.CategoryStored");
		static string strPath = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Path");
		static string strGuid = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Guid");
		static string strLastModified = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.LastModified");
		#endregion properties
		
		#region rootTable overried properties

		public override string Name
		{
			get
			{
				return name;
			}
		}

		public override string IconName
		{
			get
			{
				if (provider != null)
				{
					// A Guid mismatch between the stored record and the opened database wins over
					// the NIST icon; with no provider the icon is always the inactive one.
					if (attachedHash.Guid != hashProperties.Guid)
						return "storage_wrong";
					if (type == DatabaseType.NIST)
						return "storage_nist";
					return "storage";
				}
				else
					return "storage_inactive";
			}
		}

		public override string URLName
		{
			get { return urlName; }
		}

		#endregion

		
		public override void Dispose()
		{
			base.Dispose();
			// The null checks let a repeated Dispose skip parts already released.
			if (provider != null)
			{
				provider.Dispose();
				provider = null;
			}
			if (propertyBag != null)
			{
				// Removing a fresh delegate works because delegates compare equal by target and
				// method.
				propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
				propertyBag.Properties.Clear();
				propertyBag = null;
			}
		}

		#region PropertyBag methods
		private void FillPropertyBag()
		{
			// Properties are rebuilt from scratch: when connected they hold the open database's
			// values under strCategory, and otherwise the stored attachedHash values under
			// strCategoryStored.
			propertyBag.Properties.Clear();

			if (provider != null)
			{
				AddProperty(strPath, strCategory, provider.DBPath);
				AddProperty(strGuid, strCategory, hashProperties.Guid);
				Object lastModified = hashProperties.LastModified;
				try
				{
					// If parsing fails the raw string is kept; a null value makes Parse throw,
					// stays null, and AddProperty turns it into "".
					lastModified = DateTime.Parse(hashProperties.LastModified);
				}
				catch {}
				AddProperty(strLastModified, strCategory, lastModified);
			}
			else
			{
				AddProperty(strPath, strCategoryStored, attachedHash.Path);
				AddProperty(strGuid, strCategoryStored, attachedHash.Guid);
				Object lastModified = attachedHash.LastModified;
				try
				{
					lastModified = DateTime.Parse(attachedHash.LastModified);
				}
				catch { }
				AddProperty(strLastModified, strCategoryStored, lastModified);			

			}
		}

		private void propertyBag_GetValue(object sender,PropertySpecEventArgs e)
		{
			try
			{
				// The value shown is the default stored in the spec by AddProperty.
				e.Value = e.Property.DefaultValue;
			}
			catch(Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
		}

		private void AddProperty(string name, string category, object val)
		{
			// Null becomes "" so that GetType works; the property type is the runtime type, such
			// as DateTime or string.
			if (val == null)
				val = "";
			PropertySpec spec = new PropertySpec(name, val.GetType(), category, "", val);

			spec.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
			propertyBag.Properties.Add(spec);
		}
		#endregion

		#region Provider managment
		/// <summary>
		/// Disable provider and clear propertybag
		/// </summary>
		public override void DisableProvider()
		{
			// The node is cleared and nodesReaded is set to true, the same state a failed open
			// leaves.
			if (provider != null)
			{
				hashProperties = null;
				provider.Dispose();
				provider = null;
			}
			Clear();
			nodesReaded = true;
			FillPropertyBag();
		}

		public void UpdateProvider()
		{
			if (provider != null)
			{
				hashProperties = null;
				provider.Dispose();
				provider = null;
			}
			try
			{
				// A parent of any other type throws an InvalidCastException, which the catch below
				// reports.
				if(!((HashesRootNode)this.Parent).Denied(attachedHash))
				{
					provider = Model.Model.MainModel.DataProviderManager.Open(attachedHash.Path);
					// If this throws, the catch disposes the provider just opened, so no half-open
					// provider is kept.
					hashProperties = provider.GetHashProperties();
					nodesReaded = false;
				}
			}
			catch (Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
				if (provider != null)
				{
					hashProperties = null;
					provider.Dispose();
					provider = null;
				}
				nodesReaded = true;
			}
			finally
			{
				// The properties and the update notice follow success, denial and failure alike.
				FillPropertyBag();
				OnUpdate();
			}
		}
		#endregion Provider mangment

		#region Commands

		public void AddGroup(string group)
		{
			// Like the other commands, this throws if provider is null.
			provider.AddGroup(group);
			BeginReRead();
		}

		public void AddGroupMD5(string group, string md5, string description)
		{
			// A single pair is wrapped so that one code path handles both overloads.
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add(md5, description);

			AddGroupMD5(group, dict);
		}

		public void AddGroupMD5(string group, Dictionary<string, string> md5DescriptionMap)
		{
			foreach (var md5Desc in md5DescriptionMap)
			{
				// Each MD5 is stored in the group, and the active case, if there is one, gets a
				// link tagged with the bit 1 << Id; for example, Id 3 gives 8.
				provider.AddGroupMD5(group, md5Desc.Key, md5Desc.Value);

				Model.Model.MainModel.ActiveCaseInterlockedAccess(delegate(Case _case)
				{
					if (_case != null)
						_case.Provider.AddExternalLink(md5Desc.Key, 1 << this.attachedHash.Id);
				});
			}

			// Notification and re-read happen once, after all pairs are added.
			Model.Model.MainModel.OnMd5Changed();
			BeginReRead();
		}		
		public override void UpdateLastModifiedProperty()
		{
			provider.UpdateLastModifiedProperty();
		}

		public void DeleteGroup(string group)
		{
			provider.DeleteGroup(group);
			Model.Model.MainModel.OnHashesDatabaseChanged();
			BeginReRead();
		}

		public void DeleteAllGroups()
		{
			provider.DeleteAllGroups();
			Model.Model.MainModel.OnHashesDatabaseChanged();
			BeginReRead();
		}

		public void RebalanceIndices()
		{
			provider.RebalanceIndices();
		}

		public override int CheckMd5(string md5)
		{
			return provider.CheckMd5(md5);
		}

		/// <summary>
		/// Updates hash properties of the provider for current node
		/// </summary>
		public override void UpdateHashProperties()
		{
			hashProperties = provider.GetHashProperties();	
		}

		public List<HashMd5Info> GetMD5Info(string md5)
		{
			return provider.GetMD5Info(md5);
		}

		public void Relink()
		{
			// Queues linking for this node alone, in partial-update mode, instead of running it
			// here.
			Model.Model.MainModel.TaskPool.Add(new IndexLinkingTask(0, new TablesRootNode[] { this },
				IndexLinkingTask.LinkingMode.PartialUpdate));
		}

		public override bool IsConnected
		{
			get { return provider != null; }
		}

		public IDataProvider DataProvider
		{
			get { return provider; }
		}

		public DatabaseType DatabaseType
		{
			get { return type; }
		}
		#endregion
	}
}
