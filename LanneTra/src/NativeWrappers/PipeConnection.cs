namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// A connection to the engine running in a separate process.
    /// </summary>
    public abstract class PipeConnection : Connection
    {
        protected PipeConnection(ConnectionManager connectionManager, string name, int port)
            : base(connectionManager, name, port)
        {
        }
    }
}
