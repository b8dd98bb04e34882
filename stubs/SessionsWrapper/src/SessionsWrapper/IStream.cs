// Stand-in for the native engine's managed face (SessionsWrapper): only what the code calls.
using System;
using System.IO;

namespace SessionsWrapper
{
    /// <summary>
    /// A stream of the native engine that can be cloned and must be disposed.
    /// </summary>
    public interface IStream : IDisposable, ICloneable
    {
        /// <summary>
        /// The same data as a managed stream.
        /// </summary>
        Stream CsStream { get; }
    }
}
