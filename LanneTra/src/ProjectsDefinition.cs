/*
 * Constant identity strings for this build: URL prefix, product name, file extensions, help, log,
 * resource and dock names, and the pipe, mutex and executable names.
 */
namespace LanneTra
{
	public static class ProjectsDefinition
	{
		public const string p2c_prefics = "emx://";
		/// <summary>
		/// Matches a search URL with the prefix above and captures id, page and items as three
		/// digit groups.
		/// </summary>
		public const string RegexStr = @"^emx://\*search&id=(\d+)&page=(\d+)&items=(\d+)$";
		public const string PruductIcon = "emx_app";
		public const string Product = "EMX";
		public const string CaseFileExtension = ".cemx";
		public const string HelpFileName = "EMX.chm";
		public const string HowToFileName = "EMX_How_To.chm";
		public const string LogEndString = "E-mail Examiner closed";
		public const string ImagesDirectoryName = "EmxBig.";
		public const string ResourcePrefics = "EMX_";
		public const string LogFile = "\\emx.log";
		public const string dock_resource = "P2CGui.default_dock_emx_ed";
		public const string dock_config_file = "emx_dock.config";
		public const string PipeName = "emx_runned_instance_pipe_server";
		public const string SingleP2CAppMutexName = "emx_testing_single_app_mutex";
		public const string ExecutableName = "emx.exe";
	}
}
