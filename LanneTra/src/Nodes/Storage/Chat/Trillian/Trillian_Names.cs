/*
 * Holds the string keys for Trillian contact and message fields as compile-time constants.
 */
namespace LanneTra.Nodes.Storage.Chat.Trillian
{
    class Trillian_Names
    {
        /// <summary>
        /// Each contact key's value is the constant's own name.
        /// </summary>
        public const string ContactNickName = "ContactNickName";
        public const string ContactFirstName = "ContactFirstName";
        public const string ContactLastName = "ContactLastName";
        public const string ContactAge = "ContactAge";
        public const string ContactGender = "ContactGender";
        public const string ContactEmail = "ContactEmail";
        public const string ContactUIN = "ContactUIN";
        public const string ContactMessagesCounter = "ContactMessagesCounter";
        /// <summary>
        /// Message and flag keys differ in style: text and time use lowercase words with spaces,
        /// while the others use camel case or an underscore.
        /// </summary>
        public const string MessageText = "message text";
        public const string MessageUIN = "MesssageUIN";
        public const string MessageSentFlag = "MessageSentFlag";
        public const string MessageTimeStamp = "message time";
        public const string SystemMessage = "system_message";
        public const string HasThumbnail = "HasThumbnail";
    }
}
