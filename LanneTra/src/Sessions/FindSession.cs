/*
 * A find session created with the connection's session manager; Start runs the before-start step,
 * then hands itself, its description, parameters, storages and contexts to the connection's find
 * processor.
 */
namespace LanneTra.Sessions
{
    using System.Resources;
    using System.Collections.Generic;

    using LanneTra.PluginContexts;
    using LanneTra.NativeWrappers;

    public class FindSession : BaseSession
    {
		Connection connection;

		public FindSession(Connection connection)
			: base(connection.SessionManager)
        {
			this.connection = connection;
        } 

        public void Start(List<StorageWrapper> storages, List<UserContext> ctxs, byte[] parameters)
        {
            OnBeforeStart();
            connection.FindProcessor.StartFindSession(this,
                description, parameters, storages, ctxs);
        }
    }
}
