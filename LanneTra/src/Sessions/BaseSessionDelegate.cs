using LanneTra.NativeWrappers;

namespace LanneTra.Sessions
{
    /// <summary>
    /// Receives the session the event concerns.
    /// </summary>
    public delegate void BaseSessionDelegate(BaseSession session);
}
