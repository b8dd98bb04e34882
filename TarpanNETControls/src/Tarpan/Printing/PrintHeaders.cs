namespace Tarpan.Printing
{
	/// <summary>
	/// The captions of the printed mail header fields.
	/// </summary>
	public static class PrintHeaders
	{
		public static string strSubject = "Subject";
		public static string strFrom = "From";
		public static string strTo = "To";
		public static string strCc = "Cc";
		public static string strBcc = "Bcc";
		public static string strEmailCreated = "Created";
		public static string strEmailSend = "Sent";
		public static string strEmailReceived = "Received";
		public static string strEmailModified = "Modified";
		public static string strEmailDeleted = "Deleted";
		public static string strPriority = "Priority";
		public static string strImportance = "Importance";
		public static string strImportanceLow = "Low";
		public static string strImportanceNormal = "Normal";
		public static string strImportanceHigh = "High";
		public static string strClass = "Message class";
		public static string strInternetId = "Internet message ID";
		public static string strSize = "Size";
		public static string strSenderName = "Sender name";
		public static string strSenderEmail = "Sender e-mail";
		public static string strSensetivity = "Sensitivity";
		public static string strEncrypted = "Encrypted";
		public static string strRead = "Read";
	}
}
