/*
 * Defines a chat storage node that shows contact records as grid rows, taking its column headers
 * and property labels from resource keys under the Properties.ICQ_99_2003a. prefix. The node is
 * kept out of indexing, and the only change it makes to property display is how the birth field is
 * presented before the base class builds its spec. A nested generator lets the storage layer build
 * one such node per CreateNode call.
 */
using System.Collections.Generic;
using System.Collections;

namespace LanneTra.Nodes.Storage.Chat.ICQold
{
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;


    /// <summary>
    /// Represents a ICQ contact info.
    /// </summary>
    [NodeType("CHAT")]
    [NodeType("ContainsNoBinaryData")]
    public class ICQold_MainNode : StorageNode, IGridNode
    {
        /// <summary>
        /// Built once per type by the static constructor and shared by every instance;
        /// PropertiesColumnsNames hands out this same list.
        /// </summary>
        private static List<string> propertiesColumnsNames;
                
        static ICQold_MainNode()
        {
            propertiesColumnsNames = new List<string>();
            
            // The order of these Add calls is the order of the list returned by
            // PropertiesColumnsNames.
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_uin" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_nickname" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_messageCounter" ) );

            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_firstname" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_lastname" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_emailaddress" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_phonenumber" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_age" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_maritalstatus" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_gender" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_birth" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_update" ) );
            propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.ICQ_99_2003a.icq99_03a_contact_countrycode" ) );
        }

		#region ICTOR

		public ICQold_MainNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
		}

		#endregion

		#region .NET native support

		public override bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		#endregion
		#region node interface
		public override string IconName
		{
			get
			{
				return "chat_isq";
			}
		}
		#endregion

		/// <summary>
		/// This prefix matches the resource keys read in the static constructor; the case label in
		/// CreatePropertySpec is the part of such a key after this prefix.
		/// </summary>
		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.ICQ_99_2003a.";
			}
		}


        /// <summary>
        /// Only the birth property is rewritten. When its value is a DateTimeCaster, it becomes the
        /// short date string of ValueUtc in the current culture, so the time of day is dropped. Any
        /// other value, including null or a birth value of another type, reaches the base
        /// unchanged.
        /// </summary>
        protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
        {
            object _val = val;
            switch (propertyName)
            {
                case "icq99_03a_contact_birth":
                    DateTimeCaster dt = val as DateTimeCaster;
                    if (dt != null)
                        _val = dt.ValueUtc.ToShortDateString();
                    break;
            }
            return base.CreatePropertySpec(propertyName, category, _val);
        }

        public ISortingValueCreator SortingValueCreator
        {
            get
            {
                return null;
            }
        }

        public IEnumerable<string> PropertiesColumnsNames
        {
            get
            {
                return propertiesColumnsNames;
            }
        }

        /// <summary>
        /// Factory used through IStorageNodeGenerator; each CreateNode call builds a fresh node for
        /// the given parent and storage.
        /// </summary>
        public class ICQold_MainNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(LanneTra.NodesLogic.INode parent, LanneTra.NativeWrappers.StorageWrapper storage)
            {
                return new ICQold_MainNode(parent, storage);
            }

            #endregion
        }// public class ICQold_MainNodeGenerator : IStorageNodeGenerator
    }// public class ICQold_MainNode : StorageNode
}
