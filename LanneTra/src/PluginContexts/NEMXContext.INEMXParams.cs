namespace LanneTra.PluginContexts
{
    public partial class NEMXContext
    {
        /// <summary>
        /// Marks the parameter sets of the mail store plugins.
        /// </summary>
        public interface INEMXParams
        {
        }
    }
}
