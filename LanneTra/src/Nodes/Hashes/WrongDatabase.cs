/*
 * Stands in the node tree for an attached hash database that is shown as inactive. It reports
 * itself as not connected, not valid and unchanged, accepts every MD5 check, and ignores provider
 * and property updates. The constructor takes the display name from the database path, builds
 * URLName from the database Id, and fills a read-only property grid with path, GUID and
 * last-modified values. propertyBag_GetValue serves those values back from each property's default
 * value.
 */
using System;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using System.ComponentModel;
using LanneTra.Sessions;
using LanneTra.Model;

namespace LanneTra.Nodes.Hashes
{
	/// <summary>
	///  Special "wrong" database node.
	/// </summary>
	public class WrongDatabase : DatabaseRootNode
	{
		// Node core members

		#region private members
		string name;
		string urlName;
		#endregion

		// Strings displayed in the grid for this node
		#region strings (used by properties display)
		private static string strCategory = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Category");
		private static string strCategoryStored = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.CategoryStored");
		private static string strPath = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Path");
		private static string strGuid = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.Guid");
		private static string strLastModified = resourceManager.GetHeader("Nodes.TablesRootNode.Properties.LastModified");
		#endregion

		// Construction/destruction
		public WrongDatabase(INode parentNode, AttachedHash attachedHash)
			: base(parentNode, attachedHash)
		{
			// Extract the base (filename only) name from the full database path
            int indexSlash = attachedHash.Path.LastIndexOfAny(new char[] { '\\', '/' });
			// Throws when the path has no separator or ends with one. For example,
			// "C:\db\hashes.db" gives the name "hashes.db", while "C:\db\" throws because its last
			// slash is the final character.
			if (indexSlash == -1 || indexSlash >= attachedHash.Path.Length - 1)
				throw new Exception("Invalid hashes database path : " + attachedHash.Path);
            name = attachedHash.Path.Substring(indexSlash + 1);
            // For example, Id 5 gives "Hash5".
            urlName = "Hash" + attachedHash.Id;

			// Dispose removes this same handler from the bag.
			propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
			FillPropertyBag();      // Insert properties into nodes propertybag
			OnUpdate(); // NodesLogic it is necessary for refresh grid
		}

		public override void Dispose()
		{
			base.Dispose();
			// The null check makes a second Dispose skip the bag teardown.
			if (propertyBag != null)
			{
				propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
				propertyBag.Properties.Clear();
				propertyBag = null;
			}
		}
		#region AttachedDatabaseNode Members
		public override NodeCategory Category
		{
			get { return NodeCategory.Hashes; }
		}
		public override String Name
		{
			get { return name; }
		}
		public override String URLName
		{
			get { return urlName; }
		}
		public override string IconName
		{
			get { return "storage_inactive"; }
		}
		private void FillPropertyBag()
		{
			propertyBag.Properties.Clear();
			AddProperty(strPath, strCategoryStored, attachedHash.Path);
			AddProperty(strGuid, strCategoryStored, attachedHash.Guid);
			{
				// Falls back to the raw string when DateTime.Parse throws, so the grid shows a
				// DateTime only when the stored text parses.
				Object propValue = attachedHash.LastModified;
				try
				{
					propValue = DateTime.Parse(attachedHash.LastModified);
				}
				catch
				{
				}
				AddProperty(strLastModified, strCategoryStored, propValue);
			}
		}
		private void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
		{
			try
			{
				// Returns the value AddProperty stored as the default, so the grid shows what the
				// constructor captured.
				e.Value = e.Property.DefaultValue;
			}
			catch (Exception excp)
			{
				Model.Model.MainModel.OnProcessException(excp);
			}
		}
		private void AddProperty(string name, string category, object val)
		{
			// Null becomes an empty string because val.GetType() below needs an instance; every
			// property added here is marked read-only.
			if (val == null) val = ""; 						 
			PropertySpec p = new PropertySpec(name, val.GetType(), category, "", val);
			p.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
			propertyBag.Properties.Add(p);
		}

		public override void DisableProvider()
		{
			// This node provides no indexing, so ignore this call
		}

		public override int CheckMd5(string md5)
		{
			// Always call it OK
			return 0;
		}
		
		public override void UpdateLastModifiedProperty()
		{
			// Do nothing for a root node
		}

		public override void UpdateHashProperties()
		{
			// Nothing to do for a root node
		}

		public override bool IsConnected
		{
			get { return false; }
		}

		public override bool IsValid
		{
			get { return false; }
		}

		public override bool Changed
		{
			get { return false; }
		}
		#endregion
	}
}
