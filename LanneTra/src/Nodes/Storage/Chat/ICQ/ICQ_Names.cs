/*
 * Collects the string keys for stored chat fields: contact details, message fields and owner
 * account data for several account types. The values are the literal names that stored fields are
 * compared against, so changing a value changes which field it matches.
 */
namespace LanneTra.Nodes.Storage.Chat.ICQ
{
    public class ICQ_Names
    {
        /// <summary>
        /// Contact keys use the same text as their constant names.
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
        /// These two values contain spaces and differ from their constant names. The message node's
        /// ProcessStream switch matches the same literals "message text" and "message time", so
        /// both places must change together.
        /// </summary>
        public const string MessageText = "message text";
        public const string MessageUIN = "MessageUIN";
        public const string MessageSentFlag = "MessageSentFlag";
        public const string MessageTimeStamp = "message time";
        /// <summary>
        /// Owner keys are lowercase and underscore-separated, with the account prefix after
        /// "owner_".
        /// </summary>
        public const string OwnerIcqUIN = "owner_icq_uin";
        public const string OwnerIcqNick = "owner_icq_nick";
        public const string OwnerIcqFirstName = "owner_icq_first_name";
        public const string OwnerIcqLastName = "owner_icq_last_name";
        public const string OwnerIcqEmail = "owner_icq_email";
        public const string OwnerIcqAge = "owner_icq_age";
        public const string OwnerIcqGender = "owner_icq_gender";
        public const string OwnerIcqExternalIP = "owner_icq_external_ip";
        public const string OwnerIcqInternalIP = "owner_icq_internal_ip";
        public const string OwnerIcqRegisterTime = "owner_icq_register_time";
        /// <summary>
        /// The birth date is split into three separate keys for day, month and year.
        /// </summary>
        public const string OwnerIcqBirthDay = "owner_icq_birth_day";
        public const string OwnerIcqBirthMonth = "owner_icq_birth_month";
        public const string OwnerIcqBirthYear = "owner_icq_birth_year";
        public const string OwnerIcqCity = "owner_icq_city";
        public const string OwnerIcqLanguage1 = "owner_icq_language1";
        public const string OwnerIcqLanguage2 = "owner_icq_language2";
        public const string OwnerIcqLanguage3 = "owner_icq_language3";
        /// <summary>
        /// The remaining account groups carry only identifier, nick and name keys, and not every
        /// group has all of them: the Irc and Msn groups have no UIN key.
        /// </summary>
        public const string OwnerAimUIN = "owner_aim_uin";
        public const string OwnerAimNick = "owner_aim_nick";
        public const string OwnerAimFirstName = "owner_aim_first_name";
        public const string OwnerAimLastName = "owner_aim_last_name";
        public const string OwnerIrcNick = "owner_irc_nick";
        public const string OwnerIrcFirstName = "owner_irc_first_name";
        public const string OwnerIrcLastName = "owner_irc_last_name";
        public const string OwnerMsnNick = "owner_msn_nick";
        public const string OwnerMsnFirstName = "owner_msn_first_name";
        public const string OwnerMsnLastName = "owner_msn_last_name";
        public const string OwnerJabberUIN = "owner_jabber_uin";
        public const string OwnerJabberNick = "owner_jabber_nick";
        public const string OwnerJabberFirstName = "owner_jabber_first_name";
        public const string OwnerJabberLastName = "owner_jabber_last_name";
    }
}
