/*
 * Serializable set of import and scan options with their defaults; each new instance starts with
 * these field initializers, and serialization saves the public fields as they stand.
 */
using System;

namespace CommanderControlLib
{
	[Serializable]
	public class NEMXSettings
	{
        public bool RawMode = false;
        public bool ShowCorruptedWarning = true;
        public bool EDBSkipPages = false;
        public bool EDBCheckLogicalStructure = false;
        public bool EDBIgnoreSignature = false;
        public bool EDBMessLimit = false;
        public bool NSFRemoveDBQuotaLimit = false;
        public bool NSFCreateMisView = false;
        public bool NSFUseLotus = false;
        public bool GroupWiseMap = false;
        public decimal EDBMessLimitValue = 1000000;
        public string NSFUserName = "";
        public bool GroupWisePopulateBothSendAndRecieved = true;
        public bool GroupWiseCreateHtmlBody = true;
        public bool PSTScanDeletedMessages = false;
	}
}
