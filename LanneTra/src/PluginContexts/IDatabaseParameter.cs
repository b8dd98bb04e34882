using dorlafen.Interfaces.CaseDB;

namespace LanneTra.PluginContexts
{
    /// <summary>
    /// A parameter held in the case database through the provider set by SetProvider.
    /// </summary>
    public interface IDatabaseParameter
    {
        void SetProvider(IDataProvider provider);

        void RemoveFromDatabase();

        void Replace(IDatabaseParameter other);
    }
}
