/*
 * String keys for the Smart Analyser nodes. Each constant's value is the same text as its name,
 * for example SA_OsInfo is "SA_OsInfo".
 */
namespace LanneTra.Nodes.Smart_Analyser
{
	public class Names
	{
		public const string SA_RootNode = "SA_RootNode";
		public const string SA_Programs = "SA_Programs";
		public const string SA_OsInfo = "SA_OsInfo";
		public const string SA_Autorun = "SA_Autorun";
		public const string SA_Drivers = "SA_Drivers";
		public const string SA_Explorer = "SA_Explorer";
		public const string SA_Services = "SA_Services";
		public const string SA_KnownDlls = "SA_KnownDlls";
		public const string SA_UsbStor = "SA_UsbStor";

		public const string SA_UsersInfo = "SA_UsersInfo";
	}
}
