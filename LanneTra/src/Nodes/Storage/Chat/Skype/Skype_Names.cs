/*
 * Shared string constants for Skype import. These are the node type paths under "chat/skype/" and
 * the stream and property names read for contacts, messages, call history and file transfers.
 * Nodes match incoming stream names against these values, so changing a value changes which data
 * is recognised.
 */
namespace LanneTra.Nodes.Storage.Chat.Skype
{
	/// <summary>
	/// Names of stream nodes for SKYPE data processing
	/// </summary>
	public class Skype_Names
	{
		/// <summary>
		/// Plugin ID
		/// </summary>
		public const string plugin_id = "skype_import";
		/// <summary>
		/// Plugin description
		/// </summary>
		public const string plugin_description = "Parse Skype bases";
		public const string skype_database_name = "Skype Database";

		public const string skype_database = "chat/skype/database";
		public const string skype_profile = "chat/skype/profile";

		public const string skype_contact = "chat/skype/contact";
		public const string skype_contact_base = "chat/skype/contact_base";

		public const string skype_history = "chat/skype/history";
		public const string skype_history_base = "chat/skype/history_base";

		public const string skype_file_transfer = "chat/skype/file_transfer";
		public const string skype_file_transfer_base = "chat/skype/file_transfer_base";

		public const string skype_message = "chat/skype/message";


		// Contact's Properties name

		// record define
		public const string contact_about = "about";
		public const string contact_birthday = "birthday";
		public const string contact_blocked = "blocked";
		public const string contact_city = "city";
		public const string contact_country = "country";
		/// <summary>
		/// A prefix, not a full name: it matches the numbered keys email_1 to email_3 below.
		/// </summary>
		public const string contact_email_pattern = "email_";
		public const string contact_email_1 = "email_1";
		public const string contact_email_2 = "email_2";
		public const string contact_email_3 = "email_3";
		public const string contact_gender = "gender";
		public const string contact_contacts = "contacts";
		public const string contact_hot_call_num = "hot_call_num";
		public const string contact_in_roster = "in_roster";
		public const string contact_lang = "language";
		public const string contact_last_time_online = "last_time_online";
		public const string contact_nick = "nick";
		public const string contact_phone_cell = "phone_cel";
		public const string contact_phone_home = "phone_home";
		public const string contact_phone_work = "phone_work";
		public const string contact_province = "province";
		public const string contact_uid = "uid";
		public const string contact_web_page = "web_page";
		public const string contact_messagesCounter = "messagesCounter";
		public const string contact_deleted = "deleted";

		// parsed records added
		public const string contact_full_name = "full_name";

		// Message's properties name
		public const string message_caller = "caller";
		public const string message_called = "called";
		/// <summary>
		/// These three message names are the same strings that Hello_MessageNode.ProcessStream
		/// switches on.
		/// </summary>
		public const string message_sender = "sender nick";
		public const string message_recipient = "recipient";
		public const string message_text = "message text";
		public const string message_time = "message time";
		public const string message_session_id = "session_id";

		// History properties name
		public const string history_time = "time";
		/// <summary>
		/// The name history_id is kept as it stands, but its value is "nick", the same as
		/// contact_nick.
		/// </summary>
		public const string history_id = "nick";
		public const string history_name = "name";
		public const string history_description = "description";
		public const string history_phone = "phone";
		public const string history_incoming = "incoming";
		public const string history_length = "length";

		// Transfer properties name
		public const string transfer_time = "time";
		public const string transfer_incoming = "incoming";
		public const string transfer_id = "remote_id";
		public const string transfer_name = "remote_name";
		public const string transfer_path = "full_path";
		public const string transfer_file = "file_name";
		public const string transfer_sent_size = "sent_size";
		public const string transfer_recieved_size = "recieved_size";

	}
}
