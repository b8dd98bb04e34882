/*
 * Declares string keys for the Hello chat storages. The first group names the database and the
 * storage types for the database, profile, contact, message, journal and thumbnail storages, each
 * as a "chat/hello/..." path. The other groups name the fields read from contact, profile,
 * message, journal and thumbnail records. Some keys repeat the same text: message_time and
 * thumbnail_time are both "message time", and message_recipient and thumbnail_recipient are both
 * "recipient". Values are compile-time constants, so they can be used as case labels.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
namespace LanneTra.Nodes.Storage.Chat.Hello
{
    public class Hello_Names
    {
        public const string
            hello_database_name = "Hello Database",
            hello_database = "chat/hello/database",
            hello_profile = "chat/hello/profile",
            hello_contact = "chat/hello/contact",
            hello_message_base = "chat/hello/message_base",
            hello_journal_base = "chat/hello/journal_base",
            hello_thumbnail_base = "chat/hello/thumbnail_base",
            hello_message = "chat/hello/message_storage",
            hello_journal = "chat/hello/journal_storage",
            hello_thumbnail = "chat/hello/thumbnail_storage";

        public const string
            contact_id = "id",
            contact_nick = "nick",
            contact_email = "e-mail",
            contact_state = "state",
            contact_messagesCounter = "Messages";

        public const string
            profile_id = "id",
            profile_name = "name",
            profile_location = "location",
            profile_weblink = "weblink",
            profile_about = "about";

        public const string
            message_sender = "sender nick",
            message_recipient = "recipient",
            message_text = "message text",
            message_time = "message time",
            message_session_id = "session_id";

        public const string
            journal_text = "text",
            journal_time = "time";

        public const string
            thumbnail_sender = "sender",
            thumbnail_recipient = "recipient",
            thumbnail_name = "name",
            thumbnail_width = "width",
            thumbnail_height = "height",
            thumbnail_file_size = "file_size",
            thumbnail_md5 = "md5",
            thumbnail_time = "message time",
            thumbnail_incoming = "incoming",
            thumbnail_path = "path",
            thumbnail_body = "body";

        public const string
            thumbnail_body_length = "body_length";
    }
}
