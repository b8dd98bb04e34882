using System;

namespace CommanderControlLib.Printing
{
	/// <summary>
	/// The choices of the print options dialog, kept in the config between prints. Outside Custom
	/// mode the printer prints the common header fields, the recipients, the attachment list and
	/// one body.
	/// </summary>
	[Serializable]
	public class PrintSettings
	{
		public BodiesToInclude bodiesToInclude = BodiesToInclude.Any;
		public bool Custom = false;
		public bool To = true;
		public bool Cc = true;
		public bool Bcc = true;
		public bool AttachmentList = true;
		public bool DetailedHeader = false;
		public bool RfcHeader = false;
		public bool OnNewPage = false;
		public bool PrintAttachments = false;
	}
}
