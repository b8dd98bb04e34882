/*
 * Pairs a file filter string with a plugin id; ToString shows only the filter text.
 */
namespace LanneTra.NativeWrappers
{
    using UtilsLib.Native;

	public class PluginFileFilter
	{
		public readonly string PluginId;
		public readonly string Filter;

		public PluginFileFilter(string pluginId, string filter)
		{
			PluginId = pluginId;
			Filter = filter;
		}

		public override string ToString()
		{
			return Filter;
		}
	}
}
