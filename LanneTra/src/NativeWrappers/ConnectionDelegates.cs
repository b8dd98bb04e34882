using System;
using dorlafen.Interfaces;
using LanneTra.Sessions;

namespace LanneTra.NativeWrappers
{
    public delegate void ConnectionDelegate(Connection connection);

    public delegate void ActionDelegate();

    /// <summary>
    /// Progress and completion payloads arrive as raw bytes for the subscriber to decode.
    /// </summary>
    public delegate void ProgressDelegate(byte[] data);
    public delegate void FinishedDelegate(SessionFinishState state, byte[] data);

    /// <summary>
    /// Observes a native session; Self is the native handle it wraps, and Dispose releases it.
    /// </summary>
    public interface ISessionObserver: IDisposable
    {
        event ProgressDelegate Progress;
        event ActionDelegate Started;
        event ActionDelegate Paused;
        event ActionDelegate Resumed;
        event FinishedDelegate Finished;

        /// <summary>
        /// Chooses whether session events are delivered asynchronously.
        /// </summary>
        bool AsyncMod { get; set; }

        IntPtr Self { get; }
    }
}
