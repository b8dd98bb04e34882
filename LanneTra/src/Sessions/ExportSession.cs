/*
 * Wraps one export run in a session. Construction stores a connection and a user context. Each
 * Start overload first calls the base OnBeforeStart hook. It then passes itself, the context and
 * its arguments to the connection's export processor. One overload exports by URL list under a
 * single root storage; the other exports by storage list with database URLs.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.Sessions;

namespace LanneTra.Sessions
{
    public class ExportSession : BaseSession
    {
        IConnection connection;
        PluginContexts.UserContext context;
        /// <summary>
        /// Without an explicit context, the connection's own UserContext is used for the export.
        /// </summary>
        public ExportSession(IConnection connection)
            : this(connection, connection.UserContext)
        {
        }
        public ExportSession(IConnection connection, PluginContexts.UserContext context)
            : base(connection.SessionManager)
        {
            this.connection = connection;
            this.context = context;
        }

        public void Start(string pluginName, List<string> URLs, StorageWrapper rootStorage, List<string> paths, StorageContainer options, string pathToExport)
        {
            OnBeforeStart();
            connection.ExportProcessor.ExportByURL(context, this, pluginName, URLs, rootStorage, paths, options, pathToExport);
        }

        public void Start(string pluginName, List<StorageWrapper> storages, List<string> paths, StorageContainer options, string pathToExport, List<string> databaseUrls)
        {
            OnBeforeStart();
            connection.ExportProcessor.ExportByPath(context, this, pluginName, storages, paths, options, pathToExport, databaseUrls);
        }
    }
}
