/*
 * Callback type taking a connection, storage wrappers, user contexts and a raw byte buffer.
 */
namespace LanneTra.Tasks.Helpers
{
    using LanneTra.NativeWrappers;
    using LanneTra.PluginContexts;
    using System.Collections.Generic;

    public delegate void SearchStartDelegate(Connection connection, List<StorageWrapper> storages, List<UserContext> contexts, byte[] buffer);
}
