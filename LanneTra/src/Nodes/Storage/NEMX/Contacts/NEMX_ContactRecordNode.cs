/*
 * Holds a contact record from NEMX storage as a leaf node. ProcessStream lets NEMX_MessageNode
 * handle every stream first, then copies the contact fields from streams with matching names. A
 * static constructor maps contact property names to localized category headers, and
 * CreatePropertySpec uses that map to group properties.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.PropertyUtils;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Storage.NEMX.Contacts
{
	[NodeType("SkipItem")]
	[NodeType("NEMX")]
	public class NEMX_ContactRecordNode : NEMX_MessageNode
	{

		#region members
		/// <summary>
		/// Each field starts as "" and stays "" when its stream never arrives. A stream whose value
		/// is null sets the field to null through the cast.
		/// </summary>
		private string nickName = "";
		private string email = "";
		private string firstName = "";
		private string lastName = "";
		private string country = "";
		private string city = "";
		private string address = "";
		#endregion
		#region Properties

		public string NickName { get { return nickName; } }
		public string Email { get { return email; } }
		public string FirstName { get { return firstName; } }
		public string LastName { get { return lastName; } }
		public string Country { get { return country; } }
		public string City { get { return city; } }
		public string Address { get { return address; } }
		#endregion

		#region Constructors

		public NEMX_ContactRecordNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{

		}
		#endregion

		#region Overrides

		/// <summary>
		/// Reported as a leaf even though it derives from a message node.
		/// </summary>
		public override bool IsContainer
		{
			get
			{
				return false;
			}
		}

		public override string IconName
		{
			get { return "mailcontacts"; }
		}

		/// <summary>
		/// When propertyName is not in categoriesMap, the category passed in is kept for that
		/// property.
		/// </summary>
		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			object v = val;
			string c = category;
			// TryGetValue overwrites c with null when the name is missing, so this reassignment is
			// what keeps the passed category.
			if (!categoriesMap.TryGetValue(propertyName, out c))
				c = category;
			return base.CreatePropertySpec(propertyName, c, v);
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			// The base class sees every stream, including the contact ones, before this switch
			// reads the fields specific to this class.
			base.ProcessStream(stream);
			switch (stream.Name)
			{
			case "contacts_nick_name":
				nickName = (string)stream.Value;
				break;
			case "contacts_email":
				email = (string)stream.Value;
				break;
			case "contacts_first_name":
				firstName = (string)stream.Value;
				break;
			case "contacts_last_name":
				lastName = (string)stream.Value;
				break;
			case "contacts_country":
				country = (string)stream.Value;
				break;
			case "contacts_city":
				city = (string)stream.Value;
				break;
			case "contacts_address":
				address = (string)stream.Value;
				break;
			// Streams not listed here were already handled by the base call, so nothing else
			// happens for them.
			default:
				break;
			}
		}

		#endregion

		#region Categories

		/// <summary>
		/// Localized headers resolved once from resources. They are used both as map values and as
		/// display categories.
		/// </summary>
		internal static string PersonalCategory;
		internal static string HomeCategory;
		internal static string WorkCategory;
		internal static string OtherCategory;
		internal static string NotesCategory;

		/// <summary>
		/// Dictionary.Add throws on a key already present, so each property name can be registered
		/// only once in categoriesMap.
		/// </summary>
		static NEMX_ContactRecordNode()
		{
			PersonalCategory = resourceManager.GetHeader("Properties.NEMX.personal_attributes");
			HomeCategory = resourceManager.GetHeader("Properties.NEMX.home_attributes");
			WorkCategory = resourceManager.GetHeader("Properties.NEMX.work_attributes");
			OtherCategory = resourceManager.GetHeader("Properties.NEMX.other_attributes");
			NotesCategory = resourceManager.GetHeader("Properties.NEMX.notes_attributes");

			// Name and e-mail properties go under the personal category.
			categoriesMap.Add("contacts_nick_name", PersonalCategory);
			categoriesMap.Add("contacts_full_name", PersonalCategory);
			categoriesMap.Add("contacts_first_name", PersonalCategory);
			categoriesMap.Add("contacts_middle_name", PersonalCategory);
			categoriesMap.Add("contacts_last_name", PersonalCategory);
			categoriesMap.Add("contacts_email", PersonalCategory);

			// Home address, phone and web properties go under the home category.
			categoriesMap.Add("contacts_address", HomeCategory);
			categoriesMap.Add("contacts_city", HomeCategory);
			categoriesMap.Add("contacts_country", HomeCategory);
			categoriesMap.Add("contacts_state", HomeCategory);
			categoriesMap.Add("contacts_zip", HomeCategory);
			categoriesMap.Add("contacts_phone", HomeCategory);
			categoriesMap.Add("contacts_fax", HomeCategory);
			categoriesMap.Add("contacts_mobile", HomeCategory);
			categoriesMap.Add("contacts_web", HomeCategory);

			// Title, company and the "_work" variants of the address, phone and web properties go
			// under the work category.
			categoriesMap.Add("contacts_title", WorkCategory);
			categoriesMap.Add("contacts_company", WorkCategory);
			categoriesMap.Add("contacts_adress_work", WorkCategory);
			categoriesMap.Add("contacts_city_work", WorkCategory);
			categoriesMap.Add("contacts_country_work", WorkCategory);
			categoriesMap.Add("contacts_state_work", WorkCategory);
			categoriesMap.Add("contacts_zip_work", WorkCategory);
			categoriesMap.Add("contacts_phone_work", WorkCategory);
			categoriesMap.Add("contacts_fax_work", WorkCategory);
			categoriesMap.Add("contacts_mobile_work", WorkCategory);
			categoriesMap.Add("contacts_web_work", WorkCategory);

			// Additional mails, phones and web entries go under the other category, and notes get
			// their own category.
			categoriesMap.Add("contacts_other_mails", OtherCategory);
			categoriesMap.Add("contacts_other_phones", OtherCategory);
			categoriesMap.Add("contacts_other_web", OtherCategory);

			categoriesMap.Add("contacts_notes", NotesCategory);
		}
		#endregion
		
		#region Generator Class

		/// <summary>
		/// Factory that storage code uses to create contact record nodes.
		/// </summary>
		public class NEMX_ContactRecordNodeGenerator : IStorageNodeGenerator
		{

			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NEMX_ContactRecordNode(parent, storage);
			}

			#endregion
		}
		#endregion
	}
}
