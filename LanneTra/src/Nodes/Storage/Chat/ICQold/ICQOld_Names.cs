/*
 * Collects the string keys for contact and message attributes of the older ICQ chat format as
 * constants, so comparisons use the exact text written here.
 */
namespace LanneTra.Nodes.Storage.Chat.ICQold
{
    public class ICQold_Names
    {
        public const string icq_contact_nickname = "icq99_03a_contact_nickname";
        public const string icq_contact_uin = "icq99_03a_contact_uin";
        public const string icq_contact_messageCounter = "icq99_03a_contact_messageCounter";
        /// <summary>
        /// Unlike the prefixed keys above, the message text, time, sender nick and sender uin keys
        /// have no prefix and some contain spaces, so they must be matched exactly as written.
        /// </summary>
        public const string icq_msg_text = "message text";
        public const string icq_msg_received_flag = "icq99_03a_message_if_received";
        public const string icq_msg_time_stamp = "message time";
        public const string icq_msg_sender_nick = "sender nick";
        public const string icq_msg_sender_uin = "sender_uin";
        public const string icq_contact_birth = "icq99_03a_contact_birth";
    }
}
