/*
 * A registry node for one ACE (access control entry). It picks five ace_* named streams out of the
 * stream processing it inherits and stores each as a string field, exposed through read-only
 * properties. Any other stream goes on to the base class.
 */
using System;
using LanneTra.NativeWrappers;
using System.Windows.Forms;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.Tasks.Helpers;
using Microsoft.Win32;
using LanneTra.Nodes.Storage.Registry;

namespace LanneTra.Nodes.Storage.Registry
{
	[NodeType("Registry")]
	public class RegistryACESecurityNode: StorageNode
	{
		#region Generator
		public class RegACESecurityNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new RegistryACESecurityNode(parent, storage);
			}
		}
		#endregion //Generator
	
		/// <summary>
		/// The fields start as empty strings, so a getter returns "" when its stream never arrived.
		/// </summary>
		private string type = "";
		private string permissions = "";
		private string sid = "";
		private string dwpermissions = "";
		private string flags = "";
		
		public RegistryACESecurityNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{}

		public override bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.Registry."; }
		}
		
		/// <summary>
		/// Each recognized stream name overwrites its field, so a repeated name keeps the last
		/// value. A null Value is stored as null, and a non-string Value makes the cast throw
		/// InvalidCastException.
		/// </summary>
		protected override void ProcessStream(IStreamValue stream)
		{
            switch (stream.Name)
            {
                case "ace_type":
                    type = (string)stream.Value;
                    break;
                case "ace_sid":
                    sid = (string)stream.Value;
                    break;
                case "ace_permissions":
                    permissions = (string)stream.Value;
                    break;
                case "ace_flags":
                    flags = (string)stream.Value;
                    break;                  
                case "ace_dwpermissions":
                    dwpermissions = (string)stream.Value;
                    break;    
                // Names other than the five ACE streams go to the normal property handling of the
                // base class.
                default:
                    base.ProcessStream(stream);
                    break;
            }
		
		}
		
      public string Type
        {
            get
            {
            	return type;
            }
        }
        
         public string SID
        {
            get
            {
            	return sid;
            }
        }
        
         public string Permissions
        {
            get
            {
            	return permissions;
            }
        }
        
         public string DWPermissions
        {
            get
            {	
            	return dwpermissions;
            }
        }
        
        public string Flags
        {
            get
            {
            	return flags;
            }
        }
	}
}
